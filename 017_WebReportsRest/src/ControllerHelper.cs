namespace WebReports.Rest
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using System.ServiceModel.Channels;
    using WebReports.Api.Common;

    public static class ControllerHelper
    {

        /// <summary>
        /// Method to determine the Accept header and the Request Content-Type header and return the correct
        /// format according to those values
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ActionResult GetReturnData<T>(T obj)
        {
            // The cast makes the compiler pick the object overload. Without it this generic method
            // would resolve to itself and recurse.
            return GetReturnData((object)obj);
        }

        public static ActionResult GetReturnData(object obj)
        {
            RESTErrorHandler errorHandler = new RESTErrorHandler();
            string returnType = HttpContext.Current.Request.ContentType;
            // in order to support multiple Accept headers, the Lanvalin REST API will take the first accept header
            // that exists - the accept header takes precedence over the Content-Type header.
            if (HttpContext.Current.Request.AcceptTypes != null && HttpContext.Current.Request.AcceptTypes.Length > 0)
            {
                // Only the first Accept value counts, and it takes precedence over Content-Type.
                // Any value other than exactly application/xml, including one with parameters, is
                // answered as JSON.
                returnType = HttpContext.Current.Request.AcceptTypes[0];
                if (!returnType.ToLower().Equals("application/xml") && !returnType.ToLower().Equals("application/json"))
                {
                    errorHandler.LogSilentWarning("RESTHelper", "The Accept header is: \"" + returnType + "\". Valid values are application/json and application/xml.");
                }
            }
            if (!HttpContext.Current.Request.ContentType.ToLower().Equals("application/xml") && !HttpContext.Current.Request.ContentType.ToLower().Equals("application/json"))
            {
                errorHandler.LogSilentWarning("RESTHelper", "The Content-Type header is: \"" + HttpContext.Current.Request.ContentType + "\". Valid values are application/json and application/xml.");
            }
            
            // Unlike the warning checks above, this comparison is case-sensitive.
            if (returnType.Equals("application/xml"))
            {
                return new XmlResult { Data = obj };
            }
            else
            {
                // JSON is the fallback, including when Content-Type is empty and no Accept header
                // was sent.
                return new JsonResult
                {
                    JsonRequestBehavior = JsonRequestBehavior.AllowGet,
                    MaxJsonLength = int.MaxValue,
                    Data = obj
                };
            }
        }
    }
}
