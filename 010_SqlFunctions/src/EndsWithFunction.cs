/*
 * ENDSWITH returns 1 when the first string ends with the second and 0 otherwise, comparing after
 * both are upper-cased; a null in either argument gives 0, not null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class EndsWithFunction : ScalarFunctionBase {
		public EndsWithFunction() : base("ENDSWITH", 11, 2, 2) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			if(IsNullValue(args[0]) || IsNullValue(args[1]))
				return 0;

			string str1 = Converter.GetValueAsString(args[0], "").ToUpper();
			string str2 = Converter.GetValueAsString(args[1], "").ToUpper();
			return (str1.EndsWith(str2) ? 1 : 0);
		}
	}
}
