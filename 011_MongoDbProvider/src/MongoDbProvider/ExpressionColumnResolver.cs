/*
 * Resolves column references for a statement that may contain formulas and constants, using a
 * table-keyed metadata map supplied by the caller. GetColumn dispatches on the column kind.
 * Constants are evaluated to derive type, size and precision. Formulas are built into a
 * FunctionFormula whose result type comes from a TableMetadataResolver over the same map. Other
 * columns are looked up through the statement's resolved tables, and the cached description comes
 * back directly unless the statement is a join.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class ExpressionColumnResolver : MetadataResolverBase
	{
		private SqlStatement _statement;
		private SqlTable _statementTable;
		private TypedHashtable<string, TableMetadata> _cols = null;
		private FormulaEvaluationContext _context = null;
		private FormulaBuilder _nodeFactory;
		/// <summary>
		/// When true, a column missing from a known table gets a generic description instead of
		/// null.
		/// </summary>
		private bool _useUnknownColumnInfo = false;

		public ExpressionColumnResolver(IDbSession conn, SqlStatement statement, TypedHashtable<string, TableMetadata> dict, bool useUnknownInfo)
		{
			_statement = statement;
			_cols = dict;
			_statementTable = statement.GetTable();
			_context = new TableMetadataResolver(conn, _statementTable, statement.GetColumns(), dict);
			_nodeFactory = new FormulaBuilder();
			_useUnknownColumnInfo = useUnknownInfo;
		}

		public override ColumnInfo GetColumn(SqlTable table, SqlColumn col)
		{
			if(col is SqlFormulaColumn)
			{
				return GetFormulaColumn((SqlFormulaColumn)col);
			}
			else if(col is SqlConstantColumn)
			{
				return GetConstantColumn((SqlConstantColumn)col);
			}
			return GetColumnHelper(table,col);
		}

		private ColumnInfo GetConstantColumn(SqlConstantColumn col)
		{
			// The constant is evaluated once, and its data type drives the type code, size and
			// precision lookups.
			SqlValue value = col.Evaluate();
			int type = ColumnTypeNames.GetTypeCode(value.GetDataType());
			int size = ColumnTypeNames.GetColumnSize(value.GetDataType(), type);
			int prec = ColumnTypeNames.GetPrecision(value.GetDataType());
			ColumnInfo info = new ColumnInfo(
				-1,
				"",
				"",
				null,
				null,
				col.GetColumnName(),
				col.GetAlias(),
				value.GetDataType(),
				0,
				type,
				size,
				prec,
				false,
				false,
				false,
				true,
				true,
				false,
				false,
				null,
				null,
				(Hashtable)null);
			return info;
		}

		private ColumnInfo GetFormulaColumn(SqlFormulaColumn col)
		{
			FunctionFormula node = (FunctionFormula) _nodeFactory.Build(col);

			// The formula's result type is worked out against _context, so column references
			// inside the formula resolve through the same map.
			ResultDataType resultInfo = node.GetResultDataType(_context);

			ColumnInfo info = new ColumnInfo(
				-1,
				"",
				"",
				null,
				null,
				col.GetColumnName(),
				col.GetAlias(),
				resultInfo.DataType,
				0,
				resultInfo.ColumnSize,
				resultInfo.Precision,
				resultInfo.Scale,
				false,
				false,
				false,
				true,
				true,
				false,
				false,
                null,
                null,
                (Hashtable)null);
			
			return info;
		}

		private ColumnInfo GetColumnHelper(SqlTable table, SqlColumn col)
		{
			SqlTable tableToCheck;
			// Tables are tried in this order: the column's own table, then the table passed in,
			// then the statement's main table. The first two go through the statement's alias
			// resolution.
			if(col.GetTable() != null)		//if the SqlGeneralColumn has a table
			{
				tableToCheck = _statement.GetResolvedTable(col.GetTable().GetAlias());
			}
			else if(table != null)
			{
				tableToCheck = _statement.GetResolvedTable(table.GetAlias());
			}
			else							//finally, check the main table
			{
				tableToCheck = _statementTable;
			}

			string validName = tableToCheck.GetValidName();
			// Map keys are lowercased table names, so the lookup ignores the case of the resolved
			// name.
			string name = validName.ToLower();
			if(_cols.ContainsKey(name))
			{
				TableMetadata info = _cols.Get(name);
				string name2 = col.GetColumnName();
				if (info != null && info.ContainsColumnName(name2))
				{
					//get the cached column
					ColumnInfo info2 = info.GetColumn(name2);
					// For joins, a new ColumnInfo with ordinal -1 and cloned extra info is
					// returned rather than the cached instance.
					if(_statement != null && _statement.IsJoinQuery())
					{
						ColumnInfo returnInfo = new ColumnInfo(
							-1,
							info2.GetCatalogName(),
							info2.GetSchemaName(),
							info2.GetTableName(),
							info2.GetColumnName(),
							info2.GetDataType(),
							0,
							info2.GetColumnSize(),
							info2.GetPrecision(),
							info2.GetScale(),
							false,
							false,
							false,
							true,
							false,
							false,
							false,
							info2.GetDescription(), 
							info2.GetReference(), 
							InfoUtilities.CloneExtraInfo(info2));
						return returnInfo;
					}
					else
					{
						return info2;
					}
				}
				else
				{
					// The generic description keeps the resolved table name and the requested
					// column name, with fixed type and size values.
					if (_useUnknownColumnInfo)
					{
						return new ColumnInfo(
							-1,
							String.Empty,
							String.Empty,
							validName,
							name2,
							16,
							0,
							2000,
							0,
							0,
							false,
							false,
							false,
							true,
							true,
							false,
							false,
							null, 
							null, 
							(IList<string>)null);
					}
					else
					{
						return null;
					}
				}
			}
			// A table not present in the map yields null whatever _useUnknownColumnInfo says.
			return null;
		}
	}
}
