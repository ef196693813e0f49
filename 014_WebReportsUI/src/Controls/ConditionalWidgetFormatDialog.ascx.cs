/*
 * Builds a grid dialog for conditional widget formatting in which each row pairs a color with a
 * numeric value. The grid also has a formula button column and click-to-edit, add-row and
 * delete-row columns. The grid is built in Page_Load, and the numeric editor receives pageInfo
 * there, so the load callbacks set PageInfo before rendering. LoadChartCallback and
 * LoadMapCallback load the same control and differ only in the title key passed to Render.
 */
using System;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ConditionalWidgetFormatDialog : System.Web.UI.UserControl
    {
        /// <summary>
        /// Set only through the private PageInfo property by the static callbacks, and null until
        /// then.
        /// </summary>
        private PageInfo pageInfo;
        protected void Page_Load(object sender, EventArgs e)
        {
            SetupConditionalGrid();
        }

        #region Public Properties

        private PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #endregion

        /// <summary>
        /// Sets up all grid columns
        /// </summary>
        private void SetupConditionalGrid()
        {
            // A fixed 120-wide color column; the Key "color" names this cell in each row.
            HtmTableColumn currentCol = ConditionalGrid.Columns.AddNewColumn(120);
            currentCol.Id = "ChartWizardConditionalChartFormatColorPickerLbl";
            currentCol.Key = "color";
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;

            ColorPickerCtrl colorPicker = new ColorPickerCtrl();
            colorPicker.CssClass = "grEmbeddedControl";
            colorPicker.Is8Pt = true;
            currentCol.Template.Custom.UserControl = colorPicker;

            // The value column is given no width and is the only column set to be resizable.
            currentCol = ConditionalGrid.Columns.AddNewColumn();
            currentCol.Id = "ChartWizardConditionalChartFormatInputLbl";
            currentCol.Key = "inputValue";
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
            currentCol.Resizable = true;

            NumericEditCtrl numerOnlyEdit = new NumericEditCtrl();
            numerOnlyEdit.ID = "NumericEdit";
            numerOnlyEdit.CssClass = "grEmbeddedControl";
            numerOnlyEdit.ShowBorder = false;
            // pageInfo is read while the grid is built, so it must already be set when Page_Load
            // runs.
            numerOnlyEdit.PageInfo = pageInfo;
            numerOnlyEdit.ShowArrows = false;

            currentCol.Template.Custom.UserControl = numerOnlyEdit;

            // A 20-wide image column in which the column and its button share the key
            // "editformula".
            currentCol = ConditionalGrid.Columns.AddNewColumn(20);
            currentCol.Key = "editformula";
            currentCol.Template.Button.ImageName = "Formula.png";
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.Image;
            currentCol.Template.Button.Id = "ConditionalChartFormatFormulaBtn";
            currentCol.Template.Button.Key = "editformula";

            // The last three columns carry no Id or Key and supply the click-to-edit, add-row and
            // delete-row controls.
            currentCol = ConditionalGrid.Columns.AddNewColumn();
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.ClickToEdit;

            currentCol = ConditionalGrid.Columns.AddNewColumn();
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.AddRowButton;

            currentCol = ConditionalGrid.Columns.AddNewColumn();
            currentCol.Template.TemplateType = HtmlTableColumnTemplateType.DeleteRowButton;
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
        public static ResponseContent LoadChartCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("ConditionalWidgetFormatDialog");

            ((ConditionalWidgetFormatDialog)loader.UserControl).PageInfo = pageInfo;

            // Title key for the chart dialog; the map callback renders the same grid with a
            // different title key.
            return loader.Render("ChartConditionalChartFormatDialogTitleLbl");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
        public static ResponseContent LoadMapCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // Setup the control loader
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("ConditionalWidgetFormatDialog");
            ((ConditionalWidgetFormatDialog)loader.UserControl).PageInfo = pageInfo;

            return loader.Render("GoogleMapConditionalDropPinFormatDialogTitleLbl");
        }
    }
}
