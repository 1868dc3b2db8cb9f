/*
 * Pairs a SqlDatabase with a Selected flag so each database can be marked as chosen; both
 * properties write their backing fields through the inherited SetField.
 */
namespace Silverlight.ViewModel
{
    using BackupContracts;
    using BackupContracts.Sql;

    public class SelectableSqlDatabase : ModelBase
    {
        private bool _Selected;
        public bool Selected
        {
            get { return this._Selected; }
            // The lambda names the property to SetField as an expression instead of a string.
            set { this.SetField(ref this._Selected, value, () => this.Selected); }
        }

        private SqlDatabase _Database;
        public SqlDatabase Database
        {
            get { return this._Database; }
            set { this.SetField(ref this._Database, value, () => this.Database); }
        }

    }
}
