/*
 * Signs in, then drives RemoteAppServerClient through Midas.IAppServer and checks each provider
 * call against the rows and params StandInServer keeps. It also checks how the client is expected
 * to carry DBNull and ref values.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace RemoteAppServer.Tests
{
    public class ProviderTests : StandInTest
    {
        private readonly IAppServer provider;
        private object ownerData;

        public ProviderTests()
        {
            SignIn();
            provider = Client;
        }

        [Fact]
        public void AppliedRowsAreReadBackAndTheProviderIsNamed()
        {
            // StandInSession returns null here, and the client is expected to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates("clientes", new object[] { "ana", "luis" }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = new object[] { "p" };
            // Count 1 makes the session Take(1), so only the first applied row comes back. The
            // server keeps {"p"}, while the ref value returns as "".
            Assert.Equal(new object[] { "ana" }, provider.AS_GetRecords("clientes", 1, out int recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { "p" }, Server.Params["clientes"]);

            parameters = DBNull.Value;
            // DBNull params reach the server as {""}, and Count -1 takes every row.
            Assert.Equal(new object[] { "ana", "luis" }, provider.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { "" }, Server.Params["clientes"]);

            Assert.Equal("clientes", provider.AS_GetProviderNames());

            TimeOutNextReply();
            // A lone "eva" is stored as one row before the held reply times out. The next call on
            // the same client still succeeds and shows it.
            Assert.Throws<COMException>(() => provider.AS_ApplyUpdates("clientes", "eva", 0, out errorCount, ref ownerData));
            Assert.Equal(new object[] { "ana", "luis", "eva" }, provider.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        }

        [Fact]
        public void ExecuteKeepsTheParamsThatGetParamsGivesBack()
        {
            object parameters = new object[] { "id", 7 };
            provider.AS_Execute("clientes", "DELETE FROM clientes WHERE id = :id", ref parameters, ref ownerData);

            Assert.Equal(new object[] { "id", 7 }, provider.AS_GetParams("clientes", ref ownerData));
        }

        [Fact]
        public void RowAndDataRequestsAreAnsweredAndDBNullDataIsSentAsOneEmptyString()
        {
            Assert.Equal("row 1", provider.AS_RowRequest("clientes", "row 1", 0, ref ownerData));
            Assert.Equal(new object[] { "" }, provider.AS_DataRequest("clientes", DBNull.Value));
        }
    }
}
