namespace WebReports.UI.Controls
{
	public partial class ChartDataFormatCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDataFormatFirstDataLayoutCaption;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDataFormatSecondDataLayoutCaption;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ChartDataFormatThirdDataLayoutCaption;
	}
}
