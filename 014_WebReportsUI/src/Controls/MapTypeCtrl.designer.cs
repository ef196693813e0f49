namespace WebReports.UI.Controls
{
    public partial class MapTypeCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardBaseMapLbl;
        protected DropDownCtrl MapWizardInitialViewDD;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardDimensionsLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardDimensionsWrapper;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardHeightLbl;
        protected NumericEditCtrl MapWizardHeight;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardWidthLbl;
        protected NumericEditCtrl MapWizardWidth;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardFitToCell;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardColorsLbl;
        protected ColorThemeChooserCtrl MapWizardColorThemeChooser;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox MapWizardShowLegendCB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardShowLegendLbl;
    }
}
