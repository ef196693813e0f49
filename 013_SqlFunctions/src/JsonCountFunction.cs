/*
 * Counts the non-null values produced by JsonSumFunction.ExpandJsonPaths from the string-converted
 * arguments. The result is null unless there are at least two arguments and the first one is
 * present.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// Arguments convert with a null default, like the other JSON aggregates, so null arguments
	/// are not counted.
	/// </summary>
	internal class JsonCountFunction : ArgumentCheckedFunctionBase
	{
		public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2)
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
			// A call with one argument passes ValidateArgs but still returns null here.
			bool flag = array.Length < 2;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				if (array[0] == null)
				{
					result = null;
				}
				else
				{
					ObjectList values = JsonSumFunction.ExpandJsonPaths(array);
					int num = 0;
					IEnumerator enumerator = values.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							object value = enumerator.Current;
							// Null entries from the expansion are not counted, so a path that
							// matches nothing contributes 0.
							if (value != null)
							{
								num++;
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
					result = num;
				}
			}
			return result;
		}
	}
}
