/*
 * Serves the dialog for report-level parameters. LoadCallback loads the posted report JSON into
 * the session's report factory and saves it when design grid HTML is supplied. It then loads this
 * control, sets its PageInfo and renders it. Page_Load registers the client scripts and calls
 * SetUpGrid, which defines six grid columns: name, type, value, prompt, prompt text and delete.
 * SetUpGrid reads pageInfo for labels and hands it to an EditCtrl, so PageInfo must be set before
 * the control is rendered.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using System;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls {
  /// <summary>
  /// A dialog for defining report parameters in Report-level parameters
  /// </summary>
  public partial class ReportLevelParametersCtrl : System.Web.UI.UserControl {
    /// <summary>
    /// Set through the write-only PageInfo property; SetUpGrid is the only reader.
    /// </summary>
    private PageInfo pageInfo;

    /// <summary>
    /// Sets the PageInfo
    /// </summary>
    public PageInfo PageInfo { set { pageInfo = value; } }

    /// <summary>
    /// Handles the Page_Load event and sets up the grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e) {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportLevelParametersCtrl", "EditCtrl", "NumericEditCtrl", "DateTimeEditCtrl" });
      // Runs on each Page_Load and relies on pageInfo already being set.
      SetUpGrid();
      UIExtentions.AddHelpKey(this, "dialogReportLevelParameters");
    }

    /// <summary>
    /// Sets up the grid with the grid-specific columns
    /// </summary>
    private void SetUpGrid() {
      // ReportParameterName 
      var nameCol = ReportParametersGrid.Columns.AddNewColumn(HtmlTableColumnType.Attribute);
      // The name column is added with the Attribute column type and an Edit template, so it takes
      // free-text input; its Key is the lowercase "name".
      nameCol.Id = "ReportParameterName";
      nameCol.Key = "name";
      nameCol.Template.TemplateType = HtmlTableColumnTemplateType.Edit;
      nameCol.Resizable = true;

      // ReportParameterType 
      var typeCol = ReportParametersGrid.Columns.AddNewColumn();
      typeCol.Id = "ReportParameterType";
      typeCol.Key = "type";
      typeCol.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
      // Each type option shows localized text but carries a fixed lowercase value: "string",
      // "date", "integer", "decimal" or "boolean". These five strings are the only parameter types
      // offered.
      typeCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, pageInfo.LanguageDict.GetInfo("StringType").Html, "string"));
      typeCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, pageInfo.LanguageDict.GetInfo("DateType").Html, "date"));
      typeCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, pageInfo.LanguageDict.GetInfo("IntegerType").Html, "integer"));
      typeCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, pageInfo.LanguageDict.GetInfo("DecimalType").Html, "decimal"));
      typeCol.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, pageInfo.LanguageDict.GetInfo("BooleanType").Html, "boolean"));


      // ReportParameterValue
      var valueCol = ReportParametersGrid.Columns.AddNewColumn(HtmlTableColumnType.Item);
      // This column is added with the Item column type and a Multirow template, unlike the
      // Attribute-type text columns.
      valueCol.Id = "ReportParameterValue";
      valueCol.Key = "value";
      valueCol.Template.TemplateType = HtmlTableColumnTemplateType.Multirow;
      // A single EditCtrl is configured here and becomes the template's custom control. It gets
      // pageInfo as well, which is a second reason pageInfo must not be null when the grid is set
      // up.
      var editCtrl = new EditCtrl { HideBorder = true, Id = "EditCtrlContainer", CssClass = "wrParameterValueEditCtrlContainer", PageInfo = pageInfo, ShowDataDropdownBtn = true, MangleEditIds = true };
      valueCol.Template.Custom.UserControl = editCtrl;
      valueCol.Resizable = true;

      // ReportParameterPrompt
      var promptCol = ReportParametersGrid.Columns.AddNewColumn();
      promptCol.Id = "ReportParameterPrompt";
      promptCol.Key = "prompt";
      // Prompt is a checkbox, and the text shown for it is kept in the separate prompttext column
      // defined next.
      promptCol.Template.TemplateType = HtmlTableColumnTemplateType.Checkbox;

      // ReportParameterPromptText
      var promptTextCol = ReportParametersGrid.Columns.AddNewColumn(HtmlTableColumnType.Attribute);
      promptTextCol.Id = "ReportParameterPromptText";
      promptTextCol.Key = "prompttext";
      promptTextCol.Template.TemplateType = HtmlTableColumnTemplateType.Edit;
      promptTextCol.Resizable = true;

      // Delete column 
      var deleteCol = ReportParametersGrid.Columns.AddNewColumn();
      // The delete column sets no Id or Key, only the Delete template.
      deleteCol.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
    }

    /// <summary>
    /// Loads the ReportLevelParametersCtrl from the ascx
    /// </summary>
    /// <param name="reportData">ReportModel data serialized as a JSON string</param>
    /// <param name="designGridHtml">The design grid as an HTML string</param>
    /// <returns>The ReportLevelParametersCtrl's content</returns>
    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string reportData, string designGridHtml = null) {
      PageInfo pageInfo = SessionVar.GetPageInfo();
      // The report is rebuilt from the posted JSON before anything else, so the rendered dialog
      // works against this data.
      pageInfo.ReportObjectFactory.LoadFromData(reportData);

      // Save report data every time we update it 
      if (designGridHtml != null) {
        // Saving is skipped when designGridHtml is left at its default of null; the data is then
        // loaded but not saved.
        Callbacks.Design.SaveReportData(pageInfo, reportData, designGridHtml);
      }

      var controlLoader = new ControlLoader(pageInfo);
      controlLoader.LoadControl("ReportLevelParametersCtrl");
      ((ReportLevelParametersCtrl)controlLoader.UserControl).PageInfo = pageInfo;
      return controlLoader.Render("ReportLevelParametersTitleLbl");
    }
  }
}
