/*
 * Lists how often a task runs: once, daily, weekly or monthly.
 */
namespace BackupContracts.Tasks
{
    public enum ScheduleType
    {
        OneTime,
        Daily,
        Weekly,
        Monthly
    }
}
