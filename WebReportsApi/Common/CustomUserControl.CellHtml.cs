using System.IO;
using System.Web.UI;

namespace WebReports.Api.Common
{
    public abstract partial class CustomUserControl
    {
        /// <summary>The control's markup in a grid cell: its children rebuilt from the current value, then rendered.</summary>
        internal string GetCellHtml()
        {
            RenderControl(true);
            var writer = new StringWriter();
            RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }
    }
}
