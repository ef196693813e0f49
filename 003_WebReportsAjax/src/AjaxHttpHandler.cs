/*
 * Runs an AJAX callback synchronously on the request thread; the processor's serialized result, or
 * error JSON, becomes the response body.
 */
using System;
using System.Web;

namespace WebReports.Ajax
{
    internal class AjaxHttpHandler : IHttpHandler
    {
        private AjaxProcessor ajaxProcessor;

        public AjaxHttpHandler(AjaxProcessor ajaxProcessor)
        {
            this.ajaxProcessor = ajaxProcessor;
        }

        public void ProcessRequest(HttpContext context)
        {
            try
            {

                AjaxProcessor.WriteResponseData(context, ajaxProcessor.ProcessRequest());

            }
            catch (Exception e)
            {
                // On error the arguments converted so far go along as JSON, so that the Exception
                // server event can see what the call received.
                AjaxProcessor.WriteResponseError(context, e, ajaxProcessor.GetAjaxArgumentJson());
            }
        }


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
