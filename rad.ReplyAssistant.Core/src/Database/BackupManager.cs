/*
 * Copies the database file that the injected DatabaseManager points to, either out to a backup
 * path or back in from one. BackupDatabase copies the file over any existing backup.
 * RestoreDatabase first closes the connection, checks the backup file, and moves the live file
 * aside under a timestamped name. It then copies the backup into place and puts the original back
 * if that copy fails. The finally block reconnects on every path through the try, including its
 * early returns. Both methods log errors and report failure as false instead of throwing.
 */
namespace rad.ReplyAssistant.Core.Database
{
    using System;
    using System.IO;

    using Unity;

    using NLog;
    using rad.ReplyAssistant.Core.Logging;

    public class BackupManager
    {
        /// <summary>Handles the logging for this class</summary>
        private static readonly Logging.Logger Log = Logging.LogManager.GetLogger(typeof(BackupManager));

        /// <summary>
        ///   Backing variable for <see cref = "DatabaseManager" /> property.
        /// </summary>
        private DatabaseManager databaseManager;

        /// <summary>
        ///   Initializes the <see cref = "BackupManager" /> class.
        /// </summary>
        static BackupManager()
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "BackupManager" /> class.
        /// </summary>
        public BackupManager()
        {
        }

        /// <summary>
        ///   Gets or sets the database manager.
        /// </summary>
        /// <value>The database manager.</value>
        [Dependency]
        public DatabaseManager DatabaseManager
        {
            get
            {
                return this.databaseManager;
            }

            set
            {
                // Unity fills this through the Dependency attribute when it resolves the class. If
                // it stays null, BackupDatabase catches the resulting exception and returns false.
                // RestoreDatabase reads it before its try block, so there the exception reaches
                // the caller.
                this.databaseManager = value;
            }
        }

        /// <summary>
        ///   Backs up the database.
        /// </summary>
        /// <param name = "backupFilePath">The backup file path.</param>
        public bool BackupDatabase(string backupFilePath)
        {
            string databaseFilePath = default(string);
            bool succeeded;
            if (Log.IsEnabled(LogLevel.Trace))
            {
                Log.Trace("Started backing up database to {0}", backupFilePath);
            }

            try
            {
                databaseFilePath = this.DatabaseManager.GetDatabaseFilePath();
                if (Log.IsEnabled(LogLevel.Trace))
                {
                    Log.Trace(
                "Copying database at {0} to backup path {1}", databaseFilePath, backupFilePath);
                }

                // The true argument overwrites an existing file at backupFilePath, so repeating a
                // backup to the same path replaces the earlier one.
                File.Copy(databaseFilePath, backupFilePath, true);

                if (Log.IsEnabled(LogLevel.Trace))
                {
                    Log.Trace("Database backup complete");
                }

                succeeded = true;
            }
            catch (Exception backupException)
            {
                // Every failure, including a missing source file or a bad target path, ends up
                // here and becomes a false result.
                if (Log.IsEnabled(LogLevel.Error))
                {
                    Log.Error("Exception while trying to backup the database. {0}", backupException);
                }

                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        ///   Restores the database from the specified backup file path.
        /// </summary>
        /// <param name = "backupFilePath">The backup file path.</param>
        /// <returns>true if the database was restored, otherwise false</returns>
        public bool RestoreDatabase(string backupFilePath)
        {
            string databaseFilePath = default(string);
            string databaseFileBackupTemporaryName = default(string);
            string databaseFileBackupTemporaryPath = default(string);
            long backupFileSize = default(long);
            if (Log.IsEnabled(LogLevel.Trace))
            {
                Log.Trace("Attempting to restore database from backup {0}", backupFilePath);
            }

            // These three steps run outside the try block, so exceptions from them are not turned
            // into false. The temporary name carries the current time to the second and sits in
            // the same directory as the live database.
            databaseFilePath = this.DatabaseManager.GetDatabaseFilePath();
            databaseFileBackupTemporaryName = string.Format("rar.{0:yyyyMMddHHmmss}.bac", DateTime.Now);
            databaseFileBackupTemporaryPath = Path.Combine(
      Path.GetDirectoryName(databaseFilePath), databaseFileBackupTemporaryName);

            try
            {
                // The connection is closed before the file is touched, and the finally block
                // reopens it whatever the outcome.
                this.DatabaseManager.CloseDatabaseConnection();
                if (!File.Exists(backupFilePath))
                {
                    if (Log.IsEnabled(LogLevel.Error))
                    {
                        Log.Error(
                  "Can't find backup database file at {0} to restore from", backupFilePath);
                    }

                    return false;
                }

                backupFileSize = new FileInfo(backupFilePath).Length;
                // Files under 16384 bytes are rejected before anything is moved. For example, an
                // 8192-byte file returns false with the live database still in place.
                if (backupFileSize < 16384)
                {
                    if (Log.IsEnabled(LogLevel.Error))
                    {
                        Log.Error(
                  "Restore file size {0} is too small - threshold is {1} - cannot continue", backupFileSize, 
                  16384);
                    }

                    return false;
                }

                if (Log.IsEnabled(LogLevel.Trace))
                {
                    Log.Trace(
              "Attempting to rename current database {0} to backup location {1}", 
              databaseFilePath, 
              databaseFileBackupTemporaryPath);
                }

                // Moving the live file aside frees its path for the copy below, which passes no
                // overwrite flag and would throw if the file were still there. If the timestamped
                // name already exists, this move throws and the outer catch returns false.
                File.Move(databaseFilePath, databaseFileBackupTemporaryPath);

                if (Log.IsEnabled(LogLevel.Trace))
                {
                    Log.Trace("Atttempting to backup copy backup file {0} to new database", databaseFilePath);
                }

                try
                {
                    File.Copy(backupFilePath, databaseFilePath);
                }
                catch
                {
                    // Put the current database back where it was before the copy was attempted.
                    if (File.Exists(databaseFilePath))
                    {
                        // Removes whatever partial file the failed copy left, so the original can
                        // be moved back to its path.
                        File.Delete(databaseFilePath);
                    }

                    File.Move(databaseFileBackupTemporaryPath, databaseFilePath);
                    // Rethrowing sends the error to the outer catch, which logs it and returns
                    // false. After a successful restore, the timestamped file is left in the
                    // directory.
                    throw;
                }

                return true;
            }
            catch (Exception restoreDatabaseException)
            {
                if (Log.IsEnabled(LogLevel.Error))
                {
                    Log.Error("Exception thrown while attempting to restore database {0}", restoreDatabaseException);
                }

                return false;
            }
            finally
            {
                this.DatabaseManager.ConnectToDatabase();
            }
        }
    }
}
