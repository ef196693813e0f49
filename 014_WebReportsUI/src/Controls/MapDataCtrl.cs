/*
 * Builds the grid on the map wizard's data tab. The grid has six columns: a read-only type label,
 * a data-field picker, a label input, an aggregation dropdown, a display-format dropdown and a
 * decimal-places dropdown. It then gets two rows, labelled for colour and size. PageInfo must be
 * set before Page_Load, because LoadData passes it to DataDropDownCtrl and reads its language
 * dictionary. All columns are added before any row, so each new row has cells for the keys that
 * GetCell then looks up.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.UI.Client;
using WebReports.Ajax;
using WebReports.UI.Callbacks;
using WebReports.Api;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class MapDataCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "MapDataCtrl", false);
            LoadData();
            UIExtentions.AddHelpKey(this, "tabMapData");
        }

        /// <summary>
        /// Write-only; LoadData uses the stored value, so assign it before Page_Load.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        /// <summary>
        /// Columns appear in the grid in the order they are added here; the Key values are the
        /// names later used to reach cells.
        /// </summary>
        private void LoadData()
        {
            HtmTableColumn colDataTypeLabel = this.MapDataValuesGrid.Columns.AddNewColumn();
            colDataTypeLabel.Id = "";
            colDataTypeLabel.Key = "dataTypeLbl";
            colDataTypeLabel.Template.TemplateType = HtmlTableColumnTemplateType.Label;

            HtmTableColumn colDataValue = this.MapDataValuesGrid.Columns.AddNewColumn();
            colDataValue.Id = "MapWizardDataValue";
            colDataValue.Key = "dataValue";
            colDataValue.Resizable = true;
            colDataValue.Template.TemplateType = HtmlTableColumnTemplateType.Control;
            // One DataDropDownCtrl, built with the current PageInfo, is set as the template for
            // the value column.
            DataDropDownCtrl ddc = new DataDropDownCtrl(this.pageInfo, true);
            colDataValue.Template.Custom.UserControl = ddc;

            HtmTableColumn colDataLabel = this.MapDataValuesGrid.Columns.AddNewColumn();
            colDataLabel.Id = "MapWizardDataLabel";
            colDataLabel.Key = "dataLabel";
            colDataLabel.Template.TemplateType = HtmlTableColumnTemplateType.Control;
            colDataLabel.Template.Custom.UserControl = new GridCustomInputCtrl();

            HtmTableColumn colAggType = this.MapDataValuesGrid.Columns.AddNewColumn();
            colAggType.Id = "MapWizardAggType";
            colAggType.Key = "aggType";
            colAggType.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            colAggType.Template.Custom.UserControl = new GridCustomInputCtrl();

            // Six aggregation choices are offered in this order: Sum, Avg, Count, DistinctCount,
            // Min, Max.
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeSum", "Sum"));
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeAvg", "Avg"));
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeCount", "Count"));
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeDistinctCount", "DistinctCount"));
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeMin", "Min"));
            colAggType.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("AggTypeMax", "Max"));

            HtmTableColumn displayFormat = this.MapDataValuesGrid.Columns.AddNewColumn();
            displayFormat.Id = "MapWizardDisplayFormat";
            displayFormat.Key = "displayFormat";
            displayFormat.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            displayFormat.Template.Custom.UserControl = new GridCustomInputCtrl();
            // Four display formats are offered: Default, Currency, Percent and ScientificNotation.
            displayFormat.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("MapWizardDisplayFormatDefaultLbl", "Default"));
            displayFormat.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("MapWizardDisplayFormatCurrencyLbl", "Currency"));
            displayFormat.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("MapWizardDisplayFormatPercentLbl", "Percent"));
            displayFormat.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("MapWizardDisplayFormatScientificNotationLbl", "ScientificNotation"));

            // The only column in this grid given an explicit size argument, 75.
            HtmTableColumn colDecimalPlaces = this.MapDataValuesGrid.Columns.AddNewColumn(75);
            colDecimalPlaces.Id = "MapWizardDecimalPlaces";
            colDecimalPlaces.Key = "decimalPlaces";
            colDecimalPlaces.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            colDecimalPlaces.Template.Custom.UserControl = new GridCustomInputCtrl();
            // Decimal places run from 0 to 6, one item each, built with the single-argument
            // constructor.
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("0"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("1"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("2"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("3"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("4"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("5"));
            colDecimalPlaces.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("6"));

            // Exactly two rows: i = 0 gets the colour label and i = 1 the size label, each from
            // the language dictionary.
            for (int i = 0; i < 2; i++)
            {
                HtmTableRow row = this.MapDataValuesGrid.Rows.AddNewRow();
                // The dictionary text is inserted as HTML inside a right-aligned span with an 8px
                // right margin.
                row.Cells.GetCell("dataTypeLbl").Text = "<span style='text-align:right; margin-right:8px'>" + 
                    (i == 0 ? this.pageInfo.LanguageDict.GetInfo("MapWizardDataColorLbl").Html : this.pageInfo.LanguageDict.GetInfo("MapWizardDataSizeLbl").Html) + 
                    "</span>";
                // The type label is shown but disabled, so only the other cells in the row are for
                // input.
                row.Cells.GetCell("dataTypeLbl").IsDisabled = true;
            }
        }
    }
}
