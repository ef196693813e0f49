/*
 * Converts ScheduleResource objects to and from the dictionaries that JavaScriptSerializer uses
 * for JSON, once this converter is registered with the serializer. Deserialize walks the incoming
 * keys and fills only the fields it recognises, handing nested objects back to the serializer for
 * conversion. Serialize builds the output dictionary by hand, turning recurrence, batch and
 * recipient data into nested dictionaries. It writes only the keys that the current flags make
 * relevant, so the shape of the JSON depends on values such as IsImmediate, RepeatEvery,
 * RecurrenceRange and the monthly and yearly mode flags.
 */
using System;
using System.Collections.Generic;
using WebReports.Rest.Services.V1;
using System.Web.Script.Serialization;

namespace WebReports.Rest
{
    public class ScheduleConverter : JavaScriptConverter
    {
        private const string dateFormat = "yyyy-mm-dd";

        /// <summary>
        /// JavaScriptSerializer checks this list to decide which objects go through this converter.
        /// Only ScheduleResource is listed; its nested types are converted by the serializer's
        /// default rules.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(WebReports.Rest.Services.V1.ScheduleResource) }; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            //it expects dictionary with {<pair>,<pair>,...,<pair>} form where pair is <key,value> form, 
            //and keys correspond to properties in the data type.
            WebReports.Rest.Services.V1.ScheduleResource s = 
                new WebReports.Rest.Services.V1.ScheduleResource();

            // Keys are matched case-sensitively. A key in another case, or one such as Id, Status,
            // IsArchive or JobType, falls to the default branch and is dropped, so those values
            // are never set from input even though Serialize writes them.
            foreach (String key in dictionary.Keys)
            {
                switch (key)
                {
                    case "ScheduleName":
                        // A JSON null casts to a null string. A number or object under one of
                        // these string keys throws InvalidCastException, which aborts the whole
                        // deserialization.
                        s.ScheduleName = (String)dictionary[key];
                        break;
                    case "ReportName":
                        s.ReportName = (String)dictionary[key];
                        break;
                    case "ExportType":
                        s.ExportType = (String)dictionary[key];
                        break;
                    case "Password":
                        s.Password = (String)dictionary[key];
                        break;
                    case "Recurrence":
                        // Nested values are converted to the target types by the serializer,
                        // since they arrive as dictionaries and lists.
                        s.Recurrence = serializer.ConvertToType<ScheduleRecurrence>(dictionary[key]);
                        break;
                    case "Filters":
                        s.Filters = serializer.ConvertToType<ScheduleFilterListResource[]>(dictionary[key]);
                        // FiltersArray receives the same array reference as Filters, so both
                        // properties point at one array.
                        s.FiltersArray = s.Filters;
                        break;
                    case "Parameters":
                        s.Parameters = serializer.ConvertToType<ScheduleParameterListResource[]>(dictionary[key]);
                        break;
                    case "Batch":
                        s.Batch = serializer.ConvertToType<ScheduleBatchInfo>(dictionary[key]);
                        break;
                    case "Recipients":
                        s.Recipients = serializer.ConvertToType<ScheduleRecipientInfo>(dictionary[key]);
                        break;
                    default:
                        break;
                }
            }

            // Fields whose keys were absent from the input keep whatever value the
            // ScheduleResource constructor gave them.
            return s;
        }
          
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // The serializer calls this only for types listed in SupportedTypes, so the cast
            // holds; any other object would throw InvalidCastException.
            WebReports.Rest.Services.V1.ScheduleResource s = 
                (WebReports.Rest.Services.V1.ScheduleResource)obj;

            IDictionary<string, object> retval = new Dictionary<string, object>();

            // These top-level scalar fields are written unconditionally, nulls included, so their
            // keys are present in every output.
            retval["Id"] = s.Id;
            retval["ScheduleName"] = s.ScheduleName;
            retval["ReportName"] = s.ReportName;
            retval["Status"] = s.Status;
            retval["ExportType"] = s.ExportType;
            retval["Password"] = s.Password;
            retval["IsArchive"] = s.IsArchive;
            retval["JobType"] = s.JobType;

            #region ScheduleRecurrence data
            // Recurrence

            retval["Recurrence"] = s.Recurrence;
            // The assignment just above leaves "Recurrence": null in the output when there is no
            // recurrence; otherwise the hand-built dictionary replaces it at the end of this
            // block.
            if (s.Recurrence != null)
            {
                IDictionary<string, object> scheduleRecurrence = new Dictionary<string, object>();
                scheduleRecurrence["IsImmediate"] = s.Recurrence.IsImmediate;
                // An immediate schedule emits IsImmediate alone. For example, IsImmediate true
                // yields {"IsImmediate": true}, and every timing, range and pattern field is
                // skipped.
                if (!(s.Recurrence.IsImmediate))
                {
                    scheduleRecurrence["RecurrenceType"] = s.Recurrence.RecurrenceType;
                    scheduleRecurrence["ScheduleTime"] = s.Recurrence.ScheduleTime;

                    // Repeat
                    scheduleRecurrence["RepeatEvery"] = s.Recurrence.RepeatEvery;

                    // The hour, minute and end-time interval fields appear only when RepeatEvery
                    // is true; otherwise only the RepeatEvery flag itself is written.
                    if (s.Recurrence.RepeatEvery)
                    {
                        scheduleRecurrence["RepeatEveryHours"] = s.Recurrence.RepeatEveryHours;
                        scheduleRecurrence["RepeatEveryMinutes"] = s.Recurrence.RepeatEveryMinutes;
                        scheduleRecurrence["RepeatEveryEndTime"] = s.Recurrence.RepeatEveryEndTime;
                    }

                    // Date and Range
                    scheduleRecurrence["RangeStartDate"] = s.Recurrence.RangeStartDate;
                    scheduleRecurrence["RecurrenceRange"] = s.Recurrence.RecurrenceRange;
                    // RecurrenceRange must be non-null here, because ToLower is called on it. The
                    // lowercase comparison matches any casing: "EndByDate" emits RangeEndDate, and
                    // a value matching neither string emits neither RangeEndDate nor
                    // OccurrencesToEnd.
                    if (s.Recurrence.RecurrenceRange.ToLower() == "endbydate")
                    {
                        scheduleRecurrence["RangeEndDate"] = s.Recurrence.RangeEndDate;
                    }
                    if (s.Recurrence.RecurrenceRange.ToLower() == "endafternoccurences")
                    {
                        scheduleRecurrence["OccurrencesToEnd"] = s.Recurrence.OccurrencesToEnd;
                    }

                    // Each non-null pattern kind is added under its own key, so Once, Daily,
                    // Weekly, Monthly and Yearly can appear together. A pattern with every kind
                    // null still yields an empty RecurrencePattern dictionary.
                    if (s.Recurrence.RecurrencePattern != null)
                    {
                        IDictionary<string, object> scheduleRecurrencePattern = new Dictionary<string, object>();
                        if (s.Recurrence.RecurrencePattern.Once != null)
                        {
                            IDictionary<string, object> onceDef = new Dictionary<string, object>();
                            onceDef["OnceDate"] = s.Recurrence.RecurrencePattern.Once.OnceDate;
                            scheduleRecurrencePattern["Once"] = onceDef;
                        }

                        if (s.Recurrence.RecurrencePattern.Daily != null)
                        {
                            IDictionary<string, object> dailyDef = new Dictionary<string, object>();
                            dailyDef["IsEveryWeekday"] = s.Recurrence.RecurrencePattern.Daily.IsEveryWeekday;
                            dailyDef["IsDailyEveryNDays"] = s.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays;
                            // Both daily flags are always written, but DailyNumberOfDaysBetween is
                            // written only when IsDailyEveryNDays is true.
                            if (s.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays)
                            {
                                dailyDef["DailyNumberOfDaysBetween"] = s.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween;
                            }
                            scheduleRecurrencePattern["Daily"] = dailyDef;
                        }

                        if (s.Recurrence.RecurrencePattern.Weekly != null)
                        {
                            IDictionary<string, object> weeklyDef = new Dictionary<string, object>();
                            weeklyDef["WeeklyNumberOfWeeksBetween"] = s.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween;
                            weeklyDef["WeeklyDaysOfWeek"] = s.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek;
                            scheduleRecurrencePattern["Weekly"] = weeklyDef;
                        }

                        if (s.Recurrence.RecurrencePattern.Monthly != null)
                        {
                            IDictionary<string, object> monthlyDef = new Dictionary<string, object>();
                            // IsOnSpecificDayOfMonth itself is not written. Readers tell the two
                            // monthly modes apart by which keys are present: day number plus month
                            // interval, or day position, day of week and relative interval.
                            if (s.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth)
                            {
                                monthlyDef["MonthlySpecificDayNumber"] = s.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber;
                                monthlyDef["MonthlySpecificEveryNMonths"] = s.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths;
                            }
                            else
                            {
                                monthlyDef["MonthlyDayPosition"] = s.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition;
                                monthlyDef["MonthlyDayOfWeek"] = s.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek;
                                monthlyDef["MonthlyRelativeEveryNMonths"] = s.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths;
                            }
                            scheduleRecurrencePattern["Monthly"] = monthlyDef;
                        }

                        if (s.Recurrence.RecurrencePattern.Yearly != null)
                        {
                            IDictionary<string, object> yearlyDef = new Dictionary<string, object>();
                            // As with the monthly pattern, the IsOnSpecificDayOfYear flag is left
                            // out of the output and the key set shows which yearly mode applies.
                            if (s.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear)
                            {
                                yearlyDef["YearlySpecificMonth"] = s.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth;
                                yearlyDef["YearlySpecificDayNumber"] = s.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber;
                            }
                            else
                            {
                                yearlyDef["YearlyRelativeDayPosition"] = s.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition;
                                yearlyDef["YearlyRelativeDayOfWeek"] = s.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek;
                                yearlyDef["YearlyRelativeMonth"] = s.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth;
                            }
                            scheduleRecurrencePattern["Yearly"] = yearlyDef;
                        }

                        scheduleRecurrence["RecurrencePattern"] = scheduleRecurrencePattern;
                    }
                }
                retval["Recurrence"] = scheduleRecurrence;
            }
            #endregion
            // Filters and Parameters are passed through as objects, so the serializer converts the
            // arrays with its default rules, and a null array is written as null.
            retval["Filters"] = s.Filters;
            retval["Parameters"] = s.Parameters;

            #region ScheduleBatch Data
            // Batch

            if (s.Batch != null)
            {
                // Unlike Recurrence, the Batch key is omitted entirely when Batch is null.
                IDictionary<string, object> scheduleBatch = new Dictionary<string, object>();
                scheduleBatch["AttachReportToEmail"] = s.Batch.AttachReportToEmail;
                scheduleBatch["ToAddresses"] = s.Batch.ToAddresses;
                scheduleBatch["CcAddresses"] = s.Batch.CcAddresses;
                scheduleBatch["BatchEmailEntityCategory"] = s.Batch.BatchEmailEntityCategory;
                scheduleBatch["BatchEmailEntity"] = s.Batch.BatchEmailEntity;
                scheduleBatch["BatchEmailField"] = s.Batch.BatchEmailField;

                retval["Batch"] = scheduleBatch;
            }

            #endregion

            #region Recipients
            // The Recipients key is likewise absent, not null, when there are no recipients.
            if (s.Recipients != null)
            {
                IDictionary<string, object> scheduleRecipients = new Dictionary<string, object>();
                scheduleRecipients["EmailResults"] = s.Recipients.EmailResults;

                // With EmailResults false, only that flag is emitted and the address, subject and
                // body fields are left out.
                if (s.Recipients.EmailResults)
                {
                    scheduleRecipients["AttachOutputToEmail"] = s.Recipients.AttachOutputToEmail;
                    scheduleRecipients["ToAddresses"] = s.Recipients.ToAddresses;
                    scheduleRecipients["CcAddresses"] = s.Recipients.CcAddresses;
                    scheduleRecipients["BccAddresses"] = s.Recipients.BccAddresses;
                    scheduleRecipients["ReplyToAddresses"] = s.Recipients.ReplyToAddresses;
                    scheduleRecipients["EmailSubject"] = s.Recipients.EmailSubject;
                    scheduleRecipients["EmailBody"] = s.Recipients.EmailBody;
                }

                retval["Recipients"] = scheduleRecipients;
            }
            #endregion
            // The serializer turns this dictionary, including the nested dictionaries built above,
            // into the JSON object text.
            return retval;
        }
    }
}
