/*
 * Integration tests that drive the web role through a shared role fixture. The first starts a role
 * host on port 18080, saves a SQL server through the data source while signed in, and checks that
 * a wrong password or an unknown user is refused. It then removes the record through the service
 * directly and reads the WCF trace once the host stops. The second clears maintenance tasks, calls
 * OnStart, checks the installer packages and their logs, then runs the role until exactly two
 * maintenance tasks exist.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BackupContracts.Sql;
using BackupManager.Configuration;
using BackupManager.Tasks;
using BackupManager.Tasks.Data;
using Silverlight.DataSources;
using Xunit;

namespace BackupManager.Tests
{
    [Collection("Role")]
    public class WebRoleTests
    {
        /// <summary>
        /// Shared by every test in the "Role" collection; supplies the role and data directories
        /// and the storage account.
        /// </summary>
        private readonly RoleFixture _Role;

        public WebRoleTests(RoleFixture role)
        {
            _Role = role;
        }

        [Fact]
        public void SignedInClientReachesTheHostedServiceAndOthersAreRefused()
        {
            string dataDirectory = Path.Combine(_Role.DataDirectory, "hosted");
            var host = RoleHost.RoleHost.Create(_Role.RoleDirectory);
            host.Start(_Role.RoleDirectory, 18080, dataDirectory);
            try
            {
                var dataSource = BackupServiceDataSource.Instance;
                dataSource.User = ConfigManager.Instance.AuthenticationUserName;
                dataSource.Password = ConfigManager.Instance.AuthenticationPassword;
                Assert.True(dataSource.AuthenticateAsync().Result);
                var server = new SqlServer() { Id = Guid.NewGuid().ToString(), Name = RoleFixture.NewName("srv"), User = "u", Password = "p" };
                Assert.True(dataSource.SaveSqlServerAsync(server).Result);
                Assert.Contains(dataSource.ListAllServersAsync().Result, s => s.Id == server.Id);

                // With the wrong password, authentication and removal must both fail, so the saved
                // server should still be listed by the service below.
                dataSource.Password = "wrong";
                Assert.False(dataSource.AuthenticateAsync().Result);
                Assert.False(dataSource.RemoveSqlServerAsync(server).Result);
                dataSource.User = "intruder";
                dataSource.Password = ConfigManager.Instance.AuthenticationPassword;
                Assert.False(dataSource.AuthenticateAsync().Result);
                // Called directly without the data source's credentials, so it confirms the record
                // survived and then deletes it.
                var service = new BackupManager.Services.BackupService();
                Assert.Contains(service.ListSqlServers(), s => s.Id == server.Id);
                service.DeleteSqlServer(server.Id);
            }
            finally
            {
                host.Stop();
            }

            // Read only after Stop in the finally block; the log name appears twice, once as the
            // folder and once as the file.
            string trace = File.ReadAllText(Path.Combine(dataDirectory, "WebRole.svclog", "WebRole.svclog"));
            Assert.Contains("<Source Name=\"System.ServiceModel\" />", trace);
            Assert.Contains("ServiceHost opened: BackupManager.Services.BackupService", trace);
        }

        [Fact]
        public void OnStartInstallsTheDacFrameworkAndRunStartsTheScheduler()
        {
            var tasks = new TaskEntityContext(_Role.StorageAccount.CreateCloudTableClient());
            // Clearing existing maintenance tasks first means the count of 2 checked later comes
            // only from what Run creates.
            foreach (var maintenance in new TaskProvider(_Role.StorageAccount).ListMaintenanceTasks())
                tasks.Delete("maintenance", maintenance.Id);

            var role = new WebRole.WebRole();
            Assert.True(role.OnStart());
            string setup = Path.Combine(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.GetLocalResource("BackupLocalStorage").RootPath, "Setup");
            foreach (var package in new[] { "SQLSysClrTypes.msi", "SqlDom.msi", "DACFramework.msi" })
            {
                Assert.True(File.Exists(Path.Combine(setup, package)));
                Assert.Contains("installed: " + package, File.ReadAllText(Path.Combine(setup, package + ".txt")));
            }

            // Background thread keeps Run from blocking the test or keeping the process alive;
            // SpinUntil polls storage for up to 30 seconds.
            new Thread(role.Run) { IsBackground = true }.Start();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => new TaskProvider(_Role.StorageAccount).ListMaintenanceTasks().Count == 2, TimeSpan.FromSeconds(30)));
                var names = new TaskProvider(_Role.StorageAccount).ListMaintenanceTasks().Select(t => t.Name).OrderBy(n => n);
                Assert.Equal(new[] { "CloseUnfinishedSqlBackups", "DeleteUnfinishedSqlBackupCopies" }, names);
            }
            finally
            {
                // In finally so the role is stopped even when an assertion fails.
                role.OnStop();
            }
        }
    }
}
