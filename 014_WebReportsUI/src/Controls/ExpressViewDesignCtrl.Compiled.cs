namespace WebReports.UI.Controls
{
    /// <summary>
    /// The controls 007's compiled ExpressView designer (expressviewdesignctrl_ascx) builds that the designer file above
    /// does not declare: its toolbar buttons, design splitter, data fields, filters tab and the chart's type, data and
    /// appearance tabs.
    /// </summary>
    public partial class ExpressViewDesignCtrl
    {
        protected ImageBtn AddSeriesBtn;
        protected ModernColorChooser BeginColorChooser;
        protected System.Web.UI.HtmlControls.HtmlGenericControl BeginColorLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeColumnandBarDescription;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeLineAreaDescription;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartTypeMiscDescription;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartTypePieandSingleSeriesDescription;
        protected System.Web.UI.HtmlControls.HtmlSelect ColorThemeSelect;
        protected NestedDataFieldsCtrl DataFieldsCtrl;
        protected ModernColorChooser EndColorChooser;
        protected System.Web.UI.HtmlControls.HtmlGenericControl EndColorLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceAxisMaxLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceAxisMinLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceExcludeValuesLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceGreaterThanLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceLessThanLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceSortDataByLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewAppearanceValueAxisLimitsLbl;
        protected System.Web.UI.HtmlControls.HtmlButton ExpressViewChartButton;
        protected SearchableDropDownCtrl ExpressViewChartDataLabelsSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesSeriesLbl;
        protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesSeriesSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesXLbl;
        protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesXSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataScatterSeriesYLbl;
        protected SearchableDropDownCtrl ExpressViewChartDataScatterSeriesYSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartDataValuesLbl;
        protected SearchableDropDownCtrl ExpressViewChartDataValuesSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartKPIMaxValuesMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartKPINoLabelsMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartLabelDropZoneErrorMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartLabelsDropZone;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartLabelsNoGroupValuesMsg;
        protected ImageBtn ExpressViewChartLabelsSearchDDAddBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartLabelsTooManyValuesMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartMaxTwoLabelsMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartNoReportFooterLabelsMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartParetoMultiValuesNoLabelMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartParetoSingleLabelMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartParetoSingleValueMsg;
        protected SearchableDropDownCtrl ExpressViewChartSeriesLabelsSearchDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartSingleSeriesMultiValuesNoLabelMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartSingleSeriesSingleLabelMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartSingleSeriesSingleValueMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartValueDropZoneErrorMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartValuesDropZone;
        protected ImageBtn ExpressViewChartValuesSearchDDAddBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewChartValuesTooManyLabelsMsg;
        protected SplitterCtrl ExpressViewDesignSplitter;
        protected System.Web.UI.HtmlControls.HtmlButton ExpressViewFilterButton;
        protected TabCtrl ExpressViewFiltersTabCtrl;
        protected System.Web.UI.HtmlControls.HtmlButton ExpressViewFormatButton;
        protected ModernColorChooser ExpressViewFormatFontColor;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewFormatStylingFontAttributesLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewLegendDisplayLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewLiveDataBtnText;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewPointLabelsContentLbl;
        protected System.Web.UI.HtmlControls.HtmlButton ExpressViewSettingsButton;
        protected System.Web.UI.HtmlControls.HtmlButton ExpressViewSortsButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewVizAppearanceChartTitleLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewVizAppearanceXAxisTitleLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExpressViewVizAppearanceYAxisTitleLbl;
        protected NumericEditCtrl ExpressViewVizExcludeGreaterThan;
        protected NumericEditCtrl ExpressViewVizExcludeLessThan;
        protected NumericEditCtrl ExpressViewVizValueAxisMax;
        protected NumericEditCtrl ExpressViewVizValueAxisMin;
        protected CustomCheckboxCtrl LegendDisplayBottom;
        protected CustomCheckboxCtrl LegendDisplayNone;
        protected CustomCheckboxCtrl LegendDisplayRight;
        protected ImageBtn RemoveSeriesBtn;
        protected System.Web.UI.HtmlControls.HtmlSelect SortDataByDirectionSelect;
        protected System.Web.UI.HtmlControls.HtmlSelect SortDataBySelect;
        protected System.Web.UI.HtmlControls.HtmlGenericControl TopToolbarFirstSeparator;
    }
}
