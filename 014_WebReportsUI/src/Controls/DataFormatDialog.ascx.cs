using System;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Callbacks;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// user control class of data format dialog
    /// </summary>
    public partial class DataFormatDialog : UserControl
    {
        #region "Events"

        /// <summary>
        /// Page Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register JS
            this.RegisterJavascriptResource("DataFormatDialog", false);
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Sets PageInfo object
        /// </summary>
        public PageInfo PageInfo
        {
            // Passed straight down to the inner format control, which hands it on to its children.
            set { this.DataFormatCtrl.PageInfo = value; }
        }
        #endregion

        #region "AJAX Callbacks"

        /// <summary>
        /// Loads the dialog
        /// </summary>
        /// <returns></returns>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("DataFormatDialog");
            ((DataFormatDialog)loader.UserControl).PageInfo = pageInfo;
            // The dialog is rendered with "DataFormatTitleLbl" given to the loader, and the page
            // info has to be assigned before this render call.
            return loader.Render("DataFormatTitleLbl");
        }

		#endregion
    }
}
