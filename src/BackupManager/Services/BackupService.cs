/*
 * Exposes the backup service operations for SQL servers, databases, backups, tasks and blob links
 * by handing each call to SqlDatabaseProvider or TaskProvider. Each call parses the configured
 * storage connection string and builds a new provider, so no state is kept between calls. SQL
 * operations also pass the configured encryption key to their provider. ListTasks joins stored
 * tasks with the server list, and GetPublicBlobUrl turns a blob address into a read-only link that
 * expires after 30 minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using BackupContracts.Services;
using BackupContracts.Sql;
using BackupManager.Configuration;
using BackupManager.Sql;
using BackupManager.Tasks;
using BackupManager.Storage;
using BackupContracts.Tasks;
using BackupManager.Sql.Data;

namespace BackupManager.Services
{
    public class BackupService : IBackupService
    {
        #region Sql Servers

        /// <summary>
        /// Builds a provider from the configured storage account and encryption key; the other SQL
        /// server and database operations below follow the same pattern.
        /// </summary>
        public void UpsertSqlServer(SqlServer sqlServer)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            provider.UpsertServer(sqlServer);
        }

        public void DeleteSqlServer(string serverId)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            provider.DeleteServer(serverId);
        }



        public List<SqlServer> ListSqlServers()
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            return provider.ListServers();
        }

        public List<SqlDatabase> ListSqlDatabases(string serverId)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            return provider.FetchDatabases(serverId);
        }

        #endregion

        private string GetEncryptionKey()
        {
            return ConfigManager.Instance.EncryptionKey;
        }

        /// <summary>
        /// CloudStorageAccount.Parse throws when the configured connection string is null or
        /// malformed, so any operation that uses it fails before it reaches a provider.
        /// </summary>
        private CloudStorageAccount GetStorageAccount()
        {
            return CloudStorageAccount.Parse(ConfigManager.Instance.StorageConnectionString);
        }

        public void UpsertTask(BackupContracts.Tasks.Task task)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            TaskProvider provider = new TaskProvider(storageAccount);

            provider.UpsertTask(task);
        }

        public void DeleteTask(string taskId)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            TaskProvider provider = new TaskProvider(storageAccount);

            provider.DeleteTask(taskId);
        }

        /// <summary>
        /// The server list is loaded at most once per call, and only when some SQL backup action
        /// has a database; tasks with no actions, or with no such databases, never read the server
        /// table.
        /// </summary>
        public List<Task> ListTasks()
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            TaskProvider provider = new TaskProvider(storageAccount);

            List<Task> tasks = provider.ListTasks();

            // Fill sql database and server information
            List<SqlServer> sqlServers = null;
            foreach (var task in tasks)
            {
                if (task.Actions != null)
                {
                    foreach (var action in task.Actions.OfType<SqlBackupTaskAction>())
                    {
                        if (action.Database != null)
                        {
                            if (sqlServers == null)
                            {
                                string key = GetEncryptionKey();
                                SqlDatabaseProvider sqlProvider = new SqlDatabaseProvider(storageAccount, key);
                                sqlServers = sqlProvider.ListServers();
                            }

                            // Matches on the database's ServerId; when no stored server has that
                            // id, Server is set to null rather than left unchanged.
                            action.Database.Server = sqlServers.FirstOrDefault(s => s.Id.Equals(action.Database.ServerId));
                        }
                    }
                }
            }

            return tasks;
        }

        #region Sql Databases

        public void CopyAndBackupToBlob(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory)
        {
            // Uses the caller's account name and key instead of the configured connection string;
            // the true argument makes the account use HTTPS endpoints.
            var account = new CloudStorageAccount(new Microsoft.WindowsAzure.Storage.Auth.StorageCredentials(storageAccount, storageKey), true);
            SqlDatabaseProvider.CopyAndBackupToBlob(serverName, databaseName, loginId, password, account, container, maxHistory);
        }

        /// <summary>
        /// Performs no check of its own and returns true on every call.
        /// </summary>
        public bool CheckCredentials()
        {
            return true;
        }

        public List<SqlDatabaseBackup> ListDatabaseBackups(string serverName, string databaseName)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            return provider.ListDatabaseBackups(serverName, databaseName);
        }

        public List<SqlDatabase> ListDatabases(string serverName)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            return provider.ListDatabases(serverName);
        }

        public List<SqlDatabaseBackupLog> ListDatabaseBackupLogs(string serverName, string databaseName, string backupId)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            string key = GetEncryptionKey();
            SqlDatabaseProvider provider = new SqlDatabaseProvider(storageAccount, key);

            return provider.ListDatabaseBackupLogs(serverName, databaseName, backupId);

        }
        #endregion

        #region Azure Storage Blobs

        public string GetPublicBlobUrl(string blobUrl)
        {
            CloudStorageAccount storageAccount = GetStorageAccount();
            var blobClient = storageAccount.CreateCloudBlobClient();

            // Queries the storage service for the blob at that address, so the call throws when
            // the configured account cannot find it.
            var p = blobClient.GetBlobReferenceFromServer(new Uri(blobUrl));
            // The signature is a query string appended to the given URL and grants read access
            // only until 30 minutes after the call: a call at 10:00 gives a link valid until
            // 10:30.
            return blobUrl + p.GetSharedAccessSignature(new Microsoft.WindowsAzure.Storage.Blob.SharedAccessBlobPolicy() { SharedAccessExpiryTime = DateTime.Now.AddMinutes(30), Permissions = Microsoft.WindowsAzure.Storage.Blob.SharedAccessBlobPermissions.Read });
        }

        #endregion
    }
}
