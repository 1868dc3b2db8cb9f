/*
 * Table context for SqlDatabaseBackupEntity rows, kept in the "sqldatabasebackups" table named by
 * the GetTableName override and reached through the given CloudTableClient.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace BackupManager.Sql.Data
{
    public class SqlDatabaseBackupEntityContext : BackupManager.Storage.TableContextBase<SqlDatabaseBackupEntity>
    {
        public SqlDatabaseBackupEntityContext(CloudTableClient cloudTableClient)
            : base(cloudTableClient)
        {
        }

        public override string GetTableName()
        {
            return "sqldatabasebackups";
        }
    }
}
