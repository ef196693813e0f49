/*
 * Carries one schedule's settings as plain public fields with no logic of their own: the report
 * being scheduled, its export type and password, timing and recurrence choices, the recurrence
 * range, parameters and filters, batch delivery, email content and recipients, execution cache and
 * ETL. Unassigned fields keep the C# defaults: null strings and arrays, zero numbers, false flags
 * and DateTime.MinValue dates.
 */
#region Using directives

using System;
using System.Web.UI;
using System.Web.UI.WebControls;


using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI;
using WebReports.UI.Client;

#endregion

namespace WebReports.UI.Controls
{
    public class ScheduleReportFinishPackage
    {
        public string reportData;
        public ClientExpressView expressViewData;
        public wrReportType reportType;
        public string reportName;
        public string jobId;
        public int hostIdx;

        public bool isBatchReport;
        public bool isBatchFullExecutions;
        public string batchCategory;
        public string batchEntity;
        public string batchField;
        /// <summary>
        /// The explicit nulls here, and false for isExecutionEtl, match the defaults, so they
        /// change nothing.
        /// </summary>
        public string batchEmailTo = null;
        public string batchEmailCc = null;

        //Schedule options
        public string scheduleName;
        public string exportType;
        public string password;

        /// <summary>
        /// DateTime is a value type, so an unset time reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime scheduleTime;
        public string recurrencePattern;
        public bool isImmediate;
        
        //Start of recurring schedule
        public bool repeatEvery;
        public int repeatEveryHours;
        public int repeatEveryMinutes;
        public DateTime repeatEveryEndTime;
        
        public DateTime onceDate;
        
        //Daily recurrence
        public bool isDailyEveryNDays;
        public int dailyEveryNDays;

        //Weekly recurrence
        public int weeklyEveryNWeeks;
        /// <summary>
        /// The array is null until assigned; its length and the order of days are left to the code
        /// that fills it.
        /// </summary>
        public bool[] weeklyDayOfWeek;

        //Monthly recurrence
        public bool isSpecificDayOfMonth;
        public int monthlySpecificDayNumber;
        public int monthlySpecificEveryNMonths;
        public string monthlyDayPosition;
        public string monthlyDayOfWeek;
        public int monthlyRelativeEveryNMonths;

        //Yearly reccurrence
        public bool isSpecificDayOfYear;

        public string yearlySpecificMonth;
        public int yearlySpecificDayNumber;
        public string yearlyRelativeDayPosition;
        public string yearlyRelativeDayOfWeek;
        public string yearlyRelativeMonth;

        //Range of recurrence
        public DateTime rangeStartDate;
        public bool isRangeNoEnd;
        public bool isRangeEndNOccurences;
        public int rangeOccurrenceNumber;
        public DateTime rangeEndDate;

        //Parameters
        public ClientParameterValueList parameters;

        //Filters
        public ClientReportFilters filters;
        public ClientFilterValueList compositeFilters;

        //Email options
        public bool isEmailNow;
        public string emailTo;
        public string emailCc;
        public string emailBcc;
        public string emailReplyTo;
        /// <summary>
        /// Each recipient kind has two strings, a plain one and a Data one; this class does not
        /// relate the two.
        /// </summary>
        public string emailToData;
        public string emailCcData;
        public string emailBccData;
        public string emailReplyToData;
        public string emailSubject;
        public string emailBody;
        public bool isEmailOutput;
        public bool isIncludeReportAttachment;
        public bool isExecutionCache;
        /// <summary>
        /// cacheVisibility is free text; nothing here checks its value.
        /// </summary>
        public string cacheVisibility;

        // ETL Options
        public bool isExecutionEtl = false;
        public string etlName;
    }
}
