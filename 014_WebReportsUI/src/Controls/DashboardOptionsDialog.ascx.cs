/*
 * Options dialog for a dashboard, with a canvas background color picker, a prompt-at-execution
 * drop-down and a show-title-bar checkbox. LoadCallback, an Ajax entry point, loads the control
 * through ControlLoader, gives it the session PageInfo and returns the rendered markup. Page_Load
 * needs that PageInfo to fill the drop-down from the language dictionary, and it also registers
 * the dialog's script and help key.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class DashboardOptionsDialog : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl DashboardOptionsGeneralLbl;
        protected HtmlGenericControl DashboardOptionsBackgroundColorLbl;
        protected ColorPickerCtrl CanvasColorCtrl;
        protected HtmlGenericControl DashboardOptionsPromptAtExecutionLbl;
        protected HtmlSelect PromptAtExecutionDD;
        protected HtmlInputCheckBox ShowReportTitleBarCB;
        protected HtmlGenericControl DashboardOptionsShowReportTitleBarLbl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "DashboardOptionsDialog");

            this.AddHelpKey("dialogDashboardOptions");

            // Points the general label's "for" attribute at the picker's client id so that it
            // labels that picker in HTML.
            DashboardOptionsGeneralLbl.Attributes["for"] = CanvasColorCtrl.ClientID;

            // Three options map to DefaultBoolean Default, True and False. Each option's value is
            // the ClientHelper string form of the enum.
            PromptAtExecutionDD.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("DashboardOptionsDefaultPromptAtExecution").Html, ClientHelper.DefaultBooleanToString(DefaultBoolean.Default)));
            PromptAtExecutionDD.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("True").Html, ClientHelper.DefaultBooleanToString(DefaultBoolean.True)));
            PromptAtExecutionDD.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo("False").Html, ClientHelper.DefaultBooleanToString(DefaultBoolean.False)));
        }

        /// <summary>
        /// The property can be set from outside but is read only inside this class. It must be set
        /// before Page_Load runs.
        /// </summary>
        public PageInfo PageInfo { private get; set; }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("DashboardOptionsDialog");
            DashboardOptionsDialog dialog = (DashboardOptionsDialog)loader.UserControl;
            dialog.PageInfo = pageInfo;

            return loader.Render("DashboardOptionsTitleLbl");
        }
    }
}
