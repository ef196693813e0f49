using System.Net;
using WebReports.Api.Execute;

namespace WebReports.Api.Export
{
    // A row's height and shading and its cells' own style and conditional formats as css on the page's tr and td.
    public static partial class HtmlExporter
    {
        static string RowStyle(OutputRow row)
        {
            var css = (row.Height > 0 ? "height:" + row.Height + "px;" : "") + (string.IsNullOrEmpty(row.Shading) ? "" : "background-color:" + row.Shading + ";");
            return css == "" ? "" : " style=\"" + WebUtility.HtmlEncode(css.TrimEnd(';')) + "\"";
        }

        static string CellStyle(OutputRow row, int i)
        {
            var css = OwnCss(row, i) + (row.Styles == null || i >= row.Styles.Length ? null : row.Styles[i]);
            return string.IsNullOrEmpty(css) ? "" : " style=\"" + WebUtility.HtmlEncode(css.TrimEnd(';')) + "\"";
        }
    }
}
