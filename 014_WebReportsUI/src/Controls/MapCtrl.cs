/*
 * Hosts the map wizard: on load it registers its scripts and the Map widget script and records an
 * audit entry, and Initialize hands PageInfo to the type, locations and data tabs.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.UI.Client;
using WebReports.Ajax;
using WebReports.UI.Callbacks;
using WebReports.Api;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class MapCtrl : BaseCtrl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "MapCtrl", "Widget", "WidgetPreviewCtrl" }, false);
            UIUtilities.RegisterWidgetJavascriptResource(this, "Map", this.PageInfo);


            Utilities.SystemAuditMgr(this.PageInfo, AuditTransactionType.MapCtrl);
        }

        public override void Initialize(PageInfo pageInfo)
        {
            // Base setup runs first; the tabs need their PageInfo before their own Page_Load,
            // which builds content from it.
            base.Initialize(pageInfo);

            this.MapTypeCtrl.PageInfo = pageInfo;
            this.MapLocationsCtrl.PageInfo = pageInfo;
            this.MapDataCtrl.PageInfo = pageInfo;
        }
    }
}
