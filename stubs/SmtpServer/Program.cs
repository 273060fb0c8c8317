// Stand-in for the outgoing SMTP server used by the mailer (MailerNxLib). TEST/DEV ONLY.
//
// Usage: dotnet SmtpServer.dll <port> <outdir>
//
// Listens on 127.0.0.1:<port> (plain text, no TLS), prints "READY <port>" once listening and
// serves each connection on its own task. Supported commands: HELO, EHLO, AUTH LOGIN/PLAIN (any
// credentials are accepted), MAIL FROM, RCPT TO (several), DATA, RSET, NOOP, QUIT.
// STARTTLS is not offered, so clients must use EnableSsl=false.
//
// Each accepted message is written to <outdir> (created if missing) as
// <yyyyMMddHHmmssfff>-<n>.eml containing:
//   X-Mail-From: <addr>
//   X-Rcpt-To: <addr>        (one line per recipient, Bcc included)
//   <raw DATA as received, dot-stuffing undone>
// The file is written under a .tmp name first and then renamed, so *.eml files are always complete.

using System.Net;
using System.Net.Sockets;
using System.Text;

if (args.Length != 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SmtpServer <port> <outdir>");
    return 2;
}
string outDir = Path.GetFullPath(args[1]);
Directory.CreateDirectory(outDir);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("READY " + ((IPEndPoint)listener.LocalEndpoint).Port);
Console.Out.Flush();

while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => SmtpSession.Run(client, outDir));
}

static class SmtpSession
{
    static int counter;

    public static async Task Run(TcpClient client, string outDir)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                // Latin-1 maps every byte to one char and back, so the message is stored byte for byte.
                var reader = new StreamReader(stream, Encoding.Latin1);
                var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
                await Serve(reader, writer, outDir);
            }
        }
        catch (IOException) { }          // client went away
        catch (SocketException) { }
        catch (Exception ex) { Console.Error.WriteLine("session error: " + ex.Message); }
    }

    static async Task Serve(StreamReader reader, StreamWriter writer, string outDir)
    {
        string from = null;
        var rcpts = new List<string>();

        await writer.WriteLineAsync("220 localhost SMTP stand-in ready");
        string line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            string verb = (line.Split(' ', 2)[0]).ToUpperInvariant();
            string arg = line.Length > verb.Length ? line.Substring(verb.Length).Trim() : "";

            switch (verb)
            {
                case "HELO":
                    await writer.WriteLineAsync("250 localhost");
                    break;
                case "EHLO":
                    await writer.WriteLineAsync("250-localhost");
                    await writer.WriteLineAsync("250 AUTH LOGIN PLAIN");
                    break;
                case "AUTH":
                    await Auth(arg, reader, writer);
                    break;
                case "MAIL":
                    from = Address(arg);
                    rcpts.Clear();
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "RCPT":
                    if (from == null) { await writer.WriteLineAsync("503 MAIL first"); break; }
                    rcpts.Add(Address(arg));
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "DATA":
                    if (rcpts.Count == 0) { await writer.WriteLineAsync("503 RCPT first"); break; }
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    string file = await ReceiveData(reader, from, rcpts, outDir);
                    if (file == null) return;   // connection closed inside DATA
                    Console.WriteLine("stored " + file);
                    await writer.WriteLineAsync("250 OK queued as " + Path.GetFileName(file));
                    from = null;
                    rcpts.Clear();
                    break;
                case "RSET":
                    from = null;
                    rcpts.Clear();
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "NOOP":
                    await writer.WriteLineAsync("250 OK");
                    break;
                case "QUIT":
                    await writer.WriteLineAsync("221 Bye");
                    return;
                default:
                    await writer.WriteLineAsync("502 Command not implemented");
                    break;
            }
        }
    }

    // Accepts any credentials. "AUTH LOGIN [user]" asks for what was not given; "AUTH PLAIN [blob]" likewise.
    static async Task Auth(string arg, StreamReader reader, StreamWriter writer)
    {
        string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string mech = parts.Length > 0 ? parts[0].ToUpperInvariant() : "";
        var challenges = new List<string>();
        if (mech == "LOGIN")
        {
            if (parts.Length < 2) challenges.Add("VXNlcm5hbWU6");   // "Username:"
            challenges.Add("UGFzc3dvcmQ6");                          // "Password:"
        }
        else if (mech == "PLAIN")
        {
            if (parts.Length < 2) challenges.Add("");
        }
        else { await writer.WriteLineAsync("504 Unrecognized authentication type"); return; }

        foreach (string challenge in challenges)
        {
            await writer.WriteLineAsync("334 " + challenge);
            string answer = await reader.ReadLineAsync();
            if (answer == null) return;
            if (answer == "*") { await writer.WriteLineAsync("501 Authentication cancelled"); return; }
        }
        await writer.WriteLineAsync("235 Authentication successful");
    }

    // Reads DATA lines up to the lone ".", writes the .eml file and returns its path (null on EOF).
    static async Task<string> ReceiveData(StreamReader reader, string from, List<string> rcpts, string outDir)
    {
        var sb = new StringBuilder();
        sb.Append("X-Mail-From: ").Append(from).Append("\r\n");
        foreach (string r in rcpts) sb.Append("X-Rcpt-To: ").Append(r).Append("\r\n");

        string line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            if (line == ".")
            {
                int n = Interlocked.Increment(ref counter);
                string path = Path.Combine(outDir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + n + ".eml");
                await File.WriteAllTextAsync(path + ".tmp", sb.ToString(), Encoding.Latin1);
                File.Move(path + ".tmp", path);
                return path;
            }
            if (line.StartsWith('.')) line = line.Substring(1);   // undo dot-stuffing
            sb.Append(line).Append("\r\n");
        }
        return null;
    }

    // "FROM:<a@b> SIZE=123" -> "a@b"; also tolerates a missing <...>.
    static string Address(string arg)
    {
        int colon = arg.IndexOf(':');
        string rest = colon >= 0 ? arg.Substring(colon + 1).Trim() : arg;
        int lt = rest.IndexOf('<'), gt = rest.IndexOf('>');
        if (lt >= 0 && gt > lt) return rest.Substring(lt + 1, gt - lt - 1);
        return rest.Split(' ')[0];
    }
}
