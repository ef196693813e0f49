/*
 * Server side of the panel for the default border of dashboard tiles. It holds a uniform-border
 * switch with its colour and width, a colour, width, icon and label for each of the four sides,
 * and a corner radius. The server code only registers the panel's script and passes the PageInfo
 * on to child controls; it reads or writes no border values. Initialize must run before Page_Load,
 * since Page_Load throws when PageInfo is unset.
 */
using System;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class DashboardBordersCtrl : WebReports.UI.Client.BaseCtrl
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
        /// <summary>
        /// Uniform border settings, used alongside the four per-side groups below.
        /// </summary>
        protected ModernColorChooser DashboardFormatDefaultTileBordersUniformBorderColor;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersUniformBorderWidth;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersRadius;
        protected CustomCheckboxCtrl DashboardFormatDefaultTileBordersUniformBorder;
        /// <summary>
        /// Each side has an icon, a label, a colour chooser and a width editor.
        /// </summary>
        protected HtmlImage DashboardFormatDefaultTileBordersTopBorderImg;
        protected HtmlGenericControl DashboardFormatDefaultTileBordersTopBorderLbl;
        protected ModernColorChooser DashboardFormatDefaultTileBordersTopBorderColor;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersTopBorderWidth;
        protected HtmlImage DashboardFormatDefaultTileBordersRightBorderImg;
        protected HtmlGenericControl DashboardTileFormatRightBorderColorLbl;
        protected ModernColorChooser DashboardFormatDefaultTileBordersRightBorderColor;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersRightBorderWidth;
        protected HtmlImage DashboardFormatDefaultTileBordersBottomBorderImg;
        protected HtmlGenericControl DashboardTileFormatBottomBorderColorLbl;
        protected ModernColorChooser DashboardFormatDefaultTileBordersBottomBorderColor;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersBottomBorderWidth;
        protected HtmlImage DashboardFormatDefaultTileBordersLeftBorderImg;
        protected HtmlGenericControl DashboardTileFormatLeftBorderColorLbl;
        protected ModernColorChooser DashboardFormatDefaultTileBordersLeftBorderColor;
        protected NumericEditCtrl DashboardFormatDefaultTileBordersLeftBorderWidth;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "DashboardBordersCtrl" });

            // Fails loudly instead of rendering the panel without a PageInfo.
            if (PageInfo == null)
            {
                throw new Exception("PageInfo needs to be set for DashboardBordersCtrl to render");
            }
        }

        /// <summary>
        /// Passes the PageInfo to the uniform-border checkbox, the uniform and per-side width
        /// editors and the radius editor. The colour choosers, icons and labels are not given it.
        /// </summary>
        public override void Initialize(PageInfo pageInfo)
        {
            // The base call comes first, so this control's own PageInfo is set before its
            // children's.
            base.Initialize(pageInfo);

            DashboardFormatDefaultTileBordersUniformBorder.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersUniformBorderWidth.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersTopBorderWidth.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersBottomBorderWidth.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersLeftBorderWidth.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersRightBorderWidth.PageInfo = pageInfo;
            DashboardFormatDefaultTileBordersRadius.PageInfo = pageInfo;
        }
    }
}
