using System;

namespace SqlFunctions
{
	internal class IsDateFunction : ArgumentCheckedFunctionBase
	{
		public IsDateFunction() : base("ISDATE", 11, 1, 2)
		{
		}

		/// <summary>
		/// ISDATE returns the string "0" for null or empty input but the int 1 or 0 after a parse
		/// attempt, so callers see mixed result types.
		/// </summary>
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
				bool flag2 = a.Length > 1;
				if (flag2)
				{
					text2 = ArgumentCheckedFunctionBase.ValueConverter.ll(a[1], null);
				}
				bool flag3 = text == null || text.Length <= 0;
				if (flag3)
				{
					result = "0";
				}
				else
				{
					int num;
					try
					{
						// A non-empty second argument is used as an exact format. Otherwise
						// free-form parsing applies.
						bool flag4 = text2 != null && text2.Length > 0;
						if (flag4)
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
