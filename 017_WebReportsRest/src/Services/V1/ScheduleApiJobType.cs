/*
 * Lowercase job and export type names, kept apart from the Schedules enum of the same name.
 */
namespace WebReports.Rest.Services.V1
{
	public enum ScheduleApiJobType
	{
		report,
		batch,
		email,
		disk
	}
	public enum ScheduleApiExportType
	{
		pdf,
		rtf,
		excel,
		csv
	}
}
