using System.Net;
using WebReports.Api.Execute;

namespace WebReports.Api.Export
{
    // A linked cell carries its link for the viewer's click (Callbacks.Execute.StartExecuteLinked).
    public static partial class HtmlExporter
    {
        /// <summary>The cell's link as attributes: the linked report, its udf data, the linked fields and the row's values.</summary>
        static string LinkAttributes(OutputRow row, int i)
        {
            var link = row.Links == null || i >= row.Links.Length ? null : row.Links[i];
            if (link == null)
            {
                return "";
            }
            return " class=\"wrLinkedCell\" data-lnkrep=\"" + WebUtility.HtmlEncode(link[0]) + "\" data-lnkudf=\"" + WebUtility.HtmlEncode(link[1])
                + "\" data-lnkfld=\"" + WebUtility.HtmlEncode(link[2]) + "\" data-lnkval=\"" + WebUtility.HtmlEncode(link[3]) + "\"";
        }
    }
}
