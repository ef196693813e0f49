namespace WebReports.UI.Controls
{
	public partial class AdminCustomFunctionCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionName;
		protected global::WebReports.UI.Controls.AdminWrappedInputCtrl NameString;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionDescription;
		protected global::WebReports.UI.Controls.AdminWrappedInputCtrl DescriptionString;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow CategoryRow;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionCategory;
		protected global::System.Web.UI.HtmlControls.HtmlSelect wrCategoryNameListDD;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow OtherCategoryNameRow;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionOtherCategory;
		protected global::WebReports.UI.Controls.DropDownCtrl OtherCategoryNameDD;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow ReturnTypeRow;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionReturnType;
		protected global::System.Web.UI.HtmlControls.HtmlSelect wrReturnTypeDD;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow DisableDatabaseGroupingForFunctionRow;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomFunctionDisableDatabaseGroupingForFunction;
		protected global::System.Web.UI.HtmlControls.HtmlSelect wrDisableDatabaseGroupingForFunctionDD;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow Tr1;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CodeAreaWrapper;
		protected global::WebReports.UI.Controls.CodeEditorCtrl FunctionCodeEditor;
		protected global::WebReports.UI.Controls.ImageBtn ApplyBtn;
		protected global::WebReports.UI.Controls.ImageBtn OkBtn;
	}
}
