/*
 * Produces the painless script for MONTHOFYEAR by calling getMonthOfYear() on the field's value
 * inside the shared null check and JSON wrapper. Documents lacking the field yield null, and other
 * languages get an empty string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MonthOfYearFunction : ScriptFunction
	{
		public override string EvaluateScript(string language, string field)
		{
			bool flag = language.Equals("painless");
			string result;
			if (flag)
			{
				result = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getMonthOfYear()"));
			}
			else
			{
				result = "";
			}

			return result;
		}

		public override int GetLength()
		{
			return 11;
		}

		public override ServerSideFunction GetDefinition()
		{
			ServerSideFunction result = new ServerSideFunction("MONTHOFYEAR", this.GetLength(), 1, 1);
			return result;
		}
	}
}
