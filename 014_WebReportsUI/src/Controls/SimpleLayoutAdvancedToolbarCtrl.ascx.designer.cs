namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedToolbarCtrl {

        protected global::WebReports.UI.Controls.PopupMenuCtrl wrSimpleAlignHorizMenuId;

        protected global::WebReports.UI.Controls.PopupMenuCtrl wrSimpleAlignVerticalMenuId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBControlSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UndoBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RedoBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBOptionsSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutTBOptionsBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBStyleSection;

        protected global::WebReports.UI.Controls.FontDropDownCtrl FontNameList;

        protected global::WebReports.UI.Controls.NumericEditCtrl FontSize;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl BoldBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ItalicBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UnderlineBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBColorSection;

        protected global::WebReports.UI.Controls.ModernColorChooser ForegroundColorBtn;

        protected global::WebReports.UI.Controls.ModernColorChooser BackgroundColorBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBFormatSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FormatCellsBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBAlignSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AlignHorizBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AlignVerticalBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LayoutTBThemeSection;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutTBThemeLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect ThemeDD;
    }
}
