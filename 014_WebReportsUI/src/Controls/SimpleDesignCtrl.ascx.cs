/*
 * Hosts the simple report design wizard. Initialize hands the shared PageInfo to the info,
 * categories, sorts, filters, layout, options and toolbar controls, then sets the design type. The
 * ReportType setter also passes the type to the layout and info controls and stores a title-cased
 * copy in the request items. Page_Load removes tabs the setup data makes unneeded, works out the
 * first tab and adapts the wizard to the design type. The static Ajax methods take the client's
 * report for each design type and hand it to SimpleDesign for saving.
 */
namespace WebReports.UI.Controls
{
    using System;
    using System.Web;
    using WebReports.Ajax;
    using WebReports.Api.Common;
    using WebReports.Api.Programmability;
    using WebReports.Api.Reports;
    using WebReports.UI.Callbacks;
    using WebReports.UI.Client;

    public partial class SimpleDesignCtrl : BaseDesignCtrl
    {
        private readonly static Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Defaults to Express. Page_Load uses it to choose between the Advanced/CrossTab wizard
        /// setup and the Express one.
        /// </summary>
        private ReportDesignType reportType = ReportDesignType.Express;

        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);

            this.SimpleInfoCtrl.PageInfo = pageInfo;
            this.SimpleCategoriesCtrl.PageInfo = pageInfo;
            this.SimpleSortsCtrl.PageInfo = pageInfo;
            this.SimpleFiltersCtrl.PageInfo = pageInfo;
            this.SimpleLayoutCtrl.PageInfo = pageInfo;
            this.SimpleOptionsCtrl.PageInfo = pageInfo;

            this.SimpleDesignToolbarCtrl.PageInfo = pageInfo;

            // Initialize resets the type to Express every time. A caller that wants Advanced or
            // CrossTab must set ReportType after calling Initialize.
            this.ReportType = ReportDesignType.Express;
        }

        /// <summary>
        /// Read only in the Express branch of Page_Load. A new report opens on the computed default
        /// tab; an existing report opens on layout.
        /// </summary>
        private bool isNew = false;

        public ReportDesignType ReportType
        {
            set
            {
                reportType = value;

                this.SimpleLayoutCtrl.ReportType = value;
                this.SimpleInfoCtrl.ReportType = value;

                // The enum name is lowered and then title-cased, so CrossTab is stored as
                // "Crosstab". The layout controls build help keys such as "tabCrosstabLayout" from
                // this request item.
                HttpContext.Current.Items["reporttype"] = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToString().ToLower());
            }
        }

        public bool IsNew
        {
            set
            {
                isNew = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "SimpleDesignCtrl", "SimpleReport", "FontDropDownCtrl", "SimpleInfoCtrl" });

            // When setup supplies a default report name, the info tab is not needed, so it is
            // deleted below.
            bool reportNameGiven = !String.IsNullOrEmpty(PageInfo.SetupData.DefaultReportName);
            bool hasEntityObject = PageInfo.SetupData.ApiReportOptions.HasEntityObject;
            bool suppressSortsInterface = PageInfo.SetupData.SuppressSortsInterface ?? false;
            bool suppressFiltersInterface = PageInfo.SetupData.SuppressFiltersInterface ?? false;

            // Cancel is disabled only for API use when no FileChooserSave action event is defined.
            // For Express, this flag also chooses the finish button name.
            SimpleDesignTabCtrl.IsWizardCancelButtonDisabled = IsApi && !PageInfo.SetupData.ActionEvents.IsEventDefined(ActionEventType.FileChooserSave);

            if (reportNameGiven)
            {
                SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("info");
            }

            if (hasEntityObject)
            {
                SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("categories");

                // we need to save the default category so that we can get the name from it
                var clientCatagories = new ClientReportCategories() { Categories = new System.Collections.Generic.List<ClientReportCategory>() };
                // Saves a single category with an empty Category and the API entity name, so the
                // report has a category even though the categories tab is gone.
                clientCatagories.Categories.Add(new ClientReportCategory() { Category = String.Empty, Name = PageInfo.SetupData.ApiReportOptions.EntityName });
                clientCatagories.Save(PageInfo);
            }

            if (suppressSortsInterface)
            {
                SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("sorts");
            }

            if (suppressFiltersInterface)
            {
                SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("filters");
            }

            // Picks the first tab still present, in the order info, categories, sorts, filters,
            // layout. For example, with a name given, an entity object, sorts suppressed and
            // filters not suppressed, the result is "filters". With no name given, the result is
            // always "info".
            string defaultSelectedTab = reportNameGiven ? (hasEntityObject ? (suppressSortsInterface ? (suppressFiltersInterface ? "layout" : "filters") : "sorts") : "categories") : "info";

            #region Advanced or CrossTab, setup wizard

            // Advanced and CrossTab hide the toolbar and delete the options tab. The Express
            // branch keeps both.
            if (this.reportType == ReportDesignType.Advanced ||
                this.reportType == ReportDesignType.CrossTab)
            {
                this.SimpleDesignToolbarCtrl.Visible = false;
                SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("options");
                
                // CrossTab also drops sorts. If sorts was the default tab, the next tab still
                // present is selected instead.
                if (this.reportType == ReportDesignType.CrossTab)
                {
                    SimpleDesignTabCtrl.TabItems.DeleteTabItemByKey("sorts");

                    if (defaultSelectedTab == "sorts")
                    {
                        defaultSelectedTab = suppressFiltersInterface ? "layout" : "filters";
                    }
                }

                // The adjustment above for CrossTab keeps this from looking up the deleted sorts
                // tab.
                SimpleDesignTabCtrl.TabItems.GetTabItemByKey(defaultSelectedTab).Selected = true;
            }

            #endregion

            #region Express, setup wizard

            else
            {
                // With Cancel disabled, the wizard finishes with a plain save; otherwise it
                // finishes with save-and-close.
                SimpleDesignTabCtrl.FinishName = SimpleDesignTabCtrl.IsWizardCancelButtonDisabled ? "SaveBtn" : "SaveAndCloseBtn";

                // select tab
                SimpleDesignTabCtrl.TabItems.GetTabItemByKey(isNew ? defaultSelectedTab : "layout").Selected = true;

                SimpleDesignTabCtrl.TabStripOuterContainerCssClass = "wrExpressTabStripOuterContainer";
            }

            #endregion
        }

        #region Ajax Methods

        [AjaxMethod()]
        public static SaveSimpleReportResponse SaveAdvancedCallback(ClientAdvancedReport advancedReport, bool saveAsAdvanced, bool forceSave, string udfData)
        {
            // Static Ajax entry points have no control instance, so the PageInfo is taken from the
            // session.
            var pageInfo = SessionVar.GetPageInfo(true);

            // IsSaveOnFinish is passed to the save. When it is off, the report XML is kept in
            // session under "reportdata".
            var response = SimpleDesign.SaveAdvancedCallbackProcess(pageInfo, advancedReport, saveAsAdvanced, forceSave, pageInfo.SetupData.General.IsSaveOnFinish);

            if (!pageInfo.SetupData.General.IsSaveOnFinish)
            {
                HttpContext.Current.Session["reportdata"] = pageInfo.Report.GetXml();
            }

            return response;
        }

        [AjaxMethod()]
        public static SaveSimpleReportResponse SaveCrossTabCallback(ClientCrossTabReport crossTabReport, bool saveAsAdvanced, bool forceSave, string udfData)
        {
            var pageInfo = SessionVar.GetPageInfo(true);

            // Same flow as the Advanced callback, using the cross tab save process.
            var response = SimpleDesign.SaveCrossTabCallbackProcess(pageInfo, crossTabReport, saveAsAdvanced, forceSave, pageInfo.SetupData.General.IsSaveOnFinish);

            if (!pageInfo.SetupData.General.IsSaveOnFinish)
            {
                HttpContext.Current.Session["reportdata"] = pageInfo.Report.GetXml();
            }

            return response;
        }

        [AjaxMethod()]
        public static SaveSimpleReportResponse SaveExpressCallback(ClientExpressReport expressReport, bool saveAsAdvanced, bool forceSave, string udfData)
        {
            var pageInfo = SessionVar.GetPageInfo(true);

            // Unlike the Advanced and CrossTab callbacks, this passes udfData on and does not
            // write "reportdata" to session here.
            return SimpleDesign.SaveExpressCallbackProcess(pageInfo,
                                                           expressReport,
                                                           saveAsAdvanced,
                                                           forceSave,
                                                           udfData);
        }

        #endregion
    }
}
