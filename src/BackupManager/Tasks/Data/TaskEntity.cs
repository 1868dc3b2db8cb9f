/*
 * Table row for both tasks and maintenance tasks. Nullable times are stored as DateTime through
 * TableStorageHelper, and Actions and Schedules hold XML text.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table.DataServices;

namespace BackupManager.Tasks.Data
{
    public class TaskEntity : TableServiceEntity
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public DateTime LastExecution { get; set; }
        public DateTime LastExecutionStart { get; set; }
        public int RepeatEveryXMinutes { get; set; }
        public string Actions { get; set; }
        public string Schedules { get; set; }
    }
}
