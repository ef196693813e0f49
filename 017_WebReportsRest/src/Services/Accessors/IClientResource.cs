/*
 * A client resource exposes a settable string Id; ScheduleDetails backs it with a Guid.
 */
using WebReports.Api;
namespace WebReports.Rest.Services.Accessors
{
	public interface IClientResource
	{
		string Id { get; set; }
	}
}
