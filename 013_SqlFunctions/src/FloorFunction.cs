/*
 * Rounds a number toward negative infinity and returns it as an int, so -2.5 gives -3; NULL gives
 * null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FloorFunction : ArgumentCheckedFunctionBase
	{
		public FloorFunction() : base("FLOOR", 11, 1, 1)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			var value = ValueConverter.ToDouble(args[0], 0.0);
			return ValueConverter.ToInt((object)Math.Floor(value), 0);
		}
	}
}
