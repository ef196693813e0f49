/*
 * Checks a ScheduleDetails request and throws a LanvalinRestException with InvalidRequest (400) at
 * the first problem found, so a caller sees one error at a time. The order is: recurrence present,
 * IsImmediate set, email recipients if given, general recurrence rules, then for non-immediate
 * schedules the pattern for the chosen type, and last the export type. Monthly and Yearly patterns
 * are only checked for presence.
 */
using System;
using WebReports.Rest;
using WebReports.Rest.Schedules;
namespace WebReports.Rest.Schedules
{
	class VerifyScheduleDetails
	{
		/// <summary>
		/// The export type is checked last, so a request with a valid recurrence but no ExportType
		/// still fails.
		/// </summary>
		public static void VerifySchedule(ScheduleDetails scheduleDetails)
		{
			if (scheduleDetails.Recurrence == null) 
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence data is missing");
			if (!scheduleDetails.Recurrence.IsImmediate.HasValue)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.IsImmediate has no value");
			}
			if (scheduleDetails.Recipients != null)
			{
				VerifyEmail( scheduleDetails.Recipients);
			}
			// VerifyRecurrence returns early for immediate schedules, so they skip the type, range
			// and repeat rules.
			VerifyRecurrence( scheduleDetails.Recurrence);
			if (!scheduleDetails.Recurrence.IsImmediate.Value)
			{
				if (scheduleDetails.Recurrence.RecurrencePattern == null)
				{
					throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - a recurrence pattern must be supplied for non-immediate schedules");
				}
				if (!scheduleDetails.Recurrence.RecurrenceType.HasValue)
				{
					throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence Type must be specified for non-immediate schedules");
				}
				switch (scheduleDetails.Recurrence.RecurrenceType.Value)
				{
					case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Once:
						VerifyOnceRecurrence( scheduleDetails.Recurrence.RecurrencePattern.Once);
						break;
					case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Daily:
						VerifyDailyRecurrence( scheduleDetails.Recurrence.RecurrencePattern.Daily);
						break;
					case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Weekly:
						VerifyWeeklyRecurrence( scheduleDetails.Recurrence.RecurrencePattern.Weekly);
						break;
					case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Monthly:
						VerifyMonthlyRecurrence( scheduleDetails.Recurrence.RecurrencePattern.Monthly);
						break;
					case WebReports.Api.Scheduler.ReportScheduleInfo.RecurrencePatternType.Yearly:
						VerifyYearlyRecurrence( scheduleDetails.Recurrence.RecurrencePattern.Yearly);
						break;
					default:
						// A type value outside the five known ones throws
						// ArgumentOutOfRangeException, not a REST exception.
						throw new ArgumentOutOfRangeException();
				}
			}
			if (!scheduleDetails.ExportType.HasValue)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Must specify an export type");
			}
		}
		private static void VerifyRecurrence(ScheduleRecurrence recurrence)
		{
			// When IsImmediate is null the general checks still run; VerifySchedule has already
			// required it to be set.
			bool? flag = recurrence.IsImmediate;
			if (flag.HasValue)
			{
				flag = recurrence.IsImmediate;
				if (flag.Value)
				{
					return;
				}
			}
			if (!recurrence.RecurrenceType.HasValue)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please include a Recurrence.RecurrenceType. Valid values are Once, Daily, Weekly, Monthly, and Yearly.");
			}
			if (!recurrence.RecurrenceRange.HasValue)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please include a Recurrence.RecurrenceRange. Valid values are NoEndDate, EndByDate, and EndAfterNOccurences.");
			}
			flag = recurrence.RepeatEvery;
			// Applies only when RepeatEvery is true. It throws only if hours, minutes and end time
			// are all missing, so any one of them is enough to pass. For example,
			// RepeatEveryMinutes 15 with no end time passes.
			if ((flag.GetValueOrDefault() == true) & flag.HasValue)
			{
				if (!recurrence.RepeatEveryHours.HasValue)
				{
					if (!recurrence.RepeatEveryMinutes.HasValue &&  recurrence.RepeatEveryEndTime == null)
					{
						throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RepeatEvery is true, please include Recurrence.RepeatEveryHours and/or Recurrence.RepeatEveryMinutes, and Recurrence.RepeatEveryEndTime.");
					}
				}
			}
			var recurrenceRange = recurrence.RecurrenceRange;
			if (recurrenceRange.HasValue)
			{
				recurrenceRange = recurrence.RecurrenceRange;
				var endByDate = WebReports.Api.Scheduler.ReportScheduleInfo.RecurrenceRangeType.EndByDate;
				// EndByDate requires RangeEndDate; its value is not checked further.
				if ((recurrenceRange.GetValueOrDefault() == endByDate) & recurrenceRange.HasValue && recurrence.RangeEndDate == null)
				{
					throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RecurrenceRange is set to EndByDate. Please set a Recurrence.RangeEndDate to use as an end date.");
				}
			}
			var recurrenceRange2 = recurrence.RecurrenceRange;
			if (recurrenceRange2.HasValue)
			{
				recurrenceRange2 = recurrence.RecurrenceRange;
				var endAfterNOccurences = WebReports.Api.Scheduler.ReportScheduleInfo.RecurrenceRangeType.EndAfterNOccurences;
				// EndAfterNOccurences requires OccurrencesToEnd, but its value is not
				// range-checked. NoEndDate needs nothing extra.
				if ((recurrenceRange2.GetValueOrDefault() == endAfterNOccurences) & recurrenceRange2.HasValue)
				{
					if (!recurrence.OccurrencesToEnd.HasValue)
					{
						throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RecurrenceRange is set to EndAfterNOccurences. Please set a Recurrence.OccurrencesToEnd to use as the number of occurrences.");
					}
				}
			}
		}
		private static void VerifyOnceRecurrence(Once once)
		{
			if (once == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Once Recurrence Pattern missing from Once schedule request");
			}
			// OnceDate is only checked for null; an empty string or a malformed date passes.
			if (once.OnceDate == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - To run a Schedule once, please provide a Recurrence.RecurrencePattern.Once object containing a OnceDate date to run the schedule.");
			}
		}
		private static void VerifyDailyRecurrence(Daily daily)
		{
			if (daily == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Daily Recurrence Pattern missing from Daily schedule request");
			}
			// If IsEveryWeekday is null or true, no interval is needed. If it is false, the
			// interval must be 1 or more, so 0 or a missing value throws.
			if (daily.IsEveryWeekday.HasValue)
			{
				if (!daily.IsEveryWeekday.Value)
				{
					int? dailyNumberOfDaysInterval = daily.DailyNumberOfDaysInterval;
					if (!dailyNumberOfDaysInterval.HasValue || dailyNumberOfDaysInterval.Value <= 0)
					{
						throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Daily.IsEveryWeekday is false, please include a Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysInterval to specify N days.");
					}
				}
			}
		}
		private static void VerifyWeeklyRecurrence(Weekly weekly)
		{
			if (weekly == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Weekly Recurrence Pattern missing from Weekly schedule request");
			}
			int? weeklyNumberOfWeeksInterval = weekly.WeeklyNumberOfWeeksInterval;
			// A missing interval is allowed, but 0 or a negative number is rejected. The days
			// array may be null, but if given it must have exactly seven entries.
			if (weeklyNumberOfWeeksInterval.GetValueOrDefault() < 1 && weeklyNumberOfWeeksInterval.HasValue)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - The Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween must be 1 or greater.");
			}
			if (weekly.WeeklyDaysOfWeek != null &&  weekly.WeeklyDaysOfWeek.Length != 7)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please set Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek to a boolean array of length seven. Each boolean (true/false) signifies whether the schedule will run on that day of the week, starting with Sunday.");
			}
		}
		private static void VerifyMonthlyRecurrence(Monthly monthly)
		{
			if (monthly == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Monthly Recurrence Pattern missing from Monthly schedule request");
			}
		}
		private static void VerifyYearlyRecurrence(Yearly yearly)
		{
			if (yearly == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Yearly Recurrence Pattern missing from Yearly schedule request");
			}
		}
		private static void VerifyEmail(ScheduleRecipientInfo recipients)
		{
			// If EmailResults is false, nothing is checked. If it is null or true, at least one
			// ToAddress and a non-null subject are needed; an empty subject string passes.
			if (recipients.EmailResults.HasValue)
			{
				if (!recipients.EmailResults.Value)
				{
					return;
				}
			}
			if ( recipients.ToAddresses == null || recipients.ToAddresses.Length == 0 || recipients.EmailSubject == null)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - To send email results you must specify, at a minimum, the ToAddresses and an Email Subject");
			}
		}
	}
}
