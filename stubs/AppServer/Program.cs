// Stand-in for the application server behind IKSlMaconWCF: a plain console host, not a rebuild.
// It keeps a little state per session (the user, the company, the data packets applied to each
// provider) and computes each answer from the call's input. No database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using KSlMaconBD.ServiceReference;

namespace AppServer
{
    // Mono sends a thrown FaultException as an internal error unless exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KSlMaconService : IKSlMaconWCF
    {
        private string user;
        private string empresa;
        private readonly Dictionary<string, object> packets = new Dictionary<string, object>();

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(typeof(KSlMaconService));
            host.AddServiceEndpoint(typeof(IKSlMaconWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(args[0]);
            Console.WriteLine("Listening on " + args[0] + " (Enter or end of input stops it)");
            Console.ReadLine();
            host.Close();
        }

        private void Call(string operation, params object[] input)
        {
            Console.WriteLine(operation + ": " + Text(input));
            if (user == null && operation != "ProgramLogin")
            {
                throw new FaultException(operation + ": se requiere ingresar (ProgramLogin) antes");
            }
        }

        private static string Text(object value)
        {
            if (value == null || value is string)
            {
                return value == null ? "null" : "\"" + value + "\"";
            }
            byte[] bytes = value as byte[];
            if (bytes != null)
            {
                return bytes.Length + " bytes";
            }
            object[] values = value as object[];
            return values == null ? Convert.ToString(value) : "[" + string.Join(", ", values.Select(Text)) + "]";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            string name = Convert.ToString(pDataIN[0]), password = Convert.ToString(pDataIN[1]);
            if (name == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN, empresa);
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { sql, empresa };
            pStError = sql == "" ? "Sentencia vacía" : "";
            return sql == "" ? 1 : 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet;
            packets.TryGetValue(ProviderName, out packet);
            RecsOut = packet == null ? 0 : 1;
            OwnerData = Text(new object[] { CommandText, Params });
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return ProviderName + ": " + Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(";", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + ": " + Text(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }
    }
}
