namespace WebReports.UI.Controls {

  public partial class ChartAppearanceCtrl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTabAppearanceInstructions;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardColorsLbl;
    protected ColorThemeChooserCtrl ChartWizardColorThemeChooser;
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox ChartWizardIs3DCB;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardIs3DLbl;
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox ChartWizardUseScrollCB;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartUseScroll;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartAppearanceLabels;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardChartTitleLbl;
    protected global::System.Web.UI.HtmlControls.HtmlInputText ChartWizardTitle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardXAxisTitleLbl;
    protected global::System.Web.UI.HtmlControls.HtmlInputText ChartWizardXAxisTitle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardYAxisTitleLbl;
    protected global::System.Web.UI.HtmlControls.HtmlInputText ChartWizardYAxisTitle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardPointLabelsLbl;
    protected global::System.Web.UI.HtmlControls.HtmlSelect ChartWizardPointLabelsSelect;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardLegendPositionLbl;
    protected global::System.Web.UI.HtmlControls.HtmlSelect ChartWizardLegendTypeSelect;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardLabelFontLbl;
    protected FontDropDownCtrl ChartWizardLabelFont;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartAxesBtnLbl;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatButton;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardNumberFormatLbl;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl BenchmarkLinesButtonContainer;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl BenchmarkLinesButton;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardBenchmarkLinesLbl;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ConditionalChartFormattingButton;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardConditionalChartFormatLbl;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartAppearanceOtherAttributes;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartAppearanceAdvancedAttributes;
  }
}
