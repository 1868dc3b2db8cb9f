/*
 * Table row holding one backup log message's category, text and exception text, plus the inherited
 * table keys.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table.DataServices;
using BackupManager.Storage;

namespace BackupManager.Sql.Data
{
    public class BackupLogEntity : TableServiceEntity
    {
        public string MessageCategory { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
    }
}
