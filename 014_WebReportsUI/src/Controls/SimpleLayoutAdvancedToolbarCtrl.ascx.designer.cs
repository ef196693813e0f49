namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedToolbarCtrl {

        protected global::WebReports.UI.Controls.PopupMenuCtrl wrSimpleAlignHorizMenuId;

        protected global::WebReports.UI.Controls.PopupMenuCtrl wrSimpleAlignVerticalMenuId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBControlSection;

        protected global::System.Web.UI.HtmlControls.HtmlImage UndoBtn;

        protected global::System.Web.UI.HtmlControls.HtmlImage RedoBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBOptionsSection;

        protected global::System.Web.UI.HtmlControls.HtmlImage SimpleLayoutTBOptionsBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBStyleSection;

        protected global::WebReports.UI.Controls.DropDownCtrl FontNameList;

        protected global::WebReports.UI.Controls.NumericEditCtrl FontSize;

        protected global::System.Web.UI.HtmlControls.HtmlImage BoldBtn;

        protected global::System.Web.UI.HtmlControls.HtmlImage ItalicBtn;

        protected global::System.Web.UI.HtmlControls.HtmlImage UnderlineBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBColorSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ForegroundColorBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl BackgroundColorBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBFormatSection;

        protected global::System.Web.UI.HtmlControls.HtmlImage FormatCellsBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBAlignSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AlignHorizBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AlignVerticalBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBThemeSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutTBThemeLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect ThemeDD;
    }
}
