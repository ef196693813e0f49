namespace EvdeFen.Sql
{
    public abstract class ResultSetBase : IResultSet
    {
        protected IResultSet _innerRS;

        protected ResultSetBase(IResultSet rs)
        {
            this._innerRS = rs;
        }

        protected ResultSetBase() { }

        /// <summary>
        /// Move the reader back a row
        /// </summary>
        /// <returns>Returns true if there is a row to move back to</returns>
        public virtual bool Previous()
        {
            bool flag = this._innerRS != null;
            bool result;
            if (flag)
            {
                result = this._innerRS.Previous();
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Move the reader to the next row
        /// </summary>
        /// <returns>Returns true if there is a next row</returns>
        public virtual bool Next()
        {
            bool flag = this._innerRS != null;
            bool result;
            if (flag)
            {
                result = this._innerRS.Next();
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Move the reader absolutely to the specified row
        /// </summary>
        public virtual bool Absolute(int row)
        {
            bool flag = this._innerRS != null;
            bool result;
            if (flag)
            {
                result = this._innerRS.Absolute(row);
            }
            else
            {
                result = false;
            }
            return result;
        }

        public virtual void Close()
        {
            if (this._innerRS != null)
            {
                this._innerRS.Close();
            }
        }
        /// <summary>
        /// Get the metadata for the result set
        /// </summary>
        /// <returns> The metadata for the result set </returns>
        public virtual ColumnInfo[] GetMetadata()
        {
            bool flag = this._innerRS != null;
            ColumnInfo[] result;
            if (flag)
            {
                result = this._innerRS.GetMetadata();
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Get the value for the current row and specified column
        /// </summary>
        /// <param name="colIndex"> The column </param>
        /// <returns> The value </returns>
        public virtual object GetValue(int colIndex)
        {
            bool flag = this._innerRS != null;
            object result;
            if (flag)
            {
                result = this._innerRS.GetValue(colIndex);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Get the value for the current row and specified column
        /// </summary>
        /// <param name="colIndex"> The column </param>
        /// <param name="dataType"> Require result as a specific data type </param>
        /// <returns> The value </returns>
        public virtual object GetValue(int colIndex, int dataType)
        {
            bool flag = this._innerRS != null;
            object result;
            if (flag)
            {
                result = this._innerRS.GetValue(colIndex, dataType);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Get the number of columns in this result set
        /// </summary>
        /// <returns> The number of columns in the result set </returns>
        public virtual int GetColumnCount()
        {
            bool flag = this._innerRS != null;
            int result;
            if (flag)
            {
                result = this._innerRS.GetColumnCount();
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Get the number of rows affected by the query
        /// </summary>
        /// <returns> IRESULTSET_ROWSAFFECTED_UNKNOWN if unknown </returns>
        public virtual int GetRowsAffected()
        {
            bool flag = this._innerRS != null;
            int result;
            if (flag)
            {
                result = this._innerRS.GetRowsAffected();
            }
            else
            {
                result = -1;
            }
            return result;
        }

        public virtual void AddNextPageWatcher(INextPageWatcher watcher)
        {
            if (this._innerRS != null)
            {
                this._innerRS.AddNextPageWatcher(watcher);
            }
        }
    }
}
