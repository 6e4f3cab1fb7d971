// What the desktop program does: sign in to the application server, ask its date, then store two
// rows through a MIDAS provider and read them back.
// Usage: dotnet run --project example -- <host> <port> <user>
using System;
using RemoteAppServer;

RemoteAppServerClient client = new RemoteAppServerClient();
client.Set_Appserver(args[0], args[1]);
int login = client.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out object dataOut, out string error);
Console.WriteLine("ProgramLogin: " + login + " " + error);
if (login != 0 || error != "")
{
    client.Dispose();
    return 1;
}
Console.WriteLine("Server date: " + client.BuscarFechaServidor());

Midas.IAppServer provider = client;
object ownerData = null;
provider.AS_ApplyUpdates("clientes", new object[] { "ana;Bogota", "luis;Cali" }, 0, out int errorCount, ref ownerData);
Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");
object parameters = DBNull.Value;
object[] rows = (object[])provider.AS_GetRecords("clientes", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
Console.WriteLine("AS_GetRecords: " + recsOut + " rows");
foreach (object row in rows)
{
    Console.WriteLine("  " + row);
}
client.Dispose();
return 0;
