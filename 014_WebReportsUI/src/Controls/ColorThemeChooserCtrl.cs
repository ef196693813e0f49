/*
 * Builds the chart color-theme select and shows or hides the begin and end color pickers used for
 * a linear range. The Value setter writes the whole select HTML and reads pageInfo, ThemeType,
 * layoutType and includeCustomColors, so those must be set first, and CreatePopupMenuItem follows
 * that order. The select has a theme group, which starts with the default entry "-2" and then
 * lists each theme name, and a custom group, which holds "-1" for a linear range and, when
 * enabled, "-3" for custom colors.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// This control represents the Color dropdown
	/// list on the chart properties menu.
	/// </summary>
	public class ColorThemeChooserCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl ColorThemeChooserContainer;
		protected HtmlGenericControl ThemeNameSelectContainer;
		protected HtmlGenericControl ColorsWrapper;
		protected ModernColorChooser BeginColorChooser;
		protected ModernColorChooser EndColorChooser;
		protected HtmlGenericControl CustomColorsContainer;

		private PageInfo pageInfo;
		private ColorChoserLayoutType layoutType;
		private bool includeCustomColors;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ColorThemeChooserCtrl");
		}

		/// <summary>
		/// A reference to the current report page. This is required for registering the script includes.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}
		
		public string BeginColor
		{
			set { BeginColorChooser.Value = value; }
		}

		public string EndColor
		{
			set { EndColorChooser.Value = value; }
		}

		public ColorChoserLayoutType LayoutType
		{
			set { layoutType = value; }
		}
		
		/// <summary>
		/// The theme type to use for the gardient dropdown menu.
		/// </summary>
		public ReportTheme.ReportThemeType ThemeType
		{
			get;
			set;
		}
		
		/// <summary>
		/// When true, the "Custom Colors" menu item will be displayed.
		/// </summary>
		public bool IncludeCustomColors
		{
			get { return includeCustomColors; }
			set { includeCustomColors = value; }
		}

		/// <summary>
		/// Sets the selected color choice and builds the color theme dropdown.
		/// </summary>
		public string Value
		{
			set
			{
				StringBuilder sb = new StringBuilder();

				// The option whose value equals the new Value gets SELECTED. For example, Value
				// "-2" marks only this default option.
				sb.AppendFormat(@"<select id='ColorTypeSelect' class='wrSelect2 wrInputText'>
				<optgroup label='{0}'>
					<option value='{1}'{2}>{3}</option>",
					pageInfo.LanguageDict.GetInfo("ColorTypeTheme").Html,
					"-2",
					(value == "-2") ? " SELECTED" : "",
					pageInfo.LanguageDict.GetInfo("ColorTypeDefault").Html);

				// Each theme name is attribute-encoded for the option value. The label is looked
				// up under the name plus "_wrThemeId", with the name itself passed as the second
				// argument.
				foreach (string themeName in ReportTheme.GetThemeList(pageInfo, ThemeType))
				{
					sb.AppendFormat(@"<option value='{0}'{1}>{2}</option>",
						HttpUtility.HtmlAttributeEncode(themeName),
						(value == themeName) ? " SELECTED" : "",
						pageInfo.LanguageDict.GetInfo(themeName + "_wrThemeId", themeName).Html);
				}

				// When custom colors are off, this stays empty and the {4} slot below emits
				// nothing.
				string customColorsHtml = "";
				if (includeCustomColors)
				{
					customColorsHtml = string.Format(@"<option value='{0}'{1}>{2}</option>",
					"-3",
					(value == "-3") ? " SELECTED" : "",
					pageInfo.LanguageDict.GetInfo("ExpressViewChartAppearanceCustomColors").Html);
				}

				sb.AppendFormat(@"</optgroup>
				<optgroup label='{0}'>
					<option value='{1}'{2}>{3}</option>
					{4}
				</optgroup>
			</select>",
					pageInfo.LanguageDict.GetInfo("ColorTypeCustom").Html,
					"-1",
					(value == "-1") ? " SELECTED" : "",
					pageInfo.LanguageDict.GetInfo("ColorTypeLinearRange").Html,
					customColorsHtml);

				ThemeNameSelectContainer.InnerHtml = sb.ToString();
				// The begin and end color pickers show only for the linear-range entry "-1". For
				// example, Value "-2" hides them.
				ColorsWrapper.Style["display"] = (value == "-1") ? "" : "none";
				ColorsWrapper.Attributes["class"] = "wrThemeNameSelectColorsWrapper";

				// Any layout other than Compact gets the regular container class.
				if (layoutType == ColorChoserLayoutType.Compact)
					ColorThemeChooserContainer.Attributes["class"] = "wrColorThemeChooserDivCompact";
				else
					ColorThemeChooserContainer.Attributes["class"] = "wrColorThemeChooserDiv";
			}
		}
		/// <summary>
		/// Makes a compact chart-theme chooser with custom colors shown and the default theme
		/// selected. Value is assigned last because its setter reads the other settings. The menu
		/// item has no hover effect and stays open.
		/// </summary>
		public static PopupMenuItem CreatePopupMenuItem(PageInfo pageInfo, string id)
		{
			ControlLoader ctrl = new ControlLoader(pageInfo);
			ColorThemeChooserCtrl colorThemeChooserCtrl = (ColorThemeChooserCtrl)ctrl.LoadControl("ColorThemeChooserCtrl");

			colorThemeChooserCtrl.ID = id;
			colorThemeChooserCtrl.PageInfo = pageInfo;
			colorThemeChooserCtrl.ThemeType = ReportTheme.ReportThemeType.Chart;

			colorThemeChooserCtrl.LayoutType = ColorChoserLayoutType.Compact;
			colorThemeChooserCtrl.IncludeCustomColors = true;
			colorThemeChooserCtrl.Value = "-2";

			return new PopupMenuItem(colorThemeChooserCtrl, "chartcolors", true) { NoHoverEffect = true, KeepOpen = true };
		}
	}
}
