using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    public enum ServerEventType
    {
        OnReportExecuteStart, OnExecuteSqlStatementConstructed, OnFilterSqlStatmentConstructed, OnOkParametersDialog,
        OnOkFiltersDialog, BeforeOpenParameterForm, PromptParameters, ReportExecParametersLoad, ReportFiltersDialogOkAction,
        ReportParametersDialogOkAction, RenderingDataFieldsSortFields, ReportsCtrlLoadData, OnGetUserPreference,
        OnSetUserPreference, Exception
    }

    /// <summary>Where an event's code lives: a method of an assembly data source.</summary>
    public partial class ServerCode
    {
        /// <summary>For an assembly source: the full class name and the method, "Namespace.Class.Method".</summary>
        public string FunctionName { get; set; }
        public int DataSourceId { get; set; } = -1;
    }

    // The plug-in's share of server events: when an event runs, and the assembly method it runs.
    public partial class ServerEvent
    {
        public ServerEventType EventType { get; set; }
        public ServerCode ServerCode { get; set; } = new ServerCode();
    }

    public partial class ServerEventCollection
    {
        public List<ServerEvent> GetItems(ServerEventType type)
        {
            return this.Where(e => e.EventType == type).ToList();
        }

        /// <summary>
        /// Runs every event of the type, in order, with the session first and then args; returns the
        /// last event's result, or defaultReturn when none is defined.
        /// </summary>
        public object Execute(SessionInfo sessionInfo, ServerEventType type, object defaultReturn, params object[] args)
        {
            object result = defaultReturn;
            foreach (ServerEvent serverEvent in GetItems(type))
            {
                result = AssemblyServerCode.Invoke(sessionInfo, serverEvent.ServerCode, args);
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
