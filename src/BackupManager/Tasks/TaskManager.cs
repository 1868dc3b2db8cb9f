/*
 * Runs a background polling loop that reads backup tasks and maintenance tasks from cloud storage
 * through TaskProvider and runs the ones that are due. Each pass takes one UTC timestamp and seeds
 * the two built-in maintenance tasks if none exist. It then skips disabled tasks and tasks that
 * look still running, and checks each maintenance task, or each schedule of a backup task, for
 * being due. A due task is stamped with LastExecutionStart and saved before its work, then stamped
 * with LastExecution and saved again. That stored pair is what IsTaskRunning reads. Start must be
 * called before the first pass, since it parses the storage account every provider uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BackupContracts.Sql;
using BackupContracts.Tasks;
using BackupManager.Configuration;
using BackupManager.Sql;
using Microsoft.WindowsAzure.Storage;
using Task = System.Threading.Tasks.Task;

namespace BackupManager.Tasks
{
    public class TaskManager
    {
        /// <summary>
        /// Hosts the polling loop; Start only launches it when it is not already busy, so a second
        /// Start never adds a second loop.
        /// </summary>
        private BackgroundWorker _TimeManager;
        /// <summary>
        /// Read only at the top of the while loop, so after Stop the current pass and its sleep
        /// still finish before the loop ends.
        /// </summary>
        private bool _Enabled;
        private CloudStorageAccount _CloudStorageAccount;

        public TimeSpan Interval { get; set; }

        public TaskManager()
        {
            _TimeManager = new BackgroundWorker();
            _TimeManager.DoWork += _TimeManager_DoWork;
            Interval = TimeSpan.FromMinutes(1);
            // With one hour as the default, a run that started more than an hour ago is no longer
            // treated as running.
            MaxTaskRunningTime = 1;
        }

        public void Start()
        {
            // Parsed on every Start; an unparsable connection string throws here, before the loop
            // is enabled.
            _CloudStorageAccount = CloudStorageAccount.Parse(ConfigManager.Instance.StorageConnectionString);
            _Enabled = true;
            if (_TimeManager.IsBusy == false)
                _TimeManager.RunWorkerAsync();
        }

        public void Stop()
        {
            _Enabled = false;
        }

        private void _TimeManager_DoWork(object sender, DoWorkEventArgs e)
        {
            while (_Enabled)
            {
                // Waiting blocks the worker until the whole pass ends, so passes never overlap;
                // the gap between pass starts is the pass duration plus Interval.
                CheckTasks().Wait();
                Thread.Sleep(Interval);
            }

        }

        private async Task CheckTasks()
        {
            try
            {
                // One instant per pass, so every due check in this pass compares against the same
                // time.
                var currentDateTime = new DateTimeOffset(DateTime.UtcNow);
                var taskProvider = new TaskProvider(_CloudStorageAccount);
                var taskList = taskProvider.ListTasks();
                var maintenanceTaskList = taskProvider.ListMaintenanceTasks();
                if (maintenanceTaskList.Count == 0)
                {
                    // Seeds the defaults, then lists again so the loop works with the stored
                    // records.
                    AddMaintenanceTasks(taskProvider);
                    maintenanceTaskList = taskProvider.ListMaintenanceTasks();
                }
                foreach (var maintenanceTask in maintenanceTaskList)
                {
                    if (!maintenanceTask.Enabled)
                        continue;
                    if (IsTaskRunning(maintenanceTask.LastExecutionStart, maintenanceTask.LastExecution, currentDateTime))
                        continue;
                    if (!NeedsToExecute(maintenanceTask, currentDateTime))
                    {
                        continue;
                    }
                    await ExecuteTaskAsync(maintenanceTask);
                }
                foreach (var task in taskList)
                {
                    if (!task.Enabled)
                        continue;
                    if (IsTaskRunning(task.LastExecutionStart, task.LastExecution, currentDateTime))
                        continue;

                    // The running check above is made once per task, so two schedules due in the
                    // same pass run the task's full action list twice.
                    foreach (var schedule in task.Schedules)
                    {
                        if (!NeedsToExecute(schedule, currentDateTime))
                        {
                            continue;
                        }

                        await ExecuteTaskAsync(task, schedule);
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure while listing or seeding ends only this pass; the loop tries again
                // after Interval.
                Trace.TraceError("Checking the tasks failed: {0}", ex);
            }
        }

        private void AddMaintenanceTasks(TaskProvider taskProvider)
        {
            var maintenanceTask = new MaintenanceTask()
            {
                Name = "CloseUnfinishedSqlBackups",
                Enabled = true,
                Id = Guid.NewGuid().ToString(),
                RepeatEveryXMinutes = 15 
            };
            taskProvider.UpsertTask(maintenanceTask);
            maintenanceTask = new MaintenanceTask()
            {
                Name = "DeleteUnfinishedSqlBackupCopies",
                Enabled = true,
                Id = Guid.NewGuid().ToString(),
                RepeatEveryXMinutes = 15
            };
            taskProvider.UpsertTask(maintenanceTask);
        }


        private async Task ExecuteTaskAsync(MaintenanceTask maintenanceTask)
        {
            try
            {
                var taskProvider = new TaskProvider(_CloudStorageAccount);
                taskProvider.RefreshTask(maintenanceTask);
                // Saving the start stamp before the work makes a pass that reads the record
                // mid-run see a start later than LastExecution, so it skips the task.
                maintenanceTask.LastExecutionStart = new DateTimeOffset(DateTime.UtcNow);
                taskProvider.UpsertTask(maintenanceTask);
                try
                {
                    // The action runs on a pool thread; its exception surfaces at the await and is
                    // caught, so LastExecution is still stamped.
                    await Task.Factory.StartNew(() => 
                    {
                        ExecuteAction(maintenanceTask);
                    });
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Maintenance task '{0}' failed: {1}", maintenanceTask.Name, ex);
                }
                taskProvider.RefreshTask(maintenanceTask);
                maintenanceTask.LastExecution = new DateTimeOffset(DateTime.UtcNow);
                taskProvider.UpsertTask(maintenanceTask);
            }
            catch (Exception ex)
            {
                // A storage failure here can leave LastExecution unstamped, so the task counts as
                // running until MaxTaskRunningTime passes.
                Trace.TraceError("Maintenance task '{0}' failed: {1}", maintenanceTask.Name, ex);
            }
        }

        private void ExecuteAction(MaintenanceTask maintenanceTask)
        {
            // Dispatch is by exact name; a maintenance task with any other name does no work but
            // is still stamped as executed.
            if(maintenanceTask.Name.Equals("CloseUnfinishedSqlBackups"))
            {
                var sqlDatabaseProvider=new SqlDatabaseProvider(_CloudStorageAccount,ConfigManager.Instance.EncryptionKey);
                sqlDatabaseProvider.CloseUnfinishedSqlBackups();
            }
            else if (maintenanceTask.Name.Equals("DeleteUnfinishedSqlBackupCopies"))
            {
                var sqlDatabaseProvider = new SqlDatabaseProvider(_CloudStorageAccount, ConfigManager.Instance.EncryptionKey);
                sqlDatabaseProvider.DeleteUnfinishedSqlBackupCopies();
            }
        }

        private bool NeedsToExecute(MaintenanceTask maintenanceTask, DateTimeOffset currentDateTime)
        {
            // Strictly later: with LastExecution 10:00 and 15 minutes, the task is due only after
            // 10:15. A task never executed is always due.
            if(maintenanceTask.LastExecution!=null)
                return maintenanceTask.LastExecution.Value.Add(TimeSpan.FromMinutes(maintenanceTask.RepeatEveryXMinutes))<currentDateTime.UtcDateTime;
            return true;
        }

        private bool IsTaskRunning(DateTimeOffset? lastExecutionStart, DateTimeOffset? lastExecution, DateTimeOffset currentDateTime)
        {
            // Running means a start stamp exists, it is later than the last completion (a missing
            // completion counts as the default value), and it is at most MaxTaskRunningTime hours
            // old. Example: start 09:30, completion 09:00. At 10:00 the age is 0.5 h, so the task
            // is running. At 10:31 the age is about 1.02 h, so it counts as stalled and can run
            // again.
            if (lastExecutionStart == null)
                return false;
            var taskExecutionStartedAfterLastExecution = lastExecutionStart.Value > lastExecution.GetValueOrDefault().UtcDateTime;
            var taskExecutionStartedxHoursAgo = (currentDateTime.UtcDateTime - lastExecutionStart.Value.UtcDateTime).TotalHours > MaxTaskRunningTime;
            return taskExecutionStartedAfterLastExecution && !taskExecutionStartedxHoursAgo;
        }

        private async Task ExecuteTaskAsync(BackupContracts.Tasks.Task task, Schedule schedule)
        {
            try
            {
                var taskProvider = new TaskProvider(_CloudStorageAccount);
                taskProvider.RefreshTask(task);
                task.LastExecutionStart = new DateTimeOffset(DateTime.UtcNow);
                taskProvider.UpsertTask(task);
                // Actions run one after another; a failing action is logged and the next one still
                // runs.
                foreach (var action in task.Actions)
                {
                    try
                    {
                        await Task.Factory.StartNew(() =>
                        {
                            ExecuteAction(task, schedule, action);
                        });
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("An action of task '{0}' failed: {1}", task.Name, ex);
                    }
                }
                taskProvider.RefreshTask(task);
                task.LastExecution = new DateTimeOffset(DateTime.UtcNow);
                // The schedule records the start time, not the end time, so recurrence is measured
                // from when runs begin.
                schedule.LastExecution = task.LastExecutionStart;
                taskProvider.UpsertTask(task);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Task '{0}' failed: {1}", task.Name, ex);
            }
            
        }

        private void ExecuteAction(BackupContracts.Tasks.Task task, Schedule schedule, TaskAction action)
        {
            // Actions of any other type do nothing.
            if (action is SqlBackupTaskAction)
            {
                var sqlBackupTaskAction = (SqlBackupTaskAction)action;
                var sqlDatabaseProvider = new SqlDatabaseProvider(_CloudStorageAccount, ConfigManager.Instance.EncryptionKey);
                // The server is looked up by ServerId on every run, and its name and credentials
                // are passed to the static backup call.
                sqlBackupTaskAction.Database.Server = sqlDatabaseProvider.GetServer(sqlBackupTaskAction.Database.ServerId);
                SqlDatabaseProvider.CopyAndBackupToBlob(sqlBackupTaskAction.Database.Server.Name, sqlBackupTaskAction.Database.Name, sqlBackupTaskAction.Database.Server.User, sqlBackupTaskAction.Database.Server.Password, _CloudStorageAccount, ConfigManager.Instance.DefaultSqlBackupContainerName, ConfigManager.Instance.MaximumNumberOfBackupCopies);
            }
        }

        private bool NeedsToExecute(Schedule schedule, DateTimeOffset currentDateTime)
        {
            switch (schedule.ScheduleType)
            {
                case ScheduleType.OneTime:
                    // Due once the start time has passed, and only while the schedule has never
                    // executed.
                    return schedule.Start.UtcDateTime <= currentDateTime.UtcDateTime && schedule.LastExecution == null;
                case ScheduleType.Daily:
                    // Three conditions must hold. The start has passed. The current UTC time of
                    // day is at or past the start's time of day, unless the schedule has never
                    // run. At least RecurEveryX days have passed since the last run. Example:
                    // start 02:00, RecurEveryX 2, last run day 1 at 02:00. On day 3 at 01:59 the
                    // time-of-day check fails; at 02:00 exactly 2.0 days have passed, so the
                    // schedule is due.
                    return schedule.Start.UtcDateTime <= currentDateTime.UtcDateTime && (schedule.Start.UtcDateTime.TimeOfDay <= currentDateTime.UtcDateTime.TimeOfDay || schedule.LastExecution == null) && (schedule.LastExecution == null || (currentDateTime.UtcDateTime - schedule.LastExecution.Value).TotalDays >= schedule.RecurEveryX);
                case ScheduleType.Weekly:
                    // Same as daily, plus the UTC weekday must be selected, with Id matched
                    // against DayOfWeek (Sunday is 0). The gap is counted in weeks as elapsed days
                    // divided by 7.
                    return schedule.Start.UtcDateTime <= currentDateTime.UtcDateTime && (schedule.Start.UtcDateTime.TimeOfDay <= currentDateTime.UtcDateTime.TimeOfDay || schedule.LastExecution == null) && schedule.DaysOfWeek.Any(d => d.Selected && d.Id == (int)currentDateTime.UtcDateTime.DayOfWeek) && (schedule.LastExecution == null || (currentDateTime.UtcDateTime - schedule.LastExecution.Value).TotalDays / 7 >= schedule.RecurEveryX);
                case ScheduleType.Monthly:
                    // Both the UTC day of the month and the month must be selected. Only one day
                    // must have passed since the last run, which stops a second run on the same
                    // selected day.
                    return schedule.Start.UtcDateTime <= currentDateTime.UtcDateTime && (schedule.Start.UtcDateTime.TimeOfDay <= currentDateTime.UtcDateTime.TimeOfDay || schedule.LastExecution == null) && schedule.Days.Any(d => d.Selected && d.Id == currentDateTime.UtcDateTime.Day) && schedule.Months.Any(d => d.Selected && d.Id == currentDateTime.UtcDateTime.Month) && (schedule.LastExecution == null || (currentDateTime.UtcDateTime - schedule.LastExecution.Value).TotalDays >= 1);
                default:
                    break;
            }
            // Schedule types without a case are never due.
            return false;
        }

        /// <summary>
        /// Compared against elapsed TotalHours in IsTaskRunning, so the value is in hours and may
        /// be fractional.
        /// </summary>
        public double MaxTaskRunningTime
        {
            get;
            set;
        }
    }
}
