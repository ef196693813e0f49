/*
 * Builds the editor panel for one server action event, either an existing event picked by id or a
 * blank new one. A caller sets PageInfo and IdVal first. Page_Load then looks up the event, fills
 * the three dropdowns from the user-action enum, the event-type enum and the assembly data
 * sources, and copies the event's values into the inputs. The static LoadCallback runs this for
 * Ajax requests. After rendering, it reads the looked-up event back to pick a tree icon from its
 * custom code language.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class AdminActionEventCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        private string name;
        private ActionEvent ae;
        /// <summary>
        /// Stays -1 unless IdVal is set. Any negative value skips the lookup in Page_Load, so the
        /// panel opens as a new event.
        /// </summary>
        private int idVal = -1;
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl CodeContainer;
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl AdminNewActionEventTitle;
        protected HtmlTableRow Tr1;
        protected HtmlGenericControl NameLbl;
        protected AdminWrappedInputCtrl ActionEventNameInput;
        protected HtmlGenericControl AdminActionEventFunction;
        protected HtmlSelect SourceNameDD;
        protected AdminEditableMenuItemCtrl FunctionString;
        protected HtmlTableRow CategoryRow;
        protected HtmlGenericControl AdminActionActionType;
        protected HtmlSelect wrEventListDD;
        protected HtmlTableRow Tr3;
        protected HtmlGenericControl AdminActionGlobalEventType;
        protected HtmlSelect wrGlobalEventListDD;
        protected HtmlTableRow Tr2;
        protected HtmlGenericControl AdminActionEventAssignedEvents;
        protected AdminWrappedInputCtrl ActionEventActionsInput;

        protected void Page_Load(object sender, EventArgs e)
        {
            LanguageDictionary ld = new LanguageDictionary();
            // LoadData branches on ae, so this lookup must come first. When ae stays null, the
            // panel shows the new-event title and an empty function string.
            if (idVal >= 0)
                ae = pageInfo.SetupData.ActionEvents.GetItem(idVal);

            // The dropdowns are filled before LoadData because LoadData selects entries by value
            // and needs the items to exist.
            SetupEventListDD();
            SetupGlobalEventListDD();
            SetupSourceNameDD();
            LoadData();
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminActionEventCtrl" }, false);
        }

        private void SetupSourceNameDD()
        {
            // The first entry, with value "Custom", stands for inline code. It stays selected for
            // code events, because LoadData sets SourceNameDD.Value only for assembly events.
            this.SourceNameDD.Items.Add(new ListItem(this.pageInfo.LanguageDict.GetInfo("AdminActionEventCustomCode").Html, "Custom"));

            // Add all the sources
            var dataSources = this.pageInfo.SetupData.DataSources.GetListSortedByName();
            foreach (var ds in dataSources)
            {
                // Only data sources whose DbType is exactly "assembly" are offered, in name order,
                // with their numeric Id as the value. LoadData matches that value against
                // ServerCode.DataSourceId.
                if (ds.DbType == "assembly")
                {
                    var li = new ListItem(ds.Name, ds.Id.ToString());
                    this.SourceNameDD.Items.Add(li);
                }
            }
        }

        /// <summary>
        /// Sets the items in the event list drop down
        /// </summary>
        private void SetupEventListDD()
        {
            // Clearing first keeps a repeated setup from duplicating entries.
            wrEventListDD.Items.Clear();

            var values = Enum.GetNames(typeof(UserActionType));

            //Setting Text and Values , tooltips 
            foreach (string val in values)
            {
                // The label key is built from the enum member name: a member X reads
                // "ReportActionEventX", while "None" uses the shared AdminActionEventNone text.
                // The value is the raw member name, so LoadData can select it with
                // UserAction.ToString().
                string text = (val ==  "None") ? this.pageInfo.LanguageDict.GetInfo("AdminActionEventNone").Html : this.pageInfo.LanguageDict.GetInfo(string.Format("ReportActionEvent{0}", val)).Html;
                this.wrEventListDD.Items.Add(new ListItem(text, val)); 
                // The tooltip uses a different key pattern, "ReportEventXEvent". It is set on the
                // item just added, which is the last one in the collection.
                this.wrEventListDD.Items[this.wrEventListDD.Items.Count - 1].Attributes["title"] =  this.pageInfo.LanguageDict.GetInfo(string.Format("ReportEvent{0}Event", val)).Tooltip;
            }
        }

        private void SetupGlobalEventListDD()
        {
            wrGlobalEventListDD.Items.Clear();

            var values = Enum.GetNames(typeof(ActionEventType));

            //Setting Text and Values
            foreach (string val in values)
            {
                // Same scheme as the user-action list, with keys "ReportGlobalEventX" and no
                // tooltips.
                string text = (val == "None") ? this.pageInfo.LanguageDict.GetInfo("AdminActionEventNone").Html : this.pageInfo.LanguageDict.GetInfo(string.Format("ReportGlobalEvent{0}", val)).Html;
                this.wrGlobalEventListDD.Items.Add(new ListItem(text, val));
            }
        }

        private void LoadData()
        {
            if (ae != null)
            {
                this.ActionEventNameInput.Value = ae.Name;
                this.FunctionString.SetWrapperAttribute("data-key", ae.ServerCode.FunctionName);
                this.AdminNewActionEventTitle.InnerText = ae.Name;
                // Both enum dropdowns are selected by member name, which matches the values
                // written in the setup methods.
                this.wrEventListDD.Value = ae.UserAction.ToString();
                this.wrGlobalEventListDD.Value = ae.EventType.ToString();
                this.ActionEventActionsInput.Value = ae.UIActionItems.DisplayString;

                // Non-empty program code is what marks an event as custom code. Otherwise it is
                // treated as an assembly function, identified by data source id and function name.
                if (!string.IsNullOrEmpty(ae.ServerCode.CustomCode.ProgramCode))
                {
                    // The code, its language, its references and its namespaces travel on data-
                    // attributes of CodeContainer. FunctionString only shows a one-line preview.
                    this.FunctionString.SetWrapperAttribute("data-type", "custom");
                    this.CodeContainer.InnerText = ae.ServerCode.CustomCode.ProgramCode;
                    this.CodeContainer.Attributes["data-language"] = ae.ServerCode.CustomCode.Language.ToString();
                    this.CodeContainer.Attributes["data-referencestr"] = ae.ServerCode.CustomCode.ReferencesDisplayString;
                    this.CodeContainer.Attributes["data-namespacestr"] = ae.ServerCode.CustomCode.NamespacesDisplayString;
                
                    // Preview rule: cut at the first newline or at 75 characters, whichever comes
                    // first, and add "..." whenever the code holds a newline or exceeds 75. For
                    // 100 characters with no newline, the preview is the first 75 plus "...". For
                    // a newline at position 20, it is the first 20 plus "...". Code of 75
                    // characters or fewer with no newline is shown whole.
                    int fixedLength = 75;
                    int newlinePos = ae.ServerCode.CustomCode.ProgramCode.IndexOf("\n");
                    if (newlinePos == -1)
                        this.FunctionString.Value = (ae.ServerCode.CustomCode.ProgramCode.Length > fixedLength) ? ae.ServerCode.CustomCode.ProgramCode.Substring(0, fixedLength) + "..." : ae.ServerCode.CustomCode.ProgramCode;
                    else
                        this.FunctionString.Value = ((newlinePos > fixedLength) ?  ae.ServerCode.CustomCode.ProgramCode.Substring(0, fixedLength) :  ae.ServerCode.CustomCode.ProgramCode.Substring(0, newlinePos)) + "...";
                }
                else // Assembly
                {
                    // Selects the matching assembly source, using the same Id-string values
                    // SetupSourceNameDD wrote.
                    this.SourceNameDD.Value = ae.ServerCode.DataSourceId.ToString();
                    this.FunctionString.SetWrapperAttribute("data-sourceid", ae.ServerCode.DataSourceId.ToString());
                    this.FunctionString.Value = ae.ServerCode.FunctionName;
                }
            }
            else
            {
                this.FunctionString.Value = "";
                AdminNewActionEventTitle.InnerText = this.pageInfo.LanguageDict.GetInfo("NewActionEventName").Html;
            }
        }

        private ListItem GetListItem(string langId, string engId)
        {
            LanguageInfo langInfo = this.pageInfo.LanguageDict.GetInfo(langId, false);
            return new ListItem(langInfo.Html, engId)
            {
                Attributes = { ["Title"] = langInfo.Tooltip }
            };
        }

        /// <summary>
        /// Write-only. It must be set before Page_Load runs, because Page_Load dereferences it.
        /// </summary>
        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public string Name
        {
            set { name = value; }
        }

        public int IdVal
        {
            set { idVal = value; }
        }

        /// <summary>
        /// Null until Page_Load has looked the event up, and stays null for a new event.
        /// </summary>
        public ActionEvent ActionEvent
        {
            get { return ae; }
        }

        #region Ajax
        /// <summary>
        /// Ajax entry that renders the panel for event idVal. PageInfo and IdVal are set before
        /// Render because Page_Load reads both. ctrl.ActionEvent is read only afterwards, since ae
        /// is assigned in Page_Load. Events in CSharp, JavaScript or VB get their language icon.
        /// Any other language, or a null event for a negative or unmatched id, keeps
        /// TreeServerEvent.png.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, fudgeRequest: true)]
        public static ResponseContent LoadCallback(int idVal)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminActionEventCtrl");
            AdminActionEventCtrl ctrl = (AdminActionEventCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.IdVal = idVal;

            string imageName = "TreeServerEvent.png";
            ResponseContent ret = loader.Render();
            ActionEvent ae = ctrl.ActionEvent;
            if (ae != null)
            {
                switch (ae.ServerCode.CustomCode.Language)
                {
                    case CodeLanguage.CSharp:
                        imageName = "TreeCSharpCustomFunction.png";
                        break;
                    case CodeLanguage.JavaScript:
                        imageName = "TreeJsCustomFunction.png";
                        break;
                    case CodeLanguage.VB:
                        imageName = "TreeVBCustomFunction.png";
                        break;
                }
            }
            ret.ImageName = imageName;
            return ret;
        }
        #endregion
    }
}
