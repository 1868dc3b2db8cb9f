/*
 * Describes a blob storage target: the account name, its key, the container and a format string
 * for blob names. Each setter passes through the inherited SetField, and the key is held as a
 * plain string property like the others.
 */
namespace BackupContracts.Storage
{
    public class BlobStorageDestination : ModelBase
    {

        private string _StorageAccount;
        private string _StorageKey;
        private string _Container;
        private string _BlobNameFormat;

        public string StorageAccount { get { return _StorageAccount; }set { SetField(ref _StorageAccount, value, () => StorageAccount); } }
        public string StorageKey { get { return _StorageKey; }set { SetField(ref _StorageKey, value, () => StorageKey); } }
        public string Container { get { return _Container; }set { SetField(ref _Container, value, () => Container); } }
        public string BlobNameFormat { get { return _BlobNameFormat; }set { SetField(ref _BlobNameFormat, value, () => BlobNameFormat); } }
    }
}
