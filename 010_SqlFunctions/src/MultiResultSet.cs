using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// This class implements the IResultSet but handles multiple datasets which means you can iterate over mulitple resultsets as though they were one big one
    /// IMPORTANT : You should only iterate forward otherwise it will not work as intented.
    /// </summary>
    internal class MultiResultSet : IResultSet
    {
        /// <summary>
        /// Sets are walked in list order. current is the index of the set in use and only moves by
        /// one at a time.
        /// </summary>
        private GrowList<IResultSet> resultSets = new GrowList<IResultSet>();
        /// <summary>
        /// Counts rows passed across all sets, starting at -1. GetValue refuses to read while it is
        /// -1.
        /// </summary>
        private int row = -1;
        private int current = 0;

        /// <summary>
        /// Advances only when a later set exists; at the last set current stays put and null is
        /// returned. Example: with 3 sets and current 2, 2 + 1 &gt;= 3.
        /// </summary>
        private IResultSet MoveToNextSet()
        {
            IResultSet resultSet;
            bool atEnd = current + 1 >= resultSets.I();
            if (!atEnd)
            {
                current++;
                resultSet = resultSets.W(current);
            }
            else
            {
                resultSet = null;
            }
            return resultSet;
        }

        private IResultSet MoveToPreviousSet()
        {
            IResultSet resultSet;
            // Mirrors the forward walk: at set 0 current stays and null is returned.
            bool atStart = current - 1 < 0;
            if (!atStart)
            {
                current--;
                resultSet = resultSets.W(current);
            }
            else
            {
                resultSet = null;
            }
            return resultSet;
        }

        /// <summary>
        /// Calls Previous on the current resultset underlying, and if it is false, 
        /// moves to the previous result set and calls Previous on it and repeats until it gets true or has reached the beginning 
        /// of all the data sets.
        /// </summary>
        /// <returns>true if the previous data set has another record, false otherwise</returns>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public bool Previous()
        {
            bool found;
            IResultSet previous;
            bool result;
            try
            {
                // The current set is asked first, and the walk crosses to an earlier set only when
                // it has no earlier row.
                found = resultSets.W(current).Previous();
                while (!found)
                {
                    previous = MoveToPreviousSet();
                    if (previous == null)
                    {
                        break;
                    }
                    found = previous.Previous();
                }
                if (found)
                {
                    // row changes only on success, so a failed walk can leave current at set 0
                    // while row keeps its value.
                    row--;
                }
                result = found;
            }
            catch (System.Exception ex)
            {
                throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex));
            }
            return result;
        }

        /// <summary>
        /// Calls next on the current resultset underlying, and if it is false, 
        /// moves to the next result set and calls next on it and repeats until it gets true or has reached the end of all 
        /// the data sets.
        /// IMPORTANT: It relies on ResultSets not being null being put in this WrapperResultSet.
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public bool Next()
        {
            bool found;
            IResultSet next;
            bool result;
            try
            {
                // An empty list returns false here without indexing into it.
                found = resultSets.I() > 0 && resultSets.W(current).Next();
                while (!found)
                {
                    next = this.MoveToNextSet();
                    if (next == null)
                    {
                        break;
                    }
                    // Sets with no rows are passed over. The loop stops at the first set that
                    // yields a row, or at the last set.
                    found = next.Next();
                }
                if (found)
                {
                    // row is counted across sets: two rows from set 0 and one from set 1 leave it
                    // at 2.
                    row++;
                }
                result = found;
            }
            catch (System.Exception ex)
            {
                // Every exception, including a LogException from an inner set, is wrapped again.
                throw new LogException("MultipleResultSet", ExceptionFormatter.T(ex));
            }
            return result;
        }

        /// <summary>
        /// Moves to the absolute position specified in argument from the current result set
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public bool Absolute(int position)
        {
            bool moved, result;
            try
            {
                // Only the current set is positioned and the call never crosses into another set;
                // row takes the given position.
                moved = resultSets.W(current).Absolute(position);
                bool notMoved = !moved;
                if (!notMoved)
                {
                    row = position;
                }
                result = moved;
            }
            catch (System.Exception ex)
            {
                throw new LogException("WrapperResultSet", ExceptionFormatter.T(ex));
            }
            return result;
        }

        /// <summary>
        /// Closes this result set and all of its underlying resultsets
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public void Close()
        {
            try
            {
                // Sets are closed in order. A failure stops the loop, so later sets are not
                // closed.
                foreach (IResultSet resultSet in resultSets)
                {
                    resultSet.Close();
                }
            }
            catch (System.Exception ex)
            {
                throw new LogException("WrapperResultSet", ExceptionFormatter.T(ex));
            }
        }

        /// <summary>
        /// Gets the metadata for the current row of the current result set or an empty metadata collection if it is empty
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] columns;
            try
            {
                bool hasSets = resultSets.I() > 0;
                if (!hasSets)
                {
                    // An empty list gives an empty array rather than null.
                    columns = new MetaInfo[0];
                }
                else
                {
                    columns = resultSets.W(current).GetMetadata();
                }
            }
            catch (System.Exception ex)
            {
                throw new LogException("WrapperResultSet", ExceptionFormatter.T(ex));
            }
            return columns;
        }

        /// <summary>
        /// Gets the value of the specified column of the current row
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public object GetValue(int column)
        {
            object value;
            // row stays -1 until a Next succeeds, so reading after a Next that found nothing also
            // throws.
            bool started = !(row == -1);
            if (!started)
            {
                throw new LogException("WrapperResultSet", ErrorFactory.W("You must iterate through the result set and check for the next row before reading from it."));
            }
            try
            {
                value = resultSets.W(current).GetValue(column);
            }
            catch (System.Exception ex)
            {
                throw new LogException("WrapperResultSet", ExceptionFormatter.T(ex));
            }
            return value;
        }

        /// <summary>
        /// Gets the value for the specified field and type
        /// </summary>
        /// <exception cref="LogException">Thrown in case of a driver-related error</exception>
        public object GetValue(int column, int dataType)
        {
            object value;
            bool started = !(row == -1);
            if (!started)
            {
                throw new LogException("WrapperResultSet", ErrorFactory.W("You must iterate through the result set and check for the next row before reading from it."));
            }
            try
            {
                value = resultSets.W(current).GetValue(column, dataType);
            }
            catch (System.Exception ex)
            {
                throw new LogException("WrapperResultSet", ExceptionFormatter.T(ex));
            }
            return value;
        }

        /// <summary>
        /// Gets the count of columns in the current result set
        /// </summary>
        public int GetColumnCount()
        {
            int count = resultSets.W(current).GetColumnCount();
            return count;
        }

        /// <summary>
        /// Get current result set's rows affected.
        /// </summary>
        public int GetRowsAffected()
        {
            // Reports the set in use only, not a total over all sets.
            int count = resultSets.W(current).GetRowsAffected();
            return count;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
