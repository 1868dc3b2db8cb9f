/*
 * Backup tests against a SQL server registered through BackupService: they list databases with the
 * stored login, run CopyAndBackupToBlob directly and through a scheduled TaskManager run, and
 * check the uploaded bacpac blobs, the database and backup rows, the backup logs and the removal
 * of temporary database copies. Results are read back through the fixture's SqlDatabaseProvider
 * and storage account. Blob containers are either uniquely named per run or compared against their
 * contents before the run, so earlier runs do not disturb the counts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using BackupContracts.Sql;
using BackupContracts.Tasks;
using BackupManager.Configuration;
using BackupManager.Services;
using BackupManager.Sql;
using BackupManager.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;
using Task = BackupContracts.Tasks.Task;

namespace BackupManager.Tests
{
    /// <summary>
    /// Backups against the SQL Azure stand-in's demosqlserver, seeded from stubs/sqlservers.json.
    /// </summary>
    [Collection("Role")]
    public class SqlBackupTests
    {
        private const string _Server = "demosqlserver";
        private const string _Login = "sqladmin";
        private const string _Password = "Backup-Demo-2026";

        private readonly RoleFixture _Role;
        private readonly BackupService _Service = new BackupService();

        public SqlBackupTests(RoleFixture role)
        {
            _Role = role;
        }

        private SqlServer RegisterServer(string password = _Password)
        {
            // The right password always registers under the same fixed id, so repeated calls
            // update one server row; any other password gets a new id and so a separate server.
            string id = password == _Password ? "tests-" + _Server : Guid.NewGuid().ToString();
            var server = new SqlServer() { Id = id, Name = _Server, User = _Login, Password = password };
            _Service.UpsertSqlServer(server);
            return server;
        }

        private static List<string> BackupBlobs(CloudBlobContainer container, string database)
        {
            // Flat listing of every blob under "server/database/", giving paths that start with
            // the container name.
            return container.ListBlobs(_Server + "/" + database + "/", true).Select(b => b.Uri.AbsolutePath).ToList();
        }

        [Fact]
        public void ListSqlDatabasesLogsInWithTheStoredPassword()
        {
            var server = RegisterServer();
            var wrong = RegisterServer("not the password");
            try
            {
                var names = _Service.ListSqlDatabases(server.Id).Select(d => d.Name).ToList();
                Assert.Contains("master", names);
                Assert.Contains("shop", names);
                Assert.Contains("hr", names);
                // The service logs in with the password stored for that server id, so the wrong
                // one fails with SQL's "Login failed".
                Assert.Contains("Login failed", Assert.ThrowsAny<SqlException>(() => _Service.ListSqlDatabases(wrong.Id)).Message);
            }
            finally
            {
                _Service.DeleteSqlServer(wrong.Id);
            }
        }

        [Fact]
        public void CopyAndBackupToBlobUploadsTheBacpacAndKeepsMaxHistory()
        {
            RegisterServer();
            var container = _Role.StorageAccount.CreateCloudBlobClient().GetContainerReference(RoleFixture.NewName("backups"));
            // The storage key is exported and passed as a caller would, together with the
            // development account name.
            string key = _Role.StorageAccount.Credentials.ExportBase64EncodedKey();
            // Set one second back to give slack for the later-than checks below.
            var started = DateTimeOffset.UtcNow.AddSeconds(-1);

            // The last argument is the number of backups to keep for the database, two here.
            _Service.CopyAndBackupToBlob(_Server, "shop", _Login, _Password, "devstoreaccount1", key, container.Name, 2);

            var blobName = BackupBlobs(container, "shop").Single();
            // Blob layout is container/server/database/UTC date/ then a name starting "shop ";
            // AbsolutePath escapes the space, hence the unescaping, e.g.
            // "/backups1a2b3c4d5e/demosqlserver/shop/2026-03-05/shop ...".
            Assert.StartsWith("/" + container.Name + "/" + _Server + "/shop/" + DateTime.UtcNow.ToString("yyyy-MM-dd") + "/shop ", Uri.UnescapeDataString(blobName));
            var blob = (CloudBlockBlob)container.ListBlobs(_Server + "/shop/", true).Single();
            // A bacpac is a zip archive; its model.xml must name the shop database's Customers
            // table.
            using (var zip = new ZipArchive(blob.OpenRead()))
                Assert.Contains("Customers", new StreamReader(zip.GetEntry("model.xml").Open()).ReadToEnd());
            var database = _Role.SqlProvider.ListDatabases(_Server).Single(d => d.Name == "shop");
            Assert.Equal("Backup Ready", database.Status);
            Assert.True(database.LastBackup > started);
            var backup = _Role.SqlProvider.ListDatabaseBackups(_Server, "shop").Single(b => b.Start > started);
            Assert.Equal(blob.Uri.ToString(), backup.BackupUrl);
            Assert.NotNull(backup.Finish);
            var logs = _Role.SqlProvider.ListDatabaseBackupLogs(_Server, "shop", backup.Id).Select(l => l.Message).ToList();
            Assert.Contains(logs, m => m.StartsWith("Copying 'shop'"));
            Assert.Contains(logs, m => m == "Exporting data from database: Completed");
            Assert.Contains(logs, m => m.StartsWith("Backup uploaded to blob"));
            // The backup works from a temporary copy whose name ends "_SqlStrBkp"; the log records
            // its deletion and no "_Bkp_" database is left on the server.
            Assert.Contains(logs, m => m.EndsWith("_SqlStrBkp' deleted."));
            Assert.DoesNotContain(_Role.SqlProvider.FetchDatabases(RegisterServer().Id), d => d.Name.Contains("_Bkp_"));

            _Service.CopyAndBackupToBlob(_Server, "shop", _Login, _Password, "devstoreaccount1", key, container.Name, 2);
            _Service.CopyAndBackupToBlob(_Server, "shop", _Login, _Password, "devstoreaccount1", key, container.Name, 2);
            var kept = BackupBlobs(container, "shop");
            // Three backups made with a limit of two: the first blob is the one removed.
            Assert.Equal(2, kept.Count);
            Assert.DoesNotContain(blobName, kept);
        }

        [Fact]
        public void BackupOfAMissingDatabaseLogsTheErrorAndWaitsForTheMaintenanceTask()
        {
            RegisterServer();
            string key = _Role.StorageAccount.Credentials.ExportBase64EncodedKey();

            _Service.CopyAndBackupToBlob(_Server, "nosuchdb", _Login, _Password, "devstoreaccount1", key, "missingdb", 2);

            // Earlier runs may have left backups of the same database, so the latest by Start is
            // the one from this run.
            var backup = _Role.SqlProvider.ListDatabaseBackups(_Server, "nosuchdb").OrderBy(b => b.Start).Last();
            // The failed backup is left unfinished, for the maintenance task that closes stale
            // backups.
            Assert.Null(backup.Finish);
            var logs = _Role.SqlProvider.ListDatabaseBackupLogs(_Server, "nosuchdb", backup.Id);
            Assert.Contains(logs, l => l.MessageCategory == "Error" && l.Exception.Contains("nosuchdb"));
            // The failure comes before any export, so no DAC messages are logged.
            Assert.DoesNotContain(logs, l => l.MessageCategory == "DAC Message");
        }

        [Fact]
        public void ScheduledTaskBacksUpIntoTheDefaultContainer()
        {
            var server = RegisterServer();
            var task = new Task() { Id = Guid.NewGuid().ToString(), Name = "Backup hr", Enabled = true };
            task.Actions.Add(new SqlBackupTaskAction() { Database = new SqlDatabase() { Name = "hr", ServerId = server.Id } });
            task.Schedules.Add(new Schedule() { ScheduleType = ScheduleType.OneTime, Start = DateTimeOffset.UtcNow.AddMinutes(-1) });
            _Service.UpsertTask(task);
            // The default container is shared across runs, so its blobs are listed before the run
            // and only new ones are counted after it.
            var container = _Role.StorageAccount.CreateCloudBlobClient().GetContainerReference(ConfigManager.Instance.DefaultSqlBackupContainerName);
            var before = container.Exists() ? BackupBlobs(container, "hr") : new List<string>();

            var manager = new TaskManager() { Interval = TimeSpan.FromMilliseconds(200) };
            manager.Start();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => new TaskProvider(_Role.StorageAccount).ListTasks().Single(t => t.Id == task.Id).LastExecution.HasValue, TimeSpan.FromSeconds(60)));
            }
            finally
            {
                manager.Stop();
            }

            // Exactly one new backup of hr came from the scheduled run.
            Assert.Single(BackupBlobs(container, "hr").Except(before));
            // The schedule keeps when the run started (to the second), not when the backup finished.
            var run = new TaskProvider(_Role.StorageAccount).ListTasks().Single(t => t.Id == task.Id);
            Assert.InRange((run.LastExecutionStart.Value - run.Schedules.Single().LastExecution.Value).TotalSeconds, 0, 0.999);
            Assert.Equal("Backup Ready", _Role.SqlProvider.ListDatabases(_Server).Single(d => d.Name == "hr").Status);
        }

        [Fact]
        public void CopiesLeftOverAnHourAgoAreDropped()
        {
            var server = RegisterServer();
            // Both copies are created now; only the UTC timestamp in their names, now versus two
            // hours ago, tells DeleteUnfinishedSqlBackupCopies which to drop.
            string fresh = "shop_Bkp_" + DateTime.UtcNow.ToString("yyyy_MM_dd__HH_mm_ss") + "_SqlStrBkp";
            string stale = "shop_Bkp_" + DateTime.UtcNow.AddHours(-2).ToString("yyyy_MM_dd__HH_mm_ss") + "_SqlStrBkp";
            // Connects to master directly, where the copies are created.
            var connection = new SqlConnectionStringBuilder() { DataSource = _Server + ".database.windows.net", InitialCatalog = "master", Encrypt = true, UserID = _Login, Password = _Password };
            using (var conn = new SqlConnection(connection.ToString()))
            {
                conn.Open();
                foreach (var copy in new[] { fresh, stale })
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = "CREATE DATABASE [" + copy + "] AS COPY OF [shop]";
                    cmd.ExecuteNonQuery();
                }

                _Role.SqlProvider.DeleteUnfinishedSqlBackupCopies();

                var names = _Role.SqlProvider.FetchDatabases(server.Id).Select(d => d.Name).ToList();
                Assert.DoesNotContain(stale, names);
                Assert.Contains(fresh, names);
                Assert.Contains("shop", names);
                // The fresh copy is kept by the cleanup, so the test drops it itself.
                var drop = conn.CreateCommand();
                drop.CommandText = "DROP DATABASE [" + fresh + "]";
                drop.ExecuteNonQuery();
            }
        }
    }
}
