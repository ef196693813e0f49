using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public static partial class UIExtentions
    {
        /// <summary>
        /// Puts the language entries of the keys in the control's markup (a hidden var element whose
        /// data-languagecache holds key: html as JSON), so client script has them without another call.
        /// </summary>
        public static void AddLanguageDataToCache(this UserControl ctrl, PageInfo pageInfo, string[] keys)
        {
            HtmlGenericControl cache = new HtmlGenericControl("var");
            ctrl.Controls.Add(cache);
            cache.Style.Add("display", "none");
            cache.Attributes.Add("data-languagecache", Json.Serialize(keys.Distinct().ToDictionary(k => k, k => pageInfo.LanguageDict.GetInfo(k, true).Html)));
        }
    }
}
