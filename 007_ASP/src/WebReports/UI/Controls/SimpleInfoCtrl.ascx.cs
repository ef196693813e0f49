using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Models;
using WebReports.Api.Utilities.Extension;
using WebReports.Core.Json;
using WebReports.UI.Utilities;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// The SimpleInfoCtrl control is used to display the info panel when only simple designer
    /// is operational
    /// </summary>
    public partial class SimpleInfoCtrl : WebUserControl
    {
        /// <summary>
        /// The page load event handler
        /// </summary>
        protected void Page_Load( object sender , EventArgs e )
        {
            // Runs on every load, postbacks included, because no IsPostBack check guards it; the
            // info panel layout is therefore reapplied on each request.
            SetInfoPanelLayout( );
        }
    }
}
