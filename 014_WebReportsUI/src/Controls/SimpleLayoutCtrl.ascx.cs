/*
 * Switches the layout step between the advanced and cross tab layout controls according to the
 * design type, and passes PageInfo to both. ReportType must be set before Page_Load. Advanced
 * gives a non-stylable advanced layout, Express gives a stylable one, and CrossTab shows only the
 * cross tab control.
 */
namespace WebReports.UI.Controls
{
    using System;
    using WebReports.Api.Common;
    using WebReports.UI.Callbacks;

    public partial class SimpleLayoutCtrl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Defaults to Advanced. SimpleDesignCtrl overwrites it through its own ReportType setter.
        /// </summary>
        private ReportDesignType reportType = ReportDesignType.Advanced;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "SimpleLayoutCtrl" });

            switch (reportType)
            {
                case ReportDesignType.Advanced:
                    SimpleLayoutCrossTabCtrl.Visible = false;
                    SimpleLayoutAdvancedCtrl.Stylable = false;
                    break;
                case ReportDesignType.Express:
                    SimpleLayoutCrossTabCtrl.Visible = false;
                    SimpleLayoutAdvancedCtrl.Stylable = true;
                    break;
                case ReportDesignType.CrossTab:
                    // CrossTab leaves Stylable unset, so the hidden advanced control keeps its
                    // default of false.
                    SimpleLayoutAdvancedCtrl.Visible = false;
                    break;
            }

            // Formats the enum directly, for example "tabCrossTabLayout". The child controls
            // instead use the title-cased request item.
            UIExtentions.AddHelpKey(this, String.Format("tab{0}Layout", reportType));
        }

        public PageInfo PageInfo
        {
            set
            {
                // Both children receive PageInfo, whichever one ends up visible.
                SimpleLayoutCrossTabCtrl.PageInfo = value;
                SimpleLayoutAdvancedCtrl.PageInfo = value;
            }
        }

        public ReportDesignType ReportType
        {
            set
            {
                reportType = value;
            }
        }
    }
}
