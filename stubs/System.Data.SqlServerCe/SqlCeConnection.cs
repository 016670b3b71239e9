// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), which no registry serves and which
// runs only on Windows: the members that the configuration database (012) calls, handing on to SQLite
// through Mono.Data.Sqlite and the system's libsqlite3. The database file keeps the name the code gives it.
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        private readonly SqliteConnection connection = new SqliteConnection();
        private string connectionString;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>SQL CE's connection string; only its Data Source reaches SQLite.</summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                connection.ConnectionString = new SqliteConnectionStringBuilder { DataSource = DataSource(value) }.ConnectionString;
            }
        }

        public ConnectionState State
        {
            get { return connection.State; }
        }

        internal SqliteConnection Connection
        {
            get { return connection; }
        }

        internal static string DataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return (string)builder["Data Source"];
        }

        public void Open()
        {
            try
            {
                connection.Open();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        public void Close()
        {
            connection.Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(connection.BeginTransaction());
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        internal SqlCeTransaction(SqliteTransaction transaction)
        {
            Transaction = transaction;
        }

        internal SqliteTransaction Transaction { get; private set; }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }

        public void Dispose()
        {
            Transaction.Dispose();
        }
    }

    public enum RepairOption
    {
        RecoverCorruptedRows
    }

    /// <summary>Creates, repairs and verifies the database file.</summary>
    public class SqlCeEngine : IDisposable
    {
        private readonly string dataSource;

        public SqlCeEngine(string connectionString)
        {
            dataSource = SqlCeConnection.DataSource(connectionString);
        }

        public void CreateDatabase()
        {
            if (File.Exists(dataSource))
                throw new SqlCeException("The database file already exists: " + dataSource, null);
            SqliteConnection.CreateFile(dataSource);
        }

        /// <summary>Rebuilds the file's indexes and pages from the rows that can be read.</summary>
        public void Repair(string connectionString, RepairOption option)
        {
            // The option is ignored here. SQL Server Compact repairs according to the RepairOption
            // it is given, while this always runs the same REINDEX and VACUUM.
            Execute(SqlCeConnection.DataSource(connectionString), "REINDEX; VACUUM");
        }

        public bool Verify()
        {
            // SQLite's integrity check stands in for SQL Server Compact's page checksum
            // verification. The file passes only when that check returns the single value ok.
            return "ok".Equals(Execute(dataSource, "PRAGMA integrity_check"));
        }

        private static object Execute(string file, string sql)
        {
            try
            {
                using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ConnectionString))
                {
                    connection.Open();
                    using (var command = new SqliteCommand(sql, connection))
                        return command.ExecuteScalar();
                }
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// This exception carries only a message and an inner exception. SQL Server Compact's
    /// SqlCeException also carries an Errors collection with native error codes, and those are
    /// absent here.
    /// </summary>
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
