namespace WebReports.UI.Controls
{
	public partial class CustomCheckboxCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CheckboxContainer;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox CustomCheckboxInput;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CustomCheckboxLabel;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CustomCheckboxLabelText;
	}
}
