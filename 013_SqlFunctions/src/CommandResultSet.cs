/*
 * Wraps a command's data reader as a cursor over one or more result sets, and runs the command as
 * soon as it is built. The constructor and NextResult each wrap the reader's current result in a
 * DataReaderResultSet held in current. Navigation, metadata and value calls all go to that
 * wrapper, and when there is no current result they answer false, null or 0 instead. The reader
 * and command are shared with the wrapper, so Close must be called when the caller is done to
 * release both. StoredProcedureResultSet extends this class to read parameter values as well.
 */
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class CommandResultSet : IResultSet, IMultipleResultSet
    {
        private DataAccessBase3 dataAccess;

        /// <summary>
        /// Owned here; every wrapper placed in current reads from this same reader, so advancing it
        /// with NextResult leaves the previous wrapper pointing at the next result.
        /// </summary>
        private DbDataReader reader = null;
        private DataReaderResultSet current = null;
        private int rowsAffected = -1;
        private bool convertValues = true;

        protected internal DbCommand command = null;

        public CommandResultSet(DbCommand command, DataAccessBase3 wrapper)
        {
            this.command = command;
            dataAccess = wrapper;
            bool hasColumns = true;
            int affected = -1;
            DbDataReader dataReader = null;
            // Runs the command now, so construction fails with the provider's own exception if
            // execution fails.
            dataReader = this.command.ExecuteReader();
            // A result without columns, such as an update, gets no cursor; its RecordsAffected is
            // kept so GetRowsAffected can still report it.
            if (dataReader.FieldCount <= 0)
            {
                hasColumns = false;
                affected = dataReader.RecordsAffected;
            }

            reader = dataReader;
            if (hasColumns)
            {
                // Passing a null command leaves disposing the command to this class rather than to
                // the wrapper.
                current = new DataReaderResultSet(null, (IDataReader)dataReader, -1, dataAccess);
                current.SetConvertValues(this.convertValues);
            }
            else
            {
                this.rowsAffected = affected;
            }
        }

        public bool Previous()
        {
            bool result;
            try
            {
                if (current != null)
                {
                    result = current.Previous();
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception e)
            {
                // Failures from the wrapper are rethrown as DetailedException with the error
                // formatted by ExceptionFormatter; the wrapper's own Previous reports that moving
                // back is unsupported.
                throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.L(e));
            }

            return result;
        }

        public bool Next()
        {
            bool result;
            try
            {
                if (current != null)
                {
                    result = current.Next();
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception e)
            {
                throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.L(e));
            }

            return result;
        }

        public bool Absolute(int p)
        {
            bool result;
            try
            {
                if (current != null)
                {
                    result = current.Absolute(p);
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception e)
            {
                throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.L(e));
            }

            return result;
        }

        /// <summary>
        /// Closes the wrapper, then the shared reader, then disposes the command; any error from
        /// disposing is ignored so it cannot replace a completed close.
        /// </summary>
        public void Close()
        {
            if (current != null)
            {
                current.Close();
            }

            reader.Close();
            if (command != null)
            {
                try
                {
                    command.Dispose();
                }
                catch (System.Exception)
                {
                }
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] metadata;
            try
            {
                if (current != null)
                {
                    metadata = current.GetMetadata();
                }
                else
                {
                    metadata = null;
                }
            }
            catch (System.Exception e)
            {
                throw new DetailedException("RealMultipleResultSet", ExceptionFormatter.L(e));
            }

            return metadata;
        }

        /// <summary>
        /// Unlike the other members this does not check current, so it needs a current result with
        /// columns.
        /// </summary>
        public object GetValue(int a)
        {
            object value = current.GetValue(a);
            return value;
        }

        public object GetValue(int a, int c)
        {
            object value = current.GetValue(a, c);
            return value;
        }

        public int GetColumnCount()
        {
            int c;
            if (current != null)
            {
                c = current.GetColumnCount();
            }
            else
            {
                c = 0;
            }

            return c;
        }

        /// <summary>
        /// For a first result without columns this returns the RecordsAffected kept by the
        /// constructor; for any result wrapped in current it returns -1, the count the wrapper was
        /// created with.
        /// </summary>
        public int GetRowsAffected()
        {
            int affected;
            if (current != null)
            {
                affected = current.GetRowsAffected();
            }
            else
            {
                affected = rowsAffected;
            }

            return affected;
        }

        public void AddNextPageWatcher(INextPageWatcher a)
        {
        }

        /// <summary>
        /// Advances the shared reader. A further result is wrapped even if it has no columns, while
        /// having no further result clears current, so later calls behave as for an empty result;
        /// the return value tells whether a result is now current.
        /// </summary>
        public bool NextResult()
        {
            bool r;
            if (reader != null && reader.NextResult())
            {
                current = new DataReaderResultSet(null, (IDataReader)reader, -1, dataAccess);
                current.SetConvertValues(this.convertValues);
            }
            else
            {
                current = null;
            }

            r = current != null;
            return r;
        }
    }
}
