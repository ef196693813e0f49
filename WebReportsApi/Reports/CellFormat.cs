using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>How a value shows: General, Number (decimals, separator, currency, percent, negatives) or Date (a .NET pattern).</summary>
    public partial class CellFormat
    {
        public CellFormat() { }
        public CellFormat(PageInfo pageInfo) { }

        public string Type { get; set; } = "General";
        public int DecimalPlaces { get; set; }
        public string DecimalSymbol { get; set; } = ".";
        public bool UseSeparator { get; set; }
        public string SeparatorSymbol { get; set; } = ",";
        public bool UseCurrency { get; set; }
        public string CurrencySymbol { get; set; } = "$";
        public bool UsePercentSign { get; set; }
        public bool BlankWhenZero { get; set; }
        public bool UseNegativeSymbol { get; set; } = true;
        public bool UseNegativeParens { get; set; }
        public string NegativeColor { get; set; } = "";
        public string DateTimeFormat { get; set; } = "";
    }
}
