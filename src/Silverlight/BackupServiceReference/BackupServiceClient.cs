namespace Silverlight.BackupServiceReference {
    using System.Net;
    using System.Threading.Tasks;
    using System.ServiceModel.Channels;
    using System.ServiceModel;
    using System.ComponentModel;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BackupServiceClient : System.ServiceModel.ClientBase<IBackupService>, IBackupService {
        
        private BeginOperationDelegate onBeginCheckCredentialsDelegate;
        
        private EndOperationDelegate onEndCheckCredentialsDelegate;
        
        private System.Threading.SendOrPostCallback onCheckCredentialsCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpsertSqlServerDelegate;
        
        private EndOperationDelegate onEndUpsertSqlServerDelegate;
        
        private System.Threading.SendOrPostCallback onUpsertSqlServerCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteSqlServerDelegate;
        
        private EndOperationDelegate onEndDeleteSqlServerDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteSqlServerCompletedDelegate;
        
        private BeginOperationDelegate onBeginListSqlServersDelegate;
        
        private EndOperationDelegate onEndListSqlServersDelegate;
        
        private System.Threading.SendOrPostCallback onListSqlServersCompletedDelegate;
        
        private BeginOperationDelegate onBeginListDatabaseBackupsDelegate;
        
        private EndOperationDelegate onEndListDatabaseBackupsDelegate;
        
        private System.Threading.SendOrPostCallback onListDatabaseBackupsCompletedDelegate;
        
        private BeginOperationDelegate onBeginListDatabaseBackupLogsDelegate;
        
        private EndOperationDelegate onEndListDatabaseBackupLogsDelegate;
        
        private System.Threading.SendOrPostCallback onListDatabaseBackupLogsCompletedDelegate;
        
        private BeginOperationDelegate onBeginListDatabasesDelegate;
        
        private EndOperationDelegate onEndListDatabasesDelegate;
        
        private System.Threading.SendOrPostCallback onListDatabasesCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetPublicBlobUrlDelegate;
        
        private EndOperationDelegate onEndGetPublicBlobUrlDelegate;
        
        private System.Threading.SendOrPostCallback onGetPublicBlobUrlCompletedDelegate;
        
        private BeginOperationDelegate onBeginListSqlDatabasesDelegate;
        
        private EndOperationDelegate onEndListSqlDatabasesDelegate;
        
        private System.Threading.SendOrPostCallback onListSqlDatabasesCompletedDelegate;
        
        private BeginOperationDelegate onBeginUpsertTaskDelegate;
        
        private EndOperationDelegate onEndUpsertTaskDelegate;
        
        private System.Threading.SendOrPostCallback onUpsertTaskCompletedDelegate;
        
        private BeginOperationDelegate onBeginDeleteTaskDelegate;
        
        private EndOperationDelegate onEndDeleteTaskDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteTaskCompletedDelegate;
        
        private BeginOperationDelegate onBeginListTasksDelegate;
        
        private EndOperationDelegate onEndListTasksDelegate;
        
        private System.Threading.SendOrPostCallback onListTasksCompletedDelegate;
        
        private BeginOperationDelegate onBeginCopyAndBackupToBlobDelegate;
        
        private EndOperationDelegate onEndCopyAndBackupToBlobDelegate;
        
        private System.Threading.SendOrPostCallback onCopyAndBackupToBlobCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public BackupServiceClient() {
        }
        
        public BackupServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public BackupServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BackupServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public BackupServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an" +
                            " HttpCookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<CheckCredentialsCompletedEventArgs> CheckCredentialsCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> UpsertSqlServerCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteSqlServerCompleted;
        
        public event System.EventHandler<ListSqlServersCompletedEventArgs> ListSqlServersCompleted;
        
        public event System.EventHandler<ListDatabaseBackupsCompletedEventArgs> ListDatabaseBackupsCompleted;
        
        public event System.EventHandler<ListDatabaseBackupLogsCompletedEventArgs> ListDatabaseBackupLogsCompleted;
        
        public event System.EventHandler<ListDatabasesCompletedEventArgs> ListDatabasesCompleted;
        
        public event System.EventHandler<GetPublicBlobUrlCompletedEventArgs> GetPublicBlobUrlCompleted;
        
        public event System.EventHandler<ListSqlDatabasesCompletedEventArgs> ListSqlDatabasesCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> UpsertTaskCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DeleteTaskCompleted;
        
        public event System.EventHandler<ListTasksCompletedEventArgs> ListTasksCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CopyAndBackupToBlobCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginCheckCredentials(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckCredentials(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IBackupService.EndCheckCredentials(System.IAsyncResult result) {
            return base.Channel.EndCheckCredentials(result);
        }
        
        private System.IAsyncResult OnBeginCheckCredentials(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IBackupService)(this)).BeginCheckCredentials(callback, asyncState);
        }
        
        private object[] OnEndCheckCredentials(System.IAsyncResult result) {
            bool retVal = ((IBackupService)(this)).EndCheckCredentials(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckCredentialsCompleted(object state) {
            if ((this.CheckCredentialsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CheckCredentialsCompleted(this, new CheckCredentialsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CheckCredentialsAsync() {
            this.CheckCredentialsAsync(null);
        }
        
        public void CheckCredentialsAsync(object userState) {
            if ((this.onBeginCheckCredentialsDelegate == null)) {
                this.onBeginCheckCredentialsDelegate = new BeginOperationDelegate(this.OnBeginCheckCredentials);
            }
            if ((this.onEndCheckCredentialsDelegate == null)) {
                this.onEndCheckCredentialsDelegate = new EndOperationDelegate(this.OnEndCheckCredentials);
            }
            if ((this.onCheckCredentialsCompletedDelegate == null)) {
                this.onCheckCredentialsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckCredentialsCompleted);
            }
            base.InvokeAsync(this.onBeginCheckCredentialsDelegate, null, this.onEndCheckCredentialsDelegate, this.onCheckCredentialsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginUpsertSqlServer(BackupContracts.Sql.SqlServer sqlServer, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpsertSqlServer(sqlServer, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IBackupService.EndUpsertSqlServer(System.IAsyncResult result) {
            base.Channel.EndUpsertSqlServer(result);
        }
        
        private System.IAsyncResult OnBeginUpsertSqlServer(object[] inValues, System.AsyncCallback callback, object asyncState) {
            BackupContracts.Sql.SqlServer sqlServer = ((BackupContracts.Sql.SqlServer)(inValues[0]));
            return ((IBackupService)(this)).BeginUpsertSqlServer(sqlServer, callback, asyncState);
        }
        
        private object[] OnEndUpsertSqlServer(System.IAsyncResult result) {
            ((IBackupService)(this)).EndUpsertSqlServer(result);
            return null;
        }
        
        private void OnUpsertSqlServerCompleted(object state) {
            if ((this.UpsertSqlServerCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpsertSqlServerCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpsertSqlServerAsync(BackupContracts.Sql.SqlServer sqlServer) {
            this.UpsertSqlServerAsync(sqlServer, null);
        }
        
        public void UpsertSqlServerAsync(BackupContracts.Sql.SqlServer sqlServer, object userState) {
            if ((this.onBeginUpsertSqlServerDelegate == null)) {
                this.onBeginUpsertSqlServerDelegate = new BeginOperationDelegate(this.OnBeginUpsertSqlServer);
            }
            if ((this.onEndUpsertSqlServerDelegate == null)) {
                this.onEndUpsertSqlServerDelegate = new EndOperationDelegate(this.OnEndUpsertSqlServer);
            }
            if ((this.onUpsertSqlServerCompletedDelegate == null)) {
                this.onUpsertSqlServerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpsertSqlServerCompleted);
            }
            base.InvokeAsync(this.onBeginUpsertSqlServerDelegate, new object[] {
                        sqlServer}, this.onEndUpsertSqlServerDelegate, this.onUpsertSqlServerCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginDeleteSqlServer(string serverId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteSqlServer(serverId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IBackupService.EndDeleteSqlServer(System.IAsyncResult result) {
            base.Channel.EndDeleteSqlServer(result);
        }
        
        private System.IAsyncResult OnBeginDeleteSqlServer(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverId = ((string)(inValues[0]));
            return ((IBackupService)(this)).BeginDeleteSqlServer(serverId, callback, asyncState);
        }
        
        private object[] OnEndDeleteSqlServer(System.IAsyncResult result) {
            ((IBackupService)(this)).EndDeleteSqlServer(result);
            return null;
        }
        
        private void OnDeleteSqlServerCompleted(object state) {
            if ((this.DeleteSqlServerCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteSqlServerCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteSqlServerAsync(string serverId) {
            this.DeleteSqlServerAsync(serverId, null);
        }
        
        public void DeleteSqlServerAsync(string serverId, object userState) {
            if ((this.onBeginDeleteSqlServerDelegate == null)) {
                this.onBeginDeleteSqlServerDelegate = new BeginOperationDelegate(this.OnBeginDeleteSqlServer);
            }
            if ((this.onEndDeleteSqlServerDelegate == null)) {
                this.onEndDeleteSqlServerDelegate = new EndOperationDelegate(this.OnEndDeleteSqlServer);
            }
            if ((this.onDeleteSqlServerCompletedDelegate == null)) {
                this.onDeleteSqlServerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteSqlServerCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteSqlServerDelegate, new object[] {
                        serverId}, this.onEndDeleteSqlServerDelegate, this.onDeleteSqlServerCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListSqlServers(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListSqlServers(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer> IBackupService.EndListSqlServers(System.IAsyncResult result) {
            return base.Channel.EndListSqlServers(result);
        }
        
        private System.IAsyncResult OnBeginListSqlServers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IBackupService)(this)).BeginListSqlServers(callback, asyncState);
        }
        
        private object[] OnEndListSqlServers(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer> retVal = ((IBackupService)(this)).EndListSqlServers(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListSqlServersCompleted(object state) {
            if ((this.ListSqlServersCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListSqlServersCompleted(this, new ListSqlServersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListSqlServersAsync() {
            this.ListSqlServersAsync(null);
        }
        
        public void ListSqlServersAsync(object userState) {
            if ((this.onBeginListSqlServersDelegate == null)) {
                this.onBeginListSqlServersDelegate = new BeginOperationDelegate(this.OnBeginListSqlServers);
            }
            if ((this.onEndListSqlServersDelegate == null)) {
                this.onEndListSqlServersDelegate = new EndOperationDelegate(this.OnEndListSqlServers);
            }
            if ((this.onListSqlServersCompletedDelegate == null)) {
                this.onListSqlServersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListSqlServersCompleted);
            }
            base.InvokeAsync(this.onBeginListSqlServersDelegate, null, this.onEndListSqlServersDelegate, this.onListSqlServersCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListDatabaseBackups(string serverName, string databaseName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListDatabaseBackups(serverName, databaseName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup> IBackupService.EndListDatabaseBackups(System.IAsyncResult result) {
            return base.Channel.EndListDatabaseBackups(result);
        }
        
        private System.IAsyncResult OnBeginListDatabaseBackups(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverName = ((string)(inValues[0]));
            string databaseName = ((string)(inValues[1]));
            return ((IBackupService)(this)).BeginListDatabaseBackups(serverName, databaseName, callback, asyncState);
        }
        
        private object[] OnEndListDatabaseBackups(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup> retVal = ((IBackupService)(this)).EndListDatabaseBackups(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListDatabaseBackupsCompleted(object state) {
            if ((this.ListDatabaseBackupsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListDatabaseBackupsCompleted(this, new ListDatabaseBackupsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListDatabaseBackupsAsync(string serverName, string databaseName) {
            this.ListDatabaseBackupsAsync(serverName, databaseName, null);
        }
        
        public void ListDatabaseBackupsAsync(string serverName, string databaseName, object userState) {
            if ((this.onBeginListDatabaseBackupsDelegate == null)) {
                this.onBeginListDatabaseBackupsDelegate = new BeginOperationDelegate(this.OnBeginListDatabaseBackups);
            }
            if ((this.onEndListDatabaseBackupsDelegate == null)) {
                this.onEndListDatabaseBackupsDelegate = new EndOperationDelegate(this.OnEndListDatabaseBackups);
            }
            if ((this.onListDatabaseBackupsCompletedDelegate == null)) {
                this.onListDatabaseBackupsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListDatabaseBackupsCompleted);
            }
            base.InvokeAsync(this.onBeginListDatabaseBackupsDelegate, new object[] {
                        serverName,
                        databaseName}, this.onEndListDatabaseBackupsDelegate, this.onListDatabaseBackupsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListDatabaseBackupLogs(string serverName, string databaseName, string backupId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListDatabaseBackupLogs(serverName, databaseName, backupId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog> IBackupService.EndListDatabaseBackupLogs(System.IAsyncResult result) {
            return base.Channel.EndListDatabaseBackupLogs(result);
        }
        
        private System.IAsyncResult OnBeginListDatabaseBackupLogs(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverName = ((string)(inValues[0]));
            string databaseName = ((string)(inValues[1]));
            string backupId = ((string)(inValues[2]));
            return ((IBackupService)(this)).BeginListDatabaseBackupLogs(serverName, databaseName, backupId, callback, asyncState);
        }
        
        private object[] OnEndListDatabaseBackupLogs(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog> retVal = ((IBackupService)(this)).EndListDatabaseBackupLogs(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListDatabaseBackupLogsCompleted(object state) {
            if ((this.ListDatabaseBackupLogsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListDatabaseBackupLogsCompleted(this, new ListDatabaseBackupLogsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListDatabaseBackupLogsAsync(string serverName, string databaseName, string backupId) {
            this.ListDatabaseBackupLogsAsync(serverName, databaseName, backupId, null);
        }
        
        public void ListDatabaseBackupLogsAsync(string serverName, string databaseName, string backupId, object userState) {
            if ((this.onBeginListDatabaseBackupLogsDelegate == null)) {
                this.onBeginListDatabaseBackupLogsDelegate = new BeginOperationDelegate(this.OnBeginListDatabaseBackupLogs);
            }
            if ((this.onEndListDatabaseBackupLogsDelegate == null)) {
                this.onEndListDatabaseBackupLogsDelegate = new EndOperationDelegate(this.OnEndListDatabaseBackupLogs);
            }
            if ((this.onListDatabaseBackupLogsCompletedDelegate == null)) {
                this.onListDatabaseBackupLogsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListDatabaseBackupLogsCompleted);
            }
            base.InvokeAsync(this.onBeginListDatabaseBackupLogsDelegate, new object[] {
                        serverName,
                        databaseName,
                        backupId}, this.onEndListDatabaseBackupLogsDelegate, this.onListDatabaseBackupLogsCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListDatabases(string serverName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListDatabases(serverName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> IBackupService.EndListDatabases(System.IAsyncResult result) {
            return base.Channel.EndListDatabases(result);
        }
        
        private System.IAsyncResult OnBeginListDatabases(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverName = ((string)(inValues[0]));
            return ((IBackupService)(this)).BeginListDatabases(serverName, callback, asyncState);
        }
        
        private object[] OnEndListDatabases(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> retVal = ((IBackupService)(this)).EndListDatabases(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListDatabasesCompleted(object state) {
            if ((this.ListDatabasesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListDatabasesCompleted(this, new ListDatabasesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListDatabasesAsync(string serverName) {
            this.ListDatabasesAsync(serverName, null);
        }
        
        public void ListDatabasesAsync(string serverName, object userState) {
            if ((this.onBeginListDatabasesDelegate == null)) {
                this.onBeginListDatabasesDelegate = new BeginOperationDelegate(this.OnBeginListDatabases);
            }
            if ((this.onEndListDatabasesDelegate == null)) {
                this.onEndListDatabasesDelegate = new EndOperationDelegate(this.OnEndListDatabases);
            }
            if ((this.onListDatabasesCompletedDelegate == null)) {
                this.onListDatabasesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListDatabasesCompleted);
            }
            base.InvokeAsync(this.onBeginListDatabasesDelegate, new object[] {
                        serverName}, this.onEndListDatabasesDelegate, this.onListDatabasesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginGetPublicBlobUrl(string blobUrl, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPublicBlobUrl(blobUrl, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IBackupService.EndGetPublicBlobUrl(System.IAsyncResult result) {
            return base.Channel.EndGetPublicBlobUrl(result);
        }
        
        private System.IAsyncResult OnBeginGetPublicBlobUrl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string blobUrl = ((string)(inValues[0]));
            return ((IBackupService)(this)).BeginGetPublicBlobUrl(blobUrl, callback, asyncState);
        }
        
        private object[] OnEndGetPublicBlobUrl(System.IAsyncResult result) {
            string retVal = ((IBackupService)(this)).EndGetPublicBlobUrl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetPublicBlobUrlCompleted(object state) {
            if ((this.GetPublicBlobUrlCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetPublicBlobUrlCompleted(this, new GetPublicBlobUrlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetPublicBlobUrlAsync(string blobUrl) {
            this.GetPublicBlobUrlAsync(blobUrl, null);
        }
        
        public void GetPublicBlobUrlAsync(string blobUrl, object userState) {
            if ((this.onBeginGetPublicBlobUrlDelegate == null)) {
                this.onBeginGetPublicBlobUrlDelegate = new BeginOperationDelegate(this.OnBeginGetPublicBlobUrl);
            }
            if ((this.onEndGetPublicBlobUrlDelegate == null)) {
                this.onEndGetPublicBlobUrlDelegate = new EndOperationDelegate(this.OnEndGetPublicBlobUrl);
            }
            if ((this.onGetPublicBlobUrlCompletedDelegate == null)) {
                this.onGetPublicBlobUrlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPublicBlobUrlCompleted);
            }
            base.InvokeAsync(this.onBeginGetPublicBlobUrlDelegate, new object[] {
                        blobUrl}, this.onEndGetPublicBlobUrlDelegate, this.onGetPublicBlobUrlCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListSqlDatabases(string serverId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListSqlDatabases(serverId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> IBackupService.EndListSqlDatabases(System.IAsyncResult result) {
            return base.Channel.EndListSqlDatabases(result);
        }
        
        private System.IAsyncResult OnBeginListSqlDatabases(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverId = ((string)(inValues[0]));
            return ((IBackupService)(this)).BeginListSqlDatabases(serverId, callback, asyncState);
        }
        
        private object[] OnEndListSqlDatabases(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> retVal = ((IBackupService)(this)).EndListSqlDatabases(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListSqlDatabasesCompleted(object state) {
            if ((this.ListSqlDatabasesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListSqlDatabasesCompleted(this, new ListSqlDatabasesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListSqlDatabasesAsync(string serverId) {
            this.ListSqlDatabasesAsync(serverId, null);
        }
        
        public void ListSqlDatabasesAsync(string serverId, object userState) {
            if ((this.onBeginListSqlDatabasesDelegate == null)) {
                this.onBeginListSqlDatabasesDelegate = new BeginOperationDelegate(this.OnBeginListSqlDatabases);
            }
            if ((this.onEndListSqlDatabasesDelegate == null)) {
                this.onEndListSqlDatabasesDelegate = new EndOperationDelegate(this.OnEndListSqlDatabases);
            }
            if ((this.onListSqlDatabasesCompletedDelegate == null)) {
                this.onListSqlDatabasesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListSqlDatabasesCompleted);
            }
            base.InvokeAsync(this.onBeginListSqlDatabasesDelegate, new object[] {
                        serverId}, this.onEndListSqlDatabasesDelegate, this.onListSqlDatabasesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginUpsertTask(BackupContracts.Tasks.Task task, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpsertTask(task, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IBackupService.EndUpsertTask(System.IAsyncResult result) {
            base.Channel.EndUpsertTask(result);
        }
        
        private System.IAsyncResult OnBeginUpsertTask(object[] inValues, System.AsyncCallback callback, object asyncState) {
            BackupContracts.Tasks.Task task = ((BackupContracts.Tasks.Task)(inValues[0]));
            return ((IBackupService)(this)).BeginUpsertTask(task, callback, asyncState);
        }
        
        private object[] OnEndUpsertTask(System.IAsyncResult result) {
            ((IBackupService)(this)).EndUpsertTask(result);
            return null;
        }
        
        private void OnUpsertTaskCompleted(object state) {
            if ((this.UpsertTaskCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpsertTaskCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UpsertTaskAsync(BackupContracts.Tasks.Task task) {
            this.UpsertTaskAsync(task, null);
        }
        
        public void UpsertTaskAsync(BackupContracts.Tasks.Task task, object userState) {
            if ((this.onBeginUpsertTaskDelegate == null)) {
                this.onBeginUpsertTaskDelegate = new BeginOperationDelegate(this.OnBeginUpsertTask);
            }
            if ((this.onEndUpsertTaskDelegate == null)) {
                this.onEndUpsertTaskDelegate = new EndOperationDelegate(this.OnEndUpsertTask);
            }
            if ((this.onUpsertTaskCompletedDelegate == null)) {
                this.onUpsertTaskCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpsertTaskCompleted);
            }
            base.InvokeAsync(this.onBeginUpsertTaskDelegate, new object[] {
                        task}, this.onEndUpsertTaskDelegate, this.onUpsertTaskCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginDeleteTask(string taskId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteTask(taskId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IBackupService.EndDeleteTask(System.IAsyncResult result) {
            base.Channel.EndDeleteTask(result);
        }
        
        private System.IAsyncResult OnBeginDeleteTask(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string taskId = ((string)(inValues[0]));
            return ((IBackupService)(this)).BeginDeleteTask(taskId, callback, asyncState);
        }
        
        private object[] OnEndDeleteTask(System.IAsyncResult result) {
            ((IBackupService)(this)).EndDeleteTask(result);
            return null;
        }
        
        private void OnDeleteTaskCompleted(object state) {
            if ((this.DeleteTaskCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.DeleteTaskCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteTaskAsync(string taskId) {
            this.DeleteTaskAsync(taskId, null);
        }
        
        public void DeleteTaskAsync(string taskId, object userState) {
            if ((this.onBeginDeleteTaskDelegate == null)) {
                this.onBeginDeleteTaskDelegate = new BeginOperationDelegate(this.OnBeginDeleteTask);
            }
            if ((this.onEndDeleteTaskDelegate == null)) {
                this.onEndDeleteTaskDelegate = new EndOperationDelegate(this.OnEndDeleteTask);
            }
            if ((this.onDeleteTaskCompletedDelegate == null)) {
                this.onDeleteTaskCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteTaskCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteTaskDelegate, new object[] {
                        taskId}, this.onEndDeleteTaskDelegate, this.onDeleteTaskCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginListTasks(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginListTasks(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<BackupContracts.Tasks.Task> IBackupService.EndListTasks(System.IAsyncResult result) {
            return base.Channel.EndListTasks(result);
        }
        
        private System.IAsyncResult OnBeginListTasks(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IBackupService)(this)).BeginListTasks(callback, asyncState);
        }
        
        private object[] OnEndListTasks(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<BackupContracts.Tasks.Task> retVal = ((IBackupService)(this)).EndListTasks(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListTasksCompleted(object state) {
            if ((this.ListTasksCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ListTasksCompleted(this, new ListTasksCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListTasksAsync() {
            this.ListTasksAsync(null);
        }
        
        public void ListTasksAsync(object userState) {
            if ((this.onBeginListTasksDelegate == null)) {
                this.onBeginListTasksDelegate = new BeginOperationDelegate(this.OnBeginListTasks);
            }
            if ((this.onEndListTasksDelegate == null)) {
                this.onEndListTasksDelegate = new EndOperationDelegate(this.OnEndListTasks);
            }
            if ((this.onListTasksCompletedDelegate == null)) {
                this.onListTasksCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListTasksCompleted);
            }
            base.InvokeAsync(this.onBeginListTasksDelegate, null, this.onEndListTasksDelegate, this.onListTasksCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IBackupService.BeginCopyAndBackupToBlob(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCopyAndBackupToBlob(serverName, databaseName, loginId, password, storageAccount, storageKey, container, maxHistory, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IBackupService.EndCopyAndBackupToBlob(System.IAsyncResult result) {
            base.Channel.EndCopyAndBackupToBlob(result);
        }
        
        private System.IAsyncResult OnBeginCopyAndBackupToBlob(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string serverName = ((string)(inValues[0]));
            string databaseName = ((string)(inValues[1]));
            string loginId = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string storageAccount = ((string)(inValues[4]));
            string storageKey = ((string)(inValues[5]));
            string container = ((string)(inValues[6]));
            int maxHistory = ((int)(inValues[7]));
            return ((IBackupService)(this)).BeginCopyAndBackupToBlob(serverName, databaseName, loginId, password, storageAccount, storageKey, container, maxHistory, callback, asyncState);
        }
        
        private object[] OnEndCopyAndBackupToBlob(System.IAsyncResult result) {
            ((IBackupService)(this)).EndCopyAndBackupToBlob(result);
            return null;
        }
        
        private void OnCopyAndBackupToBlobCompleted(object state) {
            if ((this.CopyAndBackupToBlobCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CopyAndBackupToBlobCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CopyAndBackupToBlobAsync(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory) {
            this.CopyAndBackupToBlobAsync(serverName, databaseName, loginId, password, storageAccount, storageKey, container, maxHistory, null);
        }
        
        public void CopyAndBackupToBlobAsync(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory, object userState) {
            if ((this.onBeginCopyAndBackupToBlobDelegate == null)) {
                this.onBeginCopyAndBackupToBlobDelegate = new BeginOperationDelegate(this.OnBeginCopyAndBackupToBlob);
            }
            if ((this.onEndCopyAndBackupToBlobDelegate == null)) {
                this.onEndCopyAndBackupToBlobDelegate = new EndOperationDelegate(this.OnEndCopyAndBackupToBlob);
            }
            if ((this.onCopyAndBackupToBlobCompletedDelegate == null)) {
                this.onCopyAndBackupToBlobCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCopyAndBackupToBlobCompleted);
            }
            base.InvokeAsync(this.onBeginCopyAndBackupToBlobDelegate, new object[] {
                        serverName,
                        databaseName,
                        loginId,
                        password,
                        storageAccount,
                        storageKey,
                        container,
                        maxHistory}, this.onEndCopyAndBackupToBlobDelegate, this.onCopyAndBackupToBlobCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }

        protected override IBackupService CreateChannel() {
            return new BackupServiceClientChannel(this);
        }

        private class BackupServiceClientChannel : ChannelBase<IBackupService>, IBackupService {
            
            public BackupServiceClientChannel(System.ServiceModel.ClientBase<IBackupService> client) : 
                    base(client) {
            }

            public System.IAsyncResult BeginCheckCredentials(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("CheckCredentials", _args, callback, asyncState);
                return _result;
            }

            public bool EndCheckCredentials(System.IAsyncResult result) {
                object[] _args = new object[0];
                bool _result = ((bool)(base.EndInvoke("CheckCredentials", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUpsertSqlServer(BackupContracts.Sql.SqlServer sqlServer, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = sqlServer;
                System.IAsyncResult _result = base.BeginInvoke("UpsertSqlServer", _args, callback, asyncState);
                return _result;
            }

            public void EndUpsertSqlServer(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("UpsertSqlServer", _args, result);
            }

            public System.IAsyncResult BeginDeleteSqlServer(string serverId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = serverId;
                System.IAsyncResult _result = base.BeginInvoke("DeleteSqlServer", _args, callback, asyncState);
                return _result;
            }

            public void EndDeleteSqlServer(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("DeleteSqlServer", _args, result);
            }

            public System.IAsyncResult BeginListSqlServers(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("ListSqlServers", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer> EndListSqlServers(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlServer>)(base.EndInvoke("ListSqlServers", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginListDatabaseBackups(string serverName, string databaseName, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = serverName;
                _args[1] = databaseName;
                System.IAsyncResult _result = base.BeginInvoke("ListDatabaseBackups", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup> EndListDatabaseBackups(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackup>)(base.EndInvoke("ListDatabaseBackups", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginListDatabaseBackupLogs(string serverName, string databaseName, string backupId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = serverName;
                _args[1] = databaseName;
                _args[2] = backupId;
                System.IAsyncResult _result = base.BeginInvoke("ListDatabaseBackupLogs", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog> EndListDatabaseBackupLogs(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabaseBackupLog>)(base.EndInvoke("ListDatabaseBackupLogs", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginListDatabases(string serverName, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = serverName;
                System.IAsyncResult _result = base.BeginInvoke("ListDatabases", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> EndListDatabases(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase>)(base.EndInvoke("ListDatabases", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginGetPublicBlobUrl(string blobUrl, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = blobUrl;
                System.IAsyncResult _result = base.BeginInvoke("GetPublicBlobUrl", _args, callback, asyncState);
                return _result;
            }

            public string EndGetPublicBlobUrl(System.IAsyncResult result) {
                object[] _args = new object[0];
                string _result = ((string)(base.EndInvoke("GetPublicBlobUrl", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginListSqlDatabases(string serverId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = serverId;
                System.IAsyncResult _result = base.BeginInvoke("ListSqlDatabases", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> EndListSqlDatabases(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Sql.SqlDatabase>)(base.EndInvoke("ListSqlDatabases", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginUpsertTask(BackupContracts.Tasks.Task task, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = task;
                System.IAsyncResult _result = base.BeginInvoke("UpsertTask", _args, callback, asyncState);
                return _result;
            }

            public void EndUpsertTask(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("UpsertTask", _args, result);
            }

            public System.IAsyncResult BeginDeleteTask(string taskId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = taskId;
                System.IAsyncResult _result = base.BeginInvoke("DeleteTask", _args, callback, asyncState);
                return _result;
            }

            public void EndDeleteTask(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("DeleteTask", _args, result);
            }

            public System.IAsyncResult BeginListTasks(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("ListTasks", _args, callback, asyncState);
                return _result;
            }

            public System.Collections.ObjectModel.ObservableCollection<BackupContracts.Tasks.Task> EndListTasks(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<BackupContracts.Tasks.Task> _result = ((System.Collections.ObjectModel.ObservableCollection<BackupContracts.Tasks.Task>)(base.EndInvoke("ListTasks", _args, result)));
                return _result;
            }

            public System.IAsyncResult BeginCopyAndBackupToBlob(string serverName, string databaseName, string loginId, string password, string storageAccount, string storageKey, string container, int maxHistory, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[8];
                _args[0] = serverName;
                _args[1] = databaseName;
                _args[2] = loginId;
                _args[3] = password;
                _args[4] = storageAccount;
                _args[5] = storageKey;
                _args[6] = container;
                _args[7] = maxHistory;
                System.IAsyncResult _result = base.BeginInvoke("CopyAndBackupToBlob", _args, callback, asyncState);
                return _result;
            }

            public void EndCopyAndBackupToBlob(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("CopyAndBackupToBlob", _args, result);
            }
        }
    }
}
