/*
 * Runs an AJAX callback on a thread-pool thread using the ASP.NET asynchronous handler pattern.
 * BeginProcessRequest starts ProcessAsyncRequest through a delegate's BeginInvoke, and ASP.NET
 * calls the callback when it finishes. EndProcessRequest then completes the call with EndInvoke.
 * The work is the AjaxProcessor's ProcessRequest, and its JSON result or error text is written to
 * the response.
 */
using System;
using System.Web;

namespace WebReports.Ajax
{

    internal delegate void AjaxAsyncProcDelegate(HttpContext context);

    internal class AjaxAsyncHttpHandler : IHttpAsyncHandler
    {
        
        private AjaxProcessor ajaxProcessor;

        public AjaxAsyncHttpHandler(AjaxProcessor ajaxProcessor)
        {
            this.ajaxProcessor = ajaxProcessor;
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            AjaxAsyncProcDelegate proc = new AjaxAsyncProcDelegate(this.ProcessAsyncRequest);
            // The delegate goes in as the async state so that EndProcessRequest can get it back
            // and call EndInvoke on the same instance.
            return proc.BeginInvoke(context, cb, proc);
        }

        public void ProcessAsyncRequest(HttpContext context)
        {
            try
            {

                AjaxProcessor.WriteResponseData(context, ajaxProcessor.ProcessRequest());

            }
            catch (Exception e)
            {
                AjaxProcessor.WriteResponseError(context, e);
            }
        }
       
        public void ProcessRequest(HttpContext context)
        {
            // ASP.NET drives an IHttpAsyncHandler through the Begin and End pair, so this
            // synchronous entry point just throws.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// EndInvoke also rethrows, into ASP.NET, any exception that escaped ProcessAsyncRequest.
        /// </summary>
        public void EndProcessRequest(IAsyncResult asyncResult)
        {
            ((AjaxAsyncProcDelegate)(asyncResult.AsyncState)).EndInvoke(asyncResult);
        }

        public bool IsReusable
        {
            get
            {
                // False because each instance holds the AjaxProcessor built for a single request.
                return false;
            }
        }
    }
}
