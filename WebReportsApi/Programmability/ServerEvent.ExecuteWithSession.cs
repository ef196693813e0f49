using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    // The plug-in's share of server events: events whose method lies in an assembly data source, run with the session.
    public partial class ServerEventCollection
    {
        /// <summary>
        /// Runs every event of the type, in order (an assembly method with the session first and then args, own code
        /// with args); returns the last event's result, or defaultReturn when none is defined.
        /// </summary>
        public object Execute(SessionInfo sessionInfo, ServerEventType type, object defaultReturn, params object[] args)
        {
            object result = defaultReturn;
            foreach (ServerEvent serverEvent in GetItems(type))
            {
                result = serverEvent.Execute(sessionInfo, args);
            }
            return result;
        }
    }

    /// <summary>What a server event hands back to the browser: script to run there.</summary>
    public partial class JavascriptAction
    {
        public string JsCode { get; private set; }

        public void SetJsCode(string jsCode)
        {
            JsCode = jsCode;
        }

        /// <summary>Text made safe inside a double-quoted script string.</summary>
        public string EncodeString(string text)
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(text);
        }
    }
}
