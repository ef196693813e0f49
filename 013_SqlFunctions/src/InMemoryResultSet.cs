/*
 * Holds rows as object arrays in memory behind a cursor, with the column metadata supplied up
 * front. AddRow appends rows, a position of -1 means before the first row, and value reads index
 * the row at the current position. Typed reads convert through text with ValueConverter.Default,
 * but only when the requested type differs from the column's type.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class InMemoryResultSet : IResultSet
    {
        private ColumnInfo[] columns;
        private ValueConverter converter;
        private ItemList<object[]> rows = new ItemList<object[]>();
        private int position = -1;

        public InMemoryResultSet(ColumnInfo[] meta)
        {
            columns = meta;
            this.converter = ValueConverter.Default;
        }

        public void AddRow(object[] arr)
        {
            rows.Add(arr);
        }

        public bool Previous()
        {
            bool res;
            if (position == 0)
            {
                res = false;
            }
            else
            {
                position--;
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Stops on the last row: with three rows, Next moves to positions 0, 1 and 2 and then
        /// returns false at 2. With no rows, position -1 already equals the count minus one, so it
        /// returns false at once.
        /// </summary>
        public bool Next()
        {
            bool res;
            if (position == rows.CountItems() - 1)
            {
                res = false;
            }
            else
            {
                position++;
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Moves to row a when that row exists, or before the first row for -1; otherwise the
        /// cursor stays and false is returned.
        /// </summary>
        public bool Absolute(int a)
        {
            bool txt = a >= -1 && a < rows.CountItems();
            if (txt)
            {
                position = a;
            }
            return txt;
        }

        /// <summary>
        /// Replaces the row list, so rows added earlier are dropped and the cursor starts before
        /// the first row again.
        /// </summary>
        public void Close()
        {
            position = -1;
            rows = new ItemList<object[]>();
        }

        public ColumnInfo[] GetMetadata()
        {
            return columns;
        }

        /// <summary>
        /// Needs a current row; the index i is not checked against the metadata.
        /// </summary>
        public object GetValue(int i)
        {
            return rows.GetItem(position)[i];
        }

        public object GetValue(int i, int type)
        {
            object txt = rows.GetItem(position)[i];
            if (txt == null)
            {
                return txt;
            }

            // For example, a stored 12 requested as a different type becomes "12" and is converted
            // with the column's scale; a null value or a matching type is returned as stored.
            if (type != columns[i].GetDataType())
            {
                int scale = columns[i].GetScale();
                return converter.ConvertValue(Convert.ToString(txt), type, scale);
            }

            return txt;
        }

        /// <summary>
        /// Counts the metadata columns, so it needs no current row.
        /// </summary>
        public int GetColumnCount()
        {
            int num = columns.Length;
            return num;
        }

        public int GetRowsAffected()
        {
            int rowsAffected = -1;
            return rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher a)
        {
        }
    }
}
