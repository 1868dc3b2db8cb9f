/*
 * Table context for SqlDatabaseEntity rows; its GetTableName override names the "sqldatabases"
 * table, reached through the given CloudTableClient.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace BackupManager.Sql.Data
{
    public class SqlDatabaseEntityContext : BackupManager.Storage.TableContextBase<SqlDatabaseEntity>
    {
        public SqlDatabaseEntityContext(CloudTableClient cloudTableClient)
            : base(cloudTableClient)
        {
        }

        public override string GetTableName()
        {
            return "sqldatabases";
        }
    }
}
