/*
 * Binds TaskEntity to the "tasks" table, which holds both the task partition and the maintenance
 * partition.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace BackupManager.Tasks.Data
{
    public class TaskEntityContext : BackupManager.Storage.TableContextBase<TaskEntity>
    {
        public TaskEntityContext(CloudTableClient cloudTableClient)
            : base(cloudTableClient)
        {
        }

        public override string GetTableName()
        {
            return "tasks";
        }
    }
}
