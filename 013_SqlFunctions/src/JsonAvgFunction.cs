/*
 * Converts each argument to a string and expands them through JsonSumFunction.ExpandJsonPaths into
 * a list of values. It returns the arithmetic mean of those values as a double. Null entries are
 * skipped, and the result is null when none remain.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	internal class JsonAvgFunction : ArgumentCheckedFunctionBase
	{
		public JsonAvgFunction() : base("JSON_AVG", 8, 1, 2)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			string[] array = new string[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				object obj = a[i];
				array[i] = ArgumentCheckedFunctionBase.ValueConverter.ll(obj, null);
			}
			ObjectList values = JsonSumFunction.ExpandJsonPaths(array);
			double num = 0.0;
			int num2 = 0;
			IEnumerator enumerator = values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object value = enumerator.Current;
					if (value != null)
					{
						// A value is counted before it is parsed, so it always adds to the
						// divisor. For example, "2", "4" and null give (2 + 4) / 2 = 3.
						num2++;
						string text = (string)value;
						try
						{
							num += Utilities.ParseDoubleOrDefault(text, 0.0);
						}
						catch (Exception)
						{
							// Only a parse that throws is reported, and the message quotes the
							// offending text.
							throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", new object[]
							{
								text
							}), new object[0]);
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Returning null here avoids 0.0 / 0, which would produce NaN.
			bool flag3 = num2 == 0;
			object result;
			if (flag3)
			{
				result = null;
			}
			else
			{
				result = num / num2;
			}
			return result;
		}
	}
}
