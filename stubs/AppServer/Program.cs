// Stand-in for the application server that serves IKNmApcesWCF, which can't be had here: a plain
// ServiceHost run under Mono that answers each call from its input. It never throws, since an
// exception sent from Mono to the .NET client ends the Mono process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml;
using KNmApcesBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServer : IKNmApcesWCF
    {
        // Registros y parametros por proveedor, compartidos por todas las sesiones
        static readonly Dictionary<string, List<object>> gRegistros = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> gParams = new Dictionary<string, object>();
        string vUsuario;
        string vEmpresa;

        static List<object> Registros(string pStProveedor)
        {
            List<object> vRegistros;
            if (!gRegistros.TryGetValue(pStProveedor ?? "", out vRegistros))
            {
                vRegistros = new List<object>();
                gRegistros[pStProveedor ?? ""] = vRegistros;
            }
            return vRegistros;
        }

        static string Primero(object[] pDataIN)
        {
            return pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Console.WriteLine("AS_ApplyUpdates " + ProviderName);
            lock (gRegistros)
            {
                Registros(ProviderName).Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Console.WriteLine("AS_GetRecords " + ProviderName + " " + Count);
            lock (gRegistros)
            {
                List<object> vRegistros = Registros(ProviderName);
                object[] vResultado = vRegistros.Take(Count >= 0 ? Count : vRegistros.Count).ToArray();
                RecsOut = vResultado.Length;
                return vResultado;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Console.WriteLine("AS_DataRequest " + ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Console.WriteLine("AS_GetProviderNames");
            lock (gRegistros)
            {
                return gRegistros.Keys.Cast<object>().ToArray();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Console.WriteLine("AS_GetParams " + ProviderName);
            lock (gRegistros)
            {
                object vParams;
                gParams.TryGetValue(ProviderName ?? "", out vParams);
                return vParams;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Console.WriteLine("AS_RowRequest " + ProviderName + " " + RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText);
            lock (gRegistros)
            {
                gParams[ProviderName ?? ""] = Params;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string vStUsuario = Primero(pDataIN);
            Console.WriteLine("ProgramLogin " + vStUsuario);
            if (vStUsuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 0;
            }
            vUsuario = vStUsuario;
            pDataOUT = new object[] { vUsuario };
            pStError = "";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN ?? new object[0];
            Console.WriteLine("Generic " + string.Join(",", pDataOUT));
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + vUsuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Console.WriteLine("BuscarPathProgramaArreglo " + pStTipUsua + " " + pStCodUsua);
            pDataOUT = (pArrPrograma ?? new object[0]).Select(vPrograma => (object)(vPrograma + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            pDataIN = pDataIN ?? new object[0];
            Console.WriteLine("GenerarRMT " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            vEmpresa = Primero(pDataIN);
            Console.WriteLine("AsignaEmpresa " + vEmpresa + " " + vUsuario);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string vStSQL = Primero(pDataIN);
            Console.WriteLine("EjecutarSQL " + vStSQL + " " + vEmpresa);
            if (vStSQL == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 0;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 1;
        }
    }

    /// <summary>
    /// Mono ignores [ServiceKnownType] on synchronous operations, so each operation's serializer
    /// gets object[] here.
    /// </summary>
    class SerializadorConocidos : DataContractSerializerOperationBehavior
    {
        public SerializadorConocidos(OperationDescription pOperacion) : base(pOperacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string vPuerto = args.Length > 0 ? args[0] : "8090";
            ServiceHost vHost = new ServiceHost(typeof(AppServer));
            ServiceEndpoint vEndpoint = vHost.AddServiceEndpoint(typeof(IKNmApcesWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + vPuerto + "/IKNmApcesWCF");
            foreach (OperationDescription vOperacion in vEndpoint.Contract.Operations)
            {
                vOperacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                vOperacion.Behaviors.Add(new SerializadorConocidos(vOperacion));
            }
            vHost.Open();
            Console.WriteLine("AppServer listo en " + vEndpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
