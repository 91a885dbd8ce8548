using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>The calls a COM client makes, each tested through ComServiceProxy against the stand-in app server.</summary>
    public class CallTests : IClassFixture<AppServerProcess>
    {
        readonly AppServerProcess server;
        public CallTests(AppServerProcess server) { this.server = server; }

        [Fact]
        public void Set_AppserverIsTheFirstSlotAfterIUnknownAndCallsBeforeItAreCOMException()
        {
            // A native client bound to the IID calls through an IUnknown-only vtable: slots 0-2 are IUnknown's.
            Assert.Equal(3, Marshal.GetComSlotForMethodInfo(typeof(IComServiceProxy).GetMethod("Set_Appserver")));
            // A proxy with no server set must fail with exactly COMException.
            Assert.Throws<COMException>(() => new ComServiceProxy().BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginReturnsServerCodeDataAndRefusal()
        {
            // Built by hand instead of through server.Login so the login's own return code and
            // data can be checked.
            var proxy = new ComServiceProxy();
            proxy.Set_Appserver("localhost", server.Port);
            object data;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("Usuario o contraseña vacíos", error);
            proxy.Dispose();
        }

        [Fact]
        public void ApplyUpdatesThenGetRecordsWithScalarArrayAndNullParams()
        {
            using (var proxy = server.Login())
            {
                int errors, count;
                object owner = null;
                // The server returns null from AS_ApplyUpdates, and the test expects the proxy to
                // hand that back as DBNull.Value.
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("pedidos", "pedido 7", 0, out errors, ref owner));
                Assert.Equal(0, errors);
                proxy.AS_ApplyUpdates("pedidos", "pedido 8", 0, out errors, ref owner);
                object prms = 7;
                // A scalar 7 serves as the filter: "pedido 7" contains "7" and "pedido 8" does
                // not, so one record comes back, count is 1 and prms is replaced by an empty
                // string.
                Assert.Equal("pedido 7", proxy.AS_GetRecords("pedidos", -1, out count, 0, null, ref prms, ref owner));
                Assert.Equal(1, count);
                Assert.Equal("", prms);
                prms = new object[] { "8" };
                // An array passes its first item, "8", as the filter.
                Assert.Equal("pedido 8", proxy.AS_GetRecords("pedidos", -1, out count, 0, null, ref prms, ref owner));
                prms = DBNull.Value;
                // DBNull.Value filters nothing, so both records return in insertion order, joined
                // by a newline.
                Assert.Equal("pedido 7\npedido 8", proxy.AS_GetRecords("pedidos", -1, out count, 0, null, ref prms, ref owner));
                Assert.Equal("", prms);
            }
        }

        [Fact]
        public void ProviderNamesAndParams()
        {
            using (var proxy = server.Login())
            {
                int errors;
                object owner = null;
                proxy.AS_ApplyUpdates("articulos", "mesa", 0, out errors, ref owner);
                // Contains is used because other tests' providers share the store.
                Assert.Contains("articulos", ((string)proxy.AS_GetProviderNames()).Split(','));
                Assert.Equal(1, proxy.AS_GetParams("articulos", ref owner));
            }
        }

        [Fact]
        public void DataAndRowRequests()
        {
            using (var proxy = server.Login())
            {
                Assert.Equal("2:a,b", proxy.AS_DataRequest("p", new object[] { "a", "b" }));
                // DBNull.Value reaches the server as a single empty item, which gives "1:".
                Assert.Equal("1:", proxy.AS_DataRequest("p", DBNull.Value));
                // A plain string is not taken as the array; the failure comes back as a
                // COMException whose message names InvalidCastException.
                Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.AS_DataRequest("p", "a")).Message);
                object owner = null;
                Assert.Equal("p/5/2", proxy.AS_RowRequest("p", 5, 2, ref owner));
            }
        }

        [Fact]
        public void ExecuteRunsTheProviderCommand()
        {
            using (var proxy = server.Login())
            {
                object prms = "", owner = null;
                // AS_Execute returns nothing, so its result comes back through the OwnerData
                // reference.
                proxy.AS_Execute("p", "borrar", ref prms, ref owner);
                Assert.Equal("p: borrar", owner);
            }
        }

        [Fact]
        public void GenericSendsItemsAndNullAsEmptyItem()
        {
            using (var proxy = server.Login())
            {
                object data;
                Assert.Equal(2, proxy.Generic(new object[] { "x", 3 }, out data));
                Assert.Equal(new object[] { "x", 3 }, data);
                // DBNull.Value becomes one empty item, as in AS_DataRequest.
                Assert.Equal(1, proxy.Generic(DBNull.Value, out data));
                Assert.Equal(new object[] { "" }, data);
            }
        }

        [Fact]
        public void BuscarFechaServidorIsTheServerClock()
        {
            // Client and server share one machine clock, so a minute either side is enough.
            using (var proxy = server.Login())
                Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            using (var proxy = server.Login())
                proxy.ActualizarSalidas("SAL9");
            // The call returns nothing, so the test polls the server's asynchronously captured
            // output for up to 5000 ms, locking Output as its writer does.
            Assert.True(SpinWait.SpinUntil(() => { lock (server.Output) return server.Output.Contains("ActualizarSalidas SAL9"); }, 5000));
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesAPathEachProgram()
        {
            using (var proxy = server.Login())
            {
                object data;
                proxy.BuscarPathProgramaArreglo(new object[] { "nom", "rh" }, "", "A", "ana", out data);
                Assert.Equal(new object[] { "/programas/A/nom.exe", "/programas/A/rh.exe" }, data);
            }
        }

        [Fact]
        public void GenerarRMTReturnsTheServerCode()
        {
            using (var proxy = server.Login())
                Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaThenEjecutarSQL()
        {
            using (var proxy = server.Login("luis"))
            {
                proxy.AsignaEmpresa(new object[] { "07" });
                object data;
                string error;
                Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
                // The login as "luis" and AsignaEmpresa set session state that EjecutarSQL echoes
                // back with the statement.
                Assert.Equal(new object[] { "luis", "07", "SELECT 1" }, data);
                Assert.NotEqual(0, proxy.EjecutarSQL(new object[] { "" }, out data, out error));
                Assert.Equal("Sentencia SQL vacía", error);
            }
        }

        [Fact]
        public void ServerFaultArrivesAsCOMExceptionWithItsText()
        {
            using (var proxy = server.Login())
            {
                int count;
                object prms = DBNull.Value, owner = null;
                var ex = Assert.Throws<COMException>(() => proxy.AS_GetRecords("nadie", -1, out count, 0, "", ref prms, ref owner));
                // The server's FaultException text arrives unchanged as the COMException message.
                Assert.Equal("Proveedor desconocido: nadie", ex.Message);
            }
        }
    }
}
