/*
 * Filter tab for dashboard filter options: a category picker, a break picker, and drop-downs for
 * filter type, style and sort direction with localized labels. The host sets PageInfo, Entities
 * and Sorts, which are forwarded to the child pickers, and Page_Load then fills the drop-downs
 * using the PageInfo language dictionary. Two Ajax entry points take the same inputs, a list of
 * report identifiers plus client visualizations. ReloadCallback renders a fresh instance of the
 * tab for those inputs. IsValid only reports whether they share any entity. Both rely on
 * DashboardFilterOptionsDialog.FillCommonEntitiesAndSorts.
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
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class DashboardFilterOptionsCtrl : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl DashboardFilterOptionsFilterTextLbl;
        protected CategoriesSelectCtrl CategoriesSelectCtrl;
        protected HtmlGenericControl DynamicFiltersBreakLbl;
        protected BreakSelectCtrl BreakSelectCtrl;
        protected HtmlGenericControl DynamicFiltersTypeLbl;
        protected HtmlSelect TypeDD;
        protected HtmlGenericControl DynamicFiltersStyleLbl;
        protected HtmlSelect FilterStyleDD;
        protected HtmlGenericControl DynamicFiltersSortDirectionLbl;
        protected HtmlSelect SortDirectionDD;
        protected HtmlGenericControl DataFormatButton;
        protected HtmlGenericControl DynamicFiltersFormatLbl;

        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "DashboardFilterOptionsCtrl");

            CategoriesSelectCtrl.AllowFormulas = true;

            // Each option shows localized HTML text, while its value is the ClientHelper string
            // form of the enum. pageInfo must already be set when this runs, or the dictionary
            // lookup fails.
            SortDirectionDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CrossTabDesignGroupHeaderSortDirectionAscending").Html, ClientHelper.SortDirectionToString(wrSortDirection.Ascending)));
            SortDirectionDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CrossTabDesignGroupHeaderSortDirectionDescending").Html, ClientHelper.SortDirectionToString(wrSortDirection.Descending)));

            TypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeSingleChoice").Html, ClientHelper.FilterTypeToString(wrFilterType.SingleChoice)));
            TypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeMultiChoice").Html, ClientHelper.FilterTypeToString(wrFilterType.MultiChoice)));
            TypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeRangeSlider").Html, ClientHelper.FilterTypeToString(wrFilterType.RangeSlider)));
            TypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeSingleSlider").Html, ClientHelper.FilterTypeToString(wrFilterType.SingleSlider)));

            FilterStyleDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersStyleHorizontal").Html, ClientHelper.FilterStyleToString(FilterStyle.Horizontal)));
            FilterStyleDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersStyleVertical").Html, ClientHelper.FilterStyleToString(FilterStyle.Vertical)));

            this.AddHelpKey("tabDashboardFilterOptionsFilter");
        }

        public PageInfo PageInfo
        {
            set
            {
                // The same PageInfo is handed to both child pickers so every part of the tab reads
                // the same settings.
                pageInfo = value;
                CategoriesSelectCtrl.PageInfo = value;
                BreakSelectCtrl.PageInfo = value;
            }
        }

        public EntityCollection Entities
        {
            set
            {
                CategoriesSelectCtrl.Entities = value;
            }
        }

        public ReportSortCollection Sorts
        {
            set
            {
                BreakSelectCtrl.Sorts = value;
            }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent ReloadCallback(ClientReportIdentifierList reportIdentifiers, ClientVisualizationCollection visualizations)
        {
            // This callback has no hosting page, so PageInfo comes from the session and the
            // control is created through ControlLoader rather than from markup.
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            DashboardFilterOptionsCtrl DashboardFilterOptionsCtrl = (DashboardFilterOptionsCtrl)loader.LoadControl("DashboardFilterOptionsCtrl");
            // PageInfo is set here because Page_Load dereferences it when the loaded control is
            // rendered.
            DashboardFilterOptionsCtrl.PageInfo = pageInfo;
            EntityCollection commonEntities = new EntityCollection(pageInfo);
            ReportSortCollection commonSorts = new ReportSortCollection(pageInfo);
            // The two collections start empty and end up holding only the entities and sorts
            // shared by every loadable report and every visualization.
            DashboardFilterOptionsDialog.FillCommonEntitiesAndSorts(pageInfo, reportIdentifiers, visualizations.Visualizations, commonEntities, commonSorts);
            DashboardFilterOptionsCtrl.Entities = commonEntities;
            DashboardFilterOptionsCtrl.Sorts = commonSorts;

            var responseContent = loader.Render("DashboardFilterOptionsFilterTab");
            // Data sends the common entities to the client alongside the rendered HTML.
            responseContent.Data = new ClientEntities(commonEntities);

            return responseContent;
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static bool IsValid(ClientReportIdentifierList reportIdentifiers, ClientVisualizationCollection visualizations)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            EntityCollection commonEntities = new EntityCollection(pageInfo);
            ReportSortCollection commonSorts = new ReportSortCollection(pageInfo);
            DashboardFilterOptionsDialog.FillCommonEntitiesAndSorts(pageInfo, reportIdentifiers, visualizations.Visualizations, commonEntities, commonSorts);
            // Returns false both when the sources share no entity name and when none of them could
            // be loaded or executed, since either case leaves the collection empty.
            return commonEntities.Count > 0;
        }
    }
}
