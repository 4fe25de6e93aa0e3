// Stand-in for SQL Server Compact (System.Data.SqlServerCe): a command. Its SQL (SQL Server Compact's dialect, as the
// project's scripts and LINQ to SQL write it) is put into SQLite's by SqlCeDialect and run on the connection's SQLite
// file, inside the command's transaction while that is pending.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private readonly SqlCeParameterCollection _parameters;
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;
        private string _commandText = string.Empty;
        private CommandType _commandType = CommandType.Text;

        public SqlCeCommand()
        {
            _parameters = new SqlCeParameterCollection(_inner.Parameters);
        }

        public override string CommandText
        {
            get { return _commandText; }
            set { _commandText = value ?? string.Empty; }
        }

        public override int CommandTimeout
        {
            get { return 0; }
            set { }
        }

        public override CommandType CommandType
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeParameterCollection Parameters
        {
            get { return _parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set { _transaction = (SqlCeTransaction)value; }
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return _inner.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            return CreateDialect().ExecuteNonQuery(_commandText);
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new SqlCeDataReader(CreateDialect().ExecuteReader(_commandText, behavior));
        }

        private SqlCeDialect CreateDialect()
        {
            if (_connection == null)
                throw new InvalidOperationException("The command has no connection.");
            if (_connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open connection.");
            if (_commandType != CommandType.Text)
                throw new NotSupportedException("Only CommandType.Text is served by this stand-in.");

            _inner.Connection = _connection.Inner;
            // A completed transaction that is still assigned (LINQ to SQL keeps it in DataContext.Transaction) is
            // not handed on; the command then runs on its own.
            _inner.Transaction = _transaction == null ? null : _transaction.ActiveInner;
            return new SqlCeDialect(_inner);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        public DbParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqliteParameter(parameterName, value ?? DBNull.Value);
            _inner.Add(parameter);
            return parameter;
        }
    }
}
