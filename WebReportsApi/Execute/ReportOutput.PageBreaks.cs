using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // Page breaks of an html run: after a row the designer flagged (Row.PagebreakFlag) and after a row where a
    // cell's conditional PageBreak holds.
    public partial class OutputRow
    {
        /// <summary>A conditional format's PageBreak held on one of the row's cells.</summary>
        public bool PageBreak;

        /// <summary>The page ends after this row.</summary>
        public bool BreaksPage { get { return PageBreak || Source != null && Source.PagebreakFlag; } }
    }

    public partial class ReportOutput
    {
        /// <summary>A flag action's value: on unless false or 0.</summary>
        static bool IsOn(string value)
        {
            return !(value == "0" || string.Equals(value, "false", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
