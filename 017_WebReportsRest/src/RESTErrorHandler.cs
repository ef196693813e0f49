/*
 * An MVC exception filter. It logs each unhandled exception, sets the response status, marks the
 * exception handled and replaces the result with a LanvalinRestExceptionResponse formatted by
 * ControllerHelper. LogSilentError and LogSilentWarning only write to the shared logger and let
 * request handling continue.
 */
using System;
using System.Net.Sockets;
using System.Security.Policy;
using System.Web;
using System.Web.Mvc;
using WebReports.Api.Common;

namespace WebReports.Rest
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RESTErrorHandler : HandleErrorAttribute
    {
        private static readonly WebReports.Api.Common.Logger logger = WebReports.Api.Common.Log.GetLogger("Lanvalin Logger");

        public override void OnException(ExceptionContext filterContext)
        {
            Exception e = filterContext.Exception;
            logger.Error("Error in REST Service", e);


            // Only exceptions explicitly made from our API will have a statuscode, otherwise return 500
            if (e is LanvalinRestException)
            {
                HttpContext.Current.Response.StatusCode = ((LanvalinRestException)e).StatusCode;
            }
            else
            {
                HttpContext.Current.Response.StatusCode = 500;
            }

            // Marking the exception handled stops MVC's default error handling, so the result
            // assigned two lines below becomes the response.
            filterContext.ExceptionHandled = true;
            LanvalinRestExceptionResponse restResponse = new LanvalinRestExceptionResponse(e);
            // The response object's constructor sets the same status again, and ControllerHelper
            // then picks XML or JSON from the request headers.
            filterContext.Result = ControllerHelper.GetReturnData(restResponse);
        }

        public void LogSilentError(string component, string message)
        {
            logger.Error("REST Request FAILURE in " + component + ": " + message);
        }

        public void LogSilentWarning(string component, string message)
        {
            logger.Warn("REST Request Warning in " + component + ": " + message);
        }

    }

}
