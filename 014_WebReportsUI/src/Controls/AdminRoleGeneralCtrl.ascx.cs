/*
 * Renders the per-role general settings panel as a user control and fills it from the stored role.
 * An Ajax call to LoadCallback builds the control through ControlLoader, hands it the session's
 * PageInfo and the role name, and then renders it. Page_Load registers the script and fills every
 * dropdown's option list before it calls LoadData. LoadData copies each RoleGeneral value into its
 * field or selects the matching option. PageInfo and Name must be set before the control loads,
 * because the option texts, the time-zone list and the role lookup all read them. Edited values
 * come back in the general parcel that AdminRoleSaveManager.SaveGeneralData writes onto the role.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Roles;
using WebReports.Ajax;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    public class AdminRoleGeneralCtrl : UserControl
    {
        protected HtmlGenericControl AdminRoleGeneral;
        protected HtmlImage CloseBtn;

        protected HtmlGenericControl AdminGeneralReportPath;
        protected AdminCheckableTextInputCtrl ReportPath;

        protected HtmlGenericControl AdminGeneralDateFormat;
        protected AdminWrappedInputCtrl DateFormat;

        protected HtmlGenericControl AdminGeneralTimeFormat;
        protected AdminWrappedInputCtrl TimeFormat;

        protected HtmlGenericControl AdminGeneralDateTimeFormat;
        protected AdminWrappedInputCtrl DateTimeFormat;

        protected HtmlGenericControl AdminGeneralNumericSeparator;
        protected AdminWrappedInputCtrl SeparatorSymbol;

        protected HtmlGenericControl AdminGeneralNumericCurrency;
        protected AdminWrappedInputCtrl CurrencySymbol;

        protected HtmlGenericControl AdminGeneralNumericDecimal;
        protected AdminWrappedInputCtrl DecimalSymbol;

        protected HtmlGenericControl AdminGeneralServerTimeZoneOffset;
        protected NumericEditCtrl ServerTimeZoneOffset;

        protected HtmlGenericControl AdminGeneralTimeZoneName;
        protected HtmlTableCell Td2;
        protected HtmlSelect ClientTimeZoneName;

        protected HtmlGenericControl AdminGeneralShowDesignGrid;
        protected HtmlSelect ShowGrid;

        protected HtmlGenericControl AdminGeneralShowAdvancedReports;
        protected HtmlSelect ShowAdvancedReports;

        protected HtmlGenericControl AdminGeneralShowCrosstabReports;
        protected HtmlSelect ShowCrosstabReports;

        protected HtmlGenericControl AdminGeneralShowCrosstabWizard;
        protected HtmlSelect ShowCrosstabWizard;

        protected HtmlGenericControl AdminGeneralShowDashboardReports;
        protected HtmlSelect ShowDashboardReports;

        protected HtmlGenericControl AdminGeneralShowChainedReports;
        protected HtmlSelect ShowChainedReports;

        protected HtmlGenericControl AdminGeneralShowExpressViews;
        protected HtmlSelect ShowExpressViews;

        protected HtmlGenericControl AdminGeneralAllowExpressViewLiveEdit;
        protected HtmlSelect AllowExpressViewLiveEdit;

        protected HtmlGenericControl AdminRoleAllowReportCustomSQLObjects;
        protected HtmlSelect AllowReportCustomSQLObjects;

        protected HtmlGenericControl AdminGeneralDatabaseTimeout;
        protected NumericEditCtrl DbTimeout;

        protected HtmlGenericControl AdminGeneralReadFilterValues;
        protected HtmlSelect ReadFilterValues;

        protected HtmlGenericControl AdminGeneralShowScheduleReports;
        protected HtmlSelect ShowScheduleReports;

        protected HtmlGenericControl AdminGeneralShowScheduleReportsEmail;
        protected HtmlSelect ShowScheduleReportsEmail;

        protected HtmlGenericControl AdminGeneralShowScheduleReportsManager;
        protected HtmlSelect ShowScheduleReportsManager;

        protected HtmlGenericControl AdminGeneralScheduleManagerViewLevel;
        protected HtmlSelect ScheduleManagerViewLevel;

        protected HtmlGenericControl AdminGeneralShowDashboardNewVisualizationButton;
        protected HtmlSelect DashboardShowNewVisualizationButton;

        protected HtmlGenericControl AdminGeneralCacheVisibilityLevel;
        protected HtmlSelect CacheVisibilityLevel;

        /// <summary>
        /// Supplies translated option text and the role collection, and the PageInfo setter passes
        /// it on to the two numeric editors.
        /// </summary>
        private PageInfo pageInfo;
        /// <summary>
        /// Role to show. Null means no role is loaded, so every field keeps its default and the
        /// close button is hidden.
        /// </summary>
        private string name;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "AdminRoleGeneralCtrl", false);

            // Every yes/no setting shares one three-option list. A select left out of this array
            // would have no options, so SetDropdownValue in LoadData would find nothing to select
            // for it.
            HtmlSelect[] selects = { ShowGrid, ShowCrosstabReports, ShowCrosstabWizard, ShowDashboardReports,
                                       ShowChainedReports, ShowExpressViews, ShowAdvancedReports,
                                       ReadFilterValues, ShowScheduleReports, ShowScheduleReportsEmail,
                                       ShowScheduleReportsManager, DashboardShowNewVisualizationButton, AllowExpressViewLiveEdit, AllowReportCustomSQLObjects};

            // The option lists must exist before LoadData runs, because SetDropdownValue only
            // marks an item that already exists as selected.
            SetupTrueFalseDD(selects);
            SetupScheduleManagerViewLevel();
            SetupTimeZoneName();
            LoadData();
        }

        public void LoadData()
        {
            if (name != null)
            {
                Role r = pageInfo.SetupData.Roles.GetRole(name, false);
                RoleGeneral g = r.General;

                ReportPath.Value = g.ReportPath;
                DateFormat.Value = g.DateFormat;
                TimeFormat.Value = g.TimeFormat;
                DateTimeFormat.Value = g.DateTimeFormat;
                SeparatorSymbol.Value = g.SeparatorSymbol;
                CurrencySymbol.Value = g.CurrencySymbol;
                DecimalSymbol.Value = g.DecimalSymbol;
                ServerTimeZoneOffset.Value = g.ServerTimeZoneOffset;
                SetDropdownValue(ClientTimeZoneName, g.ClientTimeZoneName);
                SetDropdownValue(ShowGrid, g.ShowGridStr);
                SetDropdownValue(ShowCrosstabReports, g.ShowCrosstabReportsStr);
                SetDropdownValue(ShowCrosstabWizard, g.ShowCrosstabWizardStr);
                SetDropdownValue(ShowDashboardReports, g.ShowDashboardReportsStr);
                SetDropdownValue(ShowChainedReports, g.ShowChainedReportsStr);
                SetDropdownValue(ShowExpressViews, g.ShowExpressViewStr);
                SetDropdownValue(AllowReportCustomSQLObjects, g.AllowReportCustomSQLObjectsStr);
                SetDropdownValue(ShowAdvancedReports, g.ShowAdvancedReportsStr);
                // Empty or missing timeout text becomes 0. Otherwise the text must be an integer:
                // "30" gives 30, and any other text makes int.Parse throw FormatException.
                DbTimeout.Value = string.IsNullOrEmpty(g.DbTimeoutStr) ? 0 : int.Parse(g.DbTimeoutStr);
                SetDropdownValue(ReadFilterValues, g.ReadFilterValuesStr);
                SetDropdownValue(ShowScheduleReports, g.ShowScheduleReportsStr);
                SetDropdownValue(ShowScheduleReportsEmail, g.ShowScheduleReportsEmailStr);
                SetDropdownValue(ShowScheduleReportsManager, g.ShowScheduleReportsManagerStr);
                ScheduleManagerViewLevel.Value = g.ScheduleManagerViewLevelStr;
                CacheVisibilityLevel.Value = g.CacheVisibilityLevelStr;
                DashboardShowNewVisualizationButton.Value = g.ShowDashboardNewVisualizationButtonStr;
                SetDropdownValue(AllowExpressViewLiveEdit, g.AllowExpressViewLiveEditStr);

                // The close button shows only while an existing role is displayed.
                CloseBtn.Style["display"] = "";
            }
            else
            {
                CloseBtn.Style["display"] = "none";
            }
        }

        /// <summary>
        /// Builds both level lists. Each starts with a blank option whose value is null, followed
        /// by three options whose text comes from the language dictionary and whose values are the
        /// fixed keys the role stores, such as "company". Unlike SetupTrueFalseDD it does not clear
        /// the lists first, so it relies on being called once per load.
        /// </summary>
        private void SetupScheduleManagerViewLevel()
        {
            ScheduleManagerViewLevel.Items.Add(GetListItem("", null, false, false));
            ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerUser", "user"));
            ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerCompany", "company"));
            ScheduleManagerViewLevel.Items.Add(GetListItem("AdminGeneralScheduleManagerAll", "all"));
            CacheVisibilityLevel.Items.Add(GetListItem("", null, false, false));
            CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityUser", "user"));
            CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityCompany", "company"));
            CacheVisibilityLevel.Items.Add(GetListItem("CacheVisibilityGlobal", "global"));
        }

        /// <summary>
        /// Adds a blank first entry and then one option for each dictionary entry. The key becomes
        /// the visible text as it stands, and the mapped value becomes the option value that
        /// LoadData matches against the role's ClientTimeZoneName.
        /// </summary>
        private void SetupTimeZoneName()
        {
            ClientTimeZoneName.Items.Add(new ListItem { Value = "", Text = "" });
            var names = AdminGeneralCultureCtrl.GetTranslatedTZNames(pageInfo);
            foreach (string id in names.Keys)
            {
                ClientTimeZoneName.Items.Add(GetListItem(id, names[id], false, false));
            }
        }

        /// <summary>
        /// Selects the item whose value equals the given string. When no item has that value,
        /// nothing changes and the select keeps showing its first, blank option.
        /// </summary>
        private void SetDropdownValue(HtmlSelect dd, string value)
        {
            ListItem li = dd.Items.FindByValue(value);
            if (li != null) li.Selected = true;
        }

        /// <summary>
        /// Reads the selected item's value by index, so SelectedIndex must point at an existing
        /// item.
        /// </summary>
        private string GetDropdownValue(HtmlSelect dd)
        {
            return dd.Items[dd.SelectedIndex].Value;
        }

        /// <summary>
        /// Shorthand for the common case: the text is a language-dictionary key and the item starts
        /// unselected.
        /// </summary>
        private ListItem GetListItem(string langId, string engId)
        {
            return GetListItem(langId, engId, false, true);
        }

        /// <summary>
        /// When getLang is true, langId is a language-dictionary key and its Html becomes the item
        /// text; otherwise langId itself is the text. engId becomes the item value. ListItem
        /// reports its text as its value when the value is null, so the blank options built here
        /// read back as an empty string.
        /// </summary>
        private ListItem GetListItem(string langId, string engId, bool setSelected, bool getLang)
        {
            return new ListItem(getLang ? pageInfo.LanguageDict.GetInfo(langId).Html :langId, engId) { Selected = setSelected };
        }

        /// <summary>
        /// Rebuilds each select with three options: a blank one, then translated True and False
        /// with the values "true" and "false", which LoadData matches against the role's string
        /// settings. Clearing first keeps a second call from doubling the options.
        /// </summary>
        private void SetupTrueFalseDD(HtmlSelect[] selects)
        {
            foreach (HtmlSelect dd in selects)
            {
                dd.Items.Clear();
                dd.Items.Add(GetListItem("", null, false, false));
                dd.Items.Add(GetListItem("True", "true"));
                dd.Items.Add(GetListItem("False", "false"));
            }
        }

        /// <summary>
        /// Write-only. It also passes the value to both numeric editors so they work from the same
        /// page context.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                ServerTimeZoneOffset.PageInfo = value;
                DbTimeout.PageInfo = value;
            }
        }

        /// <summary>
        /// Write-only. It must be set before the control loads, because LoadData reads it.
        /// </summary>
        public string Name
        {
            set { name = value; }
        }

        /// <summary>
        /// Ajax entry point that builds and renders this control for one role and only reads
        /// session state. Both setters run before Render is called, so LoadData sees the role name
        /// and the PageInfo.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadCallback(string name)
        {
            PageInfo pi = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pi);
            loader.LoadControl("AdminRoleGeneralCtrl");
            AdminRoleGeneralCtrl ctrl = (AdminRoleGeneralCtrl)loader.UserControl;
            ctrl.PageInfo = pi;
            ctrl.Name = name;

            return loader.Render();
        }
    }
}
