using System;
using System.Globalization;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    public partial class DataValue
    {
        PageInfo pageInfo;


        public DataValue(PageInfo pageInfo, int unused) { this.pageInfo = pageInfo; }

        /// <summary>A date stored in the given format; today when the text is not one.</summary>
        public DateTime ParseDateTime(string format, string value)
        {
            DateTime date;
            return DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.Today;
        }

        /// <summary>A number as the culture writes it, with up to decimalPlaces decimals.</summary>
        public static string GetFormattedValue(int decimalPlaces, decimal? value, CultureInfo culture)
        {
            return value == null ? "" : Math.Round(value.Value, decimalPlaces).ToString("0.##########", culture);
        }
    }
}
