/*
 * Test fixture that locates the repository by walking up from the test binaries to
 * BackupManager.slnx, loads the web role's settings and local resources through RoleHost.LoadRole
 * into a fresh temporary data folder, and hands tests a storage account and SqlDatabaseProvider
 * built from those settings.
 */
using System;
using System.IO;
using Microsoft.WindowsAzure.Storage;
using BackupManager.Configuration;
using Xunit;

namespace BackupManager.Tests
{
    /// <summary>
    /// Gives the tests the web role's own settings and local resources, as the role host does.
    /// </summary>
    public class RoleFixture
    {
        public RoleFixture()
        {
            RepositoryRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(RepositoryRoot, "BackupManager.slnx")))
                RepositoryRoot = Path.GetDirectoryName(RepositoryRoot.TrimEnd(Path.DirectorySeparatorChar));
            RoleDirectory = Path.Combine(RepositoryRoot, "src", "WebRole");
            // A new folder per fixture keeps local resource folders of different runs apart.
            DataDirectory = Path.Combine(Path.GetTempPath(), "backupmanager-tests-" + Guid.NewGuid().ToString("N"));
            RoleHost.RoleHost.LoadRole(RoleDirectory, DataDirectory);
        }

        public string RepositoryRoot { get; private set; }
        public string RoleDirectory { get; private set; }
        public string DataDirectory { get; private set; }

        public CloudStorageAccount StorageAccount
        {
            // Parsed anew on each get from the role's storage connection setting.
            get { return CloudStorageAccount.Parse(ConfigManager.Instance.StorageConnectionString); }
        }

        public BackupManager.Sql.SqlDatabaseProvider SqlProvider
        {
            get { return new BackupManager.Sql.SqlDatabaseProvider(StorageAccount, ConfigManager.Instance.EncryptionKey); }
        }

        public static string NewName(string prefix)
        {
            // Prefix plus the first 10 hex digits of a new Guid, e.g. "srv" gives a 13-character
            // name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }
    }

    /// <summary>
    /// xUnit creates one RoleFixture for all classes in the "Role" collection and runs those
    /// classes one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("Role")]
    public class RoleCollection : ICollectionFixture<RoleFixture>
    {
    }
}
