/*
 * Formats a date or a number with the last argument's format string. With three arguments, the
 * middle one is the pattern used to parse a string date first.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FormatFunction : ArgumentCheckedFunctionBase
    {
		public FormatFunction() : base("FORMAT", 16, 2, 3)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			object obj = args[0];
			if (IsNullValue(obj))
			{
				return null;
			}
			string text = null;
			string text2 = null;
			if (args.Length > 2)
			{
				text = ValueConverter.AsString(args[1], null);
				text2 = ValueConverter.AsString(args[2], null);
			}
			else
			{
				text2 = ValueConverter.AsString(args[1], null);
			}
			if (obj is string)
			{
				// If the string does not parse as a date, the exception is ignored and the string
				// is tried as a number below.
				try
				{
					return ((text != null) ? FlexibleDateTime.ParseExact((string)obj, text) : FlexibleDateTime.Parse((string)obj)).Format(text2);
				}
				catch (Exception)
				{
				}
			}
			else if (obj is FlexibleDateTime)
			{
				return (obj as FlexibleDateTime).Format(text2);
			}
			string s = obj.ToString();
			decimal num;
			// Parsing uses the invariant culture with NumberStyles.Any; text that is neither a
			// date nor a number is returned unchanged.
			if (decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out num))
			{
				return num.ToString(text2);
			}
			return obj;
		}
	}
}
