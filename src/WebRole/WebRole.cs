/*
 * Sets up an Azure web role. On start it configures diagnostics so that trace files written under
 * a local resource are copied to storage, then downloads and silently installs six MSI packages
 * before the role reports itself started. Run creates and starts a TaskManager that lives for the
 * role's lifetime, and OnStop stops it, relying on Run having set that field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using BackupManager.Tasks;
using Microsoft.WindowsAzure.Diagnostics;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace WebRole
{
    /// <summary>
    /// Writes trace events as XML into a fixed file name inside the same local resource directory
    /// that GetLogDirectory hands to the diagnostic monitor, so these files are the ones
    /// transferred.
    /// </summary>
    public class AzureLocalStorageTraceListener : XmlWriterTraceListener
    {
        public AzureLocalStorageTraceListener() : base(
                Path.Combine(GetLogDirectory().Path,
                    "WebRole.svclog"))
        {
        }

        /// <summary>
        /// Builds a new configuration on each call. The 10 MB quota caps the local directory, and
        /// the container names where transferred files land.
        /// </summary>
        public static DirectoryConfiguration GetLogDirectory()
        {
            var dc = new DirectoryConfiguration();
            dc.Container = "wad-tracefiles";
            dc.DirectoryQuotaInMB = 10;
            dc.Path = RoleEnvironment.GetLocalResource("WebRole.svclog").RootPath;
            return dc;
        }
    }

    public class WebRole : RoleEntryPoint
    {
        private TaskManager _TaskManager;

        public override bool OnStart()
        {
            var dmc = DiagnosticMonitor.GetDefaultInitialConfiguration();
            // Directory data sources are copied to storage every 15 minutes.
            dmc.Directories.ScheduledTransferPeriod =
                TimeSpan.FromMinutes(15);

            dmc.Directories.DataSources.Add(AzureLocalStorageTraceListener.GetLogDirectory());
            DiagnosticMonitor.Start("StorageConnectionString", dmc);

            InstallDacFramework();

            return base.OnStart();
        }

        private void InstallDacFramework()
        {
            var localStoragePath = RoleEnvironment.GetLocalResource("BackupLocalStorage").RootPath;
            var setupPath = Path.Combine(localStoragePath, "Setup");
            if (!Directory.Exists(setupPath))
            {
                Directory.CreateDirectory(setupPath);
            }

            // The bitwise OR adds TLS 1.2 to the enabled protocols without removing any already
            // set, before the HTTPS downloads start.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // Packages are handled strictly one after another, x86 first and then x64. Each
            // download completes and its installer exits before the next begins.
            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x86/SQLSysClrTypes.msi");
            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x86/SqlDom.msi");
            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x86/DACFramework.msi");

            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x64/SQLSysClrTypes.msi");
            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x64/SqlDom.msi");
            DownloadAndInstall(setupPath, "https://download.microsoft.com/download/4/B/1/4B1E9B0E-A4F3-4715-B417-31C82302A70A/ENU/x64/DACFramework.msi");
        }

        private void DownloadAndInstall(string setupPath, string url)
        {
            // The last URL segment becomes the file name. For example, ".../x64/SqlDom.msi" gives
            // "SqlDom.msi". The x86 and x64 files share names, so each x64 download overwrites the
            // x86 file after that file was installed.
            var filename = url.Split('/').Last();
            var filepath = Path.Combine(setupPath, filename);

            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(url, filepath);
            }

            InstallMsiFile(filepath);
        }

        private void InstallMsiFile(string msiPath)
        {
            try
            {
                const string command = "msiexec.exe";
                // /qn runs with no UI, /i installs the package, and /l*v writes a verbose log
                // beside it named after the MSI plus ".txt".
                var arguments =
                    Environment.ExpandEnvironmentVariables(String.Format("/qn /i  \"{0}\" /l*v \"{0}.txt\"", msiPath));

                using (Process p = Process.Start(command, arguments))
                {
                    // Blocking here keeps installs from overlapping.
                    p.WaitForExit();
                }
            }
            catch
            {
            }
        }

        public override void Run()
        {
            _TaskManager = new TaskManager();
            _TaskManager.Start();

            // Reached once Start returns; the base Run then blocks the role thread.
            base.Run();
        }

        public override void OnStop()
        {
            // Tasks are stopped before the base shutdown runs.
            _TaskManager.Stop();

            base.OnStop();
        }
    }
}
