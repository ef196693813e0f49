namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	/// <summary>
	/// GETUTCDATE([date]) converts a date to UTC, or returns the current UTC time when no date is
	/// given.
	/// </summary>
	internal class GetUtcDateFunction : ScalarFunctionBase
	{
		public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 1)
		{

		}

		/// <summary>
		/// Without parameters returns the current system time in UTC.
		/// With a date, or a date string, returns that date converted to UTC.
		/// Returns null when the parameter cannot be read as a date.
		/// For example.
		/// GetUTCDate().
		/// GetUTCDate("2015-09-28T10:30:00").
		/// GetUTCDate("2015-09-28T10:30:00+00:00").
		/// </summary>
		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			if (args != null && args.Length > 0)
			{
				object date = args[0];
				FlexibleDateTime cal = null;
				if (date is string)
				{
					try
					{
						// Unparseable strings are swallowed, so they return null instead of
						// raising an error.
						cal = FlexibleDateTime.Parse((string)date);
					}
					catch (System.Exception)
					{
					}
				}
				else if (date is FlexibleDateTime)
				{
					cal = (FlexibleDateTime)date;
				}
				if (cal != null)
				{
					return cal.ToUtc();
				}
			}
			else
			{
				SysUtcDateTimeFunction dateFunction = new SysUtcDateTimeFunction();
				return dateFunction.Evaluate(fec,args);
			}
			return null;
		}
	}
}
