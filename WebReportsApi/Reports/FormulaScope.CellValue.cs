namespace WebReports.Api.Reports
{
    public partial class FormulaScope
    {
        /// <summary>The value of the cell a conditional format is on (the formulas' CellValue()).</summary>
        public object CellValue;
    }
}
