/*
 * Turns a long, int or double into its hexadecimal digits, or a string into the hex code of each
 * of its characters joined together. The result is always uppercased, so a null argument yields
 * the text "NULL". Any other argument type throws.
 */
using System;

namespace SqlFunctions
{
	internal class HexFunction : ArgumentCheckedFunctionBase
	{
		public HexFunction() : base("HEX", 16, 1, 1)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			string text = "";
			if (IsNullValue(a[0]))
			{
				text = "null";
			}
			else
			{
				if (!(a[0] is long) && !(a[0] is int) && !(a[0] is double))
				{
					bool flag3 = a[0] is string;
					if (!flag3)
					{
						throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
					}
					string text2 = ArgumentCheckedFunctionBase.ValueConverter.ll(a[0], null);
					int i = 0;
					while (i < text2.Length)
					{
						int value = text2[i];
						// Codes are not padded: "AB" gives "4142", and a newline character gives
						// just "A".
						text += string.Format("{0:X}", value);
						i++;
					}
				}
				else
				{
					long value2 = ArgumentCheckedFunctionBase.ValueConverter.U(a[0], 0L);
					// Negative numbers use two's complement, so -1 becomes sixteen F digits after
					// uppercasing.
					text = Convert.ToString(value2, 16);
				}
			}
			return text.ToUpper();
		}
	}
}
