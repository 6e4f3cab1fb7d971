// Stand-in for the remote application server: one object per connection (its session) that answers
// every operation of the contract plainly, each answer made from its input.
using System;
using System.Collections.Generic;
using System.Linq;
using RemoteAppServer.ServiceReference;

namespace AppServerStandIn
{
    public class StandInSession : IAppServerService
    {
        private readonly StandInServer server;

        public StandInSession(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>The signed-in user; null until ProgramLogin accepts one.</summary>
        public string User { get; private set; }

        public string Company { get; private set; }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN?.FirstOrDefault() as string;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = null;
                pStError = "A user is needed to sign in";
                return 1;
            }
            User = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Company = pDataIN[0]?.ToString();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(program => (object)("/programs/" + program + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RowsOf(ProviderName).AddRange(Delta as object[] ?? new[] { Delta });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            server.Params[ProviderName] = Params;
            object[] rows = RowsOf(ProviderName).Take(Count >= 0 ? Count : int.MaxValue).ToArray();
            RecsOut = rows.Length;
            return rows;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            server.Params[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return server.Params.GetValueOrDefault(ProviderName);
        }

        public object AS_GetProviderNames()
        {
            // The contract declares no known type for this reply, so the names travel as one string.
            return string.Join(",", server.Rows.Keys.Union(server.Params.Keys));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        private List<object> RowsOf(string providerName)
        {
            if (!server.Rows.TryGetValue(providerName, out List<object> rows))
            {
                rows = server.Rows[providerName] = new List<object>();
            }
            return rows;
        }
    }
}
