/*
 * Bindable model of one database on a SQL server, with every setter going through SetField. It
 * carries both the server object and its id, and TaskProvider stores only Name and ServerId when
 * it saves a backup action.
 */
using System;

namespace BackupContracts.Sql
{
    public class SqlDatabase : ModelBase
    {
        private string _Name;
        private SqlServer _Server;
        private string _ServerId;
        private DateTimeOffset? _LastBackup;
        private string _Status;

        public string Name { get { return _Name; } set { SetField(ref _Name, value, () => Name); } }
        public SqlServer Server { get { return _Server; } set { SetField(ref _Server, value, () => Server); } }
        public string ServerId { get { return _ServerId; } set { SetField(ref _ServerId, value, () => ServerId); } }
        public DateTimeOffset? LastBackup { get { return _LastBackup; } set { SetField(ref _LastBackup, value, () => LastBackup); } }
        public string Status { get { return _Status; } set { SetField(ref _Status, value, () => Status); } }
    }
}
