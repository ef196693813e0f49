namespace SqlFunctions {	using System;
	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	/// <summary>
	/// FROM_UNIXTIME(value[, isSeconds]) reads seconds by default, or milliseconds when the second
	/// argument is false.
	/// </summary>
	internal class FromUnixTimeFunction : ScalarFunctionBase
	{
		public FromUnixTimeFunction() : base("FROM_UNIXTIME", 6, 1, 2)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);
			if (IsNullValue(args[0]))
			{
				return null;
			}

			// An unreadable value becomes -1, which gives a date just before the epoch. A null
			// value gives null.
			long totalMillis = Converter.GetValueAsLong(args[0],-1);
			bool isSeconds = true;

			if (args.Length > 1)
			{
				isSeconds = Converter.GetValueAsBoolean(args[1],true);
			}

			if (isSeconds)
			{
				// Seconds are scaled to milliseconds, so 86400 becomes 86400000, which is
				// 1970-01-02.
				totalMillis = totalMillis * 1000L;
			}

			FlexibleDateTime calendarObj = this.ParseLong(totalMillis);

			return calendarObj;
		}

		/// <summary>
		/// Converts milliseconds since 1970-01-01 UTC to a date.
		/// </summary>
		private FlexibleDateTime ParseLong(long date)
		{
			try
			{
				DateTime cal = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				cal = cal.AddMilliseconds(date);
				return new FlexibleDateTime(cal);
			}

			catch (System.Exception e)
			{
				// An out-of-range DateTime becomes a function error carrying the original message.
				throw ErrorMessages.CreateError("Function", e.Message);
			}
		}
	}

}
