/*
 * View model for a Silverlight page that logs a user in to a backup service and then keeps lists
 * of databases, backups, backup logs, tasks and SQL servers in step with that service. Every load
 * reads from the shared BackupServiceDataSource.Instance and passes through MergeLists into
 * ObservableCollections that are created once, so bound items keep their identity and only change
 * in place. LoadAsync starts a one-second DispatcherTimer that counts SecondsToUpdate down and
 * runs Update at zero. Selection chains database to backups to SelectedBackup to logs, and
 * selection setters start their own Update only while IsRefreshEnabled says no refresh is running.
 * Task edits go to EditingTask, a copy of SelectedTask, until SaveTaskCommand stores them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BackupContracts;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Expression.Interactivity.Core;
using BackupContracts.Sql;
using System.Windows;
using Silverlight.DataSources;
using System.Windows.Navigation;
using System.Windows.Threading;
using BackupContracts.Tasks;
using System.Windows.Browser;
using Task = System.Threading.Tasks.Task;
using Tasks = BackupContracts.Tasks;

namespace Silverlight.ViewModel
{
    public class MainPageViewModel : ModelBase
    {

        /// <summary>
        /// Fires every second once LoadAsync starts it; Update stops it for the length of a
        /// refresh, so ticks cannot start a second refresh on top of a running one.
        /// </summary>
        DispatcherTimer _UpdateTimer;

        /// <summary>
        /// Set only when the constructor receives a non-null page; OnLoginCommand navigates through
        /// it.
        /// </summary>
        NavigationService NavigationService { get; set; }

        /// <summary>
        /// Each command is an ActionCommand built in the constructor around the matching
        /// On...Command handler, which receives the binding's command parameter as obj.
        /// </summary>
        public ICommand LoginCommand { get; private set; }

        public ICommand UpdateCommand { get; private set; }

        public ICommand DownloadBackupCommand { get; private set; }

        public ICommand NewTaskCommand { get; private set; }

        public ICommand SaveTaskCommand { get; set; }

        public ICommand DeleteTaskCommand { get; set; }
       
        public ICommand AddTaskActionCommand { get; set; }

        public ICommand RemoveTaskActionCommand { get; set; }

        public ICommand AddTaskScheduleCommand { get; set; }

        public ICommand RemoveTaskScheduleCommand { get; set; }

        public ICommand AddSqlServerCommand { get; set; }

        public ICommand RemoveSqlServerCommand { get; set; }

        public ICommand EditSqlServerCommand { get; set; }

        /// <summary>
        /// Row chosen in EditingTask.Actions; OnRemoveTaskActionCommand removes it.
        /// </summary>
        TaskAction _SelectedTaskAction;
        public TaskAction SelectedTaskAction
        {
            get { return _SelectedTaskAction; }
            set { SetField(ref _SelectedTaskAction, value, () => SelectedTaskAction); }
        }

        /// <summary>
        /// Row chosen in EditingTask.Schedules; OnRemoveTaskScheduleCommand removes it.
        /// </summary>
        Schedule _SelectedTaskSchedule;
        public Schedule SelectedTaskSchedule
        {
            get { return _SelectedTaskSchedule; }
            set { SetField(ref _SelectedTaskSchedule, value, () => SelectedTaskSchedule); }
        }

        /// <summary>
        /// Works on EditingTask, whose Actions collection is separate from the listed task's, so
        /// the stored task is unchanged until the task is saved.
        /// </summary>
        private void OnRemoveTaskActionCommand(object obj)
        {
            if (EditingTask != null && SelectedTaskAction != null)
            {
                this.EditingTask.Actions.Remove(SelectedTaskAction);
            }
        }    
        
        /// <summary>
        /// A null dialog result adds nothing; otherwise one SqlBackupTaskAction is appended per
        /// chosen database, so picking three databases adds three actions.
        /// </summary>
        private async void OnAddTaskActionCommand(object obj)
        {
            if (EditingTask != null)
            {
                var result = await SelectDatabaseDialog.ShowModal();
                if (result != null)
                {
                    foreach (SqlDatabase database in result.Databases)
                    {
                        // Copies the attached server's Id into ServerId before the database goes
                        // into the action.
                        database.ServerId = database.Server.Id;
                        EditingTask.Actions.Add(new SqlBackupTaskAction()
                        {
                            Database = database
                        });
                    }
                }
                
            }
        }

        /// <summary>
        /// Removes the server at the service, then from the local list for immediate feedback, then
        /// reloads, where MergeLists reconciles AllServers with whatever the service returns.
        /// </summary>
        private async void OnRemoveSqlServerCommand(object obj)
        {
            if (obj != null)
            {
                await BackupServiceDataSource.Instance.RemoveSqlServerAsync(obj as SqlServer);
                
                AllServers.Remove(obj as SqlServer);

                await this.LoadAllServersAsync();
            }
        }

        /// <summary>
        /// The fresh GUID is set before the dialog, so the reload after saving matches the locally
        /// added server by Id and updates it rather than inserting a second copy.
        /// </summary>
        private async void OnAddSqlServerCommand(object obj)
        {
            SqlServer server = new SqlServer()
            {
                Id = Guid.NewGuid().ToString()
            };

            var result = await EditSqlServerDialog.ShowModal(server);            

            if (result != null)
            {
                await BackupServiceDataSource.Instance.SaveSqlServerAsync(result.SqlServer);

                AllServers.Add(result.SqlServer);

                await LoadAllServersAsync();
            }
        }

        /// <summary>
        /// The dialog edits a copy holding only Id, Name and User, so a null result leaves the
        /// listed server untouched; saved values reach the listed instance through
        /// LoadAllServersAsync, which copies Name and User onto the item with the same Id.
        /// </summary>
        private async void OnEditSqlServerCommand(object obj)
        {
            SqlServer editingServer = obj as SqlServer;
            SqlServer editingCopy = new SqlServer()
            {
                Id = editingServer.Id,
                Name = editingServer.Name,
                User = editingServer.User
            };

            var result = await EditSqlServerDialog.ShowModal(editingCopy);

            if (result != null)
            {
                await BackupServiceDataSource.Instance.SaveSqlServerAsync(result.SqlServer);

                await LoadAllServersAsync();
            }
        }

        private void OnRemoveTaskScheduleCommand(object obj)
        {
            if (EditingTask != null && SelectedTaskSchedule != null)
            {
                this.EditingTask.Schedules.Remove(SelectedTaskSchedule);
            }
        }

        /// <summary>
        /// New schedules default to daily, every 1, starting at local midnight today, since
        /// DateTime.Now.Date keeps local kind and the offset comes from the local zone.
        /// </summary>
        private void OnAddTaskScheduleCommand(object obj)
        {
            if (EditingTask != null)
            {
                this.EditingTask.Schedules.Add(new Schedule()
                {
                    Start = new DateTimeOffset(DateTime.Now.Date),
                    RecurEveryX = 1,
                    ScheduleType = BackupContracts.Tasks.ScheduleType.Daily
                });
            }
        }

        /// <summary>
        /// EditingTask is captured before the await because the property can change while the call
        /// is pending; on success the reload drops the task from AllTasks, since MergeLists removes
        /// keys absent from the service list.
        /// </summary>
        private async void OnDeleteTaskCommand(object obj)
        {
            if(EditingTask != null)
            {                
                var task = EditingTask;
                var result = await BackupServiceDataSource.Instance.DeleteTaskAsync(task);
                if(result == true)
                {
                    SelectedTask = null;
                    EditingTask = null;
                    await LoadTasksAsync();
                }
                else
                {
                    this.DisplayErrorMessage("Error on deleting task.");
                }
            }
        }

        private void DisplayErrorMessage(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// After a successful save the tasks are reloaded, and EditingTask is set to the instance
        /// in AllTasks with the saved Id, or null if the reloaded list lacks it; that instance is
        /// the list's own object, not a clone.
        /// </summary>
        private async void OnSaveTaskCommand(object obj)
        {
            if(EditingTask != null)
            {
                var task = EditingTask;
                var result = await BackupServiceDataSource.Instance.SaveTaskAsync(task);
                if(result == true)
                {
                    SelectedTask = null;
                    await LoadTasksAsync();
                    EditingTask = AllTasks.FirstOrDefault(t => t.Id.Equals(task.Id));
                }
                else
                {
                    this.DisplayErrorMessage("Error on saving task.");
                }
            }
        }

        /// <summary>
        /// Selection is cleared first; the SelectedTask setter leaves EditingTask alone for null,
        /// so the new task then replaces it. Its new GUID makes MergeLists insert it into AllTasks
        /// after the first save.
        /// </summary>
        private void OnNewTaskCommand(object obj)
        {
            this.SelectedTask = null;
            this.EditingTask = new Tasks.Task()
            {
                Id = Guid.NewGuid().ToString(),
                Name = "New Task",
            };
        }

        /// <summary>
        /// obj carries a blob name; the service turns it into a URL that opens in a new browser
        /// window through the "_blank" target.
        /// </summary>
        private async void OnDownloadBackupCommand(object obj)
        {
            var blob = (string)obj;

            if (!string.IsNullOrEmpty(blob))
            {
                string blobUrl = await BackupServiceDataSource.Instance.GetPublicBlobUrl(blob);

                HtmlPage.Window.Navigate(new Uri(blobUrl), "_blank");
            }
        }

        private async void OnUpdateCommand(object obj)
        {
            await Update();
        }

        /// <summary>
        /// Seconds between automatic refreshes; Update resets SecondsToUpdate to this value.
        /// </summary>
        int _UpdateInterval = 10;

        /// <summary>
        /// Shows the count, then refreshes at zero or decrements. With SecondsToUpdate reset to 10,
        /// ticks show 10, 9, …, 1, 0, and the tick showing 0 calls Update, so refreshes come about
        /// 11 ticks apart plus the refresh time.
        /// </summary>
        private async void _UpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatus = string.Format("Refresh in {0} second(s)", SecondsToUpdate);
            if (SecondsToUpdate == 0)
            {
                await Update();
            }
            else
            {
                SecondsToUpdate--;
            }
        }

        /// <summary>
        /// False while Update runs; selection setters check it before starting a refresh.
        /// </summary>
        bool _IsRefreshEnabled = true;
        public bool IsRefreshEnabled
        {
            get { return _IsRefreshEnabled; }
            set { SetField(ref _IsRefreshEnabled, value, () => IsRefreshEnabled); }
        }

        /// <summary>
        /// Tasks and servers start at once and run alongside the database chain. That chain runs in
        /// sequence because each step reads the selection the previous one may set: databases can
        /// set SelectedDatabase, and backups can set SelectedBackup. Any exception only changes the
        /// status text; the flag and timer are restored either way.
        /// </summary>
        private async Task Update()
        {
            _UpdateTimer.Stop();
            IsRefreshEnabled = false;
            SecondsToUpdate = _UpdateInterval;

            UpdateStatus = "Refreshing...";
            try
            {
                var retrieveTasks = LoadTasksAsync();
                var retrieveServers = LoadAllServersAsync(); 

                // Selection changes made inside these loads clear the dependent list through the
                // setters, but IsRefreshEnabled is false here, so no nested Update starts.
                await LoadDatabasesAsync();
                await LoadDatabaseBackupsAsync();
                await LoadDatabaseBackupLogsAsync();

                await retrieveTasks;
                await retrieveServers;

                UpdateStatus = "Refreshed!";
            }
            catch (Exception er)
            {
                UpdateStatus = "Error on refreshing!";
            }
            IsRefreshEnabled = true;
            this._UpdateTimer.Start();
        }

        string _UpdateStatus;
        public string UpdateStatus
        {
            get { return _UpdateStatus; }
            set { SetField(ref _UpdateStatus, value, () => UpdateStatus); }
        }

        int _SecondsToUpdate;
        public int SecondsToUpdate
        {
            get { return _SecondsToUpdate; }
            set { SetField(ref _SecondsToUpdate, value, () => SecondsToUpdate); }
        }

        /// <summary>
        /// The credentials are stored on the shared data source before authenticating, so its later
        /// calls use them; on success the page goes to "/BackupManager".
        /// </summary>
        private async void OnLoginCommand(object obj)
        {
            BackupServiceDataSource.Instance.User = this.LoginUser;
            BackupServiceDataSource.Instance.Password = this.LoginPassword;

            bool isAuth = await BackupServiceDataSource.Instance.AuthenticateAsync();

            if(isAuth)
            {
                NavigationService.Navigate(new Uri("/BackupManager", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("Invalid username/password.");
            }
        }

        string _LoginUser;
        public string LoginUser
        {
            get { return _LoginUser; }
            set { SetField(ref _LoginUser, value, () => LoginUser); }
        }

        string _LoginPassword;
        public string LoginPassword
        {
            get { return _LoginPassword; }
            set { SetField(ref _LoginPassword, value, () => LoginPassword); }
        }
        
        /// <summary>
        /// Only starts the timer. SecondsToUpdate starts at 0, so the first tick, one second later,
        /// shows "Refresh in 0 second(s)" and runs Update.
        /// </summary>
        public async Task LoadAsync()
        {
            this._UpdateTimer.Start();
        }

        /// <summary>
        /// Reconciles baseList with list in three passes keyed by idSelector and compared with
        /// object.Equals. It inserts missing items at their index in list, applies updateAction to
        /// matched items, and removes base items whose key is not in list. A null list changes
        /// nothing. Example: base [X] and list [A,B]: A goes in at 0 to give [A,X], B at Min(1,2)=1
        /// to give [A,B,X], then X is removed to leave [A,B]. The lock only holds back callers that
        /// lock the same list object.
        /// </summary>
        public static void MergeLists<T>(IList<T> baseList, IEnumerable<T> list, Func<T, object> idSelector, Action<T, T> updateAction)
        {
            if (list != null)
            {
                lock (baseList)
                {
                    int index = 0;
                    foreach (var item in list)
                    {
                        // Insert, at the item's place in the list...
                        if (!baseList.Any(i => object.Equals(idSelector(i), idSelector(item))))
                        {
                            // Math.Min keeps the index within range when baseList is shorter than
                            // the position reached in list.
                            baseList.Insert(Math.Min(index, baseList.Count), item);
                        }
                        index++;
                    }
                    foreach (var item in list)
                    {
                        // Update...
                        var itemToUpdate = baseList.FirstOrDefault(i => object.Equals(idSelector(i), idSelector(item)));
                        if (itemToUpdate != null)
                        {
                            // Items inserted in the first pass are matched here too and receive
                            // updateAction with themselves.
                            updateAction(itemToUpdate, item);
                        }
                    }
                    // Remove deleted...                    
                    foreach (var item in baseList.ToList())
                    {
                        if (!list.Any(i => object.Equals(idSelector(i), idSelector(item))))
                        {
                            baseList.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Databases are keyed by "server name|database name", and only LastBackup and Status are
        /// refreshed. Because MergeLists keeps existing instances, Contains still finds the
        /// selected database; if that database is gone, or none is selected, the first one is
        /// chosen, or null for an empty list.
        /// </summary>
        public async Task LoadDatabasesAsync()
        {
            var retrieveResult = await BackupServiceDataSource.Instance.ListAllDatabasesAsync();            

            MergeLists(AllDatabases, retrieveResult, (s) => string.Format("{0}|{1}", s.Server.Name, s.Name), (s1, s2) =>
                {
                    s1.LastBackup = s2.LastBackup;
                    s1.Status = s2.Status;
                });            

            if (!AllDatabases.Contains(SelectedDatabase))
                SelectedDatabase = AllDatabases.FirstOrDefault();
        }

        /// <summary>
        /// Tasks are keyed by Id, which UpdateTask therefore leaves unchanged.
        /// </summary>
        public async Task LoadTasksAsync()
        {
            var result = await BackupServiceDataSource.Instance.ListAllTasksAsync();            

            MergeLists(AllTasks, result, (s) => s.Id, (s1, s2) =>
                {
                    UpdateTask(s1, s2);
                });            
        }

        /// <summary>
        /// Actions and Schedules are replaced by the freshly loaded task's collections, so any view
        /// bound to the old collections on s1 sees them swapped out.
        /// </summary>
        private static void UpdateTask(Tasks.Task s1, Tasks.Task s2)
        {
            s1.Actions = s2.Actions;
            s1.Enabled = s2.Enabled;
            s1.LastExecution = s2.LastExecution;
            s1.LastExecutionStart = s2.LastExecutionStart;
            s1.Name = s2.Name;
            s1.Schedules = s2.Schedules;
        }

        /// <summary>
        /// Backups are merged newest first by Start. With no database selected the list is left as
        /// the database setter cleared it, and SelectedBackup falls to its first item or null.
        /// </summary>
        public async Task LoadDatabaseBackupsAsync()
        {
            if (SelectedDatabase != null)
            {
                var result = await BackupServiceDataSource.Instance.ListAllDatabaseBackupsAsync(SelectedDatabase.Server.Name, SelectedDatabase.Name);                

                MergeLists(AllDatabaseBackups, result.OrderByDescending(b => b.Start), (s) => s.Id, (s1, s2) =>
                    {
                        s1.Start = s2.Start;
                        s1.Finish = s2.Finish;
                        s1.BackupUrl = s2.BackupUrl;
                        s1.Status = s2.Status;
                    });                
            }
            if (!AllDatabaseBackups.Contains(SelectedBackup))
                SelectedBackup = AllDatabaseBackups.FirstOrDefault();
        }

        /// <summary>
        /// Logs are merged newest first by Date. The empty update action means existing entries are
        /// only kept or removed, never changed.
        /// </summary>
        public async Task LoadDatabaseBackupLogsAsync()
        {
            if (SelectedBackup != null)
            {
                var result = await BackupServiceDataSource.Instance.ListAllDatabaseBackupLogsAsync(SelectedBackup.Database.Server.Name, SelectedBackup.Database.Name, SelectedBackup.Id);                

                MergeLists(AllDatabaseBackupLogs, result.OrderByDescending(b => b.Date), (s) => s.Id, (s1, s2) =>
                {});
            }
        }

        SqlDatabaseBackup _SelectedBackup;
        /// <summary>
        /// A change clears the previous backup's logs at once, then starts a refresh without
        /// awaiting it.
        /// </summary>
        public SqlDatabaseBackup SelectedBackup 
        {
            get { return _SelectedBackup; }
            set
            {
                if(SetField(ref _SelectedBackup, value, () => SelectedBackup))
                {
                    this.AllDatabaseBackupLogs.Clear();
                    // A refresh that is running loads the new backup's logs itself.
                    if (IsRefreshEnabled)
                        Update();
                }
            }
        }

        SqlDatabase _SelectedDatabase;
        /// <summary>
        /// A change clears the previous database's backups at once, then starts a refresh without
        /// awaiting it.
        /// </summary>
        public SqlDatabase SelectedDatabase 
        {
            get { return _SelectedDatabase; }
            set 
            {
                if(SetField(ref _SelectedDatabase, value, () => SelectedDatabase))
                {                    
                    this.AllDatabaseBackups.Clear();
                    // A refresh that is running loads the new database's backups itself.
                    if (IsRefreshEnabled)
                        Update();
                }
            }
        }

        Tasks.Task _SelectedTask;
        /// <summary>
        /// A new selection is copied into EditingTask unless EditingTask already has that Id, which
        /// keeps in-progress edits when the same task is reselected. A null selection leaves
        /// EditingTask as it is.
        /// </summary>
        public Tasks.Task SelectedTask 
        { 
            get { return _SelectedTask; }
            set
            {
                if(SetField(ref _SelectedTask, value, () => SelectedTask))
                {                    
                    if(value != null && (this.EditingTask == null || !this.EditingTask.Id.Equals(value.Id)))
                    {
                        this.EditingTask = CloneTask(value);
                    }                    
                }
            }
        }

        /// <summary>
        /// Builds new Actions and Schedules collections so adding or removing entries leaves the
        /// listed task alone. Actions are the same instances, while schedules are new objects with
        /// their fields copied, including the day and month id values as assigned.
        /// </summary>
        private Tasks.Task CloneTask(Tasks.Task value)
        {
            var returnValue = new Tasks.Task()
                {
                    Name = value.Name,
                    Enabled = value.Enabled,
                    Id = value.Id,
                    LastExecution = value.LastExecution,
                    LastExecutionStart = value.LastExecutionStart,
                    Actions = new ObservableCollection<TaskAction>(),
                    Schedules = new ObservableCollection<Schedule>()
                };

            foreach (var action in value.Actions)
            {
                returnValue.Actions.Add(action);
            }

            foreach (var schedule in value.Schedules)
            {
                returnValue.Schedules.Add(new Schedule()
                {
                    ScheduleType = schedule.ScheduleType,
                    Start = schedule.Start,
                    RecurEveryX = schedule.RecurEveryX,
                    LastExecution = schedule.LastExecution,
                    DaysOfWeekIds = schedule.DaysOfWeekIds,
                    DaysIds = schedule.DaysIds,
                    MonthsIds = schedule.MonthsIds
                });
            }

            return returnValue;

        }

        Tasks.Task _EditingTask;
        public Tasks.Task EditingTask
        {
            get { return _EditingTask; }
            set { SetField(ref _EditingTask, value, () => EditingTask); }
        }
            
        /// <summary>
        /// All six collections are created once in the constructor and only mutated afterwards, so
        /// bindings to them stay valid.
        /// </summary>
        public ObservableCollection<SqlDatabase> AllDatabases { get; private set; }
        public ObservableCollection<SelectableSqlDatabase> SelectableDatabases {get; private set;}
        public ObservableCollection<SqlDatabaseBackup> AllDatabaseBackups { get; private set; }
        public ObservableCollection<SqlDatabaseBackupLog> AllDatabaseBackupLogs { get; private set; }
        public ObservableCollection<Tasks.Task> AllTasks { get; private set; }
        public ObservableCollection<SqlServer> AllServers { get; private set; }

        /// <summary>
        /// Builds the collections, commands and timer; the timer stays stopped until LoadAsync. A
        /// null page leaves NavigationService unset.
        /// </summary>
        public MainPageViewModel(System.Windows.Controls.Page page)
        {
            this.AllDatabases = new ObservableCollection<SqlDatabase>();
            this.AllDatabaseBackups = new ObservableCollection<SqlDatabaseBackup>();
            this.AllDatabaseBackupLogs = new ObservableCollection<SqlDatabaseBackupLog>();
            this.AllTasks = new ObservableCollection<Tasks.Task>();
            this.AllServers = new ObservableCollection<SqlServer>();
            this.SelectableDatabases = new ObservableCollection<SelectableSqlDatabase>();

            if (page != null)
            {
                NavigationService = page.NavigationService;
            }
            LoginCommand = new ActionCommand(OnLoginCommand);
            UpdateCommand = new ActionCommand(OnUpdateCommand);
            DownloadBackupCommand = new ActionCommand(OnDownloadBackupCommand);
            NewTaskCommand = new ActionCommand(OnNewTaskCommand);
            SaveTaskCommand = new ActionCommand(OnSaveTaskCommand);
            DeleteTaskCommand = new ActionCommand(OnDeleteTaskCommand);
            AddTaskActionCommand = new ActionCommand(OnAddTaskActionCommand);
            RemoveTaskActionCommand = new ActionCommand(OnRemoveTaskActionCommand);
            AddTaskScheduleCommand = new ActionCommand(OnAddTaskScheduleCommand);
            RemoveTaskScheduleCommand = new ActionCommand(OnRemoveTaskScheduleCommand);
            AddSqlServerCommand = new ActionCommand(OnAddSqlServerCommand);
            RemoveSqlServerCommand = new ActionCommand(OnRemoveSqlServerCommand);
            EditSqlServerCommand = new ActionCommand(OnEditSqlServerCommand);

            _UpdateTimer = new DispatcherTimer();
            _UpdateTimer.Interval = TimeSpan.FromSeconds(1);
            _UpdateTimer.Tick += new EventHandler(_UpdateTimer_Tick);
        }

        /// <summary>
        /// Servers are keyed by Id, and only Name and User are copied onto existing entries.
        /// </summary>
        public async Task LoadAllServersAsync()
        {
            var retrieveResult = await BackupServiceDataSource.Instance.ListAllServersAsync();            

            MergeLists(AllServers, retrieveResult, (s) => s.Id, (s1, s2) =>
                {
                    s1.Name = s2.Name;
                    s1.User = s2.User;
                }); 
        }

        SqlServer _SelectedServer;
        /// <summary>
        /// SetField's result is ignored, so every assignment reloads the selectable databases, even
        /// when the value is the same.
        /// </summary>
        public SqlServer SelectedServer
        {
            get { return _SelectedServer; }
            set 
            { 
                SetField(ref _SelectedServer, value, () => SelectedServer);
                LoadSelectableDatabasesAsync();
            }
        }

        /// <summary>
        /// Clears the list, then loads databases for the server selected at call time. If the
        /// selection changed during the await, the result is dropped so a slower reply cannot fill
        /// the list for a newer selection.
        /// </summary>
        private async void LoadSelectableDatabasesAsync()
        {
            this.SelectableDatabases.Clear();
            var server = this.SelectedServer;
            if (server != null)
            {
                var databases = await BackupServiceDataSource.Instance.ListAllSqlDatabases(server.Id);
                if (server != this.SelectedServer)
                    return;
                foreach (var item in databases)
                {
                    this.SelectableDatabases.Add(new SelectableSqlDatabase()
                    {
                        Database = item
                    });
                }
            }
        }
    }
}
