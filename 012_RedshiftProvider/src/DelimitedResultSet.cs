/*
 * Treats delimited text in one base-row column as a small table: the first group of values names
 * the columns, and each later group is one row. MoveNext parses the column lazily, on first use
 * after Reset(true), through DelimitedParser into a GroupedValueCollector, then steps through the
 * collected rows. GetString looks a value up by column name in the current row. The delimiter is
 * the function's RootPath argument, or a comma by default.
 */
using System.Data;

using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal sealed class DelimitedResultSet : ISelectOptions
    {
        private EvdeFen.Sql.IResultSet resultSet;
        private int columnIndex;
        private EvdeFen.Sql.SqlCrossApply crossApply;
        private bool initialized;
        private DelimitedResultSet.GroupedValueCollector collector;

        public DelimitedResultSet(EvdeFen.Sql.IResultSet b, int c, EvdeFen.Sql.SqlCrossApply d)
        {
            resultSet = b;
            columnIndex = c;
            crossApply = d;
        }

        /// <summary>
        /// Reset(true) marks the text for re-parsing on the next MoveNext; either way the current
        /// collector is rewound to before its first row.
        /// </summary>
        public void Reset(bool b)
        {
            bool c = !b;
            if (!c)
            {
                initialized = false;
            }

            c = this.collector == null;
            if (!c)
            {
                this.collector.ResetGroup();
            }
        }

        public bool MovePrevious()
        {
            bool b;

            bool c = this.collector == null;
            if (!c)
            {
                b = this.collector.PreviousGroup();
            }
            else
            {
                b = false;
            }

            return b;
        }

        public bool MoveNext()
        {
            bool b;

            // Parses once per base row; a later Reset(false) keeps the collector and only rewinds
            // it.
            bool c = initialized;
            if (!c)
            {
                Parse();
            }

            c = this.collector == null;
            if (!c)
            {
                b = this.collector.NextGroup();
            }
            else
            {
                b = false;
            }

            return b;
        }

        public string GetString(string b)
        {
            string c;

            bool d = this.collector == null;
            if (!d)
            {
                c = this.collector.GetValueInGroup(b);
            }
            else
            {
                c = null;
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
            // A comma is used when StringHelper.Ro holds for the RootPath argument.
            bool d = !StringHelper.Ro(b);

            if (!d)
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
            initialized = true;
            string b = (string)resultSet.GetValue(columnIndex);

            // A new empty collector replaces the old one even when the text is left unparsed, so
            // such a value gives no rows.
            this.collector = new DelimitedResultSet.GroupedValueCollector();
            DelimitedParser c;

            bool d = StringHelper.Ro(b);
            if (!d)
            {
                c = new DelimitedParser((IFlushable)this.collector, GetDelimiter(), true);
                c.y(b);
                c.kc();
            }
        }

        private sealed class GroupedValueCollector : IFlushable
        {
            private bool headerRead;
            private ObjectDictionary columnIndexes;
            private TypedList<TypedList<string>> rows;
            private TypedList<string> currentRow;
            private int position;
            private int headerCount;

            public GroupedValueCollector()
            {
                headerRead = false;
                columnIndexes = new ObjectDictionary();
                this.rows = new TypedList<TypedList<string>>();
                position = -1;
            }

            public int GroupCount()
            {
                int b = this.rows.GetCount();
                return b;
            }

            /// <summary>
            /// Returns whether the advanced position names a collected row; position -1 means
            /// before the first row.
            /// </summary>
            public bool NextGroup()
            {
                position++;
                bool b = position < GroupCount();
                return b;
            }

            public bool PreviousGroup()
            {
                position--;
                bool b = position >= 0;
                return b;
            }

            public void ResetGroup()
            {
                position = -1;
            }

            /// <summary>
            /// Maps the name to a column index through the header and returns that cell of the
            /// current row. It gives null when not on a row, when the name is no header, or when
            /// the row is shorter than the header. Names go through StringHelper.Rl both here and
            /// when stored, so both sides are mapped alike.
            /// </summary>
            public string GetValueInGroup(string b)
            {
                TypedList<string> c;
                int e;
                string f = null;

                bool i = position >= 0 && position < GroupCount();
                if (i)
                {
                    c = this.rows.GetItem(position);
                    b = StringHelper.Rl(b);
                    i = columnIndexes.ContainsKey((object)b);
                    if (i)
                    {
                        e = (int)columnIndexes.GetValue(b);
                        i = e >= 0 && e < c.GetCount();
                        if (i)
                        {
                            f = c.GetItem(e);
                        }
                    }
                }

                return f;
            }

            /// <summary>
            /// Values arriving before the first EndGroup are header names numbered 0, 1, 2 and so
            /// on; later ones are cells of the current row.
            /// </summary>
            public void AddValue(string b)
            {
                bool c = headerRead;
                if (!c)
                {
                    columnIndexes.SetValue(StringHelper.Rl(b), (object)headerCount++);
                }
                else
                {
                    c = !(currentRow == null);
                    if (!c)
                    {
                        currentRow = new TypedList<string>();
                    }

                    currentRow.Add((object)b);
                }
            }

            /// <summary>
            /// The first call closes the header, and later calls keep the finished row unless it
            /// has no values. For example, AddValue id, AddValue name, EndGroup, AddValue 7,
            /// AddValue x, EndGroup gives one row where GetValueInGroup("name") returns x.
            /// </summary>
            public void EndGroup()
            {
                headerRead = true;
                bool b = currentRow == null || !(currentRow.GetCount() > 0);

                if (!b)
                {
                    this.rows.Add((object)currentRow);
                }

                currentRow = null;
            }
        }
    }
}
