using System;

namespace WebReports.Api.Scheduler
{
    /// <summary>The recurrence of an ETL job as the ETL screen posts it (the schedule wizard's recurrence fields).</summary>
    public class EtlRecurrencePackage
    {
        public string jobId;
        public int hostIdx;
        public string reportName;
        public DateTime scheduleTime;
        public string recurrencePattern;
        public bool isImmediate;
        public bool repeatEvery;
        public int repeatEveryHours;
        public int repeatEveryMinutes;
        public DateTime repeatEveryEndTime;
        public DateTime onceDate;
        public bool isDailyEveryNDays;
        public int dailyEveryNDays;
        public int weeklyEveryNWeeks;
        public bool[] weeklyDayOfWeek;
        public bool isSpecificDayOfMonth;
        public int monthlySpecificDayNumber;
        public int monthlySpecificEveryNMonths;
        public string monthlyDayPosition;
        public string monthlyDayOfWeek;
        public int monthlyRelativeEveryNMonths;
        public bool isSpecificDayOfYear;
        public string yearlySpecificMonth;
        public int yearlySpecificDayNumber;
        public string yearlyRelativeDayPosition;
        public string yearlyRelativeDayOfWeek;
        public string yearlyRelativeMonth;
        public DateTime rangeStartDate;
        public bool isRangeNoEnd;
        public bool isRangeEndNOccurences;
        public int rangeOccurrenceNumber;
        public DateTime rangeEndDate;
    }
}
