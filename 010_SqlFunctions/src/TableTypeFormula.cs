/*
 * Reads a schema row's TableType text and reports it as "BASE TABLE" when StringUtil.sx accepts it
 * against "TABLE"; any other value passes through unchanged.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class TableTypeFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			string tableType = (string) SchemaDefinitions.GetValueByName(rs, "TableType", 16);
			if (StringUtil.sx(tableType, "TABLE")) {
				return "BASE TABLE";
			}
			return tableType;
		}
		
		public override ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
			if (resultType == null) {
				resultType = SchemaDefinitions.CreateResultType(ctx, 16);
			}
			return resultType;
		}
	}
}
