/*
 * Bindable model of one log entry for a database backup: its date, message, category and exception
 * text. Each setter raises PropertyChanged through SetField only when the value changes.
 */
using System;

namespace BackupContracts.Sql
{
    public class SqlDatabaseBackupLog : ModelBase
    {
        private string _Id;
        private DateTimeOffset _Date;
        private string _Message;
        private string _MessageCategory;
        private string _Exception;

        public string Id { get { return _Id; } set { SetField(ref _Id, value, () => Id); } }
        public DateTimeOffset Date { get { return _Date; } set { SetField(ref _Date, value, () => Date); } }
        public string Message { get { return _Message; } set { SetField(ref _Message, value, () => Message); } }
        public string MessageCategory { get { return _MessageCategory; } set { SetField(ref _MessageCategory, value, () => MessageCategory); } }
        /// <summary>
        /// Holds the exception as text, not as an exception object.
        /// </summary>
        public string Exception { get { return _Exception; } set { SetField(ref _Exception, value, () => Exception); } }
    }
}
