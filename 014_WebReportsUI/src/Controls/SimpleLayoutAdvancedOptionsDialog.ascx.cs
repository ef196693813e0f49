using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.Api;

namespace WebReports.UI.Controls {
    /// <summary>
    /// This dialog box is the options for simple layout report type.
    /// </summary>
    public partial class SimpleLayoutAdvancedOptionsDialog : UserControl {

        /// <summary>
        /// Called from .aspx file after all control loading.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            //JavaScript Includes.
            UIUtilities.RegisterJavascriptResource(this, new string[] { "SimpleLayoutAdvancedOptionsDialog" }, false);

            //General Section
            SuppressDetailRowLbl.Attributes["for"] = SuppressDetailRowCB.ClientID;
        }

        /// <summary>
        /// Called via Ajax whenever the dialog is opened the first time
        /// </summary>
        /// <returns>HTML of the options dialog</returns>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback() {
            // Read-only session access is declared for this callback, so it must not write session
            // state.
            PageInfo pageInfo = SessionVar.GetPageInfo();

            //Load the UI control and render its HTML
            ControlLoader loader = new ControlLoader(pageInfo);
            // The control is loaded without being handed a PageInfo, so its Page_Load must not
            // rely on one.
            loader.LoadControl("SimpleLayoutAdvancedOptionsDialog");

            // The argument names the language key used for the dialog title in the rendered
            // response.
            return loader.Render("SimpleLayoutAdvancedOptionsTitleLbl");
        }
    }
}
