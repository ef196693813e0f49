/*
 * Job kinds used by schedule resources; JobTypeToScheduleJobType never produces ETL.
 */
namespace WebReports.Rest.Schedules
{
	public enum ScheduleApiJobType
	{
		Report,
		Batch,
		Email,
		Disk,
		ETL
	}
}
