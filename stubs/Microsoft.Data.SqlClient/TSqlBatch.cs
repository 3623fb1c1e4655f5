// Stands in for SQL Server: runs a T-SQL batch on SQLite, statement by statement, adapting T-SQL
// by general rules (TOP n, table hints, CAST(x AS BIT), DECLARE/SET variables, IF, @@ROWCOUNT, string '+', DELETE without FROM,
// date-part keywords, CAST to date and time types, schema-qualified table names, information_schema.columns, IDENTITY columns, case-insensitive text columns, 'True'/'False' written
// to bit columns, table-valued parameters and table variables as temporary tables, INSERT ... OUTPUT ... INTO a table
// variable, WHILE, #temporary tables made by SELECT ... INTO #name, MERGE, UPDATE/DELETE naming their target again in FROM, RETURN,
// TOP n in a member of a UNION, a bracketed query as the statement or a member of a UNION, schema.table.column names).
// An UPDATE's SET may take its values from the tables joined in its FROM; a + beside CHAR(n) or NCHAR(n) joins texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    internal enum TokenKind { Word, Variable, String, Number, Symbol }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public Token(TokenKind kind, string text) { Kind = kind; Text = text; }
        public bool Is(string word) => Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool IsSymbol(string s) => Kind == TokenKind.Symbol && Text == s;
        public override string ToString() => Text;
    }

    internal sealed class ResultSet
    {
        public string[] Names;
        public Type[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    internal sealed class TSqlBatch
    {
        private static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "IF", "ELSE", "SET", "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER", "BEGIN", "END", "RETURN", "WHILE" };

        private static readonly HashSet<string> DateParts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "year", "yy", "yyyy", "quarter", "qq", "q", "month", "mm", "m", "dayofyear", "dy", "y", "day", "dd", "d", "week", "wk", "ww", "iso_week", "isowk", "isoww", "weekday", "dw", "hour", "hh", "minute", "mi", "n", "second", "ss", "s", "millisecond", "ms" };

        private static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "READUNCOMMITTED", "READCOMMITTED", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "NOWAIT", "SERIALIZABLE", "REPEATABLEREAD" };

        private static readonly HashSet<string> SqliteSchemas = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "main", "temp" };

        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "CHAR", "NCHAR", "VARCHAR", "NVARCHAR", "NTEXT", "SYSNAME" };

        private static readonly System.Text.RegularExpressions.Regex DateText =
            new System.Text.RegularExpressions.Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2}(\.\d{1,7})?)?)?$");

        private static readonly System.Text.RegularExpressions.Regex ClockText =
            new System.Text.RegularExpressions.Regex(@"^\d{2}:\d{2}:\d{2}(\.\d{1,7})?$");

        private readonly SqliteConnection connection;
        private readonly SqliteTransaction transaction;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> tableVariables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private long rowCount;
        private bool returned;

        public List<ResultSet> Results { get; } = new List<ResultSet>();
        public int RecordsAffected { get; private set; } = -1;

        public TSqlBatch(SqliteConnection connection, SqliteTransaction transaction, IEnumerable<SqlParameter> parameters)
        {
            this.connection = connection;
            this.transaction = transaction;
            foreach (var p in parameters)
            {
                if (p.Value is System.Data.DataTable table) FillTableVariable(p.SqlName, table);
                else variables[p.SqlName] = p.StorageValue();
            }
        }

        /// <summary>A table-valued parameter becomes a temporary table named as the variable ("@IDs"), read where the T-SQL reads the variable.</summary>
        private void FillTableVariable(string name, System.Data.DataTable table)
        {
            tableVariables.Add(name);
            var quoted = "temp.\"" + name + "\"";
            var columns = table.Columns.Cast<System.Data.DataColumn>().Select(c => "\"" + c.ColumnName + "\"").ToList();
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "DROP TABLE IF EXISTS " + quoted + "; CREATE TEMP TABLE " + quoted + " (" + string.Join(", ", columns) + ")";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "INSERT INTO " + quoted + " VALUES (" + string.Join(", ", columns.Select((c, i) => "$p" + i)) + ")";
                foreach (System.Data.DataRow row in table.Rows)
                {
                    cmd.Parameters.Clear();
                    for (var i = 0; i < columns.Count; i++) cmd.Parameters.AddWithValue("$p" + i, TSqlValues.ToStorage(row[i]));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Run(string sql)
        {
            var statements = Split(Tokenize(sql));
            for (var i = 0; i < statements.Count && !returned; i++)
            {
                i = RunStatement(statements, i);
            }
        }

        /// <summary>Runs statement i (with its body when it is an IF) and returns the index of the last statement used.</summary>
        private int RunStatement(List<List<Token>> statements, int i)
        {
            var s = statements[i];
            var first = s[0];
            if (first.Is("IF"))
            {
                var holds = Convert.ToInt64(Scalar(new[] { new Token(TokenKind.Word, "SELECT"), new Token(TokenKind.Word, "CASE"), new Token(TokenKind.Word, "WHEN") }
                    .Concat(s.Skip(1)).Concat(new[] { new Token(TokenKind.Word, "THEN"), new Token(TokenKind.Number, "1"), new Token(TokenKind.Word, "ELSE"), new Token(TokenKind.Number, "0"), new Token(TokenKind.Word, "END") }).ToList()), CultureInfo.InvariantCulture) == 1;
                var last = holds ? RunStatement(statements, i + 1) : Skip(statements, i + 1);
                if (returned) return last;
                if (last + 1 < statements.Count && statements[last + 1][0].Is("ELSE"))
                {
                    // ELSE stands alone; its body is the statement after it
                    return holds ? Skip(statements, last + 2) : RunStatement(statements, last + 2);
                }
                return last;
            }
            if (first.Is("WHILE"))
            {
                // WHILE takes its condition only, like IF; its body runs again while the condition holds
                while (!returned && Convert.ToInt64(Scalar(Tokenize("SELECT CASE WHEN").Concat(s.Skip(1)).Concat(Tokenize("THEN 1 ELSE 0 END")).ToList()), CultureInfo.InvariantCulture) == 1)
                {
                    RunStatement(statements, i + 1);
                }
                return Skip(statements, i + 1);
            }
            if (first.Is("BEGIN"))
            {
                var j = i + 1;
                while (j < statements.Count && !statements[j][0].Is("END") && !returned) j = RunStatement(statements, j) + 1;
                return returned ? Skip(statements, i) : j;
            }
            if (first.Is("END")) return i;
            if (first.Is("RETURN"))
            {
                // RETURN ends the batch: the statements after it do not run
                returned = true;
                return i;
            }
            if (first.Is("DECLARE") && s.Count > 3 && (s[2].Is("TABLE") || s[2].Is("AS") && s[3].Is("TABLE")))
            {
                DeclareTable(s);
                return i;
            }
            if (first.Is("DECLARE"))
            {
                Declare(s);
                return i;
            }
            if (first.Is("INSERT") && InsertOutputInto(s))
            {
                return i;
            }
            if (first.Is("INSERT"))
            {
                s = InsertColumnsBesideIdentity(s);
            }
            if (first.Is("MERGE") || (first.Is("WITH") && s.Any(t => t.Is("MERGE"))))
            {
                Merge(s);
                return i;
            }
            if (first.Is("SET") && s.Count > 1 && s[1].Kind == TokenKind.Variable)
            {
                var name = s[1].Text;
                variables[name] = Scalar(new[] { new Token(TokenKind.Word, "SELECT") }.Concat(s.Skip(3)).ToList());
                return i;
            }
            if (first.Is("SET")) return i; // SET NOCOUNT ON and the like
            if (first.Is("EXEC") || first.Is("EXECUTE"))
            {
                throw new SqlException($"Could not find stored procedure '{(s.Count > 1 ? s[1].Text : "")}'.", 2812);
            }
            var into = first.Is("SELECT") ? TopLevelIndex(s, "INTO") : -1;
            if (into > 0 && into + 1 < s.Count && s[into + 1].Text.StartsWith("#"))
            {
                SelectIntoTempTable(s, into);
                return i;
            }
            Execute(s, true);
            return i;
        }

        private static readonly HashSet<string> FromClauseWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "WHERE", "GROUP", "ORDER" };

        /// <summary>
        /// T-SQL's UPDATE t SET ... FROM t JOIN ... WHERE ... and DELETE t FROM t JOIN ... (the target named again in FROM, by its
        /// name or its alias there), which SQLite refuses: the target's rows become those its FROM and WHERE pick,
        /// ... WHERE rowid IN (SELECT alias.rowid FROM ... WHERE ...).
        /// </summary>
        private static List<Token> TargetAgainInFrom(List<Token> t)
        {
            int from;
            string target;
            if (t.Count > 4 && t[0].Is("DELETE") && t[1].Is("FROM") && t[2].Kind == TokenKind.Word && t[3].Is("FROM"))
            {
                target = t[2].Text;
                from = 3;
            }
            else if (t.Count > 4 && t[0].Is("UPDATE") && t[1].Kind == TokenKind.Word && t[2].Is("SET") && (from = TopLevelIndex(t, "FROM")) > 2)
            {
                target = t[1].Text;
            }
            else
            {
                return t;
            }
            var k = from + 1;
            if (k + 1 >= t.Count || t[k].Kind != TokenKind.Word || t[k + 1].IsSymbol(".")) return t;
            string table = t[k].Text, alias = table;
            var next = t[k + 1].Is("AS") ? k + 2 : k + 1;
            if (next < t.Count && t[next].Kind == TokenKind.Word && !FromClauseWords.Contains(t[next].Text)) alias = t[next].Text;
            if (!target.Equals(table, StringComparison.OrdinalIgnoreCase) && !target.Equals(alias, StringComparison.OrdinalIgnoreCase)) return t;

            var end = t[t.Count - 1].IsSymbol(";") ? t.Count - 1 : t.Count;
            var result = t[0].Is("DELETE") ? Tokenize("DELETE FROM " + table)
                : new List<Token> { t[0], new Token(TokenKind.Word, table) }.Concat(alias != table ? Tokenize("AS " + alias) : new List<Token>())
                    .Concat(SetFromJoinedTables(t, from, end, alias != table ? next + 1 : next, table, alias)).ToList();
            result.AddRange(Tokenize("WHERE rowid IN (SELECT " + alias + ".rowid"));
            result.AddRange(t.GetRange(from, end - from));
            result.AddRange(Tokenize(")"));
            return result;
        }

        /// <summary>
        /// The SET clause of an UPDATE t SET ... FROM t [alias] JOIN x ON c ...: a value that names a joined table (x.column) is
        /// read from the joins for the row updated, as the scalar subquery (SELECT value FROM x ... WHERE c AND where), in which
        /// t's columns are those of the row updated.
        /// </summary>
        private static List<Token> SetFromJoinedTables(List<Token> t, int from, int end, int afterTarget, string table, string alias)
        {
            var set = t.GetRange(2, from - 2);
            var join = afterTarget;
            while (join < end && (t[join].Is("INNER") || t[join].Is("LEFT") || t[join].Is("OUTER"))) join++;
            if (join >= end || !t[join].Is("JOIN")) return set;
            int on = -1, rest = end, where = -1;
            for (int j = join + 1, depth = 0; j < end; j++)
            {
                if (t[j].IsSymbol("(")) depth++;
                else if (t[j].IsSymbol(")")) depth--;
                else if (depth > 0) continue;
                else if (on < 0 && t[j].Is("ON")) on = j;
                else if (on >= 0 && rest == end && FromClauseWords.Contains(t[j].Text) && !t[j].Is("ON")) rest = j;
                if (depth == 0 && t[j].Is("WHERE")) { where = j; break; }
            }
            if (on < 0) return set;
            var joinCondition = t.GetRange(on + 1, Math.Min(rest, where < 0 ? end : where) - on - 1);
            var result = new List<Token>();
            foreach (var assignment in SplitTopLevel(t.GetRange(3, from - 3), ","))
            {
                var equals = assignment.FindIndex(x => x.IsSymbol("="));
                var value = assignment.GetRange(equals + 1, assignment.Count - equals - 1);
                bool Other(int j) => j + 1 < value.Count && value[j].Kind == TokenKind.Word && value[j + 1].IsSymbol(".")
                    && !value[j].Text.Equals(table, StringComparison.OrdinalIgnoreCase) && !value[j].Text.Equals(alias, StringComparison.OrdinalIgnoreCase);
                if (result.Count > 0) result.Add(new Token(TokenKind.Symbol, ","));
                if (equals < 0 || !Enumerable.Range(0, value.Count).Any(Other))
                {
                    result.AddRange(assignment);
                    continue;
                }
                result.AddRange(assignment.GetRange(0, equals + 1));
                result.AddRange(Tokenize("(SELECT"));
                result.AddRange(value);
                result.Add(new Token(TokenKind.Word, "FROM"));
                result.AddRange(t.GetRange(join + 1, on - join - 1));
                result.AddRange(t.GetRange(rest, (where < 0 ? end : where) - rest));
                result.AddRange(Tokenize("WHERE ("));
                result.AddRange(joinCondition);
                result.Add(new Token(TokenKind.Symbol, ")"));
                if (where >= 0)
                {
                    result.AddRange(Tokenize("AND ("));
                    result.AddRange(t.GetRange(where + 1, end - where - 1));
                    result.Add(new Token(TokenKind.Symbol, ")"));
                }
                result.Add(new Token(TokenKind.Symbol, ")"));
            }
            return new List<Token> { t[2] }.Concat(result).ToList();
        }

        /// <summary>
        /// INSERT [INTO] table VALUES (...) without a column list: SQL Server fills the table's columns but its IDENTITY
        /// column, so the columns besides the identity column are named.
        /// </summary>
        private List<Token> InsertColumnsBesideIdentity(List<Token> s)
        {
            var at = s.Count > 1 && s[1].Is("INTO") ? 2 : 1;
            if (at + 1 >= s.Count || s[at].Kind != TokenKind.Word || !s[at + 1].Is("VALUES")) return s;
            var columns = new List<string>();
            var identity = false;
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "SELECT name, pk, type, (SELECT sql FROM sqlite_master WHERE type = 'table' AND name = $t) FROM pragma_table_info($t)";
                cmd.Parameters.AddWithValue("$t", s[at].Text.Trim('[', ']'));
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (Convert.ToInt64(reader[1]) == 1 && string.Equals(Convert.ToString(reader[2]), "INTEGER", StringComparison.OrdinalIgnoreCase)
                            && Convert.ToString(reader[3]).IndexOf("AUTOINCREMENT", StringComparison.OrdinalIgnoreCase) >= 0) identity = true;
                        else columns.Add("[" + reader.GetString(0) + "]");
                    }
                }
            }
            if (!identity) return s;
            return s.Take(at + 1).Concat(Tokenize("(" + string.Join(", ", columns) + ")")).Concat(s.Skip(at + 1)).ToList();
        }

        /// <summary>Index of the word at the top level of the statement (outside parentheses), or -1.</summary>
        private static int TopLevelIndex(List<Token> s, string word)
        {
            var depth = 0;
            for (var j = 0; j < s.Count; j++)
            {
                if (s[j].IsSymbol("(")) depth++;
                else if (s[j].IsSymbol(")")) depth--;
                else if (depth == 0 && s[j].Is(word)) return j;
            }
            return -1;
        }

        /// <summary>
        /// SELECT ... INTO #name FROM ...: the rows the SELECT gives are kept in a temporary table of that name, its columns
        /// declared with the SQL Server type of what the SELECT read, so that reading it again gives the same types.
        /// </summary>
        private void SelectIntoTempTable(List<Token> s, int into)
        {
            var name = "\"" + s[into + 1].Text + "\"";
            var select = s.Take(into).Concat(s.Skip(into + 2)).ToList();
            var result = Execute(select, false) ?? new ResultSet { Names = new string[0], Types = new Type[0] };
            Execute(Tokenize("DROP TABLE IF EXISTS temp." + name), false);
            var columns = result.Names.Select((n, c) => "\"" + n + "\" " + DeclaredName(result.Types[c])).ToList();
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "CREATE TEMP TABLE " + name + " (" + string.Join(", ", columns) + ")";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "INSERT INTO " + name + " VALUES (" + string.Join(", ", columns.Select((c, n) => "$p" + n)) + ")";
                foreach (var row in result.Rows)
                {
                    cmd.Parameters.Clear();
                    for (var n = 0; n < row.Length; n++) cmd.Parameters.AddWithValue("$p" + n, TSqlValues.ToStorage(row[n]));
                    cmd.ExecuteNonQuery();
                }
            }
            rowCount = result.Rows.Count;
            RecordsAffected = (RecordsAffected < 0 ? 0 : RecordsAffected) + result.Rows.Count;
        }

        /// <summary>The SQL Server type name of a CLR type the reader hands back.</summary>
        private static string DeclaredName(Type type)
        {
            if (type == typeof(bool)) return "BIT";
            if (type == typeof(int)) return "INT";
            if (type == typeof(long)) return "BIGINT";
            if (type == typeof(decimal)) return "DECIMAL";
            if (type == typeof(double)) return "FLOAT";
            if (type == typeof(DateTime)) return "DATETIME";
            if (type == typeof(DateTimeOffset)) return "DATETIMEOFFSET";
            if (type == typeof(Guid)) return "UNIQUEIDENTIFIER";
            if (type == typeof(byte[])) return "VARBINARY";
            if (type == typeof(string)) return "NVARCHAR COLLATE NOCASE";
            return "";
        }

        /// <summary>
        /// MERGE [INTO] target (a table, or a CTE "WITH cte AS (SELECT * FROM table WHERE ...)") USING (SELECT ...) AS source ON (...)
        /// WHEN MATCHED THEN UPDATE SET ... | DELETE, WHEN NOT MATCHED [BY TARGET] THEN INSERT (...) VALUES (...):
        /// the source rows are kept in a temporary table, those matching no target row are noted first, then the matched
        /// target rows are updated or deleted and the noted source rows inserted.
        /// </summary>
        private void Merge(List<Token> s)
        {
            string cte = null, table = null;
            List<Token> filter = null;
            var i = 0;
            if (s[0].Is("WITH"))
            {
                cte = s[1].Text;
                var close = Close(s, 3);
                var body = s.GetRange(4, close - 4);
                var from = body.FindIndex(t => t.Is("FROM"));
                var where = body.FindIndex(t => t.Is("WHERE"));
                table = body[from + 1].Text;
                filter = where < 0 ? null : body.GetRange(where + 1, body.Count - where - 1);
                i = close + 1;
            }
            i++; // MERGE
            if (s[i].Is("INTO")) i++;
            var target = s[i++].Text;
            if (cte == null || !target.Equals(cte, StringComparison.OrdinalIgnoreCase))
            {
                table = target;
                filter = null;
            }
            var alias = target;
            if (s[i].Is("AS")) i++;
            if (!s[i].Is("USING")) alias = s[i++].Text;
            i++; // USING
            List<Token> source;
            if (s[i].IsSymbol("("))
            {
                var close = Close(s, i);
                source = s.GetRange(i + 1, close - i - 1);
                i = close + 1;
            }
            else
            {
                source = Tokenize("SELECT * FROM " + s[i++].Text);
            }
            if (s[i].Is("AS")) i++;
            var sourceAlias = s[i++].Text;
            i++; // ON
            var clauses = new List<List<Token>>();
            var on = new List<Token>();
            for (var depth = 0; i < s.Count; i++)
            {
                if (s[i].IsSymbol("(")) depth++;
                if (s[i].IsSymbol(")")) depth--;
                if (depth == 0 && s[i].Is("WHEN")) clauses.Add(new List<Token>());
                (clauses.Count == 0 ? on : clauses[clauses.Count - 1]).Add(s[i]);
            }

            var targetRows = filter == null ? new List<Token>() : Tokenize(alias + ".rowid IN (SELECT rowid FROM " + table + " WHERE").Concat(filter).Concat(Tokenize(") AND")).ToList();
            Execute(Tokenize("DROP TABLE IF EXISTS temp.merge_source"), false);
            Execute(Tokenize("DROP TABLE IF EXISTS temp.merge_unmatched"), false);
            Execute(Tokenize("CREATE TEMP TABLE merge_source AS").Concat(source).ToList(), false);
            Execute(Tokenize("CREATE TEMP TABLE merge_unmatched AS SELECT " + sourceAlias + ".rowid AS id FROM merge_source AS " + sourceAlias
                + " WHERE NOT EXISTS (SELECT 1 FROM " + table + " AS " + alias + " WHERE").Concat(targetRows).Concat(Tokenize("(")).Concat(on).Concat(Tokenize("))")).ToList(), false);
            long affected = 0;
            foreach (var clause in clauses)
            {
                var then = clause.FindIndex(t => t.Is("THEN"));
                var action = clause.Skip(then + 1).ToList();
                if (!clause[1].Is("MATCHED") && !(clause[1].Is("NOT") && (clause.Count < 5 || !clause[4].Is("SOURCE"))))
                {
                    throw new SqlException("WHEN NOT MATCHED BY SOURCE is not supported by the SQLite stand-in.", 102);
                }
                if (clause[1].Is("MATCHED") && action[0].Is("UPDATE"))
                {
                    // SET target.column = ... : SQLite names the column alone
                    var set = new List<Token>();
                    foreach (var part in SplitTopLevel(action.Skip(2).ToList(), ","))
                    {
                        if (set.Count > 0) set.Add(new Token(TokenKind.Symbol, ","));
                        set.AddRange(part.Count > 2 && part[1].IsSymbol(".") && part[0].Text.Equals(alias, StringComparison.OrdinalIgnoreCase) ? part.Skip(2) : part);
                    }
                    Execute(Tokenize("UPDATE " + table + " AS " + alias + " SET").Concat(set).Concat(Tokenize("FROM merge_source AS " + sourceAlias + " WHERE"))
                        .Concat(targetRows).Concat(Tokenize("(")).Concat(on).Concat(Tokenize(")")).ToList(), false);
                }
                else if (clause[1].Is("MATCHED") && action[0].Is("DELETE"))
                {
                    Execute(Tokenize("DELETE FROM " + table + " AS " + alias + " WHERE").Concat(targetRows).Concat(Tokenize("EXISTS (SELECT 1 FROM merge_source AS " + sourceAlias + " WHERE"))
                        .Concat(on).Concat(Tokenize(")")).ToList(), false);
                }
                else
                {
                    // INSERT (columns) VALUES (values) -> INSERT INTO table (columns) SELECT values FROM the unmatched source rows
                    var values = action.FindIndex(t => t.Is("VALUES"));
                    var valuesClose = Close(action, values + 1);
                    Execute(Tokenize("INSERT INTO " + table).Concat(action.GetRange(1, values - 1)).Concat(Tokenize("SELECT")).Concat(action.GetRange(values + 2, valuesClose - values - 2))
                        .Concat(Tokenize("FROM merge_source AS " + sourceAlias + " WHERE " + sourceAlias + ".rowid IN (SELECT id FROM merge_unmatched)")).ToList(), false);
                }
                affected += rowCount;
            }
            rowCount = affected;
            RecordsAffected = (RecordsAffected < 0 ? 0 : RecordsAffected) + (int)affected;
        }

        /// <summary>Skips statement i (and its body when it is an IF or a BEGIN block).</summary>
        private static int Skip(List<List<Token>> statements, int i)
        {
            if (i >= statements.Count) return i;
            if (statements[i][0].Is("IF")) return Skip(statements, i + 1);
            if (statements[i][0].Is("BEGIN"))
            {
                var depth = 0;
                for (var j = i; j < statements.Count; j++)
                {
                    if (statements[j][0].Is("BEGIN")) depth++;
                    if (statements[j][0].Is("END") && --depth == 0) return j;
                }
            }
            return i;
        }

        /// <summary>DECLARE @t [AS] TABLE (columns): a temporary table named as the variable, read and written where the T-SQL names it.</summary>
        private void DeclareTable(List<Token> s)
        {
            var name = s[1].Text;
            var open = s.FindIndex(t => t.IsSymbol("("));
            var columns = string.Join(" ", s.GetRange(open + 1, Close(s, open) - open - 1).Select(t => t.Text));
            tableVariables.Add(name);
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "DROP TABLE IF EXISTS temp.\"" + name + "\"; CREATE TEMP TABLE \"" + name + "\" (" + columns + ")";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// INSERT ... OUTPUT inserted.a, expr [AS] b, ... INTO @t ... : the insert runs with SQLite's RETURNING of the same values
        /// (inserted.a is the inserted row's column a) and the rows it returns are added to the table variable. False when the
        /// statement has no OUTPUT INTO a table variable.
        /// </summary>
        private bool InsertOutputInto(List<Token> s)
        {
            var output = s.FindIndex(t => t.Is("OUTPUT"));
            var into = output < 0 ? -1 : s.FindIndex(output, t => t.Is("INTO"));
            if (into < 0 || into + 1 >= s.Count || s[into + 1].Kind != TokenKind.Variable || !tableVariables.Contains(s[into + 1].Text)) return false;
            var returning = new List<Token> { new Token(TokenKind.Word, "RETURNING") };
            for (var k = output + 1; k < into; k++)
            {
                if (s[k].Is("inserted") && Next(s, k, ".")) k++;
                else returning.Add(s[k]);
            }
            var result = Execute(s.Take(output).Concat(s.Skip(into + 2)).Concat(returning).ToList(), false);
            RecordsAffected = (RecordsAffected < 0 ? 0 : RecordsAffected) + (result?.Rows.Count ?? 0);
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                foreach (var row in result?.Rows ?? new List<object[]>())
                {
                    cmd.CommandText = "INSERT INTO temp.\"" + s[into + 1].Text + "\" VALUES (" + string.Join(", ", row.Select((v, n) => "$p" + n)) + ")";
                    cmd.Parameters.Clear();
                    for (var n = 0; n < row.Length; n++) cmd.Parameters.AddWithValue("$p" + n, TSqlValues.ToStorage(row[n]));
                    cmd.ExecuteNonQuery();
                }
            }
            return true;
        }

        private void Declare(List<Token> s)
        {
            // DECLARE @a [AS] type[(n)] [= expr] [, @b ...]
            var parts = SplitTopLevel(s.Skip(1).ToList(), ",");
            foreach (var part in parts)
            {
                var name = part[0].Text;
                var k = 1;
                if (k < part.Count && part[k].Is("AS")) k++;
                var type = k < part.Count ? part[k].Text : "";
                var eq = part.FindIndex(t => t.IsSymbol("="));
                object value = DBNull.Value;
                if (eq > 0)
                {
                    value = Scalar(new[] { new Token(TokenKind.Word, "SELECT") }.Concat(part.Skip(eq + 1)).ToList());
                    var clr = TSqlValues.TypeOfDeclared(type);
                    if (clr != null && !(value is DBNull)) value = TSqlValues.ToStorage(TSqlValues.FromStorage(value, clr));
                }
                variables[name] = value;
            }
        }

        private object Scalar(List<Token> select)
        {
            var result = Execute(select, false);
            return result != null && result.Rows.Count > 0 ? result.Rows[0][0] : DBNull.Value;
        }

        /// <summary>Runs one statement on SQLite; a statement that returns rows gives a result set (kept when <paramref name="keep"/>).</summary>
        private ResultSet Execute(List<Token> tokens, bool keep)
        {
            var text = Translate(tokens);
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = text;
                foreach (var t in tokens.Where(t => t.Kind == TokenKind.Variable && !t.Text.StartsWith("@@") && !tableVariables.Contains(t.Text)).Select(t => t.Text).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    if (!variables.TryGetValue(t, out var value))
                    {
                        throw new SqlException($"Must declare the scalar variable \"{t}\".", 137);
                    }
                    cmd.Parameters.AddWithValue(t, value ?? DBNull.Value);
                }
                try
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            rowCount = reader.RecordsAffected;
                            if (keep) RecordsAffected = (RecordsAffected < 0 ? 0 : RecordsAffected) + reader.RecordsAffected;
                            return null;
                        }
                        var result = Read(reader);
                        rowCount = result.Rows.Count;
                        if (keep) Results.Add(result);
                        return result;
                    }
                }
                catch (SqliteException ex)
                {
                    // a duplicate key has SQL Server's numbers: 2601 in a unique index, 2627 in a primary key
                    var number = ex.SqliteExtendedErrorCode == 2067 ? 2601 : ex.SqliteExtendedErrorCode == 1555 ? 2627 : ex.SqliteErrorCode;
                    throw new SqlException(ex.Message + " [" + text.Trim() + "]", number, ex);
                }
            }
        }

        private static ResultSet Read(SqliteDataReader reader)
        {
            var n = reader.FieldCount;
            var result = new ResultSet { Names = new string[n], Types = new Type[n] };
            var declared = new Type[n];
            var raw = new List<object[]>();
            for (var i = 0; i < n; i++)
            {
                result.Names[i] = reader.GetName(i);
                declared[i] = DeclaredType(reader, i);
            }
            while (reader.Read())
            {
                var row = new object[n];
                for (var i = 0; i < n; i++) row[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                raw.Add(row);
            }
            for (var i = 0; i < n; i++)
            {
                var type = declared[i];
                // an expression mixing 'True'/'False' with 0/1 is a bit value, as SQL Server types it
                if (type == null && raw.Any(r => TSqlValues.IsBoolText(r[i])) && raw.All(r => r[i] is DBNull || TSqlValues.IsBoolText(r[i]) || r[i] is long l && (l == 0 || l == 1)))
                {
                    type = typeof(bool);
                }
                // an expression over dates (MIN of a datetime column, CONVERT to datetime) is a datetime, as SQL Server types it
                if (type == null && raw.Any(r => r[i] is string) && raw.All(r => r[i] is DBNull || r[i] is string s && DateText.IsMatch(s)))
                {
                    type = typeof(DateTime);
                }
                // an expression of clock times (CAST to time) is a time, as SQL Server types it
                if (type == null && raw.Any(r => r[i] is string) && raw.All(r => r[i] is DBNull || r[i] is string s && ClockText.IsMatch(s)))
                {
                    type = typeof(TimeSpan);
                }
                result.Types[i] = type;
            }
            foreach (var row in raw)
            {
                result.Rows.Add(row.Select((v, i) => TSqlValues.FromStorage(v, result.Types[i])).ToArray());
            }
            for (var i = 0; i < n; i++)
            {
                if (result.Types[i] == null)
                {
                    result.Types[i] = result.Rows.Select(r => r[i]).FirstOrDefault(v => !(v is DBNull))?.GetType() ?? typeof(object);
                }
            }
            return result;
        }

        private static Type DeclaredType(SqliteDataReader reader, int i)
        {
            string name;
            try
            {
                name = reader.GetDataTypeName(i);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            // SQLite names the storage class (INTEGER, REAL, TEXT, BLOB) when a column has no declared type
            if (name == "REAL" || name == "TEXT" || name == "BLOB") return null;
            if (name == "INTEGER") return null;
            return TSqlValues.TypeOfDeclared(name);
        }

        // ---- T-SQL to SQLite ----

        private string Translate(List<Token> input)
        {
            var t = TemporaryTables(input);
            var isCreateTable = t.Count > 1 && t[0].Is("CREATE") && t[1].Is("TABLE");
            var isAlterTable = t.Count > 1 && t[0].Is("ALTER") && t[1].Is("TABLE");
            if (t[0].Is("DELETE") && t.Count > 1 && !t[1].Is("FROM"))
            {
                t.Insert(1, new Token(TokenKind.Word, "FROM"));
            }
            t = TargetAgainInFrom(t);
            for (var i = 0; i < t.Count; i++)
            {
                var tok = t[i];
                if (tok.Kind == TokenKind.Variable && tableVariables.Contains(tok.Text))
                {
                    t[i] = new Token(TokenKind.Word, "temp.\"" + tok.Text + "\"");
                }
                else if (tok.Kind == TokenKind.Variable && tok.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase))
                {
                    t[i] = new Token(TokenKind.Number, rowCount.ToString(CultureInfo.InvariantCulture));
                }
                else if (tok.Kind == TokenKind.Variable && tok.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))
                {
                    t[i] = new Token(TokenKind.Word, "last_insert_rowid()");
                }
                else if (tok.Kind == TokenKind.Word && tok.Text.StartsWith("#"))
                {
                    // a #temporary table
                    t[i] = new Token(TokenKind.Word, "\"" + tok.Text + "\"");
                }
                else if (tok.Is("tempdb") && i + 4 < t.Count && t[i + 1].IsSymbol(".") && t[i + 2].Is("sys") && t[i + 3].IsSymbol(".") && t[i + 4].Is("tables"))
                {
                    // the temporary tables, by name (OBJECT_ID('tempdb..#name') gives the name)
                    t.RemoveRange(i, 5);
                    t.InsertRange(i, Tokenize("(SELECT name, name AS object_id FROM sqlite_temp_master WHERE type = 'table')"));
                    i += 15;
                }
                else if (tok.Is("information_schema") && i + 2 < t.Count && t[i + 1].IsSymbol(".") && t[i + 2].Is("columns"))
                {
                    // the columns of the tables, by table name
                    t.RemoveRange(i, 3);
                    var columns = Tokenize("(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.type AS DATA_TYPE, c.cid + 1 AS ORDINAL_POSITION FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type = 'table')");
                    t.InsertRange(i, columns);
                    i += columns.Count - 1;
                }
                else if (tok.Is("WITH") && i + 2 < t.Count && t[i + 1].IsSymbol("(") && TableHints.Contains(t[i + 2].Text))
                {
                    var close = Close(t, i + 1);
                    t.RemoveRange(i, close - i + 1);
                    i--;
                }
                else if (tok.Is("ISNULL") && Next(t, i, "("))
                {
                    var close = Close(t, i + 1);
                    if (close - 2 > i + 1 && t[close - 1].Kind == TokenKind.String && TSqlValues.IsBoolText(t[close - 1].Text.Trim('\'')) && t[close - 2].IsSymbol(","))
                    {
                        // ISNULL(bit, 'False') is a bit: hand it back as 'True'/'False', which the reader types as bool
                        var inner = t.GetRange(i + 2, close - i - 2);
                        var rewritten = Tokenize("(CASE WHEN upper(IFNULL(");
                        rewritten.AddRange(inner);
                        rewritten.AddRange(Tokenize(")) IN ('1', 'TRUE') THEN 'True' ELSE 'False' END)"));
                        t.RemoveRange(i, close - i + 1);
                        t.InsertRange(i, rewritten);
                        i += 5;
                    }
                    else
                    {
                        t[i] = new Token(TokenKind.Word, "IFNULL");
                    }
                }
                else if (tok.Is("CAST") && Next(t, i, "(") && t[Close(t, i + 1) - 1].Is("BIT") && t[Close(t, i + 1) - 2].Is("AS"))
                {
                    // CAST(x AS BIT) is a bit: hand it back as 'True'/'False' (NULL stays NULL), which the reader types as bool
                    var close = Close(t, i + 1);
                    var inner = t.GetRange(i + 2, close - 2 - (i + 2));
                    var rewritten = Tokenize("(CASE WHEN (");
                    rewritten.AddRange(inner);
                    rewritten.AddRange(Tokenize(") IS NULL THEN NULL WHEN upper("));
                    rewritten.AddRange(inner);
                    rewritten.AddRange(Tokenize(") IN ('1', 'TRUE') THEN 'True' ELSE 'False' END)"));
                    t.RemoveRange(i, close - i + 1);
                    t.InsertRange(i, rewritten);
                    i += 3;
                }
                else if ((tok.Is("FROM") || tok.Is("JOIN") || tok.Is("INTO") || tok.Is("UPDATE")) && i + 3 < t.Count && t[i + 1].Kind == TokenKind.Word
                    && t[i + 2].IsSymbol(".") && t[i + 3].Kind == TokenKind.Word && !SqliteSchemas.Contains(t[i + 1].Text.Trim('"')) && !t[i + 1].Is("tempdb") && !t[i + 1].Is("information_schema"))
                {
                    // a SQL Server schema ([dbo].Table) has no place in one SQLite file: the table is named alone
                    t.RemoveRange(i + 1, 2);
                }
                else if (tok.Kind == TokenKind.Word && i + 4 < t.Count && t[i + 1].IsSymbol(".") && t[i + 2].Kind == TokenKind.Word && t[i + 3].IsSymbol(".")
                    && t[i + 4].Kind == TokenKind.Word && !(i > 0 && t[i - 1].IsSymbol(".")) && !SqliteSchemas.Contains(tok.Text.Trim('"')))
                {
                    // schema.table.column (dbo.students.STUDIENR): the column is named by its table alone
                    t.RemoveRange(i, 2);
                }
                else if (tok.IsSymbol("(") && i + 1 < t.Count && t[i + 1].Is("SELECT")
                    && (i == 0 || t[i - 1].Is("UNION") || t[i - 1].Is("EXCEPT") || t[i - 1].Is("INTERSECT") || (t[i - 1].Is("ALL") && i > 1 && t[i - 2].Is("UNION"))))
                {
                    // a bracketed query standing as the statement or as a member of a UNION is a subquery in SQLite: SELECT * FROM (SELECT ...)
                    t.InsertRange(i, Tokenize("SELECT * FROM"));
                    i += 3;
                }
                else if (tok.Is("CAST") && Next(t, i, "(") && CastToDateType(t, i))
                {
                    // CAST(expr AS time|date|datetime) -> CONVERT('type', expr), which converts dates and clock times as SQL Server does
                }
                else if (tok.Is("CAST") && Next(t, i, "(") && IntCastComparedWithText(t, i))
                {
                    // CAST(x AS INT) compared with a text: SQL Server turns the text into an int and compares numbers, as here now
                }
                else if ((tok.Is("YEAR") || tok.Is("MONTH") || tok.Is("DAY")) && Next(t, i, "("))
                {
                    // YEAR(d), MONTH(d), DAY(d) are ints: as a CAST to INTEGER a text compared with them is read as a number, as SQL Server does
                    t.InsertRange(Close(t, i + 1) + 1, new[] { new Token(TokenKind.Word, "AS"), new Token(TokenKind.Word, "INTEGER"), new Token(TokenKind.Symbol, ")") });
                    t.InsertRange(i, new[] { new Token(TokenKind.Word, "CAST"), new Token(TokenKind.Symbol, "(") });
                    i += 2;
                }
                else if (tok.Is("SCOPE_IDENTITY") && Next(t, i, "("))
                {
                    t[i] = new Token(TokenKind.Word, "last_insert_rowid");
                }
                else if ((tok.Is("DATEADD") || tok.Is("DATEDIFF") || tok.Is("DATEPART")) && Next(t, i, "(") && i + 2 < t.Count && DateParts.Contains(t[i + 2].Text))
                {
                    t[i + 2] = new Token(TokenKind.String, "'" + t[i + 2].Text + "'");
                }
                else if (tok.Is("CONVERT") && Next(t, i, "(") && i + 2 < t.Count && t[i + 2].Kind == TokenKind.Word)
                {
                    t[i + 2] = new Token(TokenKind.String, "'" + t[i + 2].Text + "'");
                    if (i + 3 < t.Count && t[i + 3].IsSymbol("(")) t.RemoveRange(i + 3, Close(t, i + 3) - (i + 3) + 1);
                }
                else if (tok.Is("TOP") && i > 0 && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT")))
                {
                    i = MoveTopToLimit(t, i);
                }
                else if ((tok.Is("LEFT") || tok.Is("RIGHT")) && Next(t, i, "("))
                {
                    // LEFT(text, n) / RIGHT(text, n): in SQLite LEFT and RIGHT are join words
                    t[i] = new Token(TokenKind.Word, "TSQL_" + tok.Text.ToUpperInvariant());
                }
                else if (tok.IsSymbol("+") && ((i > 0 && t[i - 1].Kind == TokenKind.String) || (i + 1 < t.Count && t[i + 1].Kind == TokenKind.String) || EndsTextCase(t, i - 1)
                    || CharCallAt(t, i + 1) || (i > 0 && t[i - 1].IsSymbol(")") && CharCallAt(t, Open(t, i - 1) - 1))))
                {
                    t[i] = new Token(TokenKind.Symbol, "||");
                }
                else if (tok.IsSymbol("+") && ColumnPlusColumn(t, i, out int left, out int right))
                {
                    // column + column: T-SQL adds numbers and joins texts, by the values' types
                    var a = t.GetRange(left, i - left);
                    var b = t.GetRange(i + 1, right - i);
                    t.RemoveRange(left, right - left + 1);
                    var call = Tokenize("TSQL_ADD(");
                    call.AddRange(a);
                    call.Add(new Token(TokenKind.Symbol, ","));
                    call.AddRange(b);
                    call.Add(new Token(TokenKind.Symbol, ")"));
                    t.InsertRange(left, call);
                    i = left + call.Count - 1;
                }
                else if (tok.Kind == TokenKind.String && TSqlValues.IsBoolText(tok.Text.Trim('\'')) && WritesValue(t, i))
                {
                    t[i] = new Token(TokenKind.Number, TSqlValues.ToBool(tok.Text.Trim('\'')) ? "1" : "0");
                }
                else if (isCreateTable && tok.Is("IDENTITY"))
                {
                    // INT IDENTITY(1,1) -> INTEGER PRIMARY KEY AUTOINCREMENT
                    var end = i + 1 < t.Count && t[i + 1].IsSymbol("(") ? Close(t, i + 1) : i;
                    t.RemoveRange(i, end - i + 1);
                    t[i - 1] = new Token(TokenKind.Word, "INTEGER");
                    t.InsertRange(i, new[] { new Token(TokenKind.Word, "PRIMARY"), new Token(TokenKind.Word, "KEY"), new Token(TokenKind.Word, "AUTOINCREMENT") });
                    for (var j = i + 3; j + 1 < t.Count && !t[j].IsSymbol(",") && !t[j].IsSymbol(")"); j++)
                    {
                        if (t[j].Is("PRIMARY") && t[j + 1].Is("KEY")) { t.RemoveRange(j, 2); break; }
                    }
                    i += 2;
                }
                else if ((isCreateTable || isAlterTable) && TextTypes.Contains(tok.Text) && tok.Kind == TokenKind.Word && i > 0 && t[i - 1].Kind != TokenKind.Symbol)
                {
                    // SQL Server compares text without regard to case
                    var end = i + 1 < t.Count && t[i + 1].IsSymbol("(") ? Close(t, i + 1) : i;
                    if (end == i + 3 && t[i + 2].Is("MAX"))
                    {
                        t.RemoveRange(i + 1, 3); // (MAX): SQLite text has no length
                        end = i;
                    }
                    t.InsertRange(end + 1, new[] { new Token(TokenKind.Word, "COLLATE"), new Token(TokenKind.Word, "NOCASE") });
                    i = end + 2;
                }
            }
            QualifyOrderByColumns(t);
            var sb = new StringBuilder();
            foreach (var tok in t) sb.Append(tok.Text).Append(' ');
            return sb.ToString();
        }

        private static readonly HashSet<string> DateTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "TIME", "DATE", "DATETIME", "DATETIME2", "SMALLDATETIME" };

        /// <summary>Rewrites CAST(expr AS type) at i into CONVERT('type', expr) when type is a date or time type.</summary>
        private static bool CastToDateType(List<Token> t, int i)
        {
            var close = Close(t, i + 1);
            int depth = 0, asAt = -1;
            for (var j = i + 2; j < close; j++)
            {
                if (t[j].IsSymbol("(")) depth++;
                else if (t[j].IsSymbol(")")) depth--;
                else if (depth == 0 && t[j].Is("AS")) asAt = j;
            }
            if (asAt < 0 || asAt + 1 >= close || !DateTypes.Contains(t[asAt + 1].Text)) return false;
            var type = t[asAt + 1].Text;
            t.RemoveRange(asAt, close - asAt);
            t[i] = new Token(TokenKind.Word, "CONVERT");
            t.InsertRange(i + 2, new[] { new Token(TokenKind.String, "'" + type + "'"), new Token(TokenKind.Symbol, ",") });
            return true;
        }

        /// <summary>
        /// ORDER BY name, where the select list gives the column as table.name: SQL Server orders by that output column, SQLite
        /// would look the name up in every joined table, so the name is written as the select list has it.
        /// </summary>
        private static void QualifyOrderByColumns(List<Token> t)
        {
            if (t.Count == 0 || !t[0].Is("SELECT")) return;
            int orderBy = -1, from = -1, depth = 0;
            for (var j = 0; j < t.Count; j++)
            {
                if (t[j].IsSymbol("(")) depth++;
                else if (t[j].IsSymbol(")")) depth--;
                else if (depth == 0 && from < 0 && t[j].Is("FROM")) from = j;
                else if (depth == 0 && t[j].Is("ORDER") && j + 1 < t.Count && t[j + 1].Is("BY")) orderBy = j;
            }
            if (orderBy < 0 || from < 0) return;
            for (var j = orderBy + 2; j < t.Count; j++)
            {
                if (t[j].Kind != TokenKind.Word || (j > 0 && t[j - 1].IsSymbol(".")) || (j + 1 < t.Count && t[j + 1].IsSymbol("."))) continue;
                for (var k = 2; k < from; k++)
                {
                    if (t[k].Kind == TokenKind.Word && t[k].Text.Equals(t[j].Text, StringComparison.OrdinalIgnoreCase) && t[k - 1].IsSymbol(".")
                        && (k + 1 >= from || t[k + 1].IsSymbol(",")))
                    {
                        t.InsertRange(j, new[] { t[k - 2], t[k - 1] });
                        j += 2;
                        break;
                    }
                }
            }
        }

        private static readonly HashSet<string> NotOperands = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "END", "THEN", "ELSE", "WHEN", "AND", "OR", "NOT", "SELECT", "CASE", "IS", "NULL", "IN", "ON", "WHERE", "AS", "BY", "DISTINCT", "SET", "LIKE" };

        /// <summary>Whether the + at i joins two column names (name or table.name) that no stronger operator binds.</summary>
        private static bool ColumnPlusColumn(List<Token> t, int i, out int left, out int right)
        {
            left = Operand(t, i - 1, -1);
            right = Operand(t, i + 1, 1);
            if (left < 0 || right < 0) return false;
            bool Binds(int k) => k >= 0 && k < t.Count && (t[k].IsSymbol("*") || t[k].IsSymbol("/") || t[k].IsSymbol("%") || t[k].IsSymbol("-") || t[k].IsSymbol("."));
            return !Binds(left - 1) && !Binds(right + 1) && !(right + 1 < t.Count && t[right + 1].IsSymbol("("));
        }

        /// <summary>The far end of a column name beginning at k (read in the direction given), or -1.</summary>
        private static int Operand(List<Token> t, int k, int direction)
        {
            bool Name(int j) => j >= 0 && j < t.Count && t[j].Kind == TokenKind.Word && !NotOperands.Contains(t[j].Text);
            if (!Name(k)) return -1;
            return Name(k + 2 * direction) && t[k + direction].IsSymbol(".") ? k + 2 * direction : k;
        }

        /// <summary>Whether the token is the END of a CASE whose first THEN gives a text.</summary>
        private static bool EndsTextCase(List<Token> t, int end)
        {
            if (end < 0 || !t[end].Is("END")) return false;
            for (int depth = 0, j = end - 1; j >= 0; j--)
            {
                if (t[j].Is("END")) depth++;
                else if (t[j].Is("CASE") && depth-- == 0)
                {
                    for (int k = j + 1; k < end; k++)
                        if (t[k].Is("THEN")) return t[k + 1].Kind == TokenKind.String;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// #temporary tables as SQLite's temporary tables of the connection (tempdb.sys.tables their list, OBJECT_ID('tempdb..#name')
        /// the name), and GETDATE() - n as n days before now.
        /// </summary>
        private static List<Token> TemporaryTables(List<Token> input)
        {
            var t = new List<Token>();
            for (var i = 0; i < input.Count; i++)
            {
                var tok = input[i];
                if (tok.Kind == TokenKind.Word && tok.Text.StartsWith("#"))
                {
                    if (t.Count == 2 && t[0].Is("CREATE") && t[1].Is("TABLE")) t.Insert(1, new Token(TokenKind.Word, "TEMP"));
                    t.Add(new Token(TokenKind.Word, "\"" + tok.Text + "\""));
                }
                else if (tok.Is("tempdb") && i + 4 < input.Count && input[i + 1].IsSymbol(".") && input[i + 2].Is("sys") && input[i + 3].IsSymbol(".") && input[i + 4].Is("tables"))
                {
                    t.AddRange(Tokenize("(SELECT name, name AS object_id FROM temp.sqlite_master WHERE type = 'table')"));
                    i += 4;
                }
                else if (tok.Is("GETDATE") && i + 4 < input.Count && input[i + 1].IsSymbol("(") && input[i + 2].IsSymbol(")") && input[i + 3].IsSymbol("-")
                    && (input[i + 4].IsSymbol("(") || (input[i + 4].Kind != TokenKind.Symbol && input[i + 4].Kind != TokenKind.String)))
                {
                    var end = input[i + 4].IsSymbol("(") ? Close(input, i + 4) : i + 4;
                    t.AddRange(Tokenize("DATEADD('day', -("));
                    t.AddRange(input.GetRange(i + 4, end - i - 3));
                    t.AddRange(Tokenize("), GETDATE())"));
                    i = end;
                }
                else
                {
                    t.Add(tok);
                }
            }
            if (t.Count > 4 && t[0].Is("CREATE") && t[1].Is("TEMP") && t[2].Is("TABLE") && t[3].Text.StartsWith("\"#"))
            {
                // a DATE column keeps the day only: the time of a value written to it is cut off
                var table = t[3].Text;
                var count = t.Count;
                for (var i = 5; i < count; i++)
                {
                    if (t[i].Is("DATE") && t[i - 1].Kind == TokenKind.Word && (t[i - 2].IsSymbol("(") || t[i - 2].IsSymbol(",")))
                    {
                        var column = t[i - 1].Text;
                        t.AddRange(Tokenize("; CREATE TEMP TRIGGER \"" + table.Trim('"') + "_" + column.Trim('"') + "\" AFTER INSERT ON " + table + " BEGIN UPDATE " + table + " SET " + column
                            + " = substr(" + column + ", 1, 10) || ' 00:00:00.0000000' WHERE rowid = NEW.rowid; END"));
                    }
                }
            }
            return t;
        }

        private static readonly HashSet<string> IntTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "INT", "INTEGER", "BIGINT", "SMALLINT", "TINYINT" };
        private static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "!=", "<", ">", "<=", ">=" };

        /// <summary>
        /// CAST(x AS INT) at i followed by a comparison with a text, a column or a function's result: that operand is cast to an
        /// int too (SQLite would hold every number less than every text).
        /// </summary>
        private static bool IntCastComparedWithText(List<Token> t, int i)
        {
            var close = Close(t, i + 1);
            if (close < 2 || !IntTypes.Contains(t[close - 1].Text) || !t[close - 2].Is("AS")) return false;
            var r = close + 2;
            if (r >= t.Count || t[close + 1].Kind != TokenKind.Symbol || !Comparisons.Contains(t[close + 1].Text) || t[r].Is("CAST")) return false;
            int end;
            if (t[r].Kind == TokenKind.String) end = r;
            else if (t[r].Kind == TokenKind.Word && Next(t, r, "(")) end = Close(t, r + 1);
            else end = Operand(t, r, 1);
            if (end < 0) return false;
            t.InsertRange(end + 1, new[] { new Token(TokenKind.Word, "AS"), new Token(TokenKind.Word, "INTEGER"), new Token(TokenKind.Symbol, ")") });
            t.InsertRange(r, new[] { new Token(TokenKind.Word, "CAST"), new Token(TokenKind.Symbol, "(") });
            return true;
        }

        private static bool Next(List<Token> t, int i, string symbol) => i + 1 < t.Count && t[i + 1].IsSymbol(symbol);

        /// <summary>'True'/'False' compared with or written to a column (after =, &lt;&gt; or inside VALUES) is a bit 1/0.</summary>
        private static bool WritesValue(List<Token> t, int i)
        {
            if (i > 0 && (t[i - 1].IsSymbol("=") || t[i - 1].IsSymbol("<>") || t[i - 1].IsSymbol("!="))) return true;
            var depth = 0;
            for (var j = i - 1; j >= 0; j--)
            {
                if (t[j].IsSymbol(")")) depth++;
                else if (t[j].IsSymbol("("))
                {
                    if (depth == 0) return j > 0 && (t[j - 1].Is("VALUES") || (t[j - 1].IsSymbol(",") && t.Take(j).Any(x => x.Is("VALUES"))));
                    depth--;
                }
            }
            return false;
        }

        /// <summary>Index of the parenthesis closing the one at <paramref name="open"/>.</summary>
        private static int Close(List<Token> t, int open)
        {
            var depth = 0;
            for (var j = open; j < t.Count; j++)
            {
                if (t[j].IsSymbol("(")) depth++;
                else if (t[j].IsSymbol(")") && --depth == 0) return j;
            }
            return t.Count - 1;
        }

        /// <summary>Index of the parenthesis opening the one closing at <paramref name="close"/>.</summary>
        private static int Open(List<Token> t, int close)
        {
            var depth = 0;
            for (var j = close; j >= 0; j--)
            {
                if (t[j].IsSymbol(")")) depth++;
                else if (t[j].IsSymbol("(") && --depth == 0) return j;
            }
            return 0;
        }

        /// <summary>Whether a CHAR(n) or NCHAR(n) call begins at k: its value is a text, so a + beside it joins texts.</summary>
        private static bool CharCallAt(List<Token> t, int k) =>
            k >= 0 && k + 1 < t.Count && (t[k].Is("CHAR") || t[k].Is("NCHAR")) && t[k + 1].IsSymbol("(");

        /// <summary>SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT.</summary>
        private static int MoveTopToLimit(List<Token> t, int i)
        {
            var countTokens = new List<Token>();
            var end = i + 1;
            if (t[end].IsSymbol("("))
            {
                var close = Close(t, end);
                countTokens.AddRange(t.GetRange(end, close - end + 1));
                end = close;
            }
            else
            {
                countTokens.Add(t[end]);
            }
            var removeCount = end - i + 1;
            if (end + 1 < t.Count && t[end + 1].Is("PERCENT")) throw new SqlException("TOP ... PERCENT is not supported by the SQLite stand-in.", 102);
            t.RemoveRange(i, removeCount);
            var depth = 0;
            var j = i;
            for (; j < t.Count; j++)
            {
                if (t[j].IsSymbol("(")) depth++;
                else if (t[j].IsSymbol(")")) { if (depth == 0) break; depth--; }
                else if (depth == 0 && (t[j].Is("UNION") || t[j].Is("EXCEPT") || t[j].Is("INTERSECT"))) break;
            }
            t.Insert(j, new Token(TokenKind.Word, "LIMIT"));
            t.InsertRange(j + 1, countTokens);

            // a member of a UNION / EXCEPT / INTERSECT keeps its own LIMIT only as a subquery: SELECT * FROM (SELECT ... LIMIT n)
            var select = t[i - 1].Is("DISTINCT") ? i - 2 : i - 1;
            var after = j + 1 + countTokens.Count;
            var compound = (after < t.Count && (t[after].Is("UNION") || t[after].Is("EXCEPT") || t[after].Is("INTERSECT")))
                || (select > 0 && (t[select - 1].Is("UNION") || t[select - 1].Is("EXCEPT") || t[select - 1].Is("INTERSECT")
                    || (t[select - 1].Is("ALL") && select > 1 && t[select - 2].Is("UNION"))));
            if (!compound) return i - 1;
            t.Insert(after, new Token(TokenKind.Symbol, ")"));
            t.InsertRange(select, new[] { new Token(TokenKind.Word, "SELECT"), new Token(TokenKind.Symbol, "*"), new Token(TokenKind.Word, "FROM"), new Token(TokenKind.Symbol, "(") });
            return i + 3;
        }

        // ---- tokens and statements ----

        internal static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    continue;
                }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    var start = c == '\'' ? i : i + 1;
                    var j = start + 1;
                    while (j < sql.Length)
                    {
                        if (sql[j] == '\'' && j + 1 < sql.Length && sql[j + 1] == '\'') { j += 2; continue; }
                        if (sql[j] == '\'') break;
                        j++;
                    }
                    tokens.Add(new Token(TokenKind.String, sql.Substring(start, Math.Min(j, sql.Length - 1) - start + 1)));
                    i = j + 1;
                    continue;
                }
                if (c == '[')
                {
                    var j = sql.IndexOf(']', i);
                    if (j < 0) j = sql.Length - 1;
                    tokens.Add(new Token(TokenKind.Word, "\"" + sql.Substring(i + 1, j - i - 1) + "\""));
                    i = j + 1;
                    continue;
                }
                if (c == '"')
                {
                    var j = sql.IndexOf('"', i + 1);
                    if (j < 0) j = sql.Length - 1;
                    tokens.Add(new Token(TokenKind.Word, sql.Substring(i, j - i + 1)));
                    i = j + 1;
                    continue;
                }
                if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    var j = i + 1;
                    while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '@' || sql[j] == '#' || sql[j] == '$')) j++;
                    var word = sql.Substring(i, j - i);
                    tokens.Add(new Token(c == '@' ? TokenKind.Variable : TokenKind.Word, word));
                    i = j;
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    var j = i + 1;
                    while (j < sql.Length && (char.IsDigit(sql[j]) || sql[j] == '.')) j++;
                    tokens.Add(new Token(TokenKind.Number, sql.Substring(i, j - i)));
                    i = j;
                    continue;
                }
                if (i + 1 < sql.Length)
                {
                    var two = sql.Substring(i, 2);
                    if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "||")
                    {
                        tokens.Add(new Token(TokenKind.Symbol, two));
                        i += 2;
                        continue;
                    }
                }
                tokens.Add(new Token(TokenKind.Symbol, c.ToString()));
                i++;
            }
            return tokens;
        }

        /// <summary>Splits a batch into statements: at ';' and where a statement keyword begins at the top level.</summary>
        internal static List<List<Token>> Split(List<Token> tokens)
        {
            var statements = new List<List<Token>>();
            var current = new List<Token>();
            var depth = 0;
            var caseDepth = 0;
            for (var i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];
                if (t.IsSymbol("(")) depth++;
                if (t.IsSymbol(")")) depth--;
                if (t.Is("CASE")) caseDepth++;
                if (depth == 0 && t.IsSymbol(";"))
                {
                    if (current.Count > 0) statements.Add(current);
                    current = new List<Token>();
                    continue;
                }
                // a MERGE runs to its ';' (its UPDATE, DELETE and INSERT clauses are part of it)
                if (depth == 0 && caseDepth == 0 && t.Kind == TokenKind.Word && Starters.Contains(t.Text) && current.Count > 0 && !current.Any(x => x.Is("MERGE")) && StartsStatement(current, tokens, i))
                {
                    statements.Add(current);
                    current = new List<Token>();
                }
                if (t.Is("END") && caseDepth > 0) caseDepth--;
                current.Add(t);
                // IF takes its condition only: the next statement keyword begins its body
                // (BEGIN and END stand alone)
                if (depth == 0 && (t.Is("BEGIN") || (t.Is("END") && current.Count == 1) || (t.Is("ELSE") && current.Count == 1)))
                {
                    statements.Add(current);
                    current = new List<Token>();
                }
            }
            if (current.Count > 0) statements.Add(current);
            return statements;
        }

        private static bool StartsStatement(List<Token> current, List<Token> tokens, int i)
        {
            var t = tokens[i];
            var prev = current[current.Count - 1];
            if (t.Is("SELECT"))
            {
                if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT")) return false;
                if (current[0].Is("INSERT") && !current.Any(x => x.Is("VALUES") || x.Is("SELECT"))) return false;
                if (current[0].Is("IF") && prev.Is("EXISTS")) return false;
                return true;
            }
            if (t.Is("SET")) return i + 1 < tokens.Count && tokens[i + 1].Kind == TokenKind.Variable || !current[0].Is("UPDATE");
            if (t.Is("END")) return true;
            if (t.Is("IF") && (prev.Is("TABLE") || prev.Is("INDEX"))) return false; // CREATE TABLE IF NOT EXISTS, DROP TABLE IF EXISTS
            if (t.Is("CREATE") || t.Is("DROP") || t.Is("ALTER")) return true;
            if (t.Is("IF") && prev.Is("TABLE")) return false; // CREATE TABLE IF NOT EXISTS, which SQLite runs itself
            return true;
        }

        private static List<List<Token>> SplitTopLevel(List<Token> tokens, string separator)
        {
            var parts = new List<List<Token>>();
            var current = new List<Token>();
            var depth = 0;
            foreach (var t in tokens)
            {
                if (t.IsSymbol("(")) depth++;
                if (t.IsSymbol(")")) depth--;
                if (depth == 0 && t.IsSymbol(separator))
                {
                    parts.Add(current);
                    current = new List<Token>();
                    continue;
                }
                current.Add(t);
            }
            if (current.Count > 0) parts.Add(current);
            return parts;
        }
    }
}
