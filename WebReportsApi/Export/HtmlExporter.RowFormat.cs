using System.Collections.Generic;
using System.Linq;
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
            var css = CellCss(row, i);
            return string.IsNullOrEmpty(css) ? "" : " style=\"" + WebUtility.HtmlEncode(css.TrimEnd(';')) + "\"";
        }

        /// <summary>The css of the cell's own style, then of its conditional formats that hold.</summary>
        static string CellCss(OutputRow row, int i)
        {
            return OwnCss(row, i) + (row.Styles == null || i >= row.Styles.Length ? null : row.Styles[i]);
        }

        /// <summary>
        /// The look the html run gives a cell, as css property and value (the last of a property holds): the row's shading as
        /// background-color, then the cell's css. What the pdf, Excel and rtf outputs draw of a row's look.
        /// </summary>
        internal static Dictionary<string, string> Look(OutputRow row, int i)
        {
            var look = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(row.Shading)) look["background-color"] = row.Shading;
            foreach (var p in CellCss(row, i).Split(';').Select(p => p.Split(new[] { ':' }, 2)).Where(p => p.Length == 2))
                look[p[0].Trim()] = p[1].Trim();
            return look;
        }
    }
}
