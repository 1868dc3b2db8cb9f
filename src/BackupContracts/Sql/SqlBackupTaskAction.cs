/*
 * Task action naming the SQL database to back up and when it was last backed up, with each setter
 * routed through the inherited SetField.
 */
using BackupContracts.Tasks;
using System;

namespace BackupContracts.Sql
{
    public class SqlBackupTaskAction:TaskAction
    {
        private SqlDatabase _Database;
        private DateTimeOffset _LastBackup;

        public SqlDatabase Database{ get { return _Database; } set { SetField(ref _Database, value, () => Database); } }
        public DateTimeOffset LastBackup { get { return _LastBackup; } set { SetField(ref _LastBackup, value, () => LastBackup); } }
    }
}
