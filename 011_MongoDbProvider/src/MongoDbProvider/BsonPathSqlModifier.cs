/*
 * Rewrites a parsed SQL statement to match the stored document layout. Columns whose metadata has
 * an "other:bsonpath" entry are renamed to that path with its "$" segments dropped. Tables outside
 * nested queries are renamed to tableName. Formula, wildcard and path-less columns go through the
 * base visitor.
 */
using System;

using EvdeFen.Sql;
namespace MongoDbProvider
{
	/// <summary>
	/// Table name modifier for BSON paths.
	/// </summary>
	internal sealed class BsonPathSqlModifier : SqlModifier
	{
		/// <summary>
		/// New table name.
		/// </summary>
		private readonly string tableName;

		private readonly TableMetadata metadata;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="metadata">The table metadata.</param>
		/// <param name="tableName">The table name.</param>
		protected internal BsonPathSqlModifier(TableMetadata metadata, string tableName) : base()
		{
			this.tableName = tableName;
			this.metadata = metadata;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected override SqlColumn Visit(SqlColumn column)
		{
			ColumnInfo info;
			string bsonPath, path;
			SqlColumn newColumn;
			SqlColumnMeta meta;
			SqlColumn result;
			if (column is SqlFormulaColumn)
				result = base.Visit(column);
			else if (column is SqlWildcardColumn)
				result = base.Visit(column);
			else
			{
				info = this.metadata.Y(column.GetColumnName());
				if (info.GetExtraInfo("other:bsonpath") != null)
				{
					bsonPath = info.GetExtraInfo("other:bsonpath");
					path = StripDollarSegments(bsonPath);
					// The replacement keeps the value expression when there is one, and otherwise
					// the alias; the original column info is attached as its metadata.
					if (column.GetValueExpr() != null)
						newColumn = new SqlGeneralColumn(path, column.GetValueExpr());
					else
						newColumn = new SqlGeneralColumn(path, column.GetAlias());
					meta = new SqlColumnMeta(info);
					newColumn.SetMetadata(meta);
					result = newColumn;
				}
				else
					result = base.Visit(column);
			}
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		protected override SqlTable Visit(SqlTable table)
		{
			SqlModifierStatus status = base._statuses.n();
			SqlTable newTable, result;
			// A table inside a nested query keeps its name; any other table gets tableName, with
			// its old name passed as the fourth argument.
			if (status == null || status.Clause != CLAUSE_TYPE.NESTED_QUERY)
			{
				newTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tableName, table.GetName());
				result = newTable;
			}
			else
				result = table;
			return result;
		}

		/// <summary>
		/// Remove the $ segments from the path.
		/// </summary>
		private static string StripDollarSegments(string path)
		{
			// If splitting fails, parts stays empty and no segments are joined. Example:
			// "items.$.price" splits into items, $ and price, and is rejoined as "items.price".
			object[] parts = new object[] { };
			try
			{
				parts = StringUtil.to(path, '.');
			}
			catch (Exception)
			{
			}
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				object part = parts[i];
				if (!part.Equals("$"))
				{
					if (builder.n() > 0)
						builder.lz(".");
					builder.lz(part);
				}
			}
			string result = builder.ToString();
			return result;
		}
	}
}
