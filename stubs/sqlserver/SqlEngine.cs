// A stand-in for SQL Server written for this project: runs the rewritten statements on one SQLite
// database file and shapes the results the way SQL Server would type them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    enum ColType { Int, BigInt, Bit, Float, DateTime, NVarChar, VarBinary }

    sealed class ResultSet
    {
        public string[] Names;
        public ColType[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    // The outcome of one statement: rows (for a SELECT), a row count, or an error.
    sealed class StatementResult
    {
        public ResultSet Rows;
        public long Count;
        public ushort CurCmd;   // the TDS DONE CurCmd: 0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update
        public TsqlException Error;
    }

    // What SQL Server keeps per session that the code relies on: @@IDENTITY.
    sealed class SessionState
    {
        public long? Identity;
    }

    sealed class SqlEngine
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly Regex CanonicalDate = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$");
        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm",
            "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF", "yyyyMMdd HH:mm", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
        };

        readonly object gate = new object();
        readonly SqliteConnection db;
        readonly HashSet<string> identityTables = new HashSet<string>();
        public bool Verbose;

        public SqlEngine(string path, string schemaPath)
        {
            bool fresh = !File.Exists(path) || new FileInfo(path).Length == 0;
            if (fresh && schemaPath == null) throw new ArgumentException("the database file " + path + " does not exist; give --schema to create it");
            db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            db.Open();
            // "x" is never a string in SQL Server: do not let SQLite take an unknown quoted name as text
            SQLitePCL.raw.sqlite3_db_config(db.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 0, out int _);
            SQLitePCL.raw.sqlite3_db_config(db.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DDL, 0, out int _);
            RegisterFunctions();
            if (fresh)
            {
                using (var tx = db.BeginTransaction())
                {
                    foreach (var sql in Schema.Translate(File.ReadAllText(schemaPath)))
                    {
                        using (var cmd = db.CreateCommand())
                        {
                            cmd.Transaction = tx;
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                }
            }
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "SELECT lower(name) FROM sqlite_master WHERE type = 'table' AND sql LIKE '%AUTOINCREMENT%'";
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read()) identityTables.Add(r.GetString(0));
                }
            }
        }

        void RegisterFunctions()
        {
            // The text keeps whole milliseconds, whereas SQL Server's `getdate()` returns a
            // datetime rounded to steps of 1/300 second.
            db.CreateFunction("getdate", () => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
            db.CreateFunction("getutcdate", () => DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture));
            db.CreateFunction<object, object, object, object>("dateadd", (part, n, d) =>
            {
                DateTime? t = ToDate(d);
                if (!t.HasValue || n == null || n is DBNull) return DBNull.Value;
                return DateAdd(part.ToString(), Convert.ToInt64(n, CultureInfo.InvariantCulture), t.Value).ToString(DateFormat, CultureInfo.InvariantCulture);
            });
            db.CreateFunction<object, object, object, object>("datediff", (part, a, b) =>
            {
                DateTime? x = ToDate(a), y = ToDate(b);
                return x.HasValue && y.HasValue ? (object)DateDiff(part.ToString(), x.Value, y.Value) : DBNull.Value;
            });
            db.CreateFunction<long, object, object>("tsql_one", (count, v) =>
            {
                if (count > 1) throw Fail(512, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression.");
                return v;
            });
            db.CreateFunction<object, object>("tsql_int", v =>
            {
                if (v is string s)
                {
                    long l;
                    if (s.Trim().Length == 0) return 0L;
                    // Any 64-bit value is accepted for every integer column kind. SQL Server
                    // raises an overflow error when the value is outside the column's type, such
                    // as above 255 for tinyint.
                    if (long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
                    throw Fail(245, "Conversion failed when converting the nvarchar value '" + s + "' to data type int.");
                }
                if (v is double dbl) return (long)Math.Truncate(dbl);
                if (v is byte[]) throw Fail(257, "Implicit conversion from data type varbinary(max) to int is not allowed. Use the CONVERT function to run this query.");
                return v;
            });
            db.CreateFunction<object, object>("tsql_bit", v =>
            {
                if (v is string s)
                {
                    string t = s.Trim();
                    if (t.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                    // Only "true", "false" (in any case) and blank text convert here, so "1" or
                    // "0" given as text raise error 245. SQL Server converts them to bit.
                    if (t.Equals("false", StringComparison.OrdinalIgnoreCase) || t.Length == 0) return 0L;
                    throw Fail(245, "Conversion failed when converting the nvarchar value '" + s + "' to data type bit.");
                }
                if (v is long l) return l != 0 ? 1L : 0L;
                if (v is double dbl) return dbl != 0 ? 1L : 0L;
                return v;
            });
            db.CreateFunction<object, object>("tsql_datetime", v =>
            {
                if (v == null || v is DBNull) return DBNull.Value;
                if (v is string s && s.Trim().Length == 0) return new DateTime(1900, 1, 1).ToString(DateFormat, CultureInfo.InvariantCulture);
                DateTime? t = ToDate(v);
                if (!t.HasValue) throw Fail(241, "Conversion failed when converting date and/or time from character string.");
                return t.Value.ToString(DateFormat, CultureInfo.InvariantCulture);
            });
            db.CreateFunction<object, long, object>("tsql_text", (v, max) =>
            {
                if (v is string s && s.Length > max) throw Fail(8152, "String or binary data would be truncated.");
                return v;
            });
        }

        // Errors raised inside SQLite functions travel as text: "#number#message".
        static Exception Fail(int number, string message)
        {
            return new InvalidOperationException("#" + number + "#" + message);
        }

        public static DateTime? ToDate(object v)
        {
            if (v is string s)
            {
                DateTime t;
                // Only the listed ISO-like layouts parse, and other text gives null, which becomes
                // error 241 on assignment. SQL Server also takes forms such as month names or
                // slash-separated dates, under its language and date-format settings.
                if (DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return t;
                return null;
            }
            if (v is long l) return new DateTime(1900, 1, 1).AddDays(l);
            if (v is double d) return new DateTime(1900, 1, 1).AddDays(d);
            return null;
        }

        static DateTime DateAdd(string part, long n, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.AddYears((int)n);
                case "quarter": case "qq": case "q": return d.AddMonths((int)n * 3);
                case "month": case "mm": case "m": return d.AddMonths((int)n);
                case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": case "weekday": case "dw": return d.AddDays(n);
                case "week": case "wk": case "ww": return d.AddDays(7 * n);
                case "hour": case "hh": return d.AddHours(n);
                case "minute": case "mi": case "n": return d.AddMinutes(n);
                case "second": case "ss": case "s": return d.AddSeconds(n);
                case "millisecond": case "ms": return d.AddMilliseconds(n);
            }
            throw Fail(155, "'" + part + "' is not a recognized dateadd option.");
        }

        // SQL Server counts the unit boundaries crossed between the two values.
        static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return b.Year - a.Year;
                case "quarter": case "qq": case "q": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": case "mm": case "m": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": return (long)(b.Date - a.Date).TotalDays;
                case "week": case "wk": case "ww": return ((long)(b.Date - a.Date).TotalDays + (int)a.DayOfWeek - (int)b.DayOfWeek) / 7;
                case "hour": case "hh": return Floor(b, TimeSpan.TicksPerHour) - Floor(a, TimeSpan.TicksPerHour);
                case "minute": case "mi": case "n": return Floor(b, TimeSpan.TicksPerMinute) - Floor(a, TimeSpan.TicksPerMinute);
                case "second": case "ss": case "s": return Floor(b, TimeSpan.TicksPerSecond) - Floor(a, TimeSpan.TicksPerSecond);
                case "millisecond": case "ms": return Floor(b, TimeSpan.TicksPerMillisecond) - Floor(a, TimeSpan.TicksPerMillisecond);
            }
            throw Fail(155, "'" + part + "' is not a recognized datediff option.");
        }

        static long Floor(DateTime d, long unit)
        {
            return d.Ticks / unit;
        }

        // Runs a batch (or the statement of an sp_executesql call) with its parameters. Stops at the
        // first error, which is the last entry.
        public List<StatementResult> Execute(string batch, IDictionary<string, object> args, SessionState session)
        {
            var results = new List<StatementResult>();
            // Statements from all connections run one at a time on the single SQLite connection,
            // whereas SQL Server runs sessions concurrently.
            lock (gate)
            {
                long? scopeIdentity = null;
                try
                {
                    foreach (var toks in TsqlRewriter.SplitStatements(TsqlRewriter.Tokenize(batch)))
                    {
                        // session options (SET NOCOUNT, SET ANSI_NULLS, ...) change nothing here
                        if (toks[0].IsWord("set") && toks.Count > 1 && toks[1].Kind == TokKind.Word && !toks.Exists(x => x.Is("="))) continue;
                        var st = TsqlRewriter.Rewrite(toks, scopeIdentity, session.Identity, identityTables);
                        if (Verbose) Console.Error.WriteLine("sql: " + st.Sql);
                        var r = Run(st, args);
                        if (st.Verb == "insert" && r.Count > 0 && st.InsertTable != null && identityTables.Contains(st.InsertTable))
                        {
                            using (var cmd = db.CreateCommand())
                            {
                                cmd.CommandText = "SELECT last_insert_rowid()";
                                scopeIdentity = (long)cmd.ExecuteScalar();
                                session.Identity = scopeIdentity;
                            }
                        }
                        results.Add(r);
                    }
                }
                catch (TsqlException e)
                {
                    results.Add(new StatementResult { Error = e });
                }
                catch (SqliteException e)
                {
                    results.Add(new StatementResult { Error = Translate(e) });
                }
                catch (Exception e)
                {
                    results.Add(new StatementResult { Error = new TsqlException(50000, e.Message) });
                }
            }
            foreach (var r in results)
            {
                if (r.Error != null) Console.Error.WriteLine("error " + r.Error.Number + ": " + r.Error.Message + "\n  in: " + batch.Trim());
            }
            return results;
        }

        StatementResult Run(Statement st, IDictionary<string, object> args)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = st.Sql;
                foreach (var name in st.Params)
                {
                    object v;
                    if (args == null || !args.TryGetValue(name, out v))
                        throw new TsqlException(137, "Must declare the scalar variable \"" + name + "\".");
                    cmd.Parameters.AddWithValue(name, ToSqlite(v));
                }
                using (var r = cmd.ExecuteReader())
                {
                    var res = new StatementResult();
                    switch (st.Verb)
                    {
                        case "select": res.CurCmd = 0xC1; break;
                        case "insert": res.CurCmd = 0xC3; break;
                        case "delete": res.CurCmd = 0xC4; break;
                        case "update": res.CurCmd = 0xC5; break;
                    }
                    if (r.FieldCount == 0)
                    {
                        res.Count = Math.Max(0, r.RecordsAffected);
                        return res;
                    }
                    var set = new ResultSet { Names = new string[r.FieldCount], Types = new ColType[r.FieldCount] };
                    var declared = new string[r.FieldCount];
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        string name = r.GetName(i);
                        // An alias that is not a single word, such as one with a space, comes back
                        // as an empty name. SQL Server returns the alias as written.
                        set.Names[i] = Regex.IsMatch(name, @"^\w+$") ? name : "";
                    }
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = r.GetValue(i);
                            if (set.Rows.Count == 0) declared[i] = r.GetDataTypeName(i);
                        }
                        set.Rows.Add(row);
                    }
                    if (set.Rows.Count == 0)
                    {
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            try { declared[i] = r.GetDataTypeName(i); } catch (Exception) { declared[i] = null; }
                        }
                    }
                    for (int i = 0; i < r.FieldCount; i++) set.Types[i] = Decide(declared[i], set.Rows, i);
                    res.Rows = set;
                    res.Count = set.Rows.Count;
                    return res;
                }
            }
        }

        static object ToSqlite(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is bool b) return b ? 1L : 0L;
            if (v is DateTime t) return t.ToString(DateFormat, CultureInfo.InvariantCulture);
            if (v is decimal m) return (double)m;
            if (v is Guid g) return g.ToString();
            return v;
        }

        // The TDS type of a result column: the declared type where the column is a table column,
        // otherwise what its values are (text in the stored datetime form counts as datetime).
        static ColType Decide(string declared, List<object[]> rows, int i)
        {
            string d = (declared ?? "").ToLowerInvariant();
            bool big = false, text = false, real = false, blob = false, dates = true, any = false;
            foreach (var row in rows)
            {
                object v = row[i];
                if (v is DBNull) continue;
                any = true;
                if (v is long l) { if (l < int.MinValue || l > int.MaxValue) big = true; dates = false; }
                else if (v is double) { real = true; dates = false; }
                else if (v is byte[]) { blob = true; dates = false; }
                else if (v is string s) { text = true; if (!CanonicalDate.IsMatch(s)) dates = false; }
            }
            if (d == "int" || d == "bigint" || (d == "integer" && !text && !real && !blob)) return big ? ColType.BigInt : ColType.Int;
            if (d == "bit") return ColType.Bit;
            if (d == "datetime") return ColType.DateTime;
            if (d.Contains("char")) return ColType.NVarChar;
            if (d == "varbinary") return ColType.VarBinary;
            if (d == "float") return ColType.Float;
            if (!any) return ColType.Int;
            if (blob) return ColType.VarBinary;
            if (text) return dates && !real && !big ? ColType.DateTime : ColType.NVarChar;
            if (real) return ColType.Float;
            return big ? ColType.BigInt : ColType.Int;
        }

        static TsqlException Translate(SqliteException e)
        {
            string msg = e.Message;
            var m = Regex.Match(msg, @"#(\d+)#(.*?)'?\.?$");
            if (m.Success) return new TsqlException(int.Parse(m.Groups[1].Value), m.Groups[2].Value.TrimEnd('\'') );
            m = Regex.Match(msg, @"no such table: (?:main\.)?(\S+?)'?\.?$");
            if (m.Success) return new TsqlException(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            m = Regex.Match(msg, @"no such (?:column|function): (\S+?)'?\.?$");
            if (m.Success) return new TsqlException(msg.Contains("function") ? 195 : 207,
                msg.Contains("function") ? "'" + m.Groups[1].Value + "' is not a recognized built-in function name." : "Invalid column name '" + m.Groups[1].Value + "'.");
            m = Regex.Match(msg, "near \"(.*?)\": syntax error");
            if (m.Success) return new TsqlException(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.");
            m = Regex.Match(msg, @"NOT NULL constraint failed: (\w+)\.(\w+)");
            if (m.Success) return new TsqlException(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table '" + m.Groups[1].Value + "'; column does not allow nulls.");
            // Every uniqueness violation is reported as a primary key violation without naming the
            // constraint, table or value. SQL Server tells UNIQUE KEY violations apart and names
            // all three.
            if (msg.Contains("UNIQUE constraint failed")) return new TsqlException(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key.");
            m = Regex.Match(msg, @"SQLite Error \d+: '(.*)'\.?$");
            return new TsqlException(50000, m.Success ? m.Groups[1].Value : msg);
        }
    }
}
