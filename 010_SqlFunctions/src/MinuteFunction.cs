/*
 * Produces the painless script for MINUTE by calling getMinute() on the field's value inside the
 * shared null check and JSON wrapper. Documents lacking the field yield null, and non-painless
 * languages get an empty string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MinuteFunction : ScriptFunction
	{
		public override string EvaluateScript(string language, string field)
		{
			bool flag = language.Equals("painless");
			string result;
			if (flag)
			{
				result = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getMinute()"));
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
			ServerSideFunction result = new ServerSideFunction("MINUTE", this.GetLength(), 1, 1);
			return result;
		}
	}
}
