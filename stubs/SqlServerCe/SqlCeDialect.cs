// Stand-in for SQL Server Compact (System.Data.SqlServerCe): puts SQL Server Compact's SQL into SQLite's and runs it.
// A command text is split into batches on lines that are only "GO" and into statements on ';'. Then:
// - everywhere: N'...' -> '...', 0x.. -> X'..', @@IDENTITY -> last_insert_rowid(), @@ROWCOUNT -> changes(),
//   CONVERT(type, expr[, style]) -> CAST(expr AS type) (date and GUID types keep the value, binary types CAST AS BLOB,
//   BIT -> expr <> 0), LEN -> length, ISNULL -> ifnull, GETDATE() -> the local time as text;
// - SELECT [DISTINCT] TOP (n) / TOP n -> LIMIT n at the end of that SELECT; CROSS/OUTER APPLY (query) -> CROSS/LEFT
//   JOIN (query) (SQLite has no LATERAL: a query that refers to the tables before it fails);
// - CREATE TABLE: a column with IDENTITY[(seed, step)] becomes INTEGER PRIMARY KEY AUTOINCREMENT (a seed other than 1
//   is written into sqlite_sequence; the step is always 1) and a PRIMARY KEY constraint on it is dropped; a ROWVERSION
//   or TIMESTAMP column gets a new random 8-byte value after every insert and update (two triggers); character columns
//   compare case-insensitively (COLLATE NOCASE), as in SQL Server Compact; DEFAULT fn(...) is put in parentheses;
//   CLUSTERED/NONCLUSTERED are dropped;
// - ALTER TABLE t ADD ...: PRIMARY KEY on the identity column is dropped, other PRIMARY KEY and UNIQUE constraints
//   become unique indexes, FOREIGN KEY and CHECK constraints are written into the table's definition (SQLite cannot
//   add them otherwise; rows already there are not checked), columns are added as in CREATE TABLE;
// - SET IDENTITY_INSERT is dropped (SQLite takes explicit keys), sp_rename renames a table or a column,
//   DROP INDEX t.ix -> DROP INDEX ix.
// Statements it does not know are handed on as they are, and SQLite reports what it lacks.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal sealed class SqlCeDialect
    {
        private enum Kind
        {
            Word,
            Name,
            Text,
            Number,
            Symbol
        }

        private sealed class Token
        {
            public Kind Kind;
            public string Value;
            public bool SpaceBefore;

            public Token(Kind kind, string value, bool spaceBefore)
            {
                Kind = kind;
                Value = value;
                SpaceBefore = spaceBefore;
            }

            public bool Is(string word)
            {
                return Kind == Kind.Word && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
            }

            public bool IsSymbol(string symbol)
            {
                return Kind == Kind.Symbol && Value == symbol;
            }

            // An identifier without its brackets or quotes.
            public string Identifier
            {
                get { return Kind == Kind.Name ? Value.Substring(1, Value.Length - 2).Replace("\"\"", "\"") : Value; }
            }
        }

        // A statement to run, with its own parameters when Parameters is not null (else with the command's).
        private sealed class Step
        {
            public readonly string Sql;
            public readonly object[] Parameters;

            public Step(string sql, params object[] parameters)
            {
                Sql = sql;
                Parameters = parameters.Length == 0 ? null : parameters;
            }
        }

        private static readonly Regex GoLine = new Regex(@"^[ \t]*GO[ \t]*\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);

        private static readonly string[] TextTypes = { "NVARCHAR", "NCHAR", "NTEXT", "VARCHAR", "CHAR", "TEXT" };

        private readonly SqliteCommand _command;

        internal SqlCeDialect(SqliteCommand command)
        {
            _command = command;
        }

        internal int ExecuteNonQuery(string commandText)
        {
            int total = -1;
            foreach (var statement in SplitStatements(commandText))
            {
                foreach (var step in Translate(statement))
                {
                    int count = Run(step);
                    if (count >= 0)
                        total = Math.Max(total, 0) + count;
                }
            }
            return total;
        }

        internal SqliteDataReader ExecuteReader(string commandText, CommandBehavior behavior)
        {
            var statements = SplitStatements(commandText);
            if (statements.Count == 0)
                throw new InvalidOperationException("The command text is empty.");

            for (int i = 0; i < statements.Count - 1; i++)
            {
                foreach (var step in Translate(statements[i]))
                    Run(step);
            }

            var last = Translate(statements[statements.Count - 1]);
            if (last.Count == 0 || last[last.Count - 1].Parameters != null)
                throw new InvalidOperationException("The command's last statement returns no rows.");
            for (int i = 0; i < last.Count - 1; i++)
                Run(last[i]);

            _command.CommandText = last[last.Count - 1].Sql;
            return _command.ExecuteReader(behavior);
        }

        private int Run(Step step)
        {
            if (step.Parameters == null)
            {
                _command.CommandText = step.Sql;
                return _command.ExecuteNonQuery();
            }

            using (var command = CreateOwnCommand(step))
            {
                return command.ExecuteNonQuery();
            }
        }

        private object Scalar(string sql, params object[] parameters)
        {
            using (var command = CreateOwnCommand(new Step(sql, parameters)))
            {
                return command.ExecuteScalar();
            }
        }

        private SqliteCommand CreateOwnCommand(Step step)
        {
            var command = new SqliteCommand(step.Sql, _command.Connection, _command.Transaction);
            if (step.Parameters != null)
            {
                for (int i = 0; i < step.Parameters.Length; i++)
                    command.Parameters.Add(new SqliteParameter("@a" + i, step.Parameters[i]));
            }
            return command;
        }

        #region Splitting

        private static List<List<Token>> SplitStatements(string commandText)
        {
            var statements = new List<List<Token>>();
            foreach (var batch in GoLine.Split(commandText ?? string.Empty))
            {
                var current = new List<Token>();
                foreach (var token in Tokenize(batch))
                {
                    if (token.IsSymbol(";"))
                    {
                        if (current.Count > 0)
                            statements.Add(current);
                        current = new List<Token>();
                    }
                    else
                    {
                        current.Add(token);
                    }
                }
                if (current.Count > 0)
                    statements.Add(current);
            }
            return statements;
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            bool space = false;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    space = true;
                    continue;
                }
                if (c == '-' && At(sql, i + 1) == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                        i++;
                    space = true;
                    continue;
                }
                if (c == '/' && At(sql, i + 1) == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    space = true;
                    continue;
                }

                if (c == '\'' || ((c == 'N' || c == 'n') && At(sql, i + 1) == '\''))
                {
                    if (c != '\'')
                        start = ++i;
                    i = EndOfQuoted(sql, i, '\'');
                    tokens.Add(new Token(Kind.Text, sql.Substring(start, i - start), space));
                }
                else if (c == '[')
                {
                    int end = sql.IndexOf(']', i);
                    i = end < 0 ? sql.Length : end + 1;
                    string name = sql.Substring(start + 1, i - start - 2);
                    tokens.Add(new Token(Kind.Name, Quote(name), space));
                }
                else if (c == '"' || c == '`')
                {
                    i = EndOfQuoted(sql, i, c);
                    string name = sql.Substring(start + 1, i - start - 2).Replace(new string(c, 2), c.ToString());
                    tokens.Add(new Token(Kind.Name, Quote(name), space));
                }
                else if (c == '0' && (At(sql, i + 1) == 'x' || At(sql, i + 1) == 'X'))
                {
                    i += 2;
                    while (i < sql.Length && Uri.IsHexDigit(sql[i]))
                        i++;
                    string hex = sql.Substring(start + 2, i - start - 2);
                    tokens.Add(new Token(Kind.Text, "X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'", space));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'
                                              || ((sql[i] == '+' || sql[i] == '-') && (sql[i - 1] == 'e' || sql[i - 1] == 'E'))))
                        i++;
                    tokens.Add(new Token(Kind.Number, sql.Substring(start, i - start), space));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                        i++;
                    tokens.Add(new Token(Kind.Word, sql.Substring(start, i - start), space));
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
                    i += two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "==" ? 2 : 1;
                    tokens.Add(new Token(Kind.Symbol, sql.Substring(start, i - start), space));
                }
                space = false;
            }
            return tokens;
        }

        private static char At(string s, int index)
        {
            return index < s.Length ? s[index] : '\0';
        }

        private static int EndOfQuoted(string sql, int open, char quote)
        {
            int i = open + 1;
            while (i < sql.Length)
            {
                if (sql[i] == quote)
                {
                    if (At(sql, i + 1) != quote)
                        return i + 1;
                    i++;
                }
                i++;
            }
            throw new ArgumentException("Unterminated quoted text in the command: " + sql.Substring(open));
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static string Join(IEnumerable<Token> tokens)
        {
            var sb = new StringBuilder();
            foreach (var token in tokens)
            {
                if (token.SpaceBefore && sb.Length > 0)
                    sb.Append(' ');
                sb.Append(token.Value);
            }
            return sb.ToString();
        }

        // The index of the ')' that closes the '(' at open.
        private static int Close(List<Token> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i].IsSymbol("("))
                    depth++;
                else if (tokens[i].IsSymbol(")") && --depth == 0)
                    return i;
            }
            throw new ArgumentException("Unbalanced parentheses in the command: " + Join(tokens));
        }

        // The parts of tokens[from, to) between commas outside parentheses.
        private static List<List<Token>> SplitOnCommas(List<Token> tokens, int from, int to)
        {
            var parts = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                var token = tokens[i];
                if (token.IsSymbol("("))
                    depth++;
                else if (token.IsSymbol(")"))
                    depth--;
                if (depth == 0 && token.IsSymbol(","))
                    parts.Add(new List<Token>());
                else
                    parts[parts.Count - 1].Add(token);
            }
            return parts;
        }

        #endregion

        #region Translation

        private List<Step> Translate(List<Token> statement)
        {
            var tokens = RewriteApply(RewriteTop(RewriteExpressions(statement)));
            var steps = new List<Step>();

            if (tokens[0].Is("CREATE") && tokens.Count > 2 && tokens[1].Is("TABLE"))
            {
                CreateTable(tokens, steps);
            }
            else if (tokens[0].Is("ALTER") && tokens.Count > 3 && tokens[1].Is("TABLE") && tokens[3].Is("ADD"))
            {
                AlterTableAdd(tokens, steps);
            }
            else if (tokens[0].Is("SET") && tokens.Count > 1 && tokens[1].Is("IDENTITY_INSERT"))
            {
                // SQLite takes explicit values for an INTEGER PRIMARY KEY at any time.
            }
            else if (tokens.Any(t => t.Is("sp_rename")))
            {
                Rename(tokens, steps);
            }
            else if (tokens[0].Is("DROP") && tokens.Count > 4 && tokens[1].Is("INDEX") && tokens[3].IsSymbol("."))
            {
                steps.Add(new Step("DROP INDEX " + tokens[4].Value));
            }
            else
            {
                if (tokens[0].Is("CREATE"))
                    tokens.RemoveAll(t => t.Is("CLUSTERED") || t.Is("NONCLUSTERED"));
                steps.Add(new Step(Join(tokens)));
            }
            return steps;
        }

        private static List<Token> RewriteExpressions(List<Token> tokens)
        {
            var result = new List<Token>();
            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                bool call = i + 1 < tokens.Count && tokens[i + 1].IsSymbol("(");

                if (token.Is("@@IDENTITY"))
                {
                    result.Add(new Token(Kind.Word, "last_insert_rowid()", token.SpaceBefore));
                }
                else if (token.Is("@@ROWCOUNT"))
                {
                    result.Add(new Token(Kind.Word, "changes()", token.SpaceBefore));
                }
                else if (call && token.Is("CONVERT"))
                {
                    int close = Close(tokens, i + 1);
                    var args = SplitOnCommas(tokens, i + 2, close);
                    result.AddRange(Tokenize(" " + Cast(Join(args[0]), Join(RewriteExpressions(args[1])))));
                    i = close;
                }
                else if (call && token.Is("GETDATE"))
                {
                    result.AddRange(Tokenize(" strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')"));
                    i = Close(tokens, i + 1);
                }
                else if (call && (token.Is("LEN") || token.Is("DATALENGTH")))
                {
                    result.Add(new Token(Kind.Word, "length", token.SpaceBefore));
                }
                else if (call && token.Is("ISNULL"))
                {
                    result.Add(new Token(Kind.Word, "ifnull", token.SpaceBefore));
                }
                else
                {
                    result.Add(token);
                }
            }
            return result;
        }

        private static string Cast(string type, string expression)
        {
            string name = Regex.Match(type, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
            switch (name)
            {
                case "DATETIME":
                case "DATE":
                case "SMALLDATETIME":
                case "UNIQUEIDENTIFIER":
                    // SQLite keeps these as text; a CAST would make a number of them.
                    return "(" + expression + ")";
                case "ROWVERSION":
                case "TIMESTAMP":
                case "BINARY":
                case "VARBINARY":
                case "IMAGE":
                    return "CAST(" + expression + " AS BLOB)";
                case "BIT":
                    return "(CAST(" + expression + " AS INTEGER) <> 0)";
                default:
                    return "CAST(" + expression + " AS " + type.Trim() + ")";
            }
        }

        // SELECT [DISTINCT|ALL] TOP (n) ... -> SELECT [DISTINCT|ALL] ... LIMIT n, at the end of that SELECT's parentheses.
        private static List<Token> RewriteTop(List<Token> tokens)
        {
            var result = new List<Token>();
            var limits = new Stack<KeyValuePair<int, List<Token>>>();
            int depth = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.IsSymbol("("))
                {
                    depth++;
                }
                else if (token.IsSymbol(")"))
                {
                    AppendLimits(result, limits, depth);
                    depth--;
                }
                else if (token.Is("SELECT"))
                {
                    result.Add(token);
                    int next = i + 1;
                    if (next < tokens.Count && (tokens[next].Is("DISTINCT") || tokens[next].Is("ALL")))
                        result.Add(tokens[next++]);
                    if (next < tokens.Count && tokens[next].Is("TOP"))
                    {
                        List<Token> count;
                        if (tokens[next + 1].IsSymbol("("))
                        {
                            int close = Close(tokens, next + 1);
                            count = tokens.GetRange(next + 2, close - next - 2);
                            next = close + 1;
                        }
                        else
                        {
                            count = tokens.GetRange(next + 1, 1);
                            next += 2;
                        }
                        if (next < tokens.Count && (tokens[next].Is("PERCENT") || tokens[next].Is("WITH")))
                            throw new NotSupportedException("TOP ... PERCENT and TOP ... WITH TIES are not served by this stand-in.");
                        limits.Push(new KeyValuePair<int, List<Token>>(depth, count));
                    }
                    i = next - 1;
                    continue;
                }
                result.Add(token);
            }
            AppendLimits(result, limits, 0);
            return result;
        }

        // CROSS APPLY (query) AS x -> CROSS JOIN (query) AS x; OUTER APPLY (query) AS x -> LEFT JOIN (query) AS x ON 1.
        // SQLite has no LATERAL, so a query that refers to the tables before it fails there.
        private static List<Token> RewriteApply(List<Token> tokens)
        {
            for (int i = 0; i + 2 < tokens.Count; i++)
            {
                if (!tokens[i + 1].Is("APPLY") || !tokens[i + 2].IsSymbol("(") || !(tokens[i].Is("CROSS") || tokens[i].Is("OUTER")))
                    continue;
                tokens[i + 1] = new Token(Kind.Word, "JOIN", true);
                if (tokens[i].Is("OUTER"))
                {
                    tokens[i] = new Token(Kind.Word, "LEFT", tokens[i].SpaceBefore);
                    int alias = Close(tokens, i + 2) + 1;
                    if (alias < tokens.Count && tokens[alias].Is("AS"))
                        alias++;
                    tokens.InsertRange(Math.Min(alias + 1, tokens.Count), new[] { new Token(Kind.Word, "ON", true), new Token(Kind.Number, "1", true) });
                }
            }
            return tokens;
        }

        private static void AppendLimits(List<Token> result, Stack<KeyValuePair<int, List<Token>>> limits, int depth)
        {
            while (limits.Count > 0 && limits.Peek().Key == depth)
            {
                result.Add(new Token(Kind.Word, "LIMIT", true));
                result.AddRange(limits.Pop().Value.Select(t => new Token(t.Kind, t.Value, true)));
            }
        }

        #endregion

        #region Definitions

        private sealed class TableFacts
        {
            public string Identity;
            public long Seed = 1;
            public readonly List<string> RowVersions = new List<string>();
        }

        private void CreateTable(List<Token> tokens, List<Step> steps)
        {
            string table = tokens[2].Identifier;
            int open = tokens.FindIndex(3, t => t.IsSymbol("("));
            int close = Close(tokens, open);
            var facts = new TableFacts();
            var elements = SplitOnCommas(tokens, open + 1, close);

            var columns = elements.Where(e => !IsTableConstraint(e)).Select(e => ColumnDefinition(e, facts)).ToList();
            var constraints = elements.Where(IsTableConstraint).Where(e => !IsIdentityKey(e, facts.Identity)).Select(TableConstraint);

            steps.Add(new Step("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", columns.Concat(constraints)) + ")"));
            AddTableFacts(table, facts, steps);
        }

        private void AlterTableAdd(List<Token> tokens, List<Step> steps)
        {
            string table = tokens[2].Identifier;
            foreach (var element in SplitOnCommas(tokens, 4, tokens.Count))
            {
                if (element.Count > 0 && element[0].Is("COLUMN"))
                    element.RemoveAt(0);

                if (!IsTableConstraint(element))
                {
                    var facts = new TableFacts();
                    string column = ColumnDefinition(element, facts);
                    if (facts.Identity != null)
                        throw new NotSupportedException("SQLite cannot add an IDENTITY column to an existing table.");
                    steps.Add(new Step("ALTER TABLE " + Quote(table) + " ADD COLUMN " + column));
                    foreach (var rowVersion in facts.RowVersions)
                        steps.Add(new Step("UPDATE " + Quote(table) + " SET " + Quote(rowVersion) + " = randomblob(8)"));
                    AddTableFacts(table, facts, steps);
                    continue;
                }

                int keyword = element.FindIndex(t => t.Is("PRIMARY") || t.Is("UNIQUE") || t.Is("FOREIGN") || t.Is("CHECK"));
                string name = element[0].Is("CONSTRAINT") ? element[1].Identifier : null;
                if (element[keyword].Is("PRIMARY") || element[keyword].Is("UNIQUE"))
                {
                    int open = element.FindIndex(keyword, t => t.IsSymbol("("));
                    var keyColumns = element.GetRange(open, Close(element, open) - open + 1);
                    if (element[keyword].Is("PRIMARY") && IsIdentityKey(element, IdentityColumnOf(table)))
                        continue;
                    steps.Add(new Step("CREATE UNIQUE INDEX " + Quote(name ?? (table + "_" + element[keyword].Value)) + " ON " + Quote(table) + " " + Join(keyColumns)));
                }
                else
                {
                    AddToTableDefinition(table, TableConstraint(element), steps);
                }
            }
        }

        private static bool IsTableConstraint(List<Token> element)
        {
            return element.Count > 0
                   && (element[0].Is("CONSTRAINT") || element[0].Is("PRIMARY") || element[0].Is("FOREIGN") || element[0].Is("UNIQUE") || element[0].Is("CHECK"));
        }

        private static bool IsIdentityKey(List<Token> constraint, string identity)
        {
            int primary = constraint.FindIndex(t => t.Is("PRIMARY"));
            if (primary < 0 || identity == null)
                return false;
            int open = constraint.FindIndex(primary, t => t.IsSymbol("("));
            var keyColumns = SplitOnCommas(constraint, open + 1, Close(constraint, open));
            return keyColumns.Count == 1 && string.Equals(keyColumns[0][0].Identifier, identity, StringComparison.OrdinalIgnoreCase);
        }

        private static string TableConstraint(List<Token> element)
        {
            return Join(element.Where(t => !t.Is("CLUSTERED") && !t.Is("NONCLUSTERED")));
        }

        private static string ColumnDefinition(List<Token> element, TableFacts facts)
        {
            string column = element[0].Identifier;
            string type = element.Count > 1 ? element[1].Value.ToUpperInvariant() : string.Empty;

            int identity = element.FindIndex(t => t.Is("IDENTITY"));
            if (identity >= 0)
            {
                facts.Identity = column;
                if (identity + 1 < element.Count && element[identity + 1].IsSymbol("("))
                {
                    var arguments = SplitOnCommas(element, identity + 2, Close(element, identity + 1));
                    facts.Seed = long.Parse(Join(arguments[0]).Replace(" ", ""), CultureInfo.InvariantCulture);
                }
                return Quote(column) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            }

            if (type == "ROWVERSION" || type == "TIMESTAMP")
            {
                facts.RowVersions.Add(column);
                return Quote(column) + " rowversion";
            }

            var parts = new List<Token>();
            for (int i = 0; i < element.Count; i++)
            {
                var token = element[i];
                if (token.Is("CLUSTERED") || token.Is("NONCLUSTERED"))
                    continue;
                parts.Add(token);
                if (token.Is("DEFAULT") && i + 2 < element.Count && element[i + 1].Kind == Kind.Word && element[i + 2].IsSymbol("("))
                {
                    int close = Close(element, i + 2);
                    parts.Add(new Token(Kind.Symbol, "(", true));
                    parts.AddRange(element.GetRange(i + 1, close - i));
                    parts.Add(new Token(Kind.Symbol, ")", false));
                    i = close;
                }
            }
            string definition = Join(parts);
            if (TextTypes.Contains(type) && !element.Any(t => t.Is("COLLATE")))
                definition += " COLLATE NOCASE";
            return definition;
        }

        private void AddTableFacts(string table, TableFacts facts, List<Step> steps)
        {
            if (facts.Seed != 1)
            {
                steps.Add(new Step("DELETE FROM sqlite_sequence WHERE name = @a0", table));
                steps.Add(new Step("INSERT INTO sqlite_sequence (name, seq) VALUES (@a0, @a1)", table, facts.Seed - 1));
            }

            foreach (var rowVersion in facts.RowVersions)
            {
                string update = "BEGIN UPDATE " + Quote(table) + " SET " + Quote(rowVersion) + " = randomblob(8) WHERE rowid = NEW.rowid; END";
                steps.Add(new Step("CREATE TRIGGER " + Quote(table + "_" + rowVersion + "_insert") + " AFTER INSERT ON " + Quote(table)
                                   + " FOR EACH ROW " + update));
                steps.Add(new Step("CREATE TRIGGER " + Quote(table + "_" + rowVersion + "_update") + " AFTER UPDATE ON " + Quote(table)
                                   + " FOR EACH ROW WHEN NEW." + Quote(rowVersion) + " IS OLD." + Quote(rowVersion) + " " + update));
            }
        }

        // The table's INTEGER PRIMARY KEY column (the one an IDENTITY column became), or null.
        private string IdentityColumnOf(string table)
        {
            var keys = new List<string>();
            using (var command = CreateOwnCommand(new Step("SELECT name, type FROM pragma_table_info(@a0) WHERE pk > 0", table)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (string.Equals(reader.GetString(1), "INTEGER", StringComparison.OrdinalIgnoreCase))
                        keys.Add(reader.GetString(0));
                    else
                        return null;
                }
            }
            return keys.Count == 1 ? keys[0] : null;
        }

        // SQLite cannot add a constraint to a table; the stored definition is changed instead, the way SQLite's own
        // documentation describes for ALTER TABLE.
        private void AddToTableDefinition(string table, string constraint, List<Step> steps)
        {
            var definition = Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @a0 COLLATE NOCASE", table) as string;
            if (definition == null)
                throw new InvalidOperationException(string.Format("The table {0} does not exist.", table));

            int end = definition.LastIndexOf(')');
            string changed = definition.Substring(0, end) + ", " + constraint + definition.Substring(end);
            long schemaVersion = Convert.ToInt64(Scalar("PRAGMA schema_version"), CultureInfo.InvariantCulture);

            steps.Add(new Step("PRAGMA writable_schema = ON"));
            steps.Add(new Step("UPDATE sqlite_master SET sql = @a0 WHERE type = 'table' AND name = @a1 COLLATE NOCASE", changed, table));
            steps.Add(new Step("PRAGMA schema_version = " + (schemaVersion + 1).ToString(CultureInfo.InvariantCulture)));
            steps.Add(new Step("PRAGMA writable_schema = OFF"));
        }

        // sp_rename 'table', 'new name' or sp_rename 'table.column', 'new name', 'COLUMN'.
        private static void Rename(List<Token> tokens, List<Step> steps)
        {
            var names = tokens.Where(t => t.Kind == Kind.Text).Select(t => t.Value.Substring(1, t.Value.Length - 2).Replace("''", "'")).ToList();
            if (names.Count >= 3 && string.Equals(names[2], "COLUMN", StringComparison.OrdinalIgnoreCase))
            {
                int dot = names[0].LastIndexOf('.');
                steps.Add(new Step("ALTER TABLE " + Quote(names[0].Substring(0, dot)) + " RENAME COLUMN " + Quote(names[0].Substring(dot + 1))
                                   + " TO " + Quote(names[1])));
            }
            else
            {
                steps.Add(new Step("ALTER TABLE " + Quote(names[0]) + " RENAME TO " + Quote(names[1])));
            }
        }

        #endregion
    }
}
