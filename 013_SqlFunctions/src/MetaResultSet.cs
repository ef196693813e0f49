/*
 * Serves rows held in memory through the IResultSet cursor. Rows are appended with AddRow, and a
 * row index that starts at -1, before the first row, is moved by Next, Previous and Absolute and
 * read by GetValue. Metadata comes from the ColumnInfo array given to the constructor, and
 * GetValue also uses it to decide whether to convert a value.
 */
using System;
using System.Data.SqlTypes;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class MetaResultSet : IResultSet
    {
        private ColumnInfo[] columns;
        private ItemList<ObjectList> rows = new ItemList<ObjectList>();
        private int rowIndex = -1;
        private ValueConverter converter;

        public MetaResultSet(ColumnInfo[] columns)
        {
            this.columns = columns;
            this.converter = ValueConverter.Default;
        }

        public void AddRow(ObjectList row)
        {
            this.rows.Add(row);
        }

        /// <summary>
        /// Stops at row 0, so Previous never returns to the before-first position; only
        /// Absolute(-1) does.
        /// </summary>
        public bool Previous()
        {
            bool result;
            if (this.rowIndex <= 0)
            {
                result = false;
            }
            else
            {
                this.rowIndex--;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// False once the index is on the last row; with no rows the index -1 already equals Count
        /// - 1, so Next returns false at once.
        /// </summary>
        public bool Next()
        {
            bool result;
            if (this.rowIndex == this.rows.CountItems() - 1)
            {
                result = false;
            }
            else
            {
                this.rowIndex++;
                result = true;
            }
            return result;
        }

        public bool Absolute(int row)
        {
            // Moves to row when that row exists, or before the first row for -1; otherwise the
            // index stays and false is returned.
            bool result = (row >= -1 && row < this.rows.CountItems());
            if (result)
            {
                this.rowIndex = row;
            }
            return result;
        }

        /// <summary>
        /// Empties the rows and resets the index, but keeps the column metadata.
        /// </summary>
        public void Close()
        {
            this.rowIndex = -1;
            this.rows = new ItemList<ObjectList>();
        }

        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] result = this.columns;
            return result;
        }

        public object GetValue(int column)
        {
            object result = this.rows.GetItem(this.rowIndex).GetItem(column);
            return result;
        }

        /// <summary>
        /// A null value is returned as is. When the requested dataType differs from the column's,
        /// the value goes through Convert.ToString and is converted by the ValueConverter using the
        /// column's scale; otherwise it is returned unchanged.
        /// </summary>
        public object GetValue(int column, int dataType)
        {
            object value = this.rows.GetItem(this.rowIndex).GetItem(column);
            object result;
            if (value == null)
            {
                result = value;
            }
            else
            {
                if (dataType != this.columns[column].GetDataType())
                {
                    int scale = this.columns[column].GetScale();
                    result = this.converter.ConvertValue(System.Convert.ToString(value), dataType, scale);
                    return result;
                }
                result = value;
            }
            return result;
        }

        public int GetColumnCount()
        {
            int result = this.columns.Length;
            return result;
        }

        public int GetRowsAffected()
        {
            int result = -1;
            return result;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
