/*
 * Edits, runs and schedules the report currently loaded in an Api session addressed by apiId. Each
 * method resolves the Api object through WsApi.GetApiObject and the report through GetReport,
 * which rejects a loaded object that is not a Report. The edit methods change sorts, filters or
 * output settings and persist them through WsReportObject.SaveReport. The scheduling methods first
 * parse date and time strings, then map numeric codes to scheduler enums and pass an optional
 * SchedulerEmailInfo to api.ReportScheduler. Errors go to WsApi.ThrowException, with false or null
 * as the fallback result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using wrApi = WebReports.Api.Api;

namespace WebServiceApi
{
    /// <summary>
    /// Report Wrapper for WebService API
    /// </summary>
    public class WsReport
    {
        #region Add sort/filter methods

        /// <summary>
        /// Appends one sort after any existing ones. sortName is converted to its mnemonic with
        /// PageInfo.GetMnemonicFromId, and sortDirection is used as the integer value of
        /// wrSortDirection.
        /// </summary>
        public static bool AddSort(string apiId, string sortName, int sortDirection)
        {
            try
            {
                // The Api object is fetched afresh by apiId on every call; the class has no
                // fields, so no state is kept between calls.
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                Sort sort = report.Sorts.NewSort();
                sort.SortText = api.PageInfo.GetMnemonicFromId(sortName);
                sort.Direction = (wrSortDirection)sortDirection;
                report.Sorts.Add(sort);
                // The method returns whatever SaveReport returns, so a false from the save reaches
                // the caller unchanged.
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }


        /// <summary>
        /// Removes the sort that GetSort finds for sortName. Unlike AddSort, the name is passed as
        /// given and not converted to a mnemonic.
        /// </summary>
        public static bool RemoveSort(string apiId, string sortName)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                // Whatever GetSort returns for a name that is not present is handed straight to
                // Remove.
                Sort sort = report.Sorts.GetSort(sortName);
                report.Sorts.Remove(sort);
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        public static bool SetSorts(string apiId, List<string> sortNames, List<int>sortDirections)
        {
            try
            {
                // The Direction list should have the same # of elements as sortNames
                // This code handles the case when the list is shorter
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                // Clearing first makes this a full replacement: an empty sortNames list leaves the
                // report with no sorts at all.
                report.Sorts.Clear();
                int index = 0;
                foreach (string sortName in sortNames)
                {
                    int direction = 0;
                    Sort sort = report.Sorts.NewSort();
                    sort.SortText = api.PageInfo.GetMnemonicFromId(sortName);
                    // Missing directions default to 0: names [A,B,C] with directions [1] give A=1,
                    // B=0 and C=0. Extra directions beyond the number of names are ignored.
                    if(index < sortDirections.Count)
                      direction = sortDirections[index];
                    sort.Direction = (wrSortDirection)direction;
                    report.Sorts.Add(sort);
                    index++;
                }
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Appends a filter built from numeric enum codes, with filterOperator as wrFilterOperator
        /// and andOrWithNext as wrFilterAndOrWithNext. filterName goes into DbName without mnemonic
        /// conversion, and promptForValue sets Prompt.
        /// </summary>
        public static bool AddFilter(string apiId, string filterName, int filterOperator, string filterValue,
                                     int andOrWithNext, bool groupWithNext, bool promptForValue)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                // The filter is built against the session's PageInfo and added after any existing
                // filters.
                Filter filter = new Filter(api.PageInfo);
                filter.DbName = filterName;
                filter.Operator = (wrFilterOperator)filterOperator;
                filter.ValueStr = filterValue;
                filter.AndOrWithNext = (wrFilterAndOrWithNext) andOrWithNext;
                filter.GroupWithNext = groupWithNext;
                filter.Prompt = promptForValue;
                report.Filters.Add(filter);
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// index selects the filter and subIndex selects one of its data values, and a negative
        /// subIndex is treated as 0. For example, index 1 with subIndex -1 writes value into the
        /// first data value of the second filter. An index that is out of range throws from the
        /// collection.
        /// </summary>
        public static bool SetFilterValue(string apiId, int index, int subIndex, string value)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                // modify the filter data value
                report.Filters[index].DataValues[subIndex < 0 ? 0 : subIndex].Value = value;
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Saves only when the filter's AddValue returns true; otherwise false is returned and
        /// SaveReport is never called.
        /// </summary>
        public static bool AddFilterValue(string apiId, int index, string value)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // retrieve the report stream containing all objects stored in wr_stream
                Report report = GetReport(api);
                // add to the existing filter data values collection
                return report.Filters[index].AddValue(value) ? WsReportObject.SaveReport(api, report) : false;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets output options. exportType is the integer value of wrExportType and is assigned
        /// through the ReportObject view of the report; the new-window and status flags are set
        /// directly.
        /// </summary>
        public static bool SetParams(string apiId, int exportType, bool openNewWindow, bool showStatus)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // modify parameters and also set export type, open new window & show status
                Report report = GetReport(api);
                ((ReportObject)report).ExportType = (wrExportType)(exportType);
                report.OpenNewWindow = openNewWindow;
                report.ShowStatus = showStatus;
                return WsReportObject.SaveReport(api, report);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the HTML produced for the loaded report, with null as the error fallback.
        /// </summary>
        public static string GetExecuteHtml(string apiId)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);
                return report.GetExecuteHtml();
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the same execution as bytes through GetExecuteData, with null as the error
        /// fallback.
        /// </summary>
        public static byte[] GetExecuteData(string apiId)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);
                return report.GetExecuteData();
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return null;
            }
        }

        /// <summary>
        /// Runs a test execution through ExecuteReport with the export type fixed to HTML, whatever
        /// SetParams stored. true only means TestExecute finished without throwing.
        /// </summary>
        public static bool TestExecute(string apiId)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);
                new ExecuteReport(api.PageInfo, report, wrExportType.HTML, true).TestExecute();
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists the session's reports as XML. It needs no loaded report, so GetReport is not
        /// called.
        /// </summary>
        public static string GetReportListXml(string apiId)
        {
            try
            {
                return WsApi.GetApiObject(apiId).ReportManagement.GetReportListXml();
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return null;
            }
        }

        public static string GetReportXml(string apiId)
        {
            try
            {
                // Serialises the loaded report through the ReportObject GetOuterXml method.
                return ((ReportObject)GetReport(WsApi.GetApiObject(apiId))).GetOuterXml();
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return null;
            }
        }

        /// <summary>
        /// The as cast yields null when the loaded object is not a Report. That case throws here,
        /// so every caller can rely on a non-null Report.
        /// </summary>
        private static Report GetReport(wrApi api)
        {
            Report report = WsReportObject.GetReport(api) as Report;
            if (report == null)
                throw new Exception("WsReport.GetReport: report object is not a report");
            return report;
        }

        /// <summary>
        /// Creates an IMMEDIATE schedule based on the loaded report
        /// </summary>
        /// <param name="name"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateImmediateSchedule(string apiId, string name, string[] toAddrArray, string[] ccAddrArray
                                         , string[] bccAddrArray, string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // The report is fetched so that a session without a loaded Report throws before
                // any schedule is created; every scheduling method below does the same.
                Report report = GetReport(api);

                // A null, empty or whitespace subject or body becomes an empty string for the
                // immediate schedule only. The other schedule methods pass subject and body
                // unchanged.
                api.ReportScheduler.CreateImmediateSchedule(name
                    , CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray, string.IsNullOrWhiteSpace(subject) ? "" : subject
                            , string.IsNullOrWhiteSpace(body) ? "" : body , replyToAddrArray));
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }

        }

        /// <summary>
        /// Sets the Date from the String. Throws an Exception if it can't be set - it should never return a null date
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        private static void SetDateStr(string dateStr, out DateTime dt)
        {
            // On failure TryParse leaves dt at default(DateTime), and the error then goes to
            // WsApi.ThrowException.
            if (!DateTime.TryParse(dateStr, out dt))
                WsApi.ThrowException(new Exception(string.Format("Fatal Error: '{0}' is not a valid Date Format.", dateStr.ToString())));
        }

        /// <summary>
        /// Sets the Time from the String. Throws an Exception if it can't be set - it should never return a null time
        /// </summary>
        /// <param name="timeStr"></param>
        private static void SetTimeStr(string timeStr, out TimeSpan ts)
        {
            // Times use the same pattern; for example, "14:30" parses to a TimeSpan of 14 hours
            // and 30 minutes.
            if(!TimeSpan.TryParse(timeStr, out ts))
                WsApi.ThrowException(new Exception(string.Format("Fatal Error: '{0}' is not a valid Time Format.", timeStr.ToString())));
        }

        /// <summary>
        /// Helper to createthe EmailInfo object when setting up schedules. If all parameters are null, passes a null EmailInfo object
        /// </summary>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        private static WebReports.Api.Scheduler.SchedulerEmailInfo CreateEmailInfo(string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray
                                                                          , string subject, string body, string[] replyToAddrArray)
        {
            // Each address array is copied to a list, with null kept as null so that an absent
            // list stays distinct from an empty one.
            List<string> toAddr = null == toAddrArray ? null : toAddrArray.ToList();
            List<string> ccAddr = null == ccAddrArray ? null : ccAddrArray.ToList();
            List<string> bccAddr = null == bccAddrArray ? null : bccAddrArray.ToList();
            List<string> replyToAddr = null == replyToAddrArray ? null : replyToAddrArray.ToList();

            // Without a to, cc or bcc list, the schedule gets no email info at all; subject, body
            // and reply-to alone do not create one. An empty but non-null array still counts as
            // present, so a zero-length to-array produces an email info.
            if(null == toAddr  && null == ccAddr && null == bccAddr)
                return null;

            // All four lists, including a null reply-to list, are passed straight to the
            // SchedulerEmailInfo constructor.
            return new WebReports.Api.Scheduler.SchedulerEmailInfo(toAddr, ccAddr, bccAddr, subject, body, replyToAddr);
        }

        /// <summary>
        /// Creates the ONCE schedule BY DATETIME based on the loaded report
        /// </summary>
        /// <param name="name"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateOnceScheduleByDateTime(string apiId, string dateStr, string timeStr, string name, string[] toAddrArray, string[] ccAddrArray
                                         , string[] bccAddrArray, string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                DateTime dt;
                // Date and time are parsed before the Api lookup, so a bad string fails without
                // loading the session or its report.
                SetDateStr(dateStr, out dt);
                TimeSpan ts;
                SetTimeStr(timeStr, out ts);
                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);
                // Only the date part of dt is used, and the time of day comes from ts. A dateStr
                // that also carries a time therefore has that time dropped in favour of timeStr.
                api.ReportScheduler.CreateOnceScheduleByDateTime(dt.Date, name, ts, CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray
                                                                                                    , subject, body, replyToAddrArray));
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }

        }

        /// <summary>
        /// Create a daily schedule
        /// </summary>
        /// <param name="apiId"></param>
        /// <param name="name"></param>
        /// <param name="everyWeekday"></param>
        /// <param name="everyNDays"></param>
        /// <param name="rangeStartDateStr"></param>
        /// <param name="schedTimeStr"></param>
        /// <param name="rangeNoEndDate"></param>
        /// <param name="rangeEndAfterNOccurrences"></param>
        /// <param name="rangeEndDateStr"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateDailySchedule(string apiId, string name, bool everyWeekday, int everyNDays, string rangeStartDateStr,
                                            string schedTimeStr, bool rangeNoEndDate, int rangeEndAfterNOccurrences, string rangeEndDateStr,
                                            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
                                            string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                DateTime rangeStartDt;
                // The range start is always parsed, so an empty rangeStartDateStr fails in
                // SetDateStr, while the end date may be left empty.
                SetDateStr(rangeStartDateStr, out rangeStartDt);
                TimeSpan ts;
                SetTimeStr(schedTimeStr, out ts);
                // With no end date string, rangeEndDt stays default(DateTime) and is passed that
                // way. rangeNoEndDate and rangeEndAfterNOccurrences go alongside it unchanged.
                DateTime rangeEndDt = default(DateTime);
                if (!String.IsNullOrEmpty(rangeEndDateStr))
                    SetDateStr(rangeEndDateStr, out rangeEndDt);

                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);

                // everyWeekday and everyNDays are forwarded as received, and the email info may be
                // null when no to, cc or bcc list was given.
                api.ReportScheduler.CreateDailySchedule(name, everyWeekday, everyNDays, rangeStartDt,
                                                        rangeNoEndDate, rangeEndAfterNOccurrences, rangeEndDt,
                                                        CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray),
                                                        ts);

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Create a weekly schedule
        /// </summary>
        /// <param name="apiId"></param>
        /// <param name="everyNWeeks"></param>
        /// <param name="dayNums"></param>
        /// <param name="rangeStartDateStr"></param>
        /// <param name="schedTimeStr"></param>
        /// <param name="rangeNoEndDate"></param>
        /// <param name="rangeEndAfterNOccurrences"></param>
        /// <param name="rangeEndDateStr"></param>
        /// <param name="name"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateWeeklySchedule(string apiId, int everyNWeeks, int[] dayNums, string rangeStartDateStr,
                                                string schedTimeStr,bool rangeNoEndDate, int rangeEndAfterNOccurrences,
                                                string rangeEndDateStr,
                                                string name, string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
                                                string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                DateTime rangeStartDt;
                // As in the daily schedule, the start date and time are required while the end
                // date is optional.
                SetDateStr(rangeStartDateStr, out rangeStartDt);
                TimeSpan ts;
                SetTimeStr(schedTimeStr, out ts);

                // Build the day lists
                List<DayOfWeek> daysOfWeek = new List<DayOfWeek>();
                // Day numbers run from 1 for Sunday to 7 for Saturday. Values outside 1 to 7 are
                // skipped without error, so [2,4,6] gives Monday, Wednesday and Friday, and [0,2]
                // gives only Monday.
                for (int ix = 0; ix < dayNums.Length; ix++)
                    switch (dayNums[ix])
                    {
                        case 1:
                            daysOfWeek.Add(DayOfWeek.Sunday);
                            break;
                        case 2:
                            daysOfWeek.Add(DayOfWeek.Monday);
                            break;
                        case 3:
                            daysOfWeek.Add(DayOfWeek.Tuesday);
                            break;
                        case 4:
                            daysOfWeek.Add(DayOfWeek.Wednesday);
                            break;
                        case 5:
                            daysOfWeek.Add(DayOfWeek.Thursday);
                            break;
                        case 6:
                            daysOfWeek.Add(DayOfWeek.Friday);
                            break;
                        case 7:
                            daysOfWeek.Add(DayOfWeek.Saturday);
                            break;
                    }

                DateTime rangeEndDt = default(DateTime);
                if (!String.IsNullOrEmpty(rangeEndDateStr))
                    SetDateStr(rangeEndDateStr, out rangeEndDt);

                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);

                // Here the time argument comes before the email info, whereas CreateDailySchedule
                // passes ts last.
                api.ReportScheduler.CreateWeeklySchedule(name, everyNWeeks, daysOfWeek, rangeStartDt, rangeNoEndDate, 
                                                         rangeEndAfterNOccurrences, rangeEndDt, ts,
                                                    CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray));

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Create a monthly schedule
        /// </summary>
        /// <param name="apiId"></param>
        /// <param name="everyNMonths"></param>
        /// <param name="numericDay"></param>
        /// <param name="weekOfMonthNum"></param>
        /// <param name="dayOfWeekNum"></param>
        /// <param name="rangeStartDateStr"></param>
        /// <param name="schedTimeStr"></param>
        /// <param name="rangeNoEndDate"></param>
        /// <param name="rangeEndAfterNOccurrences"></param>
        /// <param name="rangeEndDateStr"></param>
        /// <param name="name"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateMonthlySchedule(string apiId, int everyNMonths, int numericDay, int weekOfMonthNum, int dayOfWeekNum,
                                                 string rangeStartDateStr, string schedTimeStr,bool rangeNoEndDate,
                                                 int rangeEndAfterNOccurrences, string rangeEndDateStr, string name,
                                                 string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
                                                 string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                DateTime rangeStartDt;
                // The start date and time are required and parsed first, as in the other recurring
                // schedules.
                SetDateStr(rangeStartDateStr, out rangeStartDt);
                TimeSpan ts;
                SetTimeStr(schedTimeStr, out ts);

                ReportScheduleInfo.WeekOfMonthType wom = ReportScheduleInfo.WeekOfMonthType.First;

                // weekOfMonthNum 0 and 1 both mean First, 2 to 4 mean Second to Fourth, and 5
                // means Last. Any other value goes to WsApi.ThrowException, and wom stays First if
                // that call returns.
                switch (weekOfMonthNum)
                {
                    case 0:
                    case 1:
                        wom = ReportScheduleInfo.WeekOfMonthType.First;
                        break;
                    case 2:
                        wom = ReportScheduleInfo.WeekOfMonthType.Second;
                        break;
                    case 3:
                        wom = ReportScheduleInfo.WeekOfMonthType.Third;
                        break;
                    case 4:
                        wom = ReportScheduleInfo.WeekOfMonthType.Fourth;
                        break;
                    case 5:
                        wom = ReportScheduleInfo.WeekOfMonthType.Last;
                        break;
                    default:
                        WsApi.ThrowException(new Exception(string.Format("Invalid weekOfMonth value: {0}", weekOfMonthNum)));
                        break;
                }
                // Default is Day. Zero and 1 both mean Day
                ReportScheduleInfo.DayOfWeekType dayOfWeek = ReportScheduleInfo.DayOfWeekType.Day;
                // dayOfWeekNum has its own numbering, not the weekly one: 0 and 1 mean Day, 2
                // Weekday, 3 WeekendDay, 4 Saturday and 5 Sunday, then 6 to 10 run Monday to
                // Friday. So 6 means Monday here, while 2 means Monday in CreateWeeklySchedule.
                switch (dayOfWeekNum)
                { 
                    case 0:
                    case 1:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Day;
                        break;
                    case 2:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Weekday;
                        break;
                    case 3:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.WeekendDay;
                        break;
                    case 4:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Saturday;
                        break;
                    case 5:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Sunday;
                        break;
                    case 6:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Monday;
                        break;
                    case 7:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Tuesday;
                        break;
                    case 8:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Wednesday;
                        break;
                    case 9:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Thursday;
                        break;
                    case 10:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Friday;
                        break;
                    default:
                        WsApi.ThrowException(new Exception(string.Format("Invalid Day of Week Num: {0}", dayOfWeekNum)));
                        break;
                }

                // The end date is parsed only when a non-empty string is supplied; otherwise
                // default(DateTime) is passed.
                DateTime rangeEndDt = default(DateTime);
                if (!String.IsNullOrEmpty(rangeEndDateStr))
                    SetDateStr(rangeEndDateStr, out rangeEndDt);

                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);

                // everyNMonths, numericDay, wom and dayOfWeek all reach the scheduler as given,
                // followed by the range values, the time and the optional email info.
                api.ReportScheduler.CreateMonthlySchedule(name, everyNMonths, numericDay, wom, dayOfWeek, rangeStartDt, rangeNoEndDate, 
                                                         rangeEndAfterNOccurrences, rangeEndDt, ts,
                                                    CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray));

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Create a yearly schedule
        /// </summary>
        /// <param name="apiId"></param>
        /// <param name="numericMonth"></param>
        /// <param name="numericDay"></param>
        /// <param name="weekOfMonthNum"></param>
        /// <param name="dayOfWeekNum"></param>
        /// <param name="rangeStartDateStr"></param>
        /// <param name="schedTimeStr"></param>
        /// <param name="rangeNoEndDate"></param>
        /// <param name="rangeEndAfterNOccurrences"></param>
        /// <param name="rangeEndDateStr"></param>
        /// <param name="name"></param>
        /// <param name="toAddrArray"></param>
        /// <param name="ccAddrArray"></param>
        /// <param name="bccAddrArray"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="replyToAddrArray"></param>
        /// <returns></returns>
        public static bool CreateYearlySchedule(string apiId, int numericMonth, int numericDay, int weekOfMonthNum, int dayOfWeekNum,
                                             string rangeStartDateStr, string schedTimeStr, bool rangeNoEndDate,
                                             int rangeEndAfterNOccurrences, string rangeEndDateStr, string name,
                                             string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
                                             string subject, string body, string[] replyToAddrArray)
        {
            try
            {
                DateTime rangeStartDt;
                // The start date and time are again required, and the end date is optional below.
                SetDateStr(rangeStartDateStr, out rangeStartDt);
                TimeSpan ts;
                SetTimeStr(schedTimeStr, out ts);

                ReportScheduleInfo.WeekOfMonthType wom = ReportScheduleInfo.WeekOfMonthType.First;

                // Uses the same week-of-month mapping as CreateMonthlySchedule: 0 and 1 mean
                // First, 5 means Last, and other values go to WsApi.ThrowException.
                switch (weekOfMonthNum)
                {
                    case 0:
                    case 1:
                        wom = ReportScheduleInfo.WeekOfMonthType.First;
                        break;
                    case 2:
                        wom = ReportScheduleInfo.WeekOfMonthType.Second;
                        break;
                    case 3:
                        wom = ReportScheduleInfo.WeekOfMonthType.Third;
                        break;
                    case 4:
                        wom = ReportScheduleInfo.WeekOfMonthType.Fourth;
                        break;
                    case 5:
                        wom = ReportScheduleInfo.WeekOfMonthType.Last;
                        break;
                    default:
                        WsApi.ThrowException(new Exception(string.Format("Invalid weekOfMonth value: {0}", weekOfMonthNum)));
                        break;
                }
                // Default is Day. Zero and 1 both mean Day
                ReportScheduleInfo.DayOfWeekType dayOfWeek = ReportScheduleInfo.DayOfWeekType.Day;
                // Uses the same day codes as the monthly schedule, so 2 means Weekday and 6 means
                // Monday.
                switch (dayOfWeekNum)
                { 
                    case 0:
                    case 1:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Day;
                        break;
                    case 2:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Weekday;
                        break;
                    case 3:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.WeekendDay;
                        break;
                    case 4:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Saturday;
                        break;
                    case 5:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Sunday;
                        break;
                    case 6:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Monday;
                        break;
                    case 7:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Tuesday;
                        break;
                    case 8:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Wednesday;
                        break;
                    case 9:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Thursday;
                        break;
                    case 10:
                        dayOfWeek = ReportScheduleInfo.DayOfWeekType.Friday;
                        break;
                    default:
                        WsApi.ThrowException(new Exception(string.Format("Invalid Day of Week Num: {0}", dayOfWeekNum)));
                        break;
                }

                // An empty end date string leaves rangeEndDt at default(DateTime), as in the other
                // recurring schedules.
                DateTime rangeEndDt = default(DateTime);
                if (!String.IsNullOrEmpty(rangeEndDateStr))
                    SetDateStr(rangeEndDateStr, out rangeEndDt);

                wrApi api = WsApi.GetApiObject(apiId);
                Report report = GetReport(api);

                // numericMonth is forwarded as received, together with numericDay, wom and
                // dayOfWeek, and is not checked against a month range here.
                api.ReportScheduler.CreateYearlySchedule(name, numericMonth, numericDay, wom, dayOfWeek, rangeStartDt, rangeNoEndDate, rangeEndAfterNOccurrences,
                                                         rangeEndDt, ts, CreateEmailInfo(toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray));

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }
        
        #endregion
    }
}
