// A stand-in for SQL Server written for this project: one client connection speaking TDS 7.4,
// the part of it that System.Data.SqlClient uses (PRELOGIN without TLS, LOGIN7, SQL batches,
// sp_executesql RPCs, attention).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    sealed class TdsSession
    {
        const byte PacketSqlBatch = 1, PacketRpc = 3, PacketReply = 4, PacketAttention = 6,
            PacketTransaction = 14, PacketLogin7 = 16, PacketPrelogin = 18;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
        // SQL_Latin1_General_CP1_CI_AS
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly SqlEngine engine;
        SessionState state = new SessionState();
        int packetSize = 4096;
        string database = "master";

        public TdsSession(TcpClient client, SqlEngine engine)
        {
            this.client = client;
            this.engine = engine;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) return;
                    // RESETCONNECTION / RESETCONNECTIONSKIPTRAN: a pooled connection is reused
                    if ((status & 0x18) != 0) state = new SessionState();
                    switch (type)
                    {
                        case PacketPrelogin: Prelogin(); break;
                        case PacketLogin7: Login(msg); break;
                        case PacketSqlBatch: Batch(msg); break;
                        case PacketRpc: Rpc(msg); break;
                        case PacketAttention:
                            if (engine.Verbose) Console.Error.WriteLine("attention");
                            Send(w => Done(w, TokDone, DoneAttention, 0, 0));
                            break;
                        // Transaction manager requests, which `SqlConnection.BeginTransaction`
                        // sends, always fail here. SQL Server begins, commits and rolls back such
                        // transactions.
                        case PacketTransaction:
                            Send(w =>
                            {
                                Error(w, new TsqlException(40000, "Transactions are not supported by the stand-in server."));
                                Done(w, TokDone, DoneError, 0, 0);
                            });
                            break;
                        // Any other packet type, such as a bulk load, ends the connection, whereas
                        // SQL Server handles it.
                        default: return;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection dropped: " + e);
            }
            finally
            {
                client.Close();
            }
        }

        // ---- packets

        byte[] ReadMessage(out byte type, out byte status)
        {
            type = 0;
            status = 0;
            var header = new byte[8];
            var body = new MemoryStream();
            bool first = true;
            while (true)
            {
                if (!ReadExact(header, 8)) return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                    first = false;
                }
                int len = (header[2] << 8) | header[3];
                if (len < 8) return null;
                var data = new byte[len - 8];
                if (!ReadExact(data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        bool ReadExact(byte[] buf, int count)
        {
            int off = 0;
            while (off < count)
            {
                int n = stream.Read(buf, off, count - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        void Send(Action<TdsWriter> build)
        {
            var w = new TdsWriter();
            build(w);
            byte[] data = w.ToArray();
            int max = packetSize - 8;
            int off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = PacketReply;
                p[1] = (byte)(last ? 0x01 : 0x00);
                p[2] = (byte)((n + 8) >> 8);
                p[3] = (byte)(n + 8);
                p[4] = 0;
                // The SPID field holds the same value for every connection, whereas SQL Server
                // gives each session its own.
                p[5] = 0x33;
                p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                stream.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            stream.Flush();
        }

        // ---- login

        void Prelogin()
        {
            // options: VERSION, ENCRYPTION (2 = not supported: no TLS), INSTOPT, THREADID, MARS
            var opts = new List<KeyValuePair<byte, byte[]>>
            {
                new KeyValuePair<byte, byte[]>(0x00, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
                new KeyValuePair<byte, byte[]>(0x01, new byte[] { 0x02 }),
                new KeyValuePair<byte, byte[]>(0x02, new byte[] { 0x00 }),
                new KeyValuePair<byte, byte[]>(0x03, new byte[0]),
                new KeyValuePair<byte, byte[]>(0x04, new byte[] { 0x00 }),
            };
            // Because encryption is reported as not supported, a client that requires encryption
            // cannot connect. SQL Server can negotiate TLS instead.
            Send(w =>
            {
                int offset = opts.Count * 5 + 1;
                foreach (var o in opts)
                {
                    w.Byte(o.Key);
                    w.Byte((byte)(offset >> 8));
                    w.Byte((byte)offset);
                    w.Byte((byte)(o.Value.Length >> 8));
                    w.Byte((byte)o.Value.Length);
                    offset += o.Value.Length;
                }
                w.Byte(0xFF);
                foreach (var o in opts) w.Bytes(o.Value);
            });
        }

        void Login(byte[] m)
        {
            // The user name and password in LOGIN7 are never read, so any login succeeds. The
            // database name is echoed back without checking that it exists. SQL Server checks both
            // and fails the login otherwise.
            int requested = BitConverter.ToInt32(m, 8);
            int dbOffset = BitConverter.ToUInt16(m, 68), dbLength = BitConverter.ToUInt16(m, 70);
            if (dbLength > 0) database = Encoding.Unicode.GetString(m, dbOffset, dbLength * 2);
            int newSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            Send(w =>
            {
                EnvChange(w, 1, database, "master");
                w.Byte(0xE3);   // ENVCHANGE collation
                w.UShort(1 + 1 + Collation.Length + 1);
                w.Byte(7);
                w.Byte((byte)Collation.Length);
                w.Bytes(Collation);
                w.Byte(0);
                EnvChange(w, 2, "us_english", "");
                string prog = "SQL Server stand-in";
                w.Byte(0xAD);   // LOGINACK
                w.UShort(1 + 4 + 1 + prog.Length * 2 + 4);
                w.Byte(1);
                w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                w.BVarChar(prog);
                w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
                EnvChange(w, 4, newSize.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
                Done(w, TokDone, 0, 0, 0);
            });
            packetSize = newSize;
        }

        static void EnvChange(TdsWriter w, byte type, string now, string before)
        {
            w.Byte(0xE3);
            w.UShort(1 + 1 + now.Length * 2 + 1 + before.Length * 2);
            w.Byte(type);
            w.BVarChar(now);
            w.BVarChar(before);
        }

        // ---- requests

        static int SkipAllHeaders(byte[] m)
        {
            if (m.Length < 4) return 0;
            int total = BitConverter.ToInt32(m, 0);
            return total >= 4 && total <= m.Length ? total : 0;
        }

        void Batch(byte[] m)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            var results = engine.Execute(sql, null, state);
            Send(w =>
            {
                if (results.Count == 0)
                {
                    Done(w, TokDone, 0, 0, 0);
                    return;
                }
                for (int i = 0; i < results.Count; i++)
                {
                    WriteResult(w, results[i], TokDone, i < results.Count - 1);
                }
            });
        }

        void Rpc(byte[] m)
        {
            var r = new TdsReader(m, SkipAllHeaders(m));
            var replies = new List<Action<TdsWriter, bool>>();
            while (r.More)
            {
                string proc;
                ushort nameLen = r.UShort();
                if (nameLen == 0xFFFF)
                {
                    ushort id = r.UShort();
                    // Only procedure id 10 is handled. Other well-known ids, such as those of
                    // sp_prepare or sp_execute, end in error 2812 below, whereas SQL Server runs
                    // them.
                    proc = id == 10 ? "sp_executesql" : "procid " + id;
                }
                else
                {
                    proc = r.Unicode(nameLen);
                }
                r.UShort();   // option flags
                var args = new List<KeyValuePair<string, object>>();
                TsqlException bad = null;
                while (r.More && r.Peek() != 0xFF && r.Peek() != 0x80 && r.Peek() != 0xFE)
                {
                    string name = r.Unicode(r.Byte());
                    // Status flags are ignored, so output parameters are never sent back. SQL
                    // Server returns them in RETURNVALUE tokens.
                    r.Byte();   // status flags
                    object value;
                    try
                    {
                        value = r.Value();
                    }
                    catch (TsqlException e)
                    {
                        bad = e;
                        break;
                    }
                    args.Add(new KeyValuePair<string, object>(name, value));
                }
                if (r.More) r.Byte();   // batch separator

                List<StatementResult> results;
                if (bad != null)
                {
                    results = new List<StatementResult> { new StatementResult { Error = bad } };
                }
                else if (!proc.TrimStart('[').StartsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || args.Count == 0)
                {
                    results = new List<StatementResult> { new StatementResult { Error = new TsqlException(2812, "Could not find stored procedure '" + proc + "'.") } };
                }
                else
                {
                    var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    // The parameter declaration string in `args[1]` is skipped, so values are
                    // bound as they arrived. SQL Server converts them to the declared types.
                    for (int i = 2; i < args.Count; i++)
                    {
                        string n = args[i].Key.StartsWith("@") ? args[i].Key : "@" + args[i].Key;
                        values[n] = args[i].Value;
                    }
                    results = engine.Execute(Convert.ToString(args[0].Value, CultureInfo.InvariantCulture) ?? "", values, state);
                }
                replies.Add((w, last) =>
                {
                    bool failed = false;
                    foreach (var res in results)
                    {
                        if (res.Error != null)
                        {
                            Error(w, res.Error);
                            failed = true;
                        }
                        else
                        {
                            WriteResult(w, res, TokDoneInProc, true);
                        }
                    }
                    if (!failed)
                    {
                        w.Byte(0x79);   // RETURNSTATUS
                        w.Int(0);
                    }
                    Done(w, TokDoneProc, (ushort)((failed ? DoneError : 0) | (last ? 0 : DoneMore)), 0xE0, 0);
                });
                if (bad != null) break;   // the rest of the request cannot be read
            }
            Send(w =>
            {
                for (int i = 0; i < replies.Count; i++) replies[i](w, i == replies.Count - 1);
                if (replies.Count == 0) Done(w, TokDone, 0, 0, 0);
            });
        }

        // ---- tokens

        static void WriteResult(TdsWriter w, StatementResult res, byte doneToken, bool more)
        {
            if (res.Error != null)
            {
                Error(w, res.Error);
                Done(w, doneToken, (ushort)(DoneError | (more ? DoneMore : 0)), res.CurCmd, 0);
                return;
            }
            if (res.Rows != null) WriteRows(w, res.Rows);
            ushort status = (ushort)(more ? DoneMore : 0);
            if (res.CurCmd != 0) status |= DoneCount;
            Done(w, doneToken, status, res.CurCmd, res.Count);
        }

        static void Done(TdsWriter w, byte token, ushort status, ushort curCmd, long count)
        {
            w.Byte(token);
            w.UShort(status);
            w.UShort(curCmd);
            w.Long(count);
        }

        static void Error(TdsWriter w, TsqlException e)
        {
            string msg = e.Message, server = "standin";
            w.Byte(0xAA);
            w.UShort(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            w.Int(e.Number);
            w.Byte(1);    // state
            w.Byte(16);   // class: reaches the caller as SqlException
            w.UShort(msg.Length);
            w.Unicode(msg);
            w.BVarChar(server);
            w.BVarChar("");
            w.Int(1);
        }

        static void WriteRows(TdsWriter w, ResultSet set)
        {
            int n = set.Types.Length;
            var max = new bool[n];   // nvarchar(max) / varbinary(max): sent as PLP
            foreach (var row in set.Rows)
            {
                for (int i = 0; i < n; i++)
                {
                    if (set.Types[i] == ColType.NVarChar && row[i] is string s && s.Length > 4000) max[i] = true;
                    if (set.Types[i] == ColType.VarBinary && row[i] is byte[] b && b.Length > 8000) max[i] = true;
                }
            }
            w.Byte(0x81);   // COLMETADATA
            w.UShort(n);
            for (int i = 0; i < n; i++)
            {
                w.Int(0);         // user type
                // Every column is marked nullable, whereas SQL Server marks NOT NULL table columns
                // as not nullable.
                w.UShort(0x0001); // nullable
                switch (set.Types[i])
                {
                    case ColType.Int: w.Byte(0x26); w.Byte(4); break;
                    case ColType.BigInt: w.Byte(0x26); w.Byte(8); break;
                    case ColType.Bit: w.Byte(0x68); w.Byte(1); break;
                    case ColType.Float: w.Byte(0x6D); w.Byte(8); break;
                    case ColType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    case ColType.NVarChar: w.Byte(0xE7); w.UShort(max[i] ? 0xFFFF : 8000); w.Bytes(Collation); break;
                    case ColType.VarBinary: w.Byte(0xA5); w.UShort(max[i] ? 0xFFFF : 8000); break;
                }
                string name = set.Names[i].Length > 128 ? set.Names[i].Substring(0, 128) : set.Names[i];
                w.BVarChar(name);
            }
            foreach (var row in set.Rows)
            {
                w.Byte(0xD1);   // ROW
                for (int i = 0; i < n; i++) WriteValue(w, set.Types[i], max[i], row[i]);
            }
        }

        static void WriteValue(TdsWriter w, ColType type, bool max, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (type)
            {
                case ColType.Int:
                case ColType.BigInt:
                {
                    long l;
                    if (isNull || !TryLong(v, out l)) { w.Byte(0); return; }
                    if (type == ColType.Int) { w.Byte(4); w.Int((int)l); }
                    else { w.Byte(8); w.Long(l); }
                    return;
                }
                case ColType.Bit:
                {
                    long l;
                    if (!isNull && v is string s)
                    {
                        if (s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)) { v = 1L; }
                        else if (s.Trim().Equals("false", StringComparison.OrdinalIgnoreCase)) { v = 0L; }
                    }
                    if (isNull || !TryLong(v, out l)) { w.Byte(0); return; }
                    w.Byte(1);
                    w.Byte((byte)(l != 0 ? 1 : 0));
                    return;
                }
                case ColType.Float:
                {
                    if (isNull) { w.Byte(0); return; }
                    w.Byte(8);
                    w.Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                    return;
                }
                case ColType.DateTime:
                {
                    DateTime? d = isNull ? null : SqlEngine.ToDate(v);
                    if (!d.HasValue) { w.Byte(0); return; }
                    var t = d.Value;
                    int days = (int)(t.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    w.Byte(8);
                    w.Int(days);
                    w.Int((int)ticks);
                    return;
                }
                case ColType.NVarChar:
                {
                    byte[] b = null;
                    if (!isNull)
                    {
                        string s = v is byte[] bytes ? BitConverter.ToString(bytes).Replace("-", "")
                            : v is double dbl ? dbl.ToString("R", CultureInfo.InvariantCulture)
                            : Convert.ToString(v, CultureInfo.InvariantCulture);
                        b = Encoding.Unicode.GetBytes(s);
                    }
                    Var(w, max, b);
                    return;
                }
                case ColType.VarBinary:
                {
                    byte[] b = isNull ? null : v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    Var(w, max, b);
                    return;
                }
            }
        }

        static bool TryLong(object v, out long l)
        {
            if (v is long x) { l = x; return true; }
            if (v is double d) { l = (long)d; return true; }
            if (v is string s) return long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l);
            l = 0;
            return false;
        }

        static void Var(TdsWriter w, bool max, byte[] b)
        {
            if (!max)
            {
                if (b == null) { w.UShort(0xFFFF); return; }
                w.UShort(b.Length);
                w.Bytes(b);
                return;
            }
            if (b == null) { w.Long(-1); return; }
            w.Long(b.Length);
            if (b.Length > 0)
            {
                w.Int(b.Length);
                w.Bytes(b);
            }
            w.Int(0);
        }
    }

    sealed class TdsWriter
    {
        readonly MemoryStream buf = new MemoryStream();

        public void Byte(byte b) { buf.WriteByte(b); }
        public void Bytes(byte[] b) { buf.Write(b, 0, b.Length); }
        public void UShort(int v) { Byte((byte)v); Byte((byte)(v >> 8)); }
        public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
        public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }
        public void Unicode(string s) { Bytes(Encoding.Unicode.GetBytes(s)); }

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Unicode(s);
        }

        public byte[] ToArray() { return buf.ToArray(); }
    }

    // Reads the parameters of an RPC request.
    sealed class TdsReader
    {
        readonly byte[] m;
        int pos;

        public TdsReader(byte[] m, int pos)
        {
            this.m = m;
            this.pos = pos;
        }

        public bool More { get { return pos < m.Length; } }
        public byte Peek() { return m[pos]; }
        public byte Byte() { return m[pos++]; }
        public ushort UShort() { ushort v = BitConverter.ToUInt16(m, pos); pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(m, pos); pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(m, pos); pos += 8; return v; }

        public byte[] Bytes(int n)
        {
            var b = new byte[n];
            Buffer.BlockCopy(m, pos, b, 0, n);
            pos += n;
            return b;
        }

        public string Unicode(int chars)
        {
            string s = Encoding.Unicode.GetString(m, pos, chars * 2);
            pos += chars * 2;
            return s;
        }

        // TYPE_INFO followed by the value; returns the value as a .NET object (null for NULL).
        public object Value()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x30: return Byte();                                  // tinyint
                case 0x32: return Byte() != 0;                             // bit
                case 0x34: return (short)UShort();                         // smallint
                case 0x38: return Int();                                   // int
                case 0x7F: return Long();                                  // bigint
                case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0);
                case 0x3E: return BitConverter.Int64BitsToDouble(Long());
                case 0x3D: return DateTime8();
                case 0x26:                                                 // INTN
                {
                    Byte();
                    int len = Byte();
                    switch (len)
                    {
                        case 0: return null;
                        case 1: return Byte();
                        case 2: return (short)UShort();
                        case 4: return Int();
                        default: return Long();
                    }
                }
                case 0x68:                                                 // BITN
                {
                    Byte();
                    int len = Byte();
                    return len == 0 ? (object)null : Byte() != 0;
                }
                case 0x6D:                                                 // FLTN
                {
                    Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    return len == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.Int64BitsToDouble(Long());
                }
                case 0x6F:                                                 // DATETIMN
                {
                    Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    if (len == 4)
                    {
                        int days = UShort(), minutes = UShort();
                        return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(minutes);
                    }
                    return DateTime8();
                }
                case 0x24:                                                 // GUID
                {
                    Byte();
                    int len = Byte();
                    return len == 0 ? (object)null : new Guid(Bytes(16));
                }
                case 0x6A:                                                 // DECIMALN
                case 0x6C:                                                 // NUMERICN
                {
                    Byte();
                    Byte();
                    int scale = Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    bool positive = Byte() == 1;
                    byte[] mag = Bytes(len - 1);
                    var bits = new int[4];
                    // Only the low 12 bytes of the magnitude are kept, so values above the 96-bit
                    // range of `decimal` lose their high part. SQL Server takes up to 38 digits.
                    for (int i = 0; i < mag.Length && i < 12; i++) bits[i / 4] |= mag[i] << (8 * (i % 4));
                    return new decimal(bits[0], bits[1], bits[2], !positive, (byte)scale);
                }
                case 0xA5:                                                 // BIGVARBINARY
                case 0xAD:                                                 // BIGBINARY
                {
                    int max = UShort();
                    return max == 0xFFFF ? Plp() : Short();
                }
                case 0xA7:                                                 // BIGVARCHAR
                case 0xAF:                                                 // BIGCHAR
                case 0xE7:                                                 // NVARCHAR
                case 0xEF:                                                 // NCHAR
                {
                    int max = UShort();
                    Bytes(5);   // collation
                    byte[] b = max == 0xFFFF ? Plp() : Short();
                    if (b == null) return null;
                    // The collation bytes are skipped, and single-byte text is read as Latin-1.
                    // SQL Server decodes it with the code page of the sent collation.
                    return type >= 0xE7 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                }
            }
            // Parameters of other types, such as date, time, datetime2, datetimeoffset, money or
            // xml, are refused here, whereas SQL Server accepts them.
            throw new TsqlException(8016, "The stand-in server does not take parameters of TDS type 0x" + type.ToString("X2") + ".");
        }

        DateTime DateTime8()
        {
            int days = Int();
            uint ticks = (uint)Int();
            return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (TimeSpan.TicksPerSecond / 300.0)));
        }

        byte[] Short()
        {
            int len = UShort();
            return len == 0xFFFF ? null : Bytes(len);
        }

        byte[] Plp()
        {
            long total = Long();
            if (total == -1) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(m, pos, chunk);
                pos += chunk;
            }
            return ms.ToArray();
        }
    }
}
