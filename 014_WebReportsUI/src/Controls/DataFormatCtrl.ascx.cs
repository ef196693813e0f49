using System;
using System.Web.UI;
using Ajax = WebReports.Ajax;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Data format control
    /// </summary>
    public partial class DataFormatCtrl : UserControl
    {
        #region "Events"

        /// <summary>
        /// page load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register JS
            this.RegisterJavascriptResource("DataFormatCtrl", false);

            // Help scenario
            UIExtentions.AddHelpKey(this, "tabCellFormatNumber");
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Set PageInfo object
        /// </summary>
        public PageInfo PageInfo
        {
            // Both child controls receive the same page info; this must be set before they render.
            set
            {
                this.ListContentCtrl.PageInfo = value;
                DataFormatDecimalPlaces.PageInfo = value;
            }
        }
        #endregion
    }
}
