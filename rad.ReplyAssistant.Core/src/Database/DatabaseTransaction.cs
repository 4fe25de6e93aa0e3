using System;
using System.Data.SqlServerCe;

namespace rad.ReplyAssistant.Core.Database
{
    public class DatabaseTransaction : IDatabaseTransaction, IDisposable
    {
        private readonly SqlCeTransaction _sqlServerCompactEditionTransaction;
        private readonly DatabaseContext _databaseContext;
        private readonly bool _fireOnTransactionCommitedEvent;

        /// <summary>
        /// Passing false for fireOnTransactionCommitedEvent skips ProcessPendingChanges after
        /// commit.
        /// </summary>
        public DatabaseTransaction(SqlCeTransaction actualTransaction, DatabaseContext databaseContext, bool fireOnTransactionCommitedEvent = true)
        {
            _fireOnTransactionCommitedEvent = fireOnTransactionCommitedEvent;
            _sqlServerCompactEditionTransaction = actualTransaction;
            _databaseContext = databaseContext;
        }

        public void Commit()
        {
            try
            {
                // The commit runs first, so pending changes on the context are processed only
                // after it succeeds. If the commit fails, they are left unprocessed.
                _sqlServerCompactEditionTransaction.Commit(CommitMode.Immediate);
                if (_fireOnTransactionCommitedEvent) 
                {
                    _databaseContext.ProcessPendingChanges();
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and then rethrown unchanged, so callers still see the
                // original exception.
                ExceptionHandling.NLogger.HandleException(e, this);
                throw;
            }
        }

        public void Rollback()
        {
            try
            {
                _sqlServerCompactEditionTransaction.Rollback();
            }
            catch (Exception e)
            {
                ExceptionHandling.NLogger.HandleException(e, this);
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                _sqlServerCompactEditionTransaction.Dispose();
            }
            catch (Exception e)
            {
                ExceptionHandling.NLogger.HandleException(e, this);
                throw;
            }
        }
    }
}
