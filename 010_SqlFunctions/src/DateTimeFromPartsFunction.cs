/*
 * Implements DATETIMEFROMPARTS, which converts seven arguments (year, month, day, hour, minutes,
 * seconds, milliseconds) to integers and passes them unchanged to the FlexibleDateTime
 * constructor. Each conversion has its own try block, so a failure is reported with the name of
 * the part that failed.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DateTimeFromPartsFunction : ScalarFunctionBase {
		public DateTimeFromPartsFunction() : base("DATETIMEFROMPARTS", 6, 7, 7) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			// The count is checked first because the arguments are then read by fixed positions 0
			// to 6.
			ValidateArgumentCount(args);

			int year, month, day, hour, minutes, seconds, milliseconds;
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
				milliseconds = Converter.GetValueAsInt(args[6], 0);
			} catch(Exception e) {
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Milliseconds are not a valid value.", new object[0]), new object[0]);
			}


			// No range checks are made in this method, so a value such as month 13 reaches the
			// constructor as given.
			return new FlexibleDateTime(year, month, day, hour, minutes, seconds, milliseconds);
		}
	}
}
