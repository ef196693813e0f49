using System.Globalization;
using System.Linq;

namespace WebReports.Api.Reports
{
    // A cell's format as the run reads it: a .NET format string (N2, #,##0.00, yyyy-MM-dd), and back.
    public partial class CellFormat
    {
        public const int DefaultDecimalPlaces = 2;

        /// <summary>The data type the format shows values as: numeric for Number, date for Date, else text.</summary>
        public int DataType { get { return (int)(Type == "Number" ? WebReports.Api.DataType.Numeric : Type == "Date" ? WebReports.Api.DataType.Date : WebReports.Api.DataType.String); } }

        /// <summary>The .NET format string of the format; null for General.</summary>
        public string NetFormat
        {
            get
            {
                if (Type == "Date") return string.IsNullOrEmpty(DateTimeFormat) ? null : DateTimeFormat;
                if (Type != "Number") return null;
                string number = (UseSeparator ? "#,##0" : "0") + (DecimalPlaces > 0 ? "." + new string('0', DecimalPlaces) : "") + (UsePercentSign ? "%" : "");
                if (UseCurrency) number = CurrencySymbol + number;
                return UseNegativeParens ? number + ";(" + number + ")" : number;
            }
        }

        /// <summary>The format a .NET format string stands for.</summary>
        public static CellFormat FromNetFormat(string format)
        {
            var f = new CellFormat();
            if (string.IsNullOrEmpty(format)) return f;
            string number = format.Split(';')[0];
            if (!number.Any(c => c == '0' || c == '#'))
            {
                if (number.Length > 1 || "dDfFgGmMstTuUyY".IndexOf(number[0]) >= 0) { f.Type = "Date"; f.DateTimeFormat = format; }
                return f;
            }
            f.Type = "Number";
            f.UseNegativeParens = format.Contains(";(");
            f.UsePercentSign = number.Contains("%");
            f.UseSeparator = number.Contains(",");
            int dot = number.IndexOf('.');
            f.DecimalPlaces = dot < 0 ? 0 : number.Skip(dot + 1).Count(c => c == '0' || c == '#');
            char first = number[0];
            if (first != '0' && first != '#' && first != ',' && first != '.') { f.UseCurrency = true; f.CurrencySymbol = first.ToString(); }
            return f;
        }

        /// <summary>Takes every setting of another format.</summary>
        public void CloneFormat(CellFormat other) { if (other != null) DesignXmlIo.Read(DesignXmlIo.Write(new System.Xml.Linq.XElement("f"), other), this); }

        public static implicit operator string(CellFormat f) { return f == null ? null : f.NetFormat; }
        public static implicit operator CellFormat(string s) { return FromNetFormat(s); }

        public override string ToString() { return NetFormat ?? ""; }
    }
}
