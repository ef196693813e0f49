using System;
using WebReports.Api.Common;

namespace WebReports.UI.Client {
    public class ClientCell {
        public string Text = "";
        public ClientCellStyle Style = new ClientCellStyle();
        public ClientCellFormat Format = new ClientCellFormat();
        /// <summary>
        /// Text is written only when saveText is set, while style and format are always applied.
        /// </summary>
        public void Save(PageInfo pageInfo, WebReports.Api.Reports.Cell cell, Boolean saveText = false) {
            if (saveText) {
                cell.Text = Text;
            }
            Style.Save(pageInfo, cell);
            Format.Save(pageInfo, cell);
        }

        public static ClientCell Load(PageInfo pageInfo, WebReports.Api.Reports.Cell cell, Boolean loadText = false) {
            ClientCell cc = new ClientCell();
            if (loadText) {
                // The loaded text comes from DisplayText, which is not the property Save writes,
                // so a load followed by a save can change the cell text.
                cc.Text = cell.DisplayText;
            }
            cc.Style = ClientCellStyle.Load(pageInfo, cell);
            cc.Format = ClientCellFormat.Load(pageInfo, cell);
            return cc;
        }
    }


    public class ClientCellStyle {
        public string Font = "Arial";
        public int Size = 8;
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public string UnderlineStyle = "None";
        public string HorizontalAlign = "left";
        public string VerticalAlign = "middle";
        public string BorderTopColor = "";
        public string BorderBottomColor = "";
        public string BorderLeftColor = "";
        public string BorderRightColor = "";
        public int BorderTopWidth;
        public int BorderBottomWidth;
        public int BorderLeftWidth;
        public int BorderRightWidth;
        public string Color = "";
        public string Background = "";
        public bool WrapText;

        public void Save(PageInfo pagInfo, WebReports.Api.Reports.Cell cell) {
            cell.Style.Name = Font;
            cell.Style.Size = Size;
            cell.Style.Bold = Bold;
            cell.Style.Italic = Italic;
            cell.Style.Underline = Underline;
            // Parsing ignores case, so "none" and "None" both match, and a name that is not an
            // underline type throws.
            cell.Style.UnderlineStyle = (WebReports.Api.Reports.CellStyle.UnderlineType)Enum.Parse(typeof(WebReports.Api.Reports.CellStyle.UnderlineType), UnderlineStyle, true);
            cell.Style.HorizontalAlign = ClientHelper.StringToHorizontalAlign(HorizontalAlign);
            cell.Style.VerticalAlign = ClientHelper.StringToVerticalAlign(VerticalAlign);
            cell.Style.BorderTopColor = BorderTopColor;
            cell.Style.BorderBottomColor = BorderBottomColor;
            cell.Style.BorderLeftColor = BorderLeftColor;
            cell.Style.BorderRightColor = BorderRightColor;
            cell.Style.BorderTopWidth = BorderTopWidth;
            cell.Style.BorderBottomWidth = BorderBottomWidth;
            cell.Style.BorderLeftWidth = BorderLeftWidth;
            cell.Style.BorderRightWidth = BorderRightWidth;
            cell.Style.ForegroundColor = Color;
            // WrapText is not written back to the cell, although Load reads it.
            cell.Style.BackgroundColor = Background;
        }
        /// <summary>
        /// UnderlineStyle is not read from the cell, so loaded styles keep the default "None".
        /// </summary>
        public static ClientCellStyle Load(PageInfo pageInfo, WebReports.Api.Reports.Cell cell) {
            ClientCellStyle cc = new ClientCellStyle();
            cc.Font = cell.Style.Name;
            cc.Size = cell.Style.Size;
            cc.Bold = cell.Style.Bold;
            cc.Italic = cell.Style.Italic;
            cc.Underline = cell.Style.Underline;
            cc.HorizontalAlign = ClientHelper.HorizontalAlignToString(cell.Style.HorizontalAlign);
            cc.VerticalAlign = ClientHelper.VerticalAlignToString(cell.Style.VerticalAlign);
            cc.BorderTopColor = cell.Style.BorderTopColor;
            cc.BorderBottomColor = cell.Style.BorderBottomColor;
            cc.BorderLeftColor = cell.Style.BorderLeftColor;
            cc.BorderRightColor = cell.Style.BorderRightColor;
            cc.BorderTopWidth = cell.Style.BorderTopWidth;
            cc.BorderBottomWidth = cell.Style.BorderBottomWidth;
            cc.BorderLeftWidth = cell.Style.BorderLeftWidth;
            cc.BorderRightWidth = cell.Style.BorderRightWidth;
            cc.Color = cell.Style.ForegroundColor;
            cc.Background = cell.Style.BackgroundColor;
            cc.WrapText = cell.WrapTextFlag;
            return cc;
        }
    }
}
