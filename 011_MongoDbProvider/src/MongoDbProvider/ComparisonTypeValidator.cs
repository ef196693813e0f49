/*
 * Rejects comparisons the provider cannot handle while a visitor walks a parsed query. For each
 * criterion whose left operand is a general column, it finds that column in the outer or inner
 * table metadata and maps its type to a BSON type code through MetadataProviderBase.GetBsonType.
 * LIKE and range operators on codes outside the allowed sets throw a not-implemented error. Other
 * nodes and the right operand are not checked.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class ComparisonTypeValidator : ISqlQueryVisitor
	{
		readonly TableMetadata schema;
		readonly TableMetadata innerSchema;
		/// <summary>
		/// Passes a newly constructed TableMetadata as the inner schema, so lookups fall back to
		/// the outer schema whenever that inner metadata reports no columns.
		/// </summary>
		public ComparisonTypeValidator(TableMetadata schema) : this(schema, new TableMetadata())
		{}
		public ComparisonTypeValidator(TableMetadata schema, TableMetadata innerTableSchema)
		{
			this.schema = schema;
			innerSchema = innerTableSchema;
		}
		public void Visit(SqlTable table)
		{}
		public void Visit(SqlStatement node)
		{}
		public void Visit(SqlColumn node)
		{}
		public void Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria) {
				SqlCriteria crit = (SqlCriteria)node;
				if (crit.GetLeft() is SqlGeneralColumn) {
					SqlColumn column = (SqlColumn)crit.GetLeft();
					ColumnInfo clm = null;
					// Unqualified columns, and every column when the inner schema is empty,
					// resolve against the outer schema, while qualified columns use the inner one.
					if (column.GetTable() == null || innerSchema.GetColumnCount() == 0) {
						clm = schema.GetColumn(crit.GetResolvedLeftName());
					} else {
						clm = innerSchema.GetColumn(crit.GetResolvedLeftName());
					}
					int dataType = 0;
					// A data-source type name stored in the column's extra info takes precedence
					// over the declared type name.
					if (clm.GetExtraInfo("other:datasourcedatatype") != null) {
						dataType = MetadataProviderBase.GetBsonType((string)clm.GetExtraInfo("other:datasourcedatatype"));
					} else {
						dataType = MetadataProviderBase.GetBsonType(clm.GetDataTypeName());
					}
					if (crit.GetOperator() == ComparisonType.LIKE && dataType != 2) {
						throw MessageResources.CreateException(null, "This feature has not yet been implemented.", new Object[0]);
					}
					if (crit.GetOperator() == ComparisonType.BIGGER_EQUAL ||
						crit.GetOperator() == ComparisonType.BIGGER ||
						crit.GetOperator() == ComparisonType.SMALLER_EQUAL ||
						crit.GetOperator() == ComparisonType.SMALLER) {
						// Range comparisons pass only for these seven type codes, and any other
						// code throws.
						if (dataType != 1 &&
							dataType != 2 &&
							dataType != 7 &&
							dataType != 9 &&
							dataType != 16 &&
							dataType != 18 &&
							dataType != 19) {
							throw MessageResources.CreateException(null, "This feature has not yet been implemented.", new Object[0]);
						}
					}
				}
			}
		}
	}
}
