/*
 * Server side of the linked report dialog. LoadCallback deserializes the current report, loads
 * this control, and gives it PageInfo before anything else reads it. When a linked report name is
 * given, it loads that report from the repository while keeping the current report active. It then
 * passes the linked fields on and renders the dialog with a flag saying whether the linked report
 * was found. Page_Load configures the report tree and preselects the linked name, and it removes
 * the formula and fields tabs according to setup flags.
 */
using System;

using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using types;

namespace WebReports.UI.Controls
{
  public partial class LinkedReportCtrl : System.Web.UI.UserControl
  {
    private string linkedReportName;
    private string linkedUdfData;
    private WebReports.Api.Common.PageInfo pageInfo;

    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, "LinkedReportCtrl", false);

      // The report list shows dashboard reports but no folders, chained reports or express views.
      ReportsCtrl.ReportFoldersDisabled = true;
      ReportsCtrl.IncludeDashboardReports = true;
      ReportsCtrl.IncludeChainedReports = false;
      ReportsCtrl.IncludeExpressViews = false;
      ReportsCtrl.LoadData(string.Empty, null);

      // The linked name and its udf data only exist when SetLinkedReportData ran before the
      // control loaded, which LoadCallback does only for a report it found.
      if (!string.IsNullOrEmpty(linkedReportName))
      {
        LinkedReportNameTb.Value = linkedReportName;
        if (!string.IsNullOrWhiteSpace(linkedUdfData))
        {
          LinkedReportNameTb.Attributes.Add("data-udf", linkedUdfData);
        }
        ReportsCtrl.SetSelectedReportName(linkedReportName, TreeCtrl.ExandNodesType.All);
      }

      // When the setup flag is off the formula tab is removed entirely; otherwise the formula
      // editor hides the listed function categories and shows instructions from the language
      // dictionary.
      if (!pageInfo.SetupData.General.IsShowLinkReportFormula)
      {
        LinkedReportTab.TabItems.DeleteTabItemByKey("formula");
      }
      else
      {
        FormulaEditorCtrl.RemoveCategories.Add("Aggregate");
        FormulaEditorCtrl.RemoveCategories.Add("Formatting");
        FormulaEditorCtrl.RemoveCategories.Add("Other/Hyperlink");
        FormulaEditorCtrl.RemoveCategories.Add("Other/LoadImage");
        FormulaEditorCtrl.RemoveCategories.Add("Other/StripHtmlTags");
        FormulaEditorCtrl.RemoveCategories.Add("Other/CellValue");

        FormulaEditorCtrl.InstructionsText = pageInfo.LanguageDict.GetInfo("LinkedReportFormulaInfoLbl").Html;
      }

      if (!pageInfo.SetupData.General.IsShowLinkReportFields)
      {
        LinkedReportTab.TabItems.DeleteTabItemByKey("fields");
      }

      UIExtentions.AddHelpKey(this, "dialogLinkedReport");
    }

    #endregion Page Events

    #region Properties

    public WebReports.Api.Common.PageInfo PageInfo
    {
      set
      {
        // The chained assignment gives the same PageInfo to this control, the report tree, the
        // fields control and the formula editor.
        pageInfo = this.ReportsCtrl.PageInfo = this.LinkedReportFieldsCtrl.PageInfo = this.FormulaEditorCtrl.PageInfo = value;
      }
    }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Stores the name and udf data for Page_Load and passes them to the fields control. It
    /// captures the active report first and puts it back afterwards, so the report being edited
    /// stays active.
    /// </summary>
    public void SetLinkedReportData(string reportName, string udfData)
    {
        linkedReportName = reportName;
        linkedUdfData = udfData;

        // The "as" cast yields null when the active object is not a Report, and that null is what
        // gets restored.
        WebReports.Api.Reports.Report tempReport = pageInfo.ReportObjectFactory.Active as WebReports.Api.Reports.Report;

        LinkedReportFieldsCtrl.SetLinkedReportData(reportName, udfData);

        pageInfo.ReportObjectFactory.Active = tempReport;
    }

    public string LinkedFields
    {
      set
      {
        LinkedReportFieldsCtrl.LinkedFields = value;
      }
    }

    #endregion Public Methods

    #region Ajax Methods

    [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
    public static ResponseContent LoadCallback(string linkedReportName, string reportData, string udfData, string linkedFlds)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo(true);

      pageInfo.ReportObjectFactory.LoadFromData(reportData);

      ControlLoader cc = new ControlLoader(pageInfo);
      cc.LoadControl("LinkedReportCtrl");

      LinkedReportCtrl c = (LinkedReportCtrl)cc.UserControl;
      c.PageInfo = pageInfo;

      // reportFound stays true when no linked name is given, so the flag is false only for a name
      // whose repository load returned null.
      bool reportFound = true;
      if (!string.IsNullOrEmpty(linkedReportName))
      {
        // NOTE: This is here because we are loading a seperate report and we don't want it to be the active report.
        // When we call LoadedFromRepository pageInfo.ReportObjectFactory.Active is _getting_ set to the linked report.
        // For now the way that this is getting fixed is to perform the laod and then set it back.
        // Ideally the report should be loaded into its own space and called explicitly.
        // Otherwise we are going to run into this everytime we try to run another function that calls LoadedFromRepository.
        var currentReport = pageInfo.ReportObjectFactory.Active;
        ReportObject tempReport = pageInfo.ReportObjectFactory.LoadFromRepository(linkedReportName, udfData, true);
        pageInfo.ReportObjectFactory.Active = currentReport;

        if (tempReport != null)
        {
          c.SetLinkedReportData(linkedReportName, udfData);
        }
        else
        {
          reportFound = false;
        }
      }

      // Linked fields are passed on whether or not a linked report was found.
      c.LinkedFields = linkedFlds;

      // The dialog is rendered with the LinkedReportTitleLbl title, and the found flag travels
      // back as the response data.
      ResponseContent content = cc.Render("LinkedReportTitleLbl");
      content.Data = new JsonValue<bool>(reportFound);

      return content;
    }
    #endregion Ajax Methods
  }
}
