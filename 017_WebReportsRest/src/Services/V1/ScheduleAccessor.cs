/*
 * Exposes report schedules as a REST collection on top of the scheduler service. Create builds a
 * job from a client ScheduleResource, get and delete find a job by its GUID and host index, and
 * the list walks the job lists of every host. Creation runs in three steps: CreateApiResource
 * validates the request and copies it into a ScheduleReportFinishPackage, StartCreateSchedule
 * loads that report into the session's ReportObjectFactory, and CreateReportSchedule turns the
 * package into a ReportScheduleInfo and adds or updates it in the service. Every step shares the
 * session PageInfo, whose Report and ReportObjectFactory.Active are set during validation and read
 * again when export type, parameters and filters are applied, so the order of calls matters.
 * Filters travel as a delimited grid string built by groupFilters and setupFilter.
 */
namespace WebReports.Rest.Services.V1
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Collections.Generic;
    using WebReports.Api.Common;
    using WebReports.Api.Reports;
    using WebReports.Api.Scheduler;
    using WebReports.Api.ReportMgmt;
    using WebReports.Api.ExpressView;
    using WebReports.Api.Composite;
    using WebReports.Api.Composite.Dashboard;
    using WebReports.Api.Composite.Chained;
    using WebReports.Api.Execute;
    using WebReports.Api;
    using WebReports.Rest.Services.Accessors;

    /// <summary>
    /// Plugs schedule handling into the generic collection accessor, which calls the overridden
    /// Create, Get, Delete, Save and CreateClient members. JobInfo is the engine-side resource,
    /// ScheduleResource is the client form, and a list of ScheduleListItemResource is the
    /// collection view. The public Verify* methods and the filter helpers are called from
    /// CreateApiResource. The nested classes hold the data passed between validation, creation and
    /// the engine's parameter and filter objects.
    /// </summary>
    public class ScheduleAccessor : PrimaryResourceCollectionAccessor<JobInfo, IList<ScheduleListItemResource>, ScheduleResource>
    {

        /// <summary>
        /// Checks the request field by field and throws LanvalinRestException (InvalidRequest or
        /// UnAuthorized) at the first problem. It fills a ScheduleReportFinishPackage, hands it to
        /// StartCreateSchedule, and then searches the scheduler's job lists for the id the package
        /// ends up holding. Changes to apiBase.PageInfo, such as clearing
        /// ReportObjectFactory.Active or loading a report into PageInfo.Report, happen before the
        /// later checks. A request that fails part way can therefore still leave the session's
        /// loaded report changed.
        /// </summary>
        protected override JobInfo CreateApiResource(Api apiBase, ScheduleResource clientResource, bool isAuthorized)
        {
            // pageInfo and apiBase.PageInfo are the same object. The method reads the session
            // state through both names, so setting the loaded report through either one is seen by
            // the other.
            PageInfo pageInfo = apiBase.PageInfo;
            // Set to true once the client names an existing job id. The Verify* consistency checks
            // guarded by it run only while it stays false, so they apply to new schedules and are
            // skipped when updating. VerifyOnceRecurrence and VerifyWeeklyRecurrence are not
            // guarded and always run.
            bool verifyRecurrence = false;
            // Collects every validated value in one place. Fields the request leaves out keep
            // their C# defaults (null, false, 0, default DateTime) unless a line below assigns a
            // fallback.
            ScheduleReportFinishPackage package = new ScheduleReportFinishPackage();

            // Basic schedule attributes
            if (!string.IsNullOrEmpty(clientResource.Id) && clientResource.Id != "00000000-0000-0000-0000-000000000000")
            {
                package.jobId = clientResource.Id;
                // Because package.jobId is now non-blank, CreateReportSchedule calls
                // UpdateSchedule for this job instead of AddReport.
                verifyRecurrence = true;
            }
            // Doubled slashes collapse to one, so "Sales//Monthly" is stored as "Sales/Monthly".
            // The report lookup further down still uses the raw ReportName. The ExpressView,
            // chained and dashboard branches then overwrite package.reportName with that raw name.
            if (!string.IsNullOrEmpty(clientResource.ReportName))
            {
                package.reportName = clientResource.ReportName.Replace("//", "/");
            }

            // If this schedule is a batch email, verify and set batch email attributes.
            if (clientResource.Batch != null)
            {
                // Check if Batch Email Entity is not null, set up topology according to configuration
                if (!string.IsNullOrEmpty(clientResource.Batch.BatchEmailEntity))
                {
                    // The entity must exist by name in the setup data. The category and field
                    // checks then fetch it again with GetById, passing the same string.
                    if (!pageInfo.SetupData.Entities.ExistsName(clientResource.Batch.BatchEmailEntity))
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.Batch.BatchEmailEntity} BatchEmailEntity does not exist with that ID.");
                    }
                    // Check if Batch Email Entity Category is not null, set up topology according to configuration
                    if (!string.IsNullOrEmpty(clientResource.Batch.BatchEmailEntityCategory))
                    {
                        // The category must be one of the entity's Categories and is copied only
                        // after that check. batchEntity is set once the entity itself passes,
                        // whether or not a category was given.
                        if (!pageInfo.SetupData.Entities.GetById(clientResource.Batch.BatchEmailEntity).Categories.Contains(clientResource.Batch.BatchEmailEntityCategory))
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.Batch.BatchEmailEntityCategory} BatchEmailEntityCategory does not match entity with that ID.");
                        }
                        else
                        {
                            package.batchCategory = clientResource.Batch.BatchEmailEntityCategory;
                        }
                    }
                    package.batchEntity = clientResource.Batch.BatchEmailEntity;
                }

                // Check if Batch Email Field is not null, set up topology according to configuration
                if (!string.IsNullOrEmpty(clientResource.Batch.BatchEmailField) && !string.IsNullOrEmpty(clientResource.Batch.BatchEmailEntity))
                {
                    // The field is checked only when an entity is also named, because the column
                    // lookup runs against that entity's columns. A field sent without an entity is
                    // not copied to the package.
                    if (pageInfo.SetupData.Entities.GetById(clientResource.Batch.BatchEmailEntity).GetColumnByActualName(clientResource.Batch.BatchEmailField) == null)
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.Batch.BatchEmailField} BatchEmailField does not exist on BatchEmailEntity with that ID.");
                    }
                    package.batchField = clientResource.Batch.BatchEmailField;
                }
                // Address lists are joined with commas into one string. GetBatchEmailList later
                // splits this string on commas or semicolons and removes duplicates.
                if (clientResource.Batch.ToAddresses != null)
                {
                    package.batchEmailTo = clientResource.Batch.ToAddresses != null ? string.Join(",", clientResource.Batch.ToAddresses) : "";
                }
                if (clientResource.Batch.CcAddresses != null)
                {
                    package.batchEmailCc = clientResource.Batch.CcAddresses != null ? string.Join(",", clientResource.Batch.CcAddresses) : "";
                }
                package.isEmailOutput = clientResource.Batch.AttachReportToEmail;
                // AttachReportToEmail drives both email output and batch mode. When true,
                // CreateReportSchedule sets the Batch job type. When false, isBatchReport stays
                // false and the batch entity, category and field are still copied onto the
                // schedule info, but only as plain fields. A Recipients object, if present,
                // overrides isEmailOutput later.
                if (clientResource.Batch.AttachReportToEmail)
                {
                    package.isBatchReport = true;
                }
            }

            // If there is a given schedule name, assign it.
            if (!string.IsNullOrEmpty(clientResource.ScheduleName))
            {
                package.scheduleName = clientResource.ScheduleName;
            }

            // Set export type according to specified type.
            if (!string.IsNullOrEmpty(clientResource.ExportType.ToString()))
            {
                // The export type is compared as lower-case text, so "PDF" and "pdf" both pass.
                // Anything other than excel, pdf, rtf or csv is rejected here, even though
                // CreateReportSchedule also maps json, empty and etl.
                if (clientResource.ExportType.ToString().ToLower() != "excel" &&
                    clientResource.ExportType.ToString().ToLower() != "pdf" &&
                    clientResource.ExportType.ToString().ToLower() != "rtf" &&
                    clientResource.ExportType.ToString().ToLower() != "csv")
                {

                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.ExportType.ToString().ToLower()} is not a valid export type. Valid types are pdf, rtf, excel and csv.");
                }
                // The global setup switches are checked first. Per-report switches are checked
                // again once the report is loaded, so a type has to be allowed at both levels. For
                // example, pdf needs AllowPdfOutput in the setup and AllowOutputPdf on the report.
                if ((clientResource.ExportType.ToString().ToLower() == "excel" && !pageInfo.SetupData.General.AllowExcelOutput) ||
                    (clientResource.ExportType.ToString().ToLower() == "pdf" && !pageInfo.SetupData.General.AllowPdfOutput) ||
                    (clientResource.ExportType.ToString().ToLower() == "rtf" && !pageInfo.SetupData.General.AllowRtfOutput) ||
                    (clientResource.ExportType.ToString().ToLower() == "csv" && !pageInfo.SetupData.General.AllowCsvOutput))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The report is not allowed to export to the type {clientResource.ExportType.ToString().ToLower()}.");
                }
                package.exportType = clientResource.ExportType.ToString().ToLower();
            }

            // If client has password assigned output file, save it.
            if (!string.IsNullOrEmpty(clientResource.Password))
            {
                package.password = clientResource.Password;
            }

            // Otherwise, assign default schedule information and read the resource's recurrence property.
            package.recurrencePattern = "Once";
            // Without a Recurrence object, the package keeps recurrencePattern "Once" and every
            // timing, date and range field at its default value.
            if (clientResource.Recurrence != null)
            {

                // If this schedule is a new schedule, verify Recurrence fields. 
                if (!verifyRecurrence)
                {
                    // Applies the cross-field rules for immediate, repeat and range settings.
                    // These rules are enforced only for new schedules.
                    VerifyRecurrence(clientResource.Recurrence);
                };

                // Try and retrieve scheduleTime.
                if (!string.IsNullOrEmpty(clientResource.Recurrence.ScheduleTime))
                {
                    // DateTime.TryParse writes straight into the package field.
                    // CreateReportSchedule keeps only TimeOfDay, so any text that parses
                    // contributes just its time, and "14:30" gives 14:30.
                    if (!DateTime.TryParse(clientResource.Recurrence.ScheduleTime, out package.scheduleTime))
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.ScheduleTime is not a valid time - please provide a 24-hour-clock time of the form hh:mm.");
                }

                // Try and retrieve repeatEveryEndTime.
                if (!string.IsNullOrEmpty(clientResource.Recurrence.RepeatEveryEndTime))
                {
                    // Only hours and minutes survive. CreateReportSchedule rebuilds a LocalTime
                    // from them, so 18:45:30 is stored as 18:45.
                    if (!DateTime.TryParse(clientResource.Recurrence.RepeatEveryEndTime, out package.repeatEveryEndTime))
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RepeatEveryEndTime is not a valid time - please provide a 24-hour-clock time of the form hh:mm.");
                }

                // Try and retrieve rangeStartDate.
                if (!string.IsNullOrEmpty(clientResource.Recurrence.RangeStartDate))
                {
                    // Later reduced to its date part through NodaTime LocalDateTime.Date and set
                    // as RangeStartDate whatever range type is chosen.
                    if (!DateTime.TryParse(clientResource.Recurrence.RangeStartDate, out package.rangeStartDate))
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RangeStartDate is not a valid date - please provide a date of the form yyyy-mm-dd.");
                }

                // Try and retrieve rangeEndDate.
                if (!string.IsNullOrEmpty(clientResource.Recurrence.RangeEndDate))
                {
                    // This date is used only when the final range resolves to EndByDate in
                    // CreateReportSchedule, which happens when neither the no-end nor the
                    // occurrences case applies.
                    if (!DateTime.TryParse(clientResource.Recurrence.RangeEndDate, out package.rangeEndDate))
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RangeEndDate is not a valid date - please provide a date of the form yyyy-mm-dd.");
                }

                // Verify and retrieve RecurrenceType.
                if (clientResource.Recurrence.RecurrenceType != null)
                {
                    // The enum parse only validates the name, ignoring case. The package keeps the
                    // client's original text, such as "weekly", which is what
                    // ReportSchedule.CreateScheduleInfo receives unless a pattern object below
                    // replaces it with a capitalized name.
                    if (!string.IsNullOrEmpty(clientResource.Recurrence.RecurrenceType.ToString()) && Enum.TryParse(clientResource.Recurrence.RecurrenceType.ToString(), true, out ReportScheduleInfo.RecurrencePatternType rec))
                    {
                        package.recurrencePattern = clientResource.Recurrence.RecurrenceType.ToString();

                    }
                    else
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.Recurrence.RecurrenceType} is not a valid Recurrence.RecurrenceType. Valid types are Once, Daily, Weekly, Monthly and Yearly.");
                    }
                }

                // Verify and retrieve RecurrenceRange.
                if (clientResource.Recurrence.RecurrenceRange != null)
                {
                    // Only EndAfterNOccurences and NoEndDate set a flag; EndByDate leaves both
                    // false. isRangeEndNOccurences is then recomputed just below from
                    // OccurrencesToEnd. With OccurrencesToEnd 5 it ends true whatever this block
                    // set, and with no count it ends false.
                    if (!string.IsNullOrEmpty(clientResource.Recurrence.RecurrenceRange.ToString()) && Enum.TryParse(clientResource.Recurrence.RecurrenceRange.ToString(), true, out ReportScheduleInfo.RecurrenceRangeType rangeRec))
                    {
                        if (rangeRec == ReportScheduleInfo.RecurrenceRangeType.EndAfterNOccurences)
                        {
                            package.isRangeEndNOccurences = true;
                        }
                        if (rangeRec == ReportScheduleInfo.RecurrenceRangeType.NoEndDate)
                        {
                            package.isRangeNoEnd = true;
                        }

                    }
                    else
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - {clientResource.Recurrence.RecurrenceRange} is not a valid Recurrence.RecurrenceRange. Valid types are NoEndDate, EndAfterNOccurences, and EndByDate.");
                    }
                }    

                // Get basic recurrence info
                package.isImmediate = clientResource.Recurrence.IsImmediate;
                package.repeatEvery = clientResource.Recurrence.RepeatEvery;
                package.repeatEveryHours = clientResource.Recurrence.RepeatEveryHours ?? 0;
                package.repeatEveryMinutes = clientResource.Recurrence.RepeatEveryMinutes ?? 0;
                package.isRangeEndNOccurences = ((clientResource.Recurrence.OccurrencesToEnd ?? 0) > 0);
                package.rangeOccurrenceNumber = clientResource.Recurrence.OccurrencesToEnd ?? 0;

                // Get recurrence pattern
                if (clientResource.Recurrence.RecurrencePattern != null)
                {
                    // At least one of the five pattern objects must be present. If several are
                    // sent, each is processed in turn: the last of Daily, Weekly, Monthly and
                    // Yearly decides recurrencePattern, while Once never changes it.
                    if (clientResource.Recurrence.RecurrencePattern.Once == null &&
                        clientResource.Recurrence.RecurrencePattern.Daily == null &&
                        clientResource.Recurrence.RecurrencePattern.Weekly == null &&
                        clientResource.Recurrence.RecurrencePattern.Monthly == null &&
                        clientResource.Recurrence.RecurrencePattern.Yearly == null)
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, @"Error - Please verify Recurrence.RecurrencePattern, this property should be assigned to an object containing one property - Once, Daily, Weekly, Monthly or Yearly depending on the schedule recurrence. See REST API documentation for details. Example object: ""RecurrencePattern"": {""Once"": {""OnceDate"": ""yyyy-mm-dd""}}");
                    }
                    // The Once check runs for updates too and only requires OnceDate to be
                    // present. The parsed date matters only when the schedule is not immediate.
                    if (clientResource.Recurrence.RecurrencePattern.Once != null)
                    {
                        VerifyOnceRecurrence(clientResource.Recurrence.RecurrencePattern.Once);
                        DateTime.TryParse(clientResource.Recurrence.RecurrencePattern.Once.OnceDate, out package.onceDate);
                    }
                    if (clientResource.Recurrence.RecurrencePattern.Daily != null)
                    {
                        if (!verifyRecurrence)
                        {
                            // When DailyNumberOfDaysBetween is absent, the count becomes 0.
                            // VerifyDailyRecurrence allows that only when IsDailyEveryNDays is
                            // false, and then the count is not used.
                            VerifyDailyRecurrence(clientResource.Recurrence.RecurrencePattern.Daily);
                        };
                        package.recurrencePattern = "Daily";
                        package.isDailyEveryNDays = clientResource.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays;
                        package.dailyEveryNDays = clientResource.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween ?? 0;
                    }
                    if (clientResource.Recurrence.RecurrencePattern.Weekly != null)
                    {
                        // Unlike the daily, monthly and yearly checks, this check runs for updates
                        // as well.
                        VerifyWeeklyRecurrence(clientResource.Recurrence.RecurrencePattern.Weekly);
                        package.recurrencePattern = "Weekly";
                        package.weeklyEveryNWeeks = clientResource.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween;
                        // A missing day mask means every day of the week. A supplied mask must
                        // have length seven, which VerifyWeeklyRecurrence enforces and which
                        // CreateReportSchedule relies on when it copies indexes 0 to 6.
                        if (clientResource.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek == null)
                        {
                            package.weeklyDayOfWeek = new bool[7] { true, true, true, true, true, true, true };
                        }
                        else
                        {
                            package.weeklyDayOfWeek = clientResource.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek;
                        }
                    }
                    if (clientResource.Recurrence.RecurrencePattern.Monthly != null)
                    {
                        if (!verifyRecurrence)
                        {
                            // Missing counts default to 1, meaning day 1 of the month, every 1
                            // month. The day position and weekday stay as text and are turned into
                            // enums later by GetWeekOfMonth and GetDayOfWeek, which fall back to
                            // First and Day.
                            VerifyMonthlyRecurrence(clientResource.Recurrence.RecurrencePattern.Monthly);
                        };
                        package.recurrencePattern = "Monthly";
                        package.isSpecificDayOfMonth = clientResource.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth;
                        package.monthlySpecificDayNumber = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber ?? 1;
                        package.monthlySpecificEveryNMonths = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths ?? 1;
                        package.monthlyDayPosition = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition;
                        package.monthlyDayOfWeek = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek;
                        package.monthlyRelativeEveryNMonths = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths ?? 1;
                    }
                    if (clientResource.Recurrence.RecurrencePattern.Yearly != null)
                    {
                        if (!verifyRecurrence)
                        {
                            // Month names become number strings through MonthToMonthNumber:
                            // "March" gives "3", and a missing or unknown name gives "1".
                            // CreateReportSchedule parses these with int.Parse. A missing day
                            // number becomes 0.
                            VerifyYearlyRecurrence(clientResource.Recurrence.RecurrencePattern.Yearly);
                        };
                        package.recurrencePattern = "Yearly";
                        package.isSpecificDayOfYear = clientResource.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear;
                        package.yearlySpecificMonth = MonthToMonthNumber(clientResource.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth);
                        package.yearlySpecificDayNumber = clientResource.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber ?? 0;
                        package.yearlyRelativeDayPosition = clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition;
                        package.yearlyRelativeDayOfWeek = clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek;
                        package.yearlyRelativeMonth = MonthToMonthNumber(clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth);
                    }
                }
            }
            
            // Verify report name, schedule name.
            if (clientResource.ReportName == null || clientResource.ReportName == "")
            {
                // ReportName was optional in the earlier steps but is required here. Malformed
                // batch, export or recurrence input is therefore reported before a missing name.
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - Please include a valid ReportName in your Schedule object. Folders can be separated by forward slashes.");

            }
            if (clientResource.ScheduleName == null || clientResource.ScheduleName == "")
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - Please include a ScheduleName in your Schedule object.");
            }

            // Start of big schedule if-else chain - basically tries to determine what type of report is being scheduled, verify that report is allowed to be exported to the client's specified export type, and assigns other assorted info where needed. After this section, the method continues on to parameters.
            // the session's report of an earlier schedule (a chained one, an ExpressView) is not the Report the checks below read
            apiBase.PageInfo.ReportObjectFactory.Active = null;
            // Fetches the stored definition and its type by the raw client name; a null result
            // means nothing is stored at that path. A type other than ExpressView, Chained or
            // Dashboard, including null, takes the plain report branch.
            string reportXml = ReportMgmtBase.GetObject(pageInfo).GetReportXml(clientResource.ReportName, out wrReportType? reportType);
            if (reportXml == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - Please include a valid ReportName in your Schedule object. Folders can be separated by forward slashes. Check that the folder path and report name are correct.");
            }

            // Each branch prepares package.reportData in the form StartCreateSchedule expects for
            // that type, then checks the report's own export and execute permissions.
            if (reportType == wrReportType.ExpressView)
            {
                // The ExpressView object is built only for the permission checks. The package
                // carries the raw XML, which StartCreateSchedule loads again through the factory.
                ExpressView eView = ExpressView.Deserialize(reportXml);
                eView.UpdatePageInfo(apiBase.PageInfo);
                package.reportName = clientResource.ReportName;
                package.reportType = wrReportType.ExpressView;
                package.reportData = reportXml;

                if ((clientResource.ExportType.ToString().ToLower() == "excel" && !eView.AllowOutputExcel) ||
                    (clientResource.ExportType.ToString().ToLower() == "pdf" && !eView.AllowOutputPdf) ||
                    (clientResource.ExportType.ToString().ToLower() == "rtf" && !eView.AllowOutputRtf) ||
                    (clientResource.ExportType.ToString().ToLower() == "csv" && !eView.AllowOutputCsv))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The report is not allowed to export to the type {clientResource.ExportType.ToString().ToLower()}");
                }

                if (!eView.IsExecuteAllowed)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Error - Access denied on the Role level. Contact your administrator.");
                }
            }
            else if (reportType != wrReportType.Chained && reportType != wrReportType.Dashboard)
            {
                // Loads the report into the session's Report, which the permission checks, the
                // parameter lookup and the filter field checks below read. Its client-side data
                // becomes the package payload. package.reportType is not assigned in this branch.
                apiBase.PageInfo.Report.LoadXml(reportXml, true);
                apiBase.PageInfo.Report.Name = clientResource.ReportName.Replace("//", "/");
                package.reportData = pageInfo.Report.GetClientSideData(true);
            }
            else if (reportType == wrReportType.Chained)
            {
                ChainedReport chained = ChainedReport.Deserialize(reportXml);
                package.reportName = clientResource.ReportName;
                package.reportType = wrReportType.Chained;
                package.reportData = chained.GetOuterXml();

                ReportObject lastReport = null;
                // Only items without an embedded report are loaded from the repository, with their
                // UdfData, and checked. Each loaded item has to allow both the requested export
                // type and execution, or the whole chained schedule is refused.
                for (int i = 0; i < chained.ReportItems.Count; i++)
                {
                    if (string.IsNullOrEmpty(chained.ReportItems[i].EmbeddedReport))
                    {
                        ReportObject report = apiBase.PageInfo.ReportObjectFactory.LoadFromRepository(chained.ReportItems[i].Report, chained.ReportItems[i].UdfData);
                        // Keeps the most recent item that is a Report. An item of any other
                        // ReportObject type leaves the previous value in place.
                        lastReport = report is Report ? report : lastReport;
                        
                        if ((clientResource.ExportType.ToString().ToLower() == "excel" && !report.AllowOutputExcel) ||
                            (clientResource.ExportType.ToString().ToLower() == "pdf" && !report.AllowOutputPdf) ||
                            (clientResource.ExportType.ToString().ToLower() == "rtf" && !report.AllowOutputRtf) ||
                            (clientResource.ExportType.ToString().ToLower() == "csv" && !report.AllowOutputCsv))
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The report is not allowed to export to the type {clientResource.ExportType.ToString().ToLower()} because a report in the chained report, {report.Name}, is not allowed to export to that type.");
                        }
                        
                        if (!report.IsExecuteAllowed)
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Error - Access denied on the Role level to one of the reports in the chained report. Contact your administrator.");
                        }
                    }
                }
                // the last Report part checked above is the one the checks below (the filters' fields too) read; an ExpressView part is none
                apiBase.PageInfo.ReportObjectFactory.Active = lastReport;

                // The chained report's own execute right is checked after every item's right.
                if (!chained.IsExecuteAllowed)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Error - Access denied on the Role level. Contact your administrator.");
                }
            }
            else if (reportType == wrReportType.Dashboard)
            {
                DashboardReport dashboard = DashboardReport.Deserialize(reportXml);
                // The deserialized dashboard is replaced at once by DashboardReport.Load, given
                // the same XML, the session PageInfo and the report name.
                dashboard = DashboardReport.Load(apiBase.PageInfo, clientResource.ReportName, false, reportXml);

                // The dashboard is scheduled as a chained report. Because package.reportType is
                // set to Chained, StartCreateSchedule and CreateReportSchedule treat it exactly
                // like one, including how filters are applied.
                ChainedReport chained = ChainedReport.LoadFromDashboard(apiBase.PageInfo, dashboard, true);
                package.reportName = clientResource.ReportName;
                package.reportType = wrReportType.Chained;
                package.reportData = chained.GetOuterXml();

                // If the dashboard (chained report object) from deserialization can't export to any type, throw an error
                if (!chained.AllowOutputExcel && !chained.AllowOutputPdf && !chained.AllowOutputRtf && !chained.AllowOutputCsv)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The dashboard cannot be scheduled because it has no exportable tiles on it.");
                }

                // After the check that some output type is allowed at all, the requested type must
                // be one of those allowed.
                if ((clientResource.ExportType.ToString().ToLower() == "excel" && !chained.AllowOutputExcel) ||
                    (clientResource.ExportType.ToString().ToLower() == "pdf" && !chained.AllowOutputPdf) ||
                    (clientResource.ExportType.ToString().ToLower() == "rtf" && !chained.AllowOutputRtf) ||
                    (clientResource.ExportType.ToString().ToLower() == "csv" && !chained.AllowOutputCsv))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The dashboard is not allowed to export to the type {clientResource.ExportType.ToString().ToLower()}. This export type may be disallowed by one or more report tiles on the dashboard.");
                }

                if (!chained.IsExecuteAllowed)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Error - Access denied on the Role level. Contact your administrator.");
                }
            }
            // These final checks apply to every report type and read PageInfo.Report, in whatever
            // state the branch above left it.
            if (!apiBase.PageInfo.Report.IsExecuteAllowed)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized, "Error - Access denied on the Role level. Contact your administrator.");
            }
            if ((clientResource.ExportType.ToString().ToLower() == "excel" && !apiBase.PageInfo.Report.AllowOutputExcel) ||
                (clientResource.ExportType.ToString().ToLower() == "pdf" && !apiBase.PageInfo.Report.AllowOutputPdf) ||
                (clientResource.ExportType.ToString().ToLower() == "rtf" && !apiBase.PageInfo.Report.AllowOutputRtf) ||
                (clientResource.ExportType.ToString().ToLower() == "csv" && !apiBase.PageInfo.Report.AllowOutputCsv))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The report is not allowed to export to the type {clientResource.ExportType.ToString().ToLower()}.");
            }

            // Fill in the package's parameter structure.
            if (clientResource.Parameters != null)
            {
                // Values are matched against ExecParameters of the session's Report;
                // ReportObjectFactory.Active supplies only the name used for the report entry.
                ClientParameterValueList ParametersJson = new ClientParameterValueList();
                ParametersJson.Reports.Add(new ClientParameterValueReport
                {
                    Name = apiBase.PageInfo.ReportObjectFactory.Active.Name,
                    DisplayText = apiBase.PageInfo.ReportObjectFactory.Active.Name,
                });
                // Rebuilds ExecParameters so the id lookup below sees the report's current
                // parameters.
                apiBase.PageInfo.Report.CreateExecParameters();

                // Create client side parameter from the resource's parameter list.
                foreach (ScheduleParameterListResource parameter in clientResource.Parameters)
                {
                    Parameter realParam = null;
                    // Uses a linear scan. If two exec parameters share an Id, the last one wins.
                    foreach (Parameter loadedParam in apiBase.PageInfo.Report.ExecParameters)
                    {
                        if (loadedParam.Id == parameter.Id)
                        {
                            realParam = loadedParam;
                        }
                    }
                    if (realParam == null)
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - Parameter {parameter.Id} does not exist. Check that this parameter is correctly configured in Lanvalin or is referenced on the scheduled report.");
                    }
                    // Only prompting parameters can take a value from the schedule. The error text
                    // points to adding prompt text.
                    if (!realParam.Prompt)
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - Parameter {realParam.Id} must be prompting to be assigned a prompting value. Add Prompt Text to the parameter in the Parameter Config or via the Parameters REST endpoint.");
                    }
                    if (realParam != null)
                    {
                        // The constructor copies the parameter's culture-invariant value and
                        // metadata. The client value then replaces Value, while DisplayValue keeps
                        // the parameter's own.
                        ClientParameterValue parameterValue = new ClientParameterValue(realParam);
                        ParametersJson.Values.Add(parameterValue);
                        parameterValue.Value = parameter.Value;
                    }
                    
                }

                // Save the client side parameter in the schedule's report-agnostic package object.
                package.parameters = ParametersJson;
            }

            // Retrieve filter info
            if (clientResource.Filters != null && clientResource.FiltersArray != null)
            {
                // groupFilters builds both outputs in one pass. FilterGridInfo later feeds
                // Report.Filters.SetFilters for ordinary reports, and compositeFilters feeds each
                // chained item's FilterValues.
                ClientFilterValueList composite = new ClientFilterValueList();
                ClientReportFilters FiltersJson = new ClientReportFilters();
                // Starts at index 0 with an empty grid string. The returned array holds the string
                // at index 0 and the same composite list object at index 1.
                Object[] returnedObjects = groupFilters(clientResource.FiltersArray, 0, 1, composite, "", apiBase);
                FiltersJson.FilterGridInfo = (string)returnedObjects.GetValue(0);
                if ((FiltersJson.FilterGridInfo).Length > 0)
                {
                    // groupFilters ends every row with the 7-character separator "|*{*}*|".
                    // Removing the last 7 characters drops the trailing separator, so two rows
                    // become "row1|*{*}*|row2".
                    FiltersJson.FilterGridInfo = (FiltersJson.FilterGridInfo).Substring(0, (FiltersJson.FilterGridInfo).Length - 7);
                }

                // Finally save the serializable filter info into the schedule's package info, with the newest step which will be the composite filters.
                package.filters = FiltersJson;
                package.compositeFilters = (ClientFilterValueList)returnedObjects.GetValue(1);
            }

            // Set Recipients info (email).
            if (clientResource.Recipients != null)
            {
                // Recipient consistency is checked only for new schedules. Each address list is
                // then joined with commas, and a missing list becomes an empty string.
                // EmailResults overrides the isEmailOutput value the batch block may have set.
                if (!verifyRecurrence)
                {
                    VerifyEmail(clientResource.Recipients);
                }

                package.emailTo = clientResource.Recipients.ToAddresses != null ? string.Join(",", clientResource.Recipients.ToAddresses) : "";
                package.emailCc = clientResource.Recipients.CcAddresses != null ? string.Join(",", clientResource.Recipients.CcAddresses) : "";
                package.emailBcc = clientResource.Recipients.BccAddresses != null ? string.Join(",", clientResource.Recipients.BccAddresses) : "";
                package.emailReplyTo = clientResource.Recipients.ReplyToAddresses != null ? string.Join(",", clientResource.Recipients.ReplyToAddresses) : "";
                package.emailSubject = clientResource.Recipients.EmailSubject != null ? clientResource.Recipients.EmailSubject : "";
                package.emailBody = clientResource.Recipients.EmailBody != null ? clientResource.Recipients.EmailBody : "";
                package.isEmailOutput = clientResource.Recipients.EmailResults;
                package.isIncludeReportAttachment = clientResource.Recipients.AttachOutputToEmail;
            }

            // Load required objects, configure schedule with filter and parameter info, and determine what kind of schedule the client wants, and whether it's immediate or future-recurring.
            ReportScheduler scheduler = new ReportScheduler(apiBase.PageInfo);
            SchedulerJob scheduleJob = new SchedulerJob(apiBase.PageInfo);

            // Loads the report and creates or updates the job. For a new job, AddReport writes the
            // new id into package.jobId through its out parameter, and the search below relies on
            // that id.
            StartCreateSchedule(apiBase, package);

            // Return the client a simple API resource containing the name, id, info about the schedule.
            List<Exception> errors = null;
            // Matches the string form of each job GUID across every host's list. If no job
            // matches, an empty JobInfo is returned instead of an error.
            foreach (List<JobInfo> jobList in apiBase.ReportScheduler.GetJobList(out errors))
                foreach (var job in jobList)
                    if (job.JobId.ToString() == package.jobId)
                        return job; // Return the schedule as a JobInfo object.

            return new JobInfo();
        }

        /// <summary>
        /// Returns null only for a null id. Guid.Parse throws on text that is not a GUID, and a job
        /// that no host reports (index below zero) becomes ResourceNotFound. Otherwise the job's
        /// XML is loaded into a SchedulerJob and its JobInfo returned.
        /// </summary>
        protected override JobInfo GetApiResource(Api apiBase, string id, bool isAuthorized)
        {
            ReportScheduler scheduler = new ReportScheduler(apiBase.PageInfo);
            SchedulerJob scheduleJob = new SchedulerJob(apiBase.PageInfo);
            if (id != null)
            {
                Guid jobId = Guid.Parse(id);
                int hostIdx = scheduler.GetHostIdxForJob(jobId);
                if (hostIdx < 0)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Error - No Schedule Found for this Id.");
                }
                string xml = scheduler.GetJobInfoXml(hostIdx, id);
                scheduleJob.LoadXml(xml, true, false);
                return scheduleJob.JobInfo;
            }
            else return null;
        }

        /// <summary>
        /// GetApiResource doubles as the existence check: a null id gives false, and an unknown id
        /// throws ResourceNotFound from there. The host index is then looked up again and the job
        /// is killed on that host.
        /// </summary>
        protected override bool DeleteApiResource(Api apiBase, string id, bool isAuthorized)
        {
            if (GetApiResource(apiBase, id, isAuthorized) == null)
            {
                return false;
            }
            else
            {
                ReportScheduler scheduler = new ReportScheduler(apiBase.PageInfo);
                SchedulerJob scheduleJob = new SchedulerJob(apiBase.PageInfo);
                Guid jobId = Guid.Parse(id);
                int hostIdx = scheduler.GetHostIdxForJob(jobId);
                string xml = scheduler.GetJobInfoXml(hostIdx, id);
                scheduleJob.LoadXml(xml, true, false);
                scheduler.KillJob(hostIdx, jobId);
                return true;
            }
        }

        protected override void SaveApiResource(ScheduleResource clientResource, JobInfo apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        /// <summary>
        /// With isComplete, the name is always replaced, even by null or blank text. Otherwise only
        /// a non-blank ScheduleName replaces it, so a partial update that leaves the name out keeps
        /// the old one.
        /// </summary>
        private void Save(ScheduleResource clientResource, JobInfo apiResource, bool isComplete, bool isAuthorized)
        {
            if (isComplete)
            {
                apiResource.Name = clientResource.ScheduleName;
            }
            else if (!string.IsNullOrWhiteSpace(clientResource.ScheduleName))
            {
                apiResource.Name = clientResource.ScheduleName;
            }
        }

        /// <summary>
        /// Builds the list view from every host's jobs. The position i of each host's list in the
        /// outer collection is passed to GetJobInfoXml as that host's index.
        /// </summary>
        protected override IList<ScheduleListItemResource> CreateClientListResources(Api apiBase, bool isAuthorized, Func<JobInfo, bool, bool> shouldInclude)
        {
            IList<ScheduleListItemResource> scheduleResourceList = new List<ScheduleListItemResource>();
            List<Exception> errors = null;
            IList<List<JobInfo>> scheduleJobsList = apiBase.ReportScheduler.GetJobList(out errors);
            // Scheduler errors are fatal only when no job list came back and no queue service is
            // configured. In every other case the jobs that did arrive are listed and the errors
            // are ignored.
            if (errors.Count > 0 && scheduleJobsList.Count == 0 && string.IsNullOrEmpty(apiBase.PageInfo.SetupData.General.SchedulerQueueService))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Error - Could not reach Scheduler service. Please check the connection.");
            }
            for (int i = 0; i < scheduleJobsList.Count; i++)
            {
                foreach (JobInfo jobInfo in scheduleJobsList[i])
                {
                    // Get the job info, and check it first.
                    ReportScheduler scheduler = new ReportScheduler(apiBase.PageInfo);
                    SchedulerJob scheduleJobInfo = new SchedulerJob(apiBase.PageInfo);

                    string xml = scheduler.GetJobInfoXml(i, jobInfo.JobId.ToString());
                    // A reply beginning with "Could not find file" means the job's info is absent,
                    // and that job is left out of the list.
                    if (!xml.StartsWith("Could not find file"))
                    {
                        scheduleJobInfo.LoadXml(xml, false, false);
                        ScheduleListItemResource clientJob = new ScheduleListItemResource();
                        clientJob.Id = jobInfo.JobId.ToString();
                        // The job type is shown as a suffix on the name. A job named "Nightly" of
                        // type SendEmailJob is listed as "Nightly (email)", of type DiskJob as
                        // "Nightly (archive)", and of any other type as "Nightly".
                        if (jobInfo.Type == "SendEmailJob")
                        {
                            clientJob.ScheduleName = jobInfo.Name + " (email)";
                        }
                        else if (jobInfo.Type == "DiskJob")
                        {
                            clientJob.ScheduleName = jobInfo.Name + " (archive)";
                        }
                        else
                        {
                            clientJob.ScheduleName = jobInfo.Name;
                        }
                        // The pattern and report name come from the job's loaded schedule info.
                        // The run dates, status, run count and owner ids come from the JobInfo
                        // list entry.
                        clientJob.Type = scheduleJobInfo.ScheduleInfo.RecurrencePattern.ToString();
                        clientJob.ReportName = scheduleJobInfo.ScheduleInfo.ReportBaseName;
                        clientJob.LastExecDate = jobInfo.LastExecuteDate.ToString();
                        clientJob.NextExecDate = jobInfo.NextExecuteDate.ToString();
                        clientJob.Status = jobInfo.Status.ToString();
                        clientJob.RunCount = jobInfo.ExecuteCount;
                        clientJob.UserId = jobInfo.UserId;
                        clientJob.CompanyId = jobInfo.CompanyId;

                        scheduleResourceList.Add(clientJob);
                    };
                };
            }
            return scheduleResourceList;
        }

        /// <summary>
        /// Builds the short client view of a job. ReportName is filled from JobInfo.ReportId, and
        /// Status is the string form of the job status.
        /// </summary>
        protected override ScheduleResource CreateClientResource(JobInfo apiResource, bool isAuthorized)
        {
            return new ScheduleResource
            {
                Id = apiResource.JobId.ToString(),
                ScheduleName = apiResource.Name,
                ReportName = apiResource.ReportId,
                Status = apiResource.Status.ToString()
            };
        }

        // Verifies that the recurrence properties given by the client are consistent with each other.
        public void VerifyRecurrence(ScheduleRecurrence recurrence)
        {
            // An immediate schedule must carry no timing at all: any range, pattern, repeat or
            // time property raises an error. RecurrenceType and RecurrenceRange are not in this
            // list, so they may still be sent.
            if (recurrence.IsImmediate)
            {
                if (recurrence.OccurrencesToEnd.HasValue ||
                    recurrence.RangeEndDate != null ||
                    recurrence.RangeStartDate != null ||
                    recurrence.RecurrencePattern != null ||
                    recurrence.RepeatEvery ||
                    recurrence.RepeatEveryEndTime != null ||
                    recurrence.RepeatEveryHours.HasValue ||
                    recurrence.RepeatEveryMinutes.HasValue ||
                    recurrence.ScheduleTime != null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.IsImmediate is true, no other Recurrence properties should be provided. If you intend to create an Immediate schedule, please remove all other Recurrence properties from your request.");
                }
            }
            // When RepeatEvery is false, every repeat setting is forbidden. When it is true, at
            // least one of hours, minutes or end time is required, so sending only
            // RepeatEveryMinutes passes.
            if (!recurrence.RepeatEvery)
            {
                if (recurrence.RepeatEveryHours.HasValue || recurrence.RepeatEveryMinutes.HasValue || recurrence.RepeatEveryEndTime != null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RepeatEvery is false, there is no need to set Recurrence.RepeatEveryHours, Recurrence.RepeatEveryMinutes, or Recurrence.RepeatEveryEndTime. If you intend to create a non-repeating schedule, please remove these properties from your request.");
                }
            }
            if (recurrence.RepeatEvery)
            {
                if (!recurrence.RepeatEveryHours.HasValue && !recurrence.RepeatEveryMinutes.HasValue && recurrence.RepeatEveryEndTime == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RepeatEvery is true, please include Recurrence.RepeatEveryHours and/or Recurrence.RepeatEveryMinutes, and Recurrence.RepeatEveryEndTime.");
                }
            }
            // Range names are compared in lower case. An end date goes only with EndByDate and is
            // required by it, and OccurrencesToEnd pairs with EndAfterNOccurences in the same way.
            // When RecurrenceRange is absent, none of these pairings is checked.
            if (recurrence.RecurrenceRange != null && recurrence.RecurrenceRange.ToLower() != "endbydate" && recurrence.RangeEndDate != null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For Recurrence.RangeEndDate to be used, Recurrence.RecurrenceRange must be set to EndByDate.");
            }
            if (recurrence.RecurrenceRange != null && recurrence.RecurrenceRange.ToLower() == "endbydate" && recurrence.RangeEndDate == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RecurrenceRange is set to EndByDate. Please set a Recurrence.RangeEndDate to use as an end date.");
            }
            if (recurrence.RecurrenceRange != null && recurrence.RecurrenceRange.ToLower() != "endafternoccurences" && recurrence.OccurrencesToEnd.HasValue)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For Recurrence.OccurrencesToEnd to be used, Recurrence.RecurrenceRange must be set to EndAfterNOccurences.");
            }
            if (recurrence.RecurrenceRange != null && recurrence.RecurrenceRange.ToLower() == "endafternoccurences" && !recurrence.OccurrencesToEnd.HasValue)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Recurrence.RecurrenceRange is set to EndAfterNOccurences. Please set a Recurrence.OccurrencesToEnd to use as the number of occurrences.");
            }
            // Only non-immediate schedules must name both a type and a range.
            if (!recurrence.IsImmediate)
            {
                if (recurrence.RecurrenceType == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please include a Recurrence.RecurrenceType. Valid values are Once, Daily, Weekly, Monthly, and Yearly.");
                }
                if (recurrence.RecurrenceRange == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please include a Recurrence.RecurrenceRange. Valid values are NoEndDate, EndByDate, and EndAfterNOccurences.");
                }
            }
        }

        /// <summary>
        /// Only the presence of OnceDate is checked here, not whether it parses.
        /// </summary>
        public void VerifyOnceRecurrence(Once once)
        {
            if (once.OnceDate == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - To run a Schedule once, please provide a Recurrence.RecurrencePattern.Once object containing a OnceDate date to run the schedule.");
            }
        }

        /// <summary>
        /// The flag and the day count must agree: IsDailyEveryNDays true needs a count, and false
        /// forbids one.
        /// </summary>
        public void VerifyDailyRecurrence(Daily daily)
        {
            if (daily.IsDailyEveryNDays && !daily.DailyNumberOfDaysBetween.HasValue)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays is true, please include a Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween to specify N days.");
            }
            if (!daily.IsDailyEveryNDays && daily.DailyNumberOfDaysBetween.HasValue)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays is false, Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween is not used - please remove it from your request.");
            }
        }

        /// <summary>
        /// WeeklyNumberOfWeeksBetween must be at least 1. A missing day mask is allowed and later
        /// means every day.
        /// </summary>
        public void VerifyWeeklyRecurrence(Weekly weekly)
        {
            if (weekly.WeeklyNumberOfWeeksBetween < 1)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - The Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween must be 1 or greater.");
            }
            if (weekly.WeeklyDaysOfWeek != null && weekly.WeeklyDaysOfWeek.Length != 7)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Please set Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek to a boolean array of length seven. Each boolean (true/false) signifies whether the schedule will run on that day of the week, starting with Sunday.");
            }
        }

        /// <summary>
        /// With a specific day of the month, none of the relative properties may be sent. Without
        /// it, an error is raised only when both the specific day number and its month interval are
        /// present; either one alone passes.
        /// </summary>
        public void VerifyMonthlyRecurrence(Monthly monthly)
        {
            if (monthly.IsOnSpecificDayOfMonth)
            {
                if (monthly.MonthlyDayPosition != null || monthly.MonthlyDayOfWeek != null || monthly.MonthlyRelativeEveryNMonths.HasValue)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth is true, the following properties are not relevant and should be removed: Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition, Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek, Recurrence.RecurrencePattern.MonthlyRelativeEveryNMonths.");
                }
            }
            if (!monthly.IsOnSpecificDayOfMonth)
            {
                if (monthly.MonthlySpecificDayNumber.HasValue && monthly.MonthlySpecificEveryNMonths.HasValue)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth is false, the following properties are not relevant and should be removed: Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber, Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths.");
                }
            }
        }

        /// <summary>
        /// For the specific-day case, an error is raised only when all three relative properties
        /// are present together. For the relative case, either specific property alone is enough to
        /// fail.
        /// </summary>
        public void VerifyYearlyRecurrence(Yearly yearly)
        {
            if (yearly.IsOnSpecificDayOfYear && yearly.YearlyRelativeDayOfWeek != null && yearly.YearlyRelativeDayPosition != null && yearly.YearlyRelativeMonth != null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear is true, the following properties are not relevant and should be removed: Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek, Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition, Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth.");
            }
            if (!yearly.IsOnSpecificDayOfYear)
            {
                if (yearly.YearlySpecificDayNumber.HasValue || yearly.YearlySpecificMonth != null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For schedules where Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear is false, the following properties are not relevant and should be removed: Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber, Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth.");
                }
            }
        }

        /// <summary>
        /// When EmailResults is false, any address list, subject, body, or AttachOutputToEmail set
        /// to true is rejected. When EmailResults is true, nothing is checked here.
        /// </summary>
        public void VerifyEmail(ScheduleRecipientInfo recipients)
        {
            if (!recipients.EmailResults)
            {
                if (recipients.AttachOutputToEmail ||
                    recipients.ToAddresses != null ||
                    recipients.CcAddresses != null ||
                    recipients.BccAddresses != null ||
                    recipients.ReplyToAddresses != null ||
                    recipients.EmailSubject != null ||
                    recipients.EmailBody != null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - If your intention is to e-mail the schedule results, Recipients.EmailResults must be set to true. Additionally, if you wish to attach the report output to the email, Recipients.AttachOutputToEmail must be true.");
                }
            }
        }

        // Builds the filter grid string for all filters, returning the grid string and the filled composite filter list.
        public object[] groupFilters(ScheduleFilterListResource[] ScheduleFilterList, int currentIndex, int groupLevel, ClientFilterValueList filters, string filterGridInfo, Api api)
        {
            // Each row is appended by setupFilter and followed by the "|*{*}*|" row separator.
            // currentIndex advances together with i, so setupFilter receives each row's index. The
            // composite list passed in is filled in place and also returned.
            for (int i = currentIndex; i < ScheduleFilterList.Length; i++)
            {
                ScheduleFilterListResource filter = ScheduleFilterList[i];
                filterGridInfo = setupFilter(filter, filters, filterGridInfo, groupLevel, currentIndex, ScheduleFilterList.Length, api);
                filterGridInfo += "|*{*}*|";
                currentIndex++;
            }
            object[] returnedObjects = new object[2];
            returnedObjects[0] = filterGridInfo;
            returnedObjects[1] = filters;
            return returnedObjects;
        }

        // Appends a single filter row to the filter grid string and adds the filter to the composite filter list.
        public string setupFilter(ScheduleFilterListResource filter, ClientFilterValueList filters, string filterGridInfo, int groupLevel, int filterIndex, int len, Api api)
        {
            // The field must exist on the session Report's entities unless its text starts with
            // "=". That prefix marks a formula, and a formula skips the lookup.
            if (!filter.FilterText.StartsWith("=") && api.PageInfo.Report.Entities.EntityColumns.GetColumn(filter.FilterText, null) == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - The filter {filter.FilterText} is invalid - use DataObject.DataColumn syntax. Ensure that the DataObject is on the Scheduled Report and that DataColumn is present on the DataObject.");
            }
            VerifyOperatorAndValue(filter);

            ClientFilterValue filterJson = new ClientFilterValue();
            filterJson.Name = filter.FilterText;
            // Cells are separated by "|^|". For FilterText "Orders.Total", GreaterThan, value 100,
            // AndFlag true, GroupWithNext false and group counts 0 and 0, the row reads
            // "Orders.Total|^|gt|^|100|^||^|true|^|false|^|0|^|0|^|-1".
            filterGridInfo = filterGridInfo + filter.FilterText + "|^|";
            // The operator is stored as its short code. StringToFilterOperator accepts that code
            // later, when chained items' filter values are built.
            filterJson.Operator = FilterStringToSimpleFilter(filter.Operator.ToString());
            filterJson.Values = filter.Values.Select(v => v?.ToString()).ToList();
            filterGridInfo = filterGridInfo + FilterStringToSimpleFilter(filter.Operator.ToString()) + "|^|";
            // Several values share one cell, joined by "|~|", so [10, 20] gives "10|~|20". A
            // single value uses element 0 only.
            if (filter.Values.Length > 1)
            {
                filterGridInfo = filterGridInfo + string.Join("|~|", filter.Values) + "|^|";
            }
            else
            {
                filterGridInfo = filterGridInfo + filter.Values[0]?.ToString() + "|^|";
            }
            // An empty cell always follows the values cell.
            filterGridInfo += "|^|";
            filterGridInfo = filterGridInfo + filter.AndFlag.ToString().ToLower() + "|^|";
            filterGridInfo = filterGridInfo + filter.GroupWithNext.ToString().ToLower() + "|^|";
            filterGridInfo = filterGridInfo + filter.GroupStartCnt + "|^|";
            filterGridInfo = filterGridInfo + filter.GroupEndCnt + "|^|";
            filterGridInfo += "-1";
            // The same filter also goes into the composite list, with all its values as strings,
            // in the same order as the grid rows.
            filters.Values.Add(filterJson);
            return filterGridInfo;
        }

        public ScheduleFilterListResource[][] recombinateFilters(ScheduleFilterListResource[] ClientScheduleFilterList, ScheduleFilterListResource[][] ClientScheduleFilterGroups, int currentValue, ScheduleFilterListResource[][] CurrentRecombinatedFilters)
        {
            for (int i = 0; i < ClientScheduleFilterList.Length; i++)
            {
                ScheduleFilterListResource filter = ClientScheduleFilterList[i];
                if (filter == null)
                {
                    ScheduleFilterListResource[] group = ClientScheduleFilterGroups[i];
                    CurrentRecombinatedFilters[currentValue] = null;
                    currentValue++;
                    return recombinateFilters(ClientScheduleFilterList, ClientScheduleFilterGroups, currentValue, CurrentRecombinatedFilters);
                }
                ScheduleFilterListResource[] subarray = new ScheduleFilterListResource[1];
                subarray[0] = filter;
                CurrentRecombinatedFilters[i] = subarray;
            }
            return CurrentRecombinatedFilters;
        }

        // Checks that the filter values fit the filter operator (arrays for OneOf/Between, single values otherwise).
        public void VerifyOperatorAndValue(ScheduleFilterListResource filter)
        {
            // Operators are normalized first, so "InList", "OneOf" and "oo" are all checked as the
            // same list operator.
            string simpleOperator = FilterStringToSimpleFilter(filter.Operator.ToString());
            // List operators need the values to be an array of int, long, object, float, bool or
            // string. The type of the array itself is what gets compared.
            if (simpleOperator == "oo" || simpleOperator == "noo")
            {
                var valuesType = filter.Values.GetType();
                if (valuesType != typeof(int[]) && valuesType != typeof(long[]) && valuesType != typeof(object[]) &&
                    valuesType != typeof(float[]) && valuesType != typeof(bool[]) && valuesType != typeof(string[]))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For a OneOf or NotOneOf filter, the filter Values must be set to an array of values.");
                }
            }
            // Between and NotBetween need one of the same array types and exactly two elements,
            // the lower and upper bound.
            if (simpleOperator == "bt" || simpleOperator == "nbt")
            {
                var valuesType = filter.Values.GetType();
                if ((valuesType != typeof(int[]) && valuesType != typeof(long[]) && valuesType != typeof(object[]) &&
                    valuesType != typeof(float[]) && valuesType != typeof(bool[]) && valuesType != typeof(string[])) ||
                    filter.Values.Length != 2)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - For a Between or NotBetween filter, the filter Values must be set to an array containing exactly two values.");
                }
            }
            // Every other operator needs element 0 to be a single int, long, float, bool or
            // string.
            if (simpleOperator != "oo" && simpleOperator != "noo" && simpleOperator != "bt" && simpleOperator != "nbt")
            {
                var valueType = filter.Values[0].GetType();
                if (valueType != typeof(int) && valueType != typeof(long) && valueType != typeof(float) &&
                    valueType != typeof(bool) && valueType != typeof(string))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, $"Error - A filter \"{filter.FilterText}\" was found to have an array as the filter Values, but needs only a singular value.");
                }
            }
        }

        /// <summary>
        /// Maps an English month name to its number as a string, ignoring case, so "march" gives
        /// "3". Null and unrecognized text both give "1".
        /// </summary>
        public string MonthToMonthNumber(string month)
        {
            string monthNumber = "";
            if (month == null)
            {
                return "1";
            }
            switch (month.ToLower())
            {
                case "january":
                    monthNumber = "1";
                    break;
                case "february":
                    monthNumber = "2";
                    break;
                case "march":
                    monthNumber = "3";
                    break;
                case "april":
                    monthNumber = "4";
                    break;
                case "may":
                    monthNumber = "5";
                    break;
                case "june":
                    monthNumber = "6";
                    break;
                case "july":
                    monthNumber = "7";
                    break;
                case "august":
                    monthNumber = "8";
                    break;
                case "september":
                    monthNumber = "9";
                    break;
                case "october":
                    monthNumber = "10";
                    break;
                case "november":
                    monthNumber = "11";
                    break;
                case "december":
                    monthNumber = "12";
                    break;
                default:
                    monthNumber = "1";
                    break;
            }
            return monthNumber;
        }

        // Loads the report from the package and creates the schedule.
        public ReportScheduleInfo StartCreateSchedule(Api apiBase, ScheduleReportFinishPackage package)
        {
            PageInfo pageInfo = apiBase.PageInfo;
            // The package's reportType decides how the report is loaded into ReportObjectFactory,
            // which makes it the active object that CreateReportSchedule configures. Chained
            // reports and dashboards load from XML, ExpressViews from XML plus conversion, and
            // anything else from client-side data.
            if (package.reportType == wrReportType.Chained)
            {
                pageInfo.ReportObjectFactory.LoadFromXml(package.reportData, wrReportType.Chained, package.reportName, true, false);
            }
            else if (package.reportType == wrReportType.ExpressView)
            {
                pageInfo.ReportObjectFactory.LoadFromXml(package.reportData, wrReportType.ExpressView, package.reportName, true, false);
                // scheduled as its converted report to the export type asked for, as the schedule wizard and SchedulesV2 schedule an ExpressView
                Enum.TryParse(package.exportType, true, out wrExportType exportType);
                // package.exportType holds one of the lower-case names validated earlier, and it
                // is parsed here ignoring case.
                pageInfo.ReportObjectFactory.Active.ExportType = exportType;
                ExpressViewConverter.ConvertForScheduler(pageInfo, (ExpressView)pageInfo.ReportObjectFactory.Active);
            }
            else
            {
                pageInfo.ReportObjectFactory.LoadFromData(package.reportData);
            }
            // Always asks for the schedule to be created or updated in the service.
            return CreateReportSchedule(apiBase, package, true);
        }

        // Builds the schedule info from the package and, if requested, adds or updates it in the scheduler service.
        public ReportScheduleInfo CreateReportSchedule(Api apiBase, ScheduleReportFinishPackage package, bool createScheduleInService = true)
        {
            PageInfo pageInfo = apiBase.PageInfo;
            ReportSchedule reportSchedule = new ReportSchedule(pageInfo);
            // The schedule info is created from the pattern name. The casts to the Once, Daily,
            // Weekly, Monthly or Yearly info types in the pattern switch below depend on it.
            reportSchedule.CreateScheduleInfo(package.recurrencePattern, true);

            // The four validated types set ExportType on the active object. json, empty and etl
            // set it on PageInfo.Report instead. Any other text throws a plain Exception.
            switch (package.exportType)
            {
                case "excel":
                    pageInfo.ReportObjectFactory.Active.ExportType = wrExportType.Excel;
                    break;
                case "pdf":
                    pageInfo.ReportObjectFactory.Active.ExportType = wrExportType.Pdf;
                    break;
                case "rtf":
                    pageInfo.ReportObjectFactory.Active.ExportType = wrExportType.Rtf;
                    break;
                case "csv":
                    pageInfo.ReportObjectFactory.Active.ExportType = wrExportType.Csv;
                    break;
                case "json":
                    pageInfo.Report.ExportType = wrExportType.Json;
                    break;
                case "empty":
                    pageInfo.Report.ExportType = wrExportType.Empty;
                    break;
                case "etl":
                    pageInfo.Report.ExportType = wrExportType.Etl;
                    break;
                default:
                    throw new Exception(string.Format("Invalid export type: {0}", package.exportType));
            }

            ReportScheduleInfo scheduleInfo = reportSchedule.ScheduleInfo;
            // Job type precedence is batch, then execution cache, then ETL, else standard.
            // CacheVisibility is parsed from text as an int and cast to the enum.
            if (package.isBatchReport)
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.Batch;
                scheduleInfo.BatchFullExecutions = package.isBatchFullExecutions;
                scheduleInfo.BatchCategory = package.batchCategory;
                scheduleInfo.BatchEntity = package.batchEntity;
                scheduleInfo.BatchField = package.batchField;
            }
            else if (package.isExecutionCache)
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.ExecutionCache;
                scheduleInfo.CacheVisibility = (wrCacheVisibility)int.Parse(package.cacheVisibility);
            }
            else if (package.isExecutionEtl)
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.Etl;
                scheduleInfo.EtlName = package.etlName;
            }
            else
            {
                scheduleInfo.SchedulerJobType = wrSchedulerJobType.Standard;
            }

            // A time zone already on the schedule info is kept; only an empty one takes the setup
            // default.
            if (string.IsNullOrEmpty(scheduleInfo.ClientTimeZoneName))
            {
                scheduleInfo.ClientTimeZoneName = pageInfo.SetupData.General.ClientTimeZoneName;
            }
            scheduleInfo.ScheduleName = package.scheduleName;
            scheduleInfo.Password = package.password;
            // Only the time of day of scheduleTime is used, so an unset scheduleTime gives
            // midnight.
            scheduleInfo.ScheduleTime = NodaTime.LocalDateTime.FromDateTime(package.scheduleTime).TimeOfDay;
            scheduleInfo.IsImmediate = package.isImmediate;
            scheduleInfo.IsResultsOptionEmail = package.isEmailOutput;
            scheduleInfo.IsBatchReport = package.isBatchReport;
            // The batch settings are copied again here for every job type, not only for batch
            // jobs.
            scheduleInfo.BatchFullExecutions = package.isBatchFullExecutions;
            scheduleInfo.BatchCategory = package.batchCategory;
            scheduleInfo.BatchEntity = package.batchEntity;
            scheduleInfo.BatchField = package.batchField;
            scheduleInfo.RepeatEvery = package.repeatEvery;
            // Hours, minutes and end time are written only when RepeatEvery is true. The end time
            // keeps hours and minutes only.
            if (package.repeatEvery)
            {
                scheduleInfo.RepeatEveryHours = package.repeatEveryHours;
                scheduleInfo.RepeatEveryMinutes = package.repeatEveryMinutes;
                scheduleInfo.RepeatEveryEndTime = new NodaTime.LocalTime(package.repeatEveryEndTime.TimeOfDay.Hours, package.repeatEveryEndTime.TimeOfDay.Minutes);
            }

            // Set the recurrence pattern specific info.
            switch (reportSchedule.ScheduleInfo.RecurrencePattern)
            {
                // An immediate Once schedule ignores onceDate. Otherwise only the date part of
                // onceDate is kept as the specific date.
                case ReportScheduleInfo.RecurrencePatternType.Once:
                    ReportScheduleInfoOnce onceInfo = (ReportScheduleInfoOnce)scheduleInfo;
                    if (package.isImmediate)
                    {
                        onceInfo.OncePattern = ReportScheduleInfo.OncePatternType.Immediately;
                    }
                    else
                    {
                        onceInfo.OncePattern = ReportScheduleInfo.OncePatternType.SpecificDate;
                        onceInfo.OnceSpecificDate = NodaTime.LocalDateTime.FromDateTime(package.onceDate).Date;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Daily:
                    ReportScheduleInfoDaily dailyInfo = (ReportScheduleInfoDaily)scheduleInfo;
                    // Without every-N-days, the daily pattern becomes every weekday and
                    // dailyEveryNDays is not read.
                    if (package.isDailyEveryNDays)
                    {
                        dailyInfo.DailyPattern = ReportScheduleInfo.DailyPatternType.EveryNDays;
                        dailyInfo.EveryNDays = package.dailyEveryNDays;
                    }
                    else
                    {
                        dailyInfo.DailyPattern = ReportScheduleInfo.DailyPatternType.EveryWeekday;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Weekly:
                    ReportScheduleInfoWeekly weeklyInfo = (ReportScheduleInfoWeekly)scheduleInfo;
                    weeklyInfo.EveryNWeeks = package.weeklyEveryNWeeks;
                    // Copies exactly seven flags, so weeklyDayOfWeek must hold at least seven
                    // entries. Index 0 maps to index 0 of IsDayOfWeek.
                    for (int i = 0; i < 7; i++)
                    {
                        weeklyInfo.IsDayOfWeek[i] = package.weeklyDayOfWeek[i];
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Monthly:
                    ReportScheduleInfoMonthly monthlyInfo = (ReportScheduleInfoMonthly)scheduleInfo;
                    // A specific day uses the day number and month interval. Otherwise the
                    // position and weekday text are mapped by GetWeekOfMonth and GetDayOfWeek, so
                    // "second" and "tue" give Second and Tuesday.
                    if (package.isSpecificDayOfMonth)
                    {
                        monthlyInfo.MonthlyPattern = ReportScheduleInfo.MonthlyPatternType.SpecificDay;
                        monthlyInfo.SpecificDayOfMonth = package.monthlySpecificDayNumber;
                        monthlyInfo.SpecificEveryNMonths = package.monthlySpecificEveryNMonths;
                    }
                    else
                    {
                        monthlyInfo.MonthlyPattern = ReportScheduleInfo.MonthlyPatternType.Relative;
                        monthlyInfo.RelativeWeekOfMonth = GetWeekOfMonth(package.monthlyDayPosition);
                        monthlyInfo.RelativeDayOfWeek = GetDayOfWeek(package.monthlyDayOfWeek);
                        monthlyInfo.RelativeEveryNMonths = package.monthlyRelativeEveryNMonths;
                    }
                    break;
                case ReportScheduleInfo.RecurrencePatternType.Yearly:
                    ReportScheduleInfoYearly yearlyInfo = (ReportScheduleInfoYearly)scheduleInfo;
                    // Month strings from MonthToMonthNumber are parsed back to ints, so "12" gives
                    // month 12. A specific yearly day left out arrives here as 0.
                    if (package.isSpecificDayOfYear)
                    {
                        yearlyInfo.YearlyPattern = ReportScheduleInfo.YearlyPatternType.SpecificDay;
                        yearlyInfo.SpecificMonthOfYear = int.Parse(package.yearlySpecificMonth);
                        yearlyInfo.SpecificDayOfMonth = package.yearlySpecificDayNumber;
                    }
                    else
                    {
                        yearlyInfo.YearlyPattern = ReportScheduleInfo.YearlyPatternType.Relative;
                        yearlyInfo.RelativeWeekOfMonth = GetWeekOfMonth(package.yearlyRelativeDayPosition);
                        yearlyInfo.RelativeDayOfWeek = GetDayOfWeek(package.yearlyRelativeDayOfWeek);
                        yearlyInfo.RelativeMonthOfYear = int.Parse(package.yearlyRelativeMonth);
                    }
                    break;
            }

            // Set the recurrence range.
            scheduleInfo.RangeStartDate = NodaTime.LocalDateTime.FromDateTime(package.rangeStartDate).Date;
            // No end wins when it is requested or when the schedule is immediate. Next comes
            // EndAfterNOccurences, and the remaining case is EndByDate with the date part of
            // rangeEndDate. For example, OccurrencesToEnd 3 on a non-immediate schedule without
            // NoEndDate gives EndAfterNOccurences with 3 runs.
            if (package.isRangeNoEnd || scheduleInfo.IsImmediate)
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.NoEndDate;
            }
            else if (package.isRangeEndNOccurences)
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.EndAfterNOccurences;
                scheduleInfo.RangeNOccurences = package.rangeOccurrenceNumber;
            }
            else
            {
                scheduleInfo.RecurrenceRange = ReportScheduleInfo.RecurrenceRangeType.EndByDate;
                scheduleInfo.RangeEndDate = NodaTime.LocalDateTime.FromDateTime(package.rangeEndDate).Date;
            }

            // Apply parameters and filters to the report.
            if (package.parameters != null && package.reportType != wrReportType.Chained)
            {
                // Parameters go to the session Report for every report type except chained
                // reports. The client values are converted to a ParameterCollection and applied to
                // freshly created ExecParameters.
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(package.parameters.Save(pageInfo), false);
            }
            if (package.filters != null && package.reportType != wrReportType.Chained)
            {
                // An ordinary report takes the delimited grid string built by groupFilters.
                pageInfo.Report.Filters.SetFilters(package.filters.FilterGridInfo, true, false);
            }
            else if (package.filters != null)
            {
                // a chained report's filters are values of its reports' filters on those fields, as the schedule wizard and SchedulesV2 give them
                foreach (ReportItem item in ((ChainedReport)pageInfo.ReportObjectFactory.Active).ReportItems)
                {
                    // Every composite filter is added to every item of the chained report, named
                    // by display name. Operators come from the stored short code, and each value
                    // becomes one FilterValueItem.
                    foreach (ClientFilterValue filter in package.compositeFilters.Values)
                    {
                        item.FilterValues.Add(new FilterValue(pageInfo) { DisplayName = filter.Name, Operator = StringToFilterOperator(filter.Operator),
                            IsAssignedValue = false, Values = filter.Values.Select(v => new FilterValueItem { Value = v }).ToList() });
                    }
                }
            }

            // Set email info.
            scheduleInfo.IsResultsOptionEmail = package.isEmailOutput;
            scheduleInfo.IncludeReportAttachment = package.isIncludeReportAttachment;
            // Cache and ETL jobs never send email, whatever the recipients asked for.
            if (package.isExecutionCache || package.isExecutionEtl)
            {
                package.isEmailOutput = false;
                scheduleInfo.SendReportInEmail = false;
            }
            if (package.isEmailOutput)
            {
                // This writes a setup-wide flag on PageInfo.SetupData, not one that belongs to
                // this schedule only.
                pageInfo.SetupData.General.IsEmailScheduledReports = true;
                if (scheduleInfo.IsBatchReport)
                {
                    // Batch lists are plain deduplicated addresses. The standard lists go through
                    // GetEmailList, whose behaviour depends on the recipient window setting.
                    scheduleInfo.BatchEmailToList.AddRange(GetBatchEmailList(package.batchEmailTo));
                    scheduleInfo.BatchEmailCcList.AddRange(GetBatchEmailList(package.batchEmailCc));
                }
                scheduleInfo.EmailToList.AddRange(GetEmailList(apiBase, package.emailTo, package.emailToData));
                scheduleInfo.EmailCcList.AddRange(GetEmailList(apiBase, package.emailCc, package.emailCcData));
                scheduleInfo.EmailBccList.AddRange(GetEmailList(apiBase, package.emailBcc, package.emailBccData));
                // Reply-to text while the setting is off is an error. While the setting is on, the
                // reply-to list is filled even when the text is empty.
                if (!string.IsNullOrEmpty(package.emailReplyTo) && !pageInfo.SetupData.General.IsSchedulerShowReplyTo)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Enable 'Show Reply To Field' in the Scheduler Settings if you intend to set Recipients.ReplyToAddresses.");
                }
                if (pageInfo.SetupData.General.IsSchedulerShowReplyTo)
                {
                    scheduleInfo.EmailReplyToList.AddRange(GetEmailList(apiBase, package.emailReplyTo, package.emailReplyToData));
                }
                scheduleInfo.EmailSubject = package.emailSubject;
                scheduleInfo.EmailBody = package.emailBody;
            }
            else
            {
                pageInfo.SetupData.General.IsEmailScheduledReports = false;
            }

            if (createScheduleInService)
            {
                ReportScheduler scheduler = new ReportScheduler(pageInfo);
                // A non-blank jobId updates the job on package.hostIdx. Otherwise AddReport
                // creates the job and returns the new id and host index through the package
                // fields.
                if (!string.IsNullOrWhiteSpace(package.jobId))
                {
                    scheduler.UpdateSchedule(package.hostIdx, package.jobId, reportSchedule);
                }
                else
                {
                    scheduler.AddReport(reportSchedule, out package.jobId, out package.hostIdx);
                }
            }
            return scheduleInfo;
        }

        /// <summary>
        /// Null and unknown text fall back to First.
        /// </summary>
        private ReportScheduleInfo.WeekOfMonthType GetWeekOfMonth(string tag)
        {
            // any case, as GetDayOfWeek: a GET answers "Second", which a PATCH sends back
            switch (tag?.ToLower())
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
        /// Accepts full day names and three-letter abbreviations in any case, plus "day", "weekday"
        /// and "weekendday". Null and unknown text give Day.
        /// </summary>
        private ReportScheduleInfo.DayOfWeekType GetDayOfWeek(string tag)
        {
            if (tag == null)
            {
                return ReportScheduleInfo.DayOfWeekType.Day;
            }
            switch (tag.ToLower())
            {
                case "day":
                    return ReportScheduleInfo.DayOfWeekType.Day;
                case "weekday":
                    return ReportScheduleInfo.DayOfWeekType.Weekday;
                case "weekendday":
                    return ReportScheduleInfo.DayOfWeekType.WeekendDay;
                case "sun":
                case "sunday":
                    return ReportScheduleInfo.DayOfWeekType.Sunday;
                case "mon":
                case "monday":
                    return ReportScheduleInfo.DayOfWeekType.Monday;
                case "tue":
                case "tuesday":
                    return ReportScheduleInfo.DayOfWeekType.Tuesday;
                case "wed":
                case "wednesday":
                    return ReportScheduleInfo.DayOfWeekType.Wednesday;
                case "thu":
                case "thursday":
                    return ReportScheduleInfo.DayOfWeekType.Thursday;
                case "fri":
                case "friday":
                    return ReportScheduleInfo.DayOfWeekType.Friday;
                case "sat":
                case "saturday":
                    return ReportScheduleInfo.DayOfWeekType.Saturday;
                default:
                    return ReportScheduleInfo.DayOfWeekType.Day;
            }
        }

        // Splits a list of addresses and removes duplicates (case-insensitive).
        private List<string> GetBatchEmailList(string emailStr)
        {
            List<string> seenEmails = new List<string>();
            List<string> emails = new List<string>();
            foreach (string email in (emailStr ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(email))
                {
                    string lowerEmail = email.ToLower();
                    if (!seenEmails.Contains(lowerEmail))
                    {
                        seenEmails.Add(lowerEmail);
                        emails.Add(email);
                    }
                }
            }
            return emails;
        }

        private List<string> GetEmailList(Api apiBase, string emailStr, string emailData)
        {
            PageInfo pageInfo = apiBase.PageInfo;
            List<string> seenEmails = new List<string>();
            List<string> emails = new List<string>();
            if (!string.IsNullOrWhiteSpace(pageInfo.SetupData.General.SchedulerRecipientWindow))
            {
                if (string.IsNullOrWhiteSpace(emailData) && Utilities.IsValidEmail(emailStr))
                {
                    emailData = emailStr;
                }
                if (!string.IsNullOrWhiteSpace(emailStr) && !string.IsNullOrWhiteSpace(emailData))
                {
                    emails.Add(emailStr);
                    emails.Add(emailData);
                }
            }
            else
            {
                foreach (string email in (emailStr ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrWhiteSpace(email))
                    {
                        string lowerEmail = email.ToLower();
                        if (!seenEmails.Contains(lowerEmail))
                        {
                            seenEmails.Add(lowerEmail);
                            emails.Add(email);
                        }
                    }
                }
            }
            return emails;
        }

        /// <summary>
        /// Matching is case-sensitive and accepts the full name or the short code, so "bt" and
        /// "Between" both give Between. Anything else, including "InList", throws.
        /// </summary>
        public static wrFilterOperator StringToFilterOperator(string filterOperator)
        {
            switch (filterOperator)
            {
                case "EqualTo":
                case "et":
                    return wrFilterOperator.EqualTo;
                case "NotEqualTo":
                case "net":
                    return wrFilterOperator.NotEqualTo;
                case "LessThan":
                case "lt":
                    return wrFilterOperator.LessThan;
                case "GreaterThan":
                case "gt":
                    return wrFilterOperator.GreaterThan;
                case "LessThanOrEqualTo":
                case "lte":
                    return wrFilterOperator.LessThanOrEqualTo;
                case "GreaterThanOrEqualTo":
                case "gte":
                    return wrFilterOperator.GreaterThanOrEqualTo;
                case "StartsWith":
                case "sw":
                    return wrFilterOperator.StartsWith;
                case "NotStartsWith":
                case "nsw":
                    return wrFilterOperator.NotStartsWith;
                case "EndsWith":
                case "ew":
                    return wrFilterOperator.EndsWith;
                case "NotEndsWith":
                case "new":
                    return wrFilterOperator.NotEndsWith;
                case "Contains":
                case "ct":
                    return wrFilterOperator.Contains;
                case "NotContains":
                case "nct":
                    return wrFilterOperator.NotContains;
                case "Between":
                case "bt":
                    return wrFilterOperator.Between;
                case "NotBetween":
                case "nbt":
                    return wrFilterOperator.NotBetween;
                case "OneOf":
                case "oo":
                    return wrFilterOperator.OneOf;
                case "NotOneOf":
                case "noo":
                    return wrFilterOperator.NotOneOf;
                default:
                    throw new Exception("Unknown filter operator from client");
            }
        }

        // The operator's short code; the engine's operators print by their other names too (InList for OneOf), as GET gives them back.
        public static string FilterStringToSimpleFilter(string operatorText)
        {
            // Matching is case-sensitive. Unknown text, including null, maps to "et", so a
            // misspelled operator is treated as equality.
            switch (operatorText)
            {
                case "EqualTo":
                case "=":
                case "et":
                    return "et";
                case "NotEqualTo":
                case "NotEqual":
                case "<>":
                case "!=":
                case "net":
                    return "net";
                case "LessThan":
                case "<":
                case "lt":
                    return "lt";
                case "GreaterThan":
                case ">":
                case "gt":
                    return "gt";
                case "LessThanOrEqualTo":
                case "LessThanEqual":
                case "valueLessThanEqual":
                case "<=":
                case "lte":
                    return "lte";
                case "GreaterThanOrEqualTo":
                case "GreaterThanEqual":
                case ">=":
                case "gte":
                    return "gte";
                case "StartsWith":
                case "sw":
                    return "sw";
                case "NotStartsWith":
                case "nsw":
                    return "nsw";
                case "EndsWith":
                case "ew":
                    return "ew";
                case "NotEndsWith":
                case "new":
                    return "new";
                case "Contains":
                case "contains":
                case "ct":
                    return "ct";
                case "NotContains":
                case "nct":
                    return "nct";
                case "Between":
                case "bt":
                    return "bt";
                case "NotBetween":
                case "nbt":
                    return "nbt";
                case "OneOf":
                case "InList":
                case "oo":
                    return "oo";
                case "NotOneOf":
                case "NotInList":
                case "noo":
                    return "noo";
                default:
                    return "et";
            }
        }

        /// <summary>
        /// Flat carrier between request validation and schedule creation. CreateApiResource fills
        /// it, StartCreateSchedule and CreateReportSchedule read it, and AddReport writes jobId and
        /// hostIdx back into it.
        /// </summary>
        public class ScheduleReportFinishPackage
        {
            /// <summary>
            /// Holds raw XML for ExpressViews and for chained reports or dashboards, and
            /// client-side data for ordinary reports, matching how StartCreateSchedule loads each
            /// type.
            /// </summary>
            public string reportData;
            public wrReportType reportType;
            public string reportName;
            /// <summary>
            /// A non-blank value means an existing job is updated rather than a new one added.
            /// </summary>
            public string jobId;
            public int hostIdx;
            public bool isBatchReport;
            public bool isBatchFullExecutions;
            public string batchCategory;
            public string batchEntity;
            public string batchField;
            public string batchEmailTo;
            public string batchEmailCc;
            public string scheduleName;
            public string exportType;
            public string password;
            public DateTime scheduleTime;
            /// <summary>
            /// Starts as "Once" and is replaced by the client's type text or by a pattern object's
            /// name.
            /// </summary>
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
            /// <summary>
            /// One flag per weekday, seven entries, copied index by index.
            /// </summary>
            public bool[] weeklyDayOfWeek;
            public bool isSpecificDayOfMonth;
            public int monthlySpecificDayNumber;
            public int monthlySpecificEveryNMonths;
            public string monthlyDayPosition;
            public string monthlyDayOfWeek;
            public int monthlyRelativeEveryNMonths;
            public bool isSpecificDayOfYear;
            /// <summary>
            /// Month numbers as text, read back with int.Parse.
            /// </summary>
            public string yearlySpecificMonth;
            public int yearlySpecificDayNumber;
            public string yearlyRelativeDayPosition;
            public string yearlyRelativeDayOfWeek;
            public string yearlyRelativeMonth;
            public DateTime rangeStartDate;
            public bool isRangeNoEnd;
            /// <summary>
            /// Its final value comes from OccurrencesToEnd being above zero.
            /// </summary>
            public bool isRangeEndNOccurences;
            public int rangeOccurrenceNumber;
            public DateTime rangeEndDate;
            public ClientParameterValueList parameters;
            public ClientReportFilters filters;
            public ClientFilterValueList compositeFilters;
            public string emailTo;
            public string emailCc;
            public string emailBcc;
            public string emailReplyTo;
            /// <summary>
            /// Data companions for the address strings, used only when a recipient window is
            /// configured.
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
            /// Numeric text that is cast to wrCacheVisibility.
            /// </summary>
            public string cacheVisibility;
            public bool isExecutionEtl;
            public string etlName;
        }

        /// <summary>
        /// Client parameter values for one schedule. Save turns them into an engine
        /// ParameterCollection.
        /// </summary>
        public class ClientParameterValueList
        {
            public List<ClientParameterValue> Values = new List<ClientParameterValue>();

            /// <summary>
            /// Computed on each read: the distinct reports, compared by Id, referenced by any
            /// value, in first-seen order. Each read returns a new list.
            /// </summary>
            public List<ClientParameterValueReport> Reports
            {
                get
                {
                    var results = new List<ClientParameterValueReport>();

                    foreach (var item in Values)
                    {
                        foreach (var report in item.Reports)
                        {
                            if (!results.Exists(r => r.Id == report.Id))
                            {
                                results.Add(report);
                            }
                        }
                    }

                    return results;
                }
            }

            // Saves current parameter info into a server backend ParameterCollection object. 
            public ParameterCollection Save(PageInfo pageInfo)
            {
                // Each value becomes a Parameter built from its Name, Value and DisplayValue, with
                // enabled state and data types copied; DataType is cast back from int.
                ParameterCollection parameterCollection = new ParameterCollection();

                foreach (var p in Values)
                {
                    parameterCollection.AddOrReplace(new Parameter(p.Name, p.Value, false, false, p.DisplayValue)
                    {
                        IsEnabled = p.isEnabled,
                        DisplayDataType = p.DisplayDataType,
                        DataType = (WebReports.Api.DataType)p.DataType
                        
                    });
                }
                
                return parameterCollection;
            }
            
            /// <summary>
            /// Writes values into the setup's parameter definitions matched by name. Names with no
            /// definition are skipped.
            /// </summary>
            public void UpdateParameterValues(PageInfo pageInfo)
            {
                foreach (var p in Values)
                {
                    Parameter param = pageInfo.SetupData.Parameters.GetItem(p.Name, true);
                    if (param != null)
                    {
                        param.DisplayValue = p.DisplayValue;
                        param.Value = p.Value;
                    }
                }
            }
        }

        public class ClientParameterValueReport
        {
            public int Id;
            public string Name;
            public string DisplayText;
        }

        public class ClientParameterValue
        {
            public ClientParameterValue() { }

            /// <summary>
            /// Id comes from Utilities.GetGuidInt rather than from the parameter. The parameter's
            /// Id is stored as Name, which Save uses when rebuilding the Parameter.
            /// </summary>
            public ClientParameterValue(Parameter P)
            {
                Id = Utilities.GetGuidInt();
                Name = P.Id;
                Description = P.PromptText;
                DataType = (int)P.DataType;
                Value = P.CultureInvariantValue;
                DisplayValue = P.DisplayValue;
                isEnabled = P.IsEnabled;
                DisplayDataType = P.DisplayDataType;
                DropdownSqlStmt = P.DropdownSqlStmt;
                ShowDropdown = P.HasDropdownData;
                StoredProcParams = P.StoredProcParams;
                DependentParameters = P.DependencyList;
            }

            public int Id;
            public string Name;
            public string Description;
            public int DataType;
            public int DisplayDataType;
            public string DropdownSqlStmt = "";
            public string StoredProcParams;
            public List<string> DependentParameters;
            public bool isEnabled = true;
            public string Value;
            public string DisplayValue;
            public List<ReportFilterCollection.EditCtrlValue> MappedValues;
            public bool ShowDropdown;
            public List<ClientParameterValueReport> Reports = new List<ClientParameterValueReport>();
            public bool IsAssignedValue = true;
        }
        
        // Class ClientFilterValueList contains filter information for the schedule job.

        public class ClientFilterValueList
        {
            public List<ClientFilterValue> Values = new List<ClientFilterValue>();

            /// <summary>
            /// Computed on each read, like the parameter list's Reports: the distinct reports by Id
            /// in first-seen order.
            /// </summary>
            public List<ClientFilterValueReport> Reports
            {
                get
                {
                    var results = new List<ClientFilterValueReport>();

                    foreach (var item in Values)
                    {
                        foreach (var report in item.Reports)
                        {
                            if (!results.Exists(r => r.Id == report.Id))
                            {
                                results.Add(report);
                            }
                        }
                    }

                    return results;
                }
            }

            // Saves current filter info in schedule client session into a server backend ReportFilterCollection object.
            public ReportFilterCollection Save(PageInfo pageInfo)
            {
                // Builds one engine Filter per value. A value tied to exactly one report gets that
                // report's Id as ParentReportIndex, otherwise -1. Operators must be names
                // StringToFilterOperator knows, or this throws.
                ReportFilterCollection FilterCollection = new ReportFilterCollection(pageInfo);

                foreach (ClientFilterValue f in Values)
                {
                    Filter apiFilter = new Filter(pageInfo, f.DataType);
                    apiFilter.FilterText = f.Name;
                    apiFilter.Id = f.Id;
                    apiFilter.ReportFilterIndex = f.ReportFilterIndex;
                    apiFilter.ParentReportIndex = (f.Reports.Count == 1) ? f.Reports[0].Id : -1;
                    apiFilter.Operator = ScheduleAccessor.StringToFilterOperator(f.Operator);
                    foreach (string val in f.Values)
                    {
                        apiFilter.AddValue(val);
                    }
                    FilterCollection.Add(apiFilter);
                }
                return FilterCollection;
            }
        }

        public class ClientFilterValueReport
        {
            public int Id;
            public string Name;
            public string Data;
            public string DisplayText;
            public string UdfData;
        }

        public class ClientFilterValue
        {
            public int Id;
            public string Name;
            public string Description;
            public int DataType;
            public string Operator;
            public List<string> Values;
            public bool IsCompare;
            public bool IsFormula;
            public bool CanTranslateFormulaToSql;
            public bool CanModifyOperator = true;
            public List<ClientFilterValueReport> Reports = new List<ClientFilterValueReport>();
            public bool IsAssignedValue = true;

            public int ReportFilterIndex = -1;
        }

        /// <summary>
        /// Holds filter rows as a grid string plus optional group-filter markup, and writes them
        /// into PageInfo.Report.
        /// </summary>
        public class ClientReportFilters
        {
            public string FilterGridInfo;
            public string GroupFilterGridHtml;

            /// <summary>
            /// Rebuilds Report.Filters from FilterGridInfo first, then returns a serializable copy
            /// of every filter now on the report.
            /// </summary>
            public List<ClientSerializableFilter> SaveToSerializableFilters(PageInfo pageInfo)
            {
                Save(pageInfo);
                var SerializableFilters = new List<ClientSerializableFilter>();
                foreach (var filter in pageInfo.Report.Filters)
                {
                    SerializableFilters.Add(ClientSerializableFilter.Load(new SerializableFilter(filter)));
                }
                return SerializableFilters;
            }

            /// <summary>
            /// Both paths replace Report.Filters. With combineSavedAndClientFilters, an
            /// ExecuteReport built with FilterGridInfo computes ExecFilters, which become the
            /// report's filters. Otherwise each grid row is parsed, and rows that yield no filter
            /// are skipped. Group filters are cleared and rebuilt only when group markup is
            /// present.
            /// </summary>
            public void Save(PageInfo pageInfo, bool combineSavedAndClientFilters = false)
            {
                if (combineSavedAndClientFilters)
                {
                    ExecuteReport execObj = new ExecuteReport(pageInfo, pageInfo.Report, pageInfo.Report.ExportType, null, FilterGridInfo, null);
                    pageInfo.Report.Filters.Clear();
                    pageInfo.Report.Filters.AddRange(pageInfo.Report.ExecFilters);
                }
                else // This is how the base ClientFilterList is saved into the report's filters. 
                {
                    pageInfo.Report.Filters.Clear();

                    // Clear previous filters in the report

                    if (!string.IsNullOrWhiteSpace(FilterGridInfo))
                    {
                        HtmTable FilterGridInfoTable = new HtmTable(FilterGridInfo); // FilterGridInfo being just a string of each filter row separated by special characters. HtmlTable is just an API object that makes it easier to read each row and split each cell.

                        foreach (HtmTableRow tableRow in FilterGridInfoTable.Rows)
                        {
                            Filter filter = GetFilterFromGridRow(pageInfo, tableRow); // Turn row into filter.
                            if (filter != null)
                            {
                                pageInfo.Report.Filters.Add(filter);
                            }
                        }
                    }

                    // Do not use FilterUI scripts here, these are clientside webapp-specific scripts.

                    if (!string.IsNullOrWhiteSpace(GroupFilterGridHtml))
                    {
                        pageInfo.Report.GroupFilters.Clear();

                        if (string.IsNullOrWhiteSpace(GroupFilterGridHtml))
                        {
                            return;
                        }
                        HtmTable GroupFilterGridHtmlTable = new HtmTable(GroupFilterGridHtml);
                        foreach (HtmTableRow tableRow in GroupFilterGridHtmlTable.Rows)
                        {
                            GroupFilter groupFilter = GetGroupFilterFromGridRow(pageInfo, tableRow);
                            if (groupFilter != null)
                            {
                                pageInfo.Report.GroupFilters.Add(groupFilter);
                            }
                        }
                    }
                }
            }

            // The below methods are heavily web client or device specific methods, but the underlying backend pieces (such as filter.FilterText, and ReportFilterCollection.Add(Filter) seem to be reusable.
            private Filter GetFilterFromGridRow(PageInfo pageInfo, HtmTableRow tableRow)
            {
                // Row attributes are HTML-decoded. A name starting with "=" is a formula and skips
                // the entity checks.
                string name = System.Web.HttpUtility.HtmlDecode(tableRow.Attributes["data-name"]);
                string value = tableRow.Cells[2].DecodeText();
                string title = System.Web.HttpUtility.HtmlDecode(tableRow.Attributes["data-title"]);

                bool isFormula = !string.IsNullOrEmpty(name) && name[0] == '=';

                if (string.IsNullOrWhiteSpace(name) && !isFormula)
                {
                    return null;
                }

                if (!isFormula)
                {
                    // Rows whose entity is not on the report are dropped, and so are rows of SQL
                    // entities that lack the named column.
                    string entityName = Utilities.GetEntityName(name);
                    Entity entity = pageInfo.Report.Entities.GetEntity(entityName, false, true);
                    if (entity == null)
                    {
                        return null;
                    }

                    if (entity != null && entity.Affinity == ObjectAffinity.SQL && entity.ObjectType == "sql" && entity.GetColumn(name.Substring(name.IndexOf(".") + 1)) == null)
                    {
                        // This is an old sql source entity from when it was stored as a sql statement, ignore.
                        return null;
                    }
                }

                // A formula starts with data type 0, and a field takes its column's format data
                // type. After construction, a formula's type comes from GetFormulaDataType, or is
                // set to 0 on a syntax error.
                int dataType = isFormula ? 0 : pageInfo.Report.Entities.EntityColumns.GetColumn(name, null).FormatDataType;
                Filter filter = new Filter(pageInfo, dataType);
                filter.FilterText = isFormula ? Utilities.RemoveScriptAttacks(name) : name;
                filter.Operator = ScheduleAccessor.StringToFilterOperator(tableRow.Attributes["data-operator"]);
                filter.Title = Utilities.RemoveScriptAttacks(title);
                filter.AndOrValue = tableRow.Attributes["data-andor"];
                string filterGridValue = Utilities.RemoveScriptAttacks(tableRow.Attributes["data-value"]);
                filter.SetFilterGridValue(filterGridValue == null ? "" : filterGridValue);
                filter.GroupWithNext = tableRow.Attributes["data-group"] == "true";
                // int.Parse throws if a group count is missing or not numeric.
                filter.GroupStartCnt = int.Parse(tableRow.Attributes["data-groupstart"]);
                filter.GroupEndCnt = int.Parse(tableRow.Attributes["data-groupend"]);
                filter.Prompt = tableRow.Attributes["data-prompt"] == "true";
                
                if (filter.IsFormula)
                {
                    if (filter.Formula.HasSyntaxError)
                        filter.DataType = 0;
                    else
                        filter.DataType = filter.GetFormulaDataType();
                }
                return filter;
            }

            private GroupFilter GetGroupFilterFromGridRow(PageInfo pageInfo, HtmTableRow tableRow)
            {
                // Group filter rows are read without HTML decoding, and rows without a name are
                // skipped.
                string name = tableRow.Attributes["data-name"];
                if (string.IsNullOrWhiteSpace(name))
                {
                    return null;
                }

                GroupFilter groupFilter = new GroupFilter(pageInfo);
                groupFilter.Name = name;
                groupFilter.GroupName = tableRow.Attributes["data-groupname"];
                groupFilter.OperatorText = tableRow.Attributes["data-operator"];
                groupFilter.IgnoreOtherGroups = tableRow.Attributes["data-ignoreothergroups"] == "true";
                return groupFilter;
            }

            // Do not use any Api.Common.PageInfo from asp application request as it's not thread safe.
            public static ClientReportFilters Load(PageInfo pageInfo)
            {
                // Ignores pageInfo and returns an empty instance.
                return new ClientReportFilters();
            }
        }

        /// <summary>
        /// Flat filter shape used to move filters to and from SerializableFilter. Operators travel
        /// as enum names.
        /// </summary>
        public class ClientSerializableFilter
        {
            public string FilterText;
            public string Operator;
            public bool PromptFlag;
            public bool AndFlag;
            public bool GroupWithNextFlag;
            public int GroupStartCnt;
            public int GroupEndCnt;
            public List<string> Values;
            public string Title;

            /// <summary>
            /// Enum.Parse is case-sensitive and throws on an unknown name. Values are copied into a
            /// new list.
            /// </summary>
            public void Save(SerializableFilter filter)
            {
                filter.FilterText = FilterText;
                filter.Operator = (wrFilterOperator)Enum.Parse(typeof(wrFilterOperator), Operator);
                filter.PromptFlag = PromptFlag;
                filter.AndFlag = AndFlag;
                filter.GroupWithNextFlag = GroupWithNextFlag;
                filter.GroupStartCnt = GroupStartCnt;
                filter.GroupEndCnt = GroupEndCnt;
                filter.Title = Title;
                filter.Values = new List<string>();
                foreach (string val in Values)
                {
                    filter.Values.Add(val);
                }
            }

            /// <summary>
            /// When FilterText is empty, Name is written into the source filter's FilterText before
            /// copying, so the input object changes.
            /// </summary>
            public static ClientSerializableFilter Load(SerializableFilter filter)
            {
                ClientSerializableFilter CSFilter = new ClientSerializableFilter();
                if (string.IsNullOrEmpty(filter.FilterText) && !string.IsNullOrEmpty(filter.Name))
                {
                    filter.FilterText = filter.Name;
                }
                CSFilter.FilterText = filter.FilterText;
                CSFilter.Operator = filter.Operator.ToString();
                CSFilter.PromptFlag = filter.PromptFlag;
                CSFilter.AndFlag = filter.AndFlag;
                CSFilter.GroupWithNextFlag = filter.GroupWithNextFlag;
                CSFilter.GroupStartCnt = filter.GroupStartCnt;
                CSFilter.GroupEndCnt = filter.GroupEndCnt;
                CSFilter.Title = filter.Title;
                CSFilter.Values = new List<string>();
                foreach (string val in filter.Values)
                {
                    CSFilter.Values.Add(val);
                }
                return CSFilter;
            }
        }
    }
}
