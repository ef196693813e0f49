/*
 * Implements EXTRACT, which returns the year, month, day, hour, minute or second of a date given
 * as a FlexibleDateTime or as a string. The static dpivKeys table maps each lowercase part name to
 * an index, and Evaluate switches on that index to pick the getter.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class ExtractFunction : ScalarFunctionBase
	{
		/// <summary>
		/// Filled once by the static constructor; keys are lowercase, matching the ToLower call in
		/// Evaluate.
		/// </summary>
		private static ColumnCollection dpivKeys = null;

		static ExtractFunction()
		{
			dpivKeys = new ColumnCollection();
			dpivKeys.Put("year", 0);
			dpivKeys.Put("month", 1);
			dpivKeys.Put("day", 2);
			dpivKeys.Put("hour", 3);
			dpivKeys.Put("minute", 4);
			dpivKeys.Put("second", 5);
		}

		public ExtractFunction() : base("EXTRACT", 11, 2, 2)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			string dpString;
			// A null or empty date part is an error, while a null date below only yields null.
			if (IsNullValue(args[0]) || Converter.GetValueAsString(args[0],null).Length == 0)
			{
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
			}
			// Lowercasing makes the part name case-insensitive, so "YEAR" and "Year" both map to
			// index 0.
			dpString = Converter.GetValueAsString(args[0],null).ToLower();
			// The date is checked before the part name, so a null or empty date returns null even
			// when the part name is not supported.
			if (IsNullValue(args[1]))
			{
				return null;
			}
			FlexibleDateTime cal;
			if (args[1] is FlexibleDateTime)
			{
				cal = (FlexibleDateTime)args[1];
			}
			else
			{
				string valueString = Converter.GetValueAsString(args[1],null);
				if (valueString == null || valueString.Length == 0)
				{
					return null;
				}
				cal = Converter.GetValueAsMIRORELDateTime(valueString, new FlexibleDateTime());
			}
			int dpIndex = -1;
			if (dpivKeys.ContainsKey(dpString))
			{
				dpIndex = (int)dpivKeys.GetValue(dpString);
			}
			else
			{
				// Any name outside the six keys, e.g. "week", is reported with its lowercased
				// text.
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The parameter '{0}' is not supported!", dpString));
			}
			switch (dpIndex)
			{
				case 0:
					return cal.GetYear();
				case 1:
					return cal.GetMonth();
				case 2:
					return cal.GetDay();
				case 3:
					return cal.GetHour();
				case 4:
					return cal.GetMinute();
				case 5:
					return cal.GetSecond();
				default:
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
			}
		}
	}
}
