/*
 * Configures the report designer toolbar from setup data and the current report. Page_Load seeds
 * the font name and size with the setup defaults. It shows or hides the image, link, crosstab,
 * chart, map and gauge buttons by setup flags. It offers each export format only when both the
 * report and the setup allow it. The PageInfo setter stores the page info and passes it at once to
 * the export selector, font size editor and upload control. The two color choosers receive it only
 * in Page_Load. Both setters must run before Page_Load, which dereferences pageInfo and reads
 * isShowNewReport.
 */
using System;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public class DesignToolbarCtrl : System.Web.UI.UserControl
	{
		private const int	FontSizeWidth = 45;
		private const int	ControlFontSize = 8;

		protected ExportSelectCtrl				ExportSelectCtrl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	ReportOptionsBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	SaveReportBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	DesignNewReportBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	UndoBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	RedoBtn;
		protected FontDropDownCtrl				FontNameList;
		protected NumericEditCtrl				FontSize;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	BoldBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	ItalicBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	UnderlineBtn;
		protected ModernColorChooser				ForegroundColorBtn;
		protected ModernColorChooser				BackgroundColorBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	AlignHorizBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	AlignVerticalBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	WrapTextBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	FormatCellsBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	FormatPaintbrushBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	MergeCellsBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	SplitCellsBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	AutoSumBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	SuppressDuplicatesBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	EditFormulaBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	CrossTabWizardBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl LinkedReportBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	ChartBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	MapBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	GoogleMapBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	GaugeBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	LinkedActionBtn;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	InsertPictureBtn;
		protected FileUploadCtrl				UploadCtrl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	OverflowBtn;
		
		private PageInfo pageInfo = null;
		/// <summary>
		/// Defaults to true, so the new-report button stays visible unless a caller sets
		/// IsShowNewReport to false.
		/// </summary>
		private bool isShowNewReport = true;
		protected void Page_Load(object sender, System.EventArgs e)
		{
			FontNameList.Value = pageInfo.SetupData.General.DefaultFont;
			FontSize.Value = pageInfo.SetupData.General.DefaultFontSize;

			InsertPictureBtn.Visible = pageInfo.SetupData.General.IsShowInsertImage;
			LinkedReportBtn.Visible = pageInfo.SetupData.General.IsShowLinkReport;
			LinkedActionBtn.Visible = pageInfo.SetupData.General.IsShowLinkAction;
			CrossTabWizardBtn.Visible = pageInfo.SetupData.General.IsShowCrosstabWizard;
			DesignNewReportBtn.Visible = isShowNewReport;

			ChartBtn.Visible = pageInfo.SetupData.General.IsShowChartWizard;
			MapBtn.Visible = pageInfo.SetupData.General.IsShowMapWizard;
			GoogleMapBtn.Visible = pageInfo.SetupData.General.IsShowGoogleMapWizard;
			GaugeBtn.Visible = pageInfo.SetupData.General.IsShowGaugeWizard;

			// Each format needs permission at both levels; for example, a report that allows PDF
			// under a setup that disallows it leaves PDF out of the export list.
			ExportSelectCtrl.IncludeHtml = pageInfo.Report.AllowOutputHtml && pageInfo.SetupData.General.AllowHtmlOutput;
			ExportSelectCtrl.IncludeExcel = pageInfo.Report.AllowOutputExcel && pageInfo.SetupData.General.AllowExcelOutput;
			ExportSelectCtrl.IncludePdf = pageInfo.Report.AllowOutputPdf && pageInfo.SetupData.General.AllowPdfOutput;
			ExportSelectCtrl.IncludeRtf = pageInfo.Report.AllowOutputRtf && pageInfo.SetupData.General.AllowRtfOutput;
			ExportSelectCtrl.IncludeCsv = pageInfo.Report.AllowOutputCsv && pageInfo.SetupData.General.AllowCsvOutput;    

			// In Basic designer mode the options button gets a different language ID, so the
			// client shows it with another localized label.
			if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Basic)
			{
				ReportOptionsBtn.Attributes["data-languageid"] = "ReportOptionsBtnEtl";
			}

			// The color choosers are given page info here rather than in the PageInfo setter, so
			// they only see it once the page loads.
			ForegroundColorBtn.PageInfo = pageInfo;
			BackgroundColorBtn.PageInfo = pageInfo;
		}

		public PageInfo PageInfo
		{
			set 
			{ 
				pageInfo = value;
				ExportSelectCtrl.PageInfo = value;
				FontSize.PageInfo = value;
				UploadCtrl.PageInfo = value;
			}
		}

		public bool IsShowNewReport
		{
			set
			{
				isShowNewReport = value;
			}
		}
	}
}
