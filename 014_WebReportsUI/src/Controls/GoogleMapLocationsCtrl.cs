/*
 * Tree of location kinds that a user can map, shown as a filterable list with an add-node button.
 * The PageInfo setter fills the localized labels from the language dictionary. LoadData then pairs
 * each label with the fixed key at the same index. PageInfo must therefore be set before
 * Page_Load, or locationTypes is still null when the loop reads it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class GoogleMapLocationsCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl GoogleMapLocationLbl;
		protected SplitterCtrl GoogleMapLocationSplitter;
		protected TreeCtrl GoogleMapLocationTree;
		protected GoogleMapLocationGridCtrl GoogleMapLocationGridCtrl;
		
		/// <summary>
		/// Table of kind of location/region data users can decide to map, and this is what will be displayed in the tree. Need here so the human ones can be internationalized
		/// </summary>
		private string[] locationKeys = new string[]{
			"latitude",
			"longitude",
			"latitude, longitude",
			"house number",
			"street name",
			"street address",
			"city",
			"admin1",
			"city, admin1",
			"zipcode",
			"admin2",
			"country"
			};
		/// <summary>
		/// Localized labels in the same order as locationKeys. For example, index 7 uses
		/// GoogleMapRegionTypeState for admin1 and index 10 uses GoogleMapRegionTypeCounty for
		/// admin2.
		/// </summary>
		private string[] locationTypes;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "GoogleMapLocationsCtrl", "GoogleMapLocationTypesCtrl" });

			LoadData();
			UIExtentions.AddHelpKey(this, "tabGoogleMapLocations");
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				GoogleMapLocationTree.PageInfo = value;
                this.GoogleMapLocationGridCtrl.PageInfo = value;
				// The order must match locationKeys exactly, because the two arrays are only
				// joined by index.
				locationTypes = new string[]{
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeLat", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeLong", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeLatLong", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeHouseNumber", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeStreetName", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeStreetAddress", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeCity", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeState", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeCityState", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeZipcode", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeCounty", false).Html,
					pageInfo.LanguageDict.GetInfo("GoogleMapRegionTypeCountry", false).Html
				};
			}
		}

		#region private methods

		private void LoadData()
		{
			GoogleMapLocationTree.SearchMode = TreeCtrl.SearchModes.FilterTree;
			GoogleMapLocationTree.Visible = true;
			GoogleMapLocationTree.TreatAsListBox = true;
			GoogleMapLocationTree.IncludeAddNodeButton = true;

			// The loop is bounded by locationTypes, so locationKeys needs at least as many
			// entries; both arrays hold 12.
			for (int i = 0; i < locationTypes.Length; i++)
			{
				var node = new TreeNode(TreeNode.NodeType.Any);
				node.Html = locationTypes[i];
				node.CssClass = "wrTrNd wrGoogleMapLocationTreeNode";
				// Keeps the key that does not depend on language next to the translated label
				// shown in the node.
				node.Attributes["data-key"] = locationKeys[i];

				GoogleMapLocationTree.Nodes.Add(node);
			}
		}

		#endregion
	}
}
