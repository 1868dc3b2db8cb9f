/*
 * Base type for task actions; KnownType lets data-contract serialization accept a
 * SqlBackupTaskAction wherever a TaskAction is expected.
 */
using System.Runtime.Serialization;

namespace BackupContracts.Tasks
{
    [KnownType(typeof(Sql.SqlBackupTaskAction))]
    public class TaskAction:ModelBase
    {
    }
}
