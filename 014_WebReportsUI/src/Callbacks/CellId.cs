/*
 * Holds a cell's row and column position together with a string id, set once through the
 * constructor.
 */
using Newtonsoft.Json.Linq;

namespace WebReports.UI.Callbacks
{
    public class CellId
    {
        public int row;
        public int col;
        public string id;

        public CellId(int row, int col, string id)
        {
            this.row = row;
            this.col = col;
            this.id = id;
        }
    }
}
