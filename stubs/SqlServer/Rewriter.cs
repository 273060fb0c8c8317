// Stand-in for SQL Server (test/dev only): tokenizer and the small T-SQL -> SQLite rewrite pass.
using System.Text;

enum T { Ws, Word, Str, Ident, Param, Num, Op }

sealed class Tok
{
    public T Kind; public string Text, Out, Pre;   // Text: raw value (unquoted for Str/Ident); Out: emitted SQL; Pre: text emitted before it
    public Tok(T k, string t) { Kind = k; Text = t; }
    public bool Is(string w) => (Kind == T.Word || Kind == T.Op) && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
    public bool IsName => Kind == T.Word || Kind == T.Ident;
}

static class Rewriter
{
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) {
        "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "PAGLOCK", "TABLOCK", "TABLOCKX",
        "READPAST", "XLOCK", "NOWAIT", "SERIALIZABLE", "READCOMMITTED", "REPEATABLEREAD" };
    static readonly HashSet<string> CompareOps = new() { "=", "<", ">", "<=", ">=", "<>", "!=" };

    public static List<Tok> Tokenize(string s)
    {
        var list = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i]; int st = i;
            if (char.IsWhiteSpace(c)) { while (i < n && char.IsWhiteSpace(s[i])) i++; list.Add(new Tok(T.Ws, " ")); }
            else if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; list.Add(new Tok(T.Ws, " ")); }
            else if (c == '/' && i + 1 < n && s[i + 1] == '*')
            { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; list.Add(new Tok(T.Ws, " ")); }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                list.Add(new Tok(T.Str, ReadQuoted(s, ref i, '\'', '\'')));
            }
            else if (c == '[') list.Add(new Tok(T.Ident, ReadQuoted(s, ref i, '[', ']')));
            else if (c == '"') list.Add(new Tok(T.Ident, ReadQuoted(s, ref i, '"', '"')));
            else if (c == '@') { i++; while (i < n && (IsWordChar(s[i]) || s[i] == '@')) i++; list.Add(new Tok(T.Param, s[st..i])); }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                list.Add(new Tok(T.Num, s[st..i]));
            }
            else if (IsWordChar(c)) { while (i < n && IsWordChar(s[i])) i++; list.Add(new Tok(T.Word, s[st..i])); }
            else
            {
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                i += two is "<=" or ">=" or "<>" or "!=" or "||" or "!<" or "!>" ? 2 : 1;
                list.Add(new Tok(T.Op, s[st..i]));
            }
        }
        return list;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';

    static string ReadQuoted(string s, ref int i, char open, char close)
    {
        var sb = new StringBuilder(); i++;
        while (i < s.Length)
        {
            if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
            sb.Append(s[i++]);
        }
        return sb.ToString();
    }

    /// <summary>Split at top-level ';' (and GO lines), dropping empty statements.</summary>
    public static List<List<Tok>> Split(List<Tok> toks)
    {
        var res = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
        foreach (var t in toks)
        {
            if (t.Is("(")) depth++; else if (t.Is(")")) depth--;
            if ((t.Is(";") && depth <= 0) || (t.Is("GO") && cur.All(x => x.Kind == T.Ws)))
            { if (cur.Any(x => x.Kind != T.Ws)) res.Add(cur); cur = new List<Tok>(); depth = 0; continue; }
            cur.Add(t);
        }
        if (cur.Any(x => x.Kind != T.Ws)) res.Add(cur);
        return res;
    }

    public static string FirstWord(List<Tok> s) => s.FirstOrDefault(t => t.Kind != T.Ws)?.Text.ToUpperInvariant() ?? "";

    public static int Next(List<Tok> s, int i) { for (i++; i < s.Count; i++) if (s[i].Kind != T.Ws) return i; return -1; }
    public static int Prev(List<Tok> s, int i) { for (i--; i >= 0; i--) if (s[i].Kind != T.Ws) return i; return -1; }
    static Tok At(List<Tok> s, int i) => i >= 0 && i < s.Count ? s[i] : null;

    /// <summary>Index of the ')' matching the '(' at i.</summary>
    public static int Close(List<Tok> s, int i)
    {
        int d = 0;
        for (; i < s.Count; i++) { if (s[i].Is("(")) d++; else if (s[i].Is(")") && --d == 0) return i; }
        return s.Count - 1;
    }

    public static string Quote(string ident) => "\"" + ident.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// Rewrites one statement for SQLite. stringParams: lower-case names of parameters sent as character data;
    /// colType(name) gives the declared kind of a column name ('d' datetime, 'n' numeric, 't' text, null unknown).
    /// A string parameter compared with (or inserted into) a datetime/numeric column is renamed @p__d / @p__n so
    /// the binder converts it as SQL Server's implicit conversion would.
    /// </summary>
    public static string Rewrite(List<Tok> s, ISet<string> stringParams, Func<string, char?> colType)
    {
        foreach (var t in s) t.Out = t.Pre = null;
        if (s.Count == 0 || s[^1].Kind != T.Ws) s.Add(new Tok(T.Ws, " "));
        var insertCols = InsertColumnMap(s);
        for (int i = 0; i < s.Count; i++)
        {
            var t = s[i]; int nx = Next(s, i);
            // Table hints and index options in WITH (...), and bare hints such as (NOLOCK), are
            // removed. They change no locking here as they would on SQL Server.
            if (t.Is("WITH") && At(s, nx) is { } w && w.Is("("))            // table hints / index options: WITH (...)
            { int e = Close(s, nx); for (int k = i; k <= e; k++) s[k].Out = ""; i = e; continue; }
            if (t.Is("(") && At(s, nx) is { Kind: T.Word } h && Hints.Contains(h.Text) && At(s, Next(s, nx)) is { } c && c.Is(")"))
            { int e = Next(s, nx); for (int k = i; k <= e; k++) s[k].Out = ""; i = e; continue; }
            if (t.IsName && t.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && At(s, nx) is { } dot && dot.Is("."))
            { t.Out = ""; dot.Out = ""; i = nx; continue; }
            switch (t.Kind)
            {
                case T.Ident: t.Out = Quote(t.Text); break;
                case T.Str:   // a date literal compared with or stored into a datetime column takes the stored form
                    var lit = ContextType(s, i, insertCols, colType) == 'd' && Engine.TryDate(t.Text, out var dt) ? Engine.Fmt(dt) : t.Text;
                    t.Out = "'" + lit.Replace("'", "''") + "'" + CollateIfCompared(s, i);
                    break;
                case T.Param:
                    var up = t.Text.ToUpperInvariant();
                    if (up == "@@IDENTITY") t.Out = "last_insert_rowid()";
                    else
                    {
                        var name = t.Text.ToLowerInvariant();
                        char? ctx = stringParams.Contains(name) ? ContextType(s, i, insertCols, colType) : null;
                        t.Out = (ctx == 'd' ? name + "__d" : ctx == 'n' ? name + "__n" : name) + (stringParams.Contains(name) ? CollateIfCompared(s, i) : "");
                    }
                    break;
                case T.Word:
                    var u = t.Text.ToUpperInvariant();
                    // SCOPE_IDENTITY and @@IDENTITY both become last_insert_rowid, and every
                    // client shares the engine's one SQLite connection. So this gives the last
                    // insert made by any client, not one kept per session as on SQL Server. LEN
                    // becomes LENGTH, which counts trailing spaces that SQL Server's LEN ignores.
                    if (u == "SCOPE_IDENTITY") t.Out = "last_insert_rowid";
                    else if (u == "ISNULL" && At(s, nx) is { } p && p.Is("(")) t.Out = "IFNULL";
                    else if (u == "LEN" && At(s, nx) is { } p2 && p2.Is("(")) t.Out = "LENGTH";
                    else if (u == "TOP") i = RewriteTop(s, i);
                    break;
                case T.Op when t.Text == "+":
                    // + becomes || only next to a string literal or a string parameter. Two text
                    // columns joined with + are added as numbers by SQLite instead of concatenated
                    // as on SQL Server.
                    if (IsStringy(At(s, Prev(s, i)), stringParams) || IsStringy(At(s, nx), stringParams)) t.Out = "||";
                    break;
            }
        }
        QualifyOrderBy(s);
        var sb = new StringBuilder();
        foreach (var t in s) sb.Append(t.Pre).Append(t.Out ?? t.Text);
        return sb.ToString();
    }

    /// <summary>Text compared with = &lt; &gt; etc. uses the case-insensitive collation even when the other side is an expression.</summary>
    static string CollateIfCompared(List<Tok> s, int i) => At(s, Prev(s, i)) is { Kind: T.Op } p && CompareOps.Contains(p.Text) ? " COLLATE CI" : "";

    static bool IsStringy(Tok t, ISet<string> sp) => t != null && (t.Kind == T.Str || (t.Kind == T.Param && sp.Contains(t.Text.ToLowerInvariant())));

    /// <summary>SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n (at the end of that SELECT's level).</summary>
    static int RewriteTop(List<Tok> s, int i)
    {
        int a = Next(s, i); if (a < 0) return i;
        int last = a; string n;
        if (s[a].Is("(")) { last = Close(s, a); n = string.Concat(s.Skip(a + 1).Take(last - a - 1).Select(x => x.Kind == T.Param ? x.Text.ToLowerInvariant() : x.Text)); }
        else if (s[a].Kind is T.Num or T.Param) n = s[a].Kind == T.Param ? s[a].Text.ToLowerInvariant() : s[a].Text;
        else return i;
        for (int k = i; k <= last; k++) s[k].Out = "";
        int depth = 0, end = s.Count - 1;
        for (int k = last + 1; k < s.Count; k++)
        {
            if (s[k].Is("(")) depth++;
            else if (s[k].Is(")") && --depth < 0) { end = k; break; }
        }
        s[end].Pre = " LIMIT " + n + " ";
        return last;
    }

    /// <summary>ORDER BY X where X is only in the select list as q.X (a join): qualify it, as SQL Server resolves it.</summary>
    static void QualifyOrderBy(List<Tok> s)
    {
        var depthAt = new int[s.Count]; int d = 0;
        for (int i = 0; i < s.Count; i++) { if (s[i].Is("(")) d++; depthAt[i] = d; if (s[i].Is(")")) d--; }
        for (int i = 0; i < s.Count; i++)
        {
            if (!s[i].Is("ORDER") || At(s, Next(s, i)) is not { } by || !by.Is("BY")) continue;
            int dep = depthAt[i], sel = -1, from = -1;
            for (int k = i - 1; k >= 0 && depthAt[k] >= dep; k--)
            {
                if (depthAt[k] != dep) continue;
                if (s[k].Is("FROM")) from = k;
                if (s[k].Is("SELECT")) { sel = k; break; }
            }
            if (sel < 0 || from < 0) continue;
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var item = new List<Tok>();
            for (int k = sel + 1; k <= from; k++)
            {
                if (k == from || (s[k].Is(",") && depthAt[k] == dep))
                {
                    if (item.Count == 3 && item[0].IsName && item[1].Is(".") && item[2].IsName) map.TryAdd(item[2].Text, item[0].Out ?? item[0].Text);
                    item.Clear();
                }
                else if (s[k].Kind != T.Ws && (s[k].Out ?? "x") != "") item.Add(s[k]);
            }
            for (int k = Next(s, i) + 1; k < s.Count && depthAt[k] >= dep; k++)
            {
                if (depthAt[k] != dep || !s[k].IsName) continue;
                if (s[k].Is("LIMIT")) break;
                if (At(s, Prev(s, k)) is { } pd && pd.Is(".") || At(s, Next(s, k)) is { } nd && (nd.Is(".") || nd.Is("("))) continue;
                if (map.TryGetValue(s[k].Text, out var q)) s[k].Out = q + "." + (s[k].Out ?? s[k].Text);
            }
        }
    }

    /// <summary>For INSERT INTO t (c1, c2) VALUES (@a, 'b'): token index of each single-parameter or literal value -> column name.</summary>
    static Dictionary<int, string> InsertColumnMap(List<Tok> s)
    {
        var map = new Dictionary<int, string>();
        if (FirstWord(s) != "INSERT") return map;
        int open = s.FindIndex(t => t.Is("(")), vals = s.FindIndex(t => t.Is("VALUES"));
        if (open < 0 || vals < open) return map;
        var cols = new List<string>();
        for (int k = open + 1, end = Close(s, open); k < end; k++) if (s[k].IsName) cols.Add(s[k].Text);
        int vo = Next(s, vals); if (vo < 0 || !s[vo].Is("(")) return map;
        int idx = 0, depth = 0; var item = new List<int>();
        for (int k = vo + 1; k <= Close(s, vo); k++)
        {
            if (s[k].Is("(")) depth++;
            if ((s[k].Is(",") && depth == 0) || (s[k].Is(")") && depth == 0))
            { if (item.Count == 1 && s[item[0]].Kind is T.Param or T.Str && idx < cols.Count) map[item[0]] = cols[idx]; idx++; item.Clear(); continue; }
            if (s[k].Is(")")) depth--;
            if (s[k].Kind != T.Ws) item.Add(k);
        }
        return map;
    }

    static char? ContextType(List<Tok> s, int i, Dictionary<int, string> insertCols, Func<string, char?> colType)
    {
        if (insertCols.TryGetValue(i, out var col)) return colType(col);
        var p = At(s, Prev(s, i));
        if (p == null) return null;
        Tok c = null;
        if (CompareOps.Contains(p.Text) && p.Kind == T.Op || p.Is("LIKE")) c = At(s, Prev(s, Prev(s, i)));
        else if (p.Is("BETWEEN")) c = At(s, Prev(s, Prev(s, i)));
        else if (p.Is("AND"))
        {
            int v = Prev(s, Prev(s, i)), b = Prev(s, v);
            if (At(s, b) is { } bt && bt.Is("BETWEEN")) c = At(s, Prev(s, b));
        }
        if (c == null && At(s, Next(s, i)) is { Kind: T.Op } op && CompareOps.Contains(op.Text)) c = At(s, Next(s, Next(s, i)));
        return c != null && c.IsName ? colType(c.Text) : null;
    }
}
