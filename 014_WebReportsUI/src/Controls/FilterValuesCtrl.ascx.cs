/*
 * Sets up the filter values grid on load: it applies an optional class to MainDiv and defines the
 * grid's columns. The columns are name, condition (a dropdown), value, reports (an element) and a
 * delete-filter button column. The value column's template is a FilterValueEditCtrl, so each row
 * edits its value with that three-mode editor. The scripts for that editor and the inner editors
 * it uses are registered together here. PageInfo has to be assigned before Page_Load, because it
 * is handed to the template editor when the columns are built.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
  public class FilterValuesCtrl : UserControl
  {
    #region Controls

    protected HtmlGenericControl MainDiv;
    protected GridCtrl FilterValuesGrid;

    #endregion

    #region Public Properties

    public PageInfo PageInfo { private get; set; }
    public string ClassName { private get; set; }

    #endregion

    #region Protected Methods

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "FilterValuesCtrl", "FilterValueEditCtrl", "EditCtrl", "NumericEditCtrl", "DateTimeEditCtrl" });

      if (!String.IsNullOrWhiteSpace(ClassName))
        MainDiv.Attributes["class"] = ClassName;

      // The numbers passed to AddNewColumn are 40, 165, 60 and 165, and the delete column is
      // created without one.
      HtmTableColumn NameCol = FilterValuesGrid.Columns.AddNewColumn(40);
      NameCol.Id = "FilterValueNameLbl";
      NameCol.Key = "name";
      NameCol.Resizable = true;

      HtmTableColumn ConditionCol = FilterValuesGrid.Columns.AddNewColumn(165);
      ConditionCol.Id = "FilterValueConditionLbl";
      ConditionCol.Key = "condition";
      ConditionCol.Template.TemplateType = HtmlTableColumnTemplateType.DropDown;

      HtmTableColumn ValueCol = FilterValuesGrid.Columns.AddNewColumn(60);
      ValueCol.Id = "FilterValueValueLbl";
      ValueCol.Key = "value";
      ValueCol.Resizable = true;
      ValueCol.Template.TemplateType = HtmlTableColumnTemplateType.UserControl;

      FilterValueEditCtrl FilterValueValueEditCtrl = new FilterValueEditCtrl();
      FilterValueValueEditCtrl.PageInfo = PageInfo;
      // Borders are hidden inside grid cells, and the class marks this editor as the grid-cell
      // variant.
      FilterValueValueEditCtrl.HideBorder = true;
      FilterValueValueEditCtrl.ID = "EditCtrlContainer";
      FilterValueValueEditCtrl.CssClass = "wrFilterValueEditCtrlContainer";
      FilterValueValueEditCtrl.MangleEditIds = true;

      ValueCol.Template.Custom.UserControl = FilterValueValueEditCtrl;

      HtmTableColumn ReportsCol = FilterValuesGrid.Columns.AddNewColumn(165);
      ReportsCol.Id = "FilterValueReportsLbl";
      ReportsCol.Key = "reports";
      ReportsCol.Template.TemplateType = HtmlTableColumnTemplateType.Element;

      HtmTableColumn DeleteButtonCol = FilterValuesGrid.Columns.AddNewColumn();
      DeleteButtonCol.Template.TemplateType = HtmlTableColumnTemplateType.DeleteFilter;
    }

    #endregion
  }
}
