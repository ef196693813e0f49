/*
 * Answers function lookups with only CAST known. GetRegisteredFunction returns a new CastFunction
 * for that name in any case and for any argument count, and null otherwise. ResolveFunction always
 * returns null. IsServerSideFunction treats every formula as server-side except one kind of CAST.
 * That CAST's first argument is a general column found in the table's column set, its target maps
 * to code 6, and the column's data type is 17, the pairing CastAwareEvaluator refuses.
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
	internal class SnowflakeFunctionRegistry : FunctionResolverBase {
	
		public override IFunction ResolveFunction(SqlFormulaColumn formula) {
			IFunction function = null;
			return function;
		}

		public override IFunction GetRegisteredFunction(String name, Int32 argumentCount) {
			if (!Utilities.IsNullOrEmpty(name) && Utilities.EqualsIgnoreCase(name, "CAST")) {
				return new CastFunction();
			}

			return null;
		}

		public override void Register(IFunction function) {
		}

		public override Boolean IsServerSideFunction(String tableName, SqlFormulaColumn formula) {
			if (Utilities.EqualsIgnoreCase(formula.GetColumnName(), "CAST") && !Utilities.IsNullOrEmpty(tableName) && this.connection is ConnectionBase) {
				ColumnInfoCollection columns = null;
				ConnectionBase connectionBase = ((ConnectionBase)this.connection);
				try {
					// Catalog and schema are passed as null, and a failed lookup leaves columns
					// null, which ends in true.
					columns = ((ColumnInfoCollection)connectionBase.GetColumnSet(null, null, tableName));
				}
				catch (Exception) {
				}
				if (columns != null) {
					SqlCollection<SqlExpression> parameters = formula.GetParameters();
					if (parameters.Size() >= 2) {
						ColumnInfo columnInfo = null;
						SqlExpression source = ((SqlExpression)parameters.Get(0));
						// Nested sources are not searched, so CAST(UPPER(name) AS ...) never
						// reaches the type check and returns true.
						if ((source is SqlGeneralColumn)) {
							SqlGeneralColumn column = ((SqlGeneralColumn)source);
							columnInfo = columns.CompareNames(column.GetColumnName(), column.GetAlias());
						}
						if (columnInfo != null) {
							SqlExpression target = ((SqlExpression)parameters.Get(1));
							Int32 typeCode = -99;
							if ((target is SqlValueExpression)) {
								typeCode = SqlMetadataHelper.MapSqlTypeToCode(((SqlValueExpression)target).GetParameterValueAsString());
							}
							if (typeCode == 6 && columnInfo.GetDataType() == 17) {
								return false;
							}
						}
					}
				}
			}
			return true;
		}
	}
}
