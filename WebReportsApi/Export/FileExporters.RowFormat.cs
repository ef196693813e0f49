using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Extensions;
using PdfSharp.Drawing;

namespace WebReports.Api.Export
{
    // A row's look in the file outputs, read from the css the html run gives each cell (HtmlExporter.Look): pdf fonts, colours,
    // backgrounds and alignment; Excel cell styles; rtf bold, italic and underline (its head, which chained runs share, has no colours).
    public static partial class FileExporter
    {
        static string Get(Dictionary<string, string> look, string property)
        {
            string value;
            return look.TryGetValue(property, out value) ? value : null;
        }

        /// <summary>A css colour #rrggbb or #rgb as red, green and blue; null for another form.</summary>
        static byte[] Rgb(string colour)
        {
            var hex = colour != null && colour.StartsWith("#") ? colour.Substring(1) : "";
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            int n;
            return hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n) ? new[] { (byte)(n >> 16), (byte)(n >> 8), (byte)n } : null;
        }

        /// <summary>A css font size (10pt) in points, 0 when none.</summary>
        static double Points(string size)
        {
            double points;
            return size != null && double.TryParse(size.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out points) ? points : 0;
        }

        static XBrush PdfColour(string colour)
        {
            var rgb = Rgb(colour);
            return rgb == null ? null : new XSolidBrush(XColor.FromArgb(rgb[0], rgb[1], rgb[2]));
        }

        /// <summary>The section's font (font) in the cell's family, size, weight and style where its css has them.</summary>
        static XFont PdfFont(Dictionary<string, string> look, XFont font)
        {
            string family = Get(look, "font-family"), weight = Get(look, "font-weight"), style = Get(look, "font-style");
            if (family == null && weight == null && style == null && Points(Get(look, "font-size")) == 0) return font;
            var bold = weight == null ? font.Bold : weight == "bold";
            var italic = style == "italic" ? XFontStyleEx.Italic : XFontStyleEx.Regular;
            return new XFont(family ?? font.FontFamily.Name, Points(Get(look, "font-size")) > 0 ? Points(Get(look, "font-size")) : font.Size, (bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | italic);
        }

        /// <summary>The cell's alignment: left and middle unless its css says otherwise (as an html cell).</summary>
        static XStringFormat PdfFormat(Dictionary<string, string> look)
        {
            string align = Get(look, "text-align"), valign = Get(look, "vertical-align");
            return new XStringFormat
            {
                Alignment = align == "center" ? XStringAlignment.Center : align == "right" ? XStringAlignment.Far : XStringAlignment.Near,
                LineAlignment = valign == "top" ? XLineAlignment.Near : valign == "bottom" ? XLineAlignment.Far : XLineAlignment.Center
            };
        }

        static XSSFColor ExcelColour(string colour)
        {
            var rgb = Rgb(colour);
            return rgb == null ? null : new XSSFColor(new byte[] { 255, rgb[0], rgb[1], rgb[2] });
        }

        /// <summary>The workbook's cell style of a look (one for each look): font, fill, alignment and borders.</summary>
        static ICellStyle ExcelStyle(XSSFWorkbook book, Dictionary<string, ICellStyle> styles, Dictionary<string, string> look)
        {
            var key = string.Join(";", look.Select(p => p.Key + ":" + p.Value));
            ICellStyle made;
            if (styles.TryGetValue(key, out made)) return made;
            var style = (XSSFCellStyle)book.CreateCellStyle();
            var font = (XSSFFont)book.CreateFont();
            font.IsBold = Get(look, "font-weight") == "bold";
            font.IsItalic = Get(look, "font-style") == "italic";
            if ((Get(look, "text-decoration") ?? "").StartsWith("underline")) font.Underline = FontUnderlineType.Single;
            if (Get(look, "font-family") != null) font.FontName = Get(look, "font-family");
            if (Points(Get(look, "font-size")) > 0) font.FontHeightInPoints = Points(Get(look, "font-size"));
            if (ExcelColour(Get(look, "color")) != null) font.SetColor(ExcelColour(Get(look, "color")));
            style.SetFont(font);
            if (ExcelColour(Get(look, "background-color")) != null)
            {
                style.FillPattern = FillPattern.SolidForeground;
                style.SetFillForegroundColor(ExcelColour(Get(look, "background-color")));
            }
            HorizontalAlignment align;
            if (Enum.TryParse(Get(look, "text-align"), true, out align)) style.Alignment = align;
            style.VerticalAlignment = Get(look, "vertical-align") == "top" ? VerticalAlignment.Top : Get(look, "vertical-align") == "bottom" ? VerticalAlignment.Bottom : VerticalAlignment.Center;
            foreach (var side in new[] { BorderSide.TOP, BorderSide.RIGHT, BorderSide.BOTTOM, BorderSide.LEFT })
            {
                var border = Get(look, "border-" + side.ToString().ToLowerInvariant());
                if (border == null) continue;
                if (ExcelColour(border.Split(' ').Last()) != null) style.SetBorderColor(side, ExcelColour(border.Split(' ').Last()));
                var line = border.StartsWith("1px") ? BorderStyle.Thin : BorderStyle.Medium;
                if (side == BorderSide.TOP) style.BorderTop = line;
                else if (side == BorderSide.RIGHT) style.BorderRight = line;
                else if (side == BorderSide.BOTTOM) style.BorderBottom = line;
                else style.BorderLeft = line;
            }
            return styles[key] = style;
        }

        /// <summary>The rtf of the cell's bold, italic and underline (its text follows).</summary>
        static string RtfLook(Dictionary<string, string> look)
        {
            var rtf = (Get(look, "font-weight") == "bold" ? @"\b" : "") + (Get(look, "font-style") == "italic" ? @"\i" : "") + ((Get(look, "text-decoration") ?? "").StartsWith("underline") ? @"\ul" : "");
            return rtf == "" ? "" : rtf + " ";
        }
    }
}
