/*
 * Builds the chart tab control for the express view designer. It creates a tab control, stores it
 * in the field, ties it to the current page, sets its ID and CSS class, assigns three tab items
 * made by other builder methods, and returns it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public partial class expressviewdesignctrl_ascx : ExpressViewDesignCtrl
    {
        protected global::WebReports.UI.Controls.TabCtrl ExpressViewChartTabCtrl;

        [System.Diagnostics.DebuggerNonUserCode]
        private tabctrl_ascx __BuildControlExpressViewChartTabCtrl()
        {
            tabctrl_ascx tabControl = new tabctrl_ascx();
            // The field is set first, so it holds the same instance that is configured below and
            // returned.
            ExpressViewChartTabCtrl = tabControl;
            tabControl.InitializeAsUserControl(Page);
            tabControl.ID = "ExpressViewChartTabCtrl";
            tabControl.CssClass = "wrExpressViewChartContainer";

            // The three tab items are built and assigned in order through the same TabItem
            // property.
            TabItem firstTab = __BuildControl__control96();
            tabControl.TabItem = firstTab;
            TabItem secondTab = __BuildControl__control97();
            tabControl.TabItem = secondTab;
            TabItem thirdTab = __BuildControl__control101();
            tabControl.TabItem = thirdTab;

            return tabControl;
        }
    }
}
