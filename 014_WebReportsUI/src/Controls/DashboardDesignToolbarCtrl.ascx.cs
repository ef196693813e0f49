/*
 * Code-behind for the dashboard design toolbar: the declared child controls for font, color,
 * alignment and export are set up in Page_Load from the setup data in a PageInfo. PageInfo has to
 * be assigned before Page_Load, because its setter stores the value and forwards it to the font
 * size and export controls, and Page_Load reads the default font and font size from it.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
    public class DashboardDesignToolbarCtrl : System.Web.UI.UserControl
    {
        protected HtmlImage ReportOptionsBtn;
        protected HtmlImage DashboardSaveReportBtn;
        protected HtmlImage UndoBtn;
        protected HtmlImage RedoBtn;
        protected HtmlImage FormatCellsBtn;
        protected DropDownCtrl FontNameList;
        protected HtmlImage BoldBtn;
        protected HtmlImage ItalicBtn;
        protected HtmlImage UnderlineBtn;
        protected HtmlGenericControl ForegroundColorBtn;
        protected ColorChooserCtrl ForegroundColorCtrl;
        protected HtmlGenericControl BackgroundColorBtn;
        protected ColorChooserCtrl BackgroundColorCtrl;
        protected NumericEditCtrl FontSize;
        protected HtmlImage DashboardRoundedEdgesBtn;
        protected HtmlImage AlignTopBtn;
        protected HtmlImage AlignMiddleBtn;
        protected HtmlImage AlignBottomBtn;
        protected HtmlImage AlignLeftBtn;
        protected HtmlImage AlignCenterBtn;
        protected HtmlImage AlignRightBtn;
        protected HtmlImage AlignJustifyBtn;
        protected ExportSelectCtrl ExportSelectCtrl;

        private const int FontSizeWidth = 45;
        private const int ControlFontSize = 8;
        private bool isShowNewReport = true;
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The font list is filled first so that the default font can then be checked against
            // the populated items. A default font that is not in the list leaves the drop-down's
            // own selection unchanged.
            FontNameList.PopulateWithFonts();

            // select the default font if any...
            if (FontNameList.HasItemWithValue(pageInfo.SetupData.General.DefaultFont))
                FontNameList.Value = pageInfo.SetupData.General.DefaultFont;

            // The default size comes straight from setup data, with no check that it is present.
            FontSize.Value = pageInfo.SetupData.General.DefaultFontSize;

            ExportSelectCtrl.ExecuteButtonTooltipId = "DashboardRunDashboard";
        }

        public PageInfo PageInfo
        {
            set
            {
                // The setter dereferences FontSize and ExportSelectCtrl, so it assumes the
                // declared child controls have already been instantiated.
                pageInfo = value;
                FontSize.PageInfo = value;
                ExportSelectCtrl.PageInfo = value;
            }
        }

        public bool IsShowNewReport
        {
            set
            {
                isShowNewReport = value;
            }
        }
    }
}
