/*
 * These are the data shapes the REST scheduler API exchanges with clients: a summary row and a
 * full schedule, each built from a JobInfo, plus nested recurrence, filter, parameter, batch and
 * recipient parts. Most classes are plain property bags. Their ShouldSerialize methods let a
 * serializer that honours that naming convention drop fields that do not apply to the chosen mode,
 * such as recurrence details for an immediate run or email fields when results are not emailed.
 * Properties marked ScriptIgnore are left out by JavaScriptSerializer.
 */
using System;
using System.Web.Script.Serialization;
using WebReports.Api.Scheduler;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services.V1
{
    public class ScheduleListItemResource : IClientResource
    {
        public string Id { get; set; }
        public string ScheduleName { get; set; }
        public string Type { get; set; }
        public string ReportName { get; set; }
        public string LastExecDate { get; set; }
        public string NextExecDate { get; set; }
        public string Status { get; set; }
        public int RunCount { get; set; }
        public string UserId { get; set; }
        public string CompanyId { get; set; }

        /// <summary>
        /// The parameterless constructor lets a deserializer create an empty instance and then
        /// assign properties one by one.
        /// </summary>
        public ScheduleListItemResource()
        {
        }

        /// <summary>
        /// Copies one JobInfo into the list row. The job id, status and both execution dates become
        /// strings through ToString, so the client receives them as text, while RunCount stays
        /// numeric. ReportName is taken from ReportId.
        /// </summary>
        public ScheduleListItemResource(JobInfo jobInfo)
        {
            Id = jobInfo.JobId.ToString();
            ScheduleName = jobInfo.Name;
            Type = jobInfo.Type;
            ReportName = jobInfo.ReportId;
            LastExecDate = jobInfo.LastExecuteDate.ToString();
            NextExecDate = jobInfo.NextExecuteDate.ToString();
            Status = jobInfo.Status.ToString();
            RunCount = jobInfo.ExecuteCount;
            UserId = jobInfo.UserId;
            CompanyId = jobInfo.CompanyId;
        }
    }

    public class ScheduleFilterListResource : IClientResource
    {
        [ScriptIgnore]
        public string Id { get; set; }

        public string FilterText { get; set; }
        public string Operator { get; set; }
        public bool AndFlag { get; set; }
        /// <summary>
        /// Declared as object[], so one filter can carry values of mixed types.
        /// </summary>
        public object[] Values { get; set; }

        /// <summary>
        /// GroupWithNext, GroupStartCnt and GroupEndCnt are hidden from script serialization along
        /// with Id, so a client sees only the filter text, operator, AND flag and values.
        /// </summary>
        [ScriptIgnore]
        public bool GroupWithNext { get; set; }

        [ScriptIgnore]
        public int GroupStartCnt { get; set; }

        [ScriptIgnore]
        public int GroupEndCnt { get; set; }

        public ScheduleFilterListResource()
        {
        }

        public ScheduleFilterListResource(JobInfo jobInfo)
        {
        }
    }

    public class ScheduleParameterListResource : IClientResource
    {
        public string Id { get; set; }
        public string Value { get; set; }

        public ScheduleParameterListResource()
        {
        }

        public ScheduleParameterListResource(JobInfo jobInfo)
        {
        }
    }

    public class ScheduleRecurrence : IClientResource
    {
        [ScriptIgnore]
        public string Id { get; set; }

        //Immediate, or Recurring
        public bool IsImmediate { get; set; }

        //Recurrence: Once, Daily, Weekly, etc
        public string RecurrenceType { get; set; }

        /// <summary>
        /// RangeEndDate and OccurrencesToEnd depend on this text, as their rules below show.
        /// </summary>
        public string RecurrenceRange { get; set; }

        //ScheduleTime (Used for all but Immediate)
        public string ScheduleTime { get; set; }

        public bool RepeatEvery { get; set; }

        /// <summary>
        /// Nullable, so the hour and minute counts can stay unset when the schedule does not repeat
        /// within a day.
        /// </summary>
        public int? RepeatEveryHours { get; set; }

        public int? RepeatEveryMinutes { get; set; }

        public string RepeatEveryEndTime { get; set; }

        public string RangeStartDate { get; set; }
        public string RangeEndDate { get; set; }
        /// <summary>
        /// Nullable like the repeat counts, so it can be left empty unless the range ends after a
        /// number of runs.
        /// </summary>
        public int? OccurrencesToEnd { get; set; }

        // recurrence pattern parameters
        public ScheduleRecurrencePattern RecurrencePattern { get; set; }

        /// <summary>
        /// When IsImmediate is true, these six fields are left out even if they hold data. For
        /// example, IsImmediate true with RecurrenceType "Daily" still writes no RecurrenceType.
        /// Both range-end fields follow their own rules further down.
        /// </summary>
        public bool ShouldSerializeRecurrenceType() { return !IsImmediate; }
        public bool ShouldSerializeRecurrenceRange() { return !IsImmediate; }
        public bool ShouldSerializeScheduleTime() { return !IsImmediate; }
        public bool ShouldSerializeRepeatEvery() { return !IsImmediate; }
        public bool ShouldSerializeRangeStartDate() { return !IsImmediate; }
        public bool ShouldSerializeRecurrencePattern() { return !IsImmediate; }

        /// <summary>
        /// Both conditions must hold. With IsImmediate false but RepeatEvery false, the hour count,
        /// minute count and end time are all dropped even if set.
        /// </summary>
        public bool ShouldSerializeRepeatEveryHours() { return !IsImmediate && RepeatEvery; }
        public bool ShouldSerializeRepeatEveryMinutes() { return !IsImmediate && RepeatEvery; }
        public bool ShouldSerializeRepeatEveryEndTime() { return !IsImmediate && RepeatEvery; }

        /// <summary>
        /// Returns false if RecurrenceRange is null, so the range end date is then left out. The
        /// comparison ignores case, so "EndByDate" and "endbydate" both match.
        /// </summary>
        public bool ShouldSerializeRangeEndDate() { return !IsImmediate && RecurrenceRange != null && RecurrenceRange.ToLower() == "endbydate"; }
        /// <summary>
        /// The match string is compared exactly after lower-casing, so the client must send this
        /// spelling, "EndAfterNOccurences". Like the rule above, it returns false when
        /// RecurrenceRange is null.
        /// </summary>
        public bool ShouldSerializeOccurrencesToEnd() { return !IsImmediate && RecurrenceRange != null && RecurrenceRange.ToLower() == "endafternoccurences"; }
    }

    /// <summary>
    /// Has no ShouldSerialize methods and does not implement IClientResource, so every batch
    /// property is written whenever the object is serialized.
    /// </summary>
    public class ScheduleBatchInfo
    {
        #region Batch properties

        public bool AttachReportToEmail { get; set; }

        public string[] ToAddresses { get; set; }

        public string[] CcAddresses { get; set; }

        public string BatchEmailEntityCategory { get; set; }

        public string BatchEmailEntity { get; set; }

        public string BatchEmailField { get; set; }
        #endregion
    }

    /// <summary>
    /// EmailResults is always written. It gates each of the other seven email fields, so with
    /// EmailResults false the addresses, subject, body and attachment flag are all dropped.
    /// </summary>
    public class ScheduleRecipientInfo
    {
        public bool EmailResults { get; set; }

        public bool AttachOutputToEmail { get; set; }

        public string[] ToAddresses { get; set; }

        public string[] CcAddresses { get; set; }

        public string[] BccAddresses { get; set; }

        public string[] ReplyToAddresses { get; set; }

        public string EmailSubject { get; set; }

        public string EmailBody { get; set; }

        public bool ShouldSerializeAttachOutputToEmail() { return EmailResults; }
        public bool ShouldSerializeToAddresses() { return EmailResults; }
        public bool ShouldSerializeCcAddresses() { return EmailResults; }
        public bool ShouldSerializeBccAddresses() { return EmailResults; }
        public bool ShouldSerializeReplyToAddresses() { return EmailResults; }
        public bool ShouldSerializeEmailSubject() { return EmailResults; }
        public bool ShouldSerializeEmailBody() { return EmailResults; }
    }

    /// <summary>
    /// Each of the five pattern slots is written only when it is non-null. Nothing here requires
    /// exactly one to be set, so a client may receive several or none.
    /// </summary>
    public class ScheduleRecurrencePattern
    {
        public Once Once { get; set; }

        public Daily Daily { get; set; }

        public Weekly Weekly { get; set; }

        public Monthly Monthly { get; set; }

        public Yearly Yearly { get; set; }

        public bool ShouldSerializeOnce() { return Once != null; }
        public bool ShouldSerializeDaily() { return Daily != null; }
        public bool ShouldSerializeWeekly() { return Weekly != null; }
        public bool ShouldSerializeMonthly() { return Monthly != null; }
        public bool ShouldSerializeYearly() { return Yearly != null; }

    }

    public class Once
    {
        public string OnceDate { get; set; }
    }

    /// <summary>
    /// IsEveryWeekday and IsDailyEveryNDays are separate flags that this class does not keep
    /// exclusive. The day gap is written only when IsDailyEveryNDays is true.
    /// </summary>
    public class Daily
    {
        public bool IsEveryWeekday { get; set; }

        public bool IsDailyEveryNDays { get; set; }

        public int? DailyNumberOfDaysBetween { get; set; }

        public bool ShouldSerializeDailyNumberOfDaysBetween() { return IsDailyEveryNDays; }
    }

    /// <summary>
    /// Neither field is nullable and neither has a ShouldSerialize rule, so both are always
    /// written. The length of the day array is not checked here.
    /// </summary>
    public class Weekly
    {
        public int WeeklyNumberOfWeeksBetween { get; set; }

        public bool[] WeeklyDaysOfWeek { get; set; }
    }

    /// <summary>
    /// IsOnSpecificDayOfMonth picks one of two field groups. When it is true, only the day number
    /// and its month interval are written. When it is false, only the day position, day of week and
    /// relative month interval are written. For example, a schedule for day 15 every 2 months sets
    /// the flag true, so MonthlyDayPosition is dropped even if it holds text.
    /// </summary>
    public class Monthly
    {
        public bool IsOnSpecificDayOfMonth { get; set; }

        public int? MonthlySpecificDayNumber { get; set; }

        public int? MonthlySpecificEveryNMonths { get; set; }

        public string MonthlyDayPosition { get; set; }

        public string MonthlyDayOfWeek { get; set; }

        public int? MonthlyRelativeEveryNMonths { get; set; }

        public bool ShouldSerializeMonthlySpecificDayNumber() { return IsOnSpecificDayOfMonth; }
        public bool ShouldSerializeMonthlySpecificEveryNMonths() { return IsOnSpecificDayOfMonth; }
        public bool ShouldSerializeMonthlyDayPosition() { return !IsOnSpecificDayOfMonth; }
        public bool ShouldSerializeMonthlyDayOfWeek() { return !IsOnSpecificDayOfMonth; }
        public bool ShouldSerializeMonthlyRelativeEveryNMonths() { return !IsOnSpecificDayOfMonth; }
    }

    /// <summary>
    /// Works like Monthly: IsOnSpecificDayOfYear true writes the specific month and day number,
    /// while false writes the relative position, weekday and month instead.
    /// </summary>
    public class Yearly
    {
        public bool IsOnSpecificDayOfYear { get; set; }

        public string YearlySpecificMonth { get; set; }

        public int? YearlySpecificDayNumber { get; set; }

        public string YearlyRelativeDayPosition { get; set; }

        public string YearlyRelativeDayOfWeek { get; set; }

        public string YearlyRelativeMonth { get; set; }

        public bool ShouldSerializeYearlySpecificMonth() { return IsOnSpecificDayOfYear; }
        public bool ShouldSerializeYearlySpecificDayNumber() { return IsOnSpecificDayOfYear; }
        public bool ShouldSerializeYearlyRelativeDayPosition() { return !IsOnSpecificDayOfYear; }
        public bool ShouldSerializeYearlyRelativeDayOfWeek() { return !IsOnSpecificDayOfYear; }
        public bool ShouldSerializeYearlyRelativeMonth() { return !IsOnSpecificDayOfYear; }
    }

    /// <summary>
    /// The full schedule sent to and received from clients, composed of the recurrence, filter,
    /// parameter, batch and recipient parts above.
    /// </summary>
    public class ScheduleResource : IClientResource
    {
        public string Id { get; set; }
        public string ScheduleName { get; set; }
        public string ReportName { get; set; }
        public string Status { get; set; }
        public string ExportType { get; set; }
        public string Password { get; set; }
        public bool IsArchive { get; set; }
        public string JobType { get; set; }
        public ScheduleRecurrence Recurrence { get; set; }
        public ScheduleFilterListResource[] Filters { get; set; }

        /// <summary>
        /// Hidden from script serialization, so clients see only Filters and never this second
        /// array.
        /// </summary>
        [ScriptIgnore]
        public ScheduleFilterListResource[] FiltersArray { get; set; }
        public ScheduleParameterListResource[] Parameters { get; set; }
        public ScheduleBatchInfo Batch { get; set; }
        public ScheduleRecipientInfo Recipients { get; set; }

        public ScheduleResource()
        {
        }

        /// <summary>
        /// Fills only Id and ScheduleName from the job. Every other property stays at its default,
        /// null or false, until it is assigned elsewhere.
        /// </summary>
        public ScheduleResource(JobInfo jobInfo)
        {
            Id = jobInfo.JobId.ToString();
            ScheduleName = jobInfo.Name;
        }
    }
}
