// Role host stand-in: does the part of the Azure role host and IIS for the web role in src/WebRole.
// It gives RoleEnvironment the role's settings (ServiceConfiguration.cscfg) and a folder for each
// local resource (ServiceDefinition.csdef), hosts the service that the role's .svc file names with
// the role's own Web.config on a loopback port, calls WebRole.OnStart, runs Run, and calls OnStop
// when it is stopped (Ctrl+C).
//   usage: RoleHost.exe ROLE_DIRECTORY PORT DATA_DIRECTORY
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace RoleHost
{
    public class RoleHost : MarshalByRefObject
    {
        private static readonly XNamespace _Configuration = "http://schemas.microsoft.com/ServiceHosting/2008/10/ServiceConfiguration";
        private static readonly XNamespace _Definition = "http://schemas.microsoft.com/ServiceHosting/2008/10/ServiceDefinition";

        private ServiceHost _ServiceHost;
        private RoleEntryPoint _Role;

        /// <summary>Gives RoleEnvironment the role's settings and a folder under dataDirectory for each local resource.</summary>
        public static void LoadRole(string roleDirectory, string dataDirectory)
        {
            var settings = XDocument.Load(Path.Combine(roleDirectory, "ServiceConfiguration.cscfg"))
                .Descendants(_Configuration + "Setting")
                .ToDictionary(s => (string)s.Attribute("name"), s => (string)s.Attribute("value"));
            var localResources = XDocument.Load(Path.Combine(roleDirectory, "ServiceDefinition.csdef"))
                .Descendants(_Definition + "LocalStorage")
                .ToDictionary(r => (string)r.Attribute("name"),
                    r => Directory.CreateDirectory(Path.Combine(dataDirectory, (string)r.Attribute("name"))).FullName + Path.DirectorySeparatorChar);
            RoleEnvironment.Initialize(settings, localResources);
        }

        /// <summary>Creates the role's application domain, configured by the role's Web.config, and a host in it.</summary>
        public static RoleHost Create(string roleDirectory)
        {
            var setup = new AppDomainSetup()
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(roleDirectory, "Web.config")
            };
            var domain = AppDomain.CreateDomain("WebRole", null, setup);
            return (RoleHost)domain.CreateInstanceAndUnwrap(typeof(RoleHost).Assembly.FullName, typeof(RoleHost).FullName);
        }

        /// <summary>Loads the role, hosts its service and starts the role; returns the service's address.</summary>
        public string Start(string roleDirectory, int port, string dataDirectory)
        {
            LoadRole(roleDirectory, dataDirectory);

            // Single() throws unless the role folder holds exactly one .svc file, while IIS hosts
            // every .svc file in an application.
            string svcFile = Directory.GetFiles(roleDirectory, "*.svc").Single();
            string serviceType = Regex.Match(File.ReadAllText(svcFile), "Service=\"([^\"]+)\"").Groups[1].Value;
            var address = new Uri(string.Format("http://127.0.0.1:{0}/{1}", port, Path.GetFileName(svcFile)));
            _ServiceHost = new ServiceHost(Type.GetType(serviceType, true), address);
            _ServiceHost.Open();
            // As IIS-hosted WCF does; Mono's WCF itself sends the configured trace sources nothing.
            Trace(TraceEventType.Information, "ServiceHost opened: {0} at {1}", serviceType, address);

            _Role = new WebRole.WebRole();
            if (!_Role.OnStart())
                throw new InvalidOperationException("The role's OnStart returned false.");
            new Thread(() => _Role.Run()) { IsBackground = true }.Start();

            return address.ToString();
        }

        public void Stop()
        {
            _Role.OnStop();
            _ServiceHost.Close();
            Trace(TraceEventType.Information, "ServiceHost closed: {0}", _ServiceHost.Description.ServiceType);
        }

        private static void Trace(TraceEventType eventType, string format, params object[] args)
        {
            var source = new TraceSource("System.ServiceModel");
            source.TraceEvent(eventType, 0, format, args);
            source.Flush();
        }

        public static void Main(string[] args)
        {
            var host = Create(Path.GetFullPath(args[0]));
            string address = host.Start(Path.GetFullPath(args[0]), int.Parse(args[1]), Path.GetFullPath(args[2]));
            Console.WriteLine("BackupService is listening at " + address + " (Ctrl+C stops the role)");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            host.Stop();
        }
    }
}
