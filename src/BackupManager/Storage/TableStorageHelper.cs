using System;

namespace BackupManager.Storage
{
    public static class TableStorageHelper
    {
        /// <summary>
        /// Table storage keeps no null DateTime and nothing before 1601, so null is stored as that date.
        /// </summary>
        private static readonly DateTime _NullDateTime = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime NullableDateTimeOffsetToDateTime(DateTimeOffset? value)
        {
            return value.HasValue ? value.Value.UtcDateTime : _NullDateTime;
        }

        public static DateTimeOffset? DateTimeToNullableDateTimeOffset(DateTime value)
        {
            // DateTime.MinValue and any other date up to 1601 come back as null, so null
            // round-trips: null -> 1601-01-01 UTC -> null.
            if (value <= _NullDateTime)
                return null;

            // ToUniversalTime treats an Unspecified Kind as local time, so only Utc or Local
            // inputs convert exactly.
            return new DateTimeOffset(DateTime.SpecifyKind(value.ToUniversalTime(), DateTimeKind.Utc));
        }
    }
}
