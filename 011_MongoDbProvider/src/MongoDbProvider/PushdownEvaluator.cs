/*
 * Top-level pushdown check for a query. EvaluateQuery stores the table, limit and offset that the
 * other overrides read, and answers XG(None) for unions. A table that
 * TableReference.ResolveTableName resolves with bcy goes to JoinEvaluator if it has a join, else
 * to FormulaOnlyEvaluator. Failures there are rethrown as SystemException. Otherwise a true
 * QueryPassthrough property, or any exception, ends in XG(Complete), and the normal path runs
 * base.EvaluateQuery. The overrides refuse some aggregations, formula order specs, non-column
 * general expressions, unresolvable joins, and criteria by their operand kinds and column data
 * type.
 */
namespace MongoDbProvider
{
	using System;

	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using SqlQueryStatement = EvdeFen.Sql.SqlQueryStatement;
	using SqlSelectUnionStatement = EvdeFen.Sql.SqlSelectUnionStatement;
	using SqlParser = EvdeFen.Sql.SqlParser;
	using IQueryEvaluationResult = EvdeFen.Sql.IQueryEvaluationResult;
	using SQLQuery = EvdeFen.Sql.SQLQuery;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlFormulaColumn = EvdeFen.Sql.SqlFormulaColumn;
	using SqlGeneralColumn = EvdeFen.Sql.SqlGeneralColumn;
	using SqlCriteria = EvdeFen.Sql.SqlCriteria;
	using ComparisonType = EvdeFen.Sql.ComparisonType;
	using SqlJoin = EvdeFen.Sql.SqlJoin;
	using SqlOrderSpec = EvdeFen.Sql.SqlOrderSpec;
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using SqlColumnMeta = EvdeFen.Sql.SqlColumnMeta;
	using SqlStatement = EvdeFen.Sql.SqlStatement;
	using ResultInfo = EvdeFen.Sql.ResultInfo;

	internal sealed class PushdownEvaluator : SqlCapabilityVisitor
	{
		private SqlTable table;
		private SqlExpression limitExpr;
		private SqlExpression offsetExpr;

		protected internal override IQueryEvaluationResult EvaluateQuery(SqlQueryStatement query)
		{
			// These fields are set before the union check, so later overrides see this query's
			// limit and offset.
			this.table = query.GetTable();
			this.limitExpr = query.GetLimitExpr();
			offsetExpr = query.GetOffsetExpr();
			if (query is SqlSelectUnionStatement)
			{
				return XG(ResultInfo.None);
			}
			if (TableReference.ResolveTableName(table, bcy) != null)
			{
				if (table.GetJoin() != null)
				{
					JoinEvaluator adapter = new JoinEvaluator();
					adapter.SetConnection(bcy);
					try
					{
						// A fresh evaluator gets bcy as its connection and re-parses the
						// statement, so its table, limit and offset come from the same query.
						return adapter.CanExecute(new SQLQuery(new SqlParser((SqlStatement) query), 1));
					}
					catch (Exception e)
					{
						throw new SystemException(ExceptionFormatter.k(e), e);
					}
				}
				else
				{
					FormulaOnlyEvaluator adapter = new FormulaOnlyEvaluator();
					adapter.SetConnection(bcy);
					try
					{
						return adapter.CanExecute(new SQLQuery(new SqlParser((SqlStatement) query), 1));
					}
					catch (Exception e)
					{
						throw new SystemException(ExceptionFormatter.k(e), e);
					}
				}
			}
			// Check if the connection is set to QueryPassthrough. If it is, get out right away, otherwise,
			// perform the checks for formula columns and other unsupported features.
			try
			{
				// If reading the property or base.EvaluateQuery throws, the empty catch falls
				// through to XG(Complete).
				if (StringUtil.ev(GetConnection().GetConnectionProperty("QueryPassthrough"), false))
				{
					return XG(ResultInfo.Complete);
				}
				return base.EvaluateQuery(query);
			}
			catch (Exception)
			{
			}
			return XG(ResultInfo.Complete);
		}

		protected internal override bool CanPushColumn(SqlColumn column)
		{
			// Only known aggregations are inspected here; other formula columns go straight to the
			// base check.
			if (column is SqlFormulaColumn && EvdeFen.Sql.SqlUtilities.IsKnownAggragation(column.GetColumnName()))
			{
				SqlFormulaColumn formulaColumn = (SqlFormulaColumn) column;
				SqlExpression param0 = formulaColumn.GetParameters().Get(0);
				// An aggregation over a literal or over another formula, such as SUM(1) or
				// MAX(UPPER(x)), is refused.
				if (param0 is EvdeFen.Sql.SqlValueExpression || param0 is SqlFormulaColumn)
				{
					XG(ResultInfo.Partial);
					Xj(column);
					return false;
				}
				if (param0 is SqlGeneralColumn)
				{
					SqlGeneralColumn generalColumn = (SqlGeneralColumn) param0;
					string sep = ".";
					if (bcy != null)
					{
						sep = StringUtil.eo(bcy.GetConnectionProperty("PeriodsSeparator"), ".");
					}
					// Only sep[0] is passed, so a multi-character separator is tested by its first
					// character alone.
					if (SqlHelpers.ContainsSplitValue(generalColumn.GetColumnName(), sep[0]))
					{
						XG(ResultInfo.Partial);
						Xj(column);
						return false;
					}
				}
			}
			return base.CanPushColumn(column);
		}

		protected internal override bool CanPushExpression(SqlExpression expression)
		{
			if (!(expression is SqlCriteria))
			{
				return base.CanPushExpression(expression);
			}
			SqlCriteria cond = (SqlCriteria) expression;
			SqlExpression left = cond.GetLeft();
			SqlExpression right = cond.GetRight();
			// A formula on the left is pushed only if its name, after StringUtil.cs, matches an
			// entry in AggregateNames or TextualTypeNames. Both loops scan to the end rather than
			// stopping at a match.
			if (left is SqlFormulaColumn)
			{
				string columnName = StringUtil.cs(((SqlFormulaColumn) left).GetColumnName());
				bool formulaColumn = false;
				foreach (string col in SqlHelpers.AggregateNames)
				{
					if (StringUtil.eq(col, columnName))
					{
						formulaColumn = true;
					}
				}
				foreach (string col in SqlHelpers.TextualTypeNames)
				{
					if (StringUtil.eq(col, columnName))
					{
						formulaColumn = true;
					}
				}
				if (formulaColumn)
				{
					return true;
				}
				XG(ResultInfo.Partial);
				Xj(cond);
				if (offsetExpr != null)
				{
					Xj(offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			// A column on the right, as in a.x = a.y, compares two fields and is refused.
			if (right is SqlGeneralColumn)
			{
				XG(ResultInfo.Partial);
				Xj(cond);
				if (offsetExpr != null)
				{
					Xj(offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			if (!(left is SqlGeneralColumn))
			{
				XG(ResultInfo.Partial);
				Xj(cond);
				if (offsetExpr != null)
				{
					Xj(offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			SqlGeneralColumn operands = (SqlGeneralColumn) left;
			ColumnInfo info = null;
			if (bcy != null)
			{
				try
				{
					// The database is the table's schema if present, else the "database" property.
					// The table name is the operand's own table, else the query table. Any
					// exception leaves info null and the criteria is refused.
					string dbName = table.GetSchema() != null ? table.GetSchema() : bcy.GetConnectionProperty("database");
					TableMetadata metadata = DataTypeMapper.T(bcy, null, dbName, operands.GetTable() == null ? table.GetName() : operands.GetTable().GetName());
					info = metadata.Y(operands.GetColumnName());
				}
				catch (Exception)
				{
				}
			}
			if (info == null)
			{
				XG(ResultInfo.Partial);
				Xj(cond);
				if (offsetExpr != null)
				{
					Xj(offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			bool supported = true;
			// isJson is true when either the data type name or the "other:datasourcedatatype"
			// extra info equals MetadataProviderBase.GetTypeName(7).
			bool isJson = StringUtil.eq(MetadataProviderBase.GetTypeName(7), info.GetDataTypeName()) || StringUtil.eq(MetadataProviderBase.GetTypeName(7), info.GetExtraInfo("other:datasourcedatatype"));
			if (cond.GetOperator() == ComparisonType.LIKE)
			{
				// only string values work with '%' operator
				// same for json values
				if (info.GetDataType() != 16 || isJson || MetadataProviderBase.IsPlainType(info.GetDataTypeName()))
				{
					supported = false;
				}
			}
			else if (cond.GetOperator() == ComparisonType.BIGGER_EQUAL || cond.GetOperator() == ComparisonType.BIGGER || cond.GetOperator() == ComparisonType.SMALLER || cond.GetOperator() == ComparisonType.SMALLER_EQUAL)
			{
				// operators that only work with numeric values
				// same for json columns
				if (info.GetDataType() != 8 && info.GetDataType() != 11 && info.GetDataType() != 12 && info.GetDataType() != 15 && info.GetDataType() != 7 && info.GetDataType() != 6 && info.GetDataType() != 16 && !isJson)
				{
					supported = false;
				}
			}
			if (supported)
			{
				return true;
			}
			XG(ResultInfo.Partial);
			Xj(cond);
			if (offsetExpr != null)
			{
				Xj(offsetExpr);
			}
			if (limitExpr != null)
			{
				Xj(limitExpr);
			}
			return false;
		}

		/// <summary>
		/// A joined table is pushed only if ResolveTableName gives a reference and the joined table
		/// is a source table. Refusal passes the table itself to Xj, without the limit or offset.
		/// </summary>
		protected internal override bool CanPushTable(SqlTable sqlTable)
		{
			if (sqlTable.HasJoin())
			{
				TableReference reference = TableReference.ResolveTableName(sqlTable, bcy);
				if (reference != null && sqlTable.GetJoin().GetTable().IsSourceTable())
				{
					return true;
				}
				XG(ResultInfo.Partial);
				Xj(sqlTable);
				return false;
			}
			return base.CanPushTable(sqlTable);
		}

		protected internal override bool CanPushGeneralExpression(SqlExpression expression)
		{
			// Any general expression other than a plain column, such as a literal or a formula, is
			// refused.
			if (!(expression is SqlGeneralColumn))
			{
				XG(ResultInfo.Partial);
				Xj(expression);
				return false;
			}
			return base.CanPushGeneralExpression(expression);
		}

		protected internal override bool CanPushOrderSpec(SqlOrderSpec orderSpec)
		{
			SqlExpression expr = orderSpec.GetExpr();
			// Sorting by a formula, as in ORDER BY UPPER(name), is refused.
			if (expr is SqlFormulaColumn)
			{
				XG(ResultInfo.Partial);
				Xj(orderSpec);
				return false;
			}
			return base.CanPushOrderSpec(orderSpec);
		}
	}
}
