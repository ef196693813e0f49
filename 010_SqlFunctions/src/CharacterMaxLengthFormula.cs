/*
 * Reports a column's maximum character length from a schema row, returning the Length field only
 * when DataType is one of the two listed codes.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class CharacterMaxLengthFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			int length = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "Length", 16), -1);
			int dataType = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "DataType", 16), -1);
			
			// DataType 16 with Length 40 gives 40, while code 5 gives null.
			switch (dataType) {
				case 1:
				case 16:
					return length;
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
