using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Borders dialog used for Report Services formatting.
    /// </summary>
    public partial class BordersDialog : UserControl
    {

        #region Base Methods

        /// <summary>
        /// Attach scripts.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Client script for the dialog.
            UIUtilities.RegisterJavascriptResource(this, "BordersDialog");
        }
        #endregion

        #region Additional Properties
        /// <summary>
        /// Set page info on each ctrl.
        /// </summary>
        public PageInfo PageInfo
        {
            // Set-only. Only the four width editors receive the page info; the colour pickers are
            // not given it.
            set
            {
                BorderWidthT.PageInfo = value;
                BorderWidthL.PageInfo = value;
                BorderWidthR.PageInfo = value;
                BorderWidthB.PageInfo = value;
            }
        }
        #endregion

        //******************************************************* 
        //*  Callbacks
        //*******************************************************      
        #region Callbacks


        /// <summary>
        /// Callback to load the dialog.
        /// </summary>
        [AjaxMethod()]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();


            // load the main dialog
            ControlLoader control = new ControlLoader(pageInfo);
            // LoadControl returns the control, so the page info can be set before Render.
            BordersDialog ctrl = (BordersDialog)control.LoadControl("BordersDialog");
            ctrl.PageInfo = pageInfo;

            // build the response
            return control.Render("BordersTitleLbl");
        }

        #endregion
    }
}
