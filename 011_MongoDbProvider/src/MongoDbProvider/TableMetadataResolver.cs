/*
 * Supplies column metadata to formula evaluation from a table-keyed map shared with
 * ExpressionColumnResolver. GetMetadata uses the column's own table as the key, lowercased, or the
 * statement table when the column has none. It then finds the column by alias when one is present,
 * else by name, and returns null when either lookup fails.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{

	internal sealed class TableMetadataResolver : ColumnEvaluationContext
	{
		private TypedHashtable<string, TableMetadata> _cols;
		private string _tableName;

		public TableMetadataResolver(IDbSession conn, SqlTable table, SqlCollection<SqlColumn> columns, TypedHashtable<string, TableMetadata> dict)
			: base(conn, table, columns, null)
		{
			// table must be non-null, and its lowercased valid name becomes the default key.
			_tableName = table.GetValidName().ToLower();
			_cols = dict;
		}

		public override ColumnInfo GetMetadata(SqlColumn col)
		{
			string name = _tableName;
			SqlTable table = col.GetTable();
			if (table != null)
			{
				name = table.GetValidName().ToLower();
			}
			if (_cols.ContainsKey(name))
			{
				TableMetadata info = _cols.Get(name);
				int index;
				if (col.HasAlias())
				{
					index = info.IndexOf(null, col.GetAlias());
				}
				else
				{
					index = info.IndexOf(col.GetColumnName(), null);
				}
				if (index > -1)
				{
					return info.GetAt(index);
				}
			}
			return null;
		}
	}
}
