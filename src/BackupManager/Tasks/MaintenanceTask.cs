/*
 * Plain model of a recurring maintenance job, stored in the maintenance partition. Unlike Task, it
 * raises no change notifications.
 */
using System;

namespace BackupManager.Tasks
{
    public class MaintenanceTask
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int RepeatEveryXMinutes { get; set; }
        public DateTimeOffset? LastExecution { get; set; }
        public DateTimeOffset? LastExecutionStart { get; set; }
    }
}
