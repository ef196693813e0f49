/*
 * Attaches metadata to each SQL column node a visitor reaches, looking the column up in the
 * metadata of the one schema and table given at construction. Conditions are handled by visiting
 * the column operands of criteria, and tables and statements are ignored.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class ColumnMetadataVisitor : ISqlQueryVisitor
	{
		readonly IDataConnection connection;
		readonly string schemaName;
		readonly string tableName;
		public ColumnMetadataVisitor(IDataConnection conn, string schemaName, string tableName)
		{
			connection = conn;
			this.schemaName = schemaName;
			this.tableName = tableName;
		}
		public void Visit(SqlTable table)
		{}
		public void Visit(SqlStatement node)
		{}
		public void Visit(SqlColumn node)
		{
			// A column that already carries metadata is skipped, so visiting it again does no
			// second lookup.
			if (node.GetMetadata() != null) {
				return;
			}
			ColumnInfo column = null;
			try {
				TableMetadata table = DataTypeMapper.GetTableMetadata(connection, null, schemaName, tableName);
				column = table.GetColumn(node.GetColumnName());
			} catch (Exception) {
				column = new ColumnInfo(node.GetColumnName(), 16, 2000);
			}
			node.SetMetadata(new SqlColumnMeta(column));
		}
		public void Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria) {
				SqlCriteria crit = (SqlCriteria)node;
				if (crit.GetLeft() is SqlColumn) {
					Visit((SqlColumn)crit.GetLeft());
				}
				if (crit.GetRight() is SqlColumn) {
					Visit((SqlColumn)crit.GetRight());
				}
			}
		}
	}
}
