/*
 * Derives a precision value from a schema row's NumericPrecision and DataType fields, filling in 6
 * or 0 when the precision is -1 or lower.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class NumericPrecisionFallbackFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			int precision = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "NumericPrecision", 16), -1);
			int dataType = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "DataType", 16), -1);
			
			switch (dataType) {
				case 5:
				case 6:
				    return precision <= -1 ? 6 : precision;
				
				case 17:
				    return precision <= -1 ? 0 : precision;
			}
		
			return null;
		}
		
		/// <summary>
		/// The result type is built on the first call and cached, so later contexts get the same
		/// object.
		/// </summary>
		public override ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
			if (resultType == null) {
				resultType = SchemaDefinitions.CreateResultType(ctx, 11);
			}
			return resultType;
		}
	}
}
