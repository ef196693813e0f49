/*
 * Holds the yearly recurrence settings. Every property is nullable, so a partial update can leave
 * fields unset and ScheduleDetails merges only the set ones. The week position and day of week are
 * serialized as enum names. The copy constructor copies all six properties one by one from a
 * non-null source.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using WebReports.Api.Scheduler;
namespace WebReports.Rest.Schedules
{
	public class Yearly
	{
		public bool? IsOnSpecificDayOfYear { get; set; }
		public int? YearlySpecificMonth { get; set; }
		public int? YearlySpecificDayNumber { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public ReportScheduleInfo.WeekOfMonthType? YearlyRelativeWeekPosition { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public ReportScheduleInfo.DayOfWeekType? YearlyRelativeDayOfWeek { get; set; }
		public int? YearlyRelativeMonth { get; set; }
		public Yearly() { }
		public Yearly(Yearly other)
		{
			IsOnSpecificDayOfYear = other.IsOnSpecificDayOfYear;
			YearlySpecificMonth = other.YearlySpecificMonth;
			YearlySpecificDayNumber = other.YearlySpecificDayNumber;
			YearlyRelativeWeekPosition = other.YearlyRelativeWeekPosition;
			YearlyRelativeDayOfWeek = other.YearlyRelativeDayOfWeek;
			YearlyRelativeMonth = other.YearlyRelativeMonth;
		}
	}
}
