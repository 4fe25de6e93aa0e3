// Stand-in for SQL Server Compact (System.Data.SqlServerCe): puts SQL Server Compact's SQL into SQLite's and runs it.
// A command text is split into statements on ';'. What the project's scripts, its own SQL and LINQ to SQL send is
// put into SQLite's:
// - everywhere: N'...' -> '...', @@IDENTITY -> last_insert_rowid(), @@ROWCOUNT -> changes();
// - SELECT TOP (n) -> LIMIT n at the end of that SELECT;
// - CREATE TABLE: a column with IDENTITY becomes INTEGER PRIMARY KEY AUTOINCREMENT and a PRIMARY KEY constraint on it
//   is dropped; a ROWVERSION column gets a new random 8-byte value after every insert and update (two triggers);
//   character columns compare case-insensitively (COLLATE NOCASE), as in SQL Server Compact.
// Statements it does not know are handed on as they are, and SQLite reports what it lacks.
using System.Collections.Generic;
using System.Linq;
using System.Text;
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

        private static readonly string[] TextTypes = { "NVARCHAR", "NTEXT" };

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
            for (int i = 0; i < last.Count - 1; i++)
                Run(last[i]);

            _command.CommandText = last[last.Count - 1];
            return _command.ExecuteReader(behavior);
        }

        private int Run(string sql)
        {
            _command.CommandText = sql;
            return _command.ExecuteNonQuery();
        }

        #region Splitting

        private static List<List<Token>> SplitStatements(string commandText)
        {
            var statements = new List<List<Token>>();
            var current = new List<Token>();
            foreach (var token in Tokenize(commandText ?? string.Empty))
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

        private List<string> Translate(List<Token> statement)
        {
            var tokens = RewriteTop(RewriteExpressions(statement));
            var steps = new List<string>();

            if (tokens[0].Is("CREATE") && tokens.Count > 2 && tokens[1].Is("TABLE"))
                CreateTable(tokens, steps);
            else
                steps.Add(Join(tokens));
            return steps;
        }

        private static List<Token> RewriteExpressions(List<Token> tokens)
        {
            var result = new List<Token>();
            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];

                if (token.Is("@@IDENTITY"))
                {
                    result.Add(new Token(Kind.Word, "last_insert_rowid()", token.SpaceBefore));
                }
                else if (token.Is("@@ROWCOUNT"))
                {
                    result.Add(new Token(Kind.Word, "changes()", token.SpaceBefore));
                }
                else
                {
                    result.Add(token);
                }
            }
            return result;
        }

        // SELECT TOP (n) ... -> SELECT ... LIMIT n, at the end of that SELECT's parentheses.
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
                    if (next < tokens.Count && tokens[next].Is("TOP"))
                    {
                        int close = Close(tokens, next + 1);
                        limits.Push(new KeyValuePair<int, List<Token>>(depth, tokens.GetRange(next + 2, close - next - 2)));
                        next = close + 1;
                    }
                    i = next - 1;
                    continue;
                }
                result.Add(token);
            }
            AppendLimits(result, limits, 0);
            return result;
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
            public readonly List<string> RowVersions = new List<string>();
        }

        private void CreateTable(List<Token> tokens, List<string> steps)
        {
            string table = tokens[2].Identifier;
            int open = tokens.FindIndex(3, t => t.IsSymbol("("));
            int close = Close(tokens, open);
            var facts = new TableFacts();
            var elements = SplitOnCommas(tokens, open + 1, close);

            var columns = elements.Where(e => !IsTableConstraint(e)).Select(e => ColumnDefinition(e, facts)).ToList();
            var constraints = elements.Where(IsTableConstraint).Where(e => !IsIdentityKey(e, facts.Identity)).Select(e => Join(e));

            steps.Add("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", columns.Concat(constraints)) + ")");
            AddTableFacts(table, facts, steps);
        }

        private static bool IsTableConstraint(List<Token> element)
        {
            return element.Count > 0 && element[0].Is("CONSTRAINT");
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

        private static string ColumnDefinition(List<Token> element, TableFacts facts)
        {
            string column = element[0].Identifier;
            string type = element.Count > 1 ? element[1].Value.ToUpperInvariant() : string.Empty;

            int identity = element.FindIndex(t => t.Is("IDENTITY"));
            if (identity >= 0)
            {
                facts.Identity = column;
                return Quote(column) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            }

            if (type == "ROWVERSION")
            {
                facts.RowVersions.Add(column);
                return Quote(column) + " rowversion";
            }

            string definition = Join(element);
            if (TextTypes.Contains(type))
                definition += " COLLATE NOCASE";
            return definition;
        }

        private void AddTableFacts(string table, TableFacts facts, List<string> steps)
        {
            foreach (var rowVersion in facts.RowVersions)
            {
                string update = "BEGIN UPDATE " + Quote(table) + " SET " + Quote(rowVersion) + " = randomblob(8) WHERE rowid = NEW.rowid; END";
                steps.Add("CREATE TRIGGER " + Quote(table + "_" + rowVersion + "_insert") + " AFTER INSERT ON " + Quote(table)
                          + " FOR EACH ROW " + update);
                steps.Add("CREATE TRIGGER " + Quote(table + "_" + rowVersion + "_update") + " AFTER UPDATE ON " + Quote(table)
                          + " FOR EACH ROW WHEN NEW." + Quote(rowVersion) + " IS OLD." + Quote(rowVersion) + " " + update);
            }
        }

        #endregion
    }
}
