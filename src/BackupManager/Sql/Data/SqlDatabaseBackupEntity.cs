/*
 * Table row recording one database backup run: its start and finish times, status text and a
 * backup URL.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table.DataServices;
using BackupManager.Storage;

namespace BackupManager.Sql.Data
{
    public class SqlDatabaseBackupEntity : TableServiceEntity
    {
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
        public string Status { get; set; }
        public string BackupUrl { get; set; }
    }
}
