/*
 * Tests of the task scheduler and backup maintenance: tasks are stored through TaskProvider, a
 * TaskManager loop is started with a short Interval, and the tests poll the stored tasks until
 * LastExecution shows which ran. The manager is always stopped in finally so its loop does not
 * keep running other tests' tasks. The last test calls
 * SqlDatabaseProvider.CloseUnfinishedSqlBackups directly and checks both the closed backup and the
 * one it must leave open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BackupContracts.Sql;
using BackupContracts.Tasks;
using BackupManager.Configuration;
using BackupManager.Sql;
using BackupManager.Tasks;
using Xunit;
using Task = BackupContracts.Tasks.Task;

namespace BackupManager.Tests
{
    [Collection("Role")]
    public class SchedulerTests
    {
        private readonly RoleFixture _Role;

        public SchedulerTests(RoleFixture role)
        {
            _Role = role;
        }

        /// <summary>
        /// One schedule recurring every 1 period unless setup changes it; the task is enabled and
        /// has no actions unless the caller adds them.
        /// </summary>
        private static Task NewTask(ScheduleType type, DateTimeOffset start, Action<Schedule> setup = null)
        {
            var schedule = new Schedule() { ScheduleType = type, Start = start, RecurEveryX = 1 };
            if (setup != null)
                setup(schedule);
            var task = new Task() { Id = Guid.NewGuid().ToString(), Name = type.ToString(), Enabled = true };
            task.Schedules.Add(schedule);
            return task;
        }

        [Fact]
        public void DueSchedulesRunTheirTasksAndOthersWait()
        {
            var now = DateTimeOffset.UtcNow;
            // Midnight UTC today, so start dates fall on whole days.
            var today = new DateTimeOffset(now.UtcDateTime.Date, TimeSpan.Zero);
            int dayOfWeek = (int)now.UtcDateTime.DayOfWeek;
            var oneTime = NewTask(ScheduleType.OneTime, now.AddHours(-1));
            // Every 2 days with the last run 3 days ago is due; the next task's last run 1 day ago
            // makes it wait.
            var dailyDue = NewTask(ScheduleType.Daily, today.AddDays(-10), s => { s.RecurEveryX = 2; s.LastExecution = now.AddDays(-3); });
            var dailyWaiting = NewTask(ScheduleType.Daily, today.AddDays(-10), s => { s.RecurEveryX = 2; s.LastExecution = now.AddDays(-1); });
            var weeklyToday = NewTask(ScheduleType.Weekly, today.AddDays(-30), s => s.DaysOfWeekIds = new List<int> { dayOfWeek });
            // Next day of the week, wrapping Saturday (6) to Sunday (0).
            var weeklyOtherDay = NewTask(ScheduleType.Weekly, today.AddDays(-30), s => s.DaysOfWeekIds = new List<int> { (dayOfWeek + 1) % 7 });
            var monthlyToday = NewTask(ScheduleType.Monthly, today.AddDays(-400), s => { s.DaysIds = new List<int> { now.Day }; s.MonthsIds = new List<int> { now.Month }; });
            // Next month, wrapping 12 to 1: March (3) gives 4, December gives 1.
            var monthlyOtherMonth = NewTask(ScheduleType.Monthly, today.AddDays(-400), s => { s.DaysIds = new List<int> { now.Day }; s.MonthsIds = new List<int> { now.Month % 12 + 1 }; });
            var disabled = NewTask(ScheduleType.OneTime, now.AddHours(-1));
            disabled.Enabled = false;
            var running = NewTask(ScheduleType.OneTime, now.AddHours(-1));
            // A run started 10 minutes ago counts as still going, so the task waits; the stale
            // task's run started 2 hours ago no longer holds it back and it is due again.
            running.LastExecutionStart = now.AddMinutes(-10);
            var stale = NewTask(ScheduleType.OneTime, now.AddHours(-3));
            stale.LastExecutionStart = now.AddHours(-2);
            // Its server is no longer registered, so its action fails.
            var failing = NewTask(ScheduleType.OneTime, now.AddHours(-1));
            // Listed among the due tasks, so LastExecution is set even when an action fails.
            failing.Actions.Add(new SqlBackupTaskAction() { Database = new SqlDatabase() { Name = "sales", ServerId = Guid.NewGuid().ToString() } });

            var provider = new TaskProvider(_Role.StorageAccount);
            var due = new[] { oneTime, dailyDue, weeklyToday, monthlyToday, stale, failing };
            var waiting = new[] { dailyWaiting, weeklyOtherDay, monthlyOtherMonth, disabled, running };
            foreach (var task in due.Concat(waiting))
                provider.UpsertTask(task);

            // 200 ms between passes, so many passes happen while the test polls.
            var manager = new TaskManager() { Interval = TimeSpan.FromMilliseconds(200) };
            manager.Start();
            try
            {
                Func<Task, Task> stored = task => provider.ListTasks().Single(t => t.Id == task.Id);
                // Polls up to 60 s until every due task has recorded a run.
                Assert.True(SpinWait.SpinUntil(() => due.All(t => stored(t).LastExecution.HasValue), TimeSpan.FromSeconds(60)));
                var firstRun = stored(oneTime);
                // The schedule keeps when the run started, to the second.
                Assert.InRange((firstRun.LastExecutionStart.Value - firstRun.Schedules.Single().LastExecution.Value).TotalSeconds, 0, 0.999);
                // About ten more passes at 200 ms; a one-time task must not run again, so its
                // LastExecution stays the same.
                Thread.Sleep(2000);

                Assert.Equal(firstRun.LastExecution, stored(oneTime).LastExecution);
                // No waiting task was run by any of those passes.
                Assert.All(waiting, t => Assert.Null(stored(t).LastExecution));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void StopThenStartKeepsOneSchedulerLoop()
        {
            var provider = new TaskProvider(_Role.StorageAccount);
            var first = NewTask(ScheduleType.OneTime, DateTimeOffset.UtcNow.AddHours(-1));
            first.Actions.Add(new SqlBackupTaskAction() { Database = new SqlDatabase() { Name = "sales", ServerId = Guid.NewGuid().ToString() } });
            var second = NewTask(ScheduleType.OneTime, DateTimeOffset.UtcNow.AddHours(-1));
            Func<Task, Task> stored = task => provider.ListTasks().Single(t => t.Id == task.Id);
            provider.UpsertTask(first);

            // A 10 s interval means that after its first pass the loop sleeps well past the 3 s
            // checked below.
            var manager = new TaskManager() { Interval = TimeSpan.FromSeconds(10) };
            manager.Start();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => stored(first).LastExecution.HasValue, TimeSpan.FromSeconds(60)));
                provider.UpsertTask(second);
                manager.Stop();
                // Had Stop then Start begun a fresh loop, its first pass would have run the second
                // task within the 3 s wait.
                manager.Start();
                Thread.Sleep(3000);

                // The loop that ran the first task sleeps out its interval before the next pass.
                Assert.Null(stored(second).LastExecution);
            }
            finally
            {
                manager.Stop();
                provider.DeleteTask(second.Id);
            }
        }

        [Fact]
        public void UnfinishedBackupsOlderThanAnHourAreClosed()
        {
            var provider = _Role.SqlProvider;
            var server = new SqlServer() { Name = RoleFixture.NewName("srv") };
            // Both backups sit on one server under different databases: one started 2 hours ago,
            // the other 10 minutes ago, either side of the one-hour limit.
            var stale = new SqlDatabaseBackup() { Id = Guid.NewGuid().ToString(), Start = DateTimeOffset.UtcNow.AddHours(-2), Status = "Backup in progress",
                Database = new SqlDatabase() { Server = server, Name = "sales", Status = "Backup in progress" } };
            var recent = new SqlDatabaseBackup() { Id = Guid.NewGuid().ToString(), Start = DateTimeOffset.UtcNow.AddMinutes(-10), Status = "Backup in progress",
                Database = new SqlDatabase() { Server = server, Name = "hr", Status = "Backup in progress" } };
            foreach (var backup in new[] { stale, recent })
            {
                // The database row is stored before its backup, since closing a backup also sets
                // its database's status.
                provider.UpsertDatabase(backup.Database);
                provider.UpsertDatabaseBackup(backup);
            }

            provider.CloseUnfinishedSqlBackups();

            // Closing sets the backup to "Backup Error", sets Finish, writes an Error log
            // mentioning "Timeout" and marks the database "Backup Error" too.
            var closed = provider.ListDatabaseBackups(server.Name, "sales").Single();
            Assert.Equal("Backup Error", closed.Status);
            Assert.NotNull(closed.Finish);
            Assert.Contains(provider.ListDatabaseBackupLogs(server.Name, "sales", stale.Id), l => l.MessageCategory == "Error" && l.Message.Contains("Timeout"));
            Assert.Equal("Backup Error", provider.ListDatabases(server.Name).Single(d => d.Name == "sales").Status);
            var open = provider.ListDatabaseBackups(server.Name, "hr").Single();
            Assert.Equal("Backup in progress", open.Status);
            Assert.Null(open.Finish);
        }
    }
}
