/*
 * Table row for a SQL server's name, user and password; Password carries the DoNotUpdateIfIsNull
 * marker from the storage layer.
 */
using Microsoft.WindowsAzure.Storage.Table.DataServices;

namespace BackupManager.Sql.Data
{
    public class SqlServerEntity : TableServiceEntity
    {
        public string Name { get; set; }
        public string User { get; set; }
        [BackupManager.Storage.DoNotUpdateIfIsNull]
        public string Password { get; set; }
    }
}
