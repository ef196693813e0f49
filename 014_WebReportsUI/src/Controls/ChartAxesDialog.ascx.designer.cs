namespace WebReports.UI.Controls
{
	public partial class ChartAxesDialog
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl dialogChartAxes;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartAxesFormatLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartXAxisTitleLbl;
		protected global::System.Web.UI.HtmlControls.HtmlInputText ChartXAxisTitle;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartYAxisFormattingLegend;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl YAxisFormatLabel;
		protected global::System.Web.UI.HtmlControls.HtmlInputText ChartYAxisTitle;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartNumberFormatDecimalPlaces;
		protected global::System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatDecimalSymbol;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatSeparatorLbl;
		protected global::System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatThousandsSeparator;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatCurrencySymbolLbl;
		protected global::System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatCurrencySymbol;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatPercentLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AxesAssignmentLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SeriesNameLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl YAxisAssignmentLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SeriesName;
		protected global::System.Web.UI.HtmlControls.HtmlSelect SeriesYAxisSelection;
	}
}
