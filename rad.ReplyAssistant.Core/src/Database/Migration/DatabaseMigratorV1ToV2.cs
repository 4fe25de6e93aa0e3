using System;
using System.Data.SqlServerCe;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Tools;


namespace rad.ReplyAssistant.Core.Database.Migration
{


    /// <summary>
    /// Upgrades a schema version 1 database to version 2 on its own connection, inside a single
    /// transaction.
    /// </summary>
    public static class DatabaseMigratorV1ToV2
    {
        private static readonly Logger _logger;

        static DatabaseMigratorV1ToV2()
        {
            _logger = LogManager.GetLogger(typeof(DatabaseMigratorV1ToV2));
        }

        public static void MigrateDatabase(DatabaseManager databaseManager)
        {

            string databaseFilePath = null;
            string connectionString = null;
            SqlCeConnection databaseConnection = null;
            string script = null;
            SqlCeTransaction transaction = null;

            try
            {
                if (_logger.IsTraceEnabled)
                {
                    _logger.Trace("MigrateDatabase()");
                }

                databaseFilePath = databaseManager.GetDatabaseFilePath();
                connectionString = databaseManager.BuildConnectionString(databaseFilePath);
                databaseConnection = new SqlCeConnection(connectionString);
                databaseConnection.Open();
                // The script is read from the embedded resources of the DatabaseManager assembly
                // before the transaction begins.
                script = ReflectionHelper.GetManifestRersource<DatabaseManager>(DatabaseManager.MigrationV1ToV2Script);
                transaction = databaseConnection.BeginTransaction();

                // The script and all three table copies share one transaction. Any failure rolls
                // all of them back, so a partly migrated database is never committed.
                try
                {
                    databaseManager.ExecuteScript(script, databaseConnection);
                    CopyTableRows(databaseConnection, Entity.TableNames.EmailTableSchemaV1, Entity.TableNames.EmailTableSchemaV2);
                    CopyTableRows(databaseConnection, Entity.TableNames.RecipientsTableSchemaV1, Entity.TableNames.RecipientsTableSchemaV2);
                    CopyTableRows(databaseConnection, Entity.TableNames.EmbeddedMessageTableSchemaV1, Entity.TableNames.EmbeddedMessageTableSchemaV2);
                    transaction.Commit(CommitMode.Immediate);
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
                finally
                {
                    // The transaction is disposed on both the success and failure paths. The
                    // connection is disposed afterwards, in the outer finally.
                    transaction?.Dispose();
                }
            }
            catch (Exception exception)
            {
                // Logs every value gathered so far, with null for steps not reached, and then
                // rethrows.
                ExceptionHandling.NLogger.HandleException(exception, databaseManager, databaseFilePath, connectionString, databaseConnection, script, transaction);
                throw;
            }
            finally
            {
                databaseConnection?.Dispose();
            }
        }

        /// <summary>
        /// Counts the rows of one table, then runs an INSERT ... SELECT between the two tables. The
        /// table names are formatted straight into the SQL text.
        /// </summary>
        private static void CopyTableRows(SqlCeConnection sqlConnection, string oldTableName, string newTableName)
        {
            long count = 0;
            SqlCeCommand getCountCommand = null;
            object queryResult = null;
            SqlCeCommand copyRowsCommand = null;

            try
            {
                getCountCommand = sqlConnection.CreateCommand();
                try
                {
                    getCountCommand.CommandText = string.Format("SELECT COUNT(*) FROM {0}", newTableName, oldTableName);
                    queryResult = getCountCommand.ExecuteScalar();

                    // Any result that is not a long, including null, is treated as a count of 0.
                    if ((queryResult is long))
                    {
                        count = (long)queryResult;
                    }
                    else
                    {
                        count = 0;
                    }
                }
                finally
                {
                    getCountCommand?.Dispose();
                }

                copyRowsCommand = sqlConnection.CreateCommand();
                try
                {
                    // Rows of the old table whose ID is above the count are copied. For example, a
                    // count of 10 gives WHERE ID > 10.
                    copyRowsCommand.CommandText = string.Format("INSERT INTO {0} SELECT * FROM {1} WHERE ID > {2}", newTableName, oldTableName, count);
                    copyRowsCommand.ExecuteNonQuery();

                }
                finally
                {
                    copyRowsCommand?.Dispose();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandling.NLogger.HandleException(exception, sqlConnection, oldTableName, newTableName, count, getCountCommand, queryResult, copyRowsCommand);
                throw;
            }
        }
    }
}
