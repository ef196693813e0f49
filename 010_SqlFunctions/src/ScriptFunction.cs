/*
 * Base class for the date-part script functions. The default EvaluateScript returns the raw field
 * value, and three static helpers build a script in layers. GetFieldValue reads the field,
 * WrapNullCheck guards against documents without it, and WrapSource puts the script into a
 * painless JSON envelope.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ScriptFunction : IVersionInfo
	{
		public virtual string EvaluateScript(string language, string field)
		{
			if (language.Equals("painless"))
			{
				return ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field)));
			}

			return "";
		}

		public virtual string EvaluateWithArg(string language, string field, string argument)
		{
			if (language.Equals("painless"))
			{
				ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field)));
			}

			return "";
		}

		public virtual int GetLength()
		{
			return 16;
		}

		public virtual ServerSideFunction GetDefinition()
		{
			// A null definition makes RegisterScriptFunctions record the name but register no
			// server-side function.
			return null;
		}

		public static string WrapSource(string source)
		{
			string result = "{\"source\":\"" + source + "\",\"lang\":\"painless\"}";
			return result;
		}

		public static string WrapNullCheck(string field, string expression)
		{
			// Example for field "ts" with GetFieldValue("ts") as expression: if(doc['ts'].size()
			// == 0){null;}else{doc['ts'].value;}. WrapSource then embeds this as
			// {"source":"...","lang":"painless"}.
			return string.Concat(new string[]
			{
				"if(doc['",
				field,
				"'].size() == 0){null;}else{",
				expression,
				";}"
			});
		}

		public static string GetFieldValue(string field)
		{
			string result = "doc['" + field + "'].value";
			return result;
		}
	}
}
