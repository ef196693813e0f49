/*
 * Implements FORMAT, which formats a date or a number with a format string. A string argument is
 * first tried as a date; if that fails, or if the argument is neither a string nor a date, it is
 * tried as a decimal; if that also fails, the value is returned unformatted.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FormatFunction : ScalarFunctionBase
	{
		public FormatFunction() : base("FORMAT", 16, 2, 3)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);
			object attribute = args[0];

			if (IsNullValue(attribute))
			{
				return null;
			}

			string format = null;
			string culture = null;
			// With three arguments the middle one is passed on to ParseExact and the third is the
			// format; with two arguments the second is the format.
			if (args.Length > 2)
			{
				culture = Converter.GetValueAsString(args[1],null);
				format = Converter.GetValueAsString(args[2],null);
			}
			else
			{
				format = Converter.GetValueAsString(args[1],null);
			}

			if (attribute is string)
			{
				try
				{
					FlexibleDateTime cal;
					if (culture!=null)
					{
						cal = (FlexibleDateTime.ParseExact((string)attribute, culture));
					}
					else
					{
						cal = (FlexibleDateTime.Parse((string)attribute));
					}
					return cal.Format(format);
				}
				catch (System.Exception)
				{
				}
			}
			else if (attribute is FlexibleDateTime)
			{
				return (((FlexibleDateTime)attribute).Format(format));
			}
			string str = attribute.ToString();
			decimal decimalValue;
			// Parsing uses NumberStyles.Any and the invariant culture, while
			// decimal.ToString(format) applies the current culture, e.g. 7 with "0.00" gives
			// "7.00".
			if (decimal.TryParse(str,System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,out decimalValue))
			{
				return decimalValue.ToString(format);
			}
			else
			{
				// A value that is neither a date nor numeric is returned unchanged, not as a
				// string.
				return attribute;
			}
		}
	}
}
