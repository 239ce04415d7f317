using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmApcesBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server (stubs/AppServer) under Mono on a free port and keeps
    /// what it prints.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public readonly string Puerto = LibrePuerto();
        readonly List<string> vSalida = new List<string>();
        Process vProceso;

        public ServidorFixture()
        {
            Iniciar();
        }

        public static string LibrePuerto()
        {
            TcpListener vListener = new TcpListener(IPAddress.Loopback, 0);
            vListener.Start();
            int vPuerto = ((IPEndPoint)vListener.LocalEndpoint).Port;
            vListener.Stop();
            return vPuerto.ToString();
        }

        void Iniciar()
        {
            string vStExe = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "AppServer", "bin", "Debug", "net48", "AppServer.exe");
            vProceso = new Process { StartInfo = new ProcessStartInfo("mono", vStExe + " " + Puerto) { RedirectStandardOutput = true } };
            vProceso.OutputDataReceived += (sender, e) => { lock (vSalida) { if (e.Data != null) vSalida.Add(e.Data); } };
            vProceso.Start();
            vProceso.BeginOutputReadLine();
            if (!Vio("listo"))
                throw new InvalidOperationException("AppServer no inicio");
        }

        /// <summary>
        /// Ends the server and starts it again on the same port, forgetting what it printed.
        /// </summary>
        public void Reiniciar()
        {
            Dispose();
            lock (vSalida) vSalida.Clear();
            Iniciar();
        }

        /// <summary>
        /// Waits a few seconds for a line of the server that contains the text.
        /// </summary>
        public bool Vio(string pStTexto)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (vSalida)
                    if (vSalida.Exists(vLinea => vLinea.Contains(pStTexto)))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            vProceso.Kill();
            vProceso.WaitForExit();
        }
    }
}
