/*
 * Presents a list of result sets as one, forwarding row navigation, values and metadata to the
 * current set. NextResult moves to the next set in the list and clears the list slot of the set
 * just left. Failures from most forwarded calls are rethrown as LogException with source
 * "MultipleResultSet". When no set is current, most calls fall back to false, null, 0 or -1.
 */
using System;
namespace SqlFunctions
{
    internal class MultipleResultSet : global::EvdeFen.Sql.IResultSet, global::EvdeFen.Sql.IMultipleResultSet
    {
        /// <summary>
        /// Position of the current set in results; once it passes the end, NextResult keeps
        /// returning false.
        /// </summary>
        private int resultIndex;
        private global::EvdeFen.Sql.IResultSet current;
        private RecordList<global::EvdeFen.Sql.IResultSet> results;

        /// <summary>
        /// Drops the list's reference to the current set without closing it, then advances. Returns
        /// false when the list is exhausted, and current then still points at the last set.
        /// </summary>
        public bool NextResult()
        {
            if (this.results != null && this.resultIndex >= 0)
            {
                this.results.SetAt(this.resultIndex, (global::EvdeFen.Sql.IResultSet)null);
                ++this.resultIndex;
                if (this.resultIndex >= this.results.CountItems())
                    return false;
                this.current = this.results.GetAt(this.resultIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the current set implements ISPResultSet.
        /// </summary>
        public bool IsSPResult()
        {
            if (this.current != null && this.current is global::EvdeFen.Sql.ISPResultSet)
                return true;
            return false;
        }

        public bool Previous()
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.Previous();
                }
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
            return false;
        }

        public bool Next()
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.Next();
                }
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
            return false;
        }

        public bool Absolute(int row)
        {
            try
            {
                if (this.current != null)
                {
                    return this.current.Absolute(row);
                }
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
            return false;
        }

        /// <summary>
        /// With no current set this does nothing; only the current set is closed, not the others in
        /// the list.
        /// </summary>
        public void Close()
        {
            try
            {
                if (this.current != null)
                    this.current.Close();
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
        }

        public global::EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            try
            {
                if (this.current != null)
                    return this.current.GetMetadata();
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
            return null;
        }

        /// <summary>
        /// There is no null check here: with no current set, the NullReferenceException is caught
        /// and rethrown as LogException like any other failure.
        /// </summary>
        public object GetValue(int column)
        {
            try
            {
                return this.current.GetValue(column);
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
        }

        public object GetValue(int column, int length)
        {
            try
            {
                return this.current.GetValue(column, length);
            }
            catch (Exception error)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.GetMessage(error), error);
            }
        }

        public int GetColumnCount()
        {
            if (this.current != null)
            {
                return this.current.GetColumnCount();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// -1 signals that no set is current, which differs from a set that affected 0 rows.
        /// </summary>
        public int GetRowsAffected()
        {
            if (this.current != null)
            {
                return this.current.GetRowsAffected();
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Not wrapped: exceptions, including one from a missing current set, reach the caller
        /// unchanged.
        /// </summary>
        public void AddNextPageWatcher(global::EvdeFen.Sql.INextPageWatcher watcher)
        {
            this.current.AddNextPageWatcher(watcher);
        }
    }
}
