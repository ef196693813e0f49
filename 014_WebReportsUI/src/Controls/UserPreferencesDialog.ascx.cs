/*
 * Builds the user preferences dialog. It removes each tab whose feature the setup data turns off,
 * and sets up the grid columns and checkboxes of the tabs that remain. LoadCallback is the Ajax
 * entry point: it loads the control through a ControlLoader, gives it the session's PageInfo and
 * returns the rendered output. The PageInfo setter must run before Page_Load, because Page_Load
 * reads pageInfo without a null check.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class UserPreferencesDialog : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl UserPreferencesTabs;
        protected HtmlGenericControl UserPreferencesTutorialsDescription;
        protected CustomCheckboxCtrl UserPrefTutorialsEVOverviewEnableCB;
        protected CustomCheckboxCtrl UserPrefTutorialsEVTipsEnableCB;
        protected HtmlAnchor UserPrefTutorialsEVTipsResetBtn;
        protected HtmlGenericControl UserPrefTutorialsEVTipsResetMsg;
        protected HtmlAnchor UserPrefTutorialsEVTipsResetUndo;
        protected HtmlGenericControl UserPreferencesGeneralDescription;
        protected HtmlGenericControl UserPreferenceDashboardFieldsetLbl;
        protected HtmlGenericControl UserPreferenceDashboardPromptKeywordByDefaultLbl;
        protected HtmlGenericControl UserPreferencesStartupReportsDescription;
        protected SplitterCtrl StartupReportsSplitter;
        protected ReportsCtrl ReportsCtrl;
        protected ImageBtn AddBtn;
        protected GridCtrl StartupReportsGrid;
        protected HtmlGenericControl UserPreferencesUserReportsDescription;
        protected GridCtrl UserReportsGrid;

        private PageInfo pageInfo;

        /// <summary>
        /// Each feature check removes a tab by key, and columns are added only for the tabs that
        /// remain.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new [] { "UserPreferencesDialog", "CustomCheckboxCtrl" }, false);

            // A maximum of zero startup reports turns the feature off, so the startup tab and its
            // report list and grid setup are skipped.
            if (pageInfo.SetupData.General.UserStartupReportMaxNum == 0)
            {
                UserPreferencesTabs.TabItems.DeleteTabItemByKey("startup");
            }
            else
            {
                // The columns are added in this order: a resizable name column bound to key
                // "name", then move-up, move-down and delete template columns.
                ReportsCtrl.LoadData("");

                var col = StartupReportsGrid.Columns.AddNewColumn();
                col.Id = "UserPreferencesStartupReportName";
                col.Key = "name";
                col.Resizable = true;

                col = StartupReportsGrid.Columns.AddNewColumn();
                col.Template.TemplateType = HtmlTableColumnTemplateType.MoveUp;

                col = StartupReportsGrid.Columns.AddNewColumn();
                col.Template.TemplateType = HtmlTableColumnTemplateType.MoveDown;

                col = StartupReportsGrid.Columns.AddNewColumn();
                col.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
            }

            if (!pageInfo.SetupData.General.UserAllowUserReports)
            {
                UserPreferencesTabs.TabItems.DeleteTabItemByKey("user");
            }
            else
            {
                // User reports get only a resizable name column and a delete column, with no move
                // columns.
                var col = UserReportsGrid.Columns.AddNewColumn();
                col.Id = "UserPreferencesUserReportName";
                col.Key = "name";
                col.Resizable = true;

                col = UserReportsGrid.Columns.AddNewColumn();
                col.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
            }

            // The general tab stays only when both the new-visualization button and the keyword
            // options are enabled.
            if (!pageInfo.SetupData.General.IsShowDashboardNewVisualizationButton || !pageInfo.SetupData.General.IsVisualizationShowKeyword)
            {
                UserPreferencesTabs.TabItems.DeleteTabItemByKey("general");
            }

            // The tutorials tab is removed only when both availabilities are Locked. If just one
            // is locked, only that one's controls are hidden below.
            if (pageInfo.SetupData.General.IsShowTutorialExpressView == wrTutorialAvailability.Locked &&
                pageInfo.SetupData.General.IsShowTipsExpressView == wrTutorialAvailability.Locked)
            {
                UserPreferencesTabs.TabItems.DeleteTabItemByKey("tutorials");
            }
            else
            {
                UserPrefTutorialsEVOverviewEnableCB.PageInfo = pageInfo;
                UserPrefTutorialsEVTipsEnableCB.PageInfo = pageInfo;

                if (pageInfo.SetupData.General.IsShowTutorialExpressView == wrTutorialAvailability.Locked)
                {
                    UserPrefTutorialsEVOverviewEnableCB.Visible = false;
                }

                if (pageInfo.SetupData.General.IsShowTipsExpressView == wrTutorialAvailability.Locked)
                {
                    // Locking tips also hides the reset button, its message and the undo link.
                    UserPrefTutorialsEVTipsEnableCB.Visible = false;
                    UserPrefTutorialsEVTipsResetBtn.Visible = false;
                    UserPrefTutorialsEVTipsResetMsg.Visible = false;
                    UserPrefTutorialsEVTipsResetUndo.Visible = false;
                }
            }
        }

        /// <summary>
        /// The setter also passes the value to ReportsCtrl, so that child control must exist when
        /// the setter runs.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                ReportsCtrl.PageInfo = value;
            }
        }

        /// <summary>
        /// Reads PageInfo from the session, loads this control by name and assigns PageInfo before
        /// Render, then returns the output rendered with the title's language id.
        /// </summary>
        [AjaxMethod]
        public static ResponseContent LoadCallback()
        {
            var pageInfo = SessionVar.GetPageInfo();

            var loader = new ControlLoader(pageInfo);
            loader.LoadControl("UserPreferencesDialog");
            ((UserPreferencesDialog) loader.UserControl).PageInfo = pageInfo;

            return loader.Render("UserPreferencesTitleLbl");
        }
    }
}
