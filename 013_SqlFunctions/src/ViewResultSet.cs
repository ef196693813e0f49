/*
 * Presents a list of IResultSet objects as one cursor that runs through them in order.
 * currentIndex selects the set that all reads, metadata and counts come from. Next and Previous
 * move into the following or preceding set when the current one has no more rows. rowIndex counts
 * successful moves from -1, and GetValue refuses to read while it is still -1. Exceptions from the
 * inner sets are rethrown as DetailedException.
 */
using System;
using System.Collections;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ViewResultSet : IResultSet
    {
        /// <summary>
        /// Filled only through AddResultSet, which refuses null.
        /// </summary>
        private TypedList<IResultSet> resultSets = new TypedList<IResultSet>();

        /// <summary>
        /// Stays -1 until a move succeeds; Next adds one, Previous subtracts one, and Absolute
        /// overwrites it.
        /// </summary>
        private int rowIndex = -1;

        /// <summary>
        /// Index of the active set; it starts at 0 even when no set has been added.
        /// </summary>
        private int currentIndex = 0;

        public void AddResultSet(IResultSet resultSet)
        {
            if (resultSet == null)
            {
                throw new DetailedException("MultipleResultSet", "The result set can be null");
            }
            this.resultSets.Add(resultSet);
        }

        /// <summary>
        /// The postfix increment yields the old index, so + 1 reads the new one. From 0 with three
        /// sets, currentIndex becomes 1 and element 1 is returned. Past the last set it returns
        /// null and leaves currentIndex unchanged.
        /// </summary>
        private IResultSet MoveToNextResultSet()
        {
            IResultSet result;
            if (this.currentIndex + 1 < this.resultSets.GetCount())
            {
                result = this.resultSets.GetElement(this.currentIndex++ + 1);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Mirrors MoveToNextResultSet: steps currentIndex down and returns that set, or returns
        /// null at index 0.
        /// </summary>
        private IResultSet MoveToPreviousResultSet()
        {
            IResultSet result;
            if (this.currentIndex - 1 >= 0)
            {
                result = this.resultSets.GetElement(this.currentIndex-- - 1);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Asks the current set first, then each earlier set in turn until one can step back. When
        /// none moves, the loop ends with currentIndex at 0.
        /// </summary>
        public bool Previous()
        {
            bool moved = false;
            bool result;
            try
            {
                moved = this.resultSets.GetElement(this.currentIndex).Previous();
                if (!moved)
                {
                    IResultSet previous;
                    while ((previous = this.MoveToPreviousResultSet()) != null)
                    {
                        moved = previous.Previous();
                        if (moved)
                        {
                            break;
                        }
                    }
                }
                if (moved)
                {
                    this.rowIndex--;
                }
                result = moved;
            }
            catch (Exception e)
            {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        /// <summary>
        /// With no sets, the GetCount check skips the current set and MoveToNextResultSet returns
        /// null, so Next is false. Otherwise each later set is tried in turn, and when all are
        /// exhausted currentIndex stays on the last set.
        /// </summary>
        public bool Next()
        {
            bool moved = false;
            bool result;
            try
            {
                moved = (this.resultSets.GetCount() > 0 && this.resultSets.GetElement(this.currentIndex).Next());
                if (!moved)
                {
                    IResultSet next;
                    while ((next = this.MoveToNextResultSet()) != null)
                    {
                        moved = next.Next();
                        if (moved)
                        {
                            break;
                        }
                    }
                }
                if (moved)
                {
                    this.rowIndex++;
                }
                result = moved;
            }
            catch (Exception e)
            {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        /// <summary>
        /// Moves only within the current set, so row is a position in that set, and rowIndex takes
        /// the same number.
        /// </summary>
        public bool Absolute(int row)
        {
            bool result;
            try
            {
                bool moved = this.resultSets.GetElement(this.currentIndex).Absolute(row);
                if (moved)
                {
                    this.rowIndex = row;
                }
                result = moved;
            }
            catch (Exception e)
            {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        /// <summary>
        /// Closes each set in list order but leaves currentIndex and rowIndex unchanged.
        /// </summary>
        public void Close()
        {
            try
            {
                IEnumerator enumerator = this.resultSets.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IResultSet resultSet = (IResultSet)enumerator.Current;
                        resultSet.Close();
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.L(e));
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] result;
            try
            {
                // With no sets, an empty MetaInfo array is returned instead of reading element 0.
                if (this.resultSets.GetCount() <= 0)
                {
                    result = new MetaInfo[0];
                    return result;
                }
                result = this.resultSets.GetElement(this.currentIndex).GetMetadata();
            }
            catch (Exception e)
            {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        public object GetValue(int column)
        {
            // Checked outside the try, so this exception reaches the caller without the extra
            // wrapping.
            if (this.rowIndex == -1)
            {
                throw new DetailedException("WrapperResultSet", ErrorFactory.Q("You must iterate through the result set and check for the next row before reading from it."));
            }
            object result;
            try
            {
                result = this.resultSets.GetElement(this.currentIndex).GetValue(column);
            }
            catch (Exception e)
            {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        public object GetValue(int column, int dataType)
        {
            if (this.rowIndex == -1)
            {
                throw new DetailedException("WrapperResultSet", ErrorFactory.Q("You must iterate through the result set and check for the next row before reading from it."));
            }
            object result;
            try
            {
                result = this.resultSets.GetElement(this.currentIndex).GetValue(column, dataType);
            }
            catch (Exception e)
            {
                throw new DetailedException("WrapperResultSet", ExceptionFormatter.L(e));
            }
            return result;
        }

        /// <summary>
        /// Unlike the other readers, this method and GetRowsAffected neither check for an empty
        /// list nor wrap exceptions.
        /// </summary>
        public int GetColumnCount()
        {
            int result = this.resultSets.GetElement(this.currentIndex).GetColumnCount();
            return result;
        }

        public int GetRowsAffected()
        {
            int result = this.resultSets.GetElement(this.currentIndex).GetRowsAffected();
            return result;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
