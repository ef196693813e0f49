using System.Web.UI;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public static partial class UIUtilities
    {
        /// <summary>Registers the client script of a widget type ("Widgets/&lt;name&gt;", e.g. Widgets/GoogleMap) with the widget base script.</summary>
        public static void RegisterWidgetJavascriptResource(Control ctrl, string widgetName, PageInfo pageInfo)
        {
            RegisterJavascriptResource(ctrl, new[] { "Widget", "Widgets/" + widgetName });
        }
    }
}
