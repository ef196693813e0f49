/*
 * Serves the schedule REST endpoints, each as a pair of actions: one takes a session id and
 * answers through ControllerHelper or RESTResponse, and its "_Batch" twin takes an already loaded
 * Api and returns the resource or null directly. Reads get the stored resource from seAccessor and
 * pass it through GetScheduleDetails, which reloads the job XML from its ReportScheduler host and
 * rebuilds name, recurrence, filters, parameters, batch and email settings. PATCH actions build
 * that full resource, overlay the client's values with FunctionalSaveScheduleChanges and hand the
 * merged result to seAccessor.AuthCreateResource, while PUT actions pass the client body to
 * AuthSaveResource. Nested classes carry client-side parameter and filter values and turn them
 * into ParameterCollection, ReportFilterCollection, Filter and GroupFilter objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Execute;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Scheduler;
using WebReports.Rest.Services.Accessors;
using WebReports.Api;

using NodaTime;
using System.Text;

using Filter = WebReports.Api.Reports.Filter;

namespace WebReports.Rest.Services.V1
{
	/// <summary>
	/// Exceptions thrown by any action here, including LanvalinRestException, are handed to
	/// RESTErrorHandler.
	/// </summary>
	[RESTErrorHandler]
	public class SchedulesController : Controller
	{
		public SchedulesController() { }

		/// <summary>
		/// Loads the Api for the session id and runs Authorization.EnforceAuthorization on it with
		/// true before handing it back, so the sid actions that call it first check authorization
		/// before any schedule is read or changed.
		/// </summary>
		protected WebReports.Api.Api AuthCreateSaveApi( string sid ) {
			var api = RESTHelper.LoadApi( sid );
			Authorization.EnforceAuthorization( api, true );
			return api;
		}

		/// <summary>
		/// Merges a client body into a fully expanded schedule and returns existingSchedule itself,
		/// with Id set to the route id. Most string fields are copied only when non-empty, so
		/// omitted or empty values keep what GetScheduleDetails read. Booleans in a sent Recurrence
		/// or Recipients block are always overwritten, and missing nullable counts become 0 or 1.
		/// Callers must pass a resource that has been through GetScheduleDetails, because Batch,
		/// Recurrence, Recipients and the pattern subsection are written through without creating
		/// them.
		/// </summary>
		protected ScheduleResource FunctionalSaveScheduleChanges(WebReports.Api.Api api, string id, ScheduleResource existingSchedule, ScheduleResource clientResource)
		{
            
            WebReports.Api.Common.PageInfo pageInfo = api.PageInfo;
			WebReports.Api.Scheduler.ReportScheduler reportScheduler = new WebReports.Api.Scheduler.ReportScheduler(pageInfo, false);
			WebReports.Api.Scheduler.SchedulerJob scheduleJob = new WebReports.Api.Scheduler.SchedulerJob(pageInfo);

			int curJobHostIdx = -1;

			// Guid.Parse throws FormatException when id is not a GUID, so a malformed id stops the
			// merge before any field is touched.
			curJobHostIdx = reportScheduler.GetHostIdxForJob(Guid.Parse(id), false);
			// The job is reloaded from its host so the fallbacks below, such as the report name
			// and batch category, come from the stored job rather than from the client.
			var jobXml = reportScheduler.GetJobInfoXml(curJobHostIdx, id);
			scheduleJob.LoadXml(jobXml, true, false);

			//--------------load specific values present in clientResource

			if ( !String.IsNullOrEmpty( clientResource.ReportName ) )
			{
				// A non-empty client name wins; otherwise the name comes from
				// scheduleJob.ReportName, not from the value already held in existingSchedule.
				existingSchedule.ReportName = clientResource.ReportName;
			}
			else
			{
				// For example, a PATCH body without ReportName leaves the schedule pointing at the
				// report named in the stored job XML.
				existingSchedule.ReportName = scheduleJob.ReportName;
			}


			// Batch is changed only when the client sent a Batch block; existingSchedule.Batch was
			// created by GetScheduleDetails.
			if ( clientResource.Batch != null )
			{
				// The entity category falls back to the job's BatchCategory when the client's is
				// empty, while the other batch strings keep the existing value.
				existingSchedule.Batch.BatchEmailEntityCategory = !String.IsNullOrEmpty( clientResource.Batch.BatchEmailEntityCategory ) ? clientResource.Batch.BatchEmailEntityCategory : scheduleJob.ScheduleInfo.BatchCategory;
				if ( !String.IsNullOrEmpty( clientResource.Batch.BatchEmailEntity ) )
				{
					existingSchedule.Batch.BatchEmailEntity = clientResource.Batch.BatchEmailEntity;
				}
				if ( !String.IsNullOrEmpty( clientResource.Batch.BatchEmailField ) )
				{
					existingSchedule.Batch.BatchEmailField = clientResource.Batch.BatchEmailField;
				}
				// Address arrays are replaced only when non-empty, so a client cannot clear the
				// batch To or Cc lists by sending an empty array.
				if ( clientResource.Batch.ToAddresses != null && clientResource.Batch.ToAddresses.Length > 0 )
				{
					existingSchedule.Batch.ToAddresses = clientResource.Batch.ToAddresses;
				}
				if ( clientResource.Batch.CcAddresses != null && clientResource.Batch.CcAddresses.Length > 0 )
				{
					existingSchedule.Batch.CcAddresses = clientResource.Batch.CcAddresses;
				}
			}

			if ( !String.IsNullOrEmpty( clientResource.ScheduleName ) )
			{
				existingSchedule.ScheduleName = clientResource.ScheduleName;
			}

			// The password follows the same rule: an empty string leaves the stored password in
			// place.
			if ( !String.IsNullOrEmpty( clientResource.Password ) )
			{
				existingSchedule.Password = clientResource.Password;
			}

			//------Save Recurrence properties------

			if ( clientResource.Recurrence != null )
			{
				// IsImmediate is a plain bool, so it is overwritten whenever Recurrence is sent;
				// if it ends up true, every other recurrence field is skipped and keeps the values
				// read from the job.
				existingSchedule.Recurrence.IsImmediate = clientResource.Recurrence.IsImmediate;
				if ( !existingSchedule.Recurrence.IsImmediate )
				{
					if ( !String.IsNullOrEmpty( clientResource.Recurrence.ScheduleTime ) )
					{
						existingSchedule.Recurrence.ScheduleTime = clientResource.Recurrence.ScheduleTime;
					}

					if ( !String.IsNullOrEmpty( clientResource.Recurrence.RecurrenceType ) )
					{
						existingSchedule.Recurrence.RecurrenceType = clientResource.Recurrence.RecurrenceType.ToString();
					}
					if ( !String.IsNullOrEmpty( clientResource.Recurrence.RangeStartDate ) )
					{
						existingSchedule.Recurrence.RangeStartDate = clientResource.Recurrence.RangeStartDate;
					}
					if ( !String.IsNullOrEmpty( clientResource.Recurrence.RangeEndDate ) )
					{
						existingSchedule.Recurrence.RangeEndDate = clientResource.Recurrence.RangeEndDate;
					}

					// RepeatEvery is always copied, but hours, minutes and end time are applied
					// only when it is true; a body with RepeatEvery true, RepeatEveryHours missing
					// and RepeatEveryMinutes 30 yields 0 hours and 30 minutes.
					existingSchedule.Recurrence.RepeatEvery = clientResource.Recurrence.RepeatEvery;

					if ( existingSchedule.Recurrence.RepeatEvery )
					{
						existingSchedule.Recurrence.RepeatEveryHours = clientResource.Recurrence.RepeatEveryHours ?? 0;
						existingSchedule.Recurrence.RepeatEveryMinutes = clientResource.Recurrence.RepeatEveryMinutes ?? 0;
						if ( !String.IsNullOrEmpty( clientResource.Recurrence.RepeatEveryEndTime ) )
						{
							existingSchedule.Recurrence.RepeatEveryEndTime = clientResource.Recurrence.RepeatEveryEndTime;
						}

					}

					// A missing OccurrencesToEnd becomes 0 rather than keeping the stored count.
					existingSchedule.Recurrence.OccurrencesToEnd = clientResource.Recurrence.OccurrencesToEnd ?? 0;

					//------Save Recurrence Pattern properties------

					if ( clientResource.Recurrence.RecurrencePattern != null )
					{
						if ( clientResource.Recurrence.RecurrencePattern.Once != null )
						{
							existingSchedule.Recurrence.RecurrencePattern.Once.OnceDate = clientResource.Recurrence.RecurrencePattern.Once.OnceDate;
						}

						if ( clientResource.Recurrence.RecurrencePattern.Daily != null )
						{
							// IsDailyEveryNDays is copied as sent, and a missing day count becomes
							// 0.
							existingSchedule.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays = clientResource.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays;
							existingSchedule.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween = clientResource.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween ?? 0;
						}

						if ( clientResource.Recurrence.RecurrencePattern.Weekly != null )
						{
							// Weekly values are copied as sent, with no default for a missing
							// value.
							existingSchedule.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween = clientResource.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween;
							existingSchedule.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek = clientResource.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek;

						}

						if ( clientResource.Recurrence.RecurrencePattern.Monthly != null )
						{
							existingSchedule.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth = clientResource.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth;
							// Missing monthly day number and month intervals default to 1, so a
							// body with only IsOnSpecificDayOfMonth true means day 1 of every
							// month.
							existingSchedule.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber ?? 1;
							existingSchedule.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths ?? 1;
							existingSchedule.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition;
							existingSchedule.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek;
							existingSchedule.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths = clientResource.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths ?? 1;
						}

						if ( clientResource.Recurrence.RecurrencePattern.Yearly != null )
						{
							existingSchedule.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear = clientResource.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear;
							existingSchedule.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth = clientResource.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth;
							// Unlike the monthly defaults, a missing yearly day number becomes 0;
							// the month and relative fields are copied as sent, null included.
							existingSchedule.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber = clientResource.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber ?? 0;
							existingSchedule.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition = clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition;
							existingSchedule.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek = clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek;
							existingSchedule.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth = clientResource.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth;

						}
					}
				}
			}

			//--------------reset required items to handle any item's calculations

			string reportXml = ReportMgmtBase.GetObject(pageInfo, null).GetReportXml(scheduleJob.ScheduleInfo.ReportName, out WebReports.Api.Common.wrReportType? reportType);

			// GetReportXml returns the stored definition and reports its type through the out
			// argument; only types other than chained and dashboard are loaded into the page's
			// report, and a null XML skips the load.
			if ( reportXml != null && reportType != wrReportType.Chained && reportType != wrReportType.Dashboard )
			{
				// pageInfo holds what api.PageInfo returned, so loading here is what the export
				// type and parameter steps below read through pageInfo.Report and
				// api.PageInfo.Report.
				api.PageInfo.Report.LoadXml( reportXml, true );
				// The loaded report takes the client's ReportName, which is null or empty when the
				// body did not send one.
				api.PageInfo.Report.Name = clientResource.ReportName;				
				pageInfo.Report.GetClientSideData( true );
			}

			// Export type precedence: the client's value, then the loaded report's ExecExportType,
			// then a chained or dashboard report built from the XML; each is lowercased, so a
			// client "PDF" is stored as "pdf".
			if ( clientResource.ExportType != null )
			{
				existingSchedule.ExportType = clientResource.ExportType.ToString().ToLower();
			}
			else if ( pageInfo.Report != null )
			{
				existingSchedule.ExportType = pageInfo.Report.ExecExportType.ToString().ToLower();
			}
			else if ( reportType == wrReportType.Chained || reportType == wrReportType.Dashboard )
			{
				// Both chain and embedded XML are loaded as wrReportType.Chained.
				var rpt = pageInfo.ReportObjectFactory.LoadFromXml( reportXml, wrReportType.Chained, scheduleJob.ScheduleInfo.ReportName, true, false ) as WebReports.Api.Composite.Chained.ChainedReport;

				existingSchedule.ExportType = rpt.ExecExportType.ToString().ToLower();
			}

			// Every client parameter is checked against the loaded report's ExecParameters by Id;
			// an unknown Id or a non-prompting parameter throws the REST exception with
			// InvalidRequest, which ends the request before the caller reaches AuthCreateResource.
			if ( clientResource.Parameters != null )
			{
				// A ClientParameterValueList is filled with the active report and one
				// ClientParameterValue per client parameter, each carrying the client's Value.
				SchedulesController.ClientParameterValueList parameters = new SchedulesController.ClientParameterValueList();
				SchedulesController.ClientParameterValueReport report = new SchedulesController.ClientParameterValueReport();
				report.Name = api.PageInfo.ReportObjectFactory.Active.Name;
				report.DisplayText = api.PageInfo.ReportObjectFactory.Active.Name;
				parameters.Reports.Add(report);

				api.PageInfo.Report.CreateExecParameters();

				foreach ( var clientParameterData in clientResource.Parameters )
				{
					Parameter param = null;
					// The loop runs to the end, so if two ExecParameters share an Id the last one
					// is used.
					foreach ( WebReports.Api.Common.Parameter p in api.PageInfo.Report.ExecParameters )
					{
						if ( p.Id == clientParameterData.Id )
						{
							param = p;
						}
					}
					if ( param == null )
					{
						throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Error - Parameter " + clientParameterData.Id + " does not exist. Check that this parameter is correctly configured in Lanvalin or is referenced on the scheduled report.");
					}

					if ( !param.Prompt )
					{
						throw new LanvalinRestException( LanvalinRestExceptionId.InvalidRequest, "Error - Parameter " + param.Id + " must be prompting to be assigned a prompting value. Add Prompt Text to the parameter in the Parameter Config or via the Parameters REST endpoint." );
					}

					if( param != null)
					{
						// The ClientParameterValue starts from the report parameter's settings and
						// then takes the client's Value; it is added before the Value is set, and
						// the list holds the same object.
						ClientParameterValue clientparam = new ClientParameterValue( param );
						parameters.Values.Add( clientparam );
						clientparam.Value = clientParameterData.Value;
					}
				}
				// The client's array replaces the existing one whole, so parameters not named in
				// the request drop out of existingSchedule.Parameters.
				existingSchedule.Parameters = clientResource.Parameters;
			}
			
			// EmailResults is always overwritten when Recipients is sent; the address lists,
			// subject, body and attachment flag are copied, null included, only when it is true,
			// and otherwise keep the stored values.
			if ( clientResource.Recipients != null )
			{
				existingSchedule.Recipients.EmailResults = clientResource.Recipients.EmailResults;
				if ( existingSchedule.Recipients.EmailResults )
				{		
					existingSchedule.Recipients.ToAddresses = clientResource.Recipients.ToAddresses;
					existingSchedule.Recipients.CcAddresses = clientResource.Recipients.CcAddresses;
					existingSchedule.Recipients.BccAddresses = clientResource.Recipients.BccAddresses;
					existingSchedule.Recipients.ReplyToAddresses = clientResource.Recipients.ReplyToAddresses;
					existingSchedule.Recipients.EmailSubject = clientResource.Recipients.EmailSubject;
					existingSchedule.Recipients.EmailBody = clientResource.Recipients.EmailBody;
					existingSchedule.Recipients.AttachOutputToEmail = clientResource.Recipients.AttachOutputToEmail;
				}
			}

			// Applies the client's schedule name and password to the loaded job's ScheduleInfo.
			scheduleJob = SaveScheduleInfo( clientResource, scheduleJob );

			// The route id is set so the resource handed to AuthCreateResource names the same
			// schedule that was loaded.
			existingSchedule.Id = id;
			
			return existingSchedule;
		}

		/// <summary>
		/// Maps operator text to wrFilterOperator, accepting either the enum member name or a short
		/// code; matching is case-sensitive, so "gte" and "GreaterThanOrEqualTo" both give
		/// GreaterThanOrEqualTo, while "Gte" or null reach the default and throw.
		/// </summary>
		public static WebReports.Api.wrFilterOperator StringToFilterOperator( string filterOperator )
		{
			switch ( filterOperator )
			{
				case "EqualTo":
				case "et":
					return WebReports.Api.wrFilterOperator.EqualTo;
				case "NotEqualTo":
				case "net":
					return WebReports.Api.wrFilterOperator.NotEqualTo;
				case "LessThan":
				case "lt":
					return WebReports.Api.wrFilterOperator.LessThan;
				case "GreaterThan":
				case "gt":
					return WebReports.Api.wrFilterOperator.GreaterThan;
				case "LessThanOrEqualTo":
				case "lte":
					return WebReports.Api.wrFilterOperator.LessThanOrEqualTo;
				case "GreaterThanOrEqualTo":
				case "gte":
					return WebReports.Api.wrFilterOperator.GreaterThanOrEqualTo;
				case "StartsWith":
				case "sw":
					return WebReports.Api.wrFilterOperator.StartsWith;
				case "NotStartsWith":
				case "nsw":
					return WebReports.Api.wrFilterOperator.NotStartsWith;
				case "EndsWith":
				case "ew":
					return WebReports.Api.wrFilterOperator.EndsWith;
				case "NotEndsWith":
				case "new":
					return WebReports.Api.wrFilterOperator.NotEndsWith;
				case "Contains":
				case "ct":
					return WebReports.Api.wrFilterOperator.Contains;
				case "NotContains":
				case "nct":
					return WebReports.Api.wrFilterOperator.NotContains;
				case "Between":
				case "bt":
					return WebReports.Api.wrFilterOperator.Between;
				case "NotBetween":
				case "nbt":
					return WebReports.Api.wrFilterOperator.NotBetween;
				case "OneOf":
				case "oo":
					return WebReports.Api.wrFilterOperator.OneOf;
				case "NotOneOf":
				case "noo":
					return WebReports.Api.wrFilterOperator.NotOneOf;
				default:
					throw new Exception("Unknown filter operator from client");
			}
		}

		/// <summary>
		/// Returns the resource's parameter array as it is, null included; nothing is read from the
		/// api or id.
		/// </summary>
		protected ScheduleParameterListResource[] ScheduleParameterListGetter(WebReports.Api.Api api, string id, ScheduleResource clientResource)
		{
			return clientResource.Parameters;
		}

		/// <summary>
		/// Merges parameterList into restSchedule.Parameters by Id, and only when that array is
		/// non-null. A matching incoming entry overwrites the Value of every existing entry with
		/// the same Id, in place. An incoming Id with no match is copied into a new resource
		/// collected in ScheduleImportParamList, and null entries are skipped. For example,
		/// existing [a=1, b=2] with incoming [b=5, c=7] leaves [a=1, b=5] and puts c=7 in the local
		/// list.
		/// </summary>
		protected void ScheduleParameterListSaver(WebReports.Api.Api api, string id, ScheduleResource restSchedule, ScheduleParameterListResource[] parameterList)
		{
			IList<ScheduleParameterListResource> ScheduleImportParamList = new List<ScheduleParameterListResource>();
			ScheduleParameterListResource[] ExistingParams = restSchedule.Parameters;

			if(ExistingParams != null)
			{
				foreach ( ScheduleParameterListResource param in parameterList )
				{
					if ( param != null )
					{
						if(Array.Exists(ExistingParams, p => p.Id == param.Id))
						{
							foreach ( ScheduleParameterListResource existingParam in ExistingParams )
							{
								if ( existingParam.Id == param.Id )
								{
									existingParam.Value = param.Value;
								}
							}
						}
						else
						{
							ScheduleParameterListResource newResource = new ScheduleParameterListResource();
							newResource.Id = param.Id;
							newResource.Value = param.Value;
							ScheduleImportParamList.Add( newResource );
						}

					}
				}
			}
		}

		protected ScheduleFilterListResource[] ScheduleFilterListGetter(WebReports.Api.Api api, string id, ScheduleResource clientResource)
		{
			return clientResource.Filters;
		}

		/// <summary>
		/// Overwrites the existing filters position by position: the loop runs min(existing count,
		/// incoming count) times, with newFiltersCount and indexTracker advancing together. With 3
		/// existing and 2 incoming, filters 0 and 1 take the incoming AndFlag, text, operator and
		/// values while filter 2 is left alone; extra incoming filters are ignored, and a null list
		/// changes nothing.
		/// </summary>
		protected void ScheduleFilterListSaver( WebReports.Api.Api api, string id, ScheduleResource restSchedule, ScheduleFilterListResource[] filterList )
		{
			ScheduleFilterListResource[] ExistingFilters = restSchedule.Filters;


			int existingFiltersLength = ExistingFilters.Length;
			int newFiltersCount = 0;
			int indexTracker = 0;

			while ( (existingFiltersLength) > newFiltersCount)
			{
				// checking conditions for when one array is larger than the other
				if ( filterList == null || indexTracker >= filterList.Length )
				{
					break;
				}
				ExistingFilters[ indexTracker ].AndFlag = filterList[ indexTracker ].AndFlag;
				ExistingFilters[ indexTracker ].FilterText = filterList[ indexTracker ].FilterText;
				ExistingFilters[ indexTracker ].Operator = filterList[ indexTracker ].Operator;
				ExistingFilters[ indexTracker ].Values = filterList[ indexTracker ].Values;

				indexTracker++;
				newFiltersCount++;
			}
		}

		/// <summary>
		/// Returns the last parameter whose Id equals paramid, or null when none matches.
		/// </summary>
		protected ScheduleParameterListResource ScheduleParameterSpecificGetter(WebReports.Api.Api api, string id, string paramid, ScheduleResource clientResource)
		{
			ScheduleParameterListResource val = null;
			foreach ( var param in clientResource.Parameters )
			{
				if ( param.Id == paramid )
				{
					val = param;
				}
			}

			return val;
		}

		/// <summary>
		/// Every parameter with a matching Id takes both the new Id and Value, so this can also
		/// rename a parameter.
		/// </summary>
		protected void ScheduleParameterSpecificSaver(WebReports.Api.Api api, string id, string paramid, ScheduleResource clientResource, ScheduleParameterListResource paramData)
		{
			foreach ( var param in clientResource.Parameters )
			{
				if ( param.Id == paramid )
				{
					param.Id = paramData.Id;
					param.Value = paramData.Value;
				}
			}
		}

		/// <summary>
		/// Array.GetValue throws IndexOutOfRangeException when filterindex is outside the Filters
		/// array.
		/// </summary>
		protected ScheduleFilterListResource ScheduleFilterSpecificGetter(WebReports.Api.Api api, string id, int filterindex, ScheduleResource clientResource)
		{
			return (ScheduleFilterListResource)clientResource.Filters.GetValue(filterindex);
		}

		/// <summary>
		/// Changes the filter object held in the array in place; the array itself is not replaced.
		/// </summary>
		protected void ScheduleFilterSpecificSaver(WebReports.Api.Api api, string id, int filterindex, ScheduleResource clientResource, ScheduleFilterListResource filterData)
		{
			ScheduleFilterListResource existingFilter = (ScheduleFilterListResource)clientResource.Filters.GetValue( filterindex );
			existingFilter.AndFlag = filterData.AndFlag;
			existingFilter.FilterText = filterData.FilterText;
			existingFilter.Operator = filterData.Operator;
			existingFilter.Values = filterData.Values;
		}

		/// <summary>
		/// Writes the client's name and password onto the job's ScheduleInfo and returns the same
		/// job object. IsNullOrWhiteSpace is used here, while FunctionalSaveScheduleChanges uses
		/// IsNullOrEmpty, so a name of "   " reaches the resource but not ScheduleInfo.
		/// </summary>
		protected WebReports.Api.Scheduler.SchedulerJob SaveScheduleInfo( ScheduleResource clientResource, SchedulerJob existingJob )
		{
			var info = existingJob.ScheduleInfo;
			if ( !String.IsNullOrWhiteSpace( clientResource.ScheduleName ) )
			{
				info.ScheduleName = clientResource.ScheduleName;
			}

			if ( !String.IsNullOrWhiteSpace( clientResource.Password ) )
			{
				info.Password = clientResource.Password;
			}

			return existingJob;
		}

		/// <summary>
		/// Rebuilds a schedule resource from the job stored on its scheduler host and the report it
		/// runs, writing into sched and returning that same object. sched.Id must hold the job
		/// GUID. Nearly every field is overwritten, including Filters and Parameters, so callers
		/// that need client values must save them before calling this.
		/// </summary>
		public ScheduleResource GetScheduleDetails(WebReports.Api.Api api, ScheduleResource sched)
		{
			WebReports.Api.Common.PageInfo pageInfo = api.PageInfo;
			WebReports.Api.Scheduler.ReportScheduler reportScheduler = new WebReports.Api.Scheduler.ReportScheduler(pageInfo, false);
			WebReports.Api.Scheduler.SchedulerJob scheduleJob = new WebReports.Api.Scheduler.SchedulerJob(pageInfo);

			Guid jobId = Guid.Parse(sched.Id);
			int curJobHostIdx = reportScheduler.GetHostIdxForJob(jobId, false);
			// A negative host index means no host holds the job, reported as ResourceNotFound.
			if ( curJobHostIdx < 0 )
			{
				throw new LanvalinRestException( LanvalinRestExceptionId.ResourceNotFound, "Error - No Schedule Found for this Id." );
			}
			string resultJson = reportScheduler.GetJobInfoXml( curJobHostIdx, sched.Id );

			scheduleJob.LoadXml( resultJson, true, false );

			sched.ScheduleName = scheduleJob.ScheduleInfo.ScheduleName;
			sched.Password = scheduleJob.ScheduleInfo.Password;
			sched.ReportName = scheduleJob.ScheduleInfo.ReportName;
			// JobType text is lowercased and parsed into ScheduleApiJobType; Enum.Parse is
			// case-sensitive here, so it throws ArgumentException unless that enum has a member
			// spelled exactly that way.
			sched.JobType = ( ( ScheduleApiJobType )Enum.Parse( typeof( ScheduleApiJobType ), scheduleJob.JobInfo.JobType.ToString().ToLower() ) ).ToString();

			if ( pageInfo.Report != null )
			{
				// The page report's export type is lowercased and checked against
				// ScheduleApiExportType in the same way.
				sched.ExportType = ( ( ScheduleApiExportType )Enum.Parse( typeof( ScheduleApiExportType ), pageInfo.Report.ExecExportType.ToString().ToLower() ) ).ToString();
			}

			if ( scheduleJob.chainedReport != null )
			{
				// A chained report's export type replaces the one above, and it keeps its enum
				// casing instead of being lowercased.
				sched.ExportType = scheduleJob.chainedReport.ExecExportType.ToString();
			}

			// A schedule counts as an archive only when it is not an execution cache and the job
			// type is exactly "DiskJob".
			sched.IsArchive = !scheduleJob.ScheduleInfo.IsExecutionCache && scheduleJob.JobInfo.Type == "DiskJob";
			sched.Recurrence = new ScheduleRecurrence();
			sched.Recurrence.IsImmediate = scheduleJob.ScheduleInfo.IsImmediate;

			sched.Recurrence.RecurrenceType = scheduleJob.ScheduleInfo.RecurrencePattern.ToString();
			sched.Recurrence.RecurrenceRange = scheduleJob.ScheduleInfo.RecurrenceRange.ToString();
			// Times use "HH:mm" and dates "yyyy-MM-dd" in the invariant culture, for example 14:05
			// and 2024-03-01, which is the text the merge copies back unchanged.
			sched.Recurrence.ScheduleTime = scheduleJob.ScheduleInfo.ScheduleTime.ToString("HH:mm", pageInfo.InvariantCulture);

			sched.Recurrence.RepeatEvery = scheduleJob.ScheduleInfo.RepeatEvery;
			sched.Recurrence.RepeatEveryHours = scheduleJob.ScheduleInfo.RepeatEveryHours;
			sched.Recurrence.RepeatEveryMinutes = scheduleJob.ScheduleInfo.RepeatEveryMinutes;
			sched.Recurrence.RepeatEveryEndTime = scheduleJob.ScheduleInfo.RepeatEveryEndTime.ToString("HH:mm", pageInfo.InvariantCulture);
			sched.Recurrence.RangeStartDate = scheduleJob.ScheduleInfo.RangeStartDate.ToString("yyyy-MM-dd", pageInfo.InvariantCulture);
			sched.Recurrence.RangeEndDate = scheduleJob.ScheduleInfo.RangeEndDate.ToString("yyyy-MM-dd", pageInfo.InvariantCulture);
			sched.Recurrence.OccurrencesToEnd = scheduleJob.ScheduleInfo.RangeNOccurences;
			
			// Recurrence Type Section
			sched.Recurrence.RecurrencePattern = new ScheduleRecurrencePattern();

			// ScheduleInfo is cast to the subtype matching its pattern, and only that subsection
			// of RecurrencePattern is created; any other pattern value leaves every subsection
			// null.
			var patternType = scheduleJob.ScheduleInfo.RecurrencePattern;
			switch (patternType)
			{
				case ReportScheduleInfo.RecurrencePatternType.RunOnce:
					sched.Recurrence.RecurrencePattern.Once = new Once();
					ReportScheduleInfoOnce once = (ReportScheduleInfoOnce)scheduleJob.ScheduleInfo;

					sched.Recurrence.RecurrencePattern.Once.OnceDate = once.OnceSpecificDate.ToString("yyyy-MM-dd", pageInfo.InvariantCulture);
					break;

				case ReportScheduleInfo.RecurrencePatternType.Daily:
					sched.Recurrence.RecurrencePattern.Daily = new Daily();
					ReportScheduleInfoDaily daily = (ReportScheduleInfoDaily)scheduleJob.ScheduleInfo;

					// A day count of zero or less means every weekday; for example EveryNDays 3
					// gives IsDailyEveryNDays true with 3 days between, and 0 gives IsEveryWeekday
					// true.
					sched.Recurrence.RecurrencePattern.Daily.IsEveryWeekday = daily.EveryNDays <= 0;
					sched.Recurrence.RecurrencePattern.Daily.IsDailyEveryNDays = daily.EveryNDays > 0;
					sched.Recurrence.RecurrencePattern.Daily.DailyNumberOfDaysBetween = daily.EveryNDays;
					break;

				case ReportScheduleInfo.RecurrencePatternType.Weekly:
					sched.Recurrence.RecurrencePattern.Weekly = new Weekly();
					ReportScheduleInfoWeekly weekly = (ReportScheduleInfoWeekly)scheduleJob.ScheduleInfo;

					sched.Recurrence.RecurrencePattern.Weekly.WeeklyDaysOfWeek = weekly.IsDayOfWeek;
					sched.Recurrence.RecurrencePattern.Weekly.WeeklyNumberOfWeeksBetween = weekly.EveryNWeeks;
					break;

				case ReportScheduleInfo.RecurrencePatternType.Monthly:
					sched.Recurrence.RecurrencePattern.Monthly = new Monthly();
					ReportScheduleInfoMonthly monthly = (ReportScheduleInfoMonthly)scheduleJob.ScheduleInfo;

					// A positive SpecificDayOfMonth selects the specific-day form; the relative
					// week, day and month interval are still copied, so both forms are always
					// present.
					sched.Recurrence.RecurrencePattern.Monthly.IsOnSpecificDayOfMonth = monthly.SpecificDayOfMonth > 0;
					sched.Recurrence.RecurrencePattern.Monthly.MonthlySpecificDayNumber = monthly.SpecificDayOfMonth;
					sched.Recurrence.RecurrencePattern.Monthly.MonthlySpecificEveryNMonths = monthly.SpecificEveryNMonths;
					sched.Recurrence.RecurrencePattern.Monthly.MonthlyDayPosition = monthly.RelativeWeekOfMonth.ToString();
					sched.Recurrence.RecurrencePattern.Monthly.MonthlyDayOfWeek = monthly.RelativeDayOfWeek.ToString();
					sched.Recurrence.RecurrencePattern.Monthly.MonthlyRelativeEveryNMonths = monthly.RelativeEveryNMonths;
					break;

				case ReportScheduleInfo.RecurrencePatternType.Yearly:
					sched.Recurrence.RecurrencePattern.Yearly = new Yearly();
					ReportScheduleInfoYearly yearly = (ReportScheduleInfoYearly)scheduleJob.ScheduleInfo;

					// The yearly form uses the same test: a positive SpecificDayOfMonth marks a
					// specific day of the year.
					sched.Recurrence.RecurrencePattern.Yearly.IsOnSpecificDayOfYear = yearly.SpecificDayOfMonth > 0;
					// months by name, as the save takes them (MonthToMonthNumber): a number came back as January
					sched.Recurrence.RecurrencePattern.Yearly.YearlySpecificMonth = pageInfo.InvariantCulture.DateTimeFormat.GetMonthName(yearly.SpecificMonthOfYear);
					sched.Recurrence.RecurrencePattern.Yearly.YearlySpecificDayNumber = yearly.SpecificDayOfMonth;
					sched.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayPosition = yearly.RelativeWeekOfMonth.ToString();
					sched.Recurrence.RecurrencePattern.Yearly.YearlyRelativeDayOfWeek = yearly.RelativeDayOfWeek.ToString();
					// GetMonthName takes a 1-based month number, so 3 comes back as "March".
					sched.Recurrence.RecurrencePattern.Yearly.YearlyRelativeMonth = pageInfo.InvariantCulture.DateTimeFormat.GetMonthName(yearly.RelativeMonthOfYear);
					break;
			}

			if ( api.PageInfo.Report != null )
			{ 
				// One filter resource is built per report filter, in report order.
				ScheduleFilterListResource [] filterList = new ScheduleFilterListResource [ api.PageInfo.Report.Filters.Count ];
				for ( int i = 0 ; i < api.PageInfo.Report.Filters.Count ; i++ )
				{
					ScheduleFilterListResource resource = new ScheduleFilterListResource();
					Filter currentFilter = api.PageInfo.Report.Filters [ i ];
					resource.FilterText = currentFilter.FilterText;
					resource.Operator = currentFilter.Operator.ToString();
					resource.AndFlag = currentFilter.AndFlag;
					// ValueStr is split on "|~|", keeping empty parts: "A|~|B" gives ["A", "B"],
					// and an empty ValueStr gives one empty string.
					resource.Values = currentFilter.ValueStr.Split( new string [] { "|~|" }, StringSplitOptions.None );

					filterList [ i ] = resource;
				}
				sched.Filters = filterList;
				// Filters and FiltersArray refer to the same array; when there is no report,
				// Filters becomes empty and FiltersArray is left as it was.
				sched.FiltersArray = sched.Filters;
			}
			else
			{
				sched.Filters = new ScheduleFilterListResource[ 0 ];
			}

			string reportXml = ReportMgmtBase.GetObject( pageInfo, null ).GetReportXml( scheduleJob.ScheduleInfo.ReportName, out WebReports.Api.Common.wrReportType? reportType );

			// An ExpressView definition is converted into an advanced report with the options
			// below and then loaded through ReportObjectFactory; the parameter block below is
			// skipped for this type, so Parameters ends up empty.
			if ( reportType == wrReportType.ExpressView )
			{
				ExpressView expressView = ExpressView.Deserialize( reportXml );
				ExpressViewConverterOptions exOptions = new ExpressViewConverterOptions() {
					IncludeAllAggTypes = false,
					IncludePageHeader = true,
					IncludeTotalsText = true,
					FlattenGroups = false,
					IncludeColumnHeaderText = true,
					PadSectionsWithBlankRows = true,
					UseGroupColors = false
				};

				ExpressViewConverter.ConvertToAdvancedReport( pageInfo, expressView, exOptions, true );
				pageInfo.ReportObjectFactory.LoadFromXml( reportXml, reportType, scheduleJob.ScheduleInfo.ReportName, false, false );
			}
			// Other report types are reloaded, their exec parameters rebuilt and then updated with
			// the job's stored values before they are exported.
			if ( api.PageInfo.Report != null && reportXml != null && reportType != wrReportType.ExpressView )
			{
				api.PageInfo.Report.LoadXml( reportXml, true );
				api.PageInfo.Report.CreateExecParameters();
				scheduleJob.UpdateExecParameterValues();
				List<ScheduleParameterListResource> parameterList = new List<ScheduleParameterListResource>();
				for ( int counter = 0 ; counter < api.PageInfo.Report.ExecParameters.Count ; counter++ )
				{
					ScheduleParameterListResource parameter = new ScheduleParameterListResource();
					WebReports.Api.Common.Parameter currentParameter = api.PageInfo.Report.ExecParameters.ToList().ToArray()[ counter ];
					// Only prompting parameters are returned, and "pageNumber" is left out, so a
					// report with prompting pageNumber and Region yields just Region.
					if ( currentParameter.Id != "pageNumber" && currentParameter.Prompt )
					{
						parameter.Id = currentParameter.Id;
						parameter.Value = currentParameter.Value;
						parameterList.Add( parameter );
					}
				}
				sched.Parameters = parameterList.ToArray();
			}
			else
			{
				sched.Parameters = new ScheduleParameterListResource[ 0 ];
			}

			sched.Batch = new ScheduleBatchInfo();
			// AttachReportToEmail mirrors IsResultsOptionEmail, the same flag reported below as
			// Recipients.EmailResults.
			sched.Batch.AttachReportToEmail = scheduleJob.ScheduleInfo.IsResultsOptionEmail;
			// Each address list is copied into a new array of the same length, so an empty list
			// comes back as an empty array rather than null.
			string [] toBatchList = new string[ scheduleJob.ScheduleInfo.BatchEmailToList.Count ];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.BatchEmailToList.Count ; i++ )
			{
				toBatchList.SetValue( scheduleJob.ScheduleInfo.BatchEmailToList [ i ], i );
			}
			sched.Batch.ToAddresses = toBatchList;
			string [] ccBatchList = new string[ scheduleJob.ScheduleInfo.BatchEmailCcList.Count ];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.BatchEmailCcList.Count ; i++ )
			{
				ccBatchList.SetValue( scheduleJob.ScheduleInfo.BatchEmailCcList [ i ], i );
			}
			sched.Batch.CcAddresses = ccBatchList;

			sched.Batch.BatchEmailEntityCategory = scheduleJob.ScheduleInfo.BatchCategory;
			sched.Batch.BatchEmailEntity = scheduleJob.ScheduleInfo.BatchEntity;
			sched.Batch.BatchEmailField = scheduleJob.ScheduleInfo.BatchField;

			sched.Recipients = new ScheduleRecipientInfo ();
			sched.Recipients.EmailResults = scheduleJob.ScheduleInfo.IsResultsOptionEmail;

			// The attachment flag comes from IncludeReportAttachment, separate from the batch flag
			// above.
			sched.Recipients.AttachOutputToEmail = scheduleJob.ScheduleInfo.IncludeReportAttachment;

			string[] toList = new string[scheduleJob.ScheduleInfo.EmailToList.Count];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.EmailToList.Count ; i++ )
			{
				toList.SetValue( scheduleJob.ScheduleInfo.EmailToList[ i ], i );
			}
			sched.Recipients.ToAddresses = toList;

			string[] ccList = new string[scheduleJob.ScheduleInfo.EmailCcList.Count];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.EmailCcList.Count ; i++ )
			{
				ccList.SetValue( scheduleJob.ScheduleInfo.EmailCcList[ i ], i );
			}
			sched.Recipients.CcAddresses = ccList;

			string[] bccList = new string[scheduleJob.ScheduleInfo.EmailBccList.Count];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.EmailBccList.Count ; i++ )
			{
				bccList.SetValue( scheduleJob.ScheduleInfo.EmailBccList[ i ], i );
			}
			sched.Recipients.BccAddresses = bccList;

			string[] replyToList = new string[scheduleJob.ScheduleInfo.EmailReplyToList.Count];
			for ( int i = 0 ; i < scheduleJob.ScheduleInfo.EmailReplyToList.Count ; i++ )
			{
				replyToList.SetValue( scheduleJob.ScheduleInfo.EmailReplyToList[ i ], i );
			}
			sched.Recipients.ReplyToAddresses = replyToList;

			sched.Recipients.EmailSubject = scheduleJob.ScheduleInfo.EmailSubject;
			sched.Recipients.EmailBody = scheduleJob.ScheduleInfo.EmailBody;

			// Status is the enum name of the job's status as held in JobInfo.
			sched.Status = scheduleJob.JobInfo.Status.ToString();

			return sched;
		}

	

		/// <summary>
		/// Builds a scheduler on the api's PageInfo and calls Flush on it; the sid action
		/// authorizes through AuthCreateSaveApi before calling this.
		/// </summary>
		public void AuthFlushSchedules(WebReports.Api.Api api)
		{
			WebReports.Api.Scheduler.ReportScheduler reportScheduler = new WebReports.Api.Scheduler.ReportScheduler(api.PageInfo, false);
			reportScheduler.Flush();
		}

		/// <summary>
		/// Returns seAccessor typed as a collection accessor of JobInfo to list items, which is the
		/// form the list actions call.
		/// </summary>
		private PrimaryResourceCollectionAccessor<WebReports.Api.Scheduler.JobInfo, IList<ScheduleListItemResource>, ScheduleResource> scheduleListAccessor
		{
			get { return seAccessor; }
		}

		/// <summary>
		/// Rewinds the request body to the start, since model binding may already have read it, and
		/// reads it as UTF-8 with every Environment.NewLine removed. Disposing the StreamReader
		/// also closes the input stream, so the body can be read this way once per request.
		/// </summary>
		private string ReadRequestBody()
		{
			HttpContext.Request.InputStream.Position = 0;
			using ( StreamReader reader = new StreamReader( HttpContext.Request.InputStream, Encoding.UTF8 ) )
			{
				return reader.ReadToEnd().Replace( Environment.NewLine, String.Empty );
			}
		}

		[ActionName( "SchedulesHandler" )]
		[HttpGet]
		public ActionResult ListSchedules( string sid )
		{
			// The null is cast to Func<JobInfo, bool, bool> to pick that AuthListResources
			// overload.
			IList<ScheduleListItemResource> schedules = scheduleListAccessor.AuthListResources( sid, ( Func<WebReports.Api.Scheduler.JobInfo, bool, bool> )null );
			RESTResponse.IndicateOk();
			return ControllerHelper.GetReturnData( schedules );
		}

		[ActionName( "SchedulesHandler_Batch" )]
		[HttpGet]
		public IList<ScheduleListItemResource> ListSchedules( WebReports.Api.Api api )
		{
			IList<ScheduleListItemResource> schedules = scheduleListAccessor.AuthListResources( api, ( Func<WebReports.Api.Scheduler.JobInfo, bool, bool> )null );
			RESTResponse.IndicateOk();
			return schedules;
		}

		[ActionName( "SchedulesHandler" )]
		[HttpPost]
		public ActionResult CreateSchedule( string sid, ScheduleResource restSchedule )
		{
			// When filters were bound, the raw body is parsed again through
			// ScheduleConverterDeserialize and FiltersArray is taken from that parse instead of
			// from model binding.
			if ( restSchedule.Filters != null )
			{
				ScheduleResource parsedSchedule = JsonConvert.DeserializeObject<ScheduleResource>( ReadRequestBody(), new ScheduleConverterDeserialize() );
				restSchedule.FiltersArray = parsedSchedule.FiltersArray;
			}
			restSchedule = seAccessor.AuthCreateResource( sid, restSchedule );
			// The response is marked Created with the new id, and the schedule is then read back
			// through GetScheduleDetails, so the body shows the stored job rather than the posted
			// one.
			RESTResponse.IndicateCreated( ServiceName, new[] { restSchedule.Id } );
			restSchedule = GetScheduleDetails( AuthCreateSaveApi( sid ), restSchedule );
			return ControllerHelper.GetReturnData( restSchedule );
		}

		[ActionName( "SchedulesHandler_Batch" )]
		[HttpPost]
		public ScheduleResource CreateSchedule( WebReports.Api.Api api, ScheduleResource restSchedule )
		{
			restSchedule = seAccessor.AuthCreateResource( api, restSchedule, true );
			RESTResponse.IndicateCreated( ServiceName, new[] { restSchedule.Id } );
			restSchedule = GetScheduleDetails( api, restSchedule );
			return restSchedule;
		}

		[ActionName( "SchedulesHandlerFlush" )]
		[HttpPost]
		public ActionResult FlushSchedules( string sid )
		{
			// Authorizes, flushes, then answers with the schedule list read after the flush.
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			AuthFlushSchedules( api );
			return ControllerHelper.GetReturnData( scheduleListAccessor.AuthListResources( sid, ( Func<WebReports.Api.Scheduler.JobInfo, bool, bool> )null ) );
		}

		[ActionName( "SchedulesHandlerFlush_Batch" )]
		[HttpPost]
		public IList<ScheduleListItemResource> FlushSchedules( WebReports.Api.Api api )
		{
			AuthFlushSchedules( api );
			return scheduleListAccessor.AuthListResources( api, ( Func<WebReports.Api.Scheduler.JobInfo, bool, bool> )null );
		}

		[ActionName( "SchedulesHandlerID" )]
		[HttpGet]
		public ActionResult GetSchedule( string sid, string id )
		{
			// The stored resource supplies the Id that GetScheduleDetails needs to find the job.
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			RESTResponse.IndicateOk();
			return ControllerHelper.GetReturnData( schedule );
		}

		[ActionName( "SchedulesHandlerID_Batch" )]
		[HttpGet]
		public ScheduleResource GetSchedule( WebReports.Api.Api api, string id )
		{
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( api, id );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			RESTResponse.IndicateOk();
			return schedule;
		}

		[ActionName( "SchedulesHandlerID" )]
		[AcceptVerbs( "PATCH" )]
		public ActionResult PatchSchedule( string sid, string id, ScheduleResource restSchedule )
		{
			// Order matters: authorize, load the stored resource, expand it with
			// GetScheduleDetails, fold in filters, merge the body, then save. Expanding first is
			// what gives the merge a complete resource to fall back on for every field the body
			// leaves empty.
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			ScheduleResource existingSchedule = GetScheduleDetails( api, storedSchedule );
			if ( restSchedule.Filters != null )
			{
				ScheduleResource parsedSchedule = JsonConvert.DeserializeObject<ScheduleResource>( ReadRequestBody(), new ScheduleConverterDeserialize() );
				restSchedule.FiltersArray = parsedSchedule.FiltersArray;
				// The merge step never touches filters, so this is where a PATCH replaces them:
				// Filters with the bound list and FiltersArray with the converter's parse.
				existingSchedule.Filters = restSchedule.Filters;
				existingSchedule.FiltersArray = parsedSchedule.FiltersArray;
			}
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, restSchedule );
			// The merged schedule is saved through AuthCreateResource rather than
			// AuthSaveResource.
			seAccessor.AuthCreateResource( sid, savedSchedule );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerID_Batch" )]
		[AcceptVerbs( "PATCH" )]
		public ScheduleResource PatchSchedule( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			// Same flow as the sid PATCH, with the caller supplying the Api.
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( api, id );
			ScheduleResource existingSchedule = GetScheduleDetails( api, storedSchedule );
			if ( restSchedule.Filters != null )
			{
				ScheduleResource parsedSchedule = JsonConvert.DeserializeObject<ScheduleResource>( ReadRequestBody(), new ScheduleConverterDeserialize() );
				restSchedule.FiltersArray = parsedSchedule.FiltersArray;
				existingSchedule.Filters = restSchedule.Filters;
				existingSchedule.FiltersArray = parsedSchedule.FiltersArray;
			}
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, restSchedule );
			seAccessor.AuthCreateResource( api, savedSchedule, true );
			return null;
		}

		[ActionName( "SchedulesHandlerID" )]
		[HttpPut]
		public ActionResult UpdateSchedule( string sid, string id, ScheduleResource restSchedule )
		{
			// PUT hands the client body straight to AuthSaveResource with no merge, so fields
			// omitted by the client are not filled from the stored schedule here.
			seAccessor.AuthSaveResource( sid, id, restSchedule, true );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerID_Batch" )]
		[HttpPut]
		public ScheduleResource UpdateSchedule( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			seAccessor.AuthSaveResource( api, id, restSchedule, true );
			return null;
		}

		[ActionName( "SchedulesHandlerID" )]
		[HttpDelete]
		public ActionResult DeleteSchedule( string sid, string id )
		{
			// The id is passed to the accessor as it is; the answer is 204 No Content.
			seAccessor.AuthDeleteResource( sid, id );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerID_Batch" )]
		[HttpDelete]
		public ActionResult DeleteSchedule( WebReports.Api.Api api, string id )
		{
			seAccessor.AuthDeleteResource( api, id );
			RESTResponse.IndicateNoContent();
			return null;
		}

		[ActionName( "SchedulesHandlerIDParameters" )]
		[HttpGet]
		public ActionResult GetScheduleParameters( string sid, string id )
		{
			// The parameters returned are the ones GetScheduleDetails rebuilt from the report's
			// prompting exec parameters with the job's stored values.
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			ScheduleParameterListGetter( api, id, schedule );
			RESTResponse.IndicateOk();
			return ControllerHelper.GetReturnData( schedule.Parameters );
		}

		[ActionName( "SchedulesHandlerIDParameters_Batch" )]
		[HttpGet]
		public ScheduleParameterListResource[] GetScheduleParameters( WebReports.Api.Api api, string id )
		{
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( api, id );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			ScheduleParameterListGetter( api, id, schedule );
			RESTResponse.IndicateOk();
			return schedule.Parameters;
		}

		[ActionName( "SchedulesHandlerIDParameters" )]
		[AcceptVerbs( "PATCH" )]
		public ActionResult PatchScheduleParameters( string sid, string id, ScheduleParameterListResource[] parameterList )
		{
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			ScheduleResource existingSchedule = GetScheduleDetails( api, storedSchedule );
			// The body is expected to be a bare JSON array, so it is wrapped as an object before
			// parsing: [{"Id":"Region","Value":"West"}] becomes { "Parameters":
			// [{"Id":"Region","Value":"West"}]}.
			string requestBody = "{ \"Parameters\": " + ReadRequestBody() + "}";
			ScheduleResource parsedSchedule = JsonConvert.DeserializeObject<ScheduleResource>( requestBody, new ScheduleConverterDeserialize() );
			existingSchedule.Parameters = parsedSchedule.Parameters;
			// storedSchedule is passed as the client resource, so the merge draws its overlay
			// values from the stored copy.
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, storedSchedule );
			seAccessor.AuthCreateResource( sid, savedSchedule );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerIDParameters_Batch" )]
		[AcceptVerbs( "PATCH" )]
		public ScheduleResource PatchScheduleParameters( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			// GetScheduleDetails writes into and returns restSchedule itself, overwriting its
			// Parameters, so the client's array is kept here and put back afterwards;
			// restSchedule.Id must already hold the job GUID because the route id is not copied
			// onto it.
			ScheduleParameterListResource[] parameters = restSchedule.Parameters;
			ScheduleResource existingSchedule = GetScheduleDetails( api, restSchedule );
			existingSchedule.Parameters = parameters;
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, restSchedule );
			seAccessor.AuthCreateResource( api, savedSchedule, true );
			return null;
		}

		[ActionName( "SchedulesHandlerIDParameters" )]
		[HttpPut]
		public ActionResult UpdateScheduleParameters( string sid, string id, ScheduleResource restSchedule )
		{
			// Only authorizes; the body is then saved whole through AuthSaveResource.
			AuthCreateSaveApi( sid );
			seAccessor.AuthSaveResource( sid, id, restSchedule, true );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerIDParameters_Batch" )]
		[HttpPut]
		public ScheduleResource UpdateScheduleParameters( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			seAccessor.AuthSaveResource( api, id, restSchedule, true );
			return null;
		}

		[ActionName( "SchedulesHandlerIDFilters" )]
		[HttpGet]
		public ActionResult GetScheduleFilters( string sid, string id )
		{
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			ScheduleFilterListGetter( api, id, schedule );
			RESTResponse.IndicateOk();
			return ControllerHelper.GetReturnData( schedule.Filters );
		}

		[ActionName( "SchedulesHandlerIDFilters_Batch" )]
		[HttpGet]
		public ScheduleFilterListResource[] GetScheduleFilters( WebReports.Api.Api api, string id )
		{
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( api, id );
			ScheduleResource schedule = GetScheduleDetails( api, storedSchedule );
			ScheduleFilterListGetter( api, id, schedule );
			RESTResponse.IndicateOk();
			return schedule.Filters;
		}

		[ActionName( "SchedulesHandlerIDFilters" )]
		[AcceptVerbs( "PATCH" )]
		public ActionResult PatchScheduleFilters( string sid, string id, ScheduleResource filterList )
		{
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			ScheduleResource existingSchedule = GetScheduleDetails( api, storedSchedule );
			// Same wrapping as the parameter PATCH: a bare filter array becomes { "Filters": [...]
			// } so the converter can build FiltersArray.
			string requestBody = "{ \"Filters\": " + ReadRequestBody() + "}";
			ScheduleResource parsedSchedule = JsonConvert.DeserializeObject<ScheduleResource>( requestBody, new ScheduleConverterDeserialize() );
			filterList.FiltersArray = parsedSchedule.FiltersArray;
			// Only FiltersArray is taken from the body; existingSchedule.Filters stays as
			// GetScheduleDetails built it from the report.
			existingSchedule.FiltersArray = parsedSchedule.FiltersArray;
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, storedSchedule );
			seAccessor.AuthCreateResource( sid, savedSchedule );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerIDFilters_Batch" )]
		[AcceptVerbs( "PATCH" )]
		public ScheduleResource PatchScheduleFilters( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			// Both filter arrays are kept before GetScheduleDetails overwrites them on the same
			// object, then written back.
			ScheduleFilterListResource[] filters = restSchedule.Filters;
			ScheduleFilterListResource[] filtersArray = restSchedule.FiltersArray;
			ScheduleResource existingSchedule = GetScheduleDetails( api, restSchedule );
			existingSchedule.Filters = filters;
			existingSchedule.FiltersArray = filtersArray;
			ScheduleResource savedSchedule = FunctionalSaveScheduleChanges( api, id, existingSchedule, restSchedule );
			seAccessor.AuthCreateResource( api, savedSchedule, true );
			return null;
		}

		[ActionName( "SchedulesHandlerIDFilters" )]
		[HttpPut]
		public ActionResult UpdateScheduleFilters( string sid, string id, ScheduleFilterListResource[] filterList )
		{
			WebReports.Api.Api api = AuthCreateSaveApi( sid );
			ScheduleResource storedSchedule = seAccessor.AuthGetResource( sid, id );
			// The stored filters are overwritten position by position by ScheduleFilterListSaver,
			// and the stored resource is then saved, so incoming filters beyond the stored count
			// are dropped.
			ScheduleFilterListSaver( api, id, storedSchedule, filterList );
			seAccessor.AuthSaveResource( sid, id, storedSchedule, true );
			return RESTResponse.IndicateNoContent();
		}

		[ActionName( "SchedulesHandlerIDFilters_Batch" )]
		[HttpPut]
		public ScheduleResource UpdateScheduleFilters( WebReports.Api.Api api, string id, ScheduleResource restSchedule )
		{
			// The batch PUT saves the client resource whole, without the positional filter merge
			// used by the sid version.
			seAccessor.AuthSaveResource( api, id, restSchedule, true );
			return null;
		}

		/// <summary>
		/// One accessor per controller instance, used by every action; scheduleListAccessor returns
		/// this same object.
		/// </summary>
		private ScheduleAccessor seAccessor = new ScheduleAccessor() { CreateNoCheckId = true };

		/// <summary>
		/// Passed to RESTResponse.IndicateCreated together with the new schedule id.
		/// </summary>
		public static string ServiceName = "Schedules";

		/// <summary>
		/// Holds all the report data for a particular scheduled report. 
		/// </summary>
		public class ScheduleReportFinishPackage
		{
			/// <summary>
			/// Public fields with no behavior; the parameters, filters and compositeFilters fields
			/// use the nested client value types declared below.
			/// </summary>
			public string reportData;
			public WebReports.Api.Common.wrReportType reportType;
			public string reportName;
			public string jobId;
			public int hostIdx;


			//Batch Email
			public bool isBatchReport;
			public bool isBatchFullExecutions;
			public string batchCategory;
			public string batchEntity;
			public string batchField;
			public string batchEmailTo;
			public string batchEmailCc;


			//------
			//schedule details


			/// <summary>
			/// Name of the schedule
			/// </summary>
			public string scheduleName;

			/// <summary>
			/// Export type to save the scheduled report as
			/// </summary>
			public string exportType;

			/// <summary>
			/// Password for the exported file, if any
			/// </summary>
			public string password;


			//Recurrence Settings
			public DateTime scheduleTime;

			public string recurrencePattern; //once, daily, etc....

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

			//Parameter List
			public SchedulesController.ClientParameterValueList parameters;

			//Filter List
			public ClientReportFilters filters;

			public ClientFilterValueList compositeFilters;

			//Email Tab
			public string emailTo;

			public string emailCc;

			public string emailBcc;

			public string emailReplyTo;

			public string emailToData;

			public string emailCcData;

			public string emailBccData;

			public string emailReplyToData;

			public string emailSubject;

			public string emailBody;

			public bool isEmailOutput;

			public bool isIncludeReportAttachment;

			public bool isExecutionCache;

			public string cacheVisibility;

			public bool isExecutionEtl;

			/// <summary>
			/// ETL control name
			/// </summary>
			public string etlName;
		}

		public class ClientParameterValueList
		{
			/// <summary>
			/// Each value keeps its own Reports list; the Reports property combines them.
			/// </summary>
			public List<ClientParameterValue> Values = new List<ClientParameterValue>();

			/// <summary>
			/// Builds a new list on every read, keeping the first report seen for each Id in order:
			/// values with reports {1, 2} and {2, 3} give [1, 2, 3], with report 2 taken from the
			/// first value. Adding to the returned list does not change Values.
			/// </summary>
			public List<ClientParameterValueReport> Reports
			{
				get
				{
					List<ClientParameterValueReport> reports = new List<ClientParameterValueReport>();


					foreach ( var value in Values )
					{
						foreach ( var report in value.Reports )
						{
							if ( !reports.Exists( r => r.Id == report.Id ) )
							{
								reports.Add( report );
							}
						}
					}

					return reports;
				}
			}

			/// <summary>
			/// Creates one Parameter per value, named by value.Name, with the stored int DataType
			/// cast back to WebReports.Api.DataType and IsEnabled, DisplayDataType and DisplayValue
			/// carried over; the pageInfo argument is not read.
			/// </summary>
			public ParameterCollection Save(PageInfo pageInfo)
			{
				ParameterCollection parameters = new ParameterCollection();

				foreach ( var value in Values )
				{
					parameters.AddOrReplace( new Parameter(value.Name, value.Value, false, false, value.DisplayValue) { IsEnabled = value.isEnabled, DisplayDataType = value.DisplayDataType, DataType = (WebReports.Api.DataType)value.DataType } );
				}

				return parameters;
			}

			/// <summary>
			/// Copies Value and DisplayValue onto the SetupData parameter with the same name; names
			/// with no matching parameter are skipped.
			/// </summary>
			public void UpdateParameterValues(PageInfo pageInfo)
			{
				foreach ( ClientParameterValue val in Values )
				{
					var parameter = pageInfo.SetupData.Parameters.GetItem( val.Name, true );
					if( parameter != null)
					{
						parameter.DisplayValue = val.DisplayValue;
						parameter.Value = val.Value;
					}
				}
			}
		}

		public class ClientParameterValueReport
		{
			/// <summary>
			/// Reports are matched by this Id when the lists above remove duplicates.
			/// </summary>
			public int Id;

			public string Name;

			public string DisplayText;
		}

		public class ClientParameterValue
		{
			public int Id;
			public string Name;
			public string Description;
			public int DataType;
			public int DisplayDataType;
			public string StoredProcParams;
			public List<string> DependentParameters;
			public string Value;
			public string DisplayValue;

			public List<ReportFilterCollection.EditCtrlValue> MappedValues;

			public bool ShowDropdown;
			public string DropdownSqlStmt = "";


			/// <summary>
			/// Defaults to enabled; the Parameter constructor below replaces it with the
			/// parameter's IsEnabled.
			/// </summary>
			public bool isEnabled = true;

			public List<ClientParameterValueReport> Reports = new List<ClientParameterValueReport>();
			public bool IsAssignedValue = true;

			
			public ClientParameterValue()
			{
			}

			/// <summary>
			/// Id comes from Utilities.GetGuidInt on each construction rather than from the
			/// Parameter, whose Id is stored in Name. Value takes the culture-invariant form of the
			/// parameter's value.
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
		}

		public class ClientFilterValueList
		{
			/// <summary>
			/// Each value keeps its own Reports list; the Reports property combines them.
			/// </summary>
			public List<ClientFilterValue> Values = new List<ClientFilterValue>();

			/// <summary>
			/// Same combining as the parameter list: a new list per read, one entry per report Id,
			/// first occurrence kept.
			/// </summary>
			public List<ClientFilterValueReport> Reports
			{
				get
				{
					List<ClientFilterValueReport> reports = new List<ClientFilterValueReport>();


					foreach ( var value in Values )
					{
						foreach ( var report in value.Reports )
						{
							if ( !reports.Exists( r => r.Id == report.Id ) )
							{
								reports.Add( report );
							}
						}
					}

					return reports;
				}
			}

			/// <summary>
			/// Builds one Filter per value and adds it to a new ReportFilterCollection on the same
			/// pageInfo. Operator text goes through StringToFilterOperator, so an unknown operator
			/// throws, and each value's Values list must be non-null for its loop.
			/// </summary>
			public ReportFilterCollection Save(PageInfo pageInfo)
			{
				ReportFilterCollection filters = new ReportFilterCollection( pageInfo );

				foreach ( var value in Values )
				{
					var filter = new Filter( pageInfo, value.DataType );
					filter.FilterText = value.Name;
					filter.Id = value.Id;
					filter.ReportFilterIndex = value.ReportFilterIndex;

					// A filter tied to exactly one report records that report's Id as its parent;
					// with none or several, for example reports 4 and 7, it gets -1.
					filter.ParentReportIndex = value.Reports.Count == 1 ? value.Reports[0].Id : -1;
					filter.Operator = SchedulesController.StringToFilterOperator( value.Operator );
					foreach (string sValue in value.Values)
					{
						filter.AddValue(sValue);
					}

					filters.Add(filter);
				}

				return filters;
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
			/// <summary>
			/// -1 is the default when no report filter index is given.
			/// </summary>
			public int ReportFilterIndex = -1;
		}

		public class ClientReportFilters
		{
			/// <summary>
			/// Both fields hold grid HTML that Save parses row by row into report and group
			/// filters.
			/// </summary>
			public string FilterGridInfo;
			public string GroupFilterGridHtml;


			/// <summary>
			/// Runs Save first, which replaces pageInfo.Report.Filters, then converts each
			/// resulting filter through SerializableFilter into the client form.
			/// </summary>
			public List<ClientSerializableFilter> SaveToSerializableFilters( PageInfo pageInfo )
			{
				Save( pageInfo );

				List<ClientSerializableFilter> reportFilters = new List<ClientSerializableFilter>();
				foreach ( Filter filter in pageInfo.Report.Filters )
				{
					reportFilters.Add( ClientSerializableFilter.Load( new SerializableFilter( filter ) ) );
				}

				return reportFilters;
			}

			/// <summary>
			/// Rebuilds the filters of pageInfo.Report from the grid HTML, or, when
			/// combineSavedAndClientFilters is true, replaces them with the report's ExecFilters
			/// read after an ExecuteReport is constructed with FilterGridInfo.
			/// </summary>
			public void Save(PageInfo pageInfo, bool combineSavedAndClientFilters = false)
			{
				if (combineSavedAndClientFilters)
				{
					ExecuteReport execReport = new ExecuteReport(pageInfo, pageInfo.Report, pageInfo.Report.ExportType, null, FilterGridInfo, null);
					pageInfo.Report.Filters.Clear();
					pageInfo.Report.Filters.AddRange( pageInfo.Report.ExecFilters );
				}
				else
				{
					// The regular filters are cleared even when FilterGridInfo is blank, which
					// leaves the report with none.
					pageInfo.Report.Filters.Clear();

					if ( !String.IsNullOrWhiteSpace( FilterGridInfo ) )
					{
						HtmTable filterGrid = new HtmTable( FilterGridInfo );

						foreach ( HtmTableRow row in filterGrid.Rows )
						{
							Filter filter = GetFilterFromGridRow( pageInfo, row );
							// Rows that give no filter, such as a blank name or a column that no
							// longer exists, are left out.
							if ( filter != null )
							{
								pageInfo.Report.Filters.Add( filter );
							}
						}
					}

					if ( !String.IsNullOrWhiteSpace( GroupFilterGridHtml ) )
					{
						// Group filters are cleared and rebuilt only when group grid HTML is present.
						pageInfo.Report.GroupFilters.Clear();

						HtmTable groupFilterGrid = new HtmTable( GroupFilterGridHtml );

						foreach ( HtmTableRow row in groupFilterGrid.Rows )
						{
							GroupFilter groupFilter = GetGroupFilterFromGridRow( pageInfo, row );
							if ( groupFilter != null )
							{
								pageInfo.Report.GroupFilters.Add( groupFilter );
							}
						}
					}

				}
			}

			/// <summary>
			/// Turns one grid row into a Filter, or null when the row names nothing usable. A name
			/// beginning with "=" is a formula and skips the entity checks; otherwise the entity
			/// must exist, and for a custom SQL entity the column after the first "." must exist
			/// too, so "Orders.Total" checks column "Total". The row's data-* attributes supply
			/// operator, title, and/or text, value, grouping and prompt settings.
			/// </summary>
			private Filter GetFilterFromGridRow(PageInfo pageInfo, HtmTableRow tableRow)
			{
				string filterText = HttpUtility.HtmlDecode( tableRow.Attributes [ "data-name" ] );
				tableRow.Cells [ 2 ].DecodeText();
				string filterTitle = HttpUtility.HtmlDecode( tableRow.Attributes [ "data-title" ] );

				bool isFormula = !string.IsNullOrEmpty( filterText ) && filterText [ 0 ] == '=';
				

				if ( string.IsNullOrWhiteSpace( filterText ) && (!isFormula) )
				{
					return null;
				}

				if ( !isFormula )
				{
					// check whether or not entity and column still exist, remove if not
					var entityName = Utilities.GetEntityName( filterText );
					var entity = pageInfo.Report.Entities.GetEntity( entityName, false, true );

					if ( entity == null )
					{
						return null;
					}
					else
					{
						if ( entity.Affinity == ObjectAffinity.Custom && entity.ObjectType == "sql" )
						{
							var columnName = filterText.Substring( filterText.IndexOf( "." ) + 1 );

							if ( entity.GetColumn( columnName ) == null )
							{
								return null;
							}
						}
					}
				}

				// Formulas start with data type 0, which is replaced below; a column takes the
				// FormatDataType of the column named by the full filter text.
				int dataType = isFormula ? 0 : pageInfo.Report.Entities.EntityColumns.GetColumn( filterText ).FormatDataType; 
				Filter filter = new Filter(pageInfo, dataType);

				// Formula text, title and value pass through RemoveScriptAttacks, while a plain
				// column name is stored as given.
				filter.FilterText = isFormula ? Utilities.RemoveScriptAttacks( filterText ) : filterText;
				filter.Operator = SchedulesController.StringToFilterOperator(tableRow.Attributes["data-operator"]);
				filter.Title = Utilities.RemoveScriptAttacks( filterTitle );
				filter.AndOrValue = tableRow.Attributes["data-andor"];

				string filterValue = Utilities.RemoveScriptAttacks( tableRow.Attributes["data-value"] );

				// A missing or null value becomes an empty string before it is set on the filter.
				filter.SetFilterGridValue( filterValue == null ? "" : filterValue );

				// Flags are true only for the exact text "true", so "True" counts as false.
				filter.GroupWithNext = tableRow.Attributes["data-group"] == "true";
				// int.Parse needs both group counts to be integer text; a missing attribute throws
				// ArgumentNullException and other text throws FormatException.
				filter.GroupStartCnt = int.Parse(tableRow.Attributes["data-groupstart"]);
				filter.GroupEndCnt = int.Parse(tableRow.Attributes["data-groupend"]);

				filter.Prompt = tableRow.Attributes["data-prompt"] == "true";

				// A formula with a syntax error gets data type 0; otherwise the type is worked out
				// from the formula.
				if ( filter.IsFormula )
				{
					if ( filter.Formula.HasSyntaxError )
					{
						filter.DataType = 0;
					}
					else
					{
						filter.DataType = filter.GetFormulaDataType();
					}
				}

				return filter;
			}

			/// <summary>
			/// Builds a group filter from a row, or null when data-name is blank; unlike the
			/// regular filter, the name is used without HTML decoding.
			/// </summary>
			private GroupFilter GetGroupFilterFromGridRow( PageInfo pageInfo, HtmTableRow tableRow )
			{
				string filterText = tableRow.Attributes [ "data-name" ];
				if ( string.IsNullOrWhiteSpace( filterText ) )
				{
					return null;
				}
				GroupFilter filter = new GroupFilter( pageInfo );

				filter.Name = filterText;
				filter.GroupName = tableRow.Attributes [ "data-groupname" ];
				filter.OperatorText = tableRow.Attributes [ "data-operator" ];
				filter.IgnoreOtherGroups = tableRow.Attributes [ "data-ignoreothergroups" ] == "true";

				return filter;
			}

			/// <summary>
			/// Returns a new instance with both grid strings null; pageInfo is not read.
			/// </summary>
			public static ClientReportFilters Load(PageInfo pageInfo)
			{
				ClientReportFilters newFilters = new ClientReportFilters();

				return newFilters;
			}
		}

		/// <summary>
		/// Plain holder for one filter; Save and Load copy the same nine values to and from
		/// SerializableFilter.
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
			/// Operator is parsed with case-sensitive Enum.Parse, so it must be a wrFilterOperator
			/// member name such as "GreaterThan"; the short codes that StringToFilterOperator
			/// accepts, such as "gt", throw here.
			/// </summary>
			public void Save( SerializableFilter filter )
			{
				filter.FilterText = FilterText;
				filter.Operator = ( wrFilterOperator )Enum.Parse( typeof( wrFilterOperator ), Operator );
				filter.PromptFlag = PromptFlag;
				filter.AndFlag = AndFlag;
				filter.GroupWithNextFlag = GroupWithNextFlag;
				filter.GroupStartCnt = GroupStartCnt;
				filter.GroupEndCnt = GroupEndCnt;
				filter.Title = Title;

				// Values is copied into a new list, so later changes to this object's list do not
				// reach the filter.
				filter.Values = new List<String>();
				foreach ( string v in Values )
				{
					filter.Values.Add( v );
				}
			}

			/// <summary>
			/// Copies a SerializableFilter into a new client filter; Operator becomes the enum
			/// member name, which Save can parse back.
			/// </summary>
			public static ClientSerializableFilter Load( SerializableFilter filter )
			{
				ClientSerializableFilter newFilter = new ClientSerializableFilter();

				// When FilterText is empty but Name is set, Name is first written into the passed
				// filter's FilterText, so the argument itself is changed.
				if ( String.IsNullOrEmpty( filter.FilterText ) && !String.IsNullOrEmpty( filter.Name ) )
				{
					filter.FilterText = filter.Name;
				}

				newFilter.FilterText = filter.FilterText;
				newFilter.Operator = filter.Operator.ToString();
				newFilter.PromptFlag = filter.PromptFlag;
				newFilter.AndFlag = filter.AndFlag;
				newFilter.GroupWithNextFlag = filter.GroupWithNextFlag;
				newFilter.GroupStartCnt = filter.GroupStartCnt;
				newFilter.GroupEndCnt = filter.GroupEndCnt;
				newFilter.Title = filter.Title;

				newFilter.Values = new List<String>();
				foreach ( string v in filter.Values )
				{
					newFilter.Values.Add( v );
				}

				return newFilter;
			}
		}
	}
}
