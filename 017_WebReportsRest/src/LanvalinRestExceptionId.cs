/*
 * Lists the error kinds the REST layer reports. Each member carries a StatusInfo attribute pairing
 * a user-facing message with an HTTP status code: 400, 401, 404, 405, 409, 422 or 500.
 */
using System.Net;
namespace WebReports.Rest
{
	public enum LanvalinRestExceptionId
	{
		[StatusInfo("Request payload is not valid", 400)]
		InvalidRequest, 
		[StatusInfo("UnAuthorized access was attempted", 401)]
		UnAuthorized, 
		[StatusInfo("Missing Authorization Header", 401)]
		NoAuthHeader, 
		[StatusInfo("Resource was not found at the specified URL", 404)]
		ResourceNotFound, 
		[StatusInfo("Request must contain a resource", 400)]
		MissingResource, 
		/// <summary>
		/// Problems with the supplied resource ID use 422, while a request with no resource at all
		/// uses 400.
		/// </summary>
		[StatusInfo("Request must contain a resource with a user supplied ID to identify location of resource", 422)]
		MissingResourceId, 
		[StatusInfo("Request must contain a resource with a valid user supplied ID to identify location of resource", 422)]
		InvalidResourceId, 
		[StatusInfo("Method Not Allowed", 405)]
		MethodNotAllowed, 
		[StatusInfo("Resource conflicts with an already existing resource", 409)]
		ResourceConflict, 
		[StatusInfo("Request contains a resource in an invalid state", 409)]
		InvalidState, 
		[StatusInfo("Request contains invalid data and cannot be processed.", 422)]
		UnprocessableEntity, 
		[StatusInfo("Unknown error", 500)]
		Unknown
	}
}
