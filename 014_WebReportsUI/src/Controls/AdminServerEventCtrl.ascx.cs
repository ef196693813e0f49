/*
 * Builds the editor for a single server event: its name, its event type and the code it runs. That
 * code is either custom program code or a function from an assembly data source. LoadCallback
 * creates the control with the session's PageInfo and an event id and renders it. During Page_Load
 * a non-negative id selects the stored event, both dropdowns are filled, and LoadData copies the
 * event's fields into the inputs. After rendering, LoadCallback reads the loaded event back to
 * pick the tree icon from its code language.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WebReports.UI.Controls {
    public class AdminServerEventCtrl : System.Web.UI.UserControl {
        private PageInfo pageInfo;
        private string name;
        private ServerEvent se;
        /// <summary>
        /// Stays at -1 unless IdVal is set; any negative value means a new event, so no stored
        /// event is looked up.
        /// </summary>
        private int idVal = -1;
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl CodeContainer;
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl AdminNewServerEventTitle;
        protected HtmlTableRow Tr1;
        protected HtmlGenericControl NameLbl;
        protected AdminWrappedInputCtrl ServerEventNameInput;
        protected HtmlGenericControl AdminServerEventFunction;
        protected HtmlSelect SourceNameDD;
        protected AdminEditableMenuItemCtrl FunctionString;
        protected HtmlTableRow CategoryRow;
        protected HtmlGenericControl AdminServerEventEvents;
        protected HtmlSelect wrEventListDD;

        protected void Page_Load(object sender, EventArgs e) {
            new LanguageDictionary();
            if (idVal >= 0) {
                se = pageInfo.SetupData.ServerEvents.GetItem(idVal);
            }
            // Both dropdowns are filled before LoadData, which selects entries in them by setting
            // wrEventListDD.Value and SourceNameDD.Value.
            SetupEventListDD();
            SetupSourceNameDD();
            LoadData();
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminServerEventCtrl" }, false);
        }

        private void SetupSourceNameDD() {
            // The first entry, valued Custom, stands for custom code. After it come only the data
            // sources of type assembly, in name order, each valued by its numeric id.
            SourceNameDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("AdminServerEventCustomCode").Html, "Custom"));
            foreach (DataSource source in pageInfo.SetupData.DataSources.GetListSortedByName()) {
                if (source.DbType == "assembly") {
                    ListItem item = new ListItem(source.Name, source.Id.ToString());
                    SourceNameDD.Items.Add(item);
                }
            }
        }

        private void SetupEventListDD() {
            wrEventListDD.Items.Clear();
            // Adds one entry per ServerEventType name, valued by that name. The label comes from
            // the key ReportEvent{name}Event, except for None, which has its own key. The tooltip
            // always uses the ReportEvent{name}Event key.
            foreach (string eventName in Enum.GetNames(typeof(ServerEventType))) {
                string text = eventName == "None"
                    ? pageInfo.LanguageDict.GetInfo("AdminServerEventNone").Html
                    : pageInfo.LanguageDict.GetInfo(string.Format("ReportEvent{0}Event", eventName)).Html;
                wrEventListDD.Items.Add(new ListItem(text, eventName));
                wrEventListDD.Items[wrEventListDD.Items.Count - 1].Attributes["title"] = pageInfo.LanguageDict.GetInfo(string.Format("ReportEvent{0}Event", eventName)).Tooltip;
            }
        }

        private void LoadData() {
            if (se != null) {
                ServerEventNameInput.Value = se.Name;
                // data-key carries the stored function name in both branches below.
                FunctionString.SetWrapperAttribute("data-key", se.ServerCode.FunctionName);
                AdminNewServerEventTitle.InnerText = se.Name;
                wrEventListDD.Value = se.EventType.ToString();
                string programCode = se.ServerCode.CustomCode.ProgramCode;
                // Non-empty program code marks the event as custom; otherwise it is shown as a
                // data-source function and its source is selected in SourceNameDD.
                if (!string.IsNullOrEmpty(programCode)) {
                    FunctionString.SetWrapperAttribute("data-type", "custom");
                    CodeContainer.InnerText = programCode;
                    CodeContainer.Attributes["data-language"] = se.ServerCode.CustomCode.Language.ToString();
                    CodeContainer.Attributes["data-referencestr"] = se.ServerCode.CustomCode.ReferencesDisplayString;
                    CodeContainer.Attributes["data-namespacestr"] = se.ServerCode.CustomCode.NamespacesDisplayString;
                    // The input shows a one-line preview. A single-line program of 100 characters
                    // shows its first 75 plus ..., while one of 40 shows whole with no ellipsis. A
                    // multi-line program shows up to its first newline, cut at 75, always followed
                    // by ...; a newline at position 20 gives 20 characters plus ...
                    int maxLength = 75;
                    int newLineIndex = programCode.IndexOf("\n");
                    if (newLineIndex == -1) {
                        FunctionString.Value = programCode.Length > maxLength ? programCode.Substring(0, maxLength) + "..." : programCode;
                    } else {
                        FunctionString.Value = (newLineIndex > maxLength ? programCode.Substring(0, maxLength) : programCode.Substring(0, newLineIndex)) + "...";
                    }
                } else {
                    SourceNameDD.Value = se.ServerCode.DataSourceId.ToString();
                    FunctionString.SetWrapperAttribute("data-sourceid", se.ServerCode.DataSourceId.ToString());
                    FunctionString.Value = se.ServerCode.FunctionName;
                }
            } else {
                FunctionString.Value = "";
                // A new event gets an empty function string and the localized new-event title.
                AdminNewServerEventTitle.InnerText = pageInfo.LanguageDict.GetInfo("NewServerEventName").Html;
            }
        }

        public PageInfo PageInfo {
            set { pageInfo = value; }
        }

        public string Name {
            set { name = value; }
        }

        public int IdVal {
            set { idVal = value; }
        }

        public ServerEvent ServerEvent {
            get { return se; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, GenerateOnError = true)]
        public static ResponseContent LoadCallback(int idVal) {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminServerEventCtrl");
            AdminServerEventCtrl uc = (AdminServerEventCtrl)controlLoader.UserControl;
            uc.PageInfo = pageInfo;
            uc.IdVal = idVal;
            string imgSrc = "TreeServerEvent.png";
            // se is assigned in Page_Load, which needs IdVal set first, so ServerEvent is read
            // only after Render.
            ResponseContent resp = controlLoader.Render();
            ServerEvent serverEvent = uc.ServerEvent;
            if (serverEvent != null) {
                // The icon follows the custom code language. With no event, or any other language,
                // the default TreeServerEvent.png stays.
                switch (serverEvent.ServerCode.CustomCode.Language) {
                    case CodeLanguage.CSharp:
                        imgSrc = "TreeCSharpCustomFunction.png";
                        break;
                    case CodeLanguage.JavaScript:
                        imgSrc = "TreeJsCustomFunction.png";
                        break;
                    case CodeLanguage.VisualBasic:
                        imgSrc = "TreeVBCustomFunction.png";
                        break;
                }
            }

            resp.ImageName = imgSrc;
            return resp;
        }
        #region Render

        #endregion
    }
}
