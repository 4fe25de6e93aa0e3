// Stand-in for SQL Server Compact (System.Data.SqlServerCe): the connection, handing on to a SQLite file through
// Mono.Data.Sqlite. "Data Source" names the file. "Password" is read and dropped: the SQLite served here has no
// encryption, so the file is stored unencrypted, and a file written by the real SQL Server Compact cannot be opened.
// Like SQL Server Compact, Open fails when the file does not exist (SqlCeEngine.CreateDatabase makes it), and
// foreign keys are enforced.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;
        private SqliteConnection _inner;

        public SqlCeConnection()
            : this(string.Empty)
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SqliteConnection Inner
        {
            get { return _inner; }
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                if (_inner != null && _inner.State != ConnectionState.Closed)
                    throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                _connectionString = value ?? string.Empty;
                if (_inner != null)
                {
                    _inner.Dispose();
                    _inner = null;
                }
            }
        }

        public override string Database
        {
            get { return DataSource; }
        }

        public override string DataSource
        {
            get { return GetDataSource(_connectionString); }
        }

        public override string ServerVersion
        {
            get
            {
                if (State != ConnectionState.Open)
                    throw new InvalidOperationException("The connection is closed.");
                return _inner.ServerVersion;
            }
        }

        public override ConnectionState State
        {
            get { return _inner == null ? ConnectionState.Closed : _inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("SQL Server Compact has one database per file.");
        }

        public override void Open()
        {
            if (State == ConnectionState.Open)
                throw new InvalidOperationException("The connection is already open.");

            if (_inner == null)
                _inner = new SqliteConnection(BuildSqliteConnectionString(DataSource, true));
            _inner.Open();

            using (var pragma = _inner.CreateCommand())
            {
                pragma.CommandText = "PRAGMA foreign_keys = ON";
                pragma.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            if (_inner != null)
                _inner.Close();
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("BeginTransaction requires an open connection.");
            // SQLite has one writer and serialises transactions; every level SQL Server Compact knows is served by it.
            return new SqlCeTransaction(this, _inner.BeginTransaction(), isolationLevel);
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _inner != null)
            {
                _inner.Dispose();
                _inner = null;
            }
            base.Dispose(disposing);
        }

        internal static string GetDataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (builder.TryGetValue("Data Source", out value) || builder.TryGetValue("DataSource", out value))
                return Convert.ToString(value);
            return string.Empty;
        }

        internal static string BuildSqliteConnectionString(string path, bool failIfMissing)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("The connection string has no Data Source.");

            var builder = new DbConnectionStringBuilder();
            builder["Data Source"] = path;
            builder["Version"] = "3";
            builder["FailIfMissing"] = failIfMissing ? "True" : "False";
            return builder.ConnectionString;
        }
    }
}
