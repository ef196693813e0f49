namespace WebReports.UI.Controls
{
	public partial class ChartSizeAndPreviewCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton ChartSizeAndPreviewFitToCellInput;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartSizeAndPreviewFitToCellLabel;
		protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton ChartSizeAndPreviewSpecificSizeInput;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartSizeAndPreviewSpecificSizeLabel;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardHeightLbl;
		protected NumericEditCtrl ChartWizardHeight;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartWizardWidthLbl;
		protected NumericEditCtrl ChartWizardWidth;
	}
}
