/*
 * Serves one output column straight from a column of the inner result set. Wo reads it at the
 * stored column's own ordinal with the requested type, hI gives null, and XX copies the column's
 * metadata under this binding's ordinal.
 */
using System;
using System.Data.Common;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		// Column read directly from the underlying result set.
		internal sealed class MetadataColumn : ColumnBinding
		{
			private ColumnInfo column;
			private int ordinal;

			public MetadataColumn(ColumnInfo column, int ordinal)
			{
				this.column = column;
				this.ordinal = ordinal;
			}

			public bool Xh()
			{
				bool result;

				result = true;

				return result;
			}

			public object Wo(IResultSet resultSet, int type)
			{
				object value;

				// Uses the wrapped column's ordinal; the field ordinal only goes into the metadata
				// from XX.
				value = resultSet.GetValue(this.column.GetOrdinal(), type);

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

				info = new ColumnInfo(ordinal, this.column);

				return info;
			}
		}

}
