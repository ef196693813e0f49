/*
 * Timing of a schedule: whether it runs immediately, the pattern and range kinds serialized by
 * enum name, and an optional repeat within the day in hours and minutes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using WebReports.Api.Scheduler;

namespace WebReports.Rest.Schedules
{
    public class ScheduleRecurrence
    {
        public bool? IsImmediate { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ReportScheduleInfo.RecurrencePatternType? RecurrenceType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ReportScheduleInfo.RecurrenceRangeType? RecurrenceRange { get; set; }

        /// <summary>
        /// Times and dates are kept as strings here, so this class does not validate their format.
        /// </summary>
        public string ScheduleTime { get; set; }

        public bool? RepeatEvery { get; set; }

        public int? RepeatEveryHours { get; set; }

        public int? RepeatEveryMinutes { get; set; }

        public string RepeatEveryEndTime { get; set; }

        public string RangeStartDate { get; set; }

        public string RangeEndDate { get; set; }

        public int? OccurrencesToEnd { get; set; }

        /// <summary>
        /// Holds the pattern details; only the property that matches the pattern kind is expected
        /// to be set.
        /// </summary>
        public ScheduleRecurrencePattern RecurrencePattern { get; set; }
    }
}
