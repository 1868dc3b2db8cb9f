/*
 * Wraps the generated BackupService proxy in task-returning methods for the client views. Every
 * public method hands Call three pieces: how to subscribe to the proxy's completed event, how to
 * start the operation, and how to turn the event arguments into a result. Call builds a new proxy
 * with the current User and Password, completes a TaskCompletionSource from that event, then
 * closes the proxy. The list and URL methods fault their task when the service call fails. Save,
 * delete and authenticate report failure as false instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using BackupContracts.Sql;
using Silverlight.BackupServiceReference;
using Tasks = BackupContracts.Tasks;

namespace Silverlight.DataSources
{
    /// <summary>
    /// The client's access to BackupService: each call goes through the generated proxy, with the
    /// signed-in user's credentials, and ends in a task.
    /// </summary>
    public class BackupServiceDataSource
    {
        /// <summary>
        /// Created once, when the class is first used; the private constructor leaves Instance as
        /// the only object.
        /// </summary>
        private static readonly BackupServiceDataSource _Instance = new BackupServiceDataSource();

        private BackupServiceDataSource()
        {
        }

        public static BackupServiceDataSource Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Read by Call each time it builds a proxy, so new credentials affect only later calls.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        public Task<bool> AuthenticateAsync()
        {
            // The short circuit keeps Result from being read on a failed call, so an error gives
            // false rather than a faulted task.
            return Call<CheckCredentialsCompletedEventArgs, bool>((c, h) => c.CheckCredentialsCompleted += h, c => c.CheckCredentialsAsync(), e => e.Error == null && e.Result);
        }

        #region Sql Servers

        public Task<ObservableCollection<SqlServer>> ListAllServersAsync()
        {
            // Reading Result on a failed or cancelled call throws, and Call turns that into a
            // faulted task.
            return Call<ListSqlServersCompletedEventArgs, ObservableCollection<SqlServer>>((c, h) => c.ListSqlServersCompleted += h, c => c.ListSqlServersAsync(), e => e.Result);
        }

        public Task<bool> SaveSqlServerAsync(SqlServer sqlServer)
        {
            // Success means only that no error came back, so this task never faults from a service
            // error.
            return Call<AsyncCompletedEventArgs, bool>((c, h) => c.UpsertSqlServerCompleted += h, c => c.UpsertSqlServerAsync(sqlServer), e => e.Error == null);
        }

        public Task<bool> RemoveSqlServerAsync(SqlServer sqlServer)
        {
            // Only the server's Id is sent to the service.
            return Call<AsyncCompletedEventArgs, bool>((c, h) => c.DeleteSqlServerCompleted += h, c => c.DeleteSqlServerAsync(sqlServer.Id), e => e.Error == null);
        }

        public Task<ObservableCollection<SqlDatabase>> ListAllSqlDatabases(string serverId)
        {
            return Call<ListSqlDatabasesCompletedEventArgs, ObservableCollection<SqlDatabase>>((c, h) => c.ListSqlDatabasesCompleted += h, c => c.ListSqlDatabasesAsync(serverId), e => e.Result);
        }

        #endregion

        #region Databases and Backups

        public Task<ObservableCollection<SqlDatabase>> ListAllDatabasesAsync()
        {
            return Call<ListDatabasesCompletedEventArgs, ObservableCollection<SqlDatabase>>((c, h) => c.ListDatabasesCompleted += h, c => c.ListDatabasesAsync(null), e => e.Result);
        }

        public Task<ObservableCollection<SqlDatabaseBackup>> ListAllDatabaseBackupsAsync(string serverName, string databaseName)
        {
            return Call<ListDatabaseBackupsCompletedEventArgs, ObservableCollection<SqlDatabaseBackup>>((c, h) => c.ListDatabaseBackupsCompleted += h, c => c.ListDatabaseBackupsAsync(serverName, databaseName), e => e.Result);
        }

        public Task<ObservableCollection<SqlDatabaseBackupLog>> ListAllDatabaseBackupLogsAsync(string serverName, string databaseName, string backupId)
        {
            return Call<ListDatabaseBackupLogsCompletedEventArgs, ObservableCollection<SqlDatabaseBackupLog>>((c, h) => c.ListDatabaseBackupLogsCompleted += h, c => c.ListDatabaseBackupLogsAsync(serverName, databaseName, backupId), e => e.Result);
        }

        public Task<string> GetPublicBlobUrl(string blobUrl)
        {
            return Call<GetPublicBlobUrlCompletedEventArgs, string>((c, h) => c.GetPublicBlobUrlCompleted += h, c => c.GetPublicBlobUrlAsync(blobUrl), e => e.Result);
        }

        #endregion

        #region Tasks

        public Task<ObservableCollection<Tasks.Task>> ListAllTasksAsync()
        {
            return Call<ListTasksCompletedEventArgs, ObservableCollection<Tasks.Task>>((c, h) => c.ListTasksCompleted += h, c => c.ListTasksAsync(), e => e.Result);
        }

        public Task<bool> SaveTaskAsync(Tasks.Task task)
        {
            return Call<AsyncCompletedEventArgs, bool>((c, h) => c.UpsertTaskCompleted += h, c => c.UpsertTaskAsync(task), e => e.Error == null);
        }

        public Task<bool> DeleteTaskAsync(Tasks.Task task)
        {
            // Only the task's Id is sent to the service.
            return Call<AsyncCompletedEventArgs, bool>((c, h) => c.DeleteTaskCompleted += h, c => c.DeleteTaskAsync(task.Id), e => e.Error == null);
        }

        #endregion

        /// <summary>
        /// Starts one call on a new proxy and completes with what result makes of its completed event;
        /// a result that reads a failed call's Result fails the task.
        /// </summary>
        private Task<T> Call<TArgs, T>(Action<BackupServiceClient, EventHandler<TArgs>> subscribe, Action<BackupServiceClient> invoke, Func<TArgs, T> result)
            where TArgs : AsyncCompletedEventArgs
        {
            // Turns the proxy's event-based completion into a task the caller can await.
            var completion = new TaskCompletionSource<T>();
            // A new proxy per call keeps each handler tied to one operation, so completions of
            // different calls cannot be confused.
            var client = new BackupServiceClient();
            client.ClientCredentials.UserName.UserName = User;
            client.ClientCredentials.UserName.Password = Password;
            // Subscribing before invoke ensures the completed event never fires with no handler
            // attached.
            subscribe(client, (sender, e) =>
            {
                try
                {
                    // If result throws, for example by reading Result after an error, the task
                    // faults with that exception instead.
                    completion.SetResult(result(e));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
                // The proxy is closed once the task is settled, whether the call succeeded or
                // failed.
                client.CloseAsync();
            });
            invoke(client);
            return completion.Task;
        }
    }
}
