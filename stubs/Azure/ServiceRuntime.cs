// Stand-in for the Azure role runtime (Microsoft.WindowsAzure.ServiceRuntime, Diagnostics and
// Configuration): the role host stand-in (stubs/RoleHost) hands RoleEnvironment the role's settings
// and a folder for each local resource; the diagnostic monitor copies the configured directories to
// their blob containers in the storage account that its setting names, every scheduled transfer period.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public class LocalResource
    {
        public string Name { get; set; }
        public string RootPath { get; set; }
    }

    public static class RoleEnvironment
    {
        private static IDictionary<string, string> _Settings;
        private static IDictionary<string, string> _LocalResources;

        /// <summary>
        /// In this stub IsAvailable is true only once Initialize has been called, unlike Azure,
        /// where it tells whether the code runs inside a role at all.
        /// </summary>
        public static bool IsAvailable { get { return _Settings != null; } }

        /// <summary>Called by the role host stand-in with the role's settings and local resource folders.</summary>
        public static void Initialize(IDictionary<string, string> settings, IDictionary<string, string> localResources)
        {
            _Settings = settings;
            _LocalResources = localResources;
        }

        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            string value;
            if (!IsAvailable || !_Settings.TryGetValue(configurationSettingName, out value))
                throw new RoleEnvironmentException("Setting not found: " + configurationSettingName);
            return value;
        }

        public static LocalResource GetLocalResource(string localResourceName)
        {
            string path;
            if (!IsAvailable || !_LocalResources.TryGetValue(localResourceName, out path))
                throw new RoleEnvironmentException("Local resource not found: " + localResourceName);
            return new LocalResource { Name = localResourceName, RootPath = path };
        }
    }

    public class RoleEnvironmentException : Exception
    {
        public RoleEnvironmentException(string message) : base(message)
        {
        }
    }

    public abstract class RoleEntryPoint
    {
        public virtual bool OnStart()
        {
            return true;
        }

        public virtual void Run()
        {
            Thread.Sleep(Timeout.Infinite);
        }

        public virtual void OnStop()
        {
        }
    }
}

namespace Microsoft.WindowsAzure.Diagnostics
{
    public class DirectoryConfiguration
    {
        public string Container { get; set; }
        public int DirectoryQuotaInMB { get; set; }
        public string Path { get; set; }
    }

    public class DirectoriesBufferConfiguration
    {
        public DirectoriesBufferConfiguration()
        {
            DataSources = new List<DirectoryConfiguration>();
        }

        public TimeSpan ScheduledTransferPeriod { get; set; }
        public IList<DirectoryConfiguration> DataSources { get; private set; }
    }

    public class DiagnosticMonitorConfiguration
    {
        public DiagnosticMonitorConfiguration()
        {
            Directories = new DirectoriesBufferConfiguration();
        }

        public DirectoriesBufferConfiguration Directories { get; private set; }
    }

    public class DiagnosticMonitor
    {
        private static Timer _TransferTimer;

        public static DiagnosticMonitorConfiguration GetDefaultInitialConfiguration()
        {
            return new DiagnosticMonitorConfiguration();
        }

        public static DiagnosticMonitor Start(string diagnosticsStorageAccountConfigurationSettingName, DiagnosticMonitorConfiguration initialConfiguration)
        {
            var account = CloudStorageAccount.Parse(Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment.GetConfigurationSettingValue(diagnosticsStorageAccountConfigurationSettingName));
            var directories = initialConfiguration.Directories;
            // Each directory is copied whole on every period and DirectoryQuotaInMB is never read,
            // unlike Azure's diagnostic monitor, which holds each directory's buffer to that
            // quota.
            _TransferTimer = new Timer(state => TransferDirectories(account, directories), null, directories.ScheduledTransferPeriod, directories.ScheduledTransferPeriod);
            return new DiagnosticMonitor();
        }

        private static void TransferDirectories(CloudStorageAccount account, DirectoriesBufferConfiguration directories)
        {
            foreach (var directory in directories.DataSources)
            {
                try
                {
                    var container = account.CreateCloudBlobClient().GetContainerReference(directory.Container);
                    container.CreateIfNotExists();
                    foreach (string file in Directory.GetFiles(directory.Path, "*", SearchOption.AllDirectories))
                    {
                        using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            container.GetBlockBlobReference(file.Substring(directory.Path.Length).TrimStart(Path.DirectorySeparatorChar)).UploadFromStream(stream);
                    }
                }
                catch (Exception)
                {
                    // Tried again at the next transfer period.
                }
            }
        }
    }
}

namespace Microsoft.WindowsAzure
{
    using Microsoft.WindowsAzure.ServiceRuntime;

    public static class CloudConfigurationManager
    {
        /// <summary>The role's setting where the role runtime has one, else the appSettings value.</summary>
        public static string GetSetting(string name)
        {
            if (RoleEnvironment.IsAvailable)
            {
                try
                {
                    return RoleEnvironment.GetConfigurationSettingValue(name);
                }
                catch (RoleEnvironmentException)
                {
                }
            }
            return ConfigurationManager.AppSettings[name];
        }
    }
}
