/*
 * Tests of BackupService's storage-backed operations: each test writes through the service or
 * through SqlDatabaseProvider and the table contexts, then reads back through the other side to
 * check what was stored and what the service shows. All classes in the "Role" collection share one
 * RoleFixture, whose role settings give BackupService and the providers the same storage account.
 * Names and ids are made unique per run with Guid and RoleFixture.NewName, so rows left by earlier
 * runs in the shared storage don't match the Single calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using BackupContracts.Sql;
using BackupContracts.Tasks;
using BackupManager.Configuration;
using BackupManager.Services;
using BackupManager.Sql;
using BackupManager.Sql.Data;
using Xunit;

namespace BackupManager.Tests
{
    [Collection("Role")]
    public class BackupServiceStorageTests
    {
        private readonly RoleFixture _Role;
        /// <summary>
        /// Built after xUnit has created the fixture, so the role environment is already loaded
        /// when the service reads its settings.
        /// </summary>
        private readonly BackupService _Service = new BackupService();

        public BackupServiceStorageTests(RoleFixture role)
        {
            _Role = role;
        }

        [Fact]
        public void SqlServersKeepTheirPasswordEncryptedAndHidden()
        {
            var server = new SqlServer() { Id = Guid.NewGuid().ToString(), Name = RoleFixture.NewName("srv"), User = "admin", Password = "S3cret!" };
            _Service.UpsertSqlServer(server);

            // Reads the raw table row, bypassing the service, so the check sees the password as
            // stored rather than as the service returns it.
            var stored = new SqlServerEntityContext(_Role.StorageAccount.CreateCloudTableClient()).GetEntity("servers", server.Id);
            Assert.NotEqual("S3cret!", stored.Password);
            var listed = _Service.ListSqlServers().Single(s => s.Id == server.Id);
            Assert.Equal(server.Name, listed.Name);
            // Listing a server gives its name but never its password.
            Assert.Null(listed.Password);

            // The edit carries no Password; the provider must keep the stored one, which GetServer
            // gives back decrypted as the original text.
            _Service.UpsertSqlServer(new SqlServer() { Id = server.Id, Name = server.Name, User = "other" });
            var edited = _Role.SqlProvider.GetServer(server.Id);
            Assert.Equal("other", edited.User);
            Assert.Equal("S3cret!", edited.Password);

            _Service.DeleteSqlServer(server.Id);
            Assert.DoesNotContain(_Service.ListSqlServers(), s => s.Id == server.Id);
        }

        [Fact]
        public void DatabasesBackupsAndLogsAreListedByServerDatabaseAndBackup()
        {
            string serverName = RoleFixture.NewName("srv");
            var server = new SqlServer() { Name = serverName };
            var database = new SqlDatabase() { Server = server, Name = "sales", Status = "Backup Ready", LastBackup = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero) };
            var provider = _Role.SqlProvider;
            provider.UpsertDatabase(database);
            provider.UpsertDatabase(new SqlDatabase() { Server = new SqlServer() { Name = serverName + "x" }, Name = "sales" });
            var backup = new SqlDatabaseBackup() { Database = database, Id = Guid.NewGuid().ToString(), Start = database.LastBackup, Status = "Backup in progress" };
            provider.UpsertDatabaseBackup(backup);
            var logs = new BackupLogEntityContext(_Role.StorageAccount.CreateCloudTableClient());
            // Log rows are keyed by "server|database|backupId"; the "other" row shares server and
            // database but not the backup id, so it is left out of the per-backup listing yet
            // shows up when every filter is empty.
            logs.Upsert(new BackupLogEntity() { PartitionKey = serverName + "|sales|" + backup.Id, RowKey = "1", Message = "Copying", MessageCategory = "Copy Status" });
            logs.Upsert(new BackupLogEntity() { PartitionKey = serverName + "|sales|other", RowKey = "1", Message = "Other" });

            var listed = _Service.ListDatabases(serverName).Single();
            Assert.Equal("sales", listed.Name);
            Assert.Equal(database.LastBackup, listed.LastBackup);
            // An empty server name lists the databases of every server.
            Assert.Equal(2, _Service.ListDatabases("").Count(d => d.Server.Name.StartsWith(serverName)));

            var backups = _Service.ListDatabaseBackups(serverName, "sales");
            Assert.Equal(backup.Id, backups.Single().Id);
            // Finish was never set on the stored backup, so it comes back null.
            Assert.Null(backups.Single().Finish);
            Assert.Contains(_Service.ListDatabaseBackups("", ""), b => b.Id == backup.Id);

            var log = _Service.ListDatabaseBackupLogs(serverName, "sales", backup.Id).Single();
            Assert.Equal("Copying", log.Message);
            Assert.Equal("Copy Status", log.MessageCategory);
            var allLogs = _Service.ListDatabaseBackupLogs("", "", "");
            Assert.Contains(allLogs, l => l.Message == "Other");
            Assert.Contains(allLogs, l => l.Message == "Copying");
        }

        [Fact]
        public void PublicBlobUrlDownloadsTheBackupWhileTheBareUrlIsRefused()
        {
            // CreateIfNotExists without an access type makes a private container, so the bare blob
            // URI is refused while the URL from GetPublicBlobUrl must carry its own read access.
            var container = _Role.StorageAccount.CreateCloudBlobClient().GetContainerReference("publicurltest");
            container.CreateIfNotExists();
            var blob = container.GetBlockBlobReference(RoleFixture.NewName("backup") + ".bacpac");
            blob.UploadText("bacpac content");

            string url = _Service.GetPublicBlobUrl(blob.Uri.ToString());

            using (var client = new WebClient())
            {
                Assert.Equal("bacpac content", Encoding.UTF8.GetString(client.DownloadData(url)));
                Assert.Throws<WebException>(() => client.DownloadData(blob.Uri));
            }
        }

        [Fact]
        public void TasksComeBackWithTheirActionsSchedulesAndServers()
        {
            var server = new SqlServer() { Id = Guid.NewGuid().ToString(), Name = RoleFixture.NewName("srv"), User = "admin", Password = "pw" };
            _Service.UpsertSqlServer(server);
            var task = new Task() { Id = Guid.NewGuid().ToString(), Name = "Nightly", Enabled = true };
            foreach (var name in new[] { "sales", "hr" })
                task.Actions.Add(new SqlBackupTaskAction() { Database = new SqlDatabase() { Name = name, ServerId = server.Id, Server = server } });
            // Every 2 weeks on days-of-week 1 and 5; the monthly schedule runs on days 1 and 15 of
            // months 3, 6 and 9 and already has a LastExecution.
            var weekly = new Schedule() { ScheduleType = ScheduleType.Weekly, RecurEveryX = 2, Start = new DateTimeOffset(2026, 3, 1, 22, 30, 0, TimeSpan.Zero) };
            weekly.DaysOfWeekIds = new[] { 1, 5 }.ToList();
            var monthly = new Schedule() { ScheduleType = ScheduleType.Monthly, Start = new DateTimeOffset(2026, 3, 1, 1, 0, 0, TimeSpan.Zero), LastExecution = new DateTimeOffset(2026, 4, 1, 1, 0, 0, TimeSpan.Zero) };
            monthly.DaysIds = new[] { 1, 15 }.ToList();
            monthly.MonthsIds = new[] { 3, 6, 9 }.ToList();
            task.Schedules.Add(weekly);
            task.Schedules.Add(monthly);

            _Service.UpsertTask(task);
            var listed = _Service.ListTasks().Single(t => t.Id == task.Id);

            Assert.Equal("Nightly", listed.Name);
            Assert.True(listed.Enabled);
            // Action order survives the round trip, and each action's server is resolved back to
            // the registered server by its ServerId.
            Assert.Equal(new[] { "sales", "hr" }, listed.Actions.Cast<SqlBackupTaskAction>().Select(a => a.Database.Name));
            Assert.All(listed.Actions.Cast<SqlBackupTaskAction>(), a => Assert.Equal(server.Name, a.Database.Server.Name));
            // ToString comparison covers each schedule's type and recurrence fields as far as
            // ToString shows them; days of week are ordered before comparing, since stored order
            // is not asserted.
            Assert.Equal(new[] { weekly.ToString(), monthly.ToString() }, listed.Schedules.Select(s => s.ToString()));
            Assert.Equal(weekly.Start, listed.Schedules[0].Start);
            Assert.Equal(new[] { 1, 5 }, listed.Schedules[0].DaysOfWeekIds.OrderBy(i => i));

            // The task is deleted before the server its actions point to.
            _Service.DeleteTask(task.Id);
            _Service.DeleteSqlServer(server.Id);
            Assert.DoesNotContain(_Service.ListTasks(), t => t.Id == task.Id);
        }

        [Fact]
        public void EditingAScheduleDateOrTimeKeepsTheOtherAsShown()
        {
            // Stored with an offset other than this machine's, as when it was saved on the other side of a clock change.
            var start = new DateTimeOffset(2026, 3, 1, 2, 30, 0, TimeSpan.FromHours(5));
            var schedule = new Schedule() { ScheduleType = ScheduleType.Daily, Start = start };
            // StartDate is the date of Start in this machine's local time: on a UTC machine 02:30
            // at +05:00 is 21:30 on 2026-02-28, so StartDate is 2026-02-28.
            Assert.Equal(start.LocalDateTime.Date, schedule.StartDate);

            // Changing the date keeps the shown local time of day, 21:30 in the UTC example.
            schedule.StartDate = new DateTime(2026, 3, 5);
            Assert.Equal(start.LocalDateTime.TimeOfDay, schedule.StartTime.TimeOfDay);
            // Only the time of day of this value is used; its date 2000-01-01 is dropped and the
            // date set above stays.
            schedule.StartTime = new DateTime(2000, 1, 1, 8, 15, 0);
            Assert.Equal(new DateTime(2026, 3, 5, 8, 15, 0), schedule.StartTime);
            Assert.Equal(new DateTime(2026, 3, 5), schedule.StartDate);
        }
    }
}
