/*
 * Reports numeric scale from a schema row for the listed data type codes only; a scale of -1 or
 * lower, or an unlisted type, gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class NumericScaleAltFormula : FormulaBase {
		private ResultDataType resultType;
		
		public override object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) {
			// Missing or unparsable values become -1. sys_procedureparameters spells the column NumbericScale.
			int scale = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "NumbericScale", 16), -1);
			int dataType = StringUtil.sv((string) SchemaDefinitions.GetValueByName(rs, "DataType", 16), -1);
			
			if (scale <= -1) {
				return null;
			}

			// Type 12 with scale 4 gives 4; type 9 with scale 4 gives null, as does any code not
			// listed.
			switch (dataType) {
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				case 21:
					return scale;
				
				case 3:
				case 4:
				case 5:
				case 6:
				case 9:
					return null;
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
