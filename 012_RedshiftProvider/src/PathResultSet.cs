/*
 * Reads one base-row column into a PathNavigator and yields a row for each element when the
 * RootPath argument selects an array, or a single row otherwise. Initialize passes the text and
 * the root path to the navigator. Advance passes rootPath[index] for each array element. GetString
 * looks a column name up from there and converts the value by the kind y reports. The root path
 * defaults to "$".
 */
using System.Data;

namespace RedshiftProvider
{
    internal sealed class PathResultSet : ISelectOptions
    {
        private EvdeFen.Sql.IResultSet resultSet;
        private EvdeFen.Sql.SqlCrossApply crossApply;
        private bool isArray;
        /// <summary>
        /// For an array root, index is the current element and count the element count. A non-array
        /// root keeps index -1 and count 0 on its single row, so index &lt; count still holds.
        /// </summary>
        private int index, count;
        private PathNavigator navigator;
        private string rootPath;
        private int columnIndex;
        private bool initialized;

        public PathResultSet(EvdeFen.Sql.IResultSet d, int e, EvdeFen.Sql.SqlCrossApply g)
        {
            resultSet = d;
            columnIndex = e;
            rootPath = CrossApplyHelper.GetRootPathArgument(g);
            crossApply = g;

            // The default "$" is used when StringHelper.Ro holds for the RootPath argument.
            bool h = !StringHelper.Ro(rootPath);
            if (!h)
            {
                rootPath = "$";
            }

            initialized = false;
        }

        /// <summary>
        /// Passing true discards the parsed document so that the next MoveNext re-reads the column
        /// from the current base row. Passing false only rewinds; a non-array value is read again
        /// from the current base row so that its single row is reported again.
        /// </summary>
        public void Reset(bool d)
        {
            bool e = !d && isArray;
            if (!e)
            {
                navigator = null;
                isArray = false;
                initialized = false;
                count = 0;
            }

            index = -1;
        }

        public bool MoveNext()
        {
            bool d;

            bool e = initialized;
            if (!e)
            {
                Initialize();
                // The first call reports no row without a document or for an empty array; an object
                // root is read as one row.
                d = navigator != null && index < count;
            }
            else
            {
                Advance();
                d = index < count;
            }

            return d;
        }

        public bool MovePrevious()
        {
            bool d = false;
            return d;
        }

        public string GetString(string d)
        {
            string e, g;

            bool h = !(navigator == null);
            if (!h)
            {
                g = null;
            }
            else
            {
                // A column is read only while index < count and b accepts the name; otherwise the
                // result is null.
                h = index < count && navigator.b(d);
                if (h)
                {
                    e = null;

                    // Kinds 4 and 3 return the text from q as is, kind 2 goes through Unquote, and
                    // any other kind reads as null.
                    switch (navigator.y())
                    {
                        case 4:
                            e = navigator.q();
                            break;
                        case 3:
                            e = navigator.q();
                            break;
                        case 2:
                            e = Unquote(navigator.q());
                            break;
                        default:
                            e = null;
                            break;
                    }

                    // P is called with ".." after every accepted name, including kinds that read
                    // as null, before the value is returned.
                    navigator.P("..");
                    g = e;
                }
                else
                {
                    g = null;
                }
            }

            return g;
        }

        private string Unquote(string d)
        {
            string e;

            // Null or empty text is returned as is; otherwise x is given 1 and Length - 1.
            bool g = d != null && d.Length != 0;
            if (!g)
            {
                e = d;
            }
            else
            {
                e = StringUtil3.x(d, 1, d.Length - 1);
            }

            return e;
        }

        public EvdeFen.Sql.SqlColumnDefinition GetColumnDefinition(EvdeFen.Sql.SqlColumn d)
        {
            EvdeFen.Sql.SqlColumnDefinition e = crossApply.GetColumnDef(d);
            return e;
        }

        public bool IsCrossApply(EvdeFen.Sql.SqlCrossApply d)
        {
            bool e = (object)crossApply == (object)d;
            return e;
        }

        private void Initialize()
        {
            initialized = true;
            string d;

            // A negative column index means there is no source column, and the source then yields
            // no rows.
            bool e = columnIndex >= 0;
            if (!e)
            {
                return;
            }

            d = (string)resultSet.GetValue(columnIndex);

            e = StringHelper.Ro(d);
            if (!e)
            {
                navigator = new PathNavigator();
                navigator.R(true);
                navigator.C(d);
                navigator.E();
                navigator.P(rootPath);

                // For an array, count comes from i and Advance moves to element 0 at once, so the
                // first MoveNext only has to check 0 < count.
                e = !(navigator.y() == 1);
                if (!e)
                {
                    isArray = true;
                    count = navigator.i();
                    index = -1;
                    Advance();
                }
                else
                {
                    e = !(navigator.y() == 0);
                    if (!e)
                    {
                        isArray = false;
                        count = 0;
                        index = -1;
                    }
                }
            }
        }

        private void Advance()
        {
            // For example, with count 2, Initialize leaves index 0 and the first MoveNext is true.
            // The next call gives index 1, true; the third gives 2, false, and no path is passed.
            // For a non-array root, index goes from -1 to 0, ending its single row.
            index++;

            bool d = isArray;
            if (!d)
            {
                return;
            }

            d = index < count;

            if (d)
            {
                PathNavigator g = navigator;
                object[] e = new object[4];

                e[0] = rootPath;
                e[1] = "[";
                e[2] = index;
                e[3] = "]";

                g.P(string.Concat(e));
            }
        }
    }
}
