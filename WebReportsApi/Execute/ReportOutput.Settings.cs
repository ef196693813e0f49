using System;
using System.Globalization;
using WebReports.Api.Common;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// How a run shows a value of a cell without a format of its own: the date, time and number settings of the
    /// active role, else the general ones.
    /// </summary>
    public partial class OutputFormats
    {
        public string DateFormat = "yyyy-MM-dd";
        public string TimeFormat;
        public string DateTimeFormat;
        public string DecimalSymbol;
        public string SeparatorSymbol;
        /// <summary>The general thousands and decimal symbols as stored: the designer writes them on each number cell's format.</summary>
        public string GeneralSeparatorSymbol, GeneralDecimalSymbol;
        /// <summary>Date and time values show their date alone (General.DateTimeTreatedAs).</summary>
        public bool AsDate;
        /// <summary>The decimals numbers show (General.DecimalPlaces when ApplyGeneralFormatDecimalPlaces), null: as they come.</summary>
        public int? DecimalPlaces;

        public static OutputFormats Of(SetupData setup)
        {
            var formats = new OutputFormats();
            if (setup == null || setup.General == null)
            {
                return formats;
            }
            // the active role's formats and symbols where it sets them (General's settings read them in place of the general ones)
            General general = setup.General;
            formats.DateFormat = Pick(general.DateFormat) ?? formats.DateFormat;
            formats.TimeFormat = Pick(general.TimeFormat);
            formats.DateTimeFormat = Pick(general.DateTimeFormat);
            formats.DecimalSymbol = Pick(general.DecimalSymbol);
            formats.SeparatorSymbol = Pick(general.SeparatorSymbol);
            General.AsStored(() =>
            {
                formats.GeneralSeparatorSymbol = general.SeparatorSymbol;
                formats.GeneralDecimalSymbol = general.DecimalSymbol;
            });
            formats.AsDate = general.DateTimeTreatedAs == wrDateTimeTreatedAs.AsDate;
            formats.DecimalPlaces = general.ApplyGeneralFormatDecimalPlaces ? Math.Max(0, general.DecimalPlaces) : null;
            return formats;
        }

        static string Pick(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// The symbols a number cell's format shows: the cell's own where it has one apart from the default and the general one,
        /// else the role's, else the general one, else the default ("," and ".").
        /// </summary>
        public IFormatProvider Numbers(Reports.CellFormat cell)
        {
            var numbers = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            numbers.NumberGroupSeparator = Symbol(cell == null ? null : cell.SeparatorSymbol, ",", GeneralSeparatorSymbol, SeparatorSymbol);
            numbers.NumberDecimalSeparator = Symbol(cell == null ? null : cell.DecimalSymbol, ".", GeneralDecimalSymbol, DecimalSymbol);
            return numbers;
        }

        static string Symbol(string own, string dflt, string general, string setting)
        {
            return !string.IsNullOrEmpty(own) && own != dflt && own != general ? own : setting ?? dflt;
        }

        public string GetText(object v)
        {
            var inv = CultureInfo.InvariantCulture;
            if (v is DateTime)
            {
                var d = (DateTime)v;
                if (AsDate || d.TimeOfDay == TimeSpan.Zero || (DateTimeFormat == null && TimeFormat == null))
                {
                    return d.ToString(DateFormat, inv);
                }
                return d.ToString(DateTimeFormat ?? DateFormat + " " + TimeFormat, inv);
            }
            if (v is TimeSpan && TimeFormat != null)
            {
                return DateTime.MinValue.Add((TimeSpan)v).ToString(TimeFormat, inv);
            }
            if (v is decimal || v is double || v is float)
            {
                string text = DecimalPlaces.HasValue ? ((IFormattable)v).ToString("F" + DecimalPlaces.Value, inv) : Convert.ToString(v, inv);
                return DecimalSymbol == null ? text : text.Replace(".", DecimalSymbol);
            }
            return Convert.ToString(v, inv);
        }
    }

    public partial class OutputRow
    {
        /// <summary>The formats of the run's settings, for cells without their own.</summary>
        public OutputFormats Defaults;

        /// <summary>The number symbols of cell i (a cross-tab row has no cells of its own: the settings').</summary>
        IFormatProvider Numbers(int i)
        {
            if (Defaults == null)
            {
                return CultureInfo.InvariantCulture;
            }
            return Defaults.Numbers(Source != null && i < Source.Cells.Count ? Source.Cells[i].Format : null);
        }
    }

    public partial class ReportOutput
    {
        /// <summary>Gives every row the formats of the settings of the report's session.</summary>
        void UseSettingsFormats(Reports.Report report)
        {
            var formats = OutputFormats.Of(report.PageInfo == null ? null : report.PageInfo.SetupData);
            Rows.ForEach(r => r.Defaults = formats);
        }
    }
}
