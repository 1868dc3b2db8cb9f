/*
 * Bindable model of a SQL server and the user and password used to reach it. Its Id is what
 * SqlDatabase.ServerId and the client's delete call refer to.
 */
namespace BackupContracts.Sql
{
    public class SqlServer : ModelBase
    {
        private string _Id;
        private string _Name;
        private string _User;
        private string _Password;

        public string Id { get { return _Id; } set { SetField(ref _Id, value, () => Id); } }
        public string Name { get { return _Name; } set { SetField(ref _Name, value, () => Name); } }
        public string User { get { return _User; } set { SetField(ref _User, value, () => User); } }
        public string Password { get { return _Password; } set { SetField(ref _Password, value, () => Password); } }
    }
}
