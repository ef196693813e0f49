/*
 * Builds the layout step for Advanced and Express reports. It shows a grid of report columns, a
 * group-by panel, and page header, footer and grand total options, beside a data fields list and a
 * preview. The PageInfo and Stylable setters must run before Page_Load, because it uses them to
 * hide the blank column button and to build the grid and grouping panel. Group panels come from
 * the report's non-formula sorts, one per distinct entity. ReloadCallback rebuilds an Express
 * report from the client's layout, validates it, renders a new instance and returns the layout as
 * data. SaveAsThemeCallback stores a client layout as a named theme.
 */
namespace WebReports.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using WebReports.Ajax;
    using WebReports.Api;
    using WebReports.Api.Common;
    using WebReports.Api.ReportBuild;
    using WebReports.Api.Reports;
    using WebReports.UI.Client;
    using WebReports.Api.Theme;

    public partial class SimpleLayoutAdvancedCtrl : UserControl
    {
        private PageInfo pageInfo;
        /// <summary>
        /// Stays false unless Stylable is set. Among the shown callers, only Express sets it to
        /// true, through SimpleLayoutCtrl or ReloadCallback.
        /// </summary>
        private bool isStylable = false;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "SimpleLayoutAdvancedCtrl", "SectionShadingCtrl" });

            if (!isStylable)
            {
                // Layouts that are not stylable get no blank column button.
                SimpleLayoutAddBlankColumnBtn.Visible = false;
            }

            LoadData();

            // The help key is built from the report type in the request items, for example
            // "tabExpressLayout". That item must be set before load, or ToString is called on
            // null.
            UIExtentions.AddHelpKey(this, String.Format("tab{0}Layout", HttpContext.Current.Items["reporttype"].ToString()));
        }

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                DataFieldsCtrl.PageInfo = value;
                SimpleLayoutAdvancedPreviewCtrl.PageInfo = value;
            }
        }

        public Boolean Stylable
        {
            set
            {
                isStylable = value;
                // The preview is editable exactly when the layout is stylable.
                SimpleLayoutAdvancedPreviewCtrl.Editable = value;
            }
        }

        #region Private Methods

        private void LoadData()
        {
            LoadGrid();
            
        }

        /// <summary>
        /// Columns are added in this order: move up/down, name, optional formula, function,
        /// options, sort, drag.
        /// </summary>
        private void LoadGrid()
        {
            // Empty Header
            LayoutGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.MoveUpDown;

            // Name
            HtmTableColumn name = LayoutGrid.Columns.AddNewColumn();
            name.Key = "name";
            name.Id = "ReportStandardLayoutDataFieldLbl";
            name.Resizable = true;
            name.Draggable = true;

            // Formula
            if (pageInfo.SetupData.General.IsShowExpressReportsFormulaButton)
            {
                // A 20-wide formula button column, added only when setup shows the formula button.
                // Without it, the function column follows name directly.
                HtmTableColumn formulaColumn = LayoutGrid.Columns.AddNewColumn(20);
                formulaColumn.Key = "formula";
                formulaColumn.Template.Button.ImageName = "Formula.png";
                formulaColumn.Template.TemplateType = HtmlTableColumnTemplateType.Button;
                formulaColumn.Template.Button.Id = "SimpleLayoutColumnFormulaBtn";
                formulaColumn.Template.Button.Key = "formula";
            }

            // Function
            HtmTableColumn functionColumn = LayoutGrid.Columns.AddNewColumn();
            functionColumn.Key = "function";
            functionColumn.Id = "ReportStandardLayoutGroupFunctionLbl";
            functionColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            // The function dropdown offers None, Sum, Count, Average, Minimum and Maximum. Each
            // item has a language key as its label and ClientHelper's string for that aggregate as
            // its value.
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionNone", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.None)));
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionSum", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.Sum)));
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionCount", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.Count)));
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionAverage", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.Avg)));
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionMinimum", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.Min)));
            functionColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("ReportStandardLayoutGroupFunctionMaximum", ClientHelper.AggMethodToString(CellAggFunction.AggMethod.Max)));

            // Options
            LayoutGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Options;

            // Sort
            LayoutGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Sort;

            // Drag
            LayoutGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Drag;

            // Group By
            var addedEntities = new HashSet<Entity>();

            // With grouping shown, both containers get the grouped CSS classes and group controls
            // are built from the sorts.
            if (pageInfo.SetupData.General.IsShowExpressReportsGrouping)
            {
                LayoutGridContainer.Attributes["class"] += " wrStandardLayoutGridContainer";
                LayoutGroupSectionContainer.Attributes["class"] += " wrStandardLayoutOptionsContainer";

                foreach (Sort sort in pageInfo.Report.Sorts)
                {
                    // Formula sorts are skipped. Every other sort is grouped by the entity of its
                    // first entity name.
                    if (!sort.IsFormula)
                    {
                        Entity entity = pageInfo.Report.Entities.GetEntity(sort.EntityNames[0], false, true);

                        // The set keeps one group per entity. Sorts on A, B and A produce two
                        // group controls, A then B, in sort order.
                        if (!addedEntities.Contains(entity))
                        {
                            LayoutGroupContainer.Controls.Add(CreateGroupCtrl(entity));
                            addedEntities.Add(entity);
                        }
                    }
                }

                // When no sort qualified, the container shows the no-active-groups text and its
                // matching class instead.
                if (addedEntities.Count == 0)
                {
                    LayoutGroupContainer.InnerText = pageInfo.LanguageDict.GetInfo("SimpleLayoutNoActiveGroupsLbl", false).Html;
                    LayoutGroupContainer.Attributes["class"] += " wrStandardLayoutGroupContainerNoActiveGroups";
                }
            }
            else
            {
                // Without grouping, the containers get the no-group classes and the group
                // container is hidden.
                LayoutGridContainer.Attributes["class"] += " wrStandardLayoutGridContainerNoGroup";
                LayoutGroupSectionContainer.Attributes["class"] += " wrStandardLayoutOptionsContainerNoGroup";
                LayoutGroupContainer.Visible = false;
            }

            // The header, footer and grand total items are added whether or not grouping is shown.
            LayoutGroupSectionFieldSet.Controls.Add(CreatePageHeaderCtrl());
            LayoutGroupSectionFieldSet.Controls.Add(CreatePageFooterCtrl());
            LayoutGroupSectionFieldSet.Controls.Add(CreateCheckbox("wrGrandTotalCB", pageInfo.LanguageDict.GetInfo("ReportStandardLayoutGrandTotalLbl", false).Html));
        }

        /// <summary>
        /// Loads a group item control through ControlLoader and gives it the PageInfo and the
        /// entity it groups by.
        /// </summary>
        private SimpleLayoutAdvancedGroupItemCtrl CreateGroupCtrl(Entity entity)
        {
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleLayoutAdvancedGroupItemCtrl");

            SimpleLayoutAdvancedGroupItemCtrl itemCtrl = (SimpleLayoutAdvancedGroupItemCtrl)controlLoader.UserControl;

            itemCtrl.PageInfo = pageInfo;
            itemCtrl.Entity = entity;

            return itemCtrl;
        }

        private SimpleLayoutAdvancedPageHeaderItemCtrl CreatePageHeaderCtrl()
        {
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleLayoutAdvancedPageHeaderItemCtrl");

            SimpleLayoutAdvancedPageHeaderItemCtrl itemCtrl =
                (SimpleLayoutAdvancedPageHeaderItemCtrl)controlLoader.UserControl;

            // The header and footer items get fixed IDs; group items are given none.
            itemCtrl.ID = "PageHeaderCtrl";
            itemCtrl.PageInfo = pageInfo;

            return itemCtrl;
        }

        private SimpleLayoutAdvancedPageFooterItemCtrl CreatePageFooterCtrl()
        {
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleLayoutAdvancedPageFooterItemCtrl");

            SimpleLayoutAdvancedPageFooterItemCtrl itemCtrl =
                (SimpleLayoutAdvancedPageFooterItemCtrl)controlLoader.UserControl;

            itemCtrl.ID = "PageFooterCtrl";
            itemCtrl.PageInfo = pageInfo;

            return itemCtrl;
        }

        /// <summary>
        /// Builds a div that holds a checkbox with the given ID and a label tied to that checkbox's
        /// ClientID. Here it is used for the grand total option.
        /// </summary>
        private HtmlGenericControl CreateCheckbox(string id, string labelName)
        {
            HtmlGenericControl itemDiv = new HtmlGenericControl("div");
            itemDiv.Attributes["class"] = "wrStandardLayoutGroupItemContainer";

            HtmlInputCheckBox cb = new HtmlInputCheckBox();
            cb.Attributes["class"] = "wrCheckbox2";
            cb.ID = id;

            itemDiv.Controls.Add(cb);

            HtmlGenericControl label = new HtmlGenericControl("label");
            label.Attributes["class"] = "wrFlowLabel1";
            label.Attributes["for"] = cb.ClientID;
            label.InnerText = labelName;

            itemDiv.Controls.Add(label);

            return itemDiv;
        }

        #endregion

        #region Ajax Methods

        [AjaxMethod()]
        public static ResponseContent ReloadCallback(ClientAdvancedReport clientReport, string reportType)
        {
            var pageInfo = SessionVar.GetPageInfo(true);

            // Creates an Express report object in the session PageInfo before the client's layout
            // is saved into it.
            pageInfo.ReportObjectFactory.Create(wrReportType.wrTypeExpress);

            // only saves if express mode. ensures that the grouping is saved back to the report before we load the controls.
            var saveSuccess = clientReport.SaveNoSimpleWhenEmpty(pageInfo);

            // if this is a browser refresh, we also need to validate state
            new ExpressReportBuilder(pageInfo).Validate(true);

            HttpContext.Current.Items["reporttype"] =
                CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reportType.ToLower());

            var controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleLayoutAdvancedCtrl");

            var layoutCtrl = (SimpleLayoutAdvancedCtrl)controlLoader.UserControl;
            layoutCtrl.PageInfo = pageInfo;
            // Stylable only when the raw reportType argument equals "express", compared
            // case-sensitively.
            layoutCtrl.Stylable = (reportType == "express");

            // If the save succeeded, the layout is reloaded from the report. If it failed, the
            // client's own layout is sent back unchanged.
            var renderedCtrl = controlLoader.Render();
            
            // send the layout back to the client because we applied default styles when in cross tab mode.
            renderedCtrl.Data = saveSuccess ? ClientSimpleReportLayout.Load(pageInfo) : clientReport.Layout;

            return renderedCtrl;
        }

        [AjaxMethod()]
        public static void SaveAsThemeCallback(string name, ClientSimpleReportLayout clientLayout)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // The layout has to be saved into PageInfo first, because the theme save receives only
            // the PageInfo and the name.
            clientLayout.Save(pageInfo);

            ExpressReportTheme.Save(pageInfo, name);
        }

        #endregion
    }
}
