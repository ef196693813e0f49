/*
 * Turns a Unix time into a date counted from the UTC epoch. The time is read as seconds by
 * default, or as milliseconds when the second argument is false, and NULL gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FromUnixTimeFunction : ArgumentCheckedFunctionBase
	{
		public FromUnixTimeFunction() : base("FROM_UNIXTIME", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			long time = ValueConverter.ToLong(args[0], -1L);
			bool inSeconds = true;
			if (args.Length > 1)
			{
				inSeconds = ValueConverter.ToBool(args[1], true);
			}
			if (inSeconds)
			{
				// For example, 86400 seconds becomes 86400000 ms, which is 1970-01-02 00:00 UTC.
				time *= 1000L;
			}
			return FromMilliseconds(time);
		}
		private FlexibleDateTime FromMilliseconds(long milliseconds)
		{
			try
			{
				DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				return new FlexibleDateTime(d.AddMilliseconds((double)milliseconds));
			}
			catch (Exception ex)
			{
				// DateTime range errors are rethrown with their own message.
				throw ErrorMessages.CreateException("Function", ex.Message, new object[0]);
			}
		}
	}
}
