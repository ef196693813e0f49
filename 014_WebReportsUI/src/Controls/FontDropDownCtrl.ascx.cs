/*
 * A font picker control. Its optional Id, CssClass and Value are applied to the markup on load,
 * and a static Ajax method returns one HTML item for each font family installed on the machine
 * running the code.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class FontDropDownCtrl : UserControl
    {
        private string id = null;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private string cssClass = null;
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }
        private string value = null;
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
        protected HtmlGenericControl FontDropDown;
        protected HtmlInputText FontDropDownInput;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (id != null)
            {
                // Replaces the server ID of the dropdown element only when an Id was given.
                FontDropDown.ID = id;
            }

            if (cssClass != null)
            {
                // The class is appended after a space; with no existing class attribute the result
                // is the space plus the class.
                FontDropDown.Attributes["class"] += (" " + cssClass);
            }

            if (value != null)
            {
                FontDropDownInput.Value = value;
            }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadonlySessionRequired, autoHandleError: false)]
        public static string LoadFontsList()
        {
            InstalledFontCollection installedFonts = new InstalledFontCollection();
            // The SortedSet removes duplicate family names and orders them with the default string
            // comparer.
            SortedSet<string> fonts = new SortedSet<string>();
            foreach (FontFamily fontFamily in installedFonts.Families)
            {
                fonts.Add(fontFamily.Name);
            }
            string htmlText = "";
            foreach (string fontName in fonts)
            {
                // Empty family names produce no item.
                if (fontName != "")
                {
                    // The font attribute holds the lower-cased name, and the style uses the name
                    // itself. Example: "Arial" gives font='arial' and font-family:Arial, with the
                    // text Arial.
                    htmlText += $"<div class='wrFontDropDownItem' font='{fontName.ToLower()}' style='font-family:{fontName};'>{fontName}</div>";
                }
            }
            return htmlText;
        }
    }
}
