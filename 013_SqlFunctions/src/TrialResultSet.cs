/*
 * Passes rows through from an inner result set. Once the free-row count reaches zero, it replaces
 * string values of non-key columns with a placeholder cut to the column size; null and non-string
 * values are left alone.
 */
using System;
using EvdeFen.Sql;
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class TrialResultSet : ResultSetBase
    {
        private int remainingRows;
        public TrialResultSet(IResultSet inner, int freeRows) : base(inner)
        {
            this.remainingRows = freeRows;
        }
        /// <summary>
        /// The count drops before the move, and Previous and Absolute never change it. With
        /// freeRows 3, rows 1 and 2 read normally, and every read from row 3 on is masked, even
        /// after moving back. With freeRows 0, reads are masked from the start.
        /// </summary>
        public override bool Next()
        {
            if (this.remainingRows > 0)
            {
                this.remainingRows--;
            }
            bool result = base.Next();
            return result;
        }
        public override object GetValue(int column)
        {
            object value = base.GetValue(column);
            if (this.remainingRows == 0 && value is string)
            {
                ColumnInfo[] metadata = base.GetMetadata();
                if (metadata != null && column < metadata.Length)
                {
                    ColumnInfo columnInfo = metadata[column];
                    if (!columnInfo.GetIsKey())
                    {
                        value = "N/A-Trial Version";
                        // A column size shorter than the placeholder truncates it, so size 5 gives
                        // "N/A-T".
                        if (columnInfo.GetColumnSize() < "N/A-Trial Version".Length)
                        {
                            value = "N/A-Trial Version".Substring(0, columnInfo.GetColumnSize());
                        }
                    }
                }
            }
            return value;
        }
    }
}
