/*
 * Rewrites plain columns in a query's column list. When the ColumnInfo that tableMetadata.Y
 * returns for a column's name has an "other:bsonpath" extra-info value, the column is replaced by
 * a new one named by that path. The new column keeps the original table and alias and takes
 * metadata built from that ColumnInfo. Columns in other clauses, non-general columns and columns
 * with no ColumnInfo pass through unchanged.
 */
namespace MongoDbProvider
{
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using CLAUSE_TYPE = EvdeFen.Sql.CLAUSE_TYPE;
	using SqlGeneralColumn = EvdeFen.Sql.SqlGeneralColumn;
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using SqlModifier = EvdeFen.Sql.SqlModifier;
	using SqlColumnMeta = EvdeFen.Sql.SqlColumnMeta;

	internal sealed class BsonPathColumnModifier : SqlModifier
	{
		private readonly TableMetadata tableMetadata;

		public BsonPathColumnModifier(TableMetadata metadata)
		{
			tableMetadata = metadata;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (_clause != CLAUSE_TYPE.COLUMNS)
			{
				return column;
			}
			if (column is SqlGeneralColumn)
			{
				ColumnInfo schemaColumn = null;
				try
				{
					// A ResolverException leaves schemaColumn null, so an unknown column is
					// returned as is rather than failing the rewrite.
					schemaColumn = tableMetadata.Y(column.GetColumnName());
				}
				catch (ResolverException)
				{
				}
				if (null == schemaColumn)
				{
					return column;
				}
				if (schemaColumn.GetExtraInfo("other:bsonpath") != null)
				{
					SqlGeneralColumn taColumn = new SqlGeneralColumn(column.GetTable(), schemaColumn.GetExtraInfo("other:bsonpath"), column.GetAlias());
					taColumn.SetMetadata(new SqlColumnMeta(schemaColumn));
					return taColumn;
				}
			}
			return column;
		}
	}
}
