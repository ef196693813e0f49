    /*
     * Supplies an output column that has no source. HasValue is true, so CrossApplyResultSet calls
     * ReadValue, which always returns null, and no text is ever converted. GetColumnInfo reports
     * the column's name and alias with ordinal -1 and fixed type and size values.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {

        //For columns that always yield null
        internal sealed class NullColumnMapper : ValueReader
        {
            private SqlColumn column;

            public NullColumnMapper(SqlColumn column) {
                this.column = column;
            }

            public bool HasValue() {
                bool result = true;
                return result;
            }

            public object ReadValue(IResultSet resultSet, int dataType) {
                object value = null;
                return value;
            }

            public string GetSourceName(IResultSet resultSet) {
                string result = null;
                return result;
            }

            public ColumnInfo GetColumnInfo() {
                ColumnInfo info = new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 16, 0, 2000, 0, 0,
                    false, false, false,
                    true, true, false, false,
                    null, null, null);

                return info;
            }
        }
    }
