/*
 * Keeps configuration blobs in an embedded SQL Server Compact database file and serves them
 * through one process-wide instance. The first Instance access builds the file path and connection
 * string, creates the file from an embedded SQL script if it is absent, opens the shared
 * connection and runs the schema upgrade chain. Two tables are served: CfgValues, keyed by a scope
 * string or a row ID, and ConfigTable, keyed by a data type and two integer keys, where a stored
 * key of 0 acts as a fallback on reads. Most public and internal methods lock on the instance and
 * run their commands on the one shared connection, so calls through this object are serialized.
 * Backup copies the file to a temporary folder, validates the copy, then zips it to the
 * destination on a background thread that reads paths left in instance fields; restore and repair
 * close the shared connection, replace or mend the file, and reopen it.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using CoreUtil;
using log4net.l;

#endregion

namespace NoahCfgDatabaseInterface
{
    internal class NoahCfgDatabaseAccesslayer : IDisposable
    {
        /// <summary>
        /// Seeds a Version row; SetDefaultVersionNo fills both parameters.
        /// </summary>
        private const string m_szInsertDefaultVersionNo =
            "INSERT INTO Version (Version.Version, Version.Description_) VALUES (@newno, @desc)";

        /// <summary>
        /// Has no WHERE clause, so every row of Version is rewritten. GetVersionNo reads only the
        /// first row ExecuteScalar returns, so the table is expected to hold a single row.
        /// </summary>
        private const string m_szUpdateVersionNo =
            "UPDATE Version SET Version.Version = @newno, Version.Description_ = @desc";

        private const string m_szGetVersionNo = "SELECT Version.Version FROM Version";

        private static DateTime
            MinSqlDate = new DateTime(1753, 1, 1); // The minimum and maximum DateTime allowed by SQL Server/Compact

        private static DateTime MaxSqlDate = new DateTime(9999, 12, 31);

        /// <summary>
        /// Guards only the lazy creation in Instance; the data methods lock on the instance itself
        /// instead.
        /// </summary>
        private static readonly object NoahCfgDatabaseAccesslayerLock = new object();

        #region Properties

        /// <summary>
        /// The one connection every query uses. ConnectToDatabase builds a new one only when this
        /// is null, and Dispose sets it to null.
        /// </summary>
        public SqlCeConnection sqlCeConnection;
        /// <summary>
        /// Full path of the database file: the configured database folder joined with the file name
        /// held in the NOAHCfgDatabaseConnectionString setting.
        /// </summary>
        private string
            DatabaseName;

        /// <summary>
        /// SQL Compact connection string built from DatabaseName, MaxBufferSize and
        /// MaxDatabaseSize; SqlCeEngine also receives it for creation and repair.
        /// </summary>
        private string ConnectionString;

        #endregion

        #region	Singleton

        /// <summary>
        /// volatile so the unlocked test in Instance sees a fully constructed object published by
        /// another thread.
        /// </summary>
        private static volatile NoahCfgDatabaseAccesslayer instance;
        /// <summary>
        /// Set by Dispose(bool) so repeated calls release nothing twice.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Destination path handed from CreateBackUp to the background ZipBackupFile thread; only
        /// its directory part is used there.
        /// </summary>
        private string _destPathFileName;
        /// <summary>
        /// Path of the temporary copy, written by CreateBackUp and read by ZipBackupFile, so a new
        /// backup must not start before the previous thread has finished with it.
        /// </summary>
        private string _tempPathFileName;

        // SQL Server buffer sizes
        private int MaxBufferSize = 512; // Kb
        private int MaxDatabaseSize = 4090; // MB



        /// <summary>
        /// Runs once, from Instance. Order matters: DatabaseName and ConnectionString must be set
        /// before CreateDatabase, which needs them to find and create the file, and the connection
        /// is opened only after the file exists.
        /// </summary>
        private NoahCfgDatabaseAccesslayer()
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("NoahCfgDatabaseAccesslayer.NoahCfgDatabaseAccesslayer:");

            // Example: folder C:\Data and setting value cfg.sdf give C:\Data\cfg.sdf.
            DatabaseName = ServerSettings.Instance.GetNoahDatabaseFolder() + Path.DirectorySeparatorChar +
                                   NoahCfgDatabaseInterface.Properties.Settings.Default.NOAHCfgDatabaseConnectionString;

            ConnectionString = string.Format("Data Source='{0}'", DatabaseName);
            // For that example the result is Data Source='C:\Data\cfg.sdf';Max Buffer Size = 512;
            // Max Database Size = 4090.
            ConnectionString += string.Format(";Max Buffer Size = {0}; Max Database Size = {1}", MaxBufferSize,
                MaxDatabaseSize); // Explicit sizes for SQL Compact

            // ----- Check the existence of the database and version. Create it if needed. -----
            try
            {
                CreateDatabase();
            }
            catch (Exception e)
            {
                log.Error("NoahCfgDatabaseAccesslayer::NoahCfgDatabaseAccesslayer: ");
                log.Error(e);
                // Rethrowing here makes Instance throw, so instance stays null and the next access
                // tries construction again.
                throw;
            }

            if (log.IsInfoEnabled)
                log.InfoFormat("Using SQL Server Compact Database {0}", DatabaseName);

            sqlCeConnection = new SqlCeConnection();
            {
                sqlCeConnection.ConnectionString = ConnectionString;
            }

            if (log.IsDebugEnabled)
                log.DebugFormat("sqlCeConnection: {0}", ConnectionString);

            // Unlike creation, open and upgrade failures are only logged: the instance is still
            // published, possibly with a closed connection or an older schema.
            try
            {
                ConnectToDatabase();
                // Needs the open connection, so it has to follow ConnectToDatabase.
                DatabaseUpdaterCheck(); // Check database is updated to current version
            }
            catch (Exception ex)
            {
                log.Error("NoahCfgDatabaseAccesslayer.NoahCfgDatabaseAccesslayer.Initialize: " + ex);
            }
        }

        /// <summary>
        /// Double-checked lazy creation: the unlocked test skips the lock once the object exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// constructing an instance.
        /// </summary>
        public static NoahCfgDatabaseAccesslayer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (NoahCfgDatabaseAccesslayerLock)
                    {
                        if (instance == null)
                            instance = new NoahCfgDatabaseAccesslayer();
                    }
                }
                return instance;
            }
        }

        #endregion

        #region Destructor, Dispose etc.

        /// <summary>
        /// Suppressing finalization means the finalizer will not run Dispose(false) after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("NoahCfgDatabaseAccesslayer.Dispose:");

            if (!disposed)
            {
                // The connection is a managed object, so it is closed only on the explicit Dispose
                // path and never from the finalizer, where it may already have been finalized.
                if (disposing)
                    if (sqlCeConnection != null)
                    {
                        sqlCeConnection.Close();
                        sqlCeConnection.Dispose();
                        sqlCeConnection = null;
                    }
            }
            disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, and releases nothing because disposing is false.
        /// </summary>
        ~NoahCfgDatabaseAccesslayer()
        {
            Dispose(false);
        }

        #endregion

        #region Database housekeeping utilities

        /// <summary>
        /// Makes sure the shared connection exists and is open. A SqlCeException while opening
        /// triggers an in-place repair, and the connection is reopened only if the repaired file
        /// then verifies; repair errors are logged, not thrown, so the caller may go on with a
        /// closed connection. Any other exception is logged and rethrown.
        /// </summary>
        private void ConnectToDatabase()
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                // Rebuilds path and connection string exactly as the constructor does, for the
                // case where Dispose has cleared the connection.
                if (sqlCeConnection == null)
                {
                    DatabaseName = ServerSettings.Instance.GetNoahDatabaseFolder() + Path.DirectorySeparatorChar +
                                   NoahCfgDatabaseInterface.Properties.Settings.Default.NOAHCfgDatabaseConnectionString;
                    ConnectionString = string.Format("Data Source='{0}'", DatabaseName);
                    ConnectionString += string.Format(";Max Buffer Size = {0}; Max Database Size = {1}", MaxBufferSize,
                        MaxDatabaseSize); // Explicit sizes for SQL Compact
                    sqlCeConnection = new SqlCeConnection(ConnectionString);
                }

                var state = sqlCeConnection.State;
                // Only a closed connection is opened; an open one is left alone, so repeated calls
                // are harmless.
                if (state == ConnectionState.Closed)
                {
                    sqlCeConnection.Open();
                    MaxSqlDate.AddMilliseconds(-1);
                }

                if (log.IsDebugEnabled)
                    log.DebugFormat("Connection State: {0}", sqlCeConnection.State);
            }
            catch (SqlCeException ex)
            {
                log.Error("NoahCfgDatabaseAccesslayer.ConnectToDatabase: ", ex);
                try
                {
                    // There was an problem with the sql database lets try to repair the base

                    bool repair = false;
                    using (var engine = new SqlCeEngine(ConnectionString))
                    {
                        if (log.IsInfoEnabled)
                            log.InfoFormat(
                                "Your SQL Compact Database for Cfg {0} is corrupted Noah will try to repair ",
                                DatabaseName);
                        engine.Repair(ConnectionString, RepairOption.RecoverCorruptedRows);
                        // Verify checks the repaired file; only a passing result sets repair and
                        // leads to the reopen below.
                        if (!engine.Verify())
                        {
                            if (log.IsInfoEnabled)
                                log.InfoFormat(
                                    "Noah was not able to repair your SQL Compact Database for Cfg");
                        }
                        else
                        {
                            if (log.IsInfoEnabled)
                                log.InfoFormat("Noah has successfully repaired your SQL Compact Database: {0}",
                                    DatabaseName);
                            repair = true;
                        }
                    }
                    if (repair)
                    {
                        if (sqlCeConnection == null)
                        {
                            DatabaseName = ServerSettings.Instance.GetNoahDatabaseFolder() + Path.DirectorySeparatorChar +
                                           NoahCfgDatabaseInterface.Properties.Settings.Default.
                                               NOAHCfgDatabaseConnectionString;
                            ConnectionString = string.Format("Data Source='{0}'", DatabaseName);
                            ConnectionString += string.Format(";Max Buffer Size = {0}; Max Database Size = {1}",
                                MaxBufferSize, MaxDatabaseSize); // Explicit sizes for SQL Compact
                            sqlCeConnection = new SqlCeConnection(ConnectionString);
                        }
                        sqlCeConnection.Open();
                    }
                }
                catch (Exception ex1)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(ex1);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.ConnectToDatabase: " + ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
            }
        }

        private void DisConnectDatabase()
        {
            // Not relevant for embedded database
        }

        /// <summary>
        /// Walks the schema forward one step at a time from the version GetVersionNo reports.
        /// Example: 0, as when no Version table exists, runs the 400 step, then 401 and 402; a file
        /// at 401 runs only the 402 step; 402 or higher runs nothing. Each later step stores its
        /// number right after its statements, so a failure stops the chain with the last finished
        /// version recorded and the next check resumes there. Exceptions are logged, not thrown.
        /// </summary>
        public void DatabaseUpdaterCheck()
        {
            try
            {
                int currentVersionNo = GetVersionNo();

                // Check for initial state
                if (currentVersionNo < 400)
                {
                    UpdateDatabaseToVersion400();
                    // The 400 script inserts 400 itself, so no UpdateVersionNo call is needed for
                    // this step.
                    currentVersionNo = 400;
                }
                if (currentVersionNo == 400)
                {
                    UpdateDatabaseToVersion401();
                    UpdateVersionNo(401);
                    // Read back rather than assigned, so the next test uses the value actually
                    // stored.
                    currentVersionNo = GetVersionNo();
                }
                if (currentVersionNo == 401)
                {
                    UpdateDatabaseToVersion402();
                    UpdateVersionNo(402);
                    currentVersionNo = GetVersionNo();
                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Creates the Version table and its first row, holding 400; DatabaseUpdaterCheck runs it
        /// when GetVersionNo found no usable version.
        /// </summary>
        private void UpdateDatabaseToVersion400()
        {
            log.Info("Update Config Database To Version 400()");
            // Upgrade steps lock the instance like the data methods, so they cannot interleave
            // with reads and writes on the shared connection.
            lock (this)
            {
                try
                {
                    var createStatements = new[]
                    {
                        "CREATE TABLE [Version] ([Version] [int] NOT NULL ,[Description_] [nvarchar] (64))",
                        "INSERT INTO [Version] ([Version], Description_) VALUES (400, 'NoahDatabaseCodeCompact')"
                    };

                    foreach (string t in createStatements)
                    {
                        using (var cmd = new SqlCeCommand(t, sqlCeConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.UpdateDatabaseToVersion400: " + ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Widens CfgValues.Scope to nvarchar(100): the index on Scope is dropped before the column
        /// is altered and recreated on the new column afterwards.
        /// </summary>
        private void UpdateDatabaseToVersion401()
        {
            log.Info("Update Config Database To Version 401()");
            lock (this)
            {
                try
                {
                    var createStatements = new[]
                    {
                        "DROP INDEX [CfgValues].[idxScope]",
                        "ALTER TABLE [CfgValues] ALTER COLUMN [Scope] [nvarchar](100)",
                        "CREATE INDEX [idxScope] ON [CfgValues]([Scope])"
                    };

                    // The statements run in listed order, each on its own, with no transaction
                    // around them.
                    foreach (string t in createStatements)
                    {
                        using (var cmd = new SqlCeCommand(t, sqlCeConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.UpdateDatabaseToVersion401: " + ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds ClientVersion to Version; the DEFAULT lets the NOT NULL column be added to a table
        /// that already has a row, which receives 1.
        /// </summary>
        private void UpdateDatabaseToVersion402()
        {
            if (log.IsInfoEnabled)
                log.InfoFormat("NoahCfgDatabaseAccesslayer.UpdateDatabaseToVersion402: Updating database to version 402");
            lock (this)
            {
                try
                {
                    var createStatements = new[]
                    {
                        "ALTER TABLE [Version] ADD [ClientVersion] [int] NOT NULL DEFAULT 1"
                    };

                    foreach (string t in createStatements)
                    {
                        using (var cmd = new SqlCeCommand(t, sqlCeConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("NoahCfgDatabaseAccesslayer.UpdateDatabaseToVersion402: Exception caught: {0}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores NewNo and puts the current local time, formatted by the current culture, in
        /// Description_. Exceptions are logged and rethrown so DatabaseUpdaterCheck stops at the
        /// failed step.
        /// </summary>
        public void UpdateVersionNo(int NewNo)
        {
            lock (this)
            {
                SqlCeCommand cmd = null;
                try
                {
                    cmd = new SqlCeCommand(m_szUpdateVersionNo, sqlCeConnection);

                    cmd.Parameters.Add("@newno", SqlDbType.Int).Value = NewNo;
                    cmd.Parameters.Add("@desc", SqlDbType.NVarChar).Value = DateTime.Now.ToString();

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
                finally
                {
                    if (cmd != null)
                    {
                        cmd.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a Version row holding 1, with the current local time as its description.
        /// </summary>
        private void SetDefaultVersionNo()
        {
            log.Info("SetDefaultVersionNo()");
            lock (this)
            {
                SqlCeCommand cmd = null;
                try
                {
                    cmd = new SqlCeCommand(m_szInsertDefaultVersionNo, sqlCeConnection);

                    cmd.Parameters.Add("@newno", SqlDbType.Int).Value = 1;
                    cmd.Parameters.Add("@desc", SqlDbType.NVarChar).Value = DateTime.Now.ToString();

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
                finally
                {
                    if (cmd != null)
                    {
                        cmd.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored schema version, or 0 when it cannot be read. A missing Version table
        /// throws and lands in the catch; an empty table makes ExecuteScalar return null, whose
        /// cast to int also throws and is caught. In each case 0 sends DatabaseUpdaterCheck into
        /// the 400 step.
        /// </summary>
        public int GetVersionNo()
        {
            lock (this)
            {
                try
                {
                    using (var cmd = new SqlCeCommand(m_szGetVersionNo, sqlCeConnection))
                    {
                        object obj = cmd.ExecuteScalar();

                        if (obj != DBNull.Value)
                        {
                            return (int)obj;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Version in Config database not found will create");
                    log.Error(ex);
                }

                return 0;
            }
        }

        #endregion

        #region DataBase manipulation routines

        #region All methods on config data tables

        /// <summary>
        /// Removes ConfigTable rows matching all three keys exactly; unlike the four-argument
        /// GetConfigurationData, a key of 0 here matches only rows stored with 0. The GetCount test
        /// turns a delete of nothing into a logged no-op; GetCount locks again, which works because
        /// Monitor locks are re-entrant on the same thread. Errors are rethrown.
        /// </summary>
        public void DeleteConfigurationData(string dataType, int key1, int key2)
        {
            lock (this)
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetCount(dataType, key1, key2) == 0)
                    {
                        log.Debug(
                            "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.DeleteConfigurationData: NOAH_E_DB_OBJECT_NOT_FOUND");
                        return;
                    }

                    string sqlCommand =
                        "Delete from ConfigTable where DataType =  @datatype AND (Key1=@key1) AND ( Key2=@key2)";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@datatype", SqlDbType.NVarChar).Value = dataType;
                        cmd.Parameters.Add("@key1", SqlDbType.Int).Value = key1;
                        cmd.Parameters.Add("@key2", SqlDbType.Int).Value = key2;

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.DeleteConfigurationData: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }


        /// <summary>
        /// Deletes every CfgValues row whose Scope equals scope exactly, duplicates included.
        /// Unlike the key-based overload, errors are logged and swallowed, so the caller cannot
        /// tell a failed delete from a successful one.
        /// </summary>
        public void DeleteConfigurationData(string scope)
        {
            lock (this)
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetScopeCount(scope) == 0)
                    {
                        log.Debug(
                            "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: NOAH_E_DB_OBJECT_NOT_FOUND");
                        return;
                    }

                    string sqlCommand = "Delete from CfgValues where Scope =  @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.DeleteConfigurationData: " + ex);
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Deletes the CfgValues row with this ID without an existence check: an unknown ID affects
        /// no rows. Errors are logged and swallowed.
        /// </summary>
        public void DeleteConfigurationDatabyId(int id)
        {
            lock (this)
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand = "Delete from CfgValues where ID =  @id";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@id", SqlDbType.Int).Value = id;

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.DeleteConfigurationData: " + ex);
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        private int GetScopeValueCount()
        {
            return 1;
        }

        /// <summary>
        /// Counts rows matching scope as a LIKE pattern, so the caller supplies any % or _
        /// wildcards; without them it behaves like an exact match. It takes no lock of its own; its
        /// one caller already holds the instance lock.
        /// </summary>
        private int GetLikeScopeCount(string scope)
        {
            using (var cmd = new SqlCeCommand("Select Count(ID) from CfgValues where Scope like @scope", sqlCeConnection))
            {
                cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;
                object obj = cmd.ExecuteScalar();
                return obj == DBNull.Value ? 0 : Convert.ToInt32(obj);
            }
        }


        /// <summary>
        /// Returns the ScopeValues of a row whose Scope matches the LIKE pattern, or null when none
        /// does. Every match is read and each overwrites the previous one, so with several matches
        /// the result is the row the reader returns last, and the query sets no order. Example: a
        /// pattern Printer% matching two rows yields just one of their blobs.
        /// </summary>
        public void GetLikeConfigurationData(string scope, out byte[] scopeValues)
        {
            lock (this)
            {
                scopeValues = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetLikeScopeCount(scope) == 0)
                    {
                        log.Debug(
                            "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: NOAH_E_DB_OBJECT_NOT_FOUND");
                        return;
                    }

                    string sqlCommand = "Select ScopeValues from CfgValues where Scope like @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;

                        using (var rdr = cmd.ExecuteReader())
                        {
                            var smartRdr = new SmartDataReader(rdr);

                            while (smartRdr.Read())
                            {
                                scopeValues = smartRdr.GetImage("ScopeValues");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetLikeConfigurationData: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Exact-match counterpart of GetLikeConfigurationData: null when the scope is absent,
        /// otherwise the last blob read, which matters only when the same scope has been stored
        /// more than once through PutConfigurationdataByScope.
        /// </summary>
        public void GetConfigurationData(string scope, out byte[] scopeValues)
        {
            lock (this)
            {
                scopeValues = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetScopeCount(scope) == 0)
                    {
                        log.Debug(
                            "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: NOAH_E_DB_OBJECT_NOT_FOUND");
                        return;
                    }

                    string sqlCommand = "Select ScopeValues from CfgValues where Scope = @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;

                        using (var rdr = cmd.ExecuteReader())
                        {
                            var smartRdr = new SmartDataReader(rdr);

                            while (smartRdr.Read())
                            {
                                scopeValues = smartRdr.GetImage("ScopeValues");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Returns every row for scope as three parallel lists, so ids[i], scopeValues[i] and
        /// lastMods[i] describe the same row. When the count is 0 all three stay null rather than
        /// empty. The count from GetScopeCount only sets the initial capacity; the lists grow to
        /// however many rows the reader yields.
        /// </summary>
        public void GetAllConfigurationDataByScope(string scope, out List<byte[]> scopeValues, out List<int> ids,
            out List<DateTime> lastMods)
        {
            lock (this)
            {
                scopeValues = null;
                ids = null;
                lastMods = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    int count = GetScopeCount(scope);
                    if (count == 0)
                    {
                        log.Debug(
                            "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: NOAH_E_DB_OBJECT_NOT_FOUND");
                        return;
                    }

                    string sqlCommand =
                        "Select ID,ScopeValues,LastModificationDate from CfgValues where Scope = @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;

                        using (var rdr = cmd.ExecuteReader())
                        {
                            var smartRdr = new SmartDataReader(rdr);

                            scopeValues = new List<byte[]>(count);
                            ids = new List<int>(count);
                            lastMods = new List<DateTime>(count);

                            while (smartRdr.Read())
                            {
                                scopeValues.Add(smartRdr.GetImage("ScopeValues"));
                                ids.Add(smartRdr.GetInt32("ID"));
                                lastMods.Add(smartRdr.GetDateTime("LastModificationDate"));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Counts CfgValues rows with this exact scope. Errors are logged and read as 0, so callers
        /// such as PutConfigurationData then take their not-found branch.
        /// </summary>
        public int GetScopeCount(string scope)
        {
            lock (this)
            {
                int count = 0;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand = "Select Count(ID) from CfgValues where Scope = @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;

                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;
                        object obj = cmd.ExecuteScalar();
                        count = obj == DBNull.Value ? 0 : Convert.ToInt32(obj);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetScopeCount: " + ex);
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
                return count;
            }
        }

        /// <summary>
        /// Overwrites the blob and stamps the local time on every row with this scope, returning
        /// the number of rows changed, 0 if none. It runs outside a transaction, unlike the insert
        /// paths.
        /// </summary>
        private int UpdateScope(string scope, byte[] scopeValues)
        {
            lock (this)
            {
                int result = 0;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "Update CfgValues set ScopeValues  = @scopevalues,LastModificationDate = @lastmodificationdate where Scope = @scope";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;
                        cmd.Parameters.Add("@scopevalues", SqlDbType.Image).Value = scopeValues;
                        cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;

                        result = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.UpdateScope: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
                return result;
            }
        }

        /// <summary>
        /// Replaces the blob of one row by ID inside a transaction and returns the rows changed: 1
        /// for a found ID, 0 otherwise. On failure the transaction is rolled back and 0 is returned
        /// without rethrowing, the same result as an unknown ID.
        /// </summary>
        public int UpdateConfigurrationDataById(int id, byte[] scopeValues)
        {
            lock (this)
            {
                SqlCeTransaction tr = null;
                int result = 0;
                
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "Update CfgValues set ScopeValues  = @scopevalues,LastModificationDate = @lastmodificationdate where ID = @id";
                    
                    tr = sqlCeConnection.BeginTransaction();
                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.Transaction = tr;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@id", SqlDbType.NVarChar).Value = id;
                        cmd.Parameters.Add("@scopevalues", SqlDbType.Image).Value = scopeValues;
                        cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;
                        result = cmd.ExecuteNonQuery();
                        tr.Commit();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.UpdateScope: " + ex);
                    if (tr != null)
                        tr.Rollback();

                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
                return result;
            }
        }

        /// <summary>
        /// Upsert on CfgValues: an existing scope is updated in every matching row through
        /// UpdateScope, a new one is inserted inside a transaction. Count and insert run under one
        /// lock on this instance, so two callers through it cannot both insert the same scope. tr
        /// stays null on the update path, so an update failure is rethrown with no rollback.
        /// </summary>
        public void PutConfigurationData(string scope, byte[] scopeValues)
        {
            lock (this)
            {
                SqlCeTransaction tr = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetScopeCount(scope) > 0)
                    {
                        UpdateScope(scope, scopeValues);
                    }
                    else
                    {
                        string sqlCommand =
                            "Insert into CfgValues(Scope,ScopeValues,LastModificationDate) values(@scope, @scopevalues, @lastmodificationdate)";

                        tr = sqlCeConnection.BeginTransaction();
                        using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                        {
                            cmd.Transaction = tr;
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;
                            cmd.Parameters.Add("@scopevalues", SqlDbType.Image).Value = scopeValues;
                            cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;
                            cmd.ExecuteNonQuery();
                            tr.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.PutConfigurationData: " + ex);
                    if (tr != null)
                        tr.Rollback();
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Always inserts, without the existence check of PutConfigurationData, so two calls with
        /// one scope leave two rows; GetAllConfigurationDataByScope then returns both, while the
        /// single-value readers return one of them.
        /// </summary>
        public void PutConfigurationdataByScope(string scope, byte[] scopeValue)
        {
            lock (this)
            {
                SqlCeTransaction tr = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "Insert into CfgValues(Scope,ScopeValues,LastModificationDate) values(@scope, @scopevalues, @lastmodificationdate)";

                    tr = sqlCeConnection.BeginTransaction();
                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.Transaction = tr;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@scope", SqlDbType.NVarChar).Value = scope;
                        cmd.Parameters.Add("@scopevalues", SqlDbType.Image).Value = scopeValue;
                        cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;
                        cmd.ExecuteNonQuery();
                        tr.Commit();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.PutConfigurationData: " + ex);
                    if (tr != null)
                        tr.Rollback();
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        #endregion

        #region All methods on NoahCfgDatabase table

        /// <summary>
        /// Reads the best-matching ConfigTable blob, treating a stored 0 in Key1 or Key2 as a
        /// fallback. A row matches when each key equals the request or is 0, and the descending
        /// sort puts specific keys first. Example with rows (5,7), (5,0) and (0,0): a request for
        /// 5,7 gets (5,7); 5,9 gets (5,0); 8,9 gets (0,0). The ranking holds for positive keys;
        /// data stays null when nothing matches.
        /// </summary>
        public void GetConfigurationData(string dataType, int key1, int key2, out byte[] data)
        {
            lock (this)
            {
                data = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "SELECT Top(1) * FROM ConfigTable WHERE DataType=@datatype AND (Key1=@key1 OR Key1=0) AND ( Key2=@key2 OR Key2=0) ORDER BY Key1 DESC, Key2 DESC";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add("@datatype", SqlDbType.NVarChar).Value = dataType;
                        cmd.Parameters.Add("@key1", SqlDbType.Int).Value = key1;
                        cmd.Parameters.Add("@key2", SqlDbType.Int).Value = key2;

                        using (var rdr = cmd.ExecuteReader())
                        {
                            var smartRdr = new SmartDataReader(rdr);

                            while (smartRdr.Read())
                            {
                                data = smartRdr.GetImage("Data");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetConfigurationData: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Counts exact matches on all three keys, with no fallback on 0, as the basis for the
        /// upsert and the delete. Errors are logged and read as 0.
        /// </summary>
        public int GetCount(string dataType, int key1, int key2)
        {
            lock (this)
            {
                int count = 0;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "SELECT COUNT(*) FROM ConfigTable WHERE DataType=@datatype AND (Key1=@key1) AND ( Key2=@key2)";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;

                        cmd.Parameters.Add("@datatype", SqlDbType.NVarChar).Value = dataType;
                        cmd.Parameters.Add("@key1", SqlDbType.Int).Value = key1;
                        cmd.Parameters.Add("@key2", SqlDbType.Int).Value = key2;

                        object obj = cmd.ExecuteScalar();
                        count = obj == DBNull.Value ? 0 : Convert.ToInt32(obj);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.GetScopeCount: " + ex);
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
                return count;
            }
        }

        /// <summary>
        /// Overload that works on ConfigTable: replaces Data and stamps local time in rows matching
        /// the three keys exactly, returning the number of rows changed.
        /// </summary>
        private int UpdateScope(string dataType, int key1, int key2, byte[] data)
        {
            lock (this)
            {
                int result = 0;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    string sqlCommand =
                        "UPDATE ConfigTable SET Data=@data, LastModificationDate = @lastmodificationdate WHERE DataType=@datatype AND Key1=@key1 AND Key2=@key2";

                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;

                        cmd.Parameters.Add("@datatype", SqlDbType.NVarChar).Value = dataType;
                        cmd.Parameters.Add("@key1", SqlDbType.Int).Value = key1;
                        cmd.Parameters.Add("@key2", SqlDbType.Int).Value = key2;
                        cmd.Parameters.Add("@data", SqlDbType.Image).Value = data;
                        cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;

                        result = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.UpdateScope: " + ex);
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
                return result;
            }
        }

        /// <summary>
        /// Upsert on ConfigTable keyed exactly by data type and both keys; storing a key of 0
        /// creates the fallback row that GetConfigurationData returns for unmatched keys. Update
        /// runs outside a transaction, insert inside one, and errors are rethrown after any
        /// rollback.
        /// </summary>
        public void PutConfigurationData(string dataType, int key1, int key2, byte[] data)
        {
            lock (this)
            {
                SqlCeTransaction tr = null;
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Enter: {0}", MethodBase.GetCurrentMethod().Name);

                    if (GetCount(dataType, key1, key2) > 0)
                    {
                        UpdateScope(dataType, key1, key2, data);
                    }
                    else
                    {
                        tr = sqlCeConnection.BeginTransaction();

                        string sqlCommand =
                            "INSERT INTO ConfigTable (DataType, Key1, Key2, Data, LastModificationDate) VALUES (@datatype, @key1, @key2, @data, @lastmodificationdate)";

                        using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                        {
                            cmd.Transaction = tr;
                            cmd.CommandType = CommandType.Text;

                            cmd.Parameters.Add("@datatype", SqlDbType.NVarChar).Value = dataType;
                            cmd.Parameters.Add("@key1", SqlDbType.Int).Value = key1;
                            cmd.Parameters.Add("@key2", SqlDbType.Int).Value = key2;
                            cmd.Parameters.Add("@data", SqlDbType.Image).Value = data;
                            cmd.Parameters.Add("@lastmodificationdate", SqlDbType.DateTime).Value = DateTime.Now;

                            cmd.ExecuteNonQuery();
                            tr.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer.PutConfigurationData: " + ex);
                    if (tr != null)
                        tr.Rollback();
                    throw;
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion

        #endregion

        #region Backup and Restore Functions

        /// <summary>
        /// Starts a backup of the live file into destPath. The file is copied to a fixed temporary
        /// folder, the copy must open and report version 401 or later, and only then does a
        /// background thread zip it. true therefore means a validated copy and a started thread,
        /// not a finished zip at destPath; any failure along the way is logged and gives false.
        /// </summary>
        internal bool CreateBackUp(string destPath)
        {
            lock (this)
            {
                try
                {
                    // The temporary folder is the same for every backup run and is removed by
                    // ZipBackupFile when it finishes.
                    string  sourcePath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah\NoahBackupTemp2\");
                    if (!Directory.Exists(destPath))
                    {
                        Directory.CreateDirectory(destPath);

                    }
                    if (!Directory.Exists(sourcePath))
                    {
                        Directory.CreateDirectory(sourcePath);

                    }
                    sqlCeConnection.Close();
                    sqlCeConnection.Open();
                    // The destination keeps the live file's name; ZipBackupFile uses only its
                    // directory.
                    _destPathFileName = Path.Combine(destPath, NoahCfgDatabaseInterface.Properties.Settings.Default.NOAHCfgDatabaseConnectionString);
                    _tempPathFileName = Path.Combine(sourcePath, NoahCfgDatabaseInterface.Properties.Settings.Default.NOAHCfgDatabaseConnectionString);

                    // No overwrite: a file already at the temporary path makes File.Copy throw and
                    // the method return false.
                    File.Copy(DatabaseName, _tempPathFileName);

                    // Validation opens the copy, not the live file, so a copy that cannot be
                    // opened or is in an older schema stops the backup before anything is zipped.
                    if (!IsValidSqlDatabase(_tempPathFileName))
                        throw new DataException("Error validating CFG backup");

                    // Background, so a zip still in progress does not keep the process alive at
                    // exit.
                    var t = new Thread(ZipBackupFile) { IsBackground = true };
                    t.Start();
                    return true    ;
                }
                catch (Exception e)
                {
                    log.Error( e.Message );
                }
                return false;
            }
        }

        /// <summary>
        /// Run as a separate thread after backup completes. This does time
        /// consuming compression after backup has completed.
        /// </summary>
        private void ZipBackupFile()
        {
            try
            {
                // Produces the temporary copy's name plus .zip with one entry, copies it into the
                // destination folder, overwriting an older zip of the same name, then deletes the
                // temporary file, the zip and the folder.
                string zippedBackupName = _tempPathFileName + ".zip";
                using (var zipStream = new ZipOutputStream(File.Create(zippedBackupName)))
                {
                    // Level 9 is the strongest and slowest setting in the 0 to 9 range.
                    zipStream.SetLevel(9);
                    // Fixed 4096-byte chunks keep memory use flat whatever the database size.
                    var buffer = new byte[4096];
                    var entry = new ZipEntry(_tempPathFileName);
                    entry.DateTime = DateTime.Now;
                    zipStream.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(_tempPathFileName))
                    {
                        int sourceBytes;
                        // Each chunk read is written; the last pass reads 0 bytes, writes nothing
                        // and ends the loop.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, sourceBytes);
                        }
                        while (sourceBytes > 0);
                    }
                    // Finish writes the zip's closing directory, so the archive is complete before
                    // it is copied below.
                    zipStream.Finish();
                    zipStream.Close();
                }

                var destFile = new FileInfo(_destPathFileName);
                var sourceFile = new FileInfo(zippedBackupName);


                // copy
                if (destFile.DirectoryName != null)
                    File.Copy(zippedBackupName, Path.Combine(destFile.DirectoryName, sourceFile.Name), true);
                else
                    throw new Exception("Backup destination directory is null");

                // Delete temp. files
                File.Delete(_tempPathFileName);
                // Directory.Delete without recursion needs an empty folder, which holds once both
                // files are gone.
                File.Delete(zippedBackupName);
                if (sourceFile.DirectoryName != null)
                    Directory.Delete(sourceFile.DirectoryName);
                else
                    log.ErrorFormat(
                        "NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer::ZipBackupFile: Could not delete temp. backup directory");
            }
            catch (Exception e)
            {
                log.ErrorFormat("NoahCfgDatabaseInterface.NoahCfgDatabaseAccesslayer::ZipBackupFile: {0}", e);
            }
            finally
            {
                // Runs even after an error: the zip and the whole temporary folder, with anything
                // left in it, are removed recursively so the next backup starts from scratch; the
                // existence checks skip this after a successful run, where both are already gone.
                var t = new FileInfo(_tempPathFileName);
                if (File.Exists(_tempPathFileName + ".zip"))
                {
                    File.Delete(_tempPathFileName + ".zip");
                }
                if (t.DirectoryName != null)
                    if (Directory.Exists(t.DirectoryName))
                        Directory.Delete(t.DirectoryName, true);
            }
        }


        /// <summary>
        /// Checks the version number of an existing database file.
        /// </summary>
        /// <param name="databasefile"></param>
        /// <returns>true if version is >= 401</returns>
        private bool IsValidSqlDatabase(string databasefile)
        {
            // Uses its own connection, separate from the shared one. No rows makes ExecuteScalar
            // return null and gives false; any error, such as a file that will not open, is logged
            // and also gives false.
            try
            {
                var conn = new SqlCeConnection();
                conn.ConnectionString = string.Format("Data Source='{0}' ;Max Buffer Size = {1}; Max Database Size = {2}",
                    databasefile, MaxBufferSize, MaxDatabaseSize);
                conn.Open();
                try
                {
                    using (var cmd = new SqlCeCommand("SELECT [Version].[Version] FROM [Version]", conn))
                    {
                        object obj = cmd.ExecuteScalar();
                        if (obj == null || (int)obj < 401)
                            return false;
                    }
                    return true;
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            return false;
        }


        /// <summary>
        /// Repairs the live file in place while the shared connection is closed. The argument is
        /// not read and null is always returned; errors are logged, and the connection is reopened
        /// in finally whether or not the repair worked.
        /// </summary>
        internal object DbRepair(object o)
        {
            lock (this)
            {
                try
                {
                    sqlCeConnection.Close();
                    using (var engine = new SqlCeEngine(ConnectionString))
                    {
                        engine.Repair(ConnectionString, RepairOption.RecoverCorruptedRows);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
                finally
                {
                    sqlCeConnection.Open();
                }

            }
            return null;
        }

        /// <summary>
        /// Replaces the live file with the uncompressed database file of the same name found in the
        /// restorePath directory. The shared connection is closed during the copy and reopened in
        /// finally, and DatabaseUpdaterCheck then upgrades a restored file from an older schema.
        /// Returns true only when a file was copied; a missing source or a copy error gives false.
        /// </summary>
        internal bool DbRestore(string restorePath)
        {
            bool restored = false;

            lock (this)
            {
                try
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("NoahCfgDatabaseAccesslayer.DbRestore:");

                    // restorePath names a directory and gets the live file's name appended, so
                    // D:\Restore becomes D:\Restore\cfg.sdf for a file named cfg.sdf.
                    restorePath = Path.Combine(restorePath, NoahCfgDatabaseInterface.Properties.Settings.Default.NOAHCfgDatabaseConnectionString);
                    sqlCeConnection.Close();
                    if (File.Exists(restorePath))
                    {
                        if (log.IsInfoEnabled)
                            log.InfoFormat("NoahCfgDatabaseAccesslayer.DbRestore: {0}", restorePath);
                        // Overwrite is on, so the live file is replaced wholesale and rows written
                        // since that backup are gone.
                        File.Copy(restorePath, DatabaseName, true);
                        restored = true;
                    }
                    else
                        log.ErrorFormat("NoahCfgDatabaseAccesslayer.DbRestore: {0} Does not exists", restorePath);
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
                finally
                {
                    if (log.IsDebugEnabled)
                        log.DebugFormat("NoahCfgDatabaseAccesslayer.DbRestore: Opening SQL again");

                    sqlCeConnection.Open();
                    if (log.IsDebugEnabled)
                        log.DebugFormat("NoahCfgDatabaseAccesslayer.DbRestore: Checking database version");

                    // Runs after every restore attempt, failed ones too, on whichever file is now
                    // live.
                    DatabaseUpdaterCheck();
                }
            }
            return restored;
        }
        #endregion

        /// <summary>
        /// Creates the database file only when it does not exist, then runs the embedded script
        /// NoahCfgDatabaseInterface.NoahCfgDatabase.sql against it batch by batch. All errors are
        /// logged and swallowed, and a failed batch does not stop those after it; an existing file
        /// is left untouched, with no schema check here.
        /// </summary>
        public void CreateDatabase()
        {
            try
            {
                if (!File.Exists(DatabaseName))
                {   // Database does not exist - create it
                    if (log.IsInfoEnabled)
                        log.InfoFormat("Creating new SQL Compact Database for Cfg {0}", DatabaseName);

                    using (var engine = new SqlCeEngine(ConnectionString))
                    {
                        engine.CreateDatabase();
                    }

                    // Open database
                    var conn = new SqlCeConnection(ConnectionString);
                    conn.Open();

                    try
                    {
                        using (var cmd = new SqlCeCommand())
                        {
                            cmd.Connection = conn;

                            string srcCommands =
                                ResourceUtility.GetFromResources("NoahCfgDatabaseInterface.NoahCfgDatabase.sql",
                                    Assembly.GetExecutingAssembly());

                            if (srcCommands != null)
                            {
                                var sb = new StringBuilder();
                                // Splitting on both \n and \r with RemoveEmptyEntries drops \r\n
                                // endings and blank lines, so the loop sees only non-empty lines.
                                string[] commands = srcCommands.Split("\n\r".ToCharArray(),
                                    StringSplitOptions.RemoveEmptyEntries);

                                foreach (string cmdTmp in commands)
                                {
                                    // Only trailing whitespace is trimmed, so a separator must
                                    // read exactly GO from the start of its line; an indented GO
                                    // would be appended to the batch as text.
                                    string cmdLine = cmdTmp.TrimEnd("\n\r\t ".ToCharArray());
                                    // Example: the lines CREATE TABLE A (...), GO, CREATE TABLE B
                                    // (...) run as two commands, the second through the leftover
                                    // check after the loop.
                                    if (cmdLine == "GO")
                                    {
                                        // Let's excecute the command
                                        cmd.CommandText = sb.ToString();
                                        sb = new StringBuilder();

                                        if (cmd.CommandText.Length > 0)
                                        {
                                            try
                                            {
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception e)
                                            {
                                                log.Error(e.Message);
                                            }
                                        }
                                    }
                                    else if (cmdLine.StartsWith("//") == false) //ignore comments
                                    {
                                        if (sb.Length > 0)
                                            sb.Append("\n");
                                        sb.Append(cmdLine);
                                    }
                                }
                                // Runs a final batch that has no closing GO.
                                if (sb.Length > 0)
                                {
                                    cmd.CommandText = sb.ToString();
                                    try
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception e)
                                    {
                                        log.Error(e.Message);
                                    }
                                }
                            }
                        } // cmd
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                    log.Error(e);
                // no throw to be able to create a database file "on the fly"...
            }
        }

        /// <summary>
        /// Returns every Scope in CfgValues ordered by ID, duplicates included. A count query sizes
        /// the array first and the reader then fills it; both run under the lock, so writes through
        /// this instance cannot change the count between them. On error the failure is logged and
        /// scopes keeps whatever was set so far, possibly null or partly filled.
        /// </summary>
        public void GetScopes(out string[] scopes)
        {
            scopes = null;
            lock (this)
            {
                try
                {
                    string sqlCommand = "Select Count(ID) from CfgValues";
                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        object obj = cmd.ExecuteScalar();
                        // A NULL count gives an empty array rather than null.
                        scopes = obj == DBNull.Value ? new string[0] : new string[Convert.ToInt32(obj)];
                    }

                    sqlCommand = "Select Scope from CfgValues order by ID";
                    using (var cmd = new SqlCeCommand(sqlCommand, sqlCeConnection))
                    {
                        cmd.CommandType = CommandType.Text;
                        using (var rdr = cmd.ExecuteReader())
                        {
                            var SmartRdr = new SmartDataReader(rdr);

                            int index = 0;
                            while (SmartRdr.Read())
                            {
                                scopes[index] = SmartRdr.GetString("Scope");
                                index++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("NoahDownLoaderRepositoryIF.noahCfgDatabaseAccesslayer::GetScopes: " + ex);
                }
            }
        }
    }
}
