/*
 * Holds the REST form of a scheduled job and can merge recurrence changes into itself. Newtonsoft
 * serializes the enums as names. The string Id required by IClientResource is a view of JobId and
 * is hidden from both serializers. UpdateRecurrenceValues copies only the non-null recurrence
 * fields from another ScheduleDetails, keeping the current recurrence type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;
using WebReports.Rest.Services.Accessors;
namespace WebReports.Rest.Schedules
{
	public class ScheduleDetails : IClientResource
	{
		[JsonIgnore, ScriptIgnore]
		public string Id
		{
			// Reads JobId as a string; the setter goes through Guid.Parse, so a null or non-GUID
			// string throws rather than being stored.
			get
			{
				return JobId.ToString();
			}
			set
			{
				JobId = Guid.Parse( value);
			}
		}
		public Guid JobId { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public ScheduleApiJobType JobType { get; set; }
		public string ScheduleName { get; set; }
		public string ReportName { get; set; }
		public Guid? ReportId { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public JobStatus Status { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public wrExportType? ExportType { get; set; }
		public string Password { get; set; }
		public bool IsArchive { get; set; }
		public ScheduleRecurrence Recurrence { get; set; }
		public List<ScheduleFilterElement> Filters { get; set; }
		public List<ScheduleFilterValue> FilterValues { get; set; }
		public ScheduleParameter[] Parameters { get; set; }
		public ScheduleBatchInfo Batch { get; set; }
		public ScheduleRecipientInfo Recipients { get; set; }
		public ScheduleDetails() { }
		/// <summary>
		/// Fills only JobId and ScheduleName; all other members keep their defaults.
		/// </summary>
		public ScheduleDetails(JobInfo jobInfo)
		{
			JobId = jobInfo.JobId;
			ScheduleName = jobInfo.Name;
		}
		/// <summary>
		/// Both this.Recurrence and other.Recurrence must be non-null. Every sub-pattern that other
		/// supplies must also exist on this, or the assignment into it fails with a
		/// NullReferenceException.
		/// </summary>
		public void UpdateRecurrenceValues(ScheduleDetails other)
		{
			var recurrenceType = other.Recurrence.RecurrenceType;
			if (recurrenceType != null)
			{
				var currentRecurrenceType = this.Recurrence.RecurrenceType;
				recurrenceType = other.Recurrence.RecurrenceType;
				// The test throws if the two values differ or if exactly one of them is null.
				// Because other's type is known to be set here, it fails when this type is missing
				// or different. For example, current Weekly with other Daily throws. If other
				// gives no type, the check is skipped and the current type drives the merge.
				if ((currentRecurrenceType.GetValueOrDefault() != recurrenceType.GetValueOrDefault()) | (currentRecurrenceType == null != (recurrenceType == null)))
				{
					throw new Exception( "This method cannot change the recurrence type");
				}
			}
			// The merge is chosen by the current type, so it must be set.
			if (this.Recurrence.RecurrenceType == null)
			{
				throw new ArgumentOutOfRangeException();
			}
			switch (this.Recurrence.RecurrenceType.Value)
			{
				case ReportScheduleInfo.RecurrencePatternType.Once:
					// A null or whitespace-only OnceDate in other leaves the current date
					// unchanged.
					if (other.Recurrence.RecurrencePattern.Once != null && !string.IsNullOrWhiteSpace(other.Recurrence.RecurrencePattern.Once.OnceDate))
					{
						this.Recurrence.RecurrencePattern.Once.OnceDate = other.Recurrence.RecurrencePattern.Once.OnceDate;
					}
					break;
				case ReportScheduleInfo.RecurrencePatternType.Daily:
					if (other.Recurrence.RecurrencePattern.Daily != null)
					{
						// Each field is copied only when other sets it, so a null means "keep the
						// current value".
						bool? isEveryWeekday = other.Recurrence.RecurrencePattern.Daily.IsEveryWeekday;
						if (isEveryWeekday != null)
						{
							this.Recurrence.RecurrencePattern.Daily.IsEveryWeekday = other.Recurrence.RecurrencePattern.Daily.IsEveryWeekday;
						}
						int? dailyNumberOfDaysInterval = other.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysInterval;
						if (dailyNumberOfDaysInterval != null)
						{
							this.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysInterval = other.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysInterval;
						}
					}

					break;
				case ReportScheduleInfo.RecurrencePatternType.Weekly:
					if (other.Recurrence.RecurrencePattern.Weekly != null)
					{
						int? weeklyNumberOfWeeksInterval = other.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksInterval;
						if (weeklyNumberOfWeeksInterval != null)
                        {
							this.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksInterval = other.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksInterval;
						}
						if (other.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek != null)
						{
							// Merges day by day over other's array length while writing into this
							// array, so a longer array in other overruns it. Null entries keep the
							// current day. For example, current [F,T,F,F,F,F,F] with other
							// [null,null,T,null,null,null,null] becomes [F,T,T,F,F,F,F].
							for (int i = 0; i < other.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek.Length; i++)
							{
								if (other.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek[i] != null)
								{
									this.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek[i] = other.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek[i];
								}
							}
						}
					}
					break;
				case ReportScheduleInfo.RecurrencePatternType.Monthly:
					if (other.Recurrence.RecurrencePattern.Monthly != null)
					{
						bool? isOnSpecificDayOfMonth = other.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth;
						if (isOnSpecificDayOfMonth != null)
						{
							this.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth = other.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth;
						}
						 // The same local is used first for the specific month interval and then
						 // for the relative one.
						 int? specificEveryNMonths = other.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths;
						if (specificEveryNMonths != null)
						{
							this.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths = other.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths;
						}
						 specificEveryNMonths = other.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths;
						if (specificEveryNMonths != null)
						{
							this.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths = other.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths;
						}
						// Day position and day of week are copied independently, so one may change
						// while the other stays.
						if (other.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition != null)
						{
							this.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition = other.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition;
						}
						if (other.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek != null)
						{
							this.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek = other.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek;
						}
					}
					break;

				case ReportScheduleInfo.RecurrencePatternType.Yearly:
					if (other.Recurrence.RecurrencePattern.Yearly != null)
					{
						bool? isOnSpecificDayOfYear = other.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear;
						if (isOnSpecificDayOfYear != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear = other.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear;
						}
						 // This int? local is reused for the specific day number, the specific
						 // month and the relative month in turn.
						 int? yearlySpecificMonth = other.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber;
						if (yearlySpecificMonth != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber = other.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber;
						}
						 yearlySpecificMonth = other.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth;
						if (yearlySpecificMonth != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth = other.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth;
						}
						 WebReports.Api.Scheduler.ReportScheduleInfo.DayOfWeekType? yearlyRelativeDayOfWeek = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek;
						if (yearlyRelativeDayOfWeek != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek;
						}
						 WebReports.Api.Scheduler.ReportScheduleInfo.WeekOfMonthType? numberWeekDay = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeWeekPosition;
						if (numberWeekDay != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.YearlyRelativeWeekPosition = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeWeekPosition;
						}
						 yearlySpecificMonth = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth;
						if (yearlySpecificMonth != null)
						{
							this.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth = other.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth;
						}
					}
					break;
				default:
					// Any recurrence type value outside the five handled cases is rejected.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
