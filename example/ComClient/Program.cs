// Plays the COM client: creates TordaLor.CyleVik (ComServiceProxy), connects, logs in and calls it.
// Run: mono ComClient.exe HOST PORT USER PASSWORD
using System;
using AppServerBridge;

static class Program
{
    /// <summary>
    /// Reads host, port, user and password from args[0] to args[3]; it returns 1 when the login is
    /// refused and 0 otherwise.
    /// </summary>
    static int Main(string[] args)
    {
        using (var proxy = new ComServiceProxy())
        {
            proxy.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + error);
                return 1;
            }
            // The company code is set once after login, so later calls in the same session, such
            // as EjecutarSQL, carry it.
            proxy.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            int errors, count;
            object owner = null, filter = DBNull.Value;
            proxy.AS_ApplyUpdates("clientes", "cliente 1", 0, out errors, ref owner);
            proxy.AS_ApplyUpdates("clientes", "cliente 2", 0, out errors, ref owner);
            // Count -1 asks for every record and DBNull.Value as the filter matches all, so both
            // rows added above print, one per line.
            Console.WriteLine("Registros:\n" + proxy.AS_GetRecords("clientes", -1, out count, 0, null, ref filter, ref owner));
            string sqlError;
            proxy.EjecutarSQL(new object[] { "SELECT * FROM clientes" }, out data, out sqlError);
            Console.WriteLine("SQL: " + string.Join(", ", (object[])data) + sqlError);
        }
        return 0;
    }
}
