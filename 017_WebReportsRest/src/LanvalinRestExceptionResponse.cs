/*
 * Wraps an exception as a serializable response body. Constructing it sets the current HTTP status
 * to the exception's StatusCode when it is a LanvalinRestException, and to 500 otherwise. Its
 * reason property gives the exception message, and stacktrace gives the stack trace only when the
 * first showerrordetail request value is exactly "true".
 */
using System;
using System.Web;

namespace WebReports.Rest
{
    public class LanvalinRestExceptionResponse
    {
        private Exception exceptionObject;

        public LanvalinRestExceptionResponse(Exception e)
        {
            exceptionObject = e;
            if (e is LanvalinRestException)
            {
                HttpContext.Current.Response.StatusCode = ((LanvalinRestException)e).StatusCode;
            }
            else
            {
                HttpContext.Current.Response.StatusCode = 500;
            }
        }

        public Exception GetException()
        {
            return exceptionObject;
        }

        public string reason { get { return exceptionObject.Message; } }

        public string stacktrace
        {
            get
            {
                string[] showErrorDetail = HttpContext.Current?.Request?.Params?.GetValues("showerrordetail");
                return showErrorDetail?[0] == "true" ? exceptionObject.StackTrace : null;
            }
        }
    }
}
