/*
 * Table context for SqlServerEntity rows, kept in the "sqlservers" table that the GetTableName
 * override names and reached through the given CloudTableClient.
 */
using Microsoft.WindowsAzure.Storage.Table;
using BackupManager.Storage;

namespace BackupManager.Sql.Data
{
    public class SqlServerEntityContext : BackupManager.Storage.TableContextBase<SqlServerEntity>
    {
        public SqlServerEntityContext(CloudTableClient cloudTableClient)
            : base(cloudTableClient)
        {
        }

        public override string GetTableName()
        {
            return "sqlservers";
        }
    }
}
