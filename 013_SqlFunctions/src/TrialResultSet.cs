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
        public override bool Next()
        {
            bool flag = this.remainingRows > 0;
            if (flag)
            {
                this.remainingRows--;
            }
            bool result = base.Next();
            return result;
        }
        public override object GetValue(int column)
        {
            object value = base.GetValue(column);
            bool flag = this.remainingRows == 0 && value is string;
            if (flag)
            {
                ColumnInfo[] metadata = base.GetMetadata();
                bool flag2 = metadata != null && column < metadata.Length;
                if (flag2)
                {
                    ColumnInfo columnInfo = metadata[column];
                    bool flag3 = !columnInfo.GetIsKey();
                    if (flag3)
                    {
                        value = "N/A-Trial Version";
                        bool flag4 = columnInfo.GetColumnSize() < "N/A-Trial Version".Length;
                        if (flag4)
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
