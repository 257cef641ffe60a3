// A stand-in for SQL Server written for this project: translates the T-SQL schema script
// (CREATE TABLE statements) into SQLite tables, plus triggers that apply SQL Server's implicit
// conversions on every insert and update.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    static class Schema
    {
        enum ColKind { Int, Bit, DateTime, Text, Binary, Float }

        sealed class Column
        {
            public string Name;
            public ColKind Kind;
            public int MaxLength;   // for text, 0 when unlimited
            public bool Identity;
        }

        // Returns the SQLite statements that create the tables (and their triggers) of the script.
        public static List<string> Translate(string script)
        {
            var result = new List<string>();
            foreach (var st in TsqlRewriter.SplitStatements(TsqlRewriter.Tokenize(script)))
            {
                if (st.Count >= 3 && st[0].IsWord("create") && st[1].IsWord("table"))
                {
                    result.AddRange(CreateTable(st));
                }
                else
                {
                    throw new TsqlException(102, "The schema script may only hold CREATE TABLE statements: " + TsqlRewriter.Render(st));
                }
            }
            return result;
        }

        static List<string> CreateTable(List<Tok> st)
        {
            int i = 2;
            // A `COLLATE` clause is dropped here, and every text column gets NOCASE below. SQL
            // Server instead applies the named collation, including case- or accent-sensitive
            // ones.
            if (i + 2 < st.Count && st[i].IsIdent && st[i + 1].Is(".")) i += 2;   // dbo.
            string table = st[i].Name;
            int open = i + 1;
            if (!st[open].Is("(")) throw new TsqlException(102, "Incorrect syntax near '" + st[open].Text + "'.");

            // split the column list at its top-level commas
            var defs = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int k = open + 1; k < st.Count; k++)
            {
                if (st[k].Is("(")) depth++;
                if (st[k].Is(")") && depth-- == 0) break;
                if (depth == 0 && st[k].Is(","))
                {
                    defs.Add(cur);
                    cur = new List<Tok>();
                    continue;
                }
                cur.Add(st[k]);
            }
            if (cur.Count > 0) defs.Add(cur);

            var columns = new List<Column>();
            var lines = new List<string>();
            foreach (var d in defs)
            {
                if (d[0].IsWord("constraint") || d[0].IsWord("primary") || d[0].IsWord("unique") || d[0].IsWord("check") || d[0].IsWord("foreign"))
                {
                    lines.Add(TsqlRewriter.Render(d.FindAll(x => !x.IsWord("clustered") && !x.IsWord("nonclustered"))));
                    continue;
                }
                lines.Add(ColumnDef(d, columns));
            }

            var r = new List<string>();
            string q = Quote(table);
            r.Add("CREATE TABLE " + q + " (" + string.Join(", ", lines) + ")");

            // Conversions SQL Server makes on assignment: quoted numbers and '' into int, 'True'/'False'
            // into bit, date text into datetime; too long text is an error (8152).
            var need = new List<string>();
            var sets = new List<string>();
            foreach (var c in columns)
            {
                string n = "NEW." + Quote(c.Name);
                string qc = Quote(c.Name);
                switch (c.Kind)
                {
                    case ColKind.Int:
                        if (c.Identity) continue;
                        need.Add("typeof(" + n + ") NOT IN ('integer', 'null')");
                        sets.Add(qc + " = tsql_int(" + qc + ")");
                        break;
                    case ColKind.Bit:
                        need.Add("(" + n + " IS NOT NULL AND (typeof(" + n + ") <> 'integer' OR " + n + " NOT IN (0, 1)))");
                        sets.Add(qc + " = tsql_bit(" + qc + ")");
                        break;
                    case ColKind.DateTime:
                        need.Add("(" + n + " IS NOT NULL AND (typeof(" + n + ") <> 'text' OR " + n
                            + " NOT GLOB '[0-9][0-9][0-9][0-9]-[0-9][0-9]-[0-9][0-9] [0-9][0-9]:[0-9][0-9]:[0-9][0-9].[0-9][0-9][0-9]'))");
                        sets.Add(qc + " = tsql_datetime(" + qc + ")");
                        break;
                    case ColKind.Text:
                        if (c.MaxLength > 0)
                        {
                            need.Add("length(" + n + ") > " + c.MaxLength);
                            sets.Add(qc + " = tsql_text(" + qc + ", " + c.MaxLength + ")");
                        }
                        break;
                }
            }
            if (need.Count > 0)
            {
                foreach (var ev in new[] { "INSERT", "UPDATE" })
                {
                    r.Add("CREATE TRIGGER " + Quote("tsql_" + ev.ToLowerInvariant() + "_" + table) + " AFTER " + ev + " ON " + q
                        + " WHEN " + string.Join(" OR ", need)
                        + " BEGIN UPDATE " + q + " SET " + string.Join(", ", sets) + " WHERE rowid = NEW.rowid; END");
                }
            }
            return r;
        }

        static string ColumnDef(List<Tok> d, List<Column> columns)
        {
            var c = new Column { Name = d[0].Name };
            string type = d.Count > 1 ? d[1].Text.ToLowerInvariant() : "nvarchar";
            int k = 2;
            string arg = null;
            if (k < d.Count && d[k].Is("("))
            {
                int close = d.FindIndex(k, x => x.Is(")"));
                arg = TsqlRewriter.Render(d.GetRange(k + 1, close - k - 1)).Replace(" ", "");
                k = close + 1;
            }
            string sqliteType;
            switch (type)
            {
                case "int":
                case "integer":
                case "bigint":
                case "smallint":
                case "tinyint":
                    c.Kind = ColKind.Int;
                    sqliteType = "int";
                    break;
                case "bit":
                    c.Kind = ColKind.Bit;
                    sqliteType = "bit";
                    break;
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                case "date":
                    c.Kind = ColKind.DateTime;
                    sqliteType = "datetime";
                    break;
                case "varbinary":
                case "binary":
                case "image":
                    c.Kind = ColKind.Binary;
                    sqliteType = "varbinary";
                    break;
                case "float":
                case "real":
                case "decimal":
                case "numeric":
                case "money":
                    // Here decimal, numeric and money are stored as floating point, so their
                    // values are not exact. SQL Server keeps them as exact fixed-point numbers
                    // with the declared scale.
                    c.Kind = ColKind.Float;
                    sqliteType = "float";
                    break;
                default:
                    c.Kind = ColKind.Text;
                    int len;
                    if (arg != null && int.TryParse(arg, out len)) c.MaxLength = len;
                    sqliteType = c.MaxLength > 0 ? "nvarchar(" + c.MaxLength + ")" : "nvarchar";
                    break;
            }

            var sb = new StringBuilder(Quote(c.Name));
            var rest = new List<string>();
            bool primary = false;
            for (; k < d.Count; k++)
            {
                if (d[k].IsWord("identity"))
                {
                    c.Identity = true;
                    // The seed and increment in `IDENTITY(seed, increment)` are skipped, so
                    // numbering starts at 1 and steps by 1 as SQLite AUTOINCREMENT does. SQL
                    // Server uses the given seed and increment.
                    if (k + 1 < d.Count && d[k + 1].Is("(")) k = d.FindIndex(k, x => x.Is(")"));
                    continue;
                }
                if (d[k].IsWord("primary") && k + 1 < d.Count && d[k + 1].IsWord("key"))
                {
                    primary = true;
                    k++;
                    if (k + 1 < d.Count && (d[k + 1].IsWord("clustered") || d[k + 1].IsWord("nonclustered"))) k++;
                    continue;
                }
                if (d[k].IsWord("collate"))
                {
                    // The collation name after `COLLATE` is dropped. Text columns all get NOCASE
                    // below, whereas SQL Server applies the named collation.
                    k++;
                    continue;
                }
                if (d[k].IsWord("default") && k + 1 < d.Count && d[k + 1].Kind == TokKind.Word && k + 2 < d.Count && d[k + 2].Is("("))
                {
                    int close = d.FindIndex(k + 2, x => x.Is(")"));
                    rest.Add("DEFAULT (" + TsqlRewriter.Render(d.GetRange(k + 1, close - k)) + ")");
                    k = close;
                    continue;
                }
                rest.Add(d[k].Text);
            }
            if (c.Identity)
            {
                c.Kind = ColKind.Int;
                // An identity column always becomes the table's primary key here, whereas in SQL
                // Server IDENTITY does not by itself make a column a key.
                sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else
            {
                sb.Append(' ').Append(sqliteType);
                if (primary) sb.Append(" PRIMARY KEY");
            }
            if (rest.Count > 0) sb.Append(' ').Append(string.Join(" ", rest));
            if (c.Kind == ColKind.Text) sb.Append(" COLLATE NOCASE");
            columns.Add(c);
            return sb.ToString();
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
