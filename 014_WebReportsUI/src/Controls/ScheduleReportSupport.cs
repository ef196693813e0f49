/*
 * Turns scheduling requests from the client into report schedule jobs for the report held in a
 * PageInfo. CreateScheduleImmediate builds a one-off, run-now emailed schedule from the configured
 * default subject and body. CreateSchedule first loads the report into the page's report factory
 * by report type and then calls CreateReportSchedule, which copies job type, timing, recurrence,
 * range, parameters, filters and email settings from the package onto the schedule info and adds
 * or updates the job through ReportScheduler. All methods share the active report and setup data
 * through pageInfo. CreateReportSchedule also writes back to the package and to
 * pageInfo.SetupData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Scheduler;
using WebReports.Api.Widgets;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public class ScheduleReportSupport
    {
        /// <summary>
        /// Every instance method reads the active report, the report and the setup data through
        /// this object, and some of them write to it.
        /// </summary>
        private PageInfo pageInfo;

        public ScheduleReportSupport(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        /// <summary>
        /// Refuses with a WrUserMessage when the active report can't be executed or has validation
        /// errors. Otherwise it sets the export type, applies the execution filters and any
        /// adjustments, and queues a Once/Immediate job that emails the result to the single given
        /// address.
        /// </summary>
        public void CreateScheduleImmediate(string exportType,string emailAddress, ClientReportAdjustments adjustments=null)
        {
            if (!pageInfo.ReportObjectFactory.Active.IsExecuteAllowed)
            {
                throw new WrUserMessage("ReportAccessDeniedMsg");
            }

            if (pageInfo.ReportObjectFactory.Active.ValidationErrors.Count > 0)
            {
                throw new WrUserMessage("ReportErrorsExecuteMsg");
            }

            //Update ExportType, for html and json we should leave it as xlsx since it's the cached one.
            pageInfo.ReportObjectFactory.Active.ExportType = Utilities.GetExportType(exportType);

            // With no Report on the page, both the filter copy and the adjustments are skipped,
            // but the schedule is still created.
            if (pageInfo.Report != null)
            {
                // The filter set in effect for execution becomes the report's filter set, so the
                // scheduled run uses it.
                pageInfo.Report.Filters= pageInfo.Report.ExecFilters;

                if (adjustments != null)
                {
                    Execute.AdjustReport(pageInfo, pageInfo.Report, adjustments, null, pageInfo.Report.ExportType);
                }
            }

            var scheduleReport = new ReportSchedule(pageInfo);

            // The cast relies on CreateScheduleInfo returning the Once subtype when asked for
            // RecurrencePatternType.Once.
            var scheduleInfo = (ReportScheduleInfoOnce)scheduleReport.CreateScheduleInfo(ReportScheduleInfo.RecurrencePatternType.Once, isNewSchedule: true);
            scheduleInfo.OncePattern = ReportScheduleInfo.OncePatternType.Immediate;
            scheduleInfo.ScheduleName = "Immediate";
            scheduleInfo.EmailToList.Add(emailAddress);
            scheduleInfo.IsResultsOptionEmail = true;
            var defaultScheduleData = pageInfo.SetupData;
            // Subject and body come from the setup data's default templates, passed through its
            // Parameters.SetValues rather than taken from the client.
            scheduleInfo.EmailSubject = defaultScheduleData.Parameters.SetValues(defaultScheduleData.General.ReportScheduleEmailSubject);
            scheduleInfo.EmailBody = defaultScheduleData.Parameters.SetValues(defaultScheduleData.General.ReportScheduleEmailBody);

            var scheduleMgr = new ReportScheduler(pageInfo);
            // AddReport is called without the out arguments used in CreateReportSchedule, so no
            // job id or host index comes back from this path.
            scheduleMgr.AddReport(scheduleReport);
        }


        /// <summary>
        /// Loads the report into the page by type before building the schedule. Composite reports
        /// come from XML with the package's name, express views are rebuilt from the package data,
        /// given their export type and converted for the scheduler, and any other type loads from
        /// the package's report data.
        /// </summary>
        public ReportScheduleInfo CreateSchedule(ScheduleReportFinishPackage package, ClientReportAdjustments adjustments)
        {
            if (package.reportType == wrReportType.Composite)
            {
                pageInfo.ReportObjectFactory.LoadFromXml(package.reportData, wrReportType.Composite, package.reportName);
            }
            else if (package.reportType == wrReportType.ExpressView)
            {
                var expressView = new Api.ExpressView.ExpressView(pageInfo);

                package.expressViewData.Save(pageInfo, expressView);

                // GetExportTypeFromString throws on an unknown string, so a bad export type stops
                // the express view path before conversion.
                expressView.ExecExportType = GetExportTypeFromString(package.exportType);

                ExpressViewConverter.ConvertForScheduler(pageInfo, expressView);
            }
            else
            {
                pageInfo.ReportObjectFactory.LoadFromData(package.reportData);
            }
            return CreateReportSchedule(package, adjustments);
        }

        /// <summary>
        /// Builds the schedule info from the package in a fixed order: adjustments, job type,
        /// common timing fields, pattern-specific fields, range, parameters, filters, then email.
        /// With createScheduleInService false the filled schedule info is returned without
        /// contacting the scheduler.
        /// </summary>
        public ReportScheduleInfo CreateReportSchedule(ScheduleReportFinishPackage package, ClientReportAdjustments adjustments, bool createScheduleInService = true)
        {
            if (adjustments != null)
            {
                // pageInfo.Report is dereferenced here, so a Report must be loaded whenever
                // adjustments are passed.
                Execute.AdjustReport(pageInfo, pageInfo.Report, adjustments, null, pageInfo.Report.ExportType);
            }
            // Create job instance
            var scheduleReport = new ReportSchedule(pageInfo);
            // The true argument marks a new schedule, as the named isNewSchedule argument in
            // CreateScheduleImmediate shows. The created info is read back through ScheduleInfo
            // below.
            scheduleReport.CreateScheduleInfo(package.recurrencePattern, true);
            pageInfo.ReportObjectFactory.Active.ExportType = GetExportTypeFromString(package.exportType);
            var scheduleInfo = scheduleReport.ScheduleInfo;

            // Job types are checked in order, so a batch flag wins over cache and cache wins over
            // ETL. For example, isBatchReport and isExecutionCache both true gives BatchFull,
            // though a supplied cacheVisibility is still applied further down.
            if (package.isBatchReport) {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.BatchFull;
                scheduleInfo.BatchFullExecutions = package.isBatchFullExecutions;
                scheduleInfo.BatchCategory = package.batchCategory;
                scheduleInfo.BatchEntity = package.batchEntity;
                scheduleInfo.BatchField = package.batchField;
            } 
            else if (package.isExecutionCache)
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.ExecutionCache;
                // int.Parse throws when cacheVisibility is missing or not a whole number, so a
                // cache job needs its visibility sent as an integer string.
                scheduleInfo.CacheVisibility = (wrCacheVisibility)int.Parse(package.cacheVisibility);
            }
            else if (package.isExecutionEtl)
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.ExecutionEtl;
                scheduleInfo.EtlName = package.etlName;
            } else
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.Report;
            }

            // A time zone already on the new schedule info is kept; only a blank one falls back to
            // the site default.
            if (String.IsNullOrEmpty(scheduleInfo.ClientTimeZoneName))
            {
                scheduleInfo.ClientTimeZoneName = pageInfo.SetupData.General.ClientTimeZoneName;
            }

            // Set again for every job type that supplies one, so those schedules get a cache
            // visibility and a bad value fails here even when the job is not a cache job.
            if (!String.IsNullOrEmpty(package.cacheVisibility))
            {
                scheduleInfo.CacheVisibility = (wrCacheVisibility)int.Parse(package.cacheVisibility);
            }

            

            // The client-supplied name goes through RemoveScriptAttacks before it is stored.
            scheduleInfo.ScheduleName =
                Utilities.RemoveScriptAttacks(package.scheduleName);
            scheduleInfo.Password = package.password;
            // Only the time of day is kept from scheduleTime; its date part is dropped.
            scheduleInfo.ScheduleTime = LocalDateTime.FromDateTime(package.scheduleTime).TimeOfDay;
            scheduleInfo.IsImmediate = package.isImmediate;
            scheduleInfo.IsResultsOptionEmail = package.isEmailOutput;
            scheduleInfo.IsBatchReport = package.isBatchReport;
            // The batch fields are copied again for every job type, so non-batch jobs also carry
            // whatever batch values the package holds.
            scheduleInfo.BatchFullExecutions = package.isBatchFullExecutions;
            scheduleInfo.BatchCategory = package.batchCategory;
            scheduleInfo.BatchEntity = package.batchEntity;
            scheduleInfo.BatchField = package.batchField;
            scheduleInfo.RepeatEvery = package.repeatEvery;
            // Repeat settings are copied only when repeatEvery is set. The end time keeps hours
            // and minutes, so 17:45:30 is stored as 17:45.
            if (package.repeatEvery)
            {
                scheduleInfo.RepeatEveryHours = package.repeatEveryHours;
                scheduleInfo.RepeatEveryMinutes = package.repeatEveryMinutes;
                scheduleInfo.RepeatEveryEndTime = new LocalTime(package.repeatEveryEndTime.TimeOfDay.Hours,package.repeatEveryEndTime.TimeOfDay.Minutes);
            }


            // Each case casts the schedule info to the subtype that matches its pattern. A pattern
            // with no case here gets only the common fields set above.
            var patternType = scheduleReport.ScheduleInfo.RecurrencePattern;
            switch (patternType)
            {
                case ReportScheduleInfo.RecurrencePatternType.Once:
                    var scheduleInfoOnce = (ReportScheduleInfoOnce)scheduleInfo;
                    // An immediate run needs no date; otherwise only the date part of onceDate is
                    // stored, since the time of day comes from ScheduleTime.
                    if (package.isImmediate)
                    {
                        scheduleInfoOnce.OncePattern = ReportScheduleInfo.OncePatternType.Immediate;
                    }
                    else
                    {
                        scheduleInfoOnce.OncePattern = ReportScheduleInfo.OncePatternType.SpecificDate;
                        scheduleInfoOnce.OnceSpecificDate = LocalDateTime.FromDateTime(package.onceDate).Date;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Daily:
                    var scheduleInfoDaily = (ReportScheduleInfoDaily)scheduleInfo;
                    // Either every N days, taken from dailyEveryNDays, or the WeekDays pattern,
                    // which uses no count.
                    if (package.isDailyEveryNDays)
                    {
                        scheduleInfoDaily.DailyPattern = ReportScheduleInfo.DailyPatternType.NDays;
                        scheduleInfoDaily.EveryNDays = package.dailyEveryNDays;
                    }
                    else
                    {
                        scheduleInfoDaily.DailyPattern = ReportScheduleInfo.DailyPatternType.WeekDays;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Weekly:
                    var scheduleInfoWeekly = (ReportScheduleInfoWeekly)scheduleInfo;
                    scheduleInfoWeekly.EveryNWeeks = package.weeklyEveryNWeeks;
                    // Exactly seven flags are copied, so weeklyDayOfWeek must hold at least seven
                    // entries or an index exception is thrown.
                    for (var i = 0; i < 7; i++)
                    {
                        scheduleInfoWeekly.IsDayOfWeek[i] = package.weeklyDayOfWeek[i];
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Monthly:
                    var scheduleInfoMonthly = (ReportScheduleInfoMonthly)scheduleInfo;
                    // A specific day of the month every N months, or a relative day such as the
                    // last weekday every N months.
                    if (package.isSpecificDayOfMonth)
                    {
                        scheduleInfoMonthly.MonthlyPattern = ReportScheduleInfo.MonthlyPatternType.SpecificDay;
                        scheduleInfoMonthly.SpecificDayOfMonth = package.monthlySpecificDayNumber;
                        scheduleInfoMonthly.SpecificEveryNMonths = package.monthlySpecificEveryNMonths;
                    }
                    else
                    {
                        scheduleInfoMonthly.MonthlyPattern = ReportScheduleInfo.MonthlyPatternType.RelativeDay;
                        // Unknown position or day tags fall back to First and Day through the
                        // helper methods below.
                        scheduleInfoMonthly.RelativeWeekOfMonth = GetWeekOfMonth(package.monthlyDayPosition);
                        scheduleInfoMonthly.RelativeDayOfWeek = GetDayOfWeek(package.monthlyDayOfWeek);
                        scheduleInfoMonthly.RelativeEveryNMonths = package.monthlyRelativeEveryNMonths;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Yearly:
                    var scheduleInfoYearly = (ReportScheduleInfoYearly)scheduleInfo;
                    if (package.isSpecificDayOfYear)
                    {
                        scheduleInfoYearly.YearlyPattern = ReportScheduleInfo.YearlyPatternType.SpecificDay;
                        // The month arrives as a string and is parsed, so "3" becomes 3, and a
                        // non-numeric value throws.
                        scheduleInfoYearly.SpecificMonthOfYear = int.Parse(package.yearlySpecificMonth);
                        scheduleInfoYearly.SpecificDayOfMonth = package.yearlySpecificDayNumber;
                    }
                    else
                    {
                        scheduleInfoYearly.YearlyPattern = ReportScheduleInfo.YearlyPatternType.RelativeDay;
                        scheduleInfoYearly.RelativeWeekOfMonth = GetWeekOfMonth(package.yearlyRelativeDayPosition);
                        scheduleInfoYearly.RelativeDayOfWeek = GetDayOfWeek(package.yearlyRelativeDayOfWeek);
                        scheduleInfoYearly.RelativeMonthOfYear = int.Parse(package.yearlyRelativeMonth);
                    }
                    break;
            }

            // Only the date part of rangeStartDate is kept.
            scheduleInfo.RangeStartDate = LocalDateTime.FromDateTime(package.rangeStartDate).Date;
            // Immediate schedules always get NoEnd, whatever range the package chose.
            if (package.isRangeNoEnd || scheduleInfo.IsImmediate)
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.NoEnd;
            }
            else if (package.isRangeEndNOccurences)
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.NOccurances;
                scheduleInfo.RangeNOccurences = package.rangeOccurrenceNumber;
            }
            else
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.EndDate;
                scheduleInfo.RangeEndDate = LocalDateTime.FromDateTime(package.rangeEndDate).Date;
            }
                
            // Non-composite reports get fresh execution parameters filled from the client values.
            // Composite reports push the values into each chained report item instead, and the
            // cast throws if the active report is not a ChainedReport.
            if (package.parameters != null)
            {
                if (package.reportType != wrReportType.Composite)
                {
                    pageInfo.Report.CreateExecParameters();
                    pageInfo.Report.ExecParameters.SetFromCollection(package.parameters.Save(pageInfo));
                }else
                {
                    UpdateChainedReportParameters((ChainedReport)pageInfo.ReportObjectFactory.Active, package.parameters, pageInfo);
                }
            }

            // Each report kind reads its own filter field, filters or compositeFilters, and
            // nothing changes when that field is null.
            if (package.reportType != wrReportType.Composite && package.filters != null)
            {
                pageInfo.Report.Filters.SetFilters(package.filters.FilterGridInfo);
            } 
            else if (package.reportType == wrReportType.Composite && package.compositeFilters != null)
            {
                UpdateChainedReportFilters((ChainedReport)pageInfo.ReportObjectFactory.Active, package.compositeFilters, pageInfo);
            }

            scheduleInfo.IsResultsOptionEmail = package.isEmailOutput;

            scheduleInfo.IncludeReportAttachment = package.isIncludeReportAttachment;

            // Cache and ETL jobs never send email. Clearing isEmailOutput on the package skips the
            // email block below and is also visible to the caller.
            if (package.isExecutionCache || package.isExecutionEtl)
            {
                package.isEmailOutput = false;
                scheduleInfo.SendReportInEmail = false;
            }

            if (package.isEmailOutput)
            {
                // This flag lives in the shared setup data, so every schedule built through this
                // pageInfo sets it true or false for what follows.
                pageInfo.SetupData.General.IsEmailScheduledReports = true;
                scheduleInfo.IsEmailNow = package.isEmailNow;
                // Batch recipients come from their own delimited fields and are split and
                // de-duplicated by GetBatchEmailList.
                if (scheduleInfo.IsBatchReport)
                {
                    // the batch email addresses are in their own field comma or semicolon delimited
                    scheduleInfo.BatchEmailToList.AddRange(GetBatchEmailList(package.batchEmailTo));
                    scheduleInfo.BatchEmailCcList.AddRange(GetBatchEmailList(package.batchEmailCc));
                }

                // set up TO cc bcc address
                scheduleInfo.EmailToList.AddRange(GetEmailList(package.emailTo, package.emailToData, scheduleInfo.IsEmailNow));
                // Unlike the To list, Cc, Bcc and Reply-To call GetEmailList without isEmailNow,
                // so the recipient-window path applies to them even on email-now schedules.
                scheduleInfo.EmailCcList.AddRange(GetEmailList(package.emailCc, package.emailCcData));
                scheduleInfo.EmailBccList.AddRange(GetEmailList(package.emailBcc, package.emailBccData));
                if (pageInfo.SetupData.General.IsSchedulerShowReplyTo)
                {
                    // only if this is enabled!
                    scheduleInfo.EmailReplyToList.AddRange(GetEmailList(package.emailReplyTo, package.emailReplyToData));
                }

                // subject and body
                scheduleInfo.EmailSubject = package.emailSubject;
                // Subject and body are copied as the client sent them, unlike the immediate path,
                // which builds them from templates.
                scheduleInfo.EmailBody = package.emailBody;
            }
            else
            {
                pageInfo.SetupData.General.IsEmailScheduledReports = false;
            }

            // When false, the caller gets the filled schedule info and nothing is saved to the
            // scheduler.
            if (createScheduleInService)
            {
                var scheduler = new ReportScheduler(pageInfo);

                // Update an Existing Job or Create a New Job
                if (!String.IsNullOrWhiteSpace(package.jobId))
                {
                    // A non-blank jobId means editing an existing job on the host the package
                    // names.
                    scheduler.UpdateSchedule(package.hostIdx, package.jobId, scheduleReport);
                }
                else
                {
                    // For a new job the out arguments write the new job id and host index back
                    // into the package for the caller to read.
                    scheduler.AddReport(scheduleReport, out package.jobId, out package.hostIdx);
                }
            }
            // This is the same object held by scheduleReport, so it reflects everything set above.
            return scheduleInfo;
        }


        /// <summary>
        /// Matching is exact and case-sensitive. "rtf" maps to Word, and any other string,
        /// including "Excel" or null, throws.
        /// </summary>
        public static wrExportType GetExportTypeFromString(string exportString)
        {
            switch (exportString)
            {
                case "excel":
                    return wrExportType.Excel;
                case "pdf":
                    return wrExportType.Pdf;
                case "rtf":
                    return wrExportType.Word;
                case "csv":
                    return wrExportType.Csv;
                case "json":
                    return wrExportType.Json;
                case "empty":
                    return wrExportType.Empty;
                case "etl":
                    return wrExportType.Etl;
                default:
                    throw new Exception(string.Format("Invalid export type: {0}", exportString));
            }
        }

        /// <summary>
        /// Works in two passes. First every filter value not marked as assigned is removed from
        /// each report item; then each client filter is added to each report item named in its
        /// Reports list. Added values are marked unassigned, so calling this again replaces them
        /// instead of piling them up.
        /// </summary>
        public static void UpdateChainedReportFilters(ChainedReport chainedReport, ClientFilterValueList filters, PageInfo pageInfo)
        {
            foreach (ReportItem compositeReportItem in chainedReport.ReportItems)
            {
                // The loop runs backwards so that RemoveAt doesn't shift unvisited entries.
                // Walking forwards and removing index 1 of three would move index 2 into slot 1,
                // and that entry would be skipped.
                for (var i = compositeReportItem.FilterValues.Count - 1; i >= 0; i--)
                {
                    if (!compositeReportItem.FilterValues[i].IsAssignedValue)
                    {
                        compositeReportItem.FilterValues.RemoveAt(i);
                    }
                }
            }

            foreach (var filter in filters.Values)
            {
                foreach (var report in filter.Reports)
                {
                    // Report items are looked up by the id the client sent with each filter.
                    AddFilterValueToReportItem(chainedReport.ReportItems[report.Id], filter, pageInfo);
                }
            }
        }

        /// <summary>
        /// Same two-pass scheme as UpdateChainedReportFilters, applied to parameter values:
        /// unassigned values are dropped, then the client values are added to each named report
        /// item.
        /// </summary>
        public static void UpdateChainedReportParameters(ChainedReport chainedReport, ClientParameterValueList parameters, PageInfo pageInfo)
        {
            foreach (ReportItem compositeReportItem in chainedReport.ReportItems)
            {
                for (var i = compositeReportItem.ParameterValues.Count - 1; i >= 0; i--)
                {
                    if (!compositeReportItem.ParameterValues[i].IsAssignedValue)
                    {
                        compositeReportItem.ParameterValues.RemoveAt(i);
                    }
                }
            }

            foreach (var parameter in parameters.Values)
            {
                foreach (var report in parameter.Reports)
                {
                    AddParameterValueToReportItem(chainedReport.ReportItems[report.Id], parameter, pageInfo);
                }
            }
        }

        /// <summary>
        /// The filter name doubles as the display name, the operator string is converted by
        /// Filter.FilterOperatorEnum, and each client value becomes one FilterValueItem.
        /// </summary>
        static private void AddFilterValueToReportItem(ReportItem reportItem, ClientFilterValue filter, PageInfo pageInfo)
        {
            var filterValue = new FilterValue(pageInfo);

            filterValue.Name = filter.Name;
            filterValue.DisplayName = filter.Name;
            filterValue.Operator = Filter.FilterOperatorEnum(filter.Operator);
            filterValue.Values = new List<FilterValueItem>();
            filterValue.IsAssignedValue = false;  // false indicates report needs this filter

            foreach (var value in filter.Values)
            {
                filterValue.Values.Add(new FilterValueItem()
                {
                    Value = value,
                });
            }
            reportItem.FilterValues.Add(filterValue);
        }

        /// <summary>
        /// Copies the name, display value and value straight from the client parameter; no
        /// conversion is done here.
        /// </summary>
        static private void AddParameterValueToReportItem(ReportItem reportItem, ClientParameterValue parameter, PageInfo pageInfo)
        {
            var filterValue = new ParameterValue();

            filterValue.Name = parameter.Name;
            filterValue.DisplayValue = parameter.DisplayValue;
            filterValue.Value = parameter.Value;
            filterValue.IsAssignedValue = false;  // false indicates report needs this filter

            reportItem.ParameterValues.Add(filterValue);
        }

        /// <summary>
        /// Maps the client's position tag; an unknown or null tag gives First.
        /// </summary>
        private ReportScheduleInfo.WeekOfMonthType GetWeekOfMonth(string tag)
        {
            switch (tag)
            {
                case "first":
                    return ReportScheduleInfo.WeekOfMonthType.First;
                case "second":
                    return ReportScheduleInfo.WeekOfMonthType.Second;
                case "third":
                    return ReportScheduleInfo.WeekOfMonthType.Third;
                case "fourth":
                    return ReportScheduleInfo.WeekOfMonthType.Fourth;
                case "last":
                    return ReportScheduleInfo.WeekOfMonthType.Last;
                default:
                    return ReportScheduleInfo.WeekOfMonthType.First;
            }
        }

        /// <summary>
        /// Maps the client's day tag; an unknown or null tag gives Day, meaning any day.
        /// </summary>
        private ReportScheduleInfo.DayOfWeekType GetDayOfWeek(string tag)
        {
            switch (tag)
            {
                case "day":
                    return ReportScheduleInfo.DayOfWeekType.Day;
                case "weekday":
                    return ReportScheduleInfo.DayOfWeekType.WeekDay;
                case "weekendday":
                    return ReportScheduleInfo.DayOfWeekType.WeekendDay;
                case "sun":
                    return ReportScheduleInfo.DayOfWeekType.Sunday;
                case "mon":
                    return ReportScheduleInfo.DayOfWeekType.Monday;
                case "tue":
                    return ReportScheduleInfo.DayOfWeekType.Tuesday;
                case "wed":
                    return ReportScheduleInfo.DayOfWeekType.Wednesday;
                case "thu":
                    return ReportScheduleInfo.DayOfWeekType.Thursday;
                case "fri":
                    return ReportScheduleInfo.DayOfWeekType.Friday;
                case "sat":
                    return ReportScheduleInfo.DayOfWeekType.Saturday;
                default:
                    return ReportScheduleInfo.DayOfWeekType.Day;
            }
        }


        /// <summary>
        /// Splits on semicolons and commas and drops empty and whitespace-only entries. Duplicates
        /// are found by lower-casing, and the first spelling is kept, so "A;a,B" gives ["A", "B"].
        /// Entries are not trimmed, so " a" and "a" both stay. A null string throws.
        /// </summary>
        private List<string> GetBatchEmailList(string emailStr)
        {
            List<string> SeenKeys = new List<string>();
            List<string> ret = new List<string>();
            foreach (var email in emailStr.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(email))
                {
                    var lowerEmail = email.ToLower();
                    if (!SeenKeys.Contains(lowerEmail))
                    {
                        SeenKeys.Add(lowerEmail);
                        ret.Add(email);
                    }
                }

            }

            return ret;
        }

        /// <summary>
        /// Has two modes. When a recipient window is configured and the job is not email-now, the
        /// result is either empty or the pair [emailStr, emailData] unsplit. Otherwise the string
        /// is split and de-duplicated as in GetBatchEmailList.
        /// </summary>
        private List<string> GetEmailList(string emailStr, string emailData, bool isEmailNow=false)
        {
            List<string> SeenKeys = new List<string>();
            List<string> ret = new List<string>();

            if (!String.IsNullOrWhiteSpace(pageInfo.SetupData.General.SchedulerRecipientWindow) && !isEmailNow)
            {
                if (string.IsNullOrWhiteSpace(emailData) && Utilities.IsValidEmail(emailStr))
                {
                    // A single valid address with no picker data is used as its own data, so one
                    // address yields a two-entry list holding that address twice.
                    emailData = emailStr;
                }
                if (!string.IsNullOrWhiteSpace(emailStr) && !string.IsNullOrWhiteSpace(emailData))
                {   // EDGE CASE: If email data filtering is enabled, but the user unchecked everything in the picker, this will allow the scheduler to move on.
                    ret.Add(emailStr);
                    ret.Add(emailData);
                }
            } else
            {
                foreach (var email in emailStr.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(email))
                    {
                        var lowerEmail = email.ToLower();
                        if (!SeenKeys.Contains(lowerEmail))
                        {
                            SeenKeys.Add(lowerEmail);
                            ret.Add(email);
                        }
                    }

                }
            }

            return ret;
        }
    }
}
