/*
 * Returns the hour reported by FlexibleDateTime.Hour for the argument, or null when the argument
 * is null. A fresh FlexibleDateTime is passed as the converter's default.
 */
namespace SqlFunctions
{
	internal class HourFunction : ArgumentCheckedFunctionBase
	{
		public HourFunction() : base("HOUR", 11, 1, 1)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			bool flag = IsNullValue(a[0]);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				FlexibleDateTime dateTime = ArgumentCheckedFunctionBase.ValueConverter.lJ(a[0], new FlexibleDateTime());
				result = dateTime.Hour();
			}
			return result;
		}
	}
}
