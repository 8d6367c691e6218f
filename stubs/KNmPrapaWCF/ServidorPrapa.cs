// Stand-in for the application server behind the IKNmPrapaWCF contract, which cannot be had.
// It hosts the project's own contract on net.tcp://localhost:PORT/IKNmPrapaWCF, keeps the
// session's user, company and providers in memory, runs no SQL and keeps no database.
// Usage: mono KNmPrapaWCF.exe PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmPrapaBD.ServiceReference;

namespace KNmPrapaWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorPrapa : IKNmPrapaWCF
    {
        private string usuario;
        private string empresa = "";
        private readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();

        public static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(ServidorPrapa));
            host.AddServiceEndpoint(typeof(IKNmPrapaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKNmPrapaWCF");
            host.Open();
            Console.WriteLine("KNmPrapaWCF escuchando en el puerto " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private void ValidaSesion()
        {
            if (usuario == null) { throw new FaultException("Sesion sin ProgramLogin"); }
        }

        private object Proveedor(string ProviderName)
        {
            ValidaSesion();
            object dato;
            if (!proveedores.TryGetValue(ProviderName, out dato))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return dato;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN[0]);
            if (user == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = empresa + "/" + pStCodUsua + "/" + pArrPrograma[i];
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            if (pDataIN.Length == 0 || Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object dato = Proveedor(ProviderName);
            RecsOut = Params.Length;
            return dato;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            object dato = Proveedor(ProviderName);
            int largo = dato is Array ? ((Array)dato).Length : Convert.ToString(dato).Length;
            return ProviderName + ":" + largo;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            OwnerData = CommandText;
        }
    }
}
