/*
 * Produces the MICROSECOND painless script by dividing the field value's getNano() by 1000 inside
 * Math.ceil, so 1,500,000 nanoseconds gives 1500. The result sits inside the shared null check and
 * JSON wrapper, and other languages get an empty string.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MicrosecondFunction : ScriptFunction
	{
		public override string EvaluateScript(string language, string field)
		{
			bool flag = language.Equals("painless");
			string result;
			if (flag)
			{
				result = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, "Math.ceil((" + ScriptFunction.GetFieldValue(field) + ".getNano()) / 1000)"));
			}
			else
			{
				result = "";
			}

			return result;
		}

		public override int GetLength()
		{
			return 12;
		}

		public override ServerSideFunction GetDefinition()
		{
			ServerSideFunction result = new ServerSideFunction("MICROSECOND", this.GetLength(), 1, 1);
			return result;
		}
	}
}
