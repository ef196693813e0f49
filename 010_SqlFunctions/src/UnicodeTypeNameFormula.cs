/*
 * Returns the text UNICODE for a schema row whose DataType is 16 and null for every other code,
 * typed with result-type code 16 like the direction and table type formulas.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class UnicodeTypeNameFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			int dataType = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "DataType", 16), -1);
			
			switch (dataType) {
				case 16:
					return "UNICODE";
			}
			
			return null;
		}
		
		public override ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
			if (resultType == null) {
				resultType = SchemaDefinitions.CreateResultType(ctx, 16);
			}
			return resultType;
		}
	}
}
