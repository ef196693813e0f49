using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NodaTime;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// When and how a scheduled job runs: the recurrence (one subclass per pattern), its range, the time of
    /// day with an optional intraday repeat, and what is done with the output (email, batch, cache, etl).
    /// Stored as the "schedule" element of a job's XML; the scheduler service works out the next run here.
    /// </summary>
    public partial class ReportScheduleInfo
    {
        public enum RecurrencePatternType { Once, Daily, Weekly, Monthly, Yearly, RunOnce = Once }
        // Declared in this order ToString gives the names REST V1 POST/PATCH take (NoEndDate, EndAfterNOccurences, EndByDate).
        public enum RecurrenceRangeType { NoEnd, NOccurances, EndByDate, NoEndDate = NoEnd, EndAfterNOccurences = NOccurances, OccurrenceCount = NOccurances, EndDate = EndByDate }
        public enum OncePatternType { Immediate, SpecificDate, Manual, Immediately = Immediate, Date = SpecificDate }
        public enum DailyPatternType { NDays, WeekDays, EveryNDays = NDays, EveryDayOrNDays = NDays, EveryWeekday = WeekDays, Weekday = WeekDays }
        public enum MonthlyPatternType { SpecificDay, RelativeDay, SpecificDayOfMonth = SpecificDay, RelativeDayOfMonth = RelativeDay, SpecificDayOfWeek = RelativeDay, Relative = RelativeDay }
        public enum YearlyPatternType { SpecificDay, RelativeDay, SpecificDayOfYear = SpecificDay, SpecificMonthAndDayOfMonth = SpecificDay, RelativeDayOfYear = RelativeDay, SpecificDayOfWeekAndMonth = RelativeDay, Relative = RelativeDay }
        public enum WeekOfMonthType { First, Second, Third, Fourth, Last }
        public enum DayOfWeekType { Day, WeekDay, WeekendDay, Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Weekday = WeekDay, Weekendday = WeekendDay }

        public const int CurrentVersion = 2;

        public int Version { get; set; } = CurrentVersion;
        public RecurrencePatternType RecurrencePattern { get; protected set; }
        public wrSchedulerJobType SchedulerJobType { get; set; }
        public string ScheduleName { get; set; }
        public string ReportName { get; set; }
        public string Password { get; set; }
        public string UserId { get; set; }
        public string CompanyId { get; set; }
        public string ClientTimeZoneName { get; set; }
        public LocalTime ScheduleTime { get; set; }
        public bool IsImmediate { get; set; }
        public bool IsSynchronous { get; set; }
        public bool RepeatEvery { get; set; }
        public int RepeatEveryHours { get; set; }
        public int RepeatEveryMinutes { get; set; }
        public LocalTime RepeatEveryEndTime { get; set; }
        public RecurrenceRangeType RecurrenceRange { get; set; }
        public LocalDate RangeStartDate { get; set; } = new LocalDate(1, 1, 1);
        public LocalDate RangeEndDate { get; set; } = new LocalDate(1, 1, 1);
        public int RangeNOccurences { get; set; }
        public bool IsResultsOptionEmail { get; set; }
        public bool IsEmailNow { get; set; }
        public bool IncludeReportAttachment { get; set; } = true;
        public bool SendReportInEmail { get; set; } = true;
        public List<string> EmailToList { get; set; } = new List<string>();
        public List<string> EmailCcList { get; set; } = new List<string>();
        public List<string> EmailBccList { get; set; } = new List<string>();
        public List<string> EmailReplyToList { get; set; } = new List<string>();
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        public bool IsBatchReport { get; set; }
        public bool BatchFullExecutions { get; set; }
        public string BatchCategory { get; set; }
        public string BatchEntity { get; set; }
        public string BatchField { get; set; }
        public List<string> BatchEmailToList { get; set; } = new List<string>();
        public List<string> BatchEmailCcList { get; set; } = new List<string>();
        public wrCacheVisibility CacheVisibility { get; set; }
        public string EtlName { get; set; }

        public string ReportBaseName
        {
            get { return ReportName == null ? null : ReportName.Substring(ReportName.LastIndexOfAny(new[] { '\\', '/' }) + 1); }
        }

        public bool IsExecutionCache
        {
            get { return SchedulerJobType == wrSchedulerJobType.Cache; }
        }

        /// <summary>An empty schedule info of the given pattern.</summary>
        public static ReportScheduleInfo Create(RecurrencePatternType pattern)
        {
            switch (pattern)
            {
                case RecurrencePatternType.Once: return new ReportScheduleInfoOnce();
                case RecurrencePatternType.Daily: return new ReportScheduleInfoDaily();
                case RecurrencePatternType.Weekly: return new ReportScheduleInfoWeekly();
                case RecurrencePatternType.Monthly: return new ReportScheduleInfoMonthly();
                default: return new ReportScheduleInfoYearly();
            }
        }

        public string GetXml()
        {
            return ToXml().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Every public settable property becomes a child element; lists hold "item" elements.</summary>
        public XElement ToXml()
        {
            var e = new XElement("schedule", new XAttribute("pattern", RecurrencePattern));
            foreach (var p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetSetMethod() != null))
            {
                object v = p.GetValue(this, null);
                if (v is List<string> list) e.Add(new XElement(p.Name, list.Select(s => new XElement("item", s))));
                else if (v is bool[] flags) e.Add(new XElement(p.Name, string.Join(",", flags)));
                else if (v is LocalDate d) e.Add(new XElement(p.Name, d.ToString("yyyy-MM-dd", null)));
                else if (v is LocalTime t) e.Add(new XElement(p.Name, t.ToString("HH:mm:ss", null)));
                else if (v != null) e.Add(new XElement(p.Name, v));
            }
            return e;
        }

        public static ReportScheduleInfo FromXml(string xml)
        {
            return FromXml(XElement.Parse(xml));
        }

        public static ReportScheduleInfo FromXml(XElement e)
        {
            var info = Create((RecurrencePatternType)Enum.Parse(typeof(RecurrencePatternType), (string)e.Attribute("pattern"), true));
            foreach (var c in e.Elements())
            {
                var p = info.GetType().GetProperty(c.Name.LocalName);
                if (p == null || p.GetSetMethod() == null) continue;
                var t = p.PropertyType;
                object v;
                if (t == typeof(List<string>)) v = c.Elements("item").Select(i => i.Value).ToList();
                else if (t == typeof(bool[])) v = c.Value.Split(',').Select(bool.Parse).ToArray();
                else if (t == typeof(LocalDate)) { var d = DateTime.Parse(c.Value, System.Globalization.CultureInfo.InvariantCulture); v = new LocalDate(d.Year, d.Month, d.Day); }
                else if (t == typeof(LocalTime)) v = LocalTime.FromTicksSinceMidnight(TimeSpan.Parse(c.Value).Ticks);
                else if (t.IsEnum) v = Enum.Parse(t, c.Value);
                else v = Convert.ChangeType(c.Value, t, System.Globalization.CultureInfo.InvariantCulture);
                p.SetValue(info, v, null);
            }
            return info;
        }

        /// <summary>Throws when the recurrence cannot give a run; the scheduler service refuses such a job.</summary>
        public virtual void Validate()
        {
            if (RepeatEvery && RepeatEveryHours * 60 + RepeatEveryMinutes <= 0)
                throw new ArgumentException("Invalid recurrence: a repeat interval must be at least one minute.");
            if (RecurrenceRange == RecurrenceRangeType.NOccurances && RangeNOccurences < 1)
                throw new ArgumentException("Invalid recurrence: the number of occurrences must be at least 1.");
            if (RecurrenceRange == RecurrenceRangeType.EndDate && RangeEndDate < RangeStartDate)
                throw new ArgumentException("Invalid recurrence: the range ends before it starts.");
        }

        /// <summary>Whether the pattern fires on this date (range aside).</summary>
        protected virtual bool IsRunDay(LocalDate day) { return false; }

        /// <summary>
        /// The first run strictly after 'after', or null when the schedule has no run left. Times are taken
        /// in the client's time zone (ClientTimeZoneName) when it is known, else in the machine's.
        /// </summary>
        public virtual Instant? GetNextRun(Instant after, int executeCount)
        {
            if (RecurrenceRange == RecurrenceRangeType.NOccurances && executeCount >= RangeNOccurences) return null;
            if (IsImmediate) return executeCount == 0 ? after : null;
            var zone = GetZone();
            var local = after.InZone(zone).LocalDateTime;
            var day = RangeStartDate > local.Date ? RangeStartDate : local.Date;
            for (int i = 0; i < 366 * 8; i++, day = day.PlusDays(1))
            {
                if (RecurrenceRange == RecurrenceRangeType.EndDate && day > RangeEndDate) return null;
                if (!IsRunDay(day)) continue;
                foreach (var time in RunTimes())
                {
                    var at = day + time;
                    if (at > local) return at.InZoneLeniently(zone).ToInstant();
                }
            }
            return null;
        }

        private IEnumerable<LocalTime> RunTimes()
        {
            yield return ScheduleTime;
            if (!RepeatEvery) yield break;
            long step = (RepeatEveryHours * 60L + RepeatEveryMinutes) * NodaConstants.TicksPerMinute;
            for (long t = ScheduleTime.TickOfDay + step; t <= RepeatEveryEndTime.TickOfDay && t < NodaConstants.TicksPerDay; t += step)
                yield return LocalTime.FromTicksSinceMidnight(t);
        }

        private DateTimeZone GetZone()
        {
            return (string.IsNullOrEmpty(ClientTimeZoneName) ? null : DateTimeZoneProviders.Tzdb.GetZoneOrNull(ClientTimeZoneName))
                ?? NodaTime.TimeZones.BclDateTimeZone.ForSystemDefault();
        }

        /// <summary>Sunday-based index (0..6) of a date's weekday, as IsDayOfWeek is kept.</summary>
        protected static int DayIndex(LocalDate day) { return (int)day.DayOfWeek % 7; }

        protected static int MonthsBetween(LocalDate from, LocalDate to)
        {
            return (to.Year - from.Year) * 12 + to.Month - from.Month;
        }

        /// <summary>Whether the day is the n-th (or last) day of the given kind in its month.</summary>
        protected static bool IsRelativeDay(LocalDate day, WeekOfMonthType week, DayOfWeekType kind)
        {
            var matches = Enumerable.Range(1, CalendarSystem.Iso.GetDaysInMonth(day.Year, day.Month))
                .Select(d => new LocalDate(day.Year, day.Month, d)).Where(d => IsKind(d, kind)).ToList();
            int n = (int)week;
            var pick = week == WeekOfMonthType.Last ? matches.Last() : (n < matches.Count ? matches[n] : (LocalDate?)null);
            return pick == day;
        }

        private static bool IsKind(LocalDate d, DayOfWeekType kind)
        {
            int idx = DayIndex(d);
            switch (kind)
            {
                case DayOfWeekType.Day: return true;
                case DayOfWeekType.WeekDay: return idx >= 1 && idx <= 5;
                case DayOfWeekType.WeekendDay: return idx == 0 || idx == 6;
                default: return idx == kind - DayOfWeekType.Sunday;
            }
        }

        protected static int DayOfMonthClamped(LocalDate day, int dayOfMonth)
        {
            return Math.Min(dayOfMonth, CalendarSystem.Iso.GetDaysInMonth(day.Year, day.Month));
        }
    }

    public partial class ReportScheduleInfoOnce : ReportScheduleInfo
    {
        public ReportScheduleInfoOnce() { RecurrencePattern = RecurrencePatternType.Once; }

        public OncePatternType OncePattern { get; set; }
        public LocalDate OnceSpecificDate { get; set; } = new LocalDate(1, 1, 1);

        public override Instant? GetNextRun(Instant after, int executeCount)
        {
            if (executeCount > 0 || OncePattern == OncePatternType.Manual) return null;
            if (IsImmediate || OncePattern == OncePatternType.Immediate) return after;
            return base.GetNextRun(after, executeCount);
        }

        protected override bool IsRunDay(LocalDate day) { return day == OnceSpecificDate; }
    }

    public partial class ReportScheduleInfoDaily : ReportScheduleInfo
    {
        public ReportScheduleInfoDaily() { RecurrencePattern = RecurrencePatternType.Daily; }

        public DailyPatternType DailyPattern { get; set; }
        /// <summary>The interval in days; 0 for a weekday job (the kind the REST read tells by it).</summary>
        public int EveryNDays
        {
            get { return DailyPattern == DailyPatternType.WeekDays ? 0 : everyNDays; }
            set { everyNDays = value; }
        }
        int everyNDays = 1;

        public override void Validate()
        {
            base.Validate();
            if (DailyPattern == DailyPatternType.NDays && EveryNDays < 1) throw new ArgumentException("Invalid recurrence: every N days needs N of at least 1.");
        }

        protected override bool IsRunDay(LocalDate day)
        {
            if (DailyPattern == DailyPatternType.WeekDays) return DayIndex(day) >= 1 && DayIndex(day) <= 5;
            return Period.Between(RangeStartDate, day, PeriodUnits.Days).Days % Math.Max(1, EveryNDays) == 0;
        }
    }

    public partial class ReportScheduleInfoWeekly : ReportScheduleInfo
    {
        public ReportScheduleInfoWeekly() { RecurrencePattern = RecurrencePatternType.Weekly; }

        public int EveryNWeeks { get; set; } = 1;
        /// <summary>Index 0 is Sunday.</summary>
        public bool[] IsDayOfWeek { get; set; } = new bool[7];

        public override void Validate()
        {
            base.Validate();
            if (EveryNWeeks < 1 || !IsDayOfWeek.Any(b => b)) throw new ArgumentException("Invalid recurrence: a weekly schedule needs a day of the week and N of at least 1.");
        }

        protected override bool IsRunDay(LocalDate day)
        {
            var startWeek = RangeStartDate.PlusDays(-DayIndex(RangeStartDate));
            int weeks = Period.Between(startWeek, day, PeriodUnits.Days).Days / 7;
            return IsDayOfWeek[DayIndex(day)] && weeks % Math.Max(1, EveryNWeeks) == 0;
        }
    }

    public partial class ReportScheduleInfoMonthly : ReportScheduleInfo
    {
        public ReportScheduleInfoMonthly() { RecurrencePattern = RecurrencePatternType.Monthly; }

        public MonthlyPatternType MonthlyPattern { get; set; }
        /// <summary>The day of a specific-day job; 0 for a relative job (the kind the REST read tells by it).</summary>
        public int SpecificDayOfMonth
        {
            get { return MonthlyPattern == MonthlyPatternType.RelativeDay ? 0 : specificDayOfMonth; }
            set { specificDayOfMonth = value; }
        }
        int specificDayOfMonth = 1;
        public int SpecificEveryNMonths { get; set; } = 1;
        public WeekOfMonthType RelativeWeekOfMonth { get; set; }
        public DayOfWeekType RelativeDayOfWeek { get; set; }
        public int RelativeEveryNMonths { get; set; } = 1;

        public override void Validate()
        {
            base.Validate();
            if (MonthlyPattern == MonthlyPatternType.SpecificDay ? SpecificDayOfMonth < 1 || SpecificDayOfMonth > 31 || SpecificEveryNMonths < 1 : RelativeEveryNMonths < 1)
                throw new ArgumentException("Invalid recurrence: the day of the month or the month interval is out of range.");
        }

        protected override bool IsRunDay(LocalDate day)
        {
            int months = MonthsBetween(RangeStartDate, day);
            if (MonthlyPattern == MonthlyPatternType.SpecificDay)
                return day.Day == DayOfMonthClamped(day, SpecificDayOfMonth) && months % Math.Max(1, SpecificEveryNMonths) == 0;
            return months % Math.Max(1, RelativeEveryNMonths) == 0 && IsRelativeDay(day, RelativeWeekOfMonth, RelativeDayOfWeek);
        }
    }

    public partial class ReportScheduleInfoYearly : ReportScheduleInfo
    {
        public ReportScheduleInfoYearly() { RecurrencePattern = RecurrencePatternType.Yearly; }

        public YearlyPatternType YearlyPattern { get; set; }
        public int SpecificMonthOfYear { get; set; } = 1;
        /// <summary>The day of a specific-day job; 0 for a relative job (the kind the REST read tells by it).</summary>
        public int SpecificDayOfMonth
        {
            get { return YearlyPattern == YearlyPatternType.RelativeDay ? 0 : specificDayOfMonth; }
            set { specificDayOfMonth = value; }
        }
        int specificDayOfMonth = 1;
        public WeekOfMonthType RelativeWeekOfMonth { get; set; }
        public DayOfWeekType RelativeDayOfWeek { get; set; }
        public int RelativeMonthOfYear { get; set; } = 1;

        public override void Validate()
        {
            base.Validate();
            int month = YearlyPattern == YearlyPatternType.SpecificDay ? SpecificMonthOfYear : RelativeMonthOfYear;
            if (month < 1 || month > 12 || YearlyPattern == YearlyPatternType.SpecificDay && (SpecificDayOfMonth < 1 || SpecificDayOfMonth > 31))
                throw new ArgumentException("Invalid recurrence: the month or the day of the month is out of range.");
        }

        protected override bool IsRunDay(LocalDate day)
        {
            if (YearlyPattern == YearlyPatternType.SpecificDay)
                return day.Month == SpecificMonthOfYear && day.Day == DayOfMonthClamped(day, SpecificDayOfMonth);
            return day.Month == RelativeMonthOfYear && IsRelativeDay(day, RelativeWeekOfMonth, RelativeDayOfWeek);
        }
    }
}
