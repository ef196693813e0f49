namespace WebReports.UI.Controls
{
  public partial class ExpressViewVizMenuCtrl
  {
    protected PopupMenuCtrl EVChartEditPopupMenu;
    protected PopupMenuCtrl EVTabularStructureEditPopupMenu;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeColumnandBarDescription;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTypePieandSingleSeriesDescription;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeLineAreaDescription;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeMiscDescription;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataTabInstructions;
    protected SearchableDropDownCtrl ExpressViewChartDataLabelsSearchDD;
    protected SearchableDropDownCtrl ExpressViewChartSeriesLabelsSearchDD;
    protected ImageBtn ExpressViewChartLabelsSearchDDAddBtn;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewLabelDropZoneError;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartLabelsDropZone;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataValuesLbl;
    protected SearchableDropDownCtrl ExpressViewChartDataValuesSearchDD;
    protected ImageBtn ExpressViewChartValuesSearchDDAddBtn;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewValueDropZoneError;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartValuesDropZone;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataTabScatterInstructions;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesSeriesLbl;
    protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesSeriesSearchDD;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesXLbl;
    protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesXSearchDD;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesYLbl;
    protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesYSearchDD;
    protected ImageBtn AddSeriesBtn;
    protected ImageBtn RemoveSeriesBtn;
    protected FontDropDownCtrl ExpressViewVizTitleFontFamily;
    protected ModernColorChooser ExpressViewVizTitleFontColor;
    protected NumericEditCtrl ExpressViewVizTitleFontSize;
    protected ImageBtn ExpressViewVizAppearanceAddSubtitleBtn;
    protected FontDropDownCtrl ExpressViewVizSubtitleFontFamily;
    protected ModernColorChooser ExpressViewVizSubtitleFontColor;
    protected NumericEditCtrl ExpressViewVizSubtitleFontSize;
    protected FontDropDownCtrl ExpressViewVizLabelsFontFamily;
    protected ModernColorChooser ExpressViewVizLabelsFontColor;
    protected NumericEditCtrl ExpressViewVizLabelsFontSize;
    protected NumericEditCtrl ExpressViewVizValueAxisMin;
    protected NumericEditCtrl ExpressViewVizValueAxisMax;
    protected NumericEditCtrl ExpressViewVizExcludeLessThan;
    protected NumericEditCtrl ExpressViewVizExcludeGreaterThan;
    protected global::System.Web.UI.HtmlControls.HtmlSelect SortDataBySelect;
    protected global::System.Web.UI.HtmlControls.HtmlSelect SortDataByDirectionSelect;
    protected CustomCheckboxCtrl LegendDisplayNone;
    protected CustomCheckboxCtrl LegendDisplayRight;
    protected CustomCheckboxCtrl LegendDisplayBottom;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewKPIFormatLbl;
    protected NumericEditCtrl ExpressViewVizDecimalPlaces;
    protected CustomCheckboxCtrl ExpressViewVizUseThousandsSeparator;
    protected CustomCheckboxCtrl ExpressViewVizUseCurrencySymbol;
    protected CustomCheckboxCtrl ExpressViewVizUsePercentSign;
    protected CustomCheckboxCtrl ExpressViewVizScrollCheckbox;
    protected CustomCheckboxCtrl ExpressViewChartAppearanceThemeCheckbox;
    protected CustomCheckboxCtrl ExpressViewChartAppearanceLinearRangeCheckbox;
    protected CustomCheckboxCtrl ExpressViewChartAppearanceCustomColorsCheckbox;
    protected global::System.Web.UI.HtmlControls.HtmlSelect ColorThemeSelect;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl BeginColorLbl;
    protected ModernColorChooser BeginColorChooser;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl EndColorLbl;
    protected ModernColorChooser EndColorChooser;
    protected CustomCheckboxCtrl ExpressViewChartAppearance3DCheckbox;
  }
}
