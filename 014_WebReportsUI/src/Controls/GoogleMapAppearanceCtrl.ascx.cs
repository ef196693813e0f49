/*
 * Appearance tab for Google Map widgets. The PageInfo setter passes the page info to two child
 * controls and builds the localized color option texts. Page_Load registers the conditional format
 * dialog scripts and the help key, then calls LoadData. LoadData fills two list-style trees: one
 * for the color option and one for the map theme. The setter must run before Page_Load, because
 * LoadData reads colorOptions and PageInfo.
 */
using System;

using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls
{
	public partial class GoogleMapAppearanceCtrl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Holds the page info given to the setter. The getter returns it, and LoadData reads it
		/// through that getter to list themes and look up names.
		/// </summary>
		private PageInfo pageInfo;

		// tree options
		private string[] colorOptions;

		/// <summary>
		/// Each entry lines up by index with colorOptions. Entry 0 (Theme) and entry 1 (Linear
		/// Range) become the data-key values, while colorOptions provides the localized display
		/// text.
		/// </summary>
		private string[] colorKeys = new string[] { "Theme", "Linear Range" };

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "ConditionalWidgetFormatDialog", "ConditionalMapDropPinFormatDialog", "ConditionalChartFormatDialog"  });
			UIExtentions.AddHelpKey(this, "tabGoogleMapAppearance");

			LoadData();
		}

		public PageInfo PageInfo
		{
			get	{ return pageInfo; }

			// colorOptions is rebuilt each time this is set, in the same order as colorKeys, so
			// the two arrays always keep the same length.
			set
			{
				pageInfo = value;
				GoogleMapAppearancePiecewiseCellValueIDs.PageInfo = value;
				GoogleMapShowLegendCheckbox.PageInfo = value;

				//Load the Trees and their languages
				colorOptions = new string[] { pageInfo.LanguageDict.GetInfo("Theme", false).Html, pageInfo.LanguageDict.GetInfo("Linear Range", false).Html };
			}
		}

		private void LoadData()
		{
			//Color option tree
			GoogleMapAppearanceSelectTree.SearchMode = TreeCtrl.SearchModes.None;
			GoogleMapAppearanceSelectTree.Visible = true;
			GoogleMapAppearanceSelectTree.TreatAsListBox = true;
			GoogleMapAppearanceSelectTree.IncludeAddNodeButton = false;
			GoogleMapAppearanceSelectTree.ContainerCssClass = "wrGoogleMapAppearanceSelectTree";

			// The loop bound is colorOptions.Length, so colorKeys needs at least as many entries.
			// If the setter has not run, colorOptions is null and this line throws.
			for (int i = 0; i < colorOptions.Length; i++)
			{
				TreeNode newNode = new TreeNode(TreeNode.NodeType.Any);
				newNode.Html = colorOptions[i];
				newNode.Attributes["data-key"] = colorKeys[i];
				newNode.CssClass = "wrTrNd wrGoogleAppearanceTreeSelectNd";
				GoogleMapAppearanceSelectTree.Nodes.Add(newNode);
			}

			//Theme tree
			GoogleMapAppearanceThemeSelectTree.SearchMode = TreeCtrl.SearchModes.None;
			GoogleMapAppearanceThemeSelectTree.Visible = true;
			GoogleMapAppearanceThemeSelectTree.TreatAsListBox = true;
			GoogleMapAppearanceThemeSelectTree.IncludeAddNodeButton = false;
			GoogleMapAppearanceThemeSelectTree.ContainerCssClass = "wrGoogleMapAppearanceThemeSelectTree";

			//Get all of the themes
			System.Collections.Generic.List<string> themeList = ReportTheme.GetThemeList(PageInfo, ReportTheme.ReportThemeType.Map);
			//Add in the default theme
			themeList.Insert(0, "Default");

			// The theme list contains the Map themes with "Default" inserted at index 0. For
			// example, a single theme "Ocean" produces the nodes Default and Ocean, in that order.
			foreach (string themeId in themeList)
			{
				TreeNode newNode = new TreeNode(TreeNode.NodeType.Any);

				// The display text is looked up under the theme id plus "_wrThemeId", with the
				// bare id as the other argument. The data-key below keeps the raw id.
				newNode.Html = PageInfo.LanguageDict.GetInfo(themeId + "_wrThemeId", themeId).Html;

				newNode.Attributes["data-key"] = themeId;
				newNode.CssClass = "wrTrNd wrGoogleAppearanceTreeSelectNd";

				GoogleMapAppearanceThemeSelectTree.Nodes.Add(newNode);
			}
		}
	}
}
