/*
 * Builds the map wizard's locations tab: a two-column grid of location labels and data-field
 * pickers, with fixed rows for country, region and city, plus a select for how the last tier is
 * drawn. PageInfo must be set before Page_Load, since LoadData reads its language dictionary and
 * passes it to DataDropDownCtrl.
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
    public partial class MapLocationsCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "MapLocationsCtrl", false);
            LoadData();
            UIExtentions.AddHelpKey(this, "tabMapLocations");
        }

        /// <summary>
        /// Write-only; LoadData depends on it, so it must be assigned before load.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        private void LoadData()
        {
            this.MapLocationsGrid.CssClass = "wrMapLocationsGrid";

            // The label column is given a size argument of 150; the value column below has none
            // and is resizable.
            HtmTableColumn colLocationLabel = this.MapLocationsGrid.Columns.AddNewColumn(150);
            colLocationLabel.Id = "MapWizardLocationLbl";
            colLocationLabel.Key = "locationLbl";
            colLocationLabel.Template.TemplateType = HtmlTableColumnTemplateType.Label;

            HtmTableColumn colLocationValue = this.MapLocationsGrid.Columns.AddNewColumn();
            colLocationValue.Id = "MapWizardLocationValue";
            colLocationValue.Key = "locationValue";
            colLocationValue.Resizable = true;
            colLocationValue.Template.TemplateType = HtmlTableColumnTemplateType.Control;
            DataDropDownCtrl ddc = new DataDropDownCtrl(this.pageInfo, true);
            colLocationValue.Template.Custom.UserControl = ddc;

            // Three rows in fixed order: i = 0 country, i = 1 region, i = 2 city; the labels are
            // disabled so they serve only as captions.
            for (int i = 0; i < 3; i++)
            {
                HtmTableRow row = this.MapLocationsGrid.Rows.AddNewRow();
                row.Cells.GetCell("locationLbl").Text = "<span style='text-align:right; margin-right:8px'>" + 
                    (i == 0 ? this.pageInfo.LanguageDict.GetInfo("MapWizardCountry").Html : (i == 1 ? this.pageInfo.LanguageDict.GetInfo("MapWizardRegion").Html : this.pageInfo.LanguageDict.GetInfo("MapWizardCity").Html)) +
                    "</span>";
                row.Cells.GetCell("locationLbl").IsDisabled = true;
            }

            // Two options with values Markers and Regions; the shown text and the tooltip come
            // from the language dictionary.
            this.MapWizardLastTierFormat.Items.Add(new ListItem(this.pageInfo.LanguageDict.GetInfo("MapWizardMarkers").Html, "Markers"));
            this.MapWizardLastTierFormat.Items.Add(new ListItem(this.pageInfo.LanguageDict.GetInfo("MapWizardRegions").Html, "Regions"));
            this.MapWizardLastTierFormat.Attributes["title"] = this.pageInfo.LanguageDict.GetInfo("MapWizardLastTierFormat").Tooltip;
        }
    }
}
