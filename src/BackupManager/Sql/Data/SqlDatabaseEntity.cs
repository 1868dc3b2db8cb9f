/*
 * Table row holding a database's last backup time and status text, plus the inherited table keys.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table.DataServices;
using BackupManager.Storage;

namespace BackupManager.Sql.Data
{
    public class SqlDatabaseEntity : TableServiceEntity
    {
        public DateTime LastBackup { get; set; }
        public string Status { get; set; }
    }
}
