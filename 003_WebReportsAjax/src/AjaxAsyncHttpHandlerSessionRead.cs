/*
 * Async handler variant whose IReadOnlySessionState marker makes ASP.NET give the call read-only
 * session state.
 */
using System.Web;
using System.Web.SessionState;

namespace WebReports.Ajax
{
    internal class AjaxAsyncHttpHandlerSessionRead : AjaxAsyncHttpHandler, IReadOnlySessionState
    {

        public AjaxAsyncHttpHandlerSessionRead(AjaxProcessor ajaxProcessor)
            : base(ajaxProcessor)
        {
        }
    }

}
