/*
 * Finds the position of one string inside another through a shared StringIndexer and returns it as
 * an int, or null when either of the first two arguments is null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
	internal class CharIndexFunction : ScalarFunctionBase {
		/// <summary>
		/// One static instance serves every CharIndexFunction.
		/// </summary>
		private static StringIndexer helper = new StringIndexer();

		public CharIndexFunction():base("CHARINDEX",11, 2, 3) {
		}

		public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args) {
			ValidateArgumentCount(args);

			if (IsNullValue(args[0]) || IsNullValue(args[1])) {
				return null;
			}

			String position;

			if (args.Length == 2) {
				// The arguments are passed in swapped order: args[1] first, then args[0].
				position = helper.CharIndex(
					Converter.GetValueAsString(args[1], null),
					Converter.GetValueAsString(args[0], null));
			}
			else {
				position = helper.CharIndex(
					Converter.GetValueAsString(args[1], null),
					Converter.GetValueAsString(args[0], null),
					Converter.GetValueAsString(args[2], null));
			}

			// The helper returns the position as a string, which is converted here with -1 as the
			// fallback.
			return Converter.GetValueAsInt(position, -1);
		}
	}
}
