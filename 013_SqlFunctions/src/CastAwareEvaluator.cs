/*
 * Narrows which CAST formulas the base query capability evaluator accepts. EvaluateStatement
 * records the statement before deferring to the base, so IsExpressionSupported can fall back to
 * that statement's table when a cast's source column has none. For a CAST with at least two
 * parameters, the first general column found in the first parameter is looked up in the
 * connection's column set. The expression is refused only when the target maps to code 6 and the
 * column's data type is 17; every other case gets the base answer. Constant and operation columns
 * are always accepted.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class CastAwareEvaluator : QueryCapabilityEvaluator {
	
		/// <summary>
		/// Holds the statement passed to the latest EvaluateStatement call.
		/// </summary>
		private SqlStatement currentStatement;
		protected internal override IQueryEvaluationResult EvaluateStatement(SqlQueryStatement statement) {
			// Stored before the base call, so any IsExpressionSupported check made during it sees
			// this statement.
			currentStatement = statement;
			IQueryEvaluationResult result = base.EvaluateStatement(statement);
			return result;
		}
		protected internal override Boolean IsExpressionSupported(SqlExpression expression) {
			if (expression is SqlFormulaColumn) {
				SqlFormulaColumn formula = ((SqlFormulaColumn)expression);
				// The name match is case-insensitive, and any other formula gets the base answer
				// unchanged.
				if(!(Utilities.EqualsIgnoreCase(formula.GetColumnName(), "CAST"))) {
					return base.IsExpressionSupported(expression);
				}

				SqlCollection<SqlExpression> parameters = formula.GetParameters();
				if (parameters.Size() < 2) {
					return base.IsExpressionSupported(expression);
				}
			
				ColumnInfo columnInfo = null;
				// The source may be nested, as in CAST(UPPER(name) AS ...), where
				// FindGeneralColumn finds name.
				SqlGeneralColumn column = FindGeneralColumn(parameters.Get(0));
				if (column == null) {
					return base.IsExpressionSupported(expression);
				}
				SqlTable table = column.GetTable();
				if (table == null) {
					// A column without its own table is resolved against the statement stored by
					// EvaluateStatement, so that call has to come first.
					table = currentStatement.GetTable();
				}
				// A failed lookup leaves columnInfo null, which falls back to the base check
				// rather than refusing the cast.
				try {
					ColumnInfoCollection columns = ((ConnectionBase)connection).GetColumnSet(table.GetCatalog(), table.GetSchema(), table.GetName());
					columnInfo = columns.CompareNames(column.GetColumnName(), column.GetAlias());
				} catch (Exception) {}
				if (columnInfo == null) {
					return base.IsExpressionSupported(expression);
				}

				// -99 stays when the target is not a value expression, so the refusal test cannot
				// match.
				Int32 typeCode = -99;
				SqlExpression target = parameters.Get(1);
				if (target is SqlValueExpression) {
					typeCode = SqlMetadataHelper.MapSqlTypeToCode(((SqlValueExpression)target).GetParameterValueAsString());
				}
				// SnowflakeFunctionRegistry.IsServerSideFunction applies the same pairing of
				// target code and column type.
				if (typeCode == 6 && columnInfo.GetDataType() == 17) {
					return false;
				}
			}
			return base.IsExpressionSupported(expression);
		}
		protected internal override Boolean IsColumnSupported(SqlColumn column) {
			if (column is SqlConstantColumn || column is SqlOperationColumn) {
				return true;
			}
			return base.IsColumnSupported(column);
		}

		/// <summary>
		/// Searches depth-first, left to right, through nested formula parameters and returns the
		/// first general column met. It returns null when there is none, for example for a constant
		/// argument.
		/// </summary>
		private SqlGeneralColumn FindGeneralColumn(SqlExpression expression) {
			SqlGeneralColumn column = null;
			if(expression is SqlGeneralColumn) {
				column = ((SqlGeneralColumn)expression);
			}else if(expression is SqlFormulaColumn) {
				SqlFormulaColumn formula = ((SqlFormulaColumn)expression);
				for(Int32 i=0; i<formula.GetParameters().Size(); i++) {
					SqlExpression parameter = formula.GetParameters().Get(i);
					column = FindGeneralColumn(parameter);
					if(column != null) { break; }
				}
			}
			return column;
		}
    }
}
