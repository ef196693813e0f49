using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Ajax;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls {
    /// <summary>
    /// This control represents the toolbars that are initiated on the simple layout advanced interface.
    /// </summary>
    public partial class SimpleLayoutAdvancedToolbarCtrl : UserControl {

        //The width of the font size box (default is 45px)
        private const int FontSizeWidth = 45;
        //The font size of the controls (default 8)
        private const int ControlFontSize = 8;
        /// <summary>
        /// Must be set before Page_Load; the color choosers and menus all take it from here.
        /// </summary>
        private PageInfo pageInfo;

        /// <summary>
        /// Called from .aspx.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {

            //Setup toolbars.
            if (pageInfo.SetupData.General.IsShowExpressReportsStylingToolbar) {

                // These data attributes tell the client script which toolbar parts are present.
                MainDiv.Attributes["data-style"] = "1";

                //If style toolbar enabled, then populate default font and font size option.
                FontNameList.Value = pageInfo.SetupData.General.DefaultFont;
                // The styling toolbar starts from the setup defaults for font name and size.
                FontSize.Value = pageInfo.SetupData.General.DefaultFontSize;

                //populate align horizontal menu item
                wrSimpleAlignHorizMenuId.PageInfo = pageInfo;
                // The toolbar key and item values such as "left" and "justify" are what the client
                // receives when an alignment is chosen.
                wrSimpleAlignHorizMenuId.ToolbarKey = "alignhoriz";
                wrSimpleAlignHorizMenuId.AddItem(new PopupMenuItem("AlignLeft", "left"));
                wrSimpleAlignHorizMenuId.AddItem(new PopupMenuItem("AlignCenter", "center"));
                wrSimpleAlignHorizMenuId.AddItem(new PopupMenuItem("AlignRight", "right"));
                wrSimpleAlignHorizMenuId.AddItem(new PopupMenuItem("AlignJustify", "justify"));

                //populate align vertical menu item
                wrSimpleAlignVerticalMenuId.PageInfo = pageInfo;
                // The vertical menu uses "top", "middle" and "bottom" as its values in the same
                // way.
                wrSimpleAlignVerticalMenuId.ToolbarKey = "alignvertical";
                wrSimpleAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignTop", "top"));
                wrSimpleAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignMiddle", "middle"));
                wrSimpleAlignVerticalMenuId.AddItem(new PopupMenuItem("AlignBottom", "bottom"));
            } else {
                // With styling off, every style-related section is hidden, undo and redo included.
                LayoutTBControlSection.Visible = false;
                LayoutTBOptionsSection.Visible = false;
                LayoutTBStyleSection.Visible = false;
                LayoutTBFormatSection.Visible = false;
                LayoutTBAlignSection.Visible = false;
                LayoutTBColorSection.Visible = false;
            }

            // The theme section is decided separately from the styling toolbar, so either can
            // appear alone.
            if (pageInfo.SetupData.General.IsShowExpressReportsThemes) {

                // Marks the toolbar so client script knows themes are present.
                MainDiv.Attributes["data-theme"] = "1";

                //theme bindings
                SimpleLayoutTBThemeLbl.Attributes["for"] = ThemeDD.ClientID;

                //populate theme select dropdown
                ThemeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("CustomThemeName", false).Html, "custom"));
                //populate rest of the themes
                foreach (string item in ReportTheme.GetThemeList(pageInfo, ReportTheme.ReportThemeType.Simple))
                    ThemeDD.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo(item + "_wrThemeId", item).Html, item));
            } else {
                // With themes off, the theme dropdown section is hidden and left empty.
                LayoutTBThemeSection.Visible = false;
            }

        }

        /// <summary>
        /// Set the page info
        /// </summary>
        public PageInfo PageInfo {
            set {
                pageInfo = value;
                // FontSize takes the page info in the setter, ahead of Page_Load setting its
                // value.
                FontSize.PageInfo = value;
            }
        }

    }
}
