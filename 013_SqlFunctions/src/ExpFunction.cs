/*
 * Returns e raised to the argument, with SQL NULL giving null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class ExpFunction : ArgumentCheckedFunctionBase
	{
		public ExpFunction() : base("EXP", 8, 1, 1)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}
			// The argument is narrowed to float before Math.Pow, so it carries only float
			// precision; 2.718281828459045 is e.
			float exponent = ValueConverter.ToFloat(args[0], 1f);
			return Math.Pow(2.718281828459045, exponent);
		}
	}
}
