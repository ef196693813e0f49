using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>Represents an instance of the execution progress User Control</summary>
    public class ExecuteProgressCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl TopProgressBarContainer;
        protected HtmlGenericControl ExecuteProgressTopStatus;
        protected HtmlGenericControl ExecuteProgressTopTime;
        protected ProgressBarCtrl ProgressTopBarCtrl;
        protected HtmlGenericControl BottomProgressBarContainer;
        protected HtmlGenericControl ExecuteProgressStatus;
        protected HtmlGenericControl ExecuteProgressTime;
        protected ProgressBarCtrl ProgressBarCtrl;

        /// <summary>
        /// Loads the control and registers any needed javascript resources.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ExecuteProgressCtrl");

            // When the top bar is hidden, the extra class on the bottom container lets its styling
            // change to match.
            if (!ShowTopProgress)
            {
                TopProgressBarContainer.Visible = false;
                BottomProgressBarContainer.Attributes["class"] += " wrExecuteProgressBottomContainer_NoTop";
            }
        }

        /// <summary>
        /// Sets the page info.
        /// </summary>
        public PageInfo PageInfo
        {
            // Write-only. The whole control is visible only when the report shows status, so
            // value.Report must be set.
            set
            {
                this.Visible              = value.Report.ShowStatus;
            }
        }

        public bool ShowTopProgress { get; set; }

        /// <summary>
        /// Standard load callback.
        /// </summary>
        /// <param name="showTopProgressBar">Whether to show the top progress bar or not.</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent LoadCallback(bool showTopProgressBar)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("ExecuteProgressCtrl"); 
            var ctrl = (ExecuteProgressCtrl)controlLoader.UserControl;
            // Both values must be set before Render so the rendered control reflects them.
            ctrl.PageInfo = pageInfo;
            ctrl.ShowTopProgress = showTopProgressBar;

            return controlLoader.Render("ExecuteProgressTitleLbl");
        }
    }
}
