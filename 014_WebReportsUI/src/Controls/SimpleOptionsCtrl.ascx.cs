/*
 * Builds the options tab of the simple design dialog on the server. Page_Load fills each drop-down
 * with localized items and hides the controls for output types and features that the setup data
 * turns off. It then calls LoadData to copy the saved report options into those controls. The
 * PageInfo setter has to run before Page_Load, because Page_Load reads pageInfo for the language
 * dictionary and the setup flags, and the setter also hands the same object to the embedded
 * ListContentCtrl.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.Api.Common;

using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// A User Control that allows a user to view and edit the options in the Simple Design Dialog
	/// </summary>
	public class SimpleOptionsCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;

		protected ListContentCtrl ListContentCtrl;

		protected HtmlGenericControl GeneralInformationOptionsLbl;
		protected HtmlGenericControl IncludeSetupInfoLbl;
		protected HtmlSelect IncludeSetupInfoDD;

		protected HtmlGenericControl FilterExecutionWindowLbl;
		protected HtmlSelect FilterExecutionWindowDD;

		protected HtmlInputCheckBox ShowExecuteFormCB;
		protected HtmlGenericControl AlwaysShowFiltersLbl;

		protected HtmlGenericControl NoDataRenderTypeLbl;
		protected HtmlSelect NoDataRenderTypeDD;

		protected HtmlGenericControl GeneralExportOptionsLbl;

		protected HtmlGenericControl AllowExecutionInViewerLbl;
		protected HtmlSelect AllowExecutionInViewer;
		
		protected HtmlGenericControl AllowedExportTypesLbl;

		protected HtmlInputCheckBox AllowedExportType_ExcelCB;
		protected HtmlGenericControl ExcelOutputLbl;

		protected HtmlInputCheckBox AllowedExportType_PdfCB;
		protected HtmlGenericControl PdfOutputLbl;

		protected HtmlInputCheckBox AllowedExportType_RtfCB;
		protected HtmlGenericControl RtfOutputLbl;

		protected HtmlInputCheckBox AllowedExportType_CsvCB;
		protected HtmlGenericControl CsvOutputLbl;

		protected HtmlGenericControl DefaultExportType;
		protected HtmlSelect ExportTypeDD;
		
		protected HtmlGenericControl ReportTreeShortcutLbl;
		protected HtmlSelect ReportTreeShortcutDD;

		protected HtmlGenericControl HTMLOptionsLbl;

		protected HtmlInputCheckBox ShowGridCB;
		protected HtmlGenericControl ShowGridLbl;

		protected HtmlInputCheckBox SimulatePdfCB;
		protected HtmlGenericControl SimulatePDFLbl;

		protected HtmlGenericControl ExcelOptionsLbl;

		protected HtmlInputCheckBox SuppressFormattingCB;
		protected HtmlGenericControl SuppressFormattingLbl;

		protected HtmlGenericControl PageOptionsLbl;
		protected HtmlGenericControl PageSizeLbl;
		protected HtmlSelect PageSizeDD;

		protected HtmlGenericControl PageOrientationLbl;
		protected HtmlSelect PageOrientationDD;

		protected HtmlInputCheckBox FitToPageWidthCB;
		protected HtmlGenericControl FitToPageWidthLbl;

		protected HtmlGenericControl ConvertAdvancedLbl;
		protected ImageBtn SimpleDesignConvertReportBtn;

		/// <summary>
		/// Assigned only through the PageInfo setter. It stays null until then, so Page_Load throws
		/// on its first use of it if the setter was not called.
		/// </summary>
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "SimpleOptionsCtrl");

			// init labels for options
			FilterExecutionWindowLbl.Attributes["for"] = FilterExecutionWindowDD.ClientID;

			// Each label's for attribute points at the checkbox's ClientID, not its server ID,
			// because the rendered id of a control inside a user control can differ from the ID
			// declared in markup.
			ExcelOutputLbl.Attributes["for"] = AllowedExportType_ExcelCB.ClientID;
			PdfOutputLbl.Attributes["for"] = AllowedExportType_PdfCB.ClientID;
			RtfOutputLbl.Attributes["for"] = AllowedExportType_RtfCB.ClientID;
			CsvOutputLbl.Attributes["for"] = AllowedExportType_CsvCB.ClientID;

			ReportTreeShortcutLbl.Attributes["for"] = ReportTreeShortcutDD.ClientID;

			// only designer has option for change filter execution window
			// For the viewer will always use the SetupData value
			if (!pageInfo.SetupData.General.IsChangeableFilterExecutionWindow)
			{
				// In this branch the drop-down gets no items, and only it and its label are
				// hidden; the execute-form checkbox stays visible with its own class.
				FilterExecutionWindowLbl.Visible = false;
				FilterExecutionWindowDD.Visible = false;
				ShowExecuteFormCB.Attributes["class"] = "wrCheckbox";
			}
			else
			{
				// Each item value is the string form of a wrFilterExecutionWindow member, so the
				// FilterExecutionWindow string that LoadData assigns later can select one of them.
				FilterExecutionWindowDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionDefaultWindow").Html, ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Default)));
				FilterExecutionWindowDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionStandardWindow").Html, ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Standard)));
				FilterExecutionWindowDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionSimpleOpWindow").Html, ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.SimpleOp)));
				FilterExecutionWindowDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionSimpleWindow").Html, ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Simple)));
				
				// The Custom choice is offered only when the setup data defines a filter execution
				// window.
				if (pageInfo.SetupData.General.HasFilterExecutionWindow)
				{
					FilterExecutionWindowDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionCustomWindow").Html, ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Custom)));
				}
			}

			// The "default" item is added ahead of any output type, so it is the first choice and
			// is present even when setup disables every output type.
			ExportTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("DefaultOutputLbl").Html, "default"));
			
			// Hiding these controls does not skip them later: their items are still added below
			// and LoadData still sets their values.
			if (!pageInfo.SetupData.General.AllowHtmlOutput)
			{
				AllowExecutionInViewer.Visible = false;
				AllowExecutionInViewerLbl.Visible = false;
				ReportTreeShortcutLbl.Visible = false;
				ReportTreeShortcutDD.Visible = false;
			}
			// Each of the four output types follows the same rule. If setup allows it, it is
			// offered as a default export choice; if not, its allowed-export checkbox and label
			// are hidden. For example, with only PDF and CSV allowed, ExportTypeDD holds default,
			// pdf and csv.
			if (pageInfo.SetupData.General.AllowExcelOutput)
				ExportTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ExcelOutputLbl").Html, "excel"));
			else
			{
				AllowedExportType_ExcelCB.Visible = false;
				ExcelOutputLbl.Visible = false;
			}

			if (pageInfo.SetupData.General.AllowPdfOutput)
				ExportTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("PdfOutputLbl").Html, "pdf"));
			else
			{
				AllowedExportType_PdfCB.Visible = false;
				PdfOutputLbl.Visible = false;		
			}

			if (pageInfo.SetupData.General.AllowRtfOutput)
				ExportTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("RtfOutputLbl").Html, "rtf"));
			else
			{
				AllowedExportType_RtfCB.Visible = false;
				RtfOutputLbl.Visible = false;		
			}

			if (pageInfo.SetupData.General.AllowCsvOutput)
				ExportTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("CsvOutputLbl").Html, "csv"));
			else
			{
				AllowedExportType_CsvCB.Visible = false;
				CsvOutputLbl.Visible = false;		
			}

			// add items to drop down lists
			IncludeSetupInfoDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoNo").Html, "No"));
			// These item values are the strings that clientOptions.IncludeSetupInfo is matched
			// against when LoadData sets the selection.
			IncludeSetupInfoDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoTop").Html, "Top"));
			IncludeSetupInfoDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoBottom").Html, "Bottom"));

			PageOrientationDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Portrait").Html, "Portrait"));
			PageOrientationDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Landscape").Html, "Landscape"));

			// Get all page sizes from Regular and Window Reports, sort and remove duplicate entries.
			ReportOptionsGeneralDialog.AddPageSizeOptions(PageSizeDD.Items, pageInfo);

			// Item values are the enum member names produced by ToString(), which is the form
			// LoadData expects in clientOptions.NoDataRenderType.
			NoDataRenderTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("NoDataRenderTypeShowMessage").Html, WebReports.Api.Reports.Report.ReportNoDataRenderType.NoData.ToString()));
			NoDataRenderTypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("NoDataRenderTypeShowReport").Html, WebReports.Api.Reports.Report.ReportNoDataRenderType.ShowReport.ToString()));

			// Allow Execution in Viewer
			AllowExecutionInViewer.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("True").Html, "True"));
			// The values "True" and "False" match bool.ToString(), which LoadData applies to
			// AllowExportHtml, so true selects the first item.
			AllowExecutionInViewer.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("False").Html, "False"));

			// ToString("D") writes the enum's numeric value as text. LoadData formats
			// ReportTreeShortcut the same way, so the two strings compare equal.
			ReportTreeShortcutDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutDefaultLbl").Html, WebReports.Api.Reports.Report.TreeShortcut.Default.ToString("D")));
			ReportTreeShortcutDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutViewerLbl").Html, WebReports.Api.Reports.Report.TreeShortcut.Viewer.ToString("D")));
			ReportTreeShortcutDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutExportLbl").Html, WebReports.Api.Reports.Report.TreeShortcut.DirectExport.ToString("D")));

			// Removes the "advanced" entry from the embedded list control, which received its
			// PageInfo through the setter.
			if (!pageInfo.SetupData.General.IsShowAdvancedReports)
				ListContentCtrl.ListItems.DeleteListItemByKey("advanced");

			// Load Client Data into the options control
			LoadData(ClientSimpleOptions.Load(pageInfo));
			// Builds the help key from the request's reporttype item, so "Chart" gives
			// "tabChartOptions". The call throws if that item was not set for the current request.
			UIExtentions.AddHelpKey(this, string.Format("tab{0}Options", HttpContext.Current.Items["reporttype"].ToString()));
		}

		/// <summary>
		/// Write-only. It must be set before Page_Load runs, and it forwards the same PageInfo to
		/// ListContentCtrl.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ListContentCtrl.PageInfo = value;
			}
		}

		/// <summary>
		/// Runs at the end of Page_Load, after every drop-down has its items, so each assigned
		/// Value can match an existing item.
		/// </summary>
		private void LoadData(ClientSimpleOptions clientOptions)
		{
			ExportTypeDD.Value = clientOptions.ExportType;			// output tab
			IncludeSetupInfoDD.Value = clientOptions.IncludeSetupInfo;		// General Information tab
			ShowExecuteFormCB.Checked = clientOptions.ShowExecuteForm;
			NoDataRenderTypeDD.Value = clientOptions.NoDataRenderType;
			ShowGridCB.Checked = clientOptions.ShowGrid;					// HTML options tab  
			SuppressFormattingCB.Checked = clientOptions.SuppressFormatting;// Excel options tab
			PageSizeDD.Value = clientOptions.PageSize;						// page options tab
			PageOrientationDD.Value = clientOptions.PageOrientation;
			FitToPageWidthCB.Checked = clientOptions.FitToPageWidth;
			SimulatePdfCB.Checked = clientOptions.SimulatePdf;				// PDF options

			// Converts the bool to "True" or "False" to match the items of AllowExecutionInViewer.
			AllowExecutionInViewer.Value = clientOptions.AllowExportHtml.ToString();
			AllowedExportType_ExcelCB.Checked = clientOptions.AllowExportExcel;
			AllowedExportType_PdfCB.Checked = clientOptions.AllowExportPdf;
			AllowedExportType_RtfCB.Checked = clientOptions.AllowExportRtf;
			AllowedExportType_CsvCB.Checked = clientOptions.AllowExportCsv;

			FilterExecutionWindowDD.Value = clientOptions.FilterExecutionWindow;
			// Uses the same "D" numeric format as the ReportTreeShortcutDD item values.
			ReportTreeShortcutDD.Value = clientOptions.ReportTreeShortcut.ToString("D");
		}
	}
}
