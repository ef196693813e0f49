/*
 * Three execution data modes; Auto is the zero value and so the default.
 */
namespace WebReports.Rest.Services
{
	public enum ExecuteDataType
	{
		Auto,
		Data,
		Url
	}
}
