/*
 * Opens and keeps the single SQL Server Compact connection the program shares. If the database
 * file is missing, it first creates it from embedded scripts, and if the file uses an older schema
 * version, it upgrades it to CurrentDatabaseVersion. ConnectToDatabase drives the sequence:
 * resolve the path, create the file if needed, read the stored version, refuse newer files,
 * migrate, then open the long-lived connection. Creation, version reading and migration each open
 * short-lived connections of their own. GetDatabaseConnection and CreateDatabaseContext hand out
 * the shared connection, which is null until ConnectToDatabase has run and again after
 * CloseDatabaseConnection.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Text;
using NLog;
using rad.ReplyAssistant.Core.Tools;
using Unity;

namespace rad.ReplyAssistant.Core.Database
{
    /// <summary>
    /// Manage database connections and queries.
    /// </summary>
    public partial class DatabaseManager: IDisposable
    {
        /// <summary>
        /// The version number of the current database.
        /// </summary>
        public const long CurrentDatabaseVersion = 3;

        /// <summary>
        /// Shared connection handed to callers; null before ConnectToDatabase and again after
        /// CloseDatabaseConnection.
        /// </summary>
        private SqlCeConnection _databaseConnection;

        /// <summary>
        /// Connects to the database, creating it if necessary.
        /// </summary>
        public void ConnectToDatabase()
        {
            var databaseFilePath = GetDatabaseFilePath();

            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.Log(LogLevel.Trace, "DatabaseFilePath: {0}", databaseFilePath);

            // A missing file is treated as a first run; an existing file is kept and upgraded
            // instead of being recreated.
            if (!File.Exists(databaseFilePath))
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    Logger.Log(LogLevel.Trace, "Creating the database");
                }

                CreateDatabase(databaseFilePath);
            }

            // The version is read on a separate connection, because the shared one is opened only
            // after the schema has been brought up to date.
            long databaseVersion = GetDatabaseVersion(databaseFilePath);

            if (Logger.IsEnabled(LogLevel.Trace))
            {
                Logger.Log(LogLevel.Trace, "CurrentDatabaseVersion: {0}", CurrentDatabaseVersion);
                Logger.Log(LogLevel.Trace, "databaseVersion: {0}", databaseVersion);
            }

            // A file from a newer schema, for example version 4 when this code knows 3, is
            // rejected instead of opened, because no step here can downgrade it.
            if (databaseVersion > CurrentDatabaseVersion)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "The database version is a newer version than supported by the software. Please replace it with {0}",
                        databaseFilePath));
            }

            if (databaseVersion <= CurrentDatabaseVersion)
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    Logger.Log(LogLevel.Trace, "Migrating database");
                }

                // MigrateDatabase acts only for versions 1 and 2, so on a file already at version
                // 3 this call changes nothing.
                MigrateDatabase(databaseVersion);
            }

            string connectionString = BuildConnectionString(databaseFilePath);

            _databaseConnection = new SqlCeConnection(connectionString);
            // Opened only after creation and migration, so callers of GetDatabaseConnection work
            // against the current schema.
            _databaseConnection.Open();
        }

        private static readonly Logging.Logger Logger = Logging.LogManager.GetLogger(typeof(DatabaseManager));
        /// <summary>
        /// Backing delegate for ConnectionClosed; the event accessors write it only through
        /// Interlocked.CompareExchange.
        /// </summary>
        private EventHandler _connectionClosed;

        private void CreateDatabase(string databaseFilePath)
        {
            if (Logger.IsEnabled(LogLevel.Trace))
            {
                Logger.Log(LogLevel.Trace, "Enter CreateDatabase");
            }

            try
            {
                // The common data folder may not exist on a first run, and SqlCeEngine cannot
                // create a file in a missing directory.
                var path = Path.GetDirectoryName(databaseFilePath);
                if (!Directory.Exists(path))
                {
                    if (Logger.IsEnabled(LogLevel.Trace))
                        Logger.Log(LogLevel.Trace, "Creating database folder: {0}", path);

                    Directory.CreateDirectory(path);
                }

                var createScript = ReflectionHelper.GetManifestRersource<DatabaseManager>("Scripts.CreateDatabase.sql");
                string initialDataFilename = null;
                // The seed data depends on the name of the executing assembly: one specific add-in
                // name gets its own initial data script, and every other host gets the default
                // configuration data.
                if (Assembly.GetExecutingAssembly().GetName().Name == "TorriTra.Torvorix.Addin")
                {
                    initialDataFilename = string.Format("Scripts.InitialDataForSelrilia.sql");
                }
                else
                {
                    initialDataFilename = string.Format("Scripts.InitialDataForDefaultConfiguration.sql");
                }

                var initialDataScript = ReflectionHelper.GetManifestRersource<DatabaseManager>(initialDataFilename);

                string databaseConnectionString = BuildConnectionString(databaseFilePath);
                // SqlCeEngine.CreateDatabase writes the empty file, and the engine is disposed
                // before a connection to that file is opened.
                SqlCeEngine engine = new SqlCeEngine(databaseConnectionString);
                try
                {
                    engine.CreateDatabase();
                }
                finally
                {
                    engine.Dispose();
                }

                var sqlConnection = new SqlCeConnection(databaseConnectionString);
                try
                {
                    sqlConnection.Open();
                    // Schema and seed data run in one transaction. If either script throws, the
                    // transaction is disposed without Commit, and the catch below deletes the
                    // file.
                    var transaction = sqlConnection.BeginTransaction();
                    try
                    {
                        ExecuteScript(createScript, sqlConnection);
                        ExecuteScript(initialDataScript, sqlConnection);

                        // CommitMode.Immediate flushes the committed changes to the file at once
                        // instead of leaving them to a later background flush.
                        transaction.Commit(CommitMode.Immediate);
                    }
                    finally
                    {
                        transaction.Dispose();
                    }
                }
                finally
                {
                    sqlConnection.Dispose();
                }

                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    Logger.Log(LogLevel.Trace, "Exit CreateDatabase");
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsEnabled(LogLevel.Error))
                {
                    Logger.Log(LogLevel.Error, "{0}", ex);

                    Logger.Log(LogLevel.Trace, "Deleting partially created database");
                }

                // The exception is logged and not rethrown. Because the file is deleted, the next
                // ConnectToDatabase call finds no file and attempts creation again.
                if (File.Exists(databaseFilePath))
                    File.Delete(databaseFilePath);
            }
        }

        /// <summary>
        /// Gets the database connection.
        /// </summary>
        /// <returns></returns>
        public SqlCeConnection GetDatabaseConnection()
        {
            return _databaseConnection;
        }

        /// <summary>
        /// Closse the database connection.
        /// </summary>
        public void CloseDatabaseConnection()
        {
            // The null check lets this method run more than once, for example again from Dispose,
            // without touching a disposed connection. The event is still raised on every call.
            if (_databaseConnection != null)
            {
                if(_databaseConnection.State != ConnectionState.Closed)
                {
                    if (Logger.IsEnabled(LogLevel.Trace))
                        Logger.Log(LogLevel.Trace, "Closing database connection.");

                    _databaseConnection.Close();
                }

                if(Logger.IsEnabled(LogLevel.Trace))
                    Logger.Log(LogLevel.Trace, "Disposing database connection.");


                _databaseConnection.Dispose();
                _databaseConnection = null;
            }

            OnConnectionClosed();
        }

        /// <summary>
        /// Creates a new database context.
        /// </summary>
        /// <returns>The database context.</returns>
        public IDatabaseContext CreateDatabaseContext()
        {
            DatabaseContext context = null;
            // The context receives the shared connection as it is at this moment, which is null if
            // ConnectToDatabase has not run or the connection was closed.
            context = new DatabaseContext(_databaseConnection);

            // The settings service is resolved from the global container each time a context is
            // created.
            context.SettingsService = DependencyManager.Container.Resolve<ISettingsService>();
            return context;
        }

        /// <summary>
        /// Gets the standard database file path.
        /// </summary>
        /// <returns>The database file path.</returns>
        public string GetDatabaseFilePath()
        {
            // ConnectToDatabase and MigrateFromDatabaseVersion2 both locate the file through this
            // method.
            return Path.Combine(RadPaths.CommonApplicationDataFolder, "Data.sdf");
        }

        /// <summary>
        /// Gets the database version of the database at the specified
        /// database file path.
        /// </summary>
        /// <param name="databaseFilePath"></param>
        /// <returns></returns>
        ///<remarks>
        /// As the IDatabase service is probably not yet initialized,
        /// use direct access to the database.
        ///</remarks>
        public long GetDatabaseVersion(string databaseFilePath)
        {
            SqlCeConnection databaseConnection = null;
            SqlCeCommand sqlCeCommand = null;
            var connectionString = BuildConnectionString(databaseFilePath);
            databaseConnection = new SqlCeConnection(connectionString);
            try
            {
                databaseConnection.Open();

                sqlCeCommand = databaseConnection.CreateCommand();
                try
                {
                    sqlCeCommand.CommandText = "SELECT [Version] FROM [DatabaseInformation]";
                    // The unboxing cast needs the column to come back as a 64-bit integer. If the
                    // table has no rows, ExecuteScalar returns null and the cast throws; with
                    // several rows, only the first value is used.
                    return (long) sqlCeCommand.ExecuteScalar();
                }
                finally
                {
                    sqlCeCommand.Dispose();
                }
            }
            finally
            {
                databaseConnection.Dispose();
            }
        }

        /// <summary>
        /// Splits a script into batches at lines that read GO after trimming, ignoring case, and
        /// runs each batch as its own command on the given connection. For example, "CREATE TABLE A
        /// (X INT)", "GO", "INSERT INTO A VALUES (1)", "go" runs two commands. Text after the last
        /// GO line is never executed, so a final batch runs only if a GO line follows it.
        /// </summary>
        internal void ExecuteScript(string databaseScript, SqlCeConnection sqlConnection)
        {
            var sr = new StringReader(databaseScript);
            try
            {
                StringBuilder sb = new StringBuilder();
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Trimming lets padded GO lines still count as separators, and it also strips
                    // surrounding spaces from every statement line.
                    line = line.Trim();
                    if (line.Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        SqlCeCommand sqlCeCommand = sqlConnection.CreateCommand();
                        try
                        {
                            sqlCeCommand.CommandText = sb.ToString();
                            sqlCeCommand.CommandType = CommandType.Text;
                            sqlCeCommand.ExecuteNonQuery();
                        }
                        finally
                        {
                            sqlCeCommand.Dispose();
                        }

                        // The buffer is cleared so the next batch starts empty.
                        sb.Clear();
                    }
                    else
                    {
                        sb.AppendLine(line);
                    }
                }
            }
            finally
            {
                sr.Dispose();
            }
        }

        internal string BuildConnectionString(string databaseFilePath)
        {
            // Every connection in this class is built from this string, so creation, version
            // check, migration and the shared connection all open the same file with the same
            // settings.
            return string.Format("Data Source=\"{0}\";Password=true", databaseFilePath);
        }

        /// <summary>
        /// Name of the embedded script that turns a version 1 database into a version 2 one.
        /// </summary>
        public const string MigrationV1ToV2Script = "Scripts.MigrationV1ToV2.sql";

        /// <summary>
        /// Name of the embedded script that adds to a version 2 database what version 3 has more.
        /// </summary>
        private const string MigrationV2ToV3Script = "Scripts.MigrationV2ToV3.sql";

        private void MigrateFromDatabaseVersion1()
        {
            // The version 1 to 2 upgrade is handed to a separate migrator that receives this
            // manager.
            Migration.DatabaseMigratorV1ToV2.MigrateDatabase(this);
        }

        /// <summary>
        /// Runs the version 2 to 3 script on a connection of its own, in one transaction, so a
        /// failure leaves the file at version 2.
        /// </summary>
        private void MigrateFromDatabaseVersion2()
        {
            var script = ReflectionHelper.GetManifestRersource<DatabaseManager>(MigrationV2ToV3Script);
            var sqlConnection = new SqlCeConnection(BuildConnectionString(GetDatabaseFilePath()));
            try
            {
                sqlConnection.Open();
                var transaction = sqlConnection.BeginTransaction();
                try
                {
                    ExecuteScript(script, sqlConnection);
                    transaction.Commit(CommitMode.Immediate);
                }
                finally
                {
                    transaction.Dispose();
                }
            }
            finally
            {
                sqlConnection.Dispose();
            }
        }

        /// <summary>
        /// Only versions 1 and 2 are upgraded; any other value, including the current version,
        /// returns without change.
        /// </summary>
        private void MigrateDatabase(long oldDatabaseVersion)
        {
            if (oldDatabaseVersion == 1)
            { 
                // Migrate from version 1 to version 3.
                this.MigrateFromDatabaseVersion1();
                // Version 1 goes through both steps in order, because the 2 to 3 script adds to a
                // version 2 schema.
                this.MigrateFromDatabaseVersion2();
                return;
            }

            if (oldDatabaseVersion == 2)
            {
                // Migrate from version 2 to version 3.
                this.MigrateFromDatabaseVersion2();
            }
        }

        /// <summary>
        /// Fired after the connection has been closed.
        /// </summary>
        public event EventHandler ConnectionClosed
        {
            add
            {
                EventHandler current;
                EventHandler orig;
                EventHandler combined;

                current = this._connectionClosed;
                // Lock-free subscribe: the loop combines the new handler with the value it read,
                // then swaps the result in only if the field still holds that value. If another
                // thread changed the field meanwhile, CompareExchange returns the newer delegate
                // and the loop retries with it, so concurrent subscriptions are not lost.
                do
                {
                    orig = current;
                    combined = orig + value;
                    current =
                        System.Threading.Interlocked.CompareExchange(ref _connectionClosed, combined, orig);
                } while (current != orig);
            }
            remove
            {
                EventHandler current;
                EventHandler orig;
                EventHandler removed;

                current = _connectionClosed;
                // Same retry loop as in add, removing the handler from whatever delegate the field
                // currently holds.
                do
                {
                    orig = current;
                    removed = orig - value;
                    current =
                        System.Threading.Interlocked.CompareExchange(ref _connectionClosed, removed, orig);
                } while (current != orig);
            }
        }

        protected virtual void OnConnectionClosed()
        {
            // Copying the field to a local first means a handler removed on another thread between
            // the null check and the call cannot leave a null delegate to be invoked.
            EventHandler handler = _connectionClosed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Dispose only closes the connection, so it also raises ConnectionClosed.
            this.CloseDatabaseConnection();
        }
    }
}
