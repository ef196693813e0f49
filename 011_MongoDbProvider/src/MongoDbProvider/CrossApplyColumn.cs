/*
 * Serves one output column from a cross-apply row buffer. The text value is looked up in the
 * buffer by the column definition's name, for the buffer's current row. The object value is always
 * null, and the metadata is built from the definition's type and size.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		// Column whose value comes from a cross-apply table function.
		internal sealed class CrossApplyColumn : ColumnBinding
		{
			private RowBuffer tableFunction;
			private SqlColumnDefinition definition;
			private String alias;
			private int ordinal;

			public CrossApplyColumn(int ordinal, RowBuffer tableFunction, SqlColumnDefinition definition, String alias)
			{
				this.ordinal = ordinal;
				this.tableFunction = tableFunction;
				this.definition = definition;
				this.alias = alias;
			}

			public bool Xh()
			{
				bool result;

				result = false;

				return result;
			}

			public object Wo(IResultSet resultSet, int type)
			{
				object value = null;

				return value;
			}

			public string hI(IResultSet resultSet)
			{
				String value;

				// Ignores the result set passed in; the value depends only on where the buffer's
				// own cursor stands.
				value = this.tableFunction.hj(definition.ColumnName);

				return value;
			}

			public ColumnInfo XX()
			{
				int dataType;
				int[] sizes;
				ColumnInfo info;

				dataType = ColumnTypeInfo.w(definition.GetDataTypeAsMIRORELType());
				sizes = ColumnTypeNames.yy(dataType, definition.ColumnSize, null);

				// The definition's column name serves as both the name and the label.
				info = new MetaInfo(this.ordinal, "", "", "", "", definition.ColumnName, definition.ColumnName, ColumnTypeInfo.w(definition.GetDataTypeAsMIRORELType()), 0, sizes[0], sizes[1], sizes[2], false, false, false, true, true, false, false, null, null, null);

				return info;
			}
		}

}
