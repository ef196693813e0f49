/*
 * With an argument, returns that date converted by FlexibleDateTime.ToUniversal. The argument may
 * be a parseable string or a FlexibleDateTime, and any other value gives null. With no argument,
 * delegates to SysUtcDateTimeFunction.
 */
using System;

namespace SqlFunctions
{
	internal class UtcNowFunction : ArgumentCheckedFunctionBase
	{
		public UtcNowFunction() : base("GETUTCDATE", 6, 0, 1)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			object result;
			// A null argument array also takes the delegation branch and is passed on unchanged.
			if (a != null && a.Length > 0)
			{
				object obj = a[0];
				FlexibleDateTime dateTime = null;
				if (obj is string)
				{
					try
					{
						// A parse failure is swallowed, leaving dateTime null and the result null.
						dateTime = FlexibleDateTime.Parse((string)obj);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					if (obj is FlexibleDateTime)
					{
						dateTime = (FlexibleDateTime)obj;
					}
				}
				if (dateTime != null)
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
			result = null;
			return result;
		}
	}
}
