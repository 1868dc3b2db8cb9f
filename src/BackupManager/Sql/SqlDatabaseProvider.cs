/*
 * Keeps records of SQL servers, their databases, backup runs and backup log lines in Azure table
 * storage, and backs up Azure SQL databases to blob storage. Instance methods map between table
 * entities and the contract models and open a new table context on each call. Server passwords are
 * encrypted with the key given to the constructor. CopyAndBackupToBlob drives one backup: it
 * records the run, copies the database on its server, exports the copy as a bacpac that is
 * uploaded to a blob container, trims older blobs, drops the copy and updates the records, logging
 * each step through InsertBackupLog. CloseUnfinishedSqlBackups and DeleteUnfinishedSqlBackupCopies
 * close runs and drop copies that have been left for more than an hour.
 */
using Microsoft.SqlServer.Dac;
using Microsoft.WindowsAzure.ServiceRuntime;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Table;
using BackupContracts.Sql;
using BackupManager.Configuration;
using BackupManager.Sql.Data;
using BackupManager.Storage;
using BackupManager.Utils;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace BackupManager.Sql
{
    /// <summary>
    /// Instance members read and write the tables through the account passed to the constructor.
    /// The static backup methods take the account as a parameter instead and log through
    /// InsertBackupLog.
    /// </summary>
    public class SqlDatabaseProvider
    {
        /// <summary>
        /// All server rows share this one partition, so a server row is addressed by its Id as
        /// RowKey alone, as in DeleteServer, GetServer and FetchDatabases.
        /// </summary>
        private const string _PartitionKey = "servers";

        private CloudStorageAccount _StorageAccount;
        /// <summary>
        /// Key that EncryptionHelper uses to encrypt passwords in UpsertServer and to decrypt them
        /// in GetServer and FetchDatabases.
        /// </summary>
        private string _EncryptionKey;

        public SqlDatabaseProvider(CloudStorageAccount storageAccount, string encryptionKey)
        {
            _StorageAccount = storageAccount;
            _EncryptionKey = encryptionKey;
        }

        #region Server

        /// <summary>
        /// Writes the server row keyed by its Id. The password is encrypted before it is stored,
        /// and it is set only when one is supplied.
        /// </summary>
        public void UpsertServer(SqlServer server)
        {
            var model = new SqlServerEntity()
            {
                Name = server.Name,
                PartitionKey = _PartitionKey,
                RowKey = server.Id,
                User = server.User,
            };

            if (server.Password != null)
            {
                model.Password = EncryptionHelper.EncryptString(server.Password, _EncryptionKey);
            }

            var context = new SqlServerEntityContext(_StorageAccount.CreateCloudTableClient());
            context.Upsert(model);
        }

        #endregion

        #region Database

        /// <summary>
        /// Database rows are partitioned by server name and keyed by database name, which are the
        /// keys GetDatabase and ListDatabases read back. Nothing is lowercased here, yet
        /// ListDatabases compares against a lowercased key, so CopyAndBackupToBlob lowercases the
        /// names before it writes.
        /// </summary>
        public void UpsertDatabase(SqlDatabase database)
        {
            var model = new SqlDatabaseEntity()
            {
                PartitionKey = database.Server.Name,
                RowKey = database.Name,
                LastBackup = TableStorageHelper.NullableDateTimeOffsetToDateTime(database.LastBackup),
                Status = database.Status,
            };

            var context = new SqlDatabaseEntityContext(_StorageAccount.CreateCloudTableClient());
            context.Upsert(model);
        }

        /// <summary>
        /// Returns the stored row when one exists. Otherwise, or when the query throws, it builds
        /// an unsaved model with no LastBackup and no Status and attaches the server from
        /// ListServers, so the caller can upsert it as a new row.
        /// </summary>
        public SqlDatabase GetDatabase(string serverName, string databaseName)
        {
            try
            {
                var context = new SqlDatabaseEntityContext(_StorageAccount.CreateCloudTableClient());
                SqlDatabaseEntity databaseEntity = context.CreateQuery()
                    .Where(entity => entity.PartitionKey.Equals(serverName) && entity.RowKey.Equals(databaseName))
                    .FirstOrDefault();

                if (databaseEntity != null)
                {
                    return EntityToModel(databaseEntity);
                }
            }
            catch
            { }

            // The match on Name is exact and case-sensitive. When no server matches, Server and
            // ServerId stay null.
            var server = ListServers().FirstOrDefault(s => s.Name.Equals(serverName));
            SqlDatabase model = new SqlDatabase
            {
                LastBackup = null,
                Name = databaseName,
                Server = server,
                ServerId = server == null ? null : server.Id
            };

            return model;
        }

        #endregion

        /// <summary>
        /// Removes only the server row. Database, backup and log rows keyed by the server's name
        /// stay in their tables.
        /// </summary>
        public void DeleteServer(string serverId)
        {
            var context = new SqlServerEntityContext(_StorageAccount.CreateCloudTableClient());
            context.Delete(_PartitionKey, serverId);
        }

        #region Database Backup

        /// <summary>
        /// Backups are partitioned by "server|database" and keyed by the run's Id, so server srv1
        /// and database sales give the partition "srv1|sales". EntityToModel splits this key on
        /// '|', so the names must not contain '|' for it to recover them.
        /// </summary>
        public void UpsertDatabaseBackup(SqlDatabaseBackup databaseBackup)
        {
            var model = new SqlDatabaseBackupEntity()
            {
                PartitionKey = string.Format("{0}|{1}", databaseBackup.Database.Server.Name, databaseBackup.Database.Name),
                RowKey = databaseBackup.Id,
                Start = TableStorageHelper.NullableDateTimeOffsetToDateTime(databaseBackup.Start),
                Finish = TableStorageHelper.NullableDateTimeOffsetToDateTime(databaseBackup.Finish),
                Status = databaseBackup.Status,
                BackupUrl = databaseBackup.BackupUrl
            };

            var context = new SqlDatabaseBackupEntityContext(_StorageAccount.CreateCloudTableClient());
            context.Upsert(model);
        }

        /// <summary>
        /// Builds the lowercased partition key and returns that partition's runs. When both names
        /// are null or empty the key is just "|", and the filter then matches every backup in the
        /// table. The first ToList runs the table query, so the mapping to models happens in
        /// memory.
        /// </summary>
        public List<SqlDatabaseBackup> ListDatabaseBackups(string serverName, string databaseName)
        {
            string partitionKey = string.Format("{0}|{1}", serverName, databaseName).ToLower();
            var context = new SqlDatabaseBackupEntityContext(_StorageAccount.CreateCloudTableClient());
            var query = context.CreateQuery();
            var result = query
                .Where(entity => partitionKey == "|" || entity.PartitionKey == partitionKey)
                .ToList()
                .Select(e => EntityToModel(e))
                .ToList();

            return result;
        }

        #endregion

        #region Backup Log

        /// <summary>
        /// The key is "server|database|backupId" in lowercase. When all three parts are empty the
        /// key is "||", and every log line is returned. InsertBackupLog does not lowercase its key,
        /// so lines are found only when the names and Id were already lowercase, as
        /// CopyAndBackupToBlob and Guid.ToString produce.
        /// </summary>
        public List<SqlDatabaseBackupLog> ListDatabaseBackupLogs(string serverName, string databaseName, string backupId)
        {
            string partitionKey = string.Format("{0}|{1}|{2}", serverName, databaseName, backupId).ToLower();
            var context = new BackupLogEntityContext(_StorageAccount.CreateCloudTableClient());
            var query = context.CreateQuery();
            var result = query
                .Where(entity => partitionKey == "||" || entity.PartitionKey == partitionKey)
                .ToList()
                .Select(e => EntityToModel(e))
                .ToList();

            return result;
        }

        /// <summary>
        /// The date comes from the Timestamp that table storage sets on each write, not from the
        /// RowKey time that InsertBackupLog generates.
        /// </summary>
        private SqlDatabaseBackupLog EntityToModel(BackupLogEntity e)
        {
            SqlDatabaseBackupLog result = new SqlDatabaseBackupLog()
            {
                Date = new DateTimeOffset(e.Timestamp),
                Exception = e.Exception,
                Id = e.RowKey,
                Message = e.Message,
                MessageCategory = e.MessageCategory
            };
            return result;
        }

        #endregion

        #region Model conversion

        /// <summary>
        /// A null or empty name makes string.Format yield an empty key, which matches every row.
        /// CloseUnfinishedSqlBackups relies on this to walk all databases.
        /// </summary>
        public List<SqlDatabase> ListDatabases(string serverName)
        {
            string partitionKey = string.Format("{0}", serverName).ToLower();
            var context = new SqlDatabaseEntityContext(_StorageAccount.CreateCloudTableClient());
            var query = context.CreateQuery();
            var result = query
                .Where(entity => partitionKey == "" || entity.PartitionKey == partitionKey)
                .ToList()
                .Select(e => EntityToModel(e))
                .ToList();

            return result;
        }

        /// <summary>
        /// The server is rebuilt from the partition key with only its Name set. Id, User and
        /// Password stay empty.
        /// </summary>
        private SqlDatabase EntityToModel(SqlDatabaseEntity entity)
        {
            var model = new SqlDatabase()
            {
                Server = new SqlServer() { Name = entity.PartitionKey },
                Name = entity.RowKey,
                LastBackup = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.LastBackup),
                Status = entity.Status
            };

            return model;
        }

        /// <summary>
        /// Recovers the server and database names from the "server|database" key written by
        /// UpsertDatabaseBackup. A key with no '|' makes parts[1] throw IndexOutOfRangeException.
        /// </summary>
        private SqlDatabaseBackup EntityToModel(SqlDatabaseBackupEntity entity)
        {
            var parts = entity.PartitionKey.Split('|');

            var model = new SqlDatabaseBackup()
            {
                Id = entity.RowKey,
                Database = new SqlDatabase() { Server = new SqlServer() { Name = parts[0] }, Name = parts[1], },
                BackupUrl = entity.BackupUrl,
                Finish = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.Finish),
                Start = TableStorageHelper.DateTimeToNullableDateTimeOffset(entity.Start),
                Status = entity.Status
            };

            return model;
        }

        /// <summary>
        /// Reads the whole server table. Passwords are not decrypted here; only GetServer and
        /// FetchDatabases decrypt them.
        /// </summary>
        public List<SqlServer> ListServers()
        {
            var context = new SqlServerEntityContext(_StorageAccount.CreateCloudTableClient());
            var result = context.CreateQuery()
                .ToList()
                .Select(entity => EntityToModel(entity))
                .ToList();

            return result;
        }

        private static SqlServer EntityToModel(SqlServerEntity entity)
        {
            var server = new SqlServer()
            {
                Id = entity.RowKey,
                Name = entity.Name,
                User = entity.User
            };

            return server;
        }

        #endregion

        #region Databases

        /// <summary>
        /// Loads the server row by Id, decrypts its password and reads every row of sys.databases
        /// through the master database. It returns null when no server row exists. The login takes
        /// the form user@server, so user admin on server srv1 becomes admin@srv1 and connects to
        /// tcp:srv1.database.windows.net,1433.
        /// </summary>
        public List<SqlDatabase> FetchDatabases(string serverId)
        {
            var context = new SqlServerEntityContext(_StorageAccount.CreateCloudTableClient());
            var serverEntity = context.GetEntity(_PartitionKey, serverId);
            if (serverEntity != null)
            {
                var server = EntityToModel(serverEntity);
                string password = EncryptionHelper.DecryptString(serverEntity.Password, _EncryptionKey);
                string dataSource = $"tcp:{serverEntity.Name}.database.windows.net,1433";
                string userId = $"{serverEntity.User}@{serverEntity.Name}";
                string connectionString = GetServerConnection(dataSource, "master", userId, password);

                var result = new List<SqlDatabase>();
                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT dbs.name FROM sys.databases as dbs";
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            string databaseName = rdr.GetString(0);
                            result.Add(new SqlDatabase()
                            {
                                Name = databaseName,
                                Server = server,
                            });
                        }
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Appends the Azure SQL host suffix only when it is absent. A bare name like srv1 becomes
        /// srv1.database.windows.net, while the full tcp: address from FetchDatabases passes
        /// through unchanged. The connection requires encryption, validates the server certificate
        /// and uses a SQL login rather than Windows authentication.
        /// </summary>
        private static string GetServerConnection(string serverName, string databaseName, string loginId, string password)
        {
            if (serverName.Contains(".database.windows.net") == false)
            {
                serverName += ".database.windows.net";
            }
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = serverName;
            sb.TrustServerCertificate = false;
            sb.InitialCatalog = databaseName;
            sb.Encrypt = true;
            sb.IntegratedSecurity = false;
            sb.UserID = loginId;
            sb.Password = password;

            return sb.ToString();
        }

        /// <summary>
        /// Bracket-quotes a T-SQL identifier and doubles any closing bracket, so a]b becomes
        /// [a]]b].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion

        #region Copy/Backup/Delete Databases

        /// <summary>
        /// Starts a server-side copy of databaseName named databaseCopy and polls until the copy
        /// can be used. It returns true only when the copy reaches ONLINE within one hour. On
        /// SUSPECT or on timeout the copy is dropped and the method returns false. Any exception is
        /// logged against the backup run and also yields false.
        /// </summary>
        private static bool CopyDB(string serverName,
                            string loginId,
                            string password,
                            string databaseName,
                            string databaseCopy,
                            CloudStorageAccount storageAccount,
                            SqlDatabaseBackup sqlDatabaseBackup)
        {
            try
            {
                InsertBackupLog(sqlDatabaseBackup, "Copy Status", string.Format("Copying '{0}' to '{1}'...", databaseName, databaseCopy), storageAccount);

                string connectionString = GetServerConnection(serverName, "master", loginId, password);
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();
                    // Identifiers can't be passed as parameters, so both names go through
                    // QuoteIdentifier. The statement returns before the copy completes, which is
                    // why the state is polled below.
                    cmd.CommandText = string.Format("CREATE DATABASE {1} AS COPY OF {0}", QuoteIdentifier(databaseName), QuoteIdentifier(databaseCopy));
                    cmd.ExecuteNonQuery();

                    var cmd2 = conn.CreateCommand();
                    cmd2.CommandText = "SELECT dbs.state_desc FROM sys.databases as dbs WHERE dbs.name = @databaseName";
                    cmd2.Parameters.AddWithValue("@databaseName", databaseCopy);
                    bool copyReady = false;
                    var copyDeadline = DateTime.UtcNow.AddHours(1);
                    // Checks once a second. Until sys.databases has a row for the copy, state
                    // stays empty, and the loop keeps waiting just as it does for any other
                    // non-final state.
                    while(DateTime.UtcNow < copyDeadline)
                    {
                        string state = string.Empty;
                        using (SqlDataReader rdr = cmd2.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                state = rdr.GetString(0);
                            }
                        }

                        if(state.Equals("ONLINE", StringComparison.InvariantCultureIgnoreCase))
                        {
                            InsertBackupLog(sqlDatabaseBackup, "Copy Status", string.Format("Copy '{1}' ready.", databaseName, databaseCopy), storageAccount);
                            copyReady = true;
                            break;
                        }
                        else if (state.Equals("SUSPECT", StringComparison.InvariantCultureIgnoreCase))
                        {
                            InsertBackupLog(sqlDatabaseBackup, "Copy Status", string.Format("Copy '{1}' error.", databaseName, databaseCopy), storageAccount);
                            copyReady = false;
                            break;
                        }
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }

                    if (!copyReady)
                    {
                        // Removes a copy that failed or never came online within the deadline.
                        DropDB(conn, databaseCopy);
                    }

                    return copyReady;
                }
            }
            catch (Exception ex)
            {
                InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error copying database to '{0}'.", databaseCopy), storageAccount, ex);
            }

            return false;
        }

        /// <summary>
        /// Drops the database only when its name contains "_Bkp_" and ends with "_SqlStrBkp", the
        /// form CopyAndBackupToBlob gives its copies. Any other name, including a source database,
        /// is ignored without an error.
        /// </summary>
        private static void DropDB(SqlConnection connection, string databaseCopy)
        {
            if (databaseCopy.Contains("_Bkp_") && databaseCopy.EndsWith("_SqlStrBkp"))
            {
                var cmd = connection.CreateCommand();
                cmd.CommandText = $"DROP DATABASE {QuoteIdentifier(databaseCopy)}";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens its own master connection to drop a copy. sqlDatabaseBackup may be null, as in
        /// DeleteUnfinishedSqlBackupCopies. In that case nothing is logged, because InsertBackupLog
        /// builds its key from the run. Errors are swallowed either way.
        /// </summary>
        private static void DropDB(string serverName,
                                   string loginId,
                                   string password,
                                   string databaseCopy,
                                   string databaseName,
                                   CloudStorageAccount storageAccount,
                                   SqlDatabaseBackup sqlDatabaseBackup)
        {
            try
            {
                if(sqlDatabaseBackup != null)
                {
                    InsertBackupLog(sqlDatabaseBackup, "Copy Status", string.Format("Deleting copy '{1}'...", databaseName, databaseCopy), storageAccount);
                }

                string connectionString = GetServerConnection(serverName, "master", loginId, password);
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    DropDB(conn, databaseCopy);

                    if (sqlDatabaseBackup != null)
                    {
                        InsertBackupLog(sqlDatabaseBackup, "Copy Status", string.Format("Copy '{1}' deleted.", databaseName, databaseCopy), storageAccount);
                    }
                }
            }
            catch (Exception ex)
            {
                if (sqlDatabaseBackup != null)
                {
                    InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error deleting database copy '{0}'.", databaseCopy), storageAccount, ex);
                }
            }
        }

        /// <summary>
        /// Exports databaseCopyName to a local bacpac, uploads it into container under the server
        /// and database path, keeps at most maxHistory blobs there and returns the blob URL. It
        /// returns null when the upload did not succeed or anything threw. The copy is exported,
        /// but the file and blob names use the original databaseName.
        /// </summary>
        private static string BackupToBlob(string serverName,
                                    string loginId,
                                    string password,
                                    string databaseCopyName,
                                    string databaseName,
                                    CloudStorageAccount storageAccount,
                                    string container,
                                    int maxHistory,
                                    SqlDatabaseBackup sqlDatabaseBackup)
        {
            string connectionString = GetServerConnection(serverName, "master", loginId, password);

            try
            {
                var blobClient = storageAccount.CreateCloudBlobClient();
                var blobContainer = blobClient.GetContainerReference(container);
                blobContainer.CreateIfNotExists();
                string backupUrl = null;

                #region get backup file names

                // Scratch space comes from the role's BackupLocalStorage local resource, so this
                // needs a running cloud service role environment.
                string localPath = Path.Combine(RoleEnvironment.GetLocalResource("BackupLocalStorage").RootPath, @"SQLAzureBackups\");
                Directory.CreateDirectory(localPath);
                string backupFileName = Path.Combine(localPath, databaseName + "_" + DateTime.UtcNow.ToString("yyyy-MM-dd HHmmss") + ".bacpac");

                string blobPath = Path.Combine(serverName, databaseName);
                // Blob names look like srv1/sales/<day>/sales <day time>.bacpac, with one folder
                // per UTC day. Path.Combine joins parts with backslashes on Windows, so they are
                // turned into '/' for blob paths.
                string blobFileName = Path.Combine(blobPath, DateTime.UtcNow.ToString("yyyy-MM-dd"), databaseName + " " + DateTime.UtcNow.ToString("yyyy-MM-dd HHmmss") + ".bacpac");
                blobFileName = blobFileName.Replace(@"\", @"/");

                #endregion

                var svc = new DacServices(connectionString);
                // Every DAC message and progress step is copied into the run's log.
                svc.Message += (sender, e) =>
                {
                    InsertBackupLog(sqlDatabaseBackup, "DAC Message", Convert.ToString(e.Message), storageAccount);
                };
                svc.ProgressChanged += (sender, e) =>
                {
                    InsertBackupLog(sqlDatabaseBackup, "DAC Message", $"{e.Message}: {e.Status}", storageAccount);
                    try
                    {
                        // The upload is started from inside the export when the "Exporting data
                        // from database" step reports Completed. The handler then blocks on
                        // awaiter until TransferCompleted fires, so this callback does not return
                        // before the upload ends.
                        if(e.Status == DacOperationStatus.Completed && e.Message.Equals("Exporting data from database"))
                        {
                            var blob = blobContainer.GetBlockBlobReference(blobFileName);
                            blob.Metadata["Date"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

                            using (var awaiter = new System.Threading.ManualResetEvent(false))
                            {
                                // Upload blob
                                var bt = new BlobTransferHelper();
                                bt.TransferCompleted += (sender1, e1) =>
                                {
                                    try
                                    {
                                        if (e1.Error == null)
                                        {
                                            InsertBackupLog(sqlDatabaseBackup, "Blob Status", string.Format("Backup uploaded to blob '{0}'", blob.Uri), storageAccount);
                                            // backupUrl is captured by the closure and set only
                                            // when the upload succeeds. It is the value
                                            // BackupToBlob returns.
                                            backupUrl = blob.Uri.ToString();
                                        }
                                        else
                                        {
                                            InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error uploading backup to blob '{0}'.", blob.Uri), storageAccount, e1.Error);
                                        }
                                        // The local file is deleted whether or not the upload
                                        // worked.
                                        File.Delete(backupFileName);
                                    }
                                    finally
                                    {
                                        // Set in finally, so the WaitOne below is released even if
                                        // logging or deleting the file throws.
                                        awaiter.Set();
                                    }
                                };

                                bt.UploadBlobAsync(blob, backupFileName);

                                awaiter.WaitOne();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error on backup process."), storageAccount, ex);
                    }
                };

                // Blocks until the export is done, including any upload run from the
                // ProgressChanged handler.
                svc.ExportBacpac(backupFileName, databaseCopyName);

                #region delete older backups

                try
                {
                    // Retention: lists every blob under server/database across the day folders,
                    // whether or not this run uploaded one.
                    var blobDir = blobContainer.GetDirectoryReference(blobPath);
                    List<IListBlobItem> blobs = blobDir.ListBlobs(true).ToList();
                    blobs.Sort((IListBlobItem x, IListBlobItem y) =>
                    {
                        // Paths embed the date and time in year-first order, so sorting by path
                        // puts the oldest backups first.
                        return x.Uri.PathAndQuery.CompareTo(y.Uri.PathAndQuery);
                    });

                    // Deletes from the front until maxHistory remain. With maxHistory 3 and 5
                    // blobs, the two oldest are removed; with maxHistory 0, every blob is removed,
                    // including the one just uploaded.
                    while (blobs.Count > maxHistory)
                    {
                        var del = blobs.FirstOrDefault();
                        var delBlob = (CloudBlockBlob)del;
                        delBlob.Delete();
                        blobs.Remove(del);
                    }
                }
                catch (Exception ex)
                {
                    InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error on deleting older backups."), storageAccount, ex);
                }

                #endregion

                return backupUrl;
            }
            catch (Exception ex)
            {
                InsertBackupLog(sqlDatabaseBackup, "Error", string.Format("Error on backup process."), storageAccount, ex);
            }

            return null;
        }

        /// <summary>
        /// The partition key has the same "server|database|id" shape that ListDatabaseBackupLogs
        /// queries. The RowKey is the UTC time to seven fractional digits, so rows sort by time. A
        /// null exception is stored as an empty string.
        /// </summary>
        private static void InsertBackupLog(SqlDatabaseBackup sqlDatabaseBackup, string messageCategory, string message, CloudStorageAccount storageAccount, Exception exception = null)
        {
            var model = new BackupLogEntity()
            {
                PartitionKey = string.Format("{0}|{1}|{2}", sqlDatabaseBackup.Database.Server.Name, sqlDatabaseBackup.Database.Name, sqlDatabaseBackup.Id),
                RowKey = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                Message = message,
                MessageCategory = messageCategory,
                Exception = string.Format("{0}", exception)
            };

            var context = new BackupLogEntityContext(storageAccount.CreateCloudTableClient());
            context.Upsert(model);
        }

        /// <summary>
        /// Runs one full backup. It marks the database "Backup in Progress", records a new run with
        /// a fresh GUID and a Start time, copies the database, exports the copy to blob and, in a
        /// finally block, drops the copy. Only when a URL comes back are the database and the run
        /// marked "Backup Ready". An exception marks both "Backup Error".
        /// </summary>
        public static void CopyAndBackupToBlob(string serverName,
                                   string databaseName,
                                   string loginId,
                                   string password,
                                   CloudStorageAccount storageAccount,
                                   string container,
                                   int maxHistory)
        {
            // Lowercased so the rows written here match the lowercased keys that ListDatabases,
            // ListDatabaseBackups and ListDatabaseBackupLogs query.
            serverName = serverName.ToLower();
            databaseName = databaseName.ToLower();

            // Records go through a provider built from the configured storage connection and key,
            // while log lines go to the storageAccount argument.
            var manager = new SqlDatabaseProvider(CloudStorageAccount.Parse(ConfigManager.Instance.StorageConnectionString), ConfigManager.Instance.EncryptionKey);

            // add new backup
            var database = manager.GetDatabase(serverName, databaseName);
            database.Status = "Backup in Progress";
            manager.UpsertDatabase(database);

            var databaseBackup = new SqlDatabaseBackup()
            {
                Database = database,
                Start = new DateTimeOffset(DateTime.UtcNow),
                Id = Guid.NewGuid().ToString(),
                Status = "Backup in progress"
            };
            manager.UpsertDatabaseBackup(databaseBackup);

            try
            {
                // copy database
                string databaseCopy = string.Format("{0}_Bkp_{1:yyyy_MM_dd__HH_mm_ss}_SqlStrBkp", databaseName, DateTime.UtcNow);
                // The copy is named "<db>_Bkp_<yyyy_MM_dd__HH_mm_ss>_SqlStrBkp" in UTC, the
                // pattern DropDB checks and DeleteUnfinishedSqlBackupCopies parses. When CopyDB
                // returns false or no URL comes back, the records stay "in progress" here, and
                // CloseUnfinishedSqlBackups marks them "Backup Error" after an hour.
                if (CopyDB(serverName, loginId, password, databaseName, databaseCopy, storageAccount, databaseBackup))
                {
                    // backup to blob
                    try
                    {
                        string backupUrl = BackupToBlob(serverName, loginId, password, databaseCopy, databaseName, storageAccount, container, maxHistory, databaseBackup);

                        // Re-reads the database row before marking it ready. Finish on the run and
                        // LastBackup on the database get the same instant.
                        if (!string.IsNullOrEmpty(backupUrl))
                        {
                            try
                            {
                                // update status
                                database = manager.GetDatabase(serverName, databaseName);
                                database.Status = "Backup Ready";
                                database.LastBackup = new DateTimeOffset(DateTime.UtcNow);
                                manager.UpsertDatabase(database);
                                databaseBackup.Status = database.Status;
                                databaseBackup.BackupUrl = backupUrl;
                                databaseBackup.Finish = database.LastBackup;
                                manager.UpsertDatabaseBackup(databaseBackup);
                            }
                            catch (Exception exSB)
                            {
                                InsertBackupLog(databaseBackup, "Exception", $"Error updating status.", storageAccount, exSB);
                            }
                        }
                    }
                    finally
                    {
                        // drop database copy
                        DropDB(serverName, loginId, password, databaseCopy, databaseName, storageAccount, databaseBackup);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // Reached when a step before or around the copy throws outside the inner handlers.
                // Both records get "Backup Error", and the run gets a Finish time.
                InsertBackupLog(databaseBackup, "Error", $"Error on the backup process.", storageAccount, ex);
                database = manager.GetDatabase(serverName, databaseName);
                database.Status = "Backup Error";
                manager.UpsertDatabase(database);
                databaseBackup.Status = database.Status;
                databaseBackup.Finish = new DateTimeOffset(DateTime.UtcNow);
                manager.UpsertDatabaseBackup(databaseBackup);
            }
        }

        #endregion

        /// <summary>
        /// Same lookup as FetchDatabases, but it returns the server with its password decrypted, or
        /// null when no row has this Id.
        /// </summary>
        public SqlServer GetServer(string serverId)
        {
            var context = new SqlServerEntityContext(_StorageAccount.CreateCloudTableClient());
            var serverEntity = context.GetEntity(_PartitionKey, serverId);
            if (serverEntity != null)
            {
                var server = EntityToModel(serverEntity);
                server.Password = EncryptionHelper.DecryptString(serverEntity.Password, _EncryptionKey);

                return server;
            }

            return null;
        }

        #region clean up

        /// <summary>
        /// Walks every database (ListDatabases with null) and closes each run that has a Start but
        /// no Finish and began more than an hour ago, marking it "Backup Error". Failures on one
        /// backup or one database are swallowed so the loop continues.
        /// </summary>
        public void CloseUnfinishedSqlBackups()
        {
            var now = new DateTimeOffset(DateTime.UtcNow);
            var timeout = TimeSpan.FromHours(1);
            var databases = this.ListDatabases(null);

            foreach (var db in databases)
            {
                try
                {
                    var backups = this.ListDatabaseBackups(db.Server.Name, db.Name);
                    foreach (var backup in backups)
                    {
                        try
                        {
                            // A run started at 10:00 is closed when checked at 11:05, because
                            // 11:00 is earlier than 11:05. At 10:59 it is left alone.
                            if (backup.Start.HasValue && !backup.Finish.HasValue && (backup.Start.Value.Add(timeout) < now))
                            {
                                InsertBackupLog(backup, "Error", $"Error on the backup process (Timeout).", this._StorageAccount);

                                backup.Status = "Backup Error";
                                backup.Finish = new DateTimeOffset(DateTime.UtcNow);
                                this.UpsertDatabaseBackup(backup);
                            }
                        }
                        catch
                        { }
                    }

                    // Re-lists after the updates, so the database status follows the latest run by
                    // Start, including any run just closed.
                    var dbLastBkp = this.ListDatabaseBackups(db.Server.Name, db.Name).OrderBy(b => b.Start).LastOrDefault();
                    if (dbLastBkp != null)
                    {
                        var dbToUpdate = this.GetDatabase(db.Server.Name, db.Name);
                        dbToUpdate.Status = dbLastBkp.Status;

                        this.UpsertDatabase(dbToUpdate);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// For each stored server, lists its databases and drops every backup copy whose name shows
        /// a UTC time more than an hour old. Copies with names that can't be parsed are skipped, as
        /// is a server whose lookup fails.
        /// </summary>
        public void DeleteUnfinishedSqlBackupCopies()
        {
            var now = new DateTimeOffset(DateTime.UtcNow);
            var timeout = TimeSpan.FromHours(1);
            var servers = this.ListServers();
            string tsFormat = "yyyy_MM_dd__HH_mm_ss";
            string suffix = "_SqlStrBkp";

            foreach (var s in servers)
            {
                try
                {
                    var sm = new SqlDatabaseProvider(this._StorageAccount, ConfigManager.Instance.EncryptionKey);
                    var server = sm.GetServer(s.Id);
                    // Only names that end in the copy suffix are considered. When FetchDatabases
                    // returns null for a missing server, this line throws, and the catch skips
                    // that server.
                    var dbCopies = this.FetchDatabases(s.Id).Where(d => d.Name.EndsWith(suffix));
                    foreach (var db in dbCopies)
                    {
                        try
                        {
                            // The format has 20 characters and the suffix 10, so the timestamp is
                            // the 20 characters starting 30 from the end. A shorter name throws
                            // and is skipped.
                            string ts = db.Name.Substring(db.Name.Length - tsFormat.Length - suffix.Length, tsFormat.Length);
                            // Parsed with a zero offset, because CopyAndBackupToBlob builds the
                            // name from DateTime.UtcNow.
                            DateTimeOffset tsDT = new DateTimeOffset(DateTime.ParseExact(ts, tsFormat, System.Globalization.CultureInfo.InvariantCulture), TimeSpan.FromHours(0));
                            if (tsDT.Add(timeout) < now)
                            {
                                // The null run and account mean DropDB logs nothing, and DropDB's
                                // name check still applies.
                                DropDB(server.Name, server.User, server.Password, db.Name, null, null, null);
                            }
                        }
                        catch
                        { }
                    }
                }
                catch
                { }
            }
        }

        #endregion
    }
}
