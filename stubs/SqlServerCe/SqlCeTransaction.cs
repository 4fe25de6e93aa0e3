// Stand-in for SQL Server Compact (System.Data.SqlServerCe): a transaction, handing on to the SQLite transaction
// of the connection. Its Connection is the SqlCeConnection, as LINQ to SQL checks.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum CommitMode
    {
        // SQLite writes a commit through its journal before Commit returns, so both modes are durable here.
        Deferred = 0,
        Immediate = 1
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        private readonly IsolationLevel _isolationLevel;
        private SqliteTransaction _inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            _connection = connection;
            _inner = inner;
            _isolationLevel = isolationLevel;
        }

        /// <summary>The SQLite transaction while it is pending; null once committed, rolled back or disposed.</summary>
        internal SqliteTransaction ActiveInner
        {
            get { return _inner; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return _isolationLevel; }
        }

        public override void Commit()
        {
            Commit(CommitMode.Deferred);
        }

        public void Commit(CommitMode mode)
        {
            if (_inner == null)
                throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            _inner.Commit();
            _inner = null;
        }

        public override void Rollback()
        {
            if (_inner == null)
                throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            _inner.Rollback();
            _inner = null;
        }

        protected override void Dispose(bool disposing)
        {
            // A transaction disposed while pending is rolled back.
            if (disposing && _inner != null)
            {
                _inner.Dispose();
                _inner = null;
            }
            base.Dispose(disposing);
        }
    }
}
