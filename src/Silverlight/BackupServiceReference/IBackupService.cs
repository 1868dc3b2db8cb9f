namespace Silverlight.BackupServiceReference
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using BackupContracts.Tasks;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="BackupServiceReference.IBackupService")]
    public interface IBackupService
    {

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/CheckCredentials", ReplyAction="http://tempuri.org/IBackupService/CheckCredentialsResponse")]
        System.IAsyncResult BeginCheckCredentials(AsyncCallback callback, object asyncState);

        bool EndCheckCredentials(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/UpsertSqlServer", ReplyAction="http://tempuri.org/IBackupService/UpsertSqlServerResponse")]
        System.IAsyncResult BeginUpsertSqlServer(BackupContracts.Sql.SqlServer sqlServer, AsyncCallback callback, object asyncState);

        void EndUpsertSqlServer(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/DeleteSqlServer", ReplyAction="http://tempuri.org/IBackupService/DeleteSqlServerResponse")]
        System.IAsyncResult BeginDeleteSqlServer(string serverId, AsyncCallback callback, object asyncState);

        void EndDeleteSqlServer(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListSqlServers", ReplyAction="http://tempuri.org/IBackupService/ListSqlServersResponse")]
        System.IAsyncResult BeginListSqlServers(AsyncCallback callback, object asyncState);

        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer> EndListSqlServers(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListDatabaseBackups", ReplyAction="http://tempuri.org/IBackupService/ListDatabaseBackupsResponse")]
        System.IAsyncResult BeginListDatabaseBackups(string serverName, string databaseName, AsyncCallback callback, object asyncState);

        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup> EndListDatabaseBackups(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListDatabaseBackupLogs", ReplyAction="http://tempuri.org/IBackupService/ListDatabaseBackupLogsResponse")]
        System.IAsyncResult BeginListDatabaseBackupLogs(string serverName, string databaseName, string backupId, AsyncCallback callback, object asyncState);

        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog> EndListDatabaseBackupLogs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListDatabases", ReplyAction="http://tempuri.org/IBackupService/ListDatabasesResponse")]
        System.IAsyncResult BeginListDatabases(string serverName, AsyncCallback callback, object asyncState);

        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> EndListDatabases(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/GetPublicBlobUrl", ReplyAction="http://tempuri.org/IBackupService/GetPublicBlobUrlResponse")]
        System.IAsyncResult BeginGetPublicBlobUrl(string blobUrl, AsyncCallback callback, object asyncState);

        string EndGetPublicBlobUrl(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListSqlDatabases", ReplyAction="http://tempuri.org/IBackupService/ListSqlDatabasesResponse")]
        System.IAsyncResult BeginListSqlDatabases(string serverId, AsyncCallback callback, object asyncState);

        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> EndListSqlDatabases(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/UpsertTask", ReplyAction="http://tempuri.org/IBackupService/UpsertTaskResponse")]
        System.IAsyncResult BeginUpsertTask(BackupContracts.Tasks.Task task, AsyncCallback callback, object asyncState);

        void EndUpsertTask(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/DeleteTask", ReplyAction="http://tempuri.org/IBackupService/DeleteTaskResponse")]
        System.IAsyncResult BeginDeleteTask(string taskId, AsyncCallback callback, object asyncState);

        void EndDeleteTask(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/ListTasks", ReplyAction="http://tempuri.org/IBackupService/ListTasksResponse")]
        System.IAsyncResult BeginListTasks(AsyncCallback callback, object asyncState);

        ObservableCollection<Task> EndListTasks(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IBackupService/CopyAndBackupToBlob", ReplyAction="http://tempuri.org/IBackupService/CopyAndBackupToBlobResponse")]
        System.IAsyncResult BeginCopyAndBackupToBlob(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory, AsyncCallback callback, object asyncState);

        void EndCopyAndBackupToBlob(System.IAsyncResult result);
    }
}
