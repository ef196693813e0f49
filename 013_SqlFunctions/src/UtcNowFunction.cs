using System;

namespace SqlFunctions
{
	/// <summary>
	/// GETUTCDATE takes zero or one argument. With none it defers to the system UTC clock, and with
	/// one it converts that value to universal time.
	/// </summary>
	internal class UtcNowFunction : ArgumentCheckedFunctionBase
	{
		public UtcNowFunction() : base("GETUTCDATE", 6, 0, 1)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			object result;
			if (a != null && a.Length > 0)
			{
				object obj = a[0];
				FlexibleDateTime dateTime = null;
				bool flag = obj is string;
				if (flag)
				{
					// A string that does not parse is swallowed here, so the call yields null
					// instead of an error.
					try
					{
						dateTime = FlexibleDateTime.Parse((string)obj);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					bool flag2 = obj is FlexibleDateTime;
					if (flag2)
					{
						dateTime = (FlexibleDateTime)obj;
					}
				}
				bool flag3 = dateTime != null;
				if (flag3)
				{
					result = dateTime.ToUniversal();
					return result;
				}
			}
			else
			{
				SysUtcDateTimeFunction utcFunction = new SysUtcDateTimeFunction();
				result = utcFunction.Evaluate(a);
				return result;
			}
			// Reached only when an argument was given but was neither a parsable string nor a
			// FlexibleDateTime.
			result = null;
			return result;
		}
	}
}
