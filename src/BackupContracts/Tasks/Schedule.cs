/*
 * Holds a backup schedule: a ScheduleType, a start moment, a recurrence count, the last execution
 * time, and three selectable lists of weekdays, month days and months. Start is exposed three ways
 * for binding: as a local date, as a local time and as an invariant-culture string. Its setter
 * raises change notices for the two derived views. The DateTimeOffset values and the
 * SelectablePeriod collections are marked XmlIgnore, and the string and Id-list properties carry
 * them through XML serialization instead. SelectablePeriod pairs an Id with a Selected flag and a
 * display name, and ToString renders a one-line summary whose fields depend on ScheduleType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace BackupContracts.Tasks
{
    public class Schedule : ModelBase
    {
        private ScheduleType _ScheduleType;
        private DateTimeOffset _Start;

        private int _RecurEveryX;
        private DateTimeOffset? _LastExecution;

        /// <summary>
        /// Each list is filled in the constructor; selection lives in the items' Selected flags,
        /// which the matching Ids property reads and writes.
        /// </summary>
        private ObservableCollection<SelectablePeriod> _DaysOfWeek;
        private ObservableCollection<SelectablePeriod> _Days;
        private ObservableCollection<SelectablePeriod> _Months;

        public Schedule()
        {
            // Ids are System.DayOfWeek values (Name casts them, so 0 is Sunday). They are added
            // out of numeric order, and this list order, not the Id, is the order in which items
            // appear, are returned by DaysOfWeekIds and are printed by ToString.
            DaysOfWeek = new ObservableCollection<SelectablePeriod>();
            DaysOfWeek.Add(new SelectablePeriod { Id = 5, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 1, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 6, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 0, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 4, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 2, SelectablePeriodType = SelectablePeriodType.DayOfWeek });
            DaysOfWeek.Add(new SelectablePeriod { Id = 3, SelectablePeriodType = SelectablePeriodType.DayOfWeek });

            // Day numbers 1 to 31 and month numbers 1 to 12, all starting unselected since
            // Selected defaults to false.
            Days = new ObservableCollection<SelectablePeriod>();
            for(int day = 1;day <= 31;day++)
                Days.Add(new SelectablePeriod { Id = day, SelectablePeriodType = SelectablePeriodType.Day });

            Months = new ObservableCollection<SelectablePeriod>();
            for (int month = 1; month <= 12; month++)
                Months.Add(new SelectablePeriod { Id = month, SelectablePeriodType = SelectablePeriodType.Month});
        }
        public ScheduleType ScheduleType { get { return _ScheduleType; } set { SetField(ref _ScheduleType, value, () => ScheduleType); } }
        [XmlIgnore]
        public DateTimeOffset Start { 
            get { return _Start; } 
            set 
            { 
                // StartDate and StartTime are computed from Start, so their listeners are notified
                // too, but only when SetField reports a change.
                if (SetField(ref _Start, value, () => Start)) {
                    OnPropertyChanged("StartDate");
                    OnPropertyChanged("StartTime");
                }
            } 
        }
        [XmlIgnore]
        public DateTime StartDate { 
            get { return Start.LocalDateTime.Date; } 
            // Keeps Start's local hour, minute and second but takes the day from value. The new
            // DateTime has Unspecified kind, so the DateTimeOffset gets the machine's local offset
            // for that day. Sub-second parts are lost: a local start of 14:30:15.500 becomes
            // 14:30:15 on the chosen day.
            set { Start = new DateTimeOffset(new DateTime(value.Year,value.Month,value.Day,Start.LocalDateTime.Hour,Start.LocalDateTime.Minute,Start.LocalDateTime.Second)); } 
        }
        [XmlIgnore]
        public DateTime StartTime
        {
            get { return Start.LocalDateTime; }
            // Mirror of StartDate: keeps the local date and takes hour, minute and second from
            // value, again at the local offset and dropping milliseconds.
            set { Start = new DateTimeOffset(new DateTime(Start.LocalDateTime.Year, Start.LocalDateTime.Month, Start.LocalDateTime.Day, value.Hour, value.Minute, value.Second)); }
        }

        public string StartString
        {
            // Carries Start through XML serialization, since Start itself is XmlIgnore; invariant
            // culture keeps the text independent of the machine's culture. Null or empty input
            // leaves Start as it was, and unparseable text throws FormatException.
            get { return Start.ToString(CultureInfo.InvariantCulture); }
            set { if (!String.IsNullOrEmpty(value))Start = DateTimeOffset.Parse(value,CultureInfo.InvariantCulture); }
        }

        public int RecurEveryX { get { return _RecurEveryX; } set { SetField(ref _RecurEveryX, value, () => RecurEveryX); } }
        [XmlIgnore]
        public DateTimeOffset? LastExecution { get { return _LastExecution; } set {SetField(ref _LastExecution, value, () => LastExecution); } }
        public string LastExecutionString
        {
            get
            {
                // A null LastExecution formats as an empty string, which the setter turns back
                // into null, so a schedule that never ran round-trips.
                return string.Format(CultureInfo.InvariantCulture, "{0}", LastExecution);
            }
            set
            {
                // Unlike StartString, empty input clears the value rather than leaving it; other
                // text must parse under the invariant culture or FormatException is thrown.
                if (!String.IsNullOrEmpty(value)) 
                    LastExecution = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
                else LastExecution = null;
            }
        }
        /// <summary>
        /// These collections are not serialized; their selection travels through MonthsIds,
        /// DaysOfWeekIds and DaysIds.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<SelectablePeriod> DaysOfWeek { get { return _DaysOfWeek; } set { SetField(ref _DaysOfWeek, value, () => DaysOfWeek); } }
        [XmlIgnore]
        public ObservableCollection<SelectablePeriod> Days { get { return _Days; } set { SetField(ref _Days, value, () => Days); } }
        [XmlIgnore]
        public ObservableCollection<SelectablePeriod> Months { get { return _Months; } set { SetField(ref _Months, value, () => Months); } }

        public List<int> MonthsIds
        {
            get
            {
                // Returns a new list of selected Ids in collection order, so changing the returned
                // list does not change the selection.
                return _Months.Where(month => month.Selected).Select(month => month.Id).ToList();
            }
            set
            {
                // Marks each month selected exactly when its Id is in value and clears all others.
                // Ids with no matching item are ignored, duplicates are harmless, and a null list
                // throws NullReferenceException.
                foreach (SelectablePeriod month in _Months)
                    month.Selected = value.Contains(month.Id);
            }

        }
        /// <summary>
        /// Same rules as MonthsIds, applied to the weekdays in their constructor order.
        /// </summary>
        public List<int> DaysOfWeekIds
        {
            get
            {
                return _DaysOfWeek.Where(day => day.Selected).Select(day => day.Id).ToList();
            }
            set
            {
                foreach (SelectablePeriod day in _DaysOfWeek)
                    day.Selected = value.Contains(day.Id);
            }
        }
        /// <summary>
        /// Same selection rules as MonthsIds, for days 1 to 31.
        /// </summary>
        public List<int> DaysIds
        {
            get
            {
                return _Days.Where(day => day.Selected).Select(day => day.Id).ToList();
            }
            set
            {
                foreach (SelectablePeriod day in _Days)
                    day.Selected = value.Contains(day.Id);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Start and LastExecution use their default ToString, so this text follows the current
            // culture, unlike StartString; a null LastExecution adds nothing after "Last:".
            sb.Append(ScheduleType);
            sb.Append(" ");
            sb.Append("Start:");
            sb.Append(Start);
            sb.Append(" ");
            sb.Append("Last:");
            sb.Append(LastExecution);
            sb.Append(" ");
            switch (ScheduleType)
            {
                // OneTime adds nothing, Daily adds the recurrence, Weekly adds it plus the
                // selected weekdays, and Monthly adds selected days and months but no recurrence.
                case ScheduleType.OneTime:
                    break;
                case ScheduleType.Daily:
                    sb.Append("Recur:");
                    sb.Append(RecurEveryX);
                    sb.Append(" ");
                    break;
                case ScheduleType.Weekly:
                    sb.Append("Recur:");
                    sb.Append(RecurEveryX);
                    sb.Append(" ");
                    sb.Append("DaysOfWeek:");
                    // Each Id is followed by a comma, trailing one included, in list order. With
                    // Ids 3 and 1 selected and RecurEveryX 2, this prints "Recur:2
                    // DaysOfWeek:1,3,".
                    foreach (SelectablePeriod d in DaysOfWeek.Where(d => d.Selected))
                    {
                        sb.Append(d.Id);
                        sb.Append(",");
                    }
                    break;
                case ScheduleType.Monthly:
                    sb.Append("Days:");
                    foreach (SelectablePeriod d in Days.Where(d => d.Selected))
                    {
                        sb.Append(d.Id);
                        sb.Append(",");
                    }
                    sb.Append(" ");
                    sb.Append("Months:");
                    foreach (SelectablePeriod d in Months.Where(d => d.Selected))
                    {
                        sb.Append(d.Id);
                        sb.Append(",");
                    }
                    break;
                default:
                    break;
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// One selectable entry of a Schedule list: an Id, the kind of period it denotes and a Selected
    /// flag, with Name giving its display text.
    /// </summary>
    public class SelectablePeriod : ModelBase
    {
        private SelectablePeriodType _SelectablePeriodType;
        private bool _Selected;
        private int _Id;

        /// <summary>
        /// A new DateTimeFormatInfo is culture-independent, so month names come out the same
        /// whatever the thread culture; one instance is shared by all entries.
        /// </summary>
        private static System.Globalization.DateTimeFormatInfo DateTimeFormatInfo = new System.Globalization.DateTimeFormatInfo();

        public string Name
        {
            get
            {
                // Weekday Ids print as the DayOfWeek enum name (0 gives Sunday). Month Ids go
                // through GetMonthName, which accepts 1 to 13 and throws
                // ArgumentOutOfRangeException otherwise. Day and any other type print the number
                // itself.
                switch (SelectablePeriodType)
                {
                    case SelectablePeriodType.DayOfWeek:
                        return ((DayOfWeek)Id).ToString();
                    case SelectablePeriodType.Month:
                        return DateTimeFormatInfo.GetMonthName(Id);
                    case SelectablePeriodType.Day:
                    default:
                        return Id.ToString();
                }
            }
        }
        public SelectablePeriodType SelectablePeriodType { get { return _SelectablePeriodType; } set { SetField(ref _SelectablePeriodType, value, () => SelectablePeriodType); } }
        public bool Selected { get { return _Selected; } set { SetField(ref _Selected, value, () => Selected); } }
        public int Id { get { return _Id; } set { SetField(ref _Id, value, () => Id); } }
    }
}
