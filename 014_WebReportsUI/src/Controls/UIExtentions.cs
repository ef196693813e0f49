using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Holds extension helpers for user controls.
    /// </summary>
    public static partial class UIExtentions
    {
        /// <summary>
        /// add a help key to a control - allows contextual help
        /// </summary>
        public static void AddHelpKey(this UserControl ctrl, string key)
        {
            // A hidden var element carries the key in the markup so client script can find
            // contextual help without it showing.
            HtmlGenericControl hidden = new HtmlGenericControl("var");
            ctrl.Controls.Add(hidden);
            hidden.Style.Add("display", "none");
            hidden.Attributes.Add("data-helpkey", key);
        }
    }
}
