/*
 * Builds and handles the general report options dialog. LoadCallback restores the report from the
 * posted client data into the session's PageInfo, loads this user control through ControlLoader,
 * hands it that PageInfo and renders it, then attaches the current option values as response data.
 * Page_Load fills each dropdown with localized text and fixed option values, ties labels to their
 * inputs, and hides controls for output types the setup disallows. OkCallback reloads the same
 * report data, applies the client's choices with Save, and returns the updated client-side report
 * data and report info.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
  public partial class ReportOptionsGeneralDialog : UserControl
  {
    protected HtmlGenericControl MainDiv;
    protected HtmlGenericControl GeneralOptionsLbl;
    protected HtmlGenericControl AllowExecutionInViewerLbl;
    protected HtmlSelect AllowExecutionInViewer;
    protected HtmlGenericControl IncludeSetupInfoLbl;
    protected HtmlSelect IncludeSetupInfoDD;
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
    protected HtmlGenericControl FilterExecutionWindowLbl;
    protected HtmlSelect FilterExecutionWindowDD;
    protected HtmlInputCheckBox ShowExecuteFormCB;
    protected HtmlGenericControl AlwaysShowFiltersLbl;
    protected HtmlGenericControl NoDataRenderTypeLbl;
    protected HtmlSelect NoDataRenderTypeDD;
    protected HtmlGenericControl ExcelOptionsLbl;
    protected HtmlInputCheckBox SuppressFormattingCB;
    protected HtmlGenericControl SuppressFormattingLbl;
    protected HtmlInputCheckBox ExcelShowGridLinesCB;
    protected HtmlGenericControl ExcelShowGridLinesLbl;
    protected HtmlGenericControl ExcelFreezeRowsLbl;
    protected NumericEditCtrl ExcelFreezeRowsValue;
    protected HtmlGenericControl ExcelFreezeColumnsLbl;
    protected NumericEditCtrl ExcelFreezeColumnsValue;
    protected HtmlGenericControl PageOptionsLbl;
    protected HtmlGenericControl PageSizeLbl;
    protected HtmlSelect PageSizeDD;
    protected HtmlGenericControl PageOrientationLbl;
    protected HtmlSelect PageOrientationDD;
    protected HtmlInputCheckBox FitToPageWidthCB;
    protected HtmlGenericControl FitToPageWidthLbl;

    /// <summary>
    /// Stays null until the PageInfo setter runs; Page_Load reads it with no null check, so
    /// LoadCallback must set PageInfo before Render triggers the page lifecycle.
    /// </summary>
    private PageInfo pageInfo = null;

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, "ReportOptionsGeneralDialog");

      // Uses ClientID, the id actually rendered in the browser, rather than the server ID, so each
      // label's for attribute matches its input and clicking the label focuses or toggles it.
      ReportTreeShortcutLbl.Attributes["for"] = ReportTreeShortcutDD.ClientID;
      FilterExecutionWindowLbl.Attributes["for"] = FilterExecutionWindowDD.ClientID;
      AlwaysShowFiltersLbl.Attributes["for"] = ShowExecuteFormCB.ClientID;
      SuppressFormattingLbl.Attributes["for"] = SuppressFormattingCB.ClientID;
      FitToPageWidthLbl.Attributes["for"] = FitToPageWidthCB.ClientID;
      ExcelShowGridLinesLbl.Attributes["for"] = ExcelShowGridLinesCB.ClientID;

      ExcelOutputLbl.Attributes["for"] = AllowedExportType_ExcelCB.ClientID;
      PdfOutputLbl.Attributes["for"] = AllowedExportType_PdfCB.ClientID;
      RtfOutputLbl.Attributes["for"] = AllowedExportType_RtfCB.ClientID;
      CsvOutputLbl.Attributes["for"] = AllowedExportType_CsvCB.ClientID;

      // When the setup does not allow the filter execution window to be changed, its label and
      // dropdown are hidden and left empty, and only the show-filters checkbox remains, with its
      // class set here.
      if (false == pageInfo.SetupData.General.IsChangeableFilterExecutionWindow)
      {
        FilterExecutionWindowLbl.Visible = false;
        FilterExecutionWindowDD.Visible = false;
        ShowExecuteFormCB.Attributes["class"] = "wrCheckbox";
      }
      else
      {
        // The four standard windows are always offered when the window is changeable; Custom is
        // appended as a fifth entry only when the setup defines a filter execution window. Option
        // values come from ClientHelper's string conversion, so client script must compare against
        // those same strings.
        FilterExecutionWindowDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionDefaultWindow").Html,
          ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Default)));
        FilterExecutionWindowDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionStandardWindow").Html,
          ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Standard)));
        FilterExecutionWindowDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionSimpleOpWindow").Html,
          ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.SimpleOp)));
        FilterExecutionWindowDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionSimpleWindow").Html,
          ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Simple)));
        if (true == pageInfo.SetupData.General.HasFilterExecutionWindow)
        {
          FilterExecutionWindowDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("FilterExecutionCustomWindow").Html,
            ClientHelper.FilterExecutionWindowToString(wrFilterExecutionWindow.Custom)));
        }
      }

      // Export type values are fixed lowercase strings, with "default" first, and are not filtered
      // by the Allow*Output settings below, so a disallowed type still appears here.
      ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("DefaultOutputLbl").Html, "default"));
      ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("ExcelOutputLbl").Html, "excel"));
      ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("PdfOutputLbl").Html, "pdf"));
      ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("RtfOutputLbl").Html, "rtf"));
      ExportTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CsvOutputLbl").Html, "csv"));

      // ToString("D") renders each enum member as its numeric value, so these option values are
      // numbers, whereas the no-data options further down use the member names.
      ReportTreeShortcutDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutDefaultLbl").Html, Report.TreeShortcut.Default.ToString("D")));
      ReportTreeShortcutDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutViewerLbl").Html, Report.TreeShortcut.Viewer.ToString("D")));
      ReportTreeShortcutDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("ReportTreeShortcutExportLbl").Html, Report.TreeShortcut.Export.ToString("D")));

      // Without HTML output, both the viewer execution choice and the report tree shortcut are
      // hidden, since both are only shown when HTML output is allowed.
      if (false == pageInfo.SetupData.General.AllowHtmlOutput)
      {
        AllowExecutionInViewerLbl.Visible = false;
        AllowExecutionInViewer.Visible = false;
        ReportTreeShortcutLbl.Visible = false;
        ReportTreeShortcutDD.Visible = false;
      }

      // Each export type checkbox and its label are hidden independently of the others.
      if (false == pageInfo.SetupData.General.AllowExcelOutput)
      {
        AllowedExportType_ExcelCB.Visible = false;
        ExcelOutputLbl.Visible = false;
      }

      if (false == pageInfo.SetupData.General.AllowPdfOutput)
      {
        AllowedExportType_PdfCB.Visible = false;
        PdfOutputLbl.Visible = false;
      }

      if (false == pageInfo.SetupData.General.AllowRtfOutput)
      {
        AllowedExportType_RtfCB.Visible = false;
        RtfOutputLbl.Visible = false;
      }

      if (false == pageInfo.SetupData.General.AllowCsvOutput)
      {
        AllowedExportType_CsvCB.Visible = false;
        CsvOutputLbl.Visible = false;
      }

      // The heading is hidden only when all four export types are disallowed; a control with
      // Visible set to false is not rendered to the page at all.
      if (!pageInfo.SetupData.General.AllowExcelOutput && !pageInfo.SetupData.General.AllowPdfOutput &&
        !pageInfo.SetupData.General.AllowRtfOutput && !pageInfo.SetupData.General.AllowCsvOutput)
      {
        AllowedExportTypesLbl.Visible = false;
      }

      IncludeSetupInfoDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoNo").Html, "No"));
      IncludeSetupInfoDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoTop").Html, "Top"));
      IncludeSetupInfoDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SetupInfoBottom").Html, "Bottom"));

      PageOrientationDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Portrait").Html, "Portrait"));
      PageOrientationDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Landscape").Html, "Landscape"));
      // Uses the same static helper that other pages can call to fill a page size list.
      AddPageSizeOptions(this.PageSizeDD.Items, this.pageInfo);
      NoDataRenderTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("NoDataRenderTypeShowMessage").Html, Report.ReportNoDataRenderType.ShowMessage.ToString()));
      NoDataRenderTypeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("NoDataRenderTypeShowReport").Html, Report.ReportNoDataRenderType.ShowReport.ToString()));

      // Values are the literal strings "True" and "False", while the displayed text is localized.
      AllowExecutionInViewer.Items.Add(new ListItem(
        pageInfo.LanguageDict.GetInfo("True").Html,
        "True"));
      AllowExecutionInViewer.Items.Add(new ListItem(
        pageInfo.LanguageDict.GetInfo("False").Html,
        "False"));

      this.AddHelpKey("dialogGeneralOptions");
    }

    /// <summary>
    /// Appends 17 page sizes to the given list without clearing it, in the fixed order Letter,
    /// Legal, Executive, Ledger, Tabloid, A0 to A5, B0 to B5. Each item's value is the plain size
    /// name and its text comes from the language dictionary. Being static and taking the list and
    /// PageInfo as arguments, it needs no instance of this control.
    /// </summary>
    public static void AddPageSizeOptions(System.Web.UI.WebControls.ListItemCollection itemList, PageInfo pageInfo)
    {
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Letter").Html, "Letter"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Legal").Html, "Legal"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Executive", true).Html, "Executive"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Ledger", true).Html, "Ledger"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("Tabloid", true).Html, "Tabloid"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A0", true).Html, "A0"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A1", true).Html, "A1"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A2", true).Html, "A2"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A3", true).Html, "A3"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A4", false).Html, "A4"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("A5", false).Html, "A5"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B0", true).Html, "B0"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B1", true).Html, "B1"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B2", true).Html, "B2"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B3", true).Html, "B3"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B4", true).Html, "B4"));
      itemList.Add(new ListItem(pageInfo.LanguageDict.GetInfo("B5", false).Html, "B5"));
    }

    /// <summary>
    /// Write-only; the same PageInfo is also passed down to both numeric freeze controls, which are
    /// given it here before rendering.
    /// </summary>
    public PageInfo PageInfo
    {
      set
      {
        pageInfo = value;
        ExcelFreezeRowsValue.PageInfo = value;
        ExcelFreezeColumnsValue.PageInfo = value;
      }
    }

    /// <summary>
    /// Load the dialog.
    /// </summary>
    /// <param name="reportData">The report data.</param>
    [AjaxMethodAttribute(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(String reportData)
    {
      // The report is rebuilt from the client's serialized data on each call, so
      // ClientReportOptionsGeneral.Load reads option values from this report.
      PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo();
      pageInfo.ReportObjectFactory.LoadFromData(reportData);

      ControlLoader loader = new ControlLoader(pageInfo);
      loader.LoadControl("ReportOptionsGeneralDialog");
      ((ReportOptionsGeneralDialog)loader.UserControl).PageInfo = pageInfo;
      // The data is attached after rendering, so the response carries both the dialog markup and
      // the current option values.
      ResponseContent responseContent = loader.Render("ReportOptionsTitleLbl");
      responseContent.Data = ClientReportOptionsGeneral.Load(pageInfo);
      return responseContent;
    }

    /// <summary>
    /// Response object for OkCallback whose public fields carry the report's client-side data
    /// string and a ClientReportInfo summary of the same report.
    /// </summary>
    public class OkCallbackData
    {
      public string reportData;
      public ClientReportInfo reportInfo;

      public OkCallbackData(Report report, PageInfo pageInfo)
      {
        this.reportData = report.GetClientSideData();
        this.reportInfo = ClientReportInfo.Load(pageInfo, report);
      }
    }

    /// <summary>
    /// Do logic for exiting the dialog by pressing the OK button.
    /// </summary>
    /// <param name="clientOptions">The options set on the client.</param>
    /// <param name="reportData">The report data.</param>
    /// <returns>The updated report data and report info.</returns>
    [AjaxMethodAttribute(AjaxSessionStateRequirement.ReadOnly)]
    public static OkCallbackData OkCallback(ClientReportOptionsGeneral clientOptions, String reportData)
    {
      // Order matters: the report data must be loaded before Save applies the options to it, and
      // the response is built afterwards from pageInfo.Report so that it reflects the saved
      // changes.
      PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo();
      pageInfo.ReportObjectFactory.LoadFromData(reportData);
      clientOptions.Save(pageInfo);
      return new OkCallbackData(pageInfo.Report, pageInfo);
    } // OkCallback
  }
}
