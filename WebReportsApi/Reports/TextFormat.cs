namespace WebReports.Api.Reports
{
    public enum TextFormatType { General = 0, Number = 1, Date = 2, Text = 3 }

    /// <summary>How a text value (a label, a chart value) shows: General, Number or Date.</summary>
    public partial class TextFormat
    {
        public TextFormatType Type { get; set; }
        public int DecimalPlaces { get; set; }
        public string DecimalSymbol { get; set; } = ".";
        public bool HasSeparator { get; set; }
        public string SeparatorSymbol { get; set; } = ",";
        public bool HasCurrency { get; set; }
        public string CurrencySymbol { get; set; } = "$";
        public bool IsZeroBlank { get; set; }
        public bool HasPercentSign { get; set; }
        public bool HasNegativeSymbol { get; set; } = true;
        public bool HasNegativeParens { get; set; }
        public string NegativeColor { get; set; } = "";
        public string DateTimeFormat { get; set; } = "";
    }
}
