/*
 * Joins all its arguments, each converted to a string, into one string; a single null argument
 * makes the whole result null.
 */
using EvdeFen.Sql;
using System;
using System.Linq;
using System.Text;

namespace SqlFunctions {
	internal class ConcatFunction : ScalarFunctionBase {

		public ConcatFunction():base("CONCAT", 16, 1, -1) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			StringBuilder sb = new StringBuilder();

			int i = 0;
			while (i < args.Length) {
				object arg = args[i];

				// Returns at once, discarding the text built so far.
				if (IsNullValue(arg)) {
					return null;
				}
				sb.Append(Converter.GetValueAsString(arg, ""));

				i++;
			}

			return sb.ToString();
		}
	}
}
