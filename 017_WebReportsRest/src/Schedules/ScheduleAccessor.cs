/*
 * Connects scheduler jobs to the generic resource accessor, which handles create, get, delete,
 * save and list. Listing reads every job group from the report scheduler and parses each job's XML
 * into a SchedulerJob to get its recurrence and report name. Job type strings are mapped to the
 * REST enum. Get returns null only for a null id, and Delete turns that null into false. Saves
 * that would replace the whole resource are refused; only partial updates reach
 * ApplyUpdateAndSave.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using NodaTime.Text;
using WebReports.Api;
using WebReports.Api.Scheduler;
using WebReports.Rest;
using WebReports.Rest.Schedules;
using WebReports.Rest.Services;
using WebReports.Rest.Services.Accessors;
namespace WebReports.Rest.Schedules
{
	public class ScheduleAccessor : PrimaryResourceCollectionAccessor<ScheduleResource, IList<ScheduleListItem>, ScheduleDetails>
	{
		protected override ScheduleResource CreateApiResource(Api.Api apiBase, ScheduleDetails clientDetails, bool isAuthorized)
		{
			return new ScheduleResource(apiBase, clientDetails);
		}
		protected override ScheduleResource GetApiResource(Api.Api apiBase, string jobId, bool isAuthorized)
		{
			// A non-null id always yields a ScheduleResource without checking here that the job
			// exists.
			if (jobId == null)
			{
				return null;
			}
			return new ScheduleResource(apiBase, jobId);
		}
		protected override bool DeleteApiResource(Api.Api apiBase, string jobId, bool isAuthorized)
		{
			var apiResource = this.GetApiResource(apiBase, jobId, isAuthorized);
			if (apiResource == null)
			{
				return false;
			}
			apiResource.KillJob();
			return true;
		}
		protected override void SaveApiResource(ScheduleDetails clientDetails, ScheduleResource apiResource, bool isComplete, bool isAuthorized)
		{
			if (isComplete)
			{
				// A complete replacement (isComplete true) is not supported and always throws.
				throw new Exception("Not Implemented");
			}
			apiResource.ApplyUpdateAndSave(clientDetails);
		}
		/// <summary>
		/// An unknown type string throws, so a single job of an unrecognised type makes the whole
		/// listing fail.
		/// </summary>
		public static ScheduleApiJobType JobTypeToScheduleJobType(string jobType)
		{
			switch (jobType)
			{
				case "SendEmailJob":
					return ScheduleApiJobType.Email;
				case "WebReport":
					return ScheduleApiJobType.Report;
				case "BatchReport":
					return ScheduleApiJobType.Batch;
				case "DiskJob":
					return ScheduleApiJobType.Disk;
				default:
					throw new Exception("Unknown Job Type '" + jobType + "'");
			}
		}
		/// <summary>
		/// Adds a suffix for email and disk jobs, so "Nightly" as a DiskJob is listed as "Nightly
		/// (archive)"; other types keep the name as given.
		/// </summary>
		public static string ModifiedJobName(string jobName, string jobType)
		{
			switch (jobType)
			{
				case "SendEmailJob":
					return jobName + " (email)";
				case "DiskJob":
					return jobName + " (archive)";
				default:
					return jobName;
			}
		}
		protected override IList<ScheduleListItem> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<ScheduleResource, bool, bool> shouldInclude)
		{
			IList<ScheduleListItem> list = new List<ScheduleListItem>();
			List<List<JobInfo>> jobList = apiBase.ReportScheduler.GetJobList(out List<Exception> serviceErrors);
			// Throws only when there are service errors, no jobs at all, and no queue service
			// configured. Errors that come with some jobs are ignored and the jobs are listed.
			if (serviceErrors.Count > 0 && jobList.Count == 0 && string.IsNullOrEmpty(apiBase.PageInfo.SetupData.General.SchedulerQueueService))
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, "Error - Could not reach Scheduler service. Please check the connection.");
			}
			for (int i = 0; i < jobList.Count; i++)
			{
				foreach (JobInfo jobInfo in jobList[i])
				{
					var schedulerJob = new SchedulerJob(apiBase.PageInfo);
					schedulerJob.LoadXml(jobInfo.XMLData, false, false);
					var scheduleJobListItem = new ScheduleListItem
					{
						Id = jobInfo.JobId.ToString(),
						JobType = JobTypeToScheduleJobType(jobInfo.Type),
						Type = schedulerJob.ScheduleInfo.RecurrencePattern.ToString(),
						ReportName = schedulerJob.ScheduleInfo.ReportBaseName,
						LastExecDate = ((jobInfo.LastExecuteInstant == Instant.MinValue) ? null : InstantPattern.General.Format(jobInfo.LastExecuteInstant)),
						NextExecDate = ((jobInfo.NextExecuteInstant == Instant.MinValue) ? null : InstantPattern.General.Format(jobInfo.NextExecuteInstant)),
						Status = jobInfo.Status,
						RunCount = jobInfo.ExecuteCount,
						UserId = jobInfo.UserId,
						CompanyId = jobInfo.CompanyId,
						ScheduleName = ModifiedJobName(jobInfo.Name, jobInfo.Type)
					};
					list.Add(scheduleJobListItem);
				}
			}
			return list;
		}
		protected override ScheduleDetails CreateClientResource(ScheduleResource apiResource, bool isAuthorized)
		{
			return apiResource.GetScheduleDetails();
		}
	}
}
