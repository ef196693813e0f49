/*
 * Converts a cell's number and date display settings between the flat, one-field-per-option form
 * exchanged with the client and the two server formats, CellFormat and TextFormat. The Save
 * methods build a server format from these fields and fill blank symbols from the page's general
 * setup. The static Load overloads go the other way, starting from a TextFormat, a Cell, a
 * CellFormat or the setup defaults alone. Saving, and loading from a TextFormat, copy number
 * options only for the Number type and the date pattern only for Date. The Cell and CellFormat
 * loaders copy number options for any type.
 */
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using System.Text.RegularExpressions;
using WebReports.Api.Theme;

namespace WebReports.UI.Client
{
    public class ClientCellFormat
    {
        /// <summary>
        /// Compared as an exact, case-sensitive string. "Number" and "Date" are the only values
        /// whose own options are copied when saving.
        /// </summary>
        public string Format = "General";
        /// <summary>
        /// The Cell and setup loaders put -1 here instead of a real count when the type is
        /// "General" and the setup flag ApplyGeneralFormatDecimalPlaces is off.
        /// </summary>
        public int DecimalPlaces;
        /// <summary>
        /// On save, a blank or whitespace value here, in SeparatorSymbol or in CurrencySymbol is
        /// replaced by the page setup symbol rather than kept empty.
        /// </summary>
        public string DecimalSymbol = "";
        public bool UseSeparator;
        public string SeparatorSymbol = "";
        public bool UseCurrency;
        public string CurrencySymbol = "";
        public bool UsePercentSign;
        public bool BlankWhenZero;
        public bool UseNegativeSymbol = true;
        public bool UseNegativeParens;
        public string NegativeColor = "";
        
        /// <summary>
        /// String format used to create DateTime
        /// </summary>
        public string DateTimeFormat = "";
        

        /// <summary>
        /// Replaces the cell's Format with a new object, so any format property this class does not
        /// carry takes the value the CellFormat constructor gives it.
        /// </summary>
        public void Save(PageInfo pageInfo, Cell cell)
        {
            cell.Format = SaveToCellFormat(pageInfo);
        }



        public CellFormat SaveToCellFormat(PageInfo pageInfo)
        {
            CellFormat cellFormat = new CellFormat(pageInfo);

            cellFormat.Type = Format;

            if (cellFormat.Type == "Number")
            {
                cellFormat.DecimalPlaces = DecimalPlaces;
                cellFormat.UseSeparator = UseSeparator;
                cellFormat.UseCurrency = UseCurrency;
                // Each symbol is resolved in three steps: the client value if not blank, else the
                // setup value if not blank, else a fixed default. For example, a blank
                // DecimalSymbol with a setup symbol of "," gives ",", and with both blank it gives
                // ".".
                if (string.IsNullOrWhiteSpace(DecimalSymbol))
                {
                    if (string.IsNullOrWhiteSpace(pageInfo.SetupData.General.DecimalSymbol))
                        cellFormat.DecimalSymbol = ".";
                    else
                        cellFormat.DecimalSymbol = pageInfo.SetupData.General.DecimalSymbol;
                }
                else
                    cellFormat.DecimalSymbol = DecimalSymbol;
                if (string.IsNullOrWhiteSpace(SeparatorSymbol))
                {
                    if (string.IsNullOrWhiteSpace(pageInfo.SetupData.General.SeparatorSymbol))
                        cellFormat.SeparatorSymbol = ",";
                    else
                        cellFormat.SeparatorSymbol = pageInfo.SetupData.General.SeparatorSymbol;
                }
                else
                    cellFormat.SeparatorSymbol = SeparatorSymbol;
                if (string.IsNullOrWhiteSpace(CurrencySymbol))
                {
                    if (string.IsNullOrWhiteSpace(pageInfo.SetupData.General.CurrencySymbol))
                        cellFormat.CurrencySymbol = "$";
                    else
                        cellFormat.CurrencySymbol = pageInfo.SetupData.General.CurrencySymbol;
                }
                else
                    cellFormat.CurrencySymbol = CurrencySymbol;
                // Like the symbols above, these flags are set only for the Number type; any other
                // type keeps the constructor's values.
                cellFormat.BlankWhenZero = BlankWhenZero;
                cellFormat.UsePercentSign = UsePercentSign;
                cellFormat.UseNegativeSymbol = UseNegativeSymbol;
                cellFormat.UseNegativeParens = UseNegativeParens;
                cellFormat.NegativeColor = NegativeColor;
            }
            if (cellFormat.Type == "Date")
            {
                // Replaces the literal "AM/PM", ignoring case, with "tt", the .NET custom
                // specifier for the AM/PM designator, so "h:mm am/pm" becomes "h:mm tt". No Load
                // overload converts it back, so a reloaded pattern shows "tt".
                cellFormat.DateTimeFormat = Regex.Replace(DateTimeFormat, "AM/PM", "tt", RegexOptions.IgnoreCase);
            }
            return cellFormat;
        }

        /// <summary>
        /// Same mapping as SaveToCellFormat but into a TextFormat, whose type is an enum parsed
        /// from Format by ClientHelper.
        /// </summary>
        public TextFormat SaveToTextFormat(PageInfo pageInfo)
        {
            TextFormat format = new TextFormat();
            format.Type = ClientHelper.StringToTextFormatType(Format);
            if (format.Type == TextFormatType.Number)
            {
                format.DecimalPlaces = DecimalPlaces;
                // Only two steps here: a blank client symbol takes the setup symbol as it is.
                // There is no fixed ".", "," or "$" fallback, so a blank setup value stays blank.
                format.DecimalSymbol = string.IsNullOrWhiteSpace(DecimalSymbol) ? pageInfo.SetupData.General.DecimalSymbol : DecimalSymbol;
                format.HasSeparator = UseSeparator;
                format.SeparatorSymbol = string.IsNullOrWhiteSpace(SeparatorSymbol) ? pageInfo.SetupData.General.SeparatorSymbol : SeparatorSymbol;
                format.HasCurrency = UseCurrency;
                format.CurrencySymbol = string.IsNullOrWhiteSpace(CurrencySymbol) ? pageInfo.SetupData.General.CurrencySymbol : CurrencySymbol;
                format.IsZeroBlank = BlankWhenZero;
                format.HasPercentSign = UsePercentSign;
                format.HasNegativeSymbol = UseNegativeSymbol;
                format.HasNegativeParens = UseNegativeParens;
                format.NegativeColor = NegativeColor;
            }
            if (format.Type == TextFormatType.Date)
            {
                format.DateTimeFormat = Regex.Replace(DateTimeFormat, "AM/PM", "tt", RegexOptions.IgnoreCase);
            }
            return format;
        }







        /// <summary>
        /// Reverse of SaveToTextFormat. Number options are read only for Number and the pattern
        /// only for Date; every other field keeps its class default, for example DecimalPlaces 0
        /// and UseNegativeSymbol true. pageInfo is not read.
        /// </summary>
        public static ClientCellFormat Load(PageInfo pageInfo, TextFormat format)
        {
            ClientCellFormat cellFormat = new ClientCellFormat();
            cellFormat.Format = ClientHelper.TextFormatTypeToString(format.Type);
            if (format.Type == TextFormatType.Number)
            {
                cellFormat.DecimalPlaces = format.DecimalPlaces;
                cellFormat.DecimalSymbol = format.DecimalSymbol;
                cellFormat.UseSeparator = format.HasSeparator;
                cellFormat.SeparatorSymbol = format.SeparatorSymbol;
                cellFormat.UseCurrency = format.HasCurrency;
                cellFormat.CurrencySymbol = format.CurrencySymbol;
                cellFormat.UsePercentSign = format.HasPercentSign;
                cellFormat.BlankWhenZero = format.IsZeroBlank;
                cellFormat.UseNegativeSymbol = format.HasNegativeSymbol;
                cellFormat.UseNegativeParens = format.HasNegativeParens;
                cellFormat.NegativeColor = format.NegativeColor;
            }
            if (format.Type == TextFormatType.Date)
            {
                cellFormat.DateTimeFormat = format.DateTimeFormat;
            }
            return cellFormat;
        }

        /// <summary>
        /// Reads every number option from the cell's format regardless of type, but the date
        /// pattern only for "Date", so any other type leaves DateTimeFormat as "". cell.Format must
        /// not be null.
        /// </summary>
        public static ClientCellFormat Load(PageInfo pageInfo, Cell cell)
        {
            ClientCellFormat cellFormat = new ClientCellFormat();
            cellFormat.Format = cell.Format.Type;
            // Example: a "General" cell storing 2 decimals gives -1 when the setup flag is off and
            // 2 when it is on, while a "Number" cell always gives its stored count.
            cellFormat.DecimalPlaces = (cell.Format.Type == "General" && !pageInfo.SetupData.General.ApplyGeneralFormatDecimalPlaces) ? -1 : cell.Format.DecimalPlaces;
            cellFormat.DecimalSymbol = cell.Format.DecimalSymbol;
            cellFormat.UseSeparator = cell.Format.UseSeparator;
            cellFormat.SeparatorSymbol = cell.Format.SeparatorSymbol;
            cellFormat.UseCurrency = cell.Format.UseCurrency;
            cellFormat.CurrencySymbol = cell.Format.CurrencySymbol;
            cellFormat.UsePercentSign = cell.Format.UsePercentSign;
            cellFormat.BlankWhenZero = cell.Format.BlankWhenZero;
            cellFormat.UseNegativeSymbol = cell.Format.UseNegativeSymbol;
            cellFormat.UseNegativeParens = cell.Format.UseNegativeParens;
            cellFormat.NegativeColor = cell.Format.NegativeColor;
            if (cell.Format.Type == "Date")
            {
                cellFormat.DateTimeFormat = cell.Format.DateTimeFormat;
            }
            return cellFormat;
        }

        /// <summary>
        /// Defaults for a cell that has no format: type "General" with the page setup's symbols and
        /// decimals, and every flag off except UseNegativeSymbol.
        /// </summary>
        public static ClientCellFormat Load(PageInfo pageInfo)
        {
            // The date pattern comes from the page culture: the full date-and-time pattern when
            // the setup treats values as date-times, otherwise the short date pattern.
            return new ClientCellFormat()
            {
                Format = "General",
                DecimalPlaces = (!pageInfo.SetupData.General.ApplyGeneralFormatDecimalPlaces) ? -1 :pageInfo.SetupData.General.DecimalPlaces,
                DecimalSymbol = pageInfo.SetupData.General.DecimalSymbol,
                UseSeparator = false,
                SeparatorSymbol = pageInfo.SetupData.General.SeparatorSymbol,
                UseCurrency = false,
                CurrencySymbol = pageInfo.SetupData.General.CurrencySymbol,
                UsePercentSign = false,
                BlankWhenZero = false,
                UseNegativeSymbol = true,
                UseNegativeParens = false,
                NegativeColor = "",
                DateTimeFormat = (pageInfo.SetupData.General.DateTimeTreatedAs == wrDateTimeTreatedAs.AsDateTime ? pageInfo.CultureInfo.DateTimeFormat.FullDateTimePattern : pageInfo.CultureInfo.DateTimeFormat.ShortDatePattern)
            };
        }

        /// <summary>
        /// Copies every field one to one, including DecimalPlaces and DateTimeFormat for any type,
        /// with no -1 substitution and no setup fallback.
        /// </summary>
        public static ClientCellFormat Load(PageInfo pageInfo, CellFormat format)
        {
            ClientCellFormat cellFormat = new ClientCellFormat();
            cellFormat.Format = format.Type;
            cellFormat.DecimalPlaces = format.DecimalPlaces;
            cellFormat.DecimalSymbol = format.DecimalSymbol;
            cellFormat.UseSeparator = format.UseSeparator;
            cellFormat.SeparatorSymbol = format.SeparatorSymbol;
            cellFormat.UseCurrency = format.UseCurrency;
            cellFormat.CurrencySymbol = format.CurrencySymbol;
            cellFormat.UsePercentSign = format.UsePercentSign;
            cellFormat.BlankWhenZero = format.BlankWhenZero;
            cellFormat.UseNegativeSymbol = format.UseNegativeSymbol;
            cellFormat.UseNegativeParens = format.UseNegativeParens;
            cellFormat.NegativeColor = format.NegativeColor;
            cellFormat.DateTimeFormat = format.DateTimeFormat;
            return cellFormat;
        }

    }
}
