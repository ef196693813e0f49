/*
 * Expands the string-converted arguments through JsonSumFunction.ExpandJsonPaths and returns the
 * largest value as a nullable double. Null or empty entries are skipped. When no value remains,
 * the nullable stays empty and boxes to a null reference.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	internal class JsonMaxFunction : ArgumentCheckedFunctionBase
	{
		public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2)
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
			double? num = null;
			IEnumerator enumerator = values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string value = (string)enumerator.Current;
					bool flag2 = Utilities.IsNullOrEmpty(value);
					if (!flag2)
					{
						try
						{
							double s = ArgumentCheckedFunctionBase.ValueConverter.s(value, 0.0);
							if (num == null)
							{
								num = new double?(s);
							}
							else
							{
								// The strict comparison keeps the first occurrence when values
								// tie. For example, "3", "", "7", "5" give 7.
								if (s > num.Value)
								{
									num = new double?(s);
								}
							}
						}
						catch (Exception)
						{
							// Only a conversion that throws reaches this catch, and the message
							// quotes the offending text.
							throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", new object[]
							{
								value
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
			// Boxing an empty double? yields null, so a call with no usable values returns null
			// rather than 0.
			return num;
		}
	}
}
