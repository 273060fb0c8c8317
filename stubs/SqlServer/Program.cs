// Stand-in for SQL Server (test/dev only): `dotnet SqlServer.dll <port> <schema.sql> [<sqlite-db-file>]`.
// Listens on 127.0.0.1:<port>, builds a fresh SQLite database from the T-SQL schema, prints "READY <port>".
using System.Net;
using System.Net.Sockets;

if (args.Length < 2) { Console.Error.WriteLine("usage: SqlServer <port> <schema.sql> [<sqlite-db-file>]"); return 2; }
var engine = new Engine(args.Length > 2 ? args[2] : null);
engine.LoadSchema(File.ReadAllText(args[1]));
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine($"READY {((IPEndPoint)listener.LocalEndpoint).Port}");
Console.Out.Flush();
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new TdsConnection(client, engine).Run()) { IsBackground = true }.Start();
}
