namespace WebReports.UI.Controls
{
	public partial class ExpressViewExportSettingsCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlSelect PageSizeSelect;
		protected global::System.Web.UI.HtmlControls.HtmlSelect PageOrientationSelect;
		protected CustomCheckboxCtrl FitToPageWidthCheckbox;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AllowedExportTypesContainer;
		protected CustomCheckboxCtrl ExcelOutputCheckbox;
		protected CustomCheckboxCtrl PdfOutputCheckbox;
		protected CustomCheckboxCtrl RtfOutputCheckbox;
		protected CustomCheckboxCtrl CsvOutputCheckbox;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl DefaultExportTypeContainer;
		protected global::System.Web.UI.HtmlControls.HtmlSelect ExportTypeSelect;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportTreeShortcutContainer;
		protected global::System.Web.UI.HtmlControls.HtmlSelect ReportTreeShortcutSelect;
		protected global::System.Web.UI.HtmlControls.HtmlSelect IncludeSetupInfoSelect;
		protected CustomCheckboxCtrl UseGroupColorsCheckbox;
		protected global::System.Web.UI.HtmlControls.HtmlSelect NoDataRenderTypeSelect;
		protected CustomCheckboxCtrl FlattenGroupsInExcelCheckbox;
		protected CustomCheckboxCtrl StyleCellsInExcelCheckbox;
	}
}
