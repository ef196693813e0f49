/*
 * Chooses the handler for each AJAX request. It first builds an AjaxProcessor, which parses the
 * body and resolves the target method. It then picks one of six handler classes from the method's
 * session requirement and async flag, and gives that handler the same processor. A failure in any
 * of these steps is written to the response as error JSON, and no handler is returned.
 */
using System;
using System.Web;

namespace WebReports.Ajax
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {

        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            AjaxProcessor ajaxProcessor;
            AjaxSessionStateRequirement ajaxSessionStateRequirement;
            IHttpHandler handler;
            try
            {
                ajaxProcessor = new AjaxProcessor(context);
                ajaxSessionStateRequirement = ajaxProcessor.SessionStateRequirement;

                // Example: a method marked AjaxMethod(AjaxSessionStateRequirement.Read, true) gets
                // an AjaxAsyncHttpHandlerSessionRead; with the async flag false it gets an
                // AjaxHttpHandlerSessionRead.
                switch (ajaxSessionStateRequirement)
                {
                    case AjaxSessionStateRequirement.None:
                        handler = (!ajaxProcessor.UseAsyncHttpHandler) ? (IHttpHandler) new AjaxHttpHandler(ajaxProcessor) : new AjaxAsyncHttpHandler(ajaxProcessor);
                        break;
                    case AjaxSessionStateRequirement.Read:
                        handler = (!ajaxProcessor.UseAsyncHttpHandler) ? (IHttpHandler) new AjaxHttpHandlerSessionRead(ajaxProcessor) : new AjaxAsyncHttpHandlerSessionRead(ajaxProcessor);
                        break;
                    case AjaxSessionStateRequirement.ReadWrite:
                        handler = (!ajaxProcessor.UseAsyncHttpHandler) ? (IHttpHandler) new AjaxHttpHandlerSessionReadWrite(ajaxProcessor) : new AjaxAsyncHttpHandlerSessionReadWrite(ajaxProcessor);
                        break;
                    default:
                        // Reached only for a value outside the three defined ones, such as an
                        // integer cast into the enum.
                        throw new Exception();
                }
            }
            catch (Exception e)
            {
                AjaxProcessor.WriteResponseError(context, e);
                // the error body is the whole response: no handler runs after it
                context.ApplicationInstance.CompleteRequest();
                handler = null;
            }

            return handler;
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}
