/*
 * Turns delimited text in one base-row column into one row per value, using only the first group
 * the parser reports. The text is parsed lazily on the first MoveNext or MovePrevious after
 * Reset(true). GetString returns the current value whatever column name is asked for. The
 * delimiter is the RootPath argument, or a comma by default.
 */
using System.Data;

namespace RedshiftProvider
{
    internal sealed class ListResultSet : ISelectOptions
    {
        private EvdeFen.Sql.IResultSet resultSet;
        private int columnIndex;
        private EvdeFen.Sql.SqlCrossApply crossApply;
        private TypedList<string> values;
        private int position;

        public ListResultSet(EvdeFen.Sql.IResultSet b, int c, EvdeFen.Sql.SqlCrossApply e)
        {
            resultSet = b;
            columnIndex = c;
            crossApply = e;
            values = null;
        }

        /// <summary>
        /// Reset(true) drops the parsed values so the next move re-reads the column. Either way the
        /// position returns to -1, so the next MoveNext lands on item 0.
        /// </summary>
        public void Reset(bool b)
        {
            bool c = !b;
            if (!c)
            {
                values = null;
            }

            position = -1;
        }

        public bool MovePrevious()
        {
            bool b;

            bool c = !(values == null);
            if (!c)
            {
                Parse();
            }

            position--;
            b = position >= 0;

            return b;
        }

        public bool MoveNext()
        {
            bool b;

            bool c = !(values == null);
            if (!c)
            {
                Parse();
            }

            // For example, with values a, b and c, three calls return true at positions 0, 1 and
            // 2, and the fourth returns false.
            position++;
            b = position < values.GetCount();

            return b;
        }

        /// <summary>
        /// The name is ignored: the single value answers every lookup, and null is returned when
        /// the position is off the list.
        /// </summary>
        public string GetString(string b)
        {
            string c = null;

            bool e = values == null;
            if (!e)
            {
                e = position < 0 || !(position < values.GetCount());
                if (!e)
                {
                    c = values.GetItem(position);
                }
            }

            return c;
        }

        public EvdeFen.Sql.SqlColumnDefinition GetColumnDefinition(EvdeFen.Sql.SqlColumn b)
        {
            EvdeFen.Sql.SqlColumnDefinition c = crossApply.GetColumnDef(b);
            return c;
        }

        public bool IsCrossApply(EvdeFen.Sql.SqlCrossApply b)
        {
            bool c = (object)crossApply == (object)b;
            return c;
        }

        private string GetDelimiter()
        {
            string b = CrossApplyHelper.GetRootPathArgument(crossApply);
            string c;
            bool e = !StringHelper.Ro(b);

            if (!e)
            {
                c = ",";
            }
            else
            {
                c = b;
            }

            return c;
        }

        private void Parse()
        {
            string b = (string)resultSet.GetValue(columnIndex);
            string c;
            ListResultSet.ValueCollector e;
            DelimitedParser g;

            // Text for which StringHelper.Ro holds gives an empty list, so this source yields no
            // rows for that base row.
            bool h = StringHelper.Ro(b);
            if (!h)
            {
                c = GetDelimiter();
                e = new ListResultSet.ValueCollector();
                g = new DelimitedParser((IFlushable)e, c, true);
                g.y(b);
                g.kc();
                values = e.GetValues();
            }
            else
            {
                values = new TypedList<string>();
            }
        }

        private sealed class ValueCollector : IFlushable
        {
            public TypedList<string> GetValues()
            {
                TypedList<string> b = values;
                return b;
            }

            /// <summary>
            /// Values after the first EndGroup are ignored, so only the first group becomes rows.
            /// </summary>
            public void AddValue(string b)
            {
                bool c = finished;
                if (!c)
                {
                    values.Add((object)b);
                }
            }

            public void EndGroup()
            {
                finished = true;
            }

            private bool finished = false;
            private TypedList<string> values = new TypedList<string>();
        }
    }
}
