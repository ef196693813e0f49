/*
 * Throws a does-not-exist error when a visited statement's table is unknown. It checks
 * TableReference first and then the table registry, and it ignores column and condition nodes.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class TableExistenceVisitor : ISqlQueryVisitor
	{
		readonly TableRegistry tables;
		readonly IDataConnection connection;
		public TableExistenceVisitor(TableRegistry tables, IDataConnection conn)
		{
			this.tables = tables;
			connection = conn;
		}
		public void Visit(SqlTable table)
		{
			try {
				// When CreateTableOnInsert is true the check is skipped, and an error reading the
				// property is swallowed, so the check still runs.
				bool autoCreate = StringUtil.ToBoolean(connection.GetConnectionProperty("CreateTableOnInsert"), false);
				if (autoCreate)
					return;
			} catch (Exception) {}
			TableReference tableInfo = TableReference.ResolveTableName(table, connection);
			if (tableInfo != null)
				return;
			try {
				tables.GetTable(table.GetName());
			} catch (Exception) {
				String msg = "The table [{0}] does not exist.";
				throw MessageFormatter.CreateException(null, msg, new Object[]{ table.GetName() });
			}
		}
		public void Visit(SqlStatement node)
		{
			Visit(node.GetTable());
		}
		public void Visit(SqlColumn node)
		{}
		public void Visit(SqlConditionNode node)
		{}
	}
}
