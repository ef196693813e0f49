/*
 * Implements DATETIME2FROMPARTS, which builds a date-time from eight integer arguments: year to
 * seconds, then a fractional value and its precision. Each argument is converted in its own try
 * block, so a conversion failure reports which part was bad. The fraction is treated as a decimal
 * digit string. It is zero-padded on the left to the precision width, cut to that many digits,
 * scaled to milliseconds and added to the date built from the other parts.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DateTime2FromPartsFunction : ScalarFunctionBase {
		public DateTime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);

			int year, month, day, hour, minutes, seconds, fraction, precision;
			try {
				year = Converter.GetValueAsInt(args[0], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
			}
			try {
				month = Converter.GetValueAsInt(args[1], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
			}
			try {
				day = Converter.GetValueAsInt(args[2], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
			}
			try {
				hour = Converter.GetValueAsInt(args[3], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
			}
			try {
				minutes = Converter.GetValueAsInt(args[4], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
			}
			try {
				seconds = Converter.GetValueAsInt(args[5], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
			}
			try {
				fraction = Converter.GetValueAsInt(args[6], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
			}
			try {
				precision = Converter.GetValueAsInt(args[7], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
			}

			// The date is built to whole seconds here; the fraction is added afterwards.
			FlexibleDateTime dt = new FlexibleDateTime(year, month, day, hour, minutes, seconds);

			// Fraction 5 at precision 3 pads to "005". Fraction 12345 at precision 2 keeps "12". A
			// precision of 0 or less leaves an empty string.
			string ns = "" + fraction;
			while(precision > ns.Length)
				ns = "0" + ns;
			if(precision <= 0)
				ns = "";
			else
				ns = ns.Substring(0, precision);
			// A conversion failure here, including one on the empty string, leaves the value at 0.
			// The value is then scaled: 5 at precision 3 adds 5*1000/1000 = 5 ms, and 12 at
			// precision 2 adds 120 ms.
			long nsn = 0;
			try {
				nsn = Converter.GetValueAsInt(ns, 0);
			} catch(Exception e) {
				// Ignore it, treat it as 0
			}

			// the fraction counts units of 10^-precision seconds
			dt.AddMillisecondsLong((long)(nsn * 1000 / Math.Pow(10, precision)));

			return dt;
		}
	}
}
