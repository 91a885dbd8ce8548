// Plain stand-in for the application server, which cannot be had here. It serves
// IAppServerService (the contract in src/) at net.tcp://localhost:PORT/ with one session per
// client, and answers every call from its input or from what earlier calls stored.
// Run: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // Records of each provider, one store for the whole process.
        static readonly Dictionary<string, List<string>> records = new Dictionary<string, List<string>>();
        string user;
        string company = "";

        // Prints the call; every call but ProgramLogin and BuscarFechaServidor needs a login.
        void Call(string text)
        {
            Console.WriteLine(text);
            if (user == null)
                throw new FaultException("Sesión sin ingreso: debe ingresar antes de llamar " + text);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario o contraseña vacíos";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa " + pDataIN[0]);
            company = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates " + ProviderName + " " + Delta);
            lock (records)
            {
                if (!records.ContainsKey(ProviderName))
                    records[ProviderName] = new List<string>();
                records[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filter = Convert.ToString(Params[0]);
            Call("AS_GetRecords " + ProviderName + " filtro '" + filter + "'");
            List<string> found;
            lock (records)
            {
                if (!records.TryGetValue(ProviderName, out found))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                found = found.Where(r => filter == "" || r.Contains(filter)).Take(Count == -1 ? int.MaxValue : Count).ToList();
            }
            RecsOut = found.Count;
            return string.Join("\n", found);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (records)
                return string.Join(",", records.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams " + ProviderName);
            lock (records)
                return records.ContainsKey(ProviderName) ? records[ProviderName].Count : 0;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest " + ProviderName);
            return ProviderName + "/" + Row + "/" + RequestType;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest " + ProviderName);
            return Data.Length + ":" + string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute " + ProviderName + " " + CommandText);
            OwnerData = ProviderName + ": " + CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic " + string.Join(",", pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo " + string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(p => (object)("/programas/" + pStTipUsua + "/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = Convert.ToString(pDataIN[0]);
            Call("EjecutarSQL " + statement);
            pDataOUT = null;
            if (statement == "")
            {
                pStError = "Sentencia SQL vacía";
                return -1;
            }
            pDataOUT = new object[] { user, company, statement };
            pStError = "";
            return 0;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("Servidor de aplicaciones escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
