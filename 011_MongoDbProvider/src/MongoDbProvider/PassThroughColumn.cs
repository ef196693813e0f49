/*
 * Describes an output column that has no value source: both value getters return null, and XX
 * builds metadata from the SQL column's name and alias.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		// Column without a value source.
		internal sealed class PassThroughColumn : ColumnBinding
		{
			private SqlColumn column;

			public PassThroughColumn(SqlColumn column)
			{
				this.column = column;
			}

			public bool Xh()
			{
				bool result;

				result = true;

				return result;
			}

			public object Wo(IResultSet resultSet, int type)
			{
				object value = null;

				return value;
			}

			public string hI(IResultSet resultSet)
			{
				String value = null;

				return value;
			}

			public ColumnInfo XX()
			{
				ColumnInfo info;

				// Ordinal -1 and the fixed type and size codes are the same for every such column;
				// only the name and label vary.
				info = new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);

				return info;
			}
		}

}
