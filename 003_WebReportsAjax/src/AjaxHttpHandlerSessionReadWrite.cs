/*
 * Synchronous handler variant whose IRequiresSessionState marker gives the call read-write session
 * state.
 */
using System.Web;
using System.Web.SessionState;

namespace WebReports.Ajax
{
    internal class AjaxHttpHandlerSessionReadWrite : AjaxHttpHandler, IRequiresSessionState
    {
        public AjaxHttpHandlerSessionReadWrite(AjaxProcessor ajaxProcessor)
            : base(ajaxProcessor)
        {
        }
    }
}
