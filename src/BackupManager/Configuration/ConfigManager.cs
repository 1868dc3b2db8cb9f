/*
 * Holds the process-wide settings read from cloud configuration in one lazily created shared
 * instance. The first read of Instance builds the object and runs Load before publishing it, so
 * every later reader shares one set of values.
 */
using Microsoft.WindowsAzure;

namespace BackupManager.Configuration
{
    public class ConfigManager
    {
        /// <summary>
        /// Volatile so that a thread seeing a non-null reference also sees the fields Load filled
        /// in before the reference was assigned.
        /// </summary>
        private static volatile ConfigManager _Instance;

        private ConfigManager()
        {
        }

        public static ConfigManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (typeof(ConfigManager))
                    {
                        if (_Instance == null)
                        {
                            // Loads into a local and assigns _Instance last, so no thread can get
                            // an instance whose settings are still empty; the second null check
                            // stops a thread that waited on the lock from loading again.
                            var instance = new ConfigManager();
                            instance.Load();
                            _Instance = instance;
                        }
                    }
                }

                return _Instance;
            }
        }

        public void Load()
        {
            StorageConnectionString = CloudConfigurationManager.GetSetting("StorageConnectionString");
            EncryptionKey = CloudConfigurationManager.GetSetting("EncryptionKey");
            AuthenticationUserName = CloudConfigurationManager.GetSetting("AuthenticationUserName");
            AuthenticationPassword = CloudConfigurationManager.GetSetting("AuthenticationPassword");
            DefaultSqlBackupContainerName = CloudConfigurationManager.GetSetting("DefaultSqlBackupContainerName");
            int backups = 0;
            // A missing or non-numeric setting falls back to 7 copies: "abc" gives 7 and "3" gives
            // 3, while a numeric "0" or negative value is kept as parsed.
            if (!int.TryParse(CloudConfigurationManager.GetSetting("MaximumNumberOfBackupCopies"), out backups))
                backups = 7; // Default value

            MaximumNumberOfBackupCopies = backups;
        }
        /// <summary>
        /// WCF service certificate server name.
        /// </summary>
        public string CertificateServerName { get; set; }

        /// <summary>
        /// Windows Azure Storage connection string.
        /// </summary>
        public string StorageConnectionString { get; set; }

        /// <summary>
        /// Used to encrypt and decrypt SQL credentials some places.
        /// </summary>
        public string EncryptionKey { get; set; }

        /// <summary>
        /// Authentication user name.
        /// </summary>
        public string AuthenticationUserName { get; set; }

        /// <summary>
        /// Authentication password.
        /// </summary>
        public string AuthenticationPassword { get; set; }

        public string DefaultSqlBackupContainerName { get; set; }

        public int MaximumNumberOfBackupCopies { get; set; }
    }
}
