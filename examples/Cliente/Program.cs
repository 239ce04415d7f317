/*
 * Logs in to the application server at host args[0] and port args[1] as user args[2], then prints
 * the server's date and runs the SQL text args[3]. It prints each call's result code and error
 * text, then disposes the KNmApces object.
 */
using System;
using KNmApcesBD;

namespace Cliente
{
    /// <summary>
    /// Does the COM client's part: Cliente host port user sql.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmApces vApces = new KNmApces();
            vApces.Set_Appserver(args[0], args[1]);

            object vDataOUT;
            string vStError;
            int vResultado = vApces.ProgramLogin(new object[] { args[2] }, out vDataOUT, out vStError);
            Console.WriteLine("ProgramLogin: " + vResultado + " " + vStError);
            Console.WriteLine("BuscarFechaServidor: " + vApces.BuscarFechaServidor());
            vResultado = vApces.EjecutarSQL(new object[] { args[3] }, out vDataOUT, out vStError);
            Console.WriteLine("EjecutarSQL: " + vResultado + " " + vStError);
            vApces.Dispose();
        }
    }
}
