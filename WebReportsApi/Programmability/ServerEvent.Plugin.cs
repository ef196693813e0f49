using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    // Plug-in's share of the server-event model until the owner's files land.
    public enum ServerEventType
    {
        OnReportExecuteStart, OnExecuteSqlStatementConstructed, OnFilterSqlStatmentConstructed, OnOkParametersDialog,
        OnOkFiltersDialog, BeforeOpenParameterForm, PromptParameters, ReportExecParametersLoad, ReportFiltersDialogOkAction,
        ReportParametersDialogOkAction, RenderingDataFieldsSortFields, ReportsCtrlLoadData, OnGetUserPreference,
        OnSetUserPreference, Exception
    }

    public partial class ServerCode
    {
        /// <summary>For an assembly source: the full class name and the method, "Namespace.Class.Method".</summary>
        public string FunctionName { get; set; }
        public int DataSourceId { get; set; } = -1;
    }

    public partial class ServerEvent
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ServerEventType EventType { get; set; }
        public ServerCode ServerCode { get; } = new ServerCode();
    }

    public partial class ServerEventCollection : List<ServerEvent>
    {
        private readonly SetupData setupData;

        public ServerEventCollection(SetupData setupData)
        {
            this.setupData = setupData;
        }

        public List<ServerEvent> GetItems(ServerEventType type)
        {
            return this.Where(e => e.EventType == type).ToList();
        }

        /// <summary>Runs the events of the type in the name of the session the setup belongs to.</summary>
        public object Execute(ServerEventType type, object defaultReturn, params object[] args)
        {
            return Execute(new SessionInfo(setupData.PageInfo), type, defaultReturn, args);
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
