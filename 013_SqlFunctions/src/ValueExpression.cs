/*
 * Leaf for an unquoted token, which is either a positional parameter "@pN" read from values[N-1]
 * or a literal. A parameter value comes back as a double when it parses, C_TNUMERIC_OPT is clear
 * and it isn't quoted; otherwise it is returned as a string through Unquote. Literals, and
 * parameters whose index is unparsable or outside values, become a double through
 * ParseDoubleOrDefault, or stay as raw text under C_TNUMERIC_OPT.
 */
using System;

namespace SqlFunctions
{
	sealed class ValueExpression : Expression
	{
		
		internal int tokenIndex;
		private string text;

		public ValueExpression(int _index, string _value, int option) : base(option)
		{
			tokenIndex = _index;
			text = _value;
		}

		protected internal override object Evaluate(string[] values)
		{
			object result;
			try
			{
				if (text.StartsWith("@p") == true)
				{
					string newInteger;
					int intVal;

					newInteger = StringSlicer.Substring(text, 2);
					// "@p2" gives index 1, while "@p0" gives -1 and a non-numeric suffix gives -2,
					// and both fall through to literal handling.
					intVal = Utilities.ParseIntOrDefault(newInteger, -1) - 1;

					if (values != null && values.Length > intVal && intVal > -1)
					{
						string strVal = values[intVal];
						try
						{
							if (!Utilities.IsNullOrEmpty(strVal) && ForcesBoolean() == false && IsQuoted(strVal) == false) 
							{
								return Utilities.ParseDoubleInvariant(strVal, 0);
							}
						}
						catch (Exception)
						{
						}
						return Unquote(strVal);
					}
				}

				if (this.ForcesBoolean())
				{
					result = text;
				}
				else
				{
					result = Utilities.ParseDoubleOrDefault(text, 0);
				}

			}
			catch (Exception e)
			{
				// Conversion failures are reported at this token's position.
				throw new ParseException(tokenIndex, "Unable to convert the value [" + text + "] to a double.", e);
			}

			return result;
		}

		public override int GetTokenIndex()
		{
			int tempVal = tokenIndex ;
			return tempVal;
		}

		private static bool IsQuoted(string sVal) 
		{
			// Requiring a length of 2 or more keeps a lone quote character from counting as
			// quoted.
			bool ret = (!Utilities.IsNullOrEmpty(sVal) 
				     && ((sVal.StartsWith("'") && sVal.EndsWith("'") && sVal.Length >= 2)
				     	|| (sVal.StartsWith("\"") && sVal.EndsWith("\"") && sVal.Length >= 2)));
			return ret;
		}

		private static string Unquote(string sVal) 
		{
			string ret;
			if (IsQuoted(sVal) == true) 
			{
				ret = StringSlicer.Substring(sVal, 1, sVal.Length - 1);
			}
			else 
			{
				ret = sVal;
			}
			return ret;
		}
	}
}
