/*
 * Builds the server side of the report's dynamic-filter editor by adding localized entries to its
 * filter type and sort direction dropdowns and defining the columns of the filters grid. The host
 * must set PageInfo before Page_Load runs, because the dropdown captions are read from its
 * language dictionary. The setter also hands the same PageInfo to the field list, break selector
 * and filter value child controls. Rows are not loaded here; the grid only gets its column layout.
 */
using System;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class ReportDynamicFiltersCtrl : System.Web.UI.UserControl
    {
        // to avoid compiler warning "is never assigned to and will always have its default value null":
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected SplitterCtrl ReportFiltersSplitter;
        protected DataFieldsCtrl DataFieldsCtrl;
        protected ImageBtn AddBtn;
        protected GridCtrl FiltersGrid;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFilterEditContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersTitleLbl;
        protected System.Web.UI.HtmlControls.HtmlInputText FilterTitle;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersTypeLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect TypeDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersSortDirectionLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect SortDirectionDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersFormatLbl;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox DisplayFilterCB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersDisplayFilterLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl FilterValueContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersValueLbl;
        protected FilterValueEditCtrl FilterValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CalculateValueEveryContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DynamicFiltersBreakLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl BreakContainer;
        protected BreakSelectCtrl BreakSelectCtrl;

        /// <summary>
        /// Assigned only through the PageInfo setter, which has no getter, so Page_Load reads it
        /// directly; if it is still null there, the first dropdown line throws.
        /// </summary>
        private Api.Common.PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // One call registers the script resources for this control and for the data format
            // control.
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportDynamicFiltersCtrl", "DataFormatCtrl" });

            DataFieldsCtrl.ExcludeImages = true;

            // With Static mode the checkbox renders with its server ID as its HTML id, unchanged
            // by naming containers, so client script can find it by that fixed id.
            DisplayFilterCB.ClientIDMode = System.Web.UI.ClientIDMode.Static;

            // dropdown contents
            SortDirectionDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("CrossTabDesignGroupHeaderSortDirectionAscending").Html, ClientHelper.SortDirectionToString(Api.wrSortDirection.Ascending)));
            SortDirectionDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("CrossTabDesignGroupHeaderSortDirectionDescending").Html, ClientHelper.SortDirectionToString(Api.wrSortDirection.Descending)));
            // Each dropdown item shows localized HTML text and carries the string that
            // ClientHelper produces for the enum value, so a posted selection holds that string
            // rather than the caption. The four filter types are added in this order, so it is the
            // order shown to the user.
            TypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeSingleChoice").Html, ClientHelper.FilterTypeToString(Api.wrFilterType.SingleChoice)));
            TypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeMultiChoice").Html, ClientHelper.FilterTypeToString(Api.wrFilterType.MultiChoice)));
            TypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeRangeSlider").Html, ClientHelper.FilterTypeToString(Api.wrFilterType.RangeSlider)));
            TypeDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("DynamicFiltersTypeSingleSlider").Html, ClientHelper.FilterTypeToString(Api.wrFilterType.SingleSlider)));

            // grid features
            // Up-down buttons
            FiltersGrid.Columns.AddNewColumn().Template.TemplateType = Api.Common.HtmlTableColumnTemplateType.UpDownButtons;

            // field name
            Api.Common.HtmTableColumn fieldText = FiltersGrid.Columns.AddNewColumn(100);
            // Only the field name column is made resizable; the other columns keep their defaults.
            fieldText.Resizable = true;
            fieldText.Id = "DynamicFiltersFieldText";
            // The column keys ("formulaText", "formula") name the cells of this column in a row,
            // the same way other grids here look up cells by key.
            fieldText.Key = "formulaText";

            // Field Formula
            Api.Common.HtmTableColumn fieldFormula = FiltersGrid.Columns.AddNewColumn(20);
            // The column key and its button key are both "formula".
            fieldFormula.Key = "formula";
            fieldFormula.Template.Button.ImageName = "Formula.png";
            // The ButtonA template renders the cell as a button showing Formula.png, with the Id
            // and Key set on the next lines.
            fieldFormula.Template.TemplateType = Api.Common.HtmlTableColumnTemplateType.ButtonA;
            fieldFormula.Template.Button.Id = "DynamicFiltersFieldFormulaBtn";
            fieldFormula.Template.Button.Key = "formula";

            // type
            FiltersGrid.Columns.AddNewColumn().Template.TemplateType = Api.Common.HtmlTableColumnTemplateType.DropDownFilterType;

            // sort dirction
            FiltersGrid.Columns.AddNewColumn().Template.TemplateType = Api.Common.HtmlTableColumnTemplateType.DropDownSortDirection;

            // delete button
            FiltersGrid.Columns.AddNewColumn().Template.TemplateType = Api.Common.HtmlTableColumnTemplateType.DeleteButton;
        }

        public Api.Common.PageInfo PageInfo
        {
            set
            {
                pageInfo = value;

                // The same PageInfo is passed to the three child controls, so every part of the
                // editor works against one report and language dictionary.
                DataFieldsCtrl.PageInfo = value;
                BreakSelectCtrl.PageInfo = value;
                FilterValue.PageInfo = value;
            }
        }
    }
}
