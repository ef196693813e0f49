using System.Threading;

namespace WebReports.Api.Reports
{
    // A cell's id as given from outside (the designer's grid names its cells by id, data-u-cellid; a stored report):
    // something may look the cell up by it (the crosstab wizard its selected cell), so a save keeps it even empty.
    public partial class Cell
    {
        int id = Interlocked.Increment(ref lastId);

        /// <summary>The id was set (not the one the cell got when made).</summary>
        public bool IsNamed { get; private set; }
    }
}
