using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>Dropped sessions, a server that is down, and Dispose; each test restarts the server.</summary>
    public class ErrorPathTests : IClassFixture<AppServerProcess>
    {
        const string Inactividad = "El tiempo de inactividad ha sido superado";
        readonly AppServerProcess server;
        public ErrorPathTests(AppServerProcess server) { this.server = server; }

        [Fact]
        public void RetryingCallsReconnectAndLogInAgain()
        {
            using (var proxy = server.Login("marta"))
            {
                server.Restart();
                int count;
                object prms = DBNull.Value, owner = null;
                // The rerun reaches the new server logged in again: its store is empty, so it knows no provider.
                Assert.Equal("Proveedor desconocido: r", Assert.ThrowsAny<FaultException>(() => proxy.AS_GetRecords("r", -1, out count, 0, null, ref prms, ref owner)).Message);
            }
        }

        [Fact]
        public void TimedOutUpdatesAreNotRunAgainButTheSessionIsRebuilt()
        {
            // Mono reports the dropped session as a TimeoutException, after which the server may have run the call.
            using (var proxy = server.Login("marta"))
            {
                server.Restart();
                object data;
                string error;
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 2" }, out data, out error)).Message);
                Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 2" }, out data, out error));
                Assert.Equal("marta", ((object[])data)[0]);
                server.Restart();
                int errors;
                object owner = null;
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("r", "x", 0, out errors, ref owner)).Message);
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("r", "x", 0, out errors, ref owner));
            }
        }

        [Fact]
        public void CallsThatDoNotRetryReportTheDrop()
        {
            var fecha = server.Login();
            var execute = server.Login();
            server.Restart();
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
            object prms = "", owner = null;
            // Mono reports this drop as a TimeoutException, which AS_Execute words as inactivity too.
            Assert.Throws<COMException>(() => execute.AS_Execute("p", "borrar", ref prms, ref owner));
        }

        [Fact]
        public void ReconnectWithRefusedLoginReportsServerText()
        {
            using (var proxy = server.Login("ana", ""))
            {
                server.Restart();
                object data;
                string error;
                Assert.Equal("Usuario o contraseña vacíos", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 3" }, out data, out error)).Message);
            }
        }

        [Fact]
        public void LoginWhileServerIsDownReturnsZeroAndTheError()
        {
            // Mono's channel connects when it is built, so the server goes down after a first login.
            var proxy = server.Login();
            server.Stop();
            try
            {
                object data;
                string error;
                Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
                Assert.Equal(0, data);
                Assert.NotEmpty(error);
            }
            finally
            {
                server.Start();
            }
        }

        [Fact]
        public void DisposeClosesTheChannelAndDoesNotThrowAfterADrop()
        {
            var proxy = server.Login();
            proxy.Dispose();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            proxy = server.Login();
            server.Restart();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            proxy.Dispose();
        }
    }
}
