/*
 * Async handler variant whose IRequiresSessionState marker gives the call read-write session state
 * under ASP.NET's exclusive session lock.
 */
using System.Web;
using System.Web.SessionState;

namespace WebReports.Ajax
{
    internal class AjaxAsyncHttpHandlerSessionReadWrite : AjaxAsyncHttpHandler, IRequiresSessionState
    {
        public AjaxAsyncHttpHandlerSessionReadWrite(AjaxProcessor ajaxProcessor)
            : base(ajaxProcessor)
        {
        }
    }

}
