// Does what the Delphi MIDAS client does through COM: creates KNmPrapa, points it at the
// application server, logs in and makes a few calls.
// Usage: mono Example.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KNmPrapaBD;

class Program
{
    static void Main(string[] args)
    {
        var prapa = new KNmPrapa();
        prapa.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int login = prapa.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        if (login == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + prapa.BuscarFechaServidor());

            int errores;
            object owner = "";
            byte[] paquete = Encoding.UTF8.GetBytes("<DATAPACKET/>");
            Console.WriteLine("AS_ApplyUpdates: " + prapa.AS_ApplyUpdates("dspEmpleados", paquete, 0, out errores, ref owner) + ", errores " + errores);

            int registros;
            object parametros = DBNull.Value;
            var leido = (byte[])prapa.AS_GetRecords("dspEmpleados", -1, out registros, 0, "", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(leido));

            int sql = prapa.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + error);
        }
        prapa.Dispose();
    }
}
