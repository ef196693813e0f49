using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls {
    /// <summary>
    /// Renders the preview grid of the simple layout report together with its toolbar.
    /// </summary>
    public partial class SimpleLayoutAdvancedPreviewCtrl : UserControl {

        /// <summary>
        /// Both fields are set by the PageInfo and Editable setters, which LoadCallback calls
        /// before rendering.
        /// </summary>
        private PageInfo pageInfo;
        private bool isEditable;

        /// <summary>
        /// Called from .aspx file after all control loading.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "SimpleLayoutAdvancedPreviewCtrl", "GridCtrl", 
                "ReportCategoriesCtrl", "ReportSortsCtrl", "ReportFiltersStandardTabCtrl", "SimpleReport", "SectionShadingCtrl" }, false);

            // The toolbar is shown only when editing and at least one of styling or themes is
            // enabled in setup.
            if (!isEditable || 
                (!pageInfo.SetupData.General.IsShowExpressReportsStylingToolbar && 
                !pageInfo.SetupData.General.IsShowExpressReportsThemes)) {
                // With no toolbar above it, the preview moves up to the top of the container.
                PreviewContainer.Style["top"] = "0";
                SimpleLayoutAdvancedToolbarCtrl.Visible = false;
            }
        }

        /// <summary>
        /// Set the Page Info
        /// </summary>
        public PageInfo PageInfo {
            set {
                pageInfo = value;
                // Forwarding here means the toolbar's own Page_Load sees a PageInfo.
                SimpleLayoutAdvancedToolbarCtrl.PageInfo = value;
            }
        }

        /// <summary>
        /// Public setter for whether the simple layout preview is editable. When it is not,
        /// the toolbar is hidden
        /// </summary>
        public bool Editable {
            set {
                isEditable = value;
                // Editable state goes to the grid as well as deciding whether the toolbar appears.
                DesignGrid.Editable = value;
            }
        }

        /// <summary>
        /// Called via Ajax to load the layout of a simple report theme.
        /// </summary>
        /// <param name="name">the name of the selected theme</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ClientSimpleReportLayout GetThemeCallback(string name) {
			//Get current page info.
			PageInfo pageInfo = SessionVar.GetPageInfo();

			// Only simple report themes are looked up; an unknown name returns null to the client.
			ReportTheme theme = ReportTheme.GetTheme(pageInfo, ReportTheme.ReportThemeType.Simple, name);
			if (theme == null)
				return null;

			// Any non-null simple theme is cast directly, so a theme of another class would throw
			// here.
			ExpressReportTheme simpleTheme = (ExpressReportTheme)theme;

			return ClientSimpleReportLayout.Load(pageInfo, simpleTheme.Builder, false);
        }

        /// <summary>
        /// Called via Ajax whenever the advanced panel is shown the first time
        /// </summary>
        /// <returns>HTML of the preview panel</returns>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(bool editable) {
			//Get current page info.
			PageInfo pageInfo = SessionVar.GetPageInfo();

			//Load the UI control and render its HTML
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("SimpleLayoutAdvancedPreviewCtrl");

            // The page info and editable flag must be set after LoadControl and before Render, so
            // Page_Load sees them.
            SimpleLayoutAdvancedPreviewCtrl previewCtrl = (SimpleLayoutAdvancedPreviewCtrl) loader.UserControl;
            previewCtrl.PageInfo = pageInfo;
            previewCtrl.Editable = editable;

			// The argument names the language key used for the panel title in the rendered
			// response.
			return loader.Render("SimpleLayoutAdvancedPreviewCtrl");
		}

    }
}
