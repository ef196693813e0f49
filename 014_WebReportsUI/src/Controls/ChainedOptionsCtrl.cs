/*
 * Builds the chained-report options panel. On load it fills an export-type drop-down and a no-data
 * drop-down with localized captions. It also hides the allowed-export checkbox and label of each
 * output format that the site setup disables. Captions and format switches both come from the
 * PageInfo the host assigns through the write-only PageInfo property. That property has to be set
 * before Page_Load runs, or the first lookup dereferences a null field.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	public class ChainedOptionsCtrl : UserControl
	{
	    private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl GeneralExportOptionsLbl;
		protected Label DefaultExportType;
		protected HtmlSelect ExportTypeDD;
		protected Label AllowedExportTypesLbl;
		protected HtmlInputCheckBox AllowedExportType_ExcelCB;
		protected Label ExcelOutputLbl;
		protected HtmlInputCheckBox AllowedExportType_PdfCB;
		protected Label PdfOutputLbl;
		protected HtmlInputCheckBox AllowedExportType_RtfCB;
		protected Label RtfOutputLbl;
		protected HtmlInputCheckBox AllowedExportType_CsvCB;
		protected Label CsvOutputLbl;
		protected Label ChainedNoDataRenderTypeLbl;
		protected HtmlSelect NoDataRenderTypeDD;
		protected HtmlInputCheckBox Collate_CB;
		protected Label CollateLbl;
		protected HtmlSelect CollateColumnDD;
		protected HtmlInputCheckBox PageBreak_CB;
		protected Label PageBreakLbl;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new[] {"ChainedOptionsCtrl"});
			UIExtentions.AddHelpKey(this, "tabChainedOptions");

			// The "default" entry always comes first. Each enabled format is then appended in the
			// fixed order excel, pdf, rtf, csv. For example, with only PDF and CSV enabled the
			// list is default, pdf, csv, and the Excel and RTF checkboxes and labels are hidden.
			ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DefaultOutputLbl").Html, "default"));
			if (pageInfo.SetupData.General.AllowExcelOutput)
			{
				ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("ExcelOutputLbl").Html, "excel"));
			}
			else
			{
				AllowedExportType_ExcelCB.Visible = false;
				ExcelOutputLbl.Visible = false;
			}

			if (pageInfo.SetupData.General.AllowPdfOutput)
			{
				ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("PdfOutputLbl").Html, "pdf"));
			}
			else
			{
				AllowedExportType_PdfCB.Visible = false;
				PdfOutputLbl.Visible = false;
			}

			if (pageInfo.SetupData.General.AllowRtfOutput)
			{
				ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("RtfOutputLbl").Html, "rtf"));
			}
			else
			{
				AllowedExportType_RtfCB.Visible = false;
				RtfOutputLbl.Visible = false;
			}

			if (pageInfo.SetupData.General.AllowCsvOutput)
			{
				ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CsvOutputLbl").Html, "csv"));
			}
			else
			{
				AllowedExportType_CsvCB.Visible = false;
				CsvOutputLbl.Visible = false;
			}

			// Skip is added before Show. Each option value is the string ClientHelper produces for
			// the enum member, not a literal, so client code must compare against that conversion.
			NoDataRenderTypeDD.Items.Add(
				new ListItem(pageInfo.LanguageDict.GetInfo("ChainedNoDataRenderTypeSkip").Html,
							 ClientHelper.NoDataRenderActionToString(ReportNoDataRenderAction.Skip)));
			NoDataRenderTypeDD.Items.Add(
				new ListItem(pageInfo.LanguageDict.GetInfo("ChainedNoDataRenderTypeShow").Html,
							 ClientHelper.NoDataRenderActionToString(ReportNoDataRenderAction.Show)));
		}

	    public PageInfo PageInfo
	    {
	        set { pageInfo = value; }
	    }
	}
}
