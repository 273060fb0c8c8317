// Stand-in for SQL Server (test/dev only): runs rewritten T-SQL on SQLite, translates the schema, types the results.
using System.Globalization;
using System.Numerics;
using Microsoft.Data.Sqlite;
using SQLitePCL;

enum K { Int, Bit, Float, Decimal, Money, DateTime, NVarChar, VarBinary, Guid }

/// <summary>A SQL Server column type as sent in TDS. Size: bytes for Int/Float, -1 for (max) strings/binaries.</summary>
record struct ColType(K Kind, int Size = 0, byte Prec = 0, byte Scale = 0)
{
    public static ColType? FromDecl(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl)) return null;
        int p = decl.IndexOf('(');
        var name = (p < 0 ? decl : decl[..p]).Trim().ToLowerInvariant();
        var args = p < 0 ? Array.Empty<string>() : decl[(p + 1)..].TrimEnd(')', ' ').Split(',', StringSplitOptions.TrimEntries);
        int Arg(int i, int def) => i < args.Length && int.TryParse(args[i], out var v) ? v : def;
        bool max = args.Length > 0 && args[0].Equals("max", StringComparison.OrdinalIgnoreCase);
        // Unlike SQL Server, which reports each column's own type, precision and length, this maps
        // every decimal or numeric to precision 38 and every date or time type to 8-byte datetime.
        // It also maps char, varchar and any unknown type to nvarchar.
        return name switch
        {
            "tinyint" or "smallint" or "int" or "integer" => new ColType(K.Int, 4),   // small ints are sent as int
            "bigint" => new ColType(K.Int, 8), "bit" => new ColType(K.Bit, 1),
            "float" => new ColType(K.Float, args.Length > 0 && Arg(0, 53) <= 24 ? 4 : 8), "real" => new ColType(K.Float, 4),
            "decimal" or "numeric" => new ColType(K.Decimal, 17, 38, (byte)Arg(1, 0)),
            "money" or "smallmoney" => new ColType(K.Money, 8),
            "datetime" or "smalldatetime" or "datetime2" or "date" or "datetimeoffset" => new ColType(K.DateTime, 8),
            "binary" or "varbinary" or "image" or "timestamp" or "rowversion" or "blob" => new ColType(K.VarBinary, max || name == "image" ? -1 : 8000),
            "uniqueidentifier" => new ColType(K.Guid, 16),
            "text" or "ntext" or "xml" => new ColType(K.NVarChar, -1),
            _ => new ColType(K.NVarChar, max ? -1 : 4000),
        };
    }
    public char KindChar => Kind switch { K.DateTime => 'd', K.NVarChar or K.VarBinary or K.Guid => 't', _ => 'n' };
}

sealed class Param { public string Name; public object Value; public bool IsString, IsDefault; }

sealed class SqlError : Exception { public readonly int Number; public SqlError(int n, string m) : base(m) => Number = n; }

/// <summary>One statement's outcome: a row set (Cols != null) or a count of changed rows.</summary>
sealed class Result { public string Verb; public List<(string Name, ColType Type)> Cols; public List<object[]> Rows; public long Changes; }

sealed class Engine
{
    public readonly object Gate = new();   // one lock per database: statements run one at a time
    object txOwner;   // the client connection whose transaction is open; others wait until it ends
    readonly SqliteConnection conn;
    readonly sqlite3 db;
    readonly Dictionary<string, Dictionary<string, ColType>> tables = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, char> columnKinds = new(StringComparer.OrdinalIgnoreCase);
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Engine(string file)
    {
        if (file != null) { File.Delete(file); conn = new SqliteConnection("Data Source=" + file); }
        else conn = new SqliteConnection("Data Source=sqlserver-standin-" + Guid.NewGuid().ToString("N") + ";Mode=Memory;Cache=Shared");
        conn.Open();
        db = conn.Handle;
        // SQL Server's default collation: case-insensitive, trailing spaces ignored in comparisons.
        conn.CreateCollation("CI", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        conn.CreateFunction("getdate", () => Fmt(DateTime.Now));
        conn.CreateFunction("getutcdate", () => Fmt(DateTime.UtcNow));
    }

    public static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    public static bool TryDate(string s, out DateTime d) =>
        DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d);

    public void LoadSchema(string sql) => ExecuteBatch(sql, new List<Param>(), stopOnError: false);

    /// <summary>Runs each statement of a batch under the database lock; stops at the first error.</summary>
    public (List<Result>, SqlError) ExecuteBatch(string sql, List<Param> ps, bool stopOnError = true, object client = null)
    {
        var byName = new Dictionary<string, Param>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in ps) byName.TryAdd(p.Name, p);
        var strings = new HashSet<string>(ps.Where(p => p.IsString).Select(p => p.Name.ToLowerInvariant()));
        var results = new List<Result>();
        SqlError last = null;
        lock (Gate)
        {
            while (txOwner != null && txOwner != client) Monitor.Wait(Gate);
            foreach (var st in Rewriter.Split(Rewriter.Tokenize(sql)))
            {
                try { var r = Statement(st, byName, strings); if (r != null) results.Add(r); }
                catch (Exception e)
                {
                    last = e as SqlError ?? new SqlError(50000, "SQL Server stand-in: " + e.Message);
                    if (stopOnError) break;
                    Console.Error.WriteLine("schema: " + last.Message);
                }
            }
        }
        return (results, stopOnError ? last : null);
    }

    /// <summary>Opens a transaction for one client connection; statements of other clients wait until it ends.</summary>
    public void Begin(object client)
    {
        lock (Gate)
        {
            while (txOwner != null && txOwner != client) Monitor.Wait(Gate);
            if (txOwner == null) Run("BEGIN", null, "BEGIN");
            txOwner = client;
        }
    }

    /// <summary>Commits or rolls back the client's open transaction, if it has one.</summary>
    public void End(object client, bool commit)
    {
        lock (Gate)
        {
            if (txOwner != client) return;
            txOwner = null;
            Monitor.PulseAll(Gate);
            Run(commit ? "COMMIT" : "ROLLBACK", null, "END");
        }
    }

    Result Statement(List<Tok> st, Dictionary<string, Param> ps, ISet<string> strings)
    {
        var verb = Rewriter.FirstWord(st);
        // SET, USE and PRINT are skipped with no result. So, unlike on SQL Server, SET options
        // take no effect, USE changes no database and PRINT sends no message.
        if (verb is "SET" or "USE" or "PRINT") return null;
        int second = Rewriter.Next(st, st.FindIndex(t => t.Kind != T.Ws));
        if (verb == "CREATE" && second > 0 && st[second].Is("TABLE")) return CreateTable(st);
        if (verb == "CREATE") st = st.Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED")).ToList();
        string sql = Rewriter.Rewrite(st, strings, c => columnKinds.TryGetValue(c, out var k) ? k : null);
        return Run(sql, ps, verb);
    }

    Result Run(string sql, Dictionary<string, Param> ps, string verb)
    {
        if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string _) != raw.SQLITE_OK) throw Error();
        using (stmt)
        {
            if (stmt == null || stmt.IsInvalid) return null;
            for (int i = 1, n = raw.sqlite3_bind_parameter_count(stmt); i <= n; i++) Bind(stmt, i, ps);
            int cols = raw.sqlite3_column_count(stmt);
            var rows = new List<object[]>();
            int rc;
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                var row = new object[cols];
                for (int c = 0; c < cols; c++)
                    row[c] = raw.sqlite3_column_type(stmt, c) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, c),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, c),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, c).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, c).ToArray(),
                        _ => null,
                    };
                rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE) throw Error();
            var res = new Result { Verb = verb };
            if (cols == 0) { res.Changes = verb is "INSERT" or "UPDATE" or "DELETE" ? raw.sqlite3_changes(db) : -1; return res; }
            res.Rows = rows;
            res.Cols = Enumerable.Range(0, cols).Select(c => (raw.sqlite3_column_name(stmt, c).utf8_to_string(), TypeOf(stmt, c, rows))).ToList();
            return res;
        }
    }

    SqlError Error()
    {
        var msg = raw.sqlite3_errmsg(db).utf8_to_string();
        // Only five SQLite messages map to SQL Server error numbers, and any other failure reports
        // 50000. The message text is SQLite's own, not SQL Server's.
        int num = msg.StartsWith("no such table") ? 208 : msg.StartsWith("no such column") ? 207 : msg.Contains("UNIQUE constraint") ? 2627
            : msg.Contains("NOT NULL constraint") ? 515 : msg.Contains("syntax error") ? 102 : 50000;
        return new SqlError(num, msg);
    }

    void Bind(sqlite3_stmt stmt, int i, Dictionary<string, Param> ps)
    {
        var name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string() ?? "?";
        string conv = name.EndsWith("__d") ? "d" : name.EndsWith("__n") ? "n" : "";
        var baseName = conv == "" ? name : name[..^3];
        if (!ps.TryGetValue(baseName, out var p)) throw new SqlError(137, $"Must declare the scalar variable \"{baseName}\".");
        object v = p.Value;
        if (v is string s)
        {
            if (conv == "d" && TryDate(s, out var d)) v = Fmt(d);
            else if (conv == "n" && long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, Inv, out var l)) v = l;
            else if (conv == "n" && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var f)) v = f;
            else if (conv == "" && long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out var l2) && l2.ToString(Inv) == s) v = l2;
        }
        switch (v)
        {
            case null: raw.sqlite3_bind_null(stmt, i); break;
            case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
            case int n: raw.sqlite3_bind_int64(stmt, i, n); break;
            case short n: raw.sqlite3_bind_int64(stmt, i, n); break;
            case byte n: raw.sqlite3_bind_int64(stmt, i, n); break;
            case bool b: raw.sqlite3_bind_int64(stmt, i, b ? 1 : 0); break;
            case double f: raw.sqlite3_bind_double(stmt, i, f); break;
            case float f: raw.sqlite3_bind_double(stmt, i, f); break;
            // Decimal parameters are stored as double, so digits beyond about 15 to 17 significant
            // places are lost. SQL Server's decimal keeps them exactly.
            case decimal m: raw.sqlite3_bind_double(stmt, i, (double)m); break;
            case DateTime d: raw.sqlite3_bind_text(stmt, i, Fmt(d)); break;
            case Guid g: raw.sqlite3_bind_text(stmt, i, g.ToString().ToUpperInvariant()); break;
            case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
            default: raw.sqlite3_bind_text(stmt, i, Convert.ToString(v, Inv)); break;
        }
    }

    /// <summary>Declared type of the origin column (schema map, then SQLite's decltype), else inferred from the values.</summary>
    ColType TypeOf(sqlite3_stmt stmt, int c, List<object[]> rows)
    {
        var tbl = raw.sqlite3_column_table_name(stmt, c).utf8_to_string();
        var org = raw.sqlite3_column_origin_name(stmt, c).utf8_to_string();
        ColType? t = tbl != null && org != null && tables.TryGetValue(tbl, out var m) && m.TryGetValue(org, out var ct) ? ct
            : ColType.FromDecl(raw.sqlite3_column_decltype(stmt, c).utf8_to_string());
        var vals = rows.Select(r => r[c]).Where(v => v != null).ToList();
        if (t == null)
        {
            if (vals.Count == 0) t = new ColType(K.NVarChar, 4000);
            else if (vals.All(v => v is long)) t = new ColType(K.Int, 4);
            else if (vals.All(v => v is long or double)) t = new ColType(K.Float, 8);
            else if (vals.All(v => v is byte[])) t = new ColType(K.VarBinary, 8000);
            else if (vals.All(v => v is string s && s.Length >= 19 && s[4] == '-' && s[10] == ' ' && TryDate(s, out _))) t = new ColType(K.DateTime, 8);
            else t = new ColType(K.NVarChar, 4000);
        }
        var r = t.Value;
        if (r.Kind == K.Int && r.Size < 8 && vals.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue) || v is double))
            r = r with { Size = 8 };
        if (r.Kind == K.NVarChar && r.Size > 0 && vals.Any(v => v is string s && s.Length > 4000)) r = r with { Size = -1 };
        if (r.Kind == K.VarBinary && r.Size > 0 && vals.Any(v => v is byte[] b && b.Length > 8000)) r = r with { Size = -1 };
        return r;
    }

    /// <summary>CREATE TABLE in T-SQL -> SQLite, recording each column's declared type.</summary>
    Result CreateTable(List<Tok> st)
    {
        var t = st.Where(x => x.Kind != T.Ws).ToList();
        int open = t.FindIndex(x => x.Is("("));
        if (open < 0) throw new SqlError(102, "Incorrect syntax near CREATE TABLE.");
        string table = t[open - 1].Text;
        var items = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
        for (int k = open + 1, end = Rewriter.Close(t, open); k < end; k++)
        {
            if (t[k].Is("(")) depth++; else if (t[k].Is(")")) depth--;
            if (t[k].Is(",") && depth == 0) { items.Add(cur); cur = new List<Tok>(); } else cur.Add(t[k]);
        }
        items.Add(cur);
        var cols = new Dictionary<string, ColType>(StringComparer.OrdinalIgnoreCase);
        var defs = new List<string>(); var keys = new List<string>();
        bool identity = false; long seed = 1;
        foreach (var it in items.Where(i => i.Count > 0))
        {
            int k = it[0].Is("CONSTRAINT") ? 2 : 0;
            if (k >= it.Count) continue;
            if (it[k].Is("PRIMARY") || it[k].Is("UNIQUE"))
            {
                int o = it.FindIndex(x => x.Is("("));
                if (o > 0) keys.Add((it[k].Is("PRIMARY") ? "PRIMARY KEY (" : "UNIQUE (")
                    + string.Join(", ", it.Skip(o + 1).Take(Rewriter.Close(it, o) - o - 1).Where(x => x.IsName && !x.Is("ASC") && !x.Is("DESC")).Select(x => Rewriter.Quote(x.Text))) + ")");
                continue;
            }
            // Foreign keys, CHECK constraints, inline indexes and computed columns are dropped, so
            // none of them is enforced or computed here as it would be on SQL Server.
            if (it[k].Is("FOREIGN") || it[k].Is("CHECK") || it[k].Is("INDEX") || it.Count < 2 || it[1].Is("AS")) continue;
            string name = it[0].Text, type = it[1].Text; int j = 2;
            if (j < it.Count && it[j].Is("("))
            {
                int e = Rewriter.Close(it, j);
                type += "(" + string.Join("", it.Skip(j + 1).Take(e - j - 1).Select(x => x.Text)) + ")";
                j = e + 1;
            }
            var ct = ColType.FromDecl(type).Value;
            cols[name] = ct;
            var mods = new List<string>();
            bool idCol = false;
            for (; j < it.Count; j++)
            {
                if (it[j].Is("IDENTITY"))
                {
                    idCol = identity = true;
                    // Only the seed of IDENTITY(seed, increment) is kept, so keys step by one
                    // whatever increment SQL Server would use.
                    if (j + 2 < it.Count && it[j + 1].Is("(")) { long.TryParse(it[j + 2].Text, out seed); j = Rewriter.Close(it, j + 1); }
                }
                else if (it[j].Is("NOT") && j + 1 < it.Count && it[j + 1].Is("NULL")) { mods.Add("NOT NULL"); j++; }
                else if (it[j].Is("PRIMARY")) { mods.Add("PRIMARY KEY"); j++; }
                else if (it[j].Is("UNIQUE")) mods.Add("UNIQUE");
                else if (it[j].Is("CONSTRAINT") || it[j].Is("COLLATE")) j++;
                else if (it[j].Is("DEFAULT") && j + 1 < it.Count)
                {
                    int e = it[j + 1].Is("-") ? j + 2 : j + 1;
                    if (it[j + 1].Is("(")) e = Rewriter.Close(it, j + 1);
                    else if (e + 1 < it.Count && it[e + 1].Is("(")) e = Rewriter.Close(it, e + 1);
                    var expr = it.Skip(j + 1).Take(e - j).ToList();
                    mods.Add("DEFAULT (" + Rewriter.Rewrite(expr, new HashSet<string>(), _ => null).Trim() + ")");
                    j = e;
                }
            }
            if (idCol) { mods.Remove("PRIMARY KEY"); mods.Insert(0, "PRIMARY KEY AUTOINCREMENT"); }
            string decl = idCol ? "INTEGER" : type.Replace("(max)", "", StringComparison.OrdinalIgnoreCase).Replace("(MAX)", "");
            if (ct.Kind == K.NVarChar) mods.Add("COLLATE CI");
            defs.Add(Rewriter.Quote(name) + " " + decl + " " + string.Join(" ", mods));
        }
        if (!identity) defs.AddRange(keys); else defs.AddRange(keys.Where(x => !x.StartsWith("PRIMARY")));
        Run($"CREATE TABLE {Rewriter.Quote(table)} ({string.Join(", ", defs)})", null, "CREATE");
        if (identity && seed != 1) Run($"INSERT INTO sqlite_sequence(name, seq) VALUES ('{table.Replace("'", "''")}', {seed - 1})", null, "INSERT");
        tables[table] = cols;
        foreach (var (c, ty) in cols) columnKinds.TryAdd(c, ty.KindChar);
        return new Result { Verb = "CREATE", Changes = -1 };
    }

    /// <summary>Converts a stored SQLite value to the CLR value the TDS writer sends for a column type.</summary>
    public static object ToClr(object v, ColType t)
    {
        if (v == null) return null;
        try
        {
            switch (t.Kind)
            {
                case K.Int: return v is string si ? long.Parse(si.Trim(), Inv) : Convert.ToInt64(v is double d0 ? Math.Truncate(d0) : v, Inv);
                case K.Bit: return v is string sb ? sb.Trim() is "1" or "true" or "True" : Convert.ToDouble(v, Inv) != 0;
                case K.Float: return Convert.ToDouble(v, Inv);
                case K.Decimal: case K.Money: return v is double dd ? (decimal)dd : Convert.ToDecimal(v, Inv);
                case K.DateTime:
                    if (v is string sd && TryDate(sd, out var dt)) return dt;
                    throw new FormatException();
                case K.Guid: return v is byte[] gb ? new Guid(gb) : Guid.Parse(Convert.ToString(v, Inv));
                case K.VarBinary: return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
                default: return v is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : Convert.ToString(v, Inv);
            }
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            throw new SqlError(245, $"Conversion failed when converting the value '{v}' to data type {t.Kind.ToString().ToLowerInvariant()}.");
        }
    }

    /// <summary>decimal -> (sign, 16-byte little-endian magnitude scaled by 10^scale).</summary>
    public static (bool Positive, byte[] Magnitude) DecimalBytes(decimal d, int scale)
    {
        d = Math.Round(d, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
        var bits = decimal.GetBits(d);
        int sc = (bits[3] >> 16) & 0xFF;
        var m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
        m *= BigInteger.Pow(10, scale - sc);
        var bytes = new byte[16];
        var mb = m.ToByteArray(isUnsigned: true);
        Array.Copy(mb, bytes, Math.Min(16, mb.Length));
        return (d >= 0, bytes);
    }
}
