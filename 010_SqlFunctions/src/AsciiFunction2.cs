/*
 * Exposes the ASCII scalar function. Evaluate returns, as decimal text, the numeric code of the
 * first character of its first argument. GetFormatterInfo returns the fixed descriptor for this
 * signature.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the ascii method.
	/// </summary>
	internal class AsciiFunction2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			// No arguments, a null first argument or an empty string all give "0", and any
			// arguments after the first are ignored. For "Abc" the first char 'A' gives "65"; the
			// value is the UTF-16 code unit, so it can exceed 127.
			bool flag = parameters.Length <= 0 || parameters[0] == null || parameters[0].Length == 0;
			string result;
			if (flag)
			{
				result = 0.ToString();
			}
			else
			{
				char c = parameters[0][0];
				result = ((int)c).ToString();
			}
			return result;
		}
	}
}
