/*
 * Turns a schema row's numeric Direction code into one of the keywords IN, OUT, INOUT or RETURN.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class ParameterDirectionFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			int direction = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "Direction", 16), -1);

			// Codes 0 and 2 both give INOUT, and 3 and 4 both give OUT; any other value, including
			// -1, falls back to IN.
			switch (direction) {
				case 0:
					return "INOUT";
				case 1:
					return "IN";
				case 2:
					return "INOUT";
				case 3:
					return "OUT";
				case 4:
					return "OUT";
				case 5:
					return "RETURN";
				default:
					return "IN";
			}
		}
		
		public override ResultDataType GetResultDataType(FormulaEvaluationContext ctx) {
			if (resultType == null) {
				resultType = SchemaDefinitions.CreateResultType(ctx, 16);
			}
			return resultType;
		}
	}
}
