/*
 * A WCF service contract that clients call to register SQL servers and backup tasks, browse
 * databases, backups and backup logs, and start a database copy-and-backup to blob storage. Each
 * member is an operation contract, so its parameters and results are serialized per call.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BackupContracts.Sql;
using BackupContracts.Tasks;

namespace BackupContracts.Services
{
    [ServiceContract]
    public interface IBackupService
    {
        [OperationContract]
        bool CheckCredentials();

        [OperationContract]
        void UpsertSqlServer(SqlServer sqlServer);

        [OperationContract]
        void DeleteSqlServer(string serverId);

        [OperationContract]
        List<SqlServer> ListSqlServers();

        [OperationContract]
        List<SqlDatabaseBackup> ListDatabaseBackups(string serverName, string databaseName);

        [OperationContract]
        List<SqlDatabaseBackupLog> ListDatabaseBackupLogs(string serverName, string databaseName, string backupId);
        
        [OperationContract]
        List<SqlDatabase> ListDatabases(string serverName);

        [OperationContract]
        string GetPublicBlobUrl(string blobUrl);

        /// <summary>
        /// This one is keyed by server id, while ListDatabases takes a server name; both return
        /// SqlDatabase lists.
        /// </summary>
        [OperationContract]
        List<SqlDatabase> ListSqlDatabases(string serverId);

        [OperationContract]
        void UpsertTask(Task task);

        [OperationContract]
        void DeleteTask(string taskId);

        [OperationContract]
        List<Task> ListTasks();

        /// <summary>
        /// The storage account, key and container name the blob target, and the login and password
        /// are sent as plain string parameters.
        /// </summary>
        [OperationContract]
        void CopyAndBackupToBlob(
            string serverName,
            string databaseName,
            string loginId,
            string password,
            string storageAccount,
            string storageKey,
            string container,
            int maxHistory);
    }
}
