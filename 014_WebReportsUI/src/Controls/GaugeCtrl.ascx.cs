/*
 * Hosts the gauge wizard. On load it registers the shared widget scripts and the gauge widget's
 * own resources and records an audit entry. Initialize hands the page info down to the gauge type
 * and gauge data child controls after the base class has taken it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.UI.Client;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class GaugeCtrl : BaseCtrl
    {
        // Web controls
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected SplitterCtrl GaugeWizardSplitter;
        protected TabCtrl GaugeTabCtrl;
        protected GaugeTypeCtrl GaugeTypeCtrl;
        protected GaugeDataCtrl GaugeDataCtrl;
        protected WidgetPreviewCtrl WizardPreviewCtrl;

        #region Load The Constructor

        protected void Page_Load(object sender, EventArgs e)
        {
            // Register widget resource files
            UIUtilities.RegisterJavascriptResource(this, new string[] { "Widget", "WidgetPreviewCtrl", "GaugeCtrl" }, false);
            // Register gauge widget resources
            UIUtilities.RegisterWidgetJavascriptResource(this, Api.Widgets.BuiltInWidgetType.Gauge.ToString(), PageInfo);

            // Audit Tracking
            Utilities.SystemAuditMgr(PageInfo, AuditTransactionType.GaugeCtrl, null);
        }

        /// <summary>
        /// The base call comes first; then the same page info object goes to both the gauge type
        /// and the gauge data controls, so all three work from one page info.
        /// </summary>
        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);
            this.GaugeTypeCtrl.PageInfo = pageInfo;
            this.GaugeDataCtrl.PageInfo = pageInfo;
        }

        #endregion
    }
}
