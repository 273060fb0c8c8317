// Stand-in for SQL Server (test/dev only): TDS 7.4 server side (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql,
// transaction manager begin/commit/rollback, attention) with MARS over SMP (MC-SMP: SYN/ACK/FIN/DATA, per-session sequence numbers and windows).
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

/// <summary>Little-endian reader over one TDS message.</summary>
sealed class Rd
{
    readonly byte[] b; public int Pos;
    public Rd(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool End => Pos >= b.Length;
    public byte Peek => b[Pos];
    public byte U8() => b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public long I64() { var v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string UStr(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public long UInt(int n) { long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[Pos + i]; Pos += n; return v; }
}

/// <summary>Little-endian token stream writer.</summary>
sealed class Wr
{
    readonly MemoryStream ms = new();
    public long LastDone = -1;
    public void U8(int v) => ms.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Raw(byte[] b) => ms.Write(b);
    public void BStr(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public void UsStr(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => ms.ToArray();
    public void Token(int token, Action<Wr> body) { var w = new Wr(); body(w); var b = w.ToArray(); U8(token); U16(b.Length); Raw(b); }
    public void Done(int token, int status, int cmd, long rows) { LastDone = ms.Position; U8(token); U16(status); U16(cmd); I64(rows); }
    public void ClearLastMore() { if (LastDone >= 0) { var b = ms.GetBuffer(); b[LastDone + 1] &= 0xFE; } }
    public void Error(int number, string msg) =>
        Token(0xAA, w => { w.I32(number); w.U8(1); w.U8(16); w.UsStr(msg); w.BStr("STANDIN"); w.BStr(""); w.I32(1); });
}

sealed class TdsConnection
{
    const int DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
    static readonly DateTime Epoch1900 = new(1900, 1, 1);
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Engine engine;
    readonly object writeLock = new();
    readonly Dictionary<ushort, Session> sessions = new();
    public int PacketSize = 4096;
    public bool Mars;
    long transactionId;

    public TdsConnection(TcpClient c, Engine e) { client = c; net = c.GetStream(); engine = e; }

    public void Run()
    {
        var plain = new Session(this, 0, false);
        try
        {
            var (type, data) = ReadPlainMessage();
            if (type != 0x12) return;
            plain.Send(PreLoginReply(data));
            (type, data) = ReadPlainMessage();
            if (type != 0x10) return;
            plain.Send(LoginReply(data));
            if (!Mars) { plain.Start(); while (true) { var h = ReadExact(8); plain.Feed(h); plain.Feed(ReadExact(BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8)); } }
            while (true) SmpPacket();
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine("connection dropped: " + e); }
        finally
        {
            plain.Close();
            lock (sessions) foreach (var s in sessions.Values) s.Close();
            engine.End(this, false);
            client.Close();
        }
    }

    byte[] ReadExact(int n)
    {
        var b = new byte[n];
        for (int o = 0; o < n;) { int r = net.Read(b, o, n - o); if (r <= 0) throw new EndOfStreamException(); o += r; }
        return b;
    }

    (byte, byte[]) ReadPlainMessage()
    {
        var ms = new MemoryStream(); byte type;
        while (true)
        {
            var h = ReadExact(8); type = h[0];
            ms.Write(ReadExact(BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8));
            if ((h[1] & 1) != 0) return (type, ms.ToArray());
        }
    }

    public void Write(byte[] header, byte[] payload)
    {
        lock (writeLock) { net.Write(header); if (payload.Length > 0) net.Write(payload); }
    }

    /// <summary>SMP header: SMID 0x53, flags, session id, length, sequence number, window (all little-endian).</summary>
    public void WriteSmp(byte flags, ushort sid, uint seq, uint window, byte[] payload)
    {
        var h = new byte[16];
        h[0] = 0x53; h[1] = flags;
        BinaryPrimitives.WriteUInt16LittleEndian(h.AsSpan(2), sid);
        BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(4), (uint)(16 + payload.Length));
        BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(8), seq);
        BinaryPrimitives.WriteUInt32LittleEndian(h.AsSpan(12), window);
        Write(h, payload);
    }

    void SmpPacket()
    {
        var h = ReadExact(16);
        if (h[0] != 0x53) throw new IOException("not an SMP packet");
        byte flags = h[1];
        ushort sid = BinaryPrimitives.ReadUInt16LittleEndian(h.AsSpan(2));
        uint len = BinaryPrimitives.ReadUInt32LittleEndian(h.AsSpan(4)), seq = BinaryPrimitives.ReadUInt32LittleEndian(h.AsSpan(8));
        uint window = BinaryPrimitives.ReadUInt32LittleEndian(h.AsSpan(12));
        var payload = ReadExact((int)len - 16);
        Session s;
        lock (sessions)
        {
            if (flags == 0x01) { sessions[sid] = s = new Session(this, sid, true); s.Start(); }
            else if (!sessions.TryGetValue(sid, out s)) return;
            if (flags == 0x04) sessions.Remove(sid);
        }
        s.OnWindow(window);
        if (flags == 0x04) s.Close();
        else if (flags == 0x08) { s.Feed(payload); s.OnData(seq); }
    }

    byte[] PreLoginReply(byte[] d)
    {
        for (int i = 0; i < d.Length && d[i] != 0xFF; i += 5)
            if (d[i] == 0x04 && BinaryPrimitives.ReadUInt16BigEndian(d.AsSpan(i + 3)) > 0) Mars = d[BinaryPrimitives.ReadUInt16BigEndian(d.AsSpan(i + 1))] == 1;
        // Encryption is always answered as not supported (value 2), so no TLS handshake ever
        // follows. SQL Server can always encrypt at least the login.
        var opts = new (byte, byte[])[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new[] { (byte)(Mars ? 1 : 0) }) };
        var head = new MemoryStream(); var body = new MemoryStream();
        int off = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts)
        {
            head.WriteByte(tok); head.WriteByte((byte)((off + body.Length) >> 8)); head.WriteByte((byte)(off + body.Length));
            head.WriteByte(0); head.WriteByte((byte)val.Length); body.Write(val);
        }
        head.WriteByte(0xFF); head.Write(body.ToArray());
        return head.ToArray();
    }

    byte[] LoginReply(byte[] d)
    {
        // Only the packet size and database name are read from LOGIN7, so any user and password
        // succeed and the database name is echoed without a check. SQL Server verifies the login
        // and rejects a database that does not exist.
        int size = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
        PacketSize = size is >= 512 and <= 32767 ? size : 4096;
        int ib = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(68)), cch = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(70));
        var db = cch > 0 ? Encoding.Unicode.GetString(d, ib, cch * 2) : "master";
        var w = new Wr();
        w.Token(0xE3, x => { x.U8(1); x.BStr(db); x.BStr("master"); });
        w.Token(0xE3, x => { x.U8(7); x.U8(5); x.Raw(Collation); x.U8(0); });
        w.Token(0xAD, x => { x.U8(1); x.Raw(new byte[] { 0x74, 0, 0, 4 }); x.BStr("Microsoft SQL Server"); x.Raw(new byte[] { 15, 0, 0x07, 0xD0 }); });
        w.Token(0xE3, x => { x.U8(4); x.BStr(PacketSize.ToString()); x.BStr("4096"); });
        w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }

    /// <summary>Handles one complete request message of a session and returns the response token stream.</summary>
    public byte[] Handle(byte type, byte[] d)
    {
        var w = new Wr();
        try
        {
            switch (type)
            {
                case 0x01: return Execute(Encoding.Unicode.GetString(d, SkipHeaders(d), d.Length - SkipHeaders(d)), new List<Param>(), false);
                case 0x03: return Rpc(d);
                // Attention is queued behind the session's earlier requests and only acknowledged,
                // and nothing is cancelled. SQL Server stops the running request.
                case 0x06: w.Done(0xFD, DoneAttn, 0, 0); return w.ToArray();
                case 0x0E: return TransactionRequest(d);
                // Bulk load and all other types not listed above get error 50000 here. SQL Server
                // accepts bulk load.
                default: throw new SqlError(50000, $"TDS message type 0x{type:X2} is not supported by the SQL Server stand-in.");
            }
        }
        catch (SqlError e) { w.Error(e.Number, e.Message); }
        catch (Exception e) when (e is not IOException) { w.Error(50000, "SQL Server stand-in: " + e.Message); }
        w.Done(0xFD, DoneError, 0, 0);
        return w.ToArray();
    }

    /// <summary>Transaction manager request: 5 begins, 7 commits, 8 rolls back; the reply carries the transaction descriptor.</summary>
    byte[] TransactionRequest(byte[] d)
    {
        var w = new Wr();
        int request = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(SkipHeaders(d)));
        long id = transactionId;
        // The isolation level and transaction name carried in a begin request are ignored here.
        // SQL Server applies the requested isolation level.
        if (request == 5) { engine.Begin(this); id = ++transactionId; w.Token(0xE3, x => { x.U8(8); x.U8(8); x.I64(id); x.U8(0); }); }
        else if (request is 7 or 8) { engine.End(this, request == 7); w.Token(0xE3, x => { x.U8(request == 7 ? 9 : 10); x.U8(0); x.U8(8); x.I64(id); }); }
        else throw new SqlError(50000, $"Transaction manager request {request} is not supported by the SQL Server stand-in.");
        w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }

    static int SkipHeaders(byte[] d)
    {
        int total = d.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(d) : 0;
        return total >= 4 && total <= d.Length ? total : 0;
    }

    byte[] Rpc(byte[] d)
    {
        var r = new Rd(d, SkipHeaders(d));
        var w = new Wr();
        while (!r.End)
        {
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "#proc") : r.UStr(nameLen);
            r.U16();   // option flags
            var ps = new List<Param>();
            while (!r.End && r.Peek is not (0x80 or 0xFF or 0xFE)) ps.Add(ReadParam(r));
            if (!r.End) r.U8();
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && ps.Count > 0)
            {
                var args = ps.Skip(2).ToList();
                var missing = args.FirstOrDefault(p => p.IsDefault);
                string stmt = ps[0].Value as string ?? "", decl = ps.Count > 1 ? ps[1].Value as string ?? "" : "";
                if (missing != null)
                {
                    w.Error(8178, $"The parameterized query '({decl}){stmt}' expects the parameter '{missing.Name}', which was not supplied.");
                    w.U8(0x79); w.I32(0); w.Done(0xFE, DoneError | (r.End ? 0 : DoneMore), 0xE0, 0);
                }
                else Execute(stmt, args, true, w, !r.End);
            }
            else
            {
                // sp_reset_connection gets only a return status and resets no session state. SQL
                // Server clears the session's state.
                if (!proc.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase))
                    w.Error(2812, $"Could not find stored procedure '{proc}'.");
                w.U8(0x79); w.I32(0); w.Done(0xFE, r.End ? 0 : DoneMore, 0xE0, 0);
            }
        }
        return w.ToArray();
    }

    static Param ReadParam(Rd r)
    {
        var p = new Param { Name = r.UStr(r.U8()) };
        // Only the default-value bit of the status byte is checked, so output parameters are read
        // as plain inputs and no RETURNVALUE token is ever sent back. SQL Server returns output
        // parameter values.
        p.IsDefault = (r.U8() & 0x02) != 0;
        byte t = r.U8();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:   // INTN BITN FLTN MONEYN DATETIMN GUID (SqlClient sends only nullable types)
                r.U8(); p.Value = Fixed(r, t, r.U8()); break;
            case 0x6A: case 0x6C:   // DECIMALN / NUMERICN
            {
                r.U8(); r.U8(); int scale = r.U8(), len = r.U8();
                if (len == 0) break;
                bool pos = r.U8() == 1;
                var m = new BigInteger(r.Bytes(len - 1), isUnsigned: true);
                p.Value = (decimal)m / (decimal)Math.Pow(10, scale) * (pos ? 1 : -1);
                break;
            }
            case 0x28: { int len = r.U8(); if (len > 0) p.Value = new DateTime(1, 1, 1).AddDays(r.UInt(3)); break; }
            case 0x29: case 0x2A: case 0x2B:   // TIME / DATETIME2 / DATETIMEOFFSET
            {
                int scale = r.U8(), len = r.U8();
                if (len == 0) break;
                int tlen = len - (t == 0x29 ? 0 : t == 0x2A ? 3 : 5);
                var time = TimeSpan.FromTicks(r.UInt(tlen) * (long)Math.Pow(10, 7 - scale));
                if (t == 0x29) { p.Value = time.ToString(); break; }
                var dt = new DateTime(1, 1, 1).AddDays(r.UInt(3)).Add(time);
                if (t == 0x2B) dt = dt.AddMinutes((short)r.U16());
                p.Value = dt;
                break;
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:   // (n)(var)char, (var)binary
            {
                int max = r.U16();
                bool chars = t is 0xE7 or 0xEF or 0xA7 or 0xAF;
                if (chars) r.Bytes(5);
                byte[] b;
                if (max == 0xFFFF) b = Plp(r);
                else { int len = r.U16(); b = len == 0xFFFF ? null : r.Bytes(len); }
                p.Value = Decode(b, t);
                p.IsString = chars;
                break;
            }
            case 0x63: case 0x23: case 0x22:   // NTEXT / TEXT / IMAGE
            {
                r.I32();
                if (t != 0x22) r.Bytes(5);
                int len = r.I32();
                p.Value = Decode(len < 0 ? null : r.Bytes(len), t);
                p.IsString = t != 0x22;
                break;
            }
            case 0xF1: { if (r.U8() != 0) throw new SqlError(50000, "XML schema collections are not supported."); p.Value = (Decode(Plp(r), 0xE7) as string)?.TrimStart('\uFEFF'); p.IsString = true; break; }
            default: throw new SqlError(50000, $"Parameter type 0x{t:X2} is not supported by the SQL Server stand-in.");
        }
        return p;
    }

    static object Decode(byte[] b, byte t) => b == null ? null
        : t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(b) : t is 0xA7 or 0xAF or 0x23 ? Encoding.Latin1.GetString(b) : b;

    static byte[] Plp(Rd r)
    {
        if (r.I64() == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = r.I32()) != 0;) ms.Write(r.Bytes(n));
        return ms.ToArray();
    }

    static object Fixed(Rd r, byte t, int len)
    {
        if (len == 0) return null;
        switch (t)
        {
            case 0x26: return len switch { 1 => (long)r.U8(), 2 => (long)(short)r.U16(), 4 => (long)r.I32(), _ => r.I64() };
            case 0x68: return r.U8() != 0;
            case 0x6D: return len == 4 ? BitConverter.Int32BitsToSingle(r.I32()) : BitConverter.Int64BitsToDouble(r.I64());
            case 0x6E: if (len == 4) return r.I32() / 10000m; { long hi = r.I32(); long lo = (uint)r.I32(); return ((hi << 32) | lo) / 10000m; }
            case 0x6F:
                if (len == 4) { int days = r.U16(); return Epoch1900.AddDays(days).AddMinutes(r.U16()); }
                { int days = r.I32(); long ticks = (uint)r.I32(); return Epoch1900.AddDays(days).AddTicks((ticks * 10_000_000 + 150) / 300); }
            default: return new Guid(r.Bytes(16));
        }
    }

    /// <summary>Runs a batch (or sp_executesql) and writes results, DONE/DONEINPROC tokens, errors and the final DONE/DONEPROC.</summary>
    byte[] Execute(string sql, List<Param> ps, bool rpc, Wr w = null, bool more = false)
    {
        w ??= new Wr();
        var (results, err) = engine.ExecuteBatch(sql, ps, client: this);
        int doneTok = rpc ? 0xFF : 0xFD;
        foreach (var r in results)
        {
            if (r.Cols == null) { w.Done(doneTok, DoneMore | (r.Changes >= 0 ? DoneCount : 0), CurCmd(r.Verb), Math.Max(0, r.Changes)); continue; }
            var tmp = new Wr();
            try { WriteRows(tmp, r); }
            catch (SqlError e) { err = e; break; }
            w.Raw(tmp.ToArray());
            w.Done(doneTok, DoneMore | DoneCount, 0xC1, r.Rows.Count);
        }
        if (err != null) { w.Error(err.Number, err.Message); w.Done(doneTok, DoneMore | DoneError, 0, 0); }
        if (rpc) { w.U8(0x79); w.I32(0); w.Done(0xFE, (err != null ? DoneError : 0) | (more ? DoneMore : 0), 0xE0, 0); }
        else if (w.LastDone < 0) w.Done(0xFD, 0, 0, 0);
        else w.ClearLastMore();
        return w.ToArray();
    }

    static int CurCmd(string verb) => verb switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };

    static void WriteRows(Wr w, Result r)
    {
        w.U8(0x81); w.U16(r.Cols.Count);
        foreach (var (name, t) in r.Cols)
        {
            // Every column is described as nullable, decimals always with precision 38, and
            // non-max nvarchar and varbinary as 8000 bytes, whatever the declared definition. SQL
            // Server reports the real nullability, precision and length.
            w.I32(0); w.U16(0x0001);   // user type, flags: nullable
            switch (t.Kind)
            {
                case K.Int: w.U8(0x26); w.U8(t.Size); break;
                case K.Bit: w.U8(0x68); w.U8(1); break;
                case K.Float: w.U8(0x6D); w.U8(t.Size); break;
                case K.Decimal: w.U8(0x6A); w.U8(17); w.U8(38); w.U8(t.Scale); break;
                case K.Money: w.U8(0x6E); w.U8(8); break;
                case K.DateTime: w.U8(0x6F); w.U8(8); break;
                case K.Guid: w.U8(0x24); w.U8(16); break;
                case K.NVarChar: w.U8(0xE7); w.U16(t.Size < 0 ? 0xFFFF : 8000); w.Raw(Collation); break;
                case K.VarBinary: w.U8(0xA5); w.U16(t.Size < 0 ? 0xFFFF : 8000); break;
            }
            w.BStr(name ?? "");
        }
        foreach (var row in r.Rows)
        {
            w.U8(0xD1);
            for (int c = 0; c < row.Length; c++) WriteValue(w, r.Cols[c].Type, Engine.ToClr(row[c], r.Cols[c].Type));
        }
    }

    static void WriteValue(Wr w, ColType t, object v)
    {
        if (v == null)
        {
            if (t.Kind is K.NVarChar or K.VarBinary) { if (t.Size < 0) w.I64(-1); else w.U16(0xFFFF); }
            else w.U8(0);
            return;
        }
        switch (t.Kind)
        {
            case K.Int: w.U8(t.Size); if (t.Size == 8) w.I64((long)v); else w.I32((int)(long)v); break;
            case K.Bit: w.U8(1); w.U8((bool)v ? 1 : 0); break;
            case K.Float:
                w.U8(t.Size);
                if (t.Size == 4) w.I32(BitConverter.SingleToInt32Bits((float)(double)v)); else w.I64(BitConverter.DoubleToInt64Bits((double)v));
                break;
            case K.Decimal: { var (pos, mag) = Engine.DecimalBytes((decimal)v, t.Scale); w.U8(17); w.U8(pos ? 1 : 0); w.Raw(mag); break; }
            case K.Money: { long m = (long)Math.Round((decimal)v * 10000m, MidpointRounding.AwayFromZero); w.U8(8); w.I32((int)(m >> 32)); w.I32((int)m); break; }
            case K.DateTime:
            {
                var d = (DateTime)v;
                int days = (d.Date - Epoch1900).Days;
                long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / 10_000_000);
                if (ticks >= 300L * 86400) { days++; ticks = 0; }
                w.U8(8); w.I32(days); w.I32((int)ticks);
                break;
            }
            case K.Guid: w.U8(16); w.Raw(((Guid)v).ToByteArray()); break;
            default:
            {
                var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                if (t.Size >= 0) { w.U16(b.Length); w.Raw(b); break; }
                w.I64(b.Length);
                if (b.Length > 0) { w.I32(b.Length); w.Raw(b); }
                w.I32(0);
                break;
            }
        }
    }
}

/// <summary>One TDS stream: the whole connection without MARS, else one SMP session with its own worker thread.</summary>
sealed class Session
{
    readonly TdsConnection conn;
    readonly ushort id;
    readonly bool smp;
    readonly BlockingCollection<(byte Type, byte[] Data)> queue = new();
    readonly List<byte> pending = new();
    MemoryStream message; byte messageType;
    uint sendSeq, peerWindow = 4, recvSeq, advertised = 4;
    bool closed;

    public Session(TdsConnection c, ushort sid, bool useSmp) { conn = c; id = sid; smp = useSmp; }

    public void Start() => new Thread(Work) { IsBackground = true }.Start();

    public void Close() { lock (this) { closed = true; Monitor.PulseAll(this); } queue.CompleteAdding(); }

    /// <summary>Collects TDS packets from the byte stream; a complete message (EOM) is queued for the worker.</summary>
    public void Feed(byte[] data)
    {
        pending.AddRange(data);
        while (pending.Count >= 8)
        {
            int len = (pending[2] << 8) | pending[3];
            if (len < 8 || pending.Count < len) break;
            if (message == null) { message = new MemoryStream(); messageType = pending[0]; }
            bool eom = (pending[1] & 1) != 0;
            message.Write(pending.GetRange(8, len - 8).ToArray());
            pending.RemoveRange(0, len);
            if (eom) { if (!queue.IsAddingCompleted) queue.Add((messageType, message.ToArray())); message = null; }
        }
    }

    public void OnWindow(uint window) { lock (this) { if (window > peerWindow) peerWindow = window; Monitor.PulseAll(this); } }

    /// <summary>After a DATA packet: acknowledge when our receive window moved on by two or more.</summary>
    public void OnData(uint seq)
    {
        uint win, seqNow;
        lock (this) { recvSeq = seq; win = recvSeq + 4; if (win - advertised < 2) return; advertised = win; seqNow = sendSeq; }
        conn.WriteSmp(0x02, id, seqNow, win, Array.Empty<byte>());
    }

    void Work()
    {
        try
        {
            foreach (var (type, data) in queue.GetConsumingEnumerable()) Send(conn.Handle(type, data));
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"session {id} stopped: {e}"); }
    }

    /// <summary>Splits a token stream into TDS packets (type 4, EOM on the last), each in its own SMP DATA packet under MARS.</summary>
    public void Send(byte[] tokens)
    {
        int max = conn.PacketSize - 8, off = 0; byte packetId = 1;
        do
        {
            int n = Math.Min(max, tokens.Length - off);
            var pkt = new byte[8 + n];
            pkt[0] = 0x04; pkt[1] = (byte)(off + n >= tokens.Length ? 1 : 0);
            pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8); pkt[5] = 0x33; pkt[6] = packetId++;
            Array.Copy(tokens, off, pkt, 8, n);
            off += n;
            if (!smp) { conn.Write(pkt, Array.Empty<byte>()); continue; }
            uint seq, win;
            lock (this)
            {
                while (!closed && sendSeq + 1 > peerWindow) Monitor.Wait(this);
                if (closed) return;
                seq = ++sendSeq; win = advertised = Math.Max(advertised, recvSeq + 4);
            }
            conn.WriteSmp(0x08, id, seq, win, pkt);
        } while (off < tokens.Length);
    }
}
