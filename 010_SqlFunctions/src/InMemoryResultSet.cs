/*
 * Keeps rows in memory under fixed column metadata and lets callers move a cursor over them. Rows
 * are added with AddRow, and the position starts at -1, before the first row. GetValue reads from
 * the row at the current position. When a caller asks for another type, the value is converted
 * through DataValueConverter.Instance.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class InMemoryResultSet : IResultSet
    {
        private ColumnInfo[] columns;
        private DataValueConverter converter;
        private RecordList<object[]> rows = new RecordList<object[]>();
        private int position = -1;

        public InMemoryResultSet(ColumnInfo[] columns)
        {
            this.columns = columns;
            this.converter = DataValueConverter.Instance;
        }

        public void AddRow(object[] row)
        {
            rows.Add(row);
        }

        /// <summary>
        /// At the first row or before it, returns false and leaves the position unchanged.
        /// </summary>
        public bool Previous()
        {
            if (position <= 0)
            {
                return false;
            }
            position--;
            return true;
        }

        /// <summary>
        /// Stops at the last row. With no rows, position -1 equals the count minus one, which is
        /// also -1, so false comes back at once.
        /// </summary>
        public bool Next()
        {
            if (position == rows.CountItems() - 1)
            {
                return false;
            }
            position++;
            return true;
        }

        public bool Absolute(int row)
        {
            // Moves to row when that row exists, or before the first row for -1; otherwise the
            // position stays and false is returned.
            if (row >= -1 && row < rows.CountItems())
            {
                position = row;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops all rows and resets the position; the column metadata stays.
        /// </summary>
        public void Close()
        {
            position = -1;
            rows = new RecordList<object[]>();
        }

        public ColumnInfo[] GetMetadata()
        {
            return columns;
        }

        public object GetValue(int column)
        {
            return rows.GetAt(position)[column];
        }

        /// <summary>
        /// A null value is returned as is, and so is a value whose column type already equals
        /// dataType. Any other value is turned into a string and converted using the column's
        /// scale.
        /// </summary>
        public object GetValue(int column, int dataType)
        {
            object value = rows.GetAt(position)[column];
            if (value == null)
            {
                return value;
            }
            if (dataType == columns[column].GetDataType())
            {
                return value;
            }
            int scale = columns[column].GetScale();
            return converter.ConvertString(Convert.ToString(value), dataType, scale);
        }

        public int GetColumnCount()
        {
            return columns.Length;
        }

        public int GetRowsAffected()
        {
            // Always -1.
            return -1;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
