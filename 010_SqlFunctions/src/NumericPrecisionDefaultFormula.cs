/*
 * Reports numeric precision from a schema row with a default for a precision of -1 or lower, for
 * three type codes only.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class NumericPrecisionDefaultFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			int precision = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "NumericPrecision", 16), -1);
			int dataType = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "DataType", 16), -1);
			
			// Type 6 with precision -1 gives 6, type 17 with -1 gives 0, and other types give
			// null.
			switch (dataType) {
				case 5:
				case 6:
				    return precision <= -1 ? 6 : precision;
				
				case 17:
				    return precision <= -1 ? 0 : precision;
			}

			return null;
		}
		
		public override ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
			if (resultType == null) {
				resultType = SchemaDefinitions.CreateResultType(ctx, 11);
			}
			return resultType;
		}
	}
}
