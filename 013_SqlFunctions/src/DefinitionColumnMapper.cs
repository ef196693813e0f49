    /*
     * Supplies a cross apply output column declared in the definition. HasValue is always false,
     * so CrossApplyResultSet asks GetSourceName for text, which is the reader's value for the
     * definition's column name, and converts it to the definition's type. GetColumnInfo describes
     * the column at the output ordinal with that mapped type, sizes from SchemaDefinitions and the
     * column name as both name and label.
     */
    using EvdeFen.Sql;

    namespace SqlFunctions
    {

        /**
		 * For columns declared in the cross-apply definition
		 */
        internal sealed class DefinitionColumnMapper : ValueReader
        {
            private ColumnReader reader;
            private SqlColumnDefinition definition;
            private string path;
            private int ordinal;

            public DefinitionColumnMapper(int ordinal, ColumnReader reader, SqlColumnDefinition definition, string path) {
                this.ordinal = ordinal;
                this.reader = reader;
                this.definition = definition;
                this.path = path;
            }

            public bool HasValue() {
                bool result = false;
                return result;
            }

            public object ReadValue(IResultSet resultSet, int dataType) {
                object value = null;
                return value;
            }

            public string GetSourceName(IResultSet resultSet) {
                // Null when the reader is not on a row or has no value for that name;
                // CommaListCursor ignores the name entirely.
                string value = reader.GetValue(definition.ColumnName);
                return value;
            }

            public ColumnInfo GetColumnInfo() {
                int dataType = SqlMetadataHelper.MapSqlTypeToCode(definition.GetDataTypeAsMIRORELType());
                int[] sizes = SchemaDefinitions.GetColumnSizes(dataType, definition.ColumnSize, null);
                ColumnInfo info = new MetaInfo(ordinal, "", "", "", "", definition.ColumnName,
                    definition.ColumnName,
                    SqlMetadataHelper.MapSqlTypeToCode(definition.GetDataTypeAsMIRORELType()),
                    0,
                    sizes[0],
                    sizes[1],
                    sizes[2],
                    false,
                    false,
                    false,
                    true,
                    true,
                    false,
                    false,
                    null,
                    null,
                    null);

                return info;
            }
        }
    }
