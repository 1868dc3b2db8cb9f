/*
 * Names the period units day of week, day and month.
 */
namespace BackupContracts.Tasks
{
    public enum SelectablePeriodType
    {
        DayOfWeek,
        Day,
        Month
    }
}
