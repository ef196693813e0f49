/*
 * Server side of a cell formatting dialog with data format, border and, optionally, conditional
 * formatting tabs. The Ajax LoadCallback applies any posted report data to the session, loads this
 * control, passes it the page info and the conditionals flag, and renders it. PageInfo must be
 * assigned after the control is loaded, because its setter writes straight into the child
 * controls. It must also be assigned before Page_Load, which either builds the conditional grid or
 * deletes that tab.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using static WebReports.Api.Reports.CellConditional;
using WebReports.Api.Common;
using static WebReports.UI.Callbacks.Design;

namespace WebReports.UI.Controls
{
    public class CellFormatCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl CellFormatTab;
        protected DataFormatCtrl DataFormatCtrl;
        protected HtmlGenericControl CellFormatBorderLbl;
        protected HtmlGenericControl CellFormatBorderLockLbl;
        protected ColorPickerCtrl CellFormatBorderColorT;
        protected NumericEditCtrl CellFormatBorderWidthT;
        protected ColorPickerCtrl CellFormatBorderColorL;
        protected NumericEditCtrl CellFormatBorderWidthL;
        protected ColorPickerCtrl CellFormatBorderColorR;
        protected NumericEditCtrl CellFormatBorderWidthR;
        protected ColorPickerCtrl CellFormatBorderColorB;
        protected NumericEditCtrl CellFormatBorderWidthB;
        protected GridCtrl ConditionalGrid;
        protected ImageBtn AddBtn;

        private PageInfo pageInfo;

        /// <summary>
        /// Defaults to true, so the conditional tab is kept unless a caller turns it off.
        /// </summary>
        private bool includeConditionals = true;

        public bool IncludeConditionals
        {
            set { includeConditionals = value; }
        }

        public PageInfo PageInfo
        {
            // Forwards the value to the data format control and the four border width editors. The
            // border color pickers do not receive it.
            set
            {
                pageInfo = value;
                DataFormatCtrl.PageInfo = pageInfo;
                CellFormatBorderWidthT.PageInfo = pageInfo;
                CellFormatBorderWidthL.PageInfo = pageInfo;
                CellFormatBorderWidthR.PageInfo = pageInfo;
                CellFormatBorderWidthB.PageInfo = pageInfo;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "CellFormatCtrl");

            if (includeConditionals)
            {
                SetupConditionalGrid();
            }
            else
            {
                // Without conditionals, the tab keyed "conditional" is removed and the grid is
                // never configured.
                CellFormatTab.TabItems.DeleteTabItemByKey("conditional");
            }
        }

        #region Setup
        /// <summary>
        /// Columns are appended in display order: action, attribute, formula button, operator,
        /// value, and/or. The last three get no Id or Key and are defined only by their template
        /// type.
        /// </summary>
        private void SetupConditionalGrid()
        {
            HtmTableColumn actionColumn = ConditionalGrid.Columns.AddNewColumn();
            actionColumn.Id = "CellFormatConditionalAction";
            actionColumn.Key = "action";
            actionColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            // Each dropdown item pairs a language tag for its label with an ActionType member name
            // as its value, for example "ForeColor", so the posted value maps back to the enum by
            // name. Twelve actions are offered.
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalForegroundColor", ActionType.ForeColor.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalBackgroundColor", ActionType.BackColor.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalFontFamily", ActionType.FontFamily.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalFontSize", ActionType.FontSize.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalBold", ActionType.Bold.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalItalic", ActionType.Italic.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalUnderline", ActionType.Underline.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalHorizontalAlign", ActionType.HorizontalAlign.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalVerticalAlign", ActionType.VerticalAlign.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalSuppressRow", ActionType.SuppressRow.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalSuppressSection", ActionType.SuppressSection.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));
            actionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CellFormatConditionalPageBreak", ActionType.PageBreak.ToString(), HtmlTableColumnTemplateDropdownItemType.LanguageTag));

            HtmTableColumn attributeColumn = ConditionalGrid.Columns.AddNewColumn();
            attributeColumn.Id = "CellFormatConditionalAttribute";
            attributeColumn.Key = "attribute";
            attributeColumn.Resizable = true;
            attributeColumn.Template.TemplateType = HtmlTableColumnTemplateType.UserControl;
            // The attribute cell editor receives the pageInfo stored by the PageInfo setter, so
            // that setter has to run before Page_Load.
            ConditionalAttributeCtrl ctrl = new ConditionalAttributeCtrl();
            ctrl.PageInfo = pageInfo;
            attributeColumn.Template.Custom.UserControl = ctrl;

            // The formula column is created with an argument of 20 and shows a Formula.png button
            // whose key matches the column key, editformula.
            HtmTableColumn formulaColumn = ConditionalGrid.Columns.AddNewColumn(20);
            formulaColumn.Key = "editformula";
            formulaColumn.Template.Button.ImageName = "Formula.png";
            formulaColumn.Template.TemplateType = HtmlTableColumnTemplateType.Button;
            formulaColumn.Template.Button.Id = "CellFormatConditionalFormulaBtn";
            formulaColumn.Template.Button.Key = "editformula";

            HtmTableColumn operatorColumn = ConditionalGrid.Columns.AddNewColumn();
            operatorColumn.Template.TemplateType = HtmlTableColumnTemplateType.ComparisonOperator;

            HtmTableColumn valueColumn = ConditionalGrid.Columns.AddNewColumn();
            valueColumn.Template.TemplateType = HtmlTableColumnTemplateType.Value;

            HtmTableColumn andOrColumn = ConditionalGrid.Columns.AddNewColumn();
            andOrColumn.Template.TemplateType = HtmlTableColumnTemplateType.AndOr;
        }
        #endregion
        #region Callback Method
        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent LoadCallback(string designGridHtml, string reportData, bool includeConditionals)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // Null reportData leaves the session report untouched. Otherwise the posted data and
            // design grid HTML are saved into it and its execution parameters are rebuilt.
            if (reportData != null)
            {
                SaveReportData(pageInfo, reportData, designGridHtml);
                pageInfo.Report.CreateExecParameters();
            }

            ControlLoader cl = new ControlLoader(pageInfo);
            CellFormatCtrl ufCtrl = (CellFormatCtrl)cl.LoadControl("CellFormatCtrl");
            // Set after LoadControl, so the child controls exist when the setter forwards PageInfo
            // to them.
            ufCtrl.PageInfo = pageInfo;
            ufCtrl.IncludeConditionals = includeConditionals;

            return cl.Render("CellFormatTitleLbl");
        }
        #endregion
    }
}
