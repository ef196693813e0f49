/*
 * Reports whether the first argument parses as a FlexibleDateTime, using an exact format when a
 * non-empty second argument is given. A null or empty input returns the string "0", while a parse
 * attempt returns the int 1 or 0.
 */
using System;

namespace SqlFunctions
{
	internal class IsDateFunction : ArgumentCheckedFunctionBase
	{
		public IsDateFunction() : base("ISDATE", 11, 1, 2)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			bool flag = IsNullValue(a[0]);
			object result;
			if (flag)
			{
				result = "0";
			}
			else
			{
				string text = ArgumentCheckedFunctionBase.ValueConverter.ll(a[0], null);
				string text2 = "";
				if (a.Length > 1)
				{
					text2 = ArgumentCheckedFunctionBase.ValueConverter.ll(a[1], null);
				}
				if (text == null || text.Length <= 0)
				{
					result = "0";
				}
				else
				{
					int num;
					// Any exception thrown by either parse counts as "not a date"; the parsed
					// value itself is discarded.
					try
					{
						if (text2 != null && text2.Length > 0)
						{
							FlexibleDateTime.ParseExact(text, text2);
						}
						else
						{
							FlexibleDateTime.Parse(text);
						}
						num = 1;
					}
					catch (Exception)
					{
						num = 0;
					}
					result = num;
				}
			}
			return result;
		}
	}
}
