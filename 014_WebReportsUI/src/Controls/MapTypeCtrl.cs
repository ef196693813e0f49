/*
 * Fills the map wizard's type tab: an initial-view dropdown of regions and countries, size editors
 * and a colour theme chooser set to map themes, with the legend label tied to its checkbox. The
 * PageInfo setter also passes the value to the height and width editors, and it must run before
 * Page_Load because LoadData reads the language dictionary.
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
using WebReports.Api.Theme;

namespace WebReports.UI.Controls
{
    public partial class MapTypeCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "MapTypeCtrl", false);
            // Points the label's for attribute at the checkbox's client ID, so clicking the label
            // acts on the checkbox.
            this.MapWizardShowLegendLbl.Attributes.Add("for", this.MapWizardShowLegendCB.ClientID);
            LoadData();
            UIExtentions.AddHelpKey(this, "tabMapType");
        }

        /// <summary>
        /// Besides storing the value, passes it straight on to both size editors.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
                this.MapWizardHeight.PageInfo = value;
                this.MapWizardWidth.PageInfo = value;
            }
        }

        /// <summary>
        /// Looks up the localized text once and uses it both as the item's text and as its third
        /// argument.
        /// </summary>
        private void AddInitialViewDDItem(string languageId, string value, DropDownItemTemplate type)
        {
            string text = this.pageInfo.LanguageDict.GetInfo(languageId).Html;
            this.MapWizardInitialViewDD.Items.Add(new DropDownItem(text, value, text, null, type));
        }

        /// <summary>
        /// Order matters: each OptGroup entry is followed by the GroupItem entries listed under it,
        /// and values are passed exactly as written.
        /// </summary>
        private void LoadData()
        {
            AddInitialViewDDItem("MapWizardWorld", "world", DropDownItemTemplate.OptGroup);

            AddInitialViewDDItem("MapWizardNorthAmerica", "021", DropDownItemTemplate.OptGroup);
            AddInitialViewDDItem("MapWizardCanada", "CA", DropDownItemTemplate.GroupItem);
            AddInitialViewDDItem("MapWizardUnitedStates", "US", DropDownItemTemplate.GroupItem);

            AddInitialViewDDItem("MapWizardEurope", "150", DropDownItemTemplate.OptGroup);
            AddInitialViewDDItem("MapWizardIreland", "IE", DropDownItemTemplate.GroupItem);
            AddInitialViewDDItem("MapWizardItaly", "IT", DropDownItemTemplate.GroupItem);
            AddInitialViewDDItem("MapWizardSpain", "ES", DropDownItemTemplate.GroupItem);
            AddInitialViewDDItem("MapWizardUnitedKingdom", "GB", DropDownItemTemplate.GroupItem);

            AddInitialViewDDItem("MapWizardCentralAmerica", "013", DropDownItemTemplate.OptGroup);
            AddInitialViewDDItem("MapWizardMexico", "MX", DropDownItemTemplate.GroupItem);

            AddInitialViewDDItem("MapWizardSouthAmerica", "005", DropDownItemTemplate.OptGroup);

            AddInitialViewDDItem("MapWizardAsia", "142", DropDownItemTemplate.OptGroup);

            AddInitialViewDDItem("MapWizardAfrica", "002", DropDownItemTemplate.OptGroup);

            // PageInfo and ThemeType are set before Value, which is assigned last as -2.
            this.MapWizardColorThemeChooser.PageInfo = this.pageInfo;
            this.MapWizardColorThemeChooser.ThemeType = ReportTheme.ReportThemeType.Map;
            this.MapWizardColorThemeChooser.Value = "-2";
        }
    }
}
