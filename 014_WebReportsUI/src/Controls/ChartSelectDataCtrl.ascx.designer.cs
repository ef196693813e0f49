namespace WebReports.UI.Controls
{
	public partial class ChartSelectDataCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartTabSelectDataInstructions;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardSelectDataLbl;
		protected DataDropDownCtrl ChartDataSelectorSeriesInColumnsLabelsDD;
		protected DataDropDownCtrl ChartDataSelectorSeriesInColumnsValuesDD;
		protected DataDropDownCtrl ChartDataSelectorSeriesInColumnsCombinationValuesDD;
		protected global::System.Web.UI.HtmlControls.HtmlSelect ChartDataSelectorCombinationRenderTypeDD;
		protected DataDropDownCtrl ChartDataSelectorPointsInCellsValueDD;
		protected DataDropDownCtrl ChartDataSelectorPointsInCellsLabelDD;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDataSelectorLegacyDataValuesLabel;
		protected DataDropDownCtrl ChartDataSelectorLegacyDataValuesDD;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDataSelectorLegacyDataLabelsLabel;
		protected DataDropDownCtrl ChartDataSelectorLegacyDataLabelsDD;
		protected DataDropDownCtrl ChartDataSelectorLegacySeriesLabelsDD;
		protected DataDropDownCtrl ChartDataSelectorLegacyBubbleSizesDD;
		protected DataDropDownCtrl ChartDataSelectorLegacyBubbleLabelsDD;
		protected DataDropDownCtrl ChartDataSelectorScatterMultiSeriesXValuesDD;
		protected DataDropDownCtrl ChartDataSelectorScatterMultiSeriesYValuesDD;
		protected DataDropDownCtrl ChartDataSelectorScatterMultiSeriesBubbleSizesDD;
		protected DataDropDownCtrl ChartDataSelectorScatterMultiSeriesBubbleLabelsDD;
		protected ImageBtn ChartDataLayoutButton;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardOtherOptionsLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardSortByLbl;
		protected global::System.Web.UI.HtmlControls.HtmlSelect ChartWizardSortBySelect;
		protected global::System.Web.UI.HtmlControls.HtmlSelect ChartWizardSortDirectionSelect;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardMinPlotDataValueLbl;
		protected NumericEditCtrl ChartWizardMinPlotDataValue;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardMaxPlotDataValueLbl;
		protected NumericEditCtrl ChartWizardMaxPlotDataValue;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardOtherCategoryPcntLbl;
		protected NumericEditCtrl ChartWizardOtherCategoryPcnt;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardAxisLowerBoundLbl;
		protected NumericEditCtrl ChartWizardAxisLowerBound;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardAxisUpperBoundLbl;
		protected NumericEditCtrl ChartWizardAxisUpperBound;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardAlignDataLabelsContainer;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox ChartWizardAlignDataLabelsCB;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardAlignDataLabelsLbl;
	}
}
