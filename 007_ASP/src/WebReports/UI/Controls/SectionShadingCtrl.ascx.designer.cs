namespace WebReports.UI.Controls
{
	public partial class SectionShadingCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected global::WebReports.UI.Controls.GridCtrl ShadingGrid;
		protected global::WebReports.UI.Controls.ImageBtn GridAddRowBtn;
	}
}
