// Stand-in for SQL Server Compact (System.Data.SqlServerCe): the engine, of which CreateDatabase makes the new,
// empty database file (a SQLite file here; see SqlCeConnection for what becomes of the connection string).
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            string path = SqlCeConnection.GetDataSource(_connectionString);
            if (File.Exists(path))
                throw new IOException(string.Format("The database file already exists: {0}", path));

            using (var connection = new SqliteConnection(SqlCeConnection.BuildSqliteConnectionString(path, false)))
            {
                connection.Open();
                // Writes the file header, so the file is a database and not an empty file.
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA user_version = 0; VACUUM";
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
