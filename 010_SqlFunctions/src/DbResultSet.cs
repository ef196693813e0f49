/*
 * Exposes a DbCommand's data reader as a navigable result set that can step through several
 * results. The constructor executes the command at once. The first result gets a SingleResultSet
 * in current only if it has columns; each later result reached by NextResult gets one. Row
 * navigation and value reads go to current, and Close releases current, the reader and the command
 * in that order.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class DbResultSet : IResultSet, IMultipleResultSet
    {
        /// <summary>
        /// Taken from the data access when the object is built; NextResult reads only
        /// closeReaderOnNext from it.
        /// </summary>
        private ResultOptions options;
        private DataAccessBase2 dataAccess;
        private DbDataReader reader = null;
        private SingleResultSet current = null;
        private int rowsAffected = -1;
        /// <summary>
        /// Never changed after initialization, so every SingleResultSet is created with value
        /// conversion turned on.
        /// </summary>
        private bool convertValues = true;
        protected internal DbCommand command = null;

        public DbResultSet(DbCommand command, DataAccessBase2 dataAccess)
        {
            this.command = command;
            this.dataAccess = dataAccess;
            options = dataAccess.GetTable3();
            bool hasRows = true;
            int affected = -1;
            DbDataReader dataReader = null;
            // The command runs here, so building this object executes it; exceptions from
            // ExecuteReader reach the caller.
            dataReader = this.command.ExecuteReader();
            // A result with no columns, such as that of an UPDATE, has no rows to read. Its
            // RecordsAffected is kept for GetRowsAffected, and current stays null.
            if (dataReader.FieldCount <= 0)
            {
                hasRows = false;
                affected = dataReader.RecordsAffected;
            }
            reader = dataReader;
            if (hasRows)
            {
                current = new SingleResultSet((DbCommand)null, dataReader, -1, this.dataAccess);
                current.SetConvertValues(convertValues);
            }
            else
            {
                rowsAffected = affected;
            }
        }

        /// <summary>
        /// Returns false when there is no current row set. Errors from the row set are thrown again
        /// as a LogException tagged RealMultipleResultSet; Next, Absolute and GetMetadata do the
        /// same.
        /// </summary>
        public bool Previous()
        {
            try
            {
                if (current != null)
                {
                    return current.Previous();
                }
            }
            catch (Exception ex)
            {
                throw new LogException("RealMultipleResultSet", ExceptionFormatter.T(ex));
            }
            return false;
        }

        public bool Next()
        {
            try
            {
                if (current != null)
                {
                    return current.Next();
                }
            }
            catch (Exception ex)
            {
                throw new LogException("RealMultipleResultSet", ExceptionFormatter.T(ex));
            }
            return false;
        }

        public bool Absolute(int row)
        {
            try
            {
                if (current != null)
                {
                    return current.Absolute(row);
                }
            }
            catch (Exception ex)
            {
                throw new LogException("RealMultipleResultSet", ExceptionFormatter.T(ex));
            }
            return false;
        }

        /// <summary>
        /// Closes current before the reader that feeds it, then disposes the command and ignores
        /// any error from that.
        /// </summary>
        public void Close()
        {
            if (current != null)
            {
                current.Close();
            }
            if (reader != null)
            {
                reader.Close();
            }
            if (command != null)
            {
                try
                {
                    command.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            try
            {
                if (current != null)
                {
                    return current.GetMetadata();
                }
            }
            catch (Exception ex)
            {
                throw new LogException("RealMultipleResultSet", ExceptionFormatter.T(ex));
            }
            return null;
        }

        /// <summary>
        /// Requires a current row set; unlike the navigation methods, there is no null check or
        /// wrapping here.
        /// </summary>
        public object GetValue(int column)
        {
            return current.GetValue(column);
        }

        public object GetValue(int column, int dataType)
        {
            return current.GetValue(column, dataType);
        }

        public int GetColumnCount()
        {
            if (current != null)
            {
                return current.GetColumnCount();
            }
            return 0;
        }

        /// <summary>
        /// Returns the current row set's count when there is one. Otherwise it returns the value
        /// the constructor stored: -1, or RecordsAffected for a first result without columns.
        /// </summary>
        public int GetRowsAffected()
        {
            if (current != null)
            {
                return current.GetRowsAffected();
            }
            return rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        /// <summary>
        /// Moves the shared reader on, and each new result gets a fresh SingleResultSet. When no
        /// result remains, current becomes null and the reader is closed only if closeReaderOnNext
        /// is set; otherwise Close is still needed to release it.
        /// </summary>
        public bool NextResult()
        {
            if (reader != null && reader.NextResult())
            {
                current = new SingleResultSet((DbCommand)null, reader, -1, dataAccess);
                current.SetConvertValues(convertValues);
            }
            else
            {
                current = null;
                if (options.closeReaderOnNext && reader != null)
                {
                    reader.Close();
                }
            }
            return current != null;
        }

        /// <summary>
        /// True only when the current row set implements ISPResultSet.
        /// </summary>
        public bool IsSPResult()
        {
            return current != null && current is ISPResultSet;
        }
    }
}
