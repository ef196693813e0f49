    /*
     * Passes a column of the source result set through. HasValue is true, so ReadValue reads the
     * source at the ordinal stored in the source ColumnInfo with the requested data type, and no
     * text conversion takes place. GetColumnInfo reports that column under ordinal, its position
     * in the output, which can differ from its position in the source.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {

        /*
		 * For columns read directly from the source result set
		 */
        internal sealed class OrdinalColumnMapper : ValueReader
        {
            private ColumnInfo column;
            private int ordinal;

            public OrdinalColumnMapper(ColumnInfo column, int ordinal) {
                this.column = column;
                this.ordinal = ordinal;
            }

            public bool HasValue() {
                bool result = true;
                return result;
            }

            public object ReadValue(IResultSet resultSet, int dataType) {
                object value = resultSet.GetValue(column.GetOrdinal(), dataType);
                return value;
            }

            public string GetSourceName(IResultSet resultSet) {
                string result = null;
                return result;
            }

            public ColumnInfo GetColumnInfo() {
                ColumnInfo info = new ColumnInfo(this.ordinal, column);
                return info;
            }
        }
    }
