// Stand-in for two outside HTTP services. TEST/DEV ONLY.
//   1. The payment gateway that WalletAPI posts its callbacks to (URL_Fenrivel + "apiGatway/...").
//   2. The exchange-rate sources that CurrencyAPIRate reads (openexchangerates and
//      exchangerate-api response shapes).
//
// Usage: dotnet HttpServices.dll <port> <outdir> <rates-file>
//
// Listens on http://127.0.0.1:<port>/ (also answers Host: localhost) and prints "READY <port>" once listening.
//
// POST <any path containing "apiGatway/">   e.g. /apiGatway/get_usr_trans?acc=..., /apiGatway/get_wal_trans?uid=...,
//      /apiGatway/ctr_cc?uid=..., /apiGatway/make_cc?uid=..., /apiGatway/get_usr_legr?acc=...
//   Answers 200 {"result":true} (the wallet only checks the status code) and stores the raw request
//   body in <outdir> (created if missing) as <last path segment>-<yyyyMMddHHmmssfff>-<n>.json.
//
// GET <path containing "exchrate">          e.g. /exchrate/USD, /exchrate/EUR
//   exchangerate-api shape: { result, documentation, terms_of_use, time_last_update_unix, ...,
//   base_code, conversion_rates: { CODE: value, ... } }. The base currency is the last path segment
//   (005 requests tbl_Curr_Source.URL + BASE, so set URL to "http://127.0.0.1:<port>/exchrate/");
//   no segment after "exchrate" means USD, an unknown code gives 404 {"result":"error",...}.
// GET <any other path>                      e.g. /openrate, /api/latest.json
//   openexchangerates shape: { disclaimer, license, timestamp, base: "USD", rates: { CODE: value, ... } }.
//
// Rates file: plain text, one "CODE value" per line (e.g. "AED 3.6725"), base USD; blank lines and
// lines starting with '#' are ignored; USD=1 is added if missing. It is re-read on every request.
// Other base currencies are computed as rate(CODE) / rate(BASE).

using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;

if (args.Length != 3 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: HttpServices <port> <outdir> <rates-file>");
    return 2;
}
string outDir = Path.GetFullPath(args[1]);
string ratesFile = Path.GetFullPath(args[2]);
Directory.CreateDirectory(outDir);

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Prefixes.Add($"http://localhost:{port}/");   // same loopback socket, accepts "Host: localhost"
listener.Start();
Console.WriteLine("READY " + port);
Console.Out.Flush();

while (true)
{
    HttpListenerContext ctx = await listener.GetContextAsync();
    _ = Task.Run(() => Handlers.Handle(ctx, outDir, ratesFile));
}

static class Handlers
{
    static int counter;

    public static async Task Handle(HttpListenerContext ctx, string outDir, string ratesFile)
    {
        HttpListenerRequest req = ctx.Request;
        string path = req.Url.AbsolutePath;
        string note = "";
        int status;
        string body;
        try
        {
            if (req.HttpMethod == "POST" && path.Contains("apiGatway/", StringComparison.OrdinalIgnoreCase))
            {
                note = " -> " + await SaveBody(req, path, outDir);
                (status, body) = (200, "{\"result\":true}");
            }
            else if (req.HttpMethod == "GET")
                (status, body) = Rates(path, ratesFile);
            else
                (status, body) = (404, "{\"error\":\"not found\"}");
        }
        catch (Exception ex)
        {
            (status, body) = (500, JsonSerializer.Serialize(new { error = ex.Message }));
        }
        Console.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery} {status}{note}");

        byte[] bytes = Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        await ctx.Response.OutputStream.WriteAsync(bytes);
        ctx.Response.Close();
    }

    // Stores the raw body; written under a .tmp name and renamed so *.json files are always complete.
    static async Task<string> SaveBody(HttpListenerRequest req, string path, string outDir)
    {
        var data = new MemoryStream();
        await req.InputStream.CopyToAsync(data);
        string name = path.TrimEnd('/').Split('/')[^1];
        int n = Interlocked.Increment(ref counter);
        string file = Path.Combine(outDir, $"{name}-{DateTime.Now:yyyyMMddHHmmssfff}-{n}.json");
        await File.WriteAllBytesAsync(file + ".tmp", data.ToArray());
        File.Move(file + ".tmp", file);
        return file;
    }

    static (int, string) Rates(string path, string ratesFile)
    {
        Dictionary<string, double> usdRates = ReadRates(ratesFile);
        DateTimeOffset now = DateTimeOffset.UtcNow;
        var opts = new JsonSerializerOptions { WriteIndented = true };

        if (!path.Contains("exchrate", StringComparison.OrdinalIgnoreCase))
        {
            return (200, JsonSerializer.Serialize(new
            {
                disclaimer = "Test stand-in data, not real exchange rates.",
                license = "Test stand-in.",
                timestamp = now.ToUnixTimeSeconds(),
                @base = "USD",
                rates = usdRates,
            }, opts));
        }

        string last = path.TrimEnd('/').Split('/')[^1].ToUpperInvariant();
        string baseCode = last.Contains("EXCHRATE") ? "USD" : last;
        if (!usdRates.TryGetValue(baseCode, out double baseRate))
            return (404, "{\"result\":\"error\",\"error-type\":\"unsupported-code\"}");

        var rebased = usdRates.ToDictionary(kv => kv.Key, kv => kv.Value / baseRate);
        DateTimeOffset next = now.AddDays(1);
        return (200, JsonSerializer.Serialize(new
        {
            result = "success",
            documentation = "Test stand-in.",
            terms_of_use = "Test stand-in.",
            time_last_update_unix = now.ToUnixTimeSeconds(),
            time_last_update_utc = now.ToString("r", CultureInfo.InvariantCulture),
            time_next_update_unix = next.ToUnixTimeSeconds(),
            time_next_update_utc = next.ToString("r", CultureInfo.InvariantCulture),
            base_code = baseCode,
            conversion_rates = rebased,
        }, opts));
    }

    // "CODE value" per line, values relative to USD.
    static Dictionary<string, double> ReadRates(string ratesFile)
    {
        var rates = new Dictionary<string, double>();
        foreach (string raw in File.ReadAllLines(ratesFile))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith('#')) continue;
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw new FormatException("bad line in rates file: " + raw);
            rates[parts[0].ToUpperInvariant()] = value;
        }
        rates.TryAdd("USD", 1.0);
        return rates;
    }
}
