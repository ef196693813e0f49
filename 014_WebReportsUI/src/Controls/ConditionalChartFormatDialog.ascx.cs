/*
 * Renders the conditional chart format dialog: LoadCallback loads this user control, sets its
 * PageInfo and renders it. During Page_Load the conditional grid gets its columns and the dialog's
 * language entries are cached. Each grid row pairs a colour picker with a numeric input, a formula
 * button, a hidden key and a formula string, and the delete button comes last.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ConditionalChartFormatDialog : UserControl
    {
        #region Base Methods

        /// <summary>
        /// Sets up the grid and caches language data
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // SetupConditionalGrid copies pageInfo into the numeric editor, so PageInfo has to be
            // assigned before Page_Load, as LoadCallback does.
            this.SetupConditionalGrid();
            // The list includes the colour and input column Ids set in SetupConditionalGrid,
            // besides the dialog's title, validation and label entries.
            UIExtentions.AddLanguageDataToCache(this, this.pageInfo,
                  new string[] 
                { "ChartConditionalChartFormatDialogTitleLbl",
                    "ChartConditionalChartFormatDialogInvalid",
                    "ChartConditionalChartFormatEntityTitleLbl",
                    "ChartWizardConditionalChartFormatInputLbl",
                    "ChartWizardConditionalChartFormatColorPickerLbl",
                    "ChartWizardConditionalChartFormatSeriesLabel",
                    "ChartWizardConditionalChartFormatSeriesName",
                    "ChartWizardConditionalChartFormatPointLabel",
                    "ChartWizardConditionalChartFormatXValue",
                    "ChartWizardConditionalChartFormatDataLabel",
                    "ChartWizardConditionalChartFormatPointValue",
                    "ChartWizardConditionalChartFormatYValue",
                    "ChartWizardConditionalChartFormatDataValue",
                    "ChartWizardConditionalChartFormatBubbleSize",
                    "ChartWizardConditionalChartFormatBubbleLabel"});
        }
        

        /// <summary>
        /// Adds six columns in display order; any new column has to be added before the delete
        /// column, which must stay last.
        /// </summary>
        void SetupConditionalGrid()
        {
            HtmTableColumn ColorCol = this.ConditionalGrid.Columns.AddNewColumn(120);
            ColorCol.Id = "ChartWizardConditionalChartFormatColorPickerLbl";
            ColorCol.Key = "color";
            ColorCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            // A single ColorPickerCtrl is the column's template control, styled with the
            // embedded-control CSS class for use inside grid cells.
            ColorPickerCtrl colorPicker = new ColorPickerCtrl();
            colorPicker.CssClass = "grEmbeddedControl";
            colorPicker.Is8Pt = true;
            ColorCol.Template.Custom.UserControl = colorPicker;

            HtmTableColumn inputCol = this.ConditionalGrid.Columns.AddNewColumn();
            inputCol.Id = "ChartWizardConditionalChartFormatInputLbl";
            inputCol.Key = "inputValue";
            inputCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            inputCol.Resizable = true;
            // A single NumericEditCtrl serves as the input column's template, with its border and
            // arrows turned off for use inside grid cells.
            var numericEditCtrl = new NumericEditCtrl();
            numericEditCtrl.ID = "NumericEdit";
            numericEditCtrl.CssClass = "grEmbeddedControl";
            numericEditCtrl.ShowBorder = false;
            // pageInfo is copied at this point, so a PageInfo assigned after Page_Load would not
            // reach this editor.
            numericEditCtrl.PageInfo = pageInfo;
            numericEditCtrl.ShowArrows = false;
            inputCol.Template.Custom.UserControl = numericEditCtrl;

            // formula button for edit mode only, leave blank for create mode.
            HtmTableColumn editCol = this.ConditionalGrid.Columns.AddNewColumn(20);
            editCol.Key = "editformula";
            editCol.Template.Button.ImageName = "Formula.png";
            editCol.Template.TemplateType = HtmlTableColumnTemplateType.Button;
            editCol.Template.Button.Id = "ConditionalChartFormatFormulaBtn";
            editCol.Template.Button.Key = "editformula";
            
            // hidden seriesindex column
            HtmTableColumn keyCol = this.ConditionalGrid.Columns.AddNewColumn();
            // Key template for the hidden series index column described above.
            keyCol.Template.TemplateType = HtmlTableColumnTemplateType.Key;

            // formula string column
            HtmTableColumn formulaCol = this.ConditionalGrid.Columns.AddNewColumn();
            // Holds each row's formula as a plain string.
            formulaCol.Template.TemplateType = HtmlTableColumnTemplateType.String;

            // add the delete button that has no column.
            // delete buttons always goes at the end because of special rules applied to the last column.
            HtmTableColumn deleteCol = this.ConditionalGrid.Columns.AddNewColumn();
            deleteCol.Template.TemplateType = HtmlTableColumnTemplateType.DeleteButton;
           
        }


        #endregion
        #region Private & Public Properties


        PageInfo pageInfo;
        /// <summary>
        /// The property is private, but the static LoadCallback is in the same class and can still
        /// set it.
        /// </summary>
        PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #endregion

        //******************************************************* 
        //*  Callbacks
        //*******************************************************      
        #region Callbacks


        /// <summary>
        /// Callback to load the dialog.
        /// </summary>
        [AjaxMethod()]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            

            // load the main dialog
            ControlLoader control = new ControlLoader(pageInfo);
            // The cast expects the loader to return this control type for the given name.
            ConditionalChartFormatDialog ctrl = (ConditionalChartFormatDialog)control.LoadControl("ConditionalChartFormatDialog");
            // Set right after loading and before rendering, since Page_Load and
            // SetupConditionalGrid read pageInfo.
            ctrl.PageInfo = pageInfo;

            // build the response
            return control.Render("ChartConditionalChartFormatDialogTitleLbl");
        }

        #endregion
    }
}
