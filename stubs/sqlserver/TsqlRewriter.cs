// A stand-in for SQL Server written for this project: turns the T-SQL forms that the page's code
// sends into SQLite statements. Only the forms listed in shared notes (database.md) are handled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    enum TokKind { Word, Quoted, String, Number, Param, SysVar, Blob, Punct }

    sealed class Tok
    {
        public TokKind Kind;
        public string Text;   // as rendered for SQLite
        public string Name;   // identifier name for Word/Quoted, parameter name for Param

        public Tok(TokKind kind, string text, string name = null)
        {
            Kind = kind;
            Text = text;
            Name = name;
        }

        public bool IsWord(string w)
        {
            return Kind == TokKind.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsIdent
        {
            get { return Kind == TokKind.Word || Kind == TokKind.Quoted; }
        }

        public bool Is(string punct)
        {
            return Kind == TokKind.Punct && Text == punct;
        }
    }

    // A T-SQL statement after rewriting, with what the engine needs to know about it.
    sealed class Statement
    {
        public string Sql;
        public string Verb;          // select, insert, update, delete or another first word
        public string InsertTable;   // target of an INSERT, lower case
        public List<string> Params = new List<string>();
    }

    static class TsqlRewriter
    {
        public static List<Tok> Tokenize(string sql)
        {
            var toks = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    continue;
                }
                // The N prefix is dropped, so N'x' and 'x' give the same SQLite text literal here,
                // while SQL Server types the first as nvarchar and the second as varchar.
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    int j = i + 1;
                    var sb = new StringBuilder();
                    while (true)
                    {
                        if (j >= n) throw new TsqlException(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                        if (sql[j] == '\'')
                        {
                            if (j + 1 < n && sql[j + 1] == '\'') { sb.Append('\''); j += 2; continue; }
                            break;
                        }
                        sb.Append(sql[j++]);
                    }
                    toks.Add(new Tok(TokKind.String, sql.Substring(i, j + 1 - i), sb.ToString()));
                    i = j + 1;
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int j = i + 1;
                    var sb = new StringBuilder();
                    while (true)
                    {
                        if (j >= n) throw new TsqlException(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                        if (sql[j] == close)
                        {
                            if (j + 1 < n && sql[j + 1] == close) { sb.Append(close); j += 2; continue; }
                            break;
                        }
                        sb.Append(sql[j++]);
                    }
                    string name = sb.ToString();
                    toks.Add(new Tok(TokKind.Quoted, "\"" + name.Replace("\"", "\"\"") + "\"", name));
                    i = j + 1;
                    continue;
                }
                if (c == '@')
                {
                    bool sys = i + 1 < n && sql[i + 1] == '@';
                    int j = i + (sys ? 2 : 1);
                    while (j < n && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '#' || sql[j] == '$' || sql[j] == '@')) j++;
                    string text = sql.Substring(i, j - i);
                    toks.Add(new Tok(sys ? TokKind.SysVar : TokKind.Param, text, text));
                    i = j;
                    continue;
                }
                if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    int j = i + 2;
                    while (j < n && Uri.IsHexDigit(sql[j])) j++;
                    string hex = sql.Substring(i + 2, j - i - 2);
                    if (hex.Length % 2 == 1) hex = "0" + hex;
                    toks.Add(new Tok(TokKind.Blob, "x'" + hex + "'"));
                    i = j;
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int j = i;
                    while (j < n && (char.IsDigit(sql[j]) || sql[j] == '.')) j++;
                    if (j < n && (sql[j] == 'e' || sql[j] == 'E'))
                    {
                        j++;
                        if (j < n && (sql[j] == '+' || sql[j] == '-')) j++;
                        while (j < n && char.IsDigit(sql[j])) j++;
                    }
                    toks.Add(new Tok(TokKind.Number, sql.Substring(i, j - i)));
                    i = j;
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    int j = i;
                    while (j < n && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '#' || sql[j] == '$')) j++;
                    string w = sql.Substring(i, j - i);
                    toks.Add(new Tok(TokKind.Word, w, w));
                    i = j;
                    continue;
                }
                if (i + 1 < n)
                {
                    string two = sql.Substring(i, 2);
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||")
                    {
                        toks.Add(new Tok(TokKind.Punct, two == "!<" ? ">=" : two == "!>" ? "<=" : two));
                        i += 2;
                        continue;
                    }
                }
                toks.Add(new Tok(TokKind.Punct, c.ToString()));
                i++;
            }
            return toks;
        }

        // Splits a batch into statements at the semicolons between them.
        public static List<List<Tok>> SplitStatements(List<Tok> toks)
        {
            var list = new List<List<Tok>>();
            var cur = new List<Tok>();
            foreach (var t in toks)
            {
                // GO ends a statement here just like a semicolon; SQL Server itself does not take
                // GO, which only its client tools treat as a batch separator, so sent to the
                // server it raises a syntax error.
                if (t.Is(";") || t.IsWord("GO"))
                {
                    if (cur.Count > 0) list.Add(cur);
                    cur = new List<Tok>();
                }
                else
                {
                    cur.Add(t);
                }
            }
            if (cur.Count > 0) list.Add(cur);
            return list;
        }

        public static string Render(List<Tok> toks)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < toks.Count; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(toks[i].Text);
            }
            return sb.ToString();
        }

        static Tok W(string text)
        {
            return new Tok(TokKind.Word, text, text);
        }

        static Tok P(string text)
        {
            return new Tok(TokKind.Punct, text);
        }

        static int Matching(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")") && --depth == 0) return i;
            }
            throw new TsqlException(102, "Incorrect syntax near '('.");
        }

        // Index of the first word w at paren depth 0 in t[from..to).
        static int FindTop(List<Tok> t, string w, int from, int to)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")")) depth--;
                else if (depth == 0 && t[i].IsWord(w)) return i;
            }
            return -1;
        }

        static bool Same(Tok a, Tok b)
        {
            return a != null && b != null && a.IsIdent && b.IsIdent && string.Equals(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        }

        static Tok Literal(long? v)
        {
            return v.HasValue ? new Tok(TokKind.Number, v.Value.ToString(CultureInfo.InvariantCulture)) : W("NULL");
        }

        // Rewrites one statement. scopeIdentity and sessionIdentity are the values SCOPE_IDENTITY()
        // and @@IDENTITY have at this point; identityTables lists the tables with an IDENTITY column.
        public static Statement Rewrite(List<Tok> src, long? scopeIdentity, long? sessionIdentity, ICollection<string> identityTables)
        {
            var t = new List<Tok>();
            for (int i = 0; i < src.Count; i++)
            {
                Tok k = src[i];
                Tok next = i + 1 < src.Count ? src[i + 1] : null;
                Tok after = i + 2 < src.Count ? src[i + 2] : null;
                // dbo.table, [dbo].[table] and dbo.table.column lose the schema name
                if (k.IsIdent && string.Equals(k.Name, "dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.Is(".") && after != null && after.IsIdent)
                {
                    i++;
                    continue;
                }
                if (k.Kind == TokKind.Word && next != null && next.Is("("))
                {
                    string fn = k.Text.ToLowerInvariant();
                    if (fn == "isnull")
                    {
                        // ISNULL becomes SQLite's ifnull, which keeps the replacement value's own
                        // type; SQL Server's ISNULL converts the result to the type of its first
                        // argument, so any truncation or conversion it would do does not happen
                        // here.
                        t.Add(W("ifnull"));
                        continue;
                    }
                    if ((fn == "dateadd" || fn == "datediff") && after != null && after.Kind == TokKind.Word)
                    {
                        t.Add(W(fn));
                        t.Add(next);
                        t.Add(new Tok(TokKind.String, "'" + after.Text.ToLowerInvariant() + "'"));
                        i += 2;
                        continue;
                    }
                    if (fn == "scope_identity" && after != null && after.Is(")"))
                    {
                        t.Add(Literal(scopeIdentity));
                        i += 2;
                        continue;
                    }
                    if (fn == "ident_current" && after != null && after.Kind == TokKind.String && i + 3 < src.Count && src[i + 3].Is(")"))
                    {
                        string table = after.Name;
                        if (table.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) table = table.Substring(4);
                        table = table.Trim('[', ']').ToLowerInvariant();
                        if (identityTables.Contains(table))
                        {
                            // An IDENTITY table that has never had a row gives 1 here whatever its
                            // seed, while SQL Server's IDENT_CURRENT gives the table's seed value
                            // in that case.
                            t.AddRange(Tokenize("(SELECT coalesce(max(seq), 1) FROM sqlite_sequence WHERE lower(name) = '" + table.Replace("'", "''") + "')"));
                        }
                        else
                        {
                            t.Add(W("NULL"));
                        }
                        i += 3;
                        continue;
                    }
                }
                if (k.Kind == TokKind.SysVar)
                {
                    if (string.Equals(k.Text, "@@IDENTITY", StringComparison.OrdinalIgnoreCase))
                    {
                        t.Add(Literal(sessionIdentity));
                        continue;
                    }
                    // Every system variable other than @@IDENTITY raises error 137 in this stub,
                    // whereas SQL Server answers @@ROWCOUNT, @@ERROR, @@VERSION and its other @@
                    // functions.
                    throw new TsqlException(137, "Must declare the scalar variable \"" + k.Text + "\".");
                }
                t.Add(k);
            }

            var st = new Statement();
            st.Verb = t.Count > 0 && t[0].Kind == TokKind.Word ? t[0].Text.ToLowerInvariant() : "";
            if (st.Verb == "update") t = RewriteUpdate(t);
            if (st.Verb == "insert")
            {
                int k = t.Count > 1 && t[1].IsWord("into") ? 2 : 1;
                if (k < t.Count && t[k].IsIdent) st.InsertTable = t[k].Name.ToLowerInvariant();
            }
            t = ScalarSubqueries(t);
            foreach (var k in t)
            {
                if (k.Kind == TokKind.Param && !st.Params.Contains(k.Name)) st.Params.Add(k.Name);
            }
            st.Sql = Render(t);
            return st;
        }

        // UPDATE: "SET t.col = ..." loses the qualifier, and the SQL Server form
        // "UPDATE a SET ... FROM t1 a INNER JOIN t2 b ON cond [WHERE w]" becomes
        // "UPDATE t1 AS a SET ... FROM t2 b WHERE (cond) AND (w)".
        static List<Tok> RewriteUpdate(List<Tok> t)
        {
            int set = FindTop(t, "set", 1, t.Count);
            if (set < 0) return t;
            int from = FindTop(t, "from", set + 1, t.Count);
            int where = FindTop(t, "where", from < 0 ? set + 1 : from + 1, t.Count);
            int setEnd = from >= 0 ? from : where >= 0 ? where : t.Count;

            var setPart = new List<Tok>();
            int depth = 0;
            bool startOfAssignment = true;
            for (int i = set + 1; i < setEnd; i++)
            {
                if (startOfAssignment && i + 3 < setEnd && t[i].IsIdent && t[i + 1].Is(".") && t[i + 2].IsIdent && t[i + 3].Is("="))
                {
                    i += 2;
                }
                startOfAssignment = false;
                if (t[i].Is("(")) depth++;
                if (t[i].Is(")")) depth--;
                if (depth == 0 && t[i].Is(",")) startOfAssignment = true;
                setPart.Add(t[i]);
            }

            var whereCond = new List<Tok>();
            var sources = new List<List<Tok>>();   // table [alias]
            if (from >= 0)
            {
                int end = where >= 0 ? where : t.Count;
                var cur = new List<Tok>();
                int i = from + 1;
                depth = 0;
                for (; i < end; i++)
                {
                    Tok k = t[i];
                    if (k.Is("(")) depth++;
                    if (k.Is(")")) depth--;
                    if (depth == 0 && (k.IsWord("inner") || k.IsWord("join")))
                    {
                        if (k.IsWord("inner")) i++;
                        if (cur.Count > 0) sources.Add(cur);
                        cur = new List<Tok>();
                        continue;
                    }
                    if (depth == 0 && (k.IsWord("left") || k.IsWord("right") || k.IsWord("full") || k.IsWord("cross") || k.IsWord("outer") || k.Is(",")))
                    {
                        // SQL Server accepts LEFT, RIGHT, FULL and CROSS joins and comma-separated
                        // sources in UPDATE ... FROM; this stub rejects them all with error 102.
                        throw new TsqlException(102, "The stand-in server only takes INNER JOIN in UPDATE ... FROM.");
                    }
                    if (depth == 0 && k.IsWord("on"))
                    {
                        sources.Add(cur);
                        cur = new List<Tok>();
                        if (whereCond.Count > 0) whereCond.Add(W("AND"));
                        whereCond.Add(P("("));
                        int j = i + 1;
                        int d2 = 0;
                        while (j < end && !(d2 == 0 && (t[j].IsWord("inner") || t[j].IsWord("join"))))
                        {
                            if (t[j].Is("(")) d2++;
                            if (t[j].Is(")")) d2--;
                            whereCond.Add(t[j++]);
                        }
                        whereCond.Add(P(")"));
                        i = j - 1;
                        continue;
                    }
                    cur.Add(k);
                }
                if (cur.Count > 0) sources.Add(cur);
            }
            if (where >= 0)
            {
                if (whereCond.Count > 0) whereCond.Add(W("AND"));
                whereCond.Add(P("("));
                whereCond.AddRange(t.GetRange(where + 1, t.Count - where - 1));
                whereCond.Add(P(")"));
            }

            var target = new List<Tok>(t.GetRange(1, set - 1));
            var others = new List<List<Tok>>();
            foreach (var s in sources)
            {
                Tok alias = s.Count >= 2 ? s[s.Count - 1] : null;
                bool isTarget = target.Count == 1 && (Same(alias, target[0]) || (s.Count == 1 && Same(s[0], target[0])));
                if (isTarget)
                {
                    target = new List<Tok> { s[0] };
                    if (s.Count >= 2)
                    {
                        target.Add(W("AS"));
                        target.Add(alias);
                    }
                }
                else
                {
                    others.Add(s);
                }
            }

            var r = new List<Tok> { t[0] };
            r.AddRange(target);
            r.Add(W("SET"));
            r.AddRange(setPart);
            if (others.Count > 0)
            {
                r.Add(W("FROM"));
                for (int i = 0; i < others.Count; i++)
                {
                    if (i > 0) r.Add(P(","));
                    r.AddRange(others[i]);
                }
            }
            if (whereCond.Count > 0)
            {
                r.Add(W("WHERE"));
                r.AddRange(whereCond);
            }
            return r;
        }

        static readonly string[] Aggregates = { "count", "min", "max", "sum", "avg" };

        // A scalar subquery "(SELECT expr FROM ...)" becomes "(SELECT tsql_one(count(*), expr) FROM ...)",
        // which raises error 512 when the subquery finds more than one row, as SQL Server does.
        static List<Tok> ScalarSubqueries(List<Tok> t)
        {
            var r = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("(") && i + 1 < t.Count && t[i + 1].IsWord("select"))
                {
                    int close = Matching(t, i);
                    var inner = ScalarSubqueries(t.GetRange(i + 1, close - i - 1));
                    Tok prev = r.Count > 0 ? r[r.Count - 1] : null;
                    bool scalar = prev == null || !(prev.IsWord("in") || prev.IsWord("exists") || prev.IsWord("any") || prev.IsWord("all")
                        || prev.IsWord("some") || prev.IsWord("from") || prev.IsWord("join") || prev.IsWord("union"));
                    r.Add(t[i]);
                    r.AddRange(scalar ? WrapScalar(inner) : inner);
                    r.Add(t[close]);
                    i = close;
                    continue;
                }
                r.Add(t[i]);
            }
            return r;
        }

        static List<Tok> WrapScalar(List<Tok> inner)
        {
            // Subqueries using GROUP BY, ORDER BY, UNION, HAVING, DISTINCT or TOP are left
            // unwrapped, so when they return several rows no error 512 is raised here, while SQL
            // Server raises it for any scalar subquery returning more than one value.
            int from = FindTop(inner, "from", 1, inner.Count);
            if (from < 0) return inner;
            foreach (var w in new[] { "group", "order", "union", "having", "limit" })
            {
                if (FindTop(inner, w, from, inner.Count) >= 0) return inner;
            }
            var list = inner.GetRange(1, from - 1);
            if (list.Count == 0 || list[0].IsWord("distinct") || list[0].IsWord("top")) return inner;
            int depth = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Is("(")) depth++;
                if (list[i].Is(")")) depth--;
                if (depth == 0 && list[i].Is(",")) return inner;
                if (list[i].Kind == TokKind.Word && i + 1 < list.Count && list[i + 1].Is("(") && Array.IndexOf(Aggregates, list[i].Text.ToLowerInvariant()) >= 0) return inner;
            }
            var r = new List<Tok> { inner[0], W("tsql_one"), P("("), W("count"), P("("), P("*"), P(")"), P(",") };
            r.AddRange(list);
            r.Add(P(")"));
            r.AddRange(inner.GetRange(from, inner.Count - from));
            return r;
        }
    }

    // An error that reaches the client as a SQL Server error with this number.
    sealed class TsqlException : Exception
    {
        public int Number;

        public TsqlException(int number, string message) : base(message)
        {
            Number = number;
        }
    }
}
