/*
 * Table context for BackupLogEntity rows; its GetTableName override names the "backuplog" table,
 * reached through the given CloudTableClient.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace BackupManager.Sql.Data
{
    public class BackupLogEntityContext : BackupManager.Storage.TableContextBase<BackupLogEntity>
    {
        public BackupLogEntityContext(CloudTableClient cloudTableClient)
            : base(cloudTableClient)
        {
        }

        public override string GetTableName()
        {
            return "backuplog";
        }
    }
}
