/*
 * Presents each base result set row joined with the rows its cross-apply sources produce. Next
 * fetches a base row with NextBaseRow, which resets every source, then steps the sources through
 * AdvanceSources and AdvanceActive, which hand each source to the pending or active queue
 * depending on its last MoveNext. ConvertValue either lets a mapper read the base result set or
 * asks it for text from a source and converts that text. Movement is forward only, and Close,
 * GetRowsAffected and AddNextPageWatcher go straight to the base result set.
 */
using EvdeFen.Sql;
using System;

namespace RedshiftProvider
{
    internal sealed class CrossApplyDataReader : DataReaderBase
    {
        private EvdeFen.Sql.IResultSet resultSet;
        private IResultMapper[] mappers;
        private ISelectOptions[] sources;
        private bool needsNextRow;
        private RowCursorQueue<ISelectOptions> pending, active;
        private int rowNumber;
        private bool convertToGmt;

        public CrossApplyDataReader(EvdeFen.Sql.IResultSet c, BaseConnection d, IResultMapper[] e, ISelectOptions[] g)
            : base((EvdeFen.Sql.SqlStatement)null, d, (StatementBase)null)
        {
            resultSet = c;
            mappers = e;
            this.sources = g;
            needsNextRow = true;
            pending = new RowCursorQueue<ISelectOptions>();
            active = new RowCursorQueue<ISelectOptions>();
            rowNumber = -1;
            // A is filled once from the mappers, with column i described by mappers[i];
            // ConvertValue reads a column's data type from it when called with -99.
            A = BuildColumnInfo();
            // Read once here and passed to every text conversion in ConvertValue.
            convertToGmt = d.lA("convertdatetimetogmt", false);
        }

        public override bool Previous()
        {
            // Backward and absolute positioning are not offered; both report false.
            bool c = false;
            return c;
        }

        /// <summary>
        /// On the first call, or after the combinations are exhausted, a new base row is fetched.
        /// If advancing fails, further base rows are tried until one yields a row. A base row whose
        /// sources yield nothing is therefore skipped.
        /// </summary>
        public override bool Next()
        {
            bool c, d, e;

            bool g = !needsNextRow;
            if (!g)
            {
                c = NextBaseRow();

                g = c;
                if (!g)
                {
                    return false;
                }
            }

            d = AdvanceSources();

            needsNextRow = !d;
            g = !needsNextRow;
            while (!g)
            {
                d = NextBaseRow();

                g = !d;
                if (!g)
                {
                    d = AdvanceSources();
                    g = d;
                }
            }

            g = !d;
            if (!g)
            {
                // rowNumber starts at -1 and counts only rows actually produced, so three
                // successful Next calls leave GetRowNumber at 2.
                rowNumber++;
            }

            e = d;
            return e;
        }

        public override bool Absolute(int c)
        {
            bool d = false;
            return d;
        }

        public override void Close()
        {
            resultSet.Close();
        }

        public override int GetRowNumber()
        {
            int c = rowNumber;

            return c;
        }

        public override int GetRowsAffected()
        {
            int c = resultSet.GetRowsAffected();
            return c;
        }

        public override void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher c)
        {
            resultSet.AddNextPageWatcher(c);
        }

        public override DataReaderBase Clone()
        {
            // The clone receives the same result set, mapper array and source instances, but
            // builds its own queues and starts again at row number -1.
            DataReaderBase c = new CrossApplyDataReader(resultSet, base.U, mappers, this.sources);
            return c;
        }

        protected internal override object ConvertValue(int c, int d, int e)
        {
            IResultMapper g;
            string h;
            EvdeFen.Sql.ILogger k;
            object m;

            // An ordinal outside the mapper array yields null instead of throwing.
            bool o = c >= 0 && c < mappers.Length;
            if (!o)
            {
                m = null;
            }
            else
            {
                g = mappers[c];
                o = !g.ReadsResultSet();
                if (!o)
                {
                    m = g.ReadValue(resultSet, d);
                }
                else
                {
                    h = g.ReadExpression(resultSet);

                    // -99 is replaced by the column's data type from A before conversion.
                    o = !(d == -99);
                    if (!o)
                    {
                        d = A[c].GetDataType();
                    }

                    try
                    {
                        m = Q.S(h, d, e, convertToGmt);
                    }
                    catch (System.Exception j)
                    {
                        // A conversion failure is rethrown unless i(d) is true. In that case it is
                        // logged through the connection's logger when one exists, and the value
                        // becomes null.
                        o = !i(d);

                        if (o)
                        {
                            throw j;
                        }

                        o = base.U == null;
                        if (!o)
                        {
                            k = base.U.GetLogger();
                            o = k == null;
                            if (!o)
                            {
                                k.Log(0, "", ArchiveException.Q(j));
                            }
                        }

                        m = null;
                    }
                }
            }

            return m;
        }

        private EvdeFen.Sql.ColumnInfo[] BuildColumnInfo()
        {
            EvdeFen.Sql.ColumnInfo[] c = new EvdeFen.Sql.ColumnInfo[mappers.Length];
            int d = 0;

            while (d < c.Length)
            {
                c[d] = mappers[d].GetColumnInfo();
                d++;
            }

            EvdeFen.Sql.ColumnInfo[] e = c;

            return e;
        }

        /// <summary>
        /// Takes sources from active until one moves forward; that one is handed back to active and
        /// true is returned. Each exhausted source met on the way is rewound with Reset(false) and
        /// handed to pending. Returns false when active runs out first.
        /// </summary>
        private bool AdvanceActive()
        {
            bool e = false;

            while (!active.i())
            {
                ISelectOptions c = active.Q();

                bool d = c.MoveNext();

                bool g = !d;
                if (!g)
                {
                    active.v(c);
                    e = true;
                    break;
                }

                c.Reset(false);
                pending.v(c);
            }

            return e;
        }

        private bool AdvanceSources()
        {
            ISelectOptions c;
            bool d;

            // With pending empty, an active source must move forward before anything else happens;
            // if none can, this base row has nothing more to give.
            bool g = !pending.i();
            if (!g)
            {
                g = AdvanceActive();

                if (!g)
                {
                    return false;
                }
            }
            
            // Each pending source is moved to its next row and handed to active. One with no row
            // is rewound and returned to pending, and an active source must then advance before
            // the loop goes on, or the whole step fails.
            while (pending.f() > 0)
            {
                c = pending.Q();
                d = c.MoveNext();

                g = d;
                if (!g)
                {
                    c.Reset(false);
                    pending.v(c);

                    g = AdvanceActive();
                    if (!g)
                    {
                        return false;
                    }

                    continue;
                }

                active.v(c);
            }

            return true;
        }

        private bool NextBaseRow()
        {
            // Cleared first so that Next does not fetch again straight away, whatever
            // resultSet.Next returns.
            needsNextRow = false;
            bool c = resultSet.Next();

            // Both queues are cleared and every source gets Reset(true), from last to first. This
            // drops data parsed from the previous base row so that the next MoveNext reads the new
            // row's column. It happens even when the result set has ended.
            pending.m();
            active.m();

            int d = this.sources.Length - 1;

            while (d >= 0)
            {
                this.sources[d].Reset(true);
                pending.v(this.sources[d]);
        
                d--;
            }

            bool e = c;

            return e;
        }
    }
}
