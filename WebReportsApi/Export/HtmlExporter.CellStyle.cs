using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Export
{
    // A cell's own look (font, colours, alignment, borders as the advanced designer saves them) as css on its td,
    // and the pages an html run breaks into: RowsPerPage body rows, or fewer where a row breaks the page.
    public static partial class HtmlExporter
    {
        static readonly Reports.CellStyle defaultStyle = new Reports.CellStyle();

        /// <summary>The report's default font, which the page's table carries.</summary>
        static string PageStyle { get { return " style=\"font-family:" + defaultStyle.Name + ";font-size:" + defaultStyle.Size + "pt\""; } }

        /// <summary>
        /// The css of the cell's style where it differs from what the page shows anyway: the default font,
        /// left and middle alignment, no colours and no borders.
        /// </summary>
        static string OwnCss(OutputRow row, int i)
        {
            var s = row.Looks != null ? (i < row.Looks.Length ? row.Looks[i] : null) : row.Source != null && i < row.Source.Cells.Count ? row.Source.Cells[i].Style : null;
            if (s == null) return "";
            var css = new List<string>();
            if (s.Name != "" && s.Name != defaultStyle.Name) css.Add("font-family:" + s.Name);
            if (s.Size > 0 && s.Size != defaultStyle.Size) css.Add("font-size:" + s.Size + "pt");
            if (s.Bold) css.Add("font-weight:bold");
            if (s.Italic) css.Add("font-style:italic");
            if (s.Underline) css.Add("text-decoration:underline" + (s.UnderlineStyle == Reports.CellStyle.UnderlineType.Double || s.UnderlineStyle == Reports.CellStyle.UnderlineType.DoubleAccounting ? " double" : ""));
            if (s.ForegroundColor != "") css.Add("color:" + s.ForegroundColor);
            if (s.BackgroundColor != "") css.Add("background-color:" + s.BackgroundColor);
            if (s.HorizontalAlign > wrHorizontalAlign.Left) css.Add("text-align:" + s.HorizontalAlign.ToString().ToLowerInvariant());
            if (s.VerticalAlign == wrVerticalAlign.Top || s.VerticalAlign == wrVerticalAlign.Bottom) css.Add("vertical-align:" + s.VerticalAlign.ToString().ToLowerInvariant());
            var borders = new[] { new { Side = "top", Width = s.BorderTopWidth, Color = s.BorderTopColor }, new { Side = "right", Width = s.BorderRightWidth, Color = s.BorderRightColor },
                new { Side = "bottom", Width = s.BorderBottomWidth, Color = s.BorderBottomColor }, new { Side = "left", Width = s.BorderLeftWidth, Color = s.BorderLeftColor } };
            css.AddRange(borders.Where(b => b.Width > 0).Select(b => "border-" + b.Side + ":" + b.Width + "px solid" + (b.Color == "" ? "" : " " + b.Color)));
            return string.Concat(css.Select(c => c + ";"));
        }

        /// <summary>The body rows page by page: a page ends after RowsPerPage rows or after a row that breaks the page (no empty page at the end).</summary>
        static List<List<OutputRow>> Pages(List<OutputRow> body, int rowsPerPage)
        {
            var pages = new List<List<OutputRow>> { new List<OutputRow>() };
            foreach (var row in body)
            {
                if (pages[pages.Count - 1].Count == rowsPerPage) pages.Add(new List<OutputRow>());
                pages[pages.Count - 1].Add(row);
                if (row.BreaksPage && row != body[body.Count - 1]) pages.Add(new List<OutputRow>());
            }
            return pages;
        }
    }
}
