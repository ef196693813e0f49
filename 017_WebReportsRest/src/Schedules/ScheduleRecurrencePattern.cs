/*
 * Recurrence pattern details in which the pattern kind is inferred from which of the five
 * sub-objects is non-null. PatternType reads that kind and is hidden from both serializers, so
 * JSON carries only the sub-objects. ClearAll resets all five sub-objects, and each detail class
 * except Yearly has a copy constructor that copies its fields.
 */
using WebReports.Api.Scheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Web.Script.Serialization;

namespace WebReports.Rest.Schedules
{
    public class ScheduleRecurrencePattern
    {
        /// <summary>
        /// Not stored. It is recomputed on each read from the sub-objects.
        /// </summary>
        [JsonIgnore]
        [ScriptIgnore]
        public ReportScheduleInfo.RecurrencePatternType? PatternType
        {
            get
            {
                // The first non-null sub-object decides the result, checked in the order Once,
                // Daily, Weekly, Monthly, Yearly. If both Daily and Monthly are set, the result is
                // Daily. If none is set, the result is null.
                return Once != null ? ReportScheduleInfo.RecurrencePatternType.Once : 
                       Daily != null ? ReportScheduleInfo.RecurrencePatternType.Daily : 
                       Weekly != null ? ReportScheduleInfo.RecurrencePatternType.Weekly :
                       Monthly != null ? ReportScheduleInfo.RecurrencePatternType.Monthly :
                       Yearly != null ? ReportScheduleInfo.RecurrencePatternType.Yearly :
                                        (ReportScheduleInfo.RecurrencePatternType?)null;
            }
        }

        /// <summary>
        /// Nulls all five sub-objects. Call this before setting one of them, so that an earlier
        /// choice cannot take priority in PatternType.
        /// </summary>
        public void ClearAll()
        {
            Once = null;
            Daily = null;
            Weekly = null;
            Monthly = null;
            Yearly = null;
        }

        public Once Once { get; set; }
        public Daily Daily { get; set; }
        public Weekly Weekly { get; set; }
        public Monthly Monthly { get; set; }
        public Yearly Yearly { get; set; }
    }

    /// <summary>
    /// A single run on the date given by OnceDate, which is kept as a string.
    /// </summary>
    public class Once
    {
        public string OnceDate { get; set; }
        public Once() { }
        public Once(Once other)
        {
            OnceDate = other.OnceDate;
        }
    }

    /// <summary>
    /// Daily pattern: run on every weekday, or every N days via DailyNumberOfDaysInterval. Both
    /// values are nullable.
    /// </summary>
    public class Daily
    {
        public bool? IsEveryWeekday { get; set; }
        public int? DailyNumberOfDaysInterval { get; set; }
        public Daily() { }
        public Daily(Daily other)
        {
            IsEveryWeekday = other.IsEveryWeekday;
            DailyNumberOfDaysInterval = other.DailyNumberOfDaysInterval;
        }
    }

    public class Weekly
    {
        public int? WeeklyNumberOfWeeksInterval { get; set; }
        /// <summary>
        /// A nullable flag per day of the week. The code does not fix the array length or the
        /// meaning of its indexes.
        /// </summary>
        public bool?[] WeeklyDaysOfWeek { get; set; }
        public Weekly() { }
        /// <summary>
        /// The WeeklyDaysOfWeek array reference is shared with the source, so changing an element
        /// changes both objects.
        /// </summary>
        public Weekly(Weekly other)
        {
            WeeklyNumberOfWeeksInterval = other.WeeklyNumberOfWeeksInterval;
            WeeklyDaysOfWeek = other.WeeklyDaysOfWeek;
        }
    }

    public class Monthly
    {
        /// <summary>
        /// Selects between the specific-day form (day number every N months) and the relative form
        /// (position and weekday every N months). Each form has its own interval field.
        /// </summary>
        public bool? IsOnSpecificDayOfMonth { get; set; }
        public int? MonthlySpecificDayNumber { get; set; }
        public int? MonthlySpecificEveryNMonths { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ReportScheduleInfo.WeekOfMonthType? MonthlyDayPosition { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ReportScheduleInfo.DayOfWeekType? MonthlyDayOfWeek { get; set; }
        public int? MonthlyRelativeEveryNMonths { get; set; }
        public Monthly() { }
        /// <summary>
        /// All six fields are nullable values or enums, so this copy is independent of the source.
        /// </summary>
        public Monthly(Monthly other)
        {
            IsOnSpecificDayOfMonth = other.IsOnSpecificDayOfMonth;
            MonthlySpecificDayNumber = other.MonthlySpecificDayNumber;
            MonthlySpecificEveryNMonths = other.MonthlySpecificEveryNMonths;
            MonthlyDayPosition = other.MonthlyDayPosition;
            MonthlyDayOfWeek = other.MonthlyDayOfWeek;
            MonthlyRelativeEveryNMonths = other.MonthlyRelativeEveryNMonths;
        }
    }

}
