/*
 * Describes one backup run of a SqlDatabase: its Id, a Status string, the URL of the backup, and
 * Start and Finish times. Start and Finish are nullable, so either may stay unset. Every setter
 * goes through the inherited SetField with a lambda naming the property.
 */
using System;


namespace BackupContracts.Sql
{
    public class SqlDatabaseBackup : ModelBase
    {
        private SqlDatabase _Database;
        private DateTimeOffset? _Start;
        private DateTimeOffset? _Finish;
        private string _Id;
        private string _Status;
        private string _BackupUrl;

        public SqlDatabase Database { get { return _Database; } set { SetField(ref _Database, value, () => Database); } }
        public DateTimeOffset? Start { get { return _Start; } set { SetField(ref _Start, value, () => Start); } }
        public DateTimeOffset? Finish { get { return _Finish; } set { SetField(ref _Finish, value, () => Finish); } }
        public string Id { get { return _Id; } set { SetField(ref _Id, value, () => Id); } }
        public string Status { get { return _Status; } set { SetField(ref _Status, value, () => Status); } }
        public string BackupUrl { get { return _BackupUrl; } set { SetField(ref _BackupUrl, value, () => BackupUrl); } }
    }
}
