/*
 * Implements DATE_FORMAT, which renders a date according to a format string of %-prefixed
 * specifiers. The first argument is used directly when it is a FlexibleDateTime, or parsed when it
 * is a string. A null argument, a failed parse, any other type, or a null or empty format all give
 * null. The format is scanned once: plain characters are copied, and the character after each
 * unescaped '%' goes through a switch that maps it to a FlexibleDateTime pattern, a getter or a
 * calendar week number. The specifiers %D and %M throw an error.
 */
using System;
using System.Globalization;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class DateFormatFunction : ScalarFunctionBase {
		public DateFormatFunction() : base("DATE_FORMAT", 16, 2, 2) { }

		public override object Evaluate(FunctionEvaluationContext ctxt, object[] args) {
			ValidateArgumentCount(args);
			// A null date returns null before the format argument is looked at.
			if(IsNullValue(args[0]))
				return null;

			// find out what we're formatting
			string format = Converter.GetValueAsString(args[1], null);
			if(!StringUtil.HasValue(format))
				return null;

			// find dt type to format
			object input = args[0];
			FlexibleDateTime dateTime = null;
			if(input is string) {
				try {
					// A parse exception is swallowed, which leaves dateTime null, so the function
					// returns null.
					dateTime = FlexibleDateTime.Parse((string)input);
				} catch(Exception e) {
					// pass
				}
			} else if(input is FlexibleDateTime) {
				dateTime = (FlexibleDateTime)input;
			}

			// if still null, do not proceed
			if(dateTime == null)
				return null;

			StringBuilder sb = new StringBuilder();

			// Set by an unescaped '%' and cleared on the next character, which is then read as a
			// specifier. For 2024-03-05, "%Y-%m" gives "2024-03", and a trailing lone '%' adds
			// nothing.
			bool escaped = false;
			for(int i = 0; i < format.Length; i++) {
				char ch = format[i];
				if(ch == '%' && !escaped) {
					escaped = true;
					continue;
				} else if(!escaped) {
					sb.Append(ch);
					continue;
				} else
					escaped = false;

				switch(ch) {
				case 'a':
					sb.Append(dateTime.Format("ddd"));
					break;
				case 'b':
					sb.Append(dateTime.Format("MMM"));
					break;
				case 'c':
					// %c and %e append the getter result as it is, with no zero padding, so March
					// gives "3".
					sb.Append(dateTime.GetMonth());
					break;
				case 'D':
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%D" }), new object[0]);
				case 'd':
					sb.Append(dateTime.Format("dd"));
					break;
				case 'e':
					sb.Append(dateTime.GetDay());
					break;
				case 'f':
					sb.Append(dateTime.ToDateTime().ToString("ffffff"));
					break;
				case 'H':
					sb.Append(dateTime.Format("HH"));
					break;
				case 'h':
					sb.Append(dateTime.Format("hh"));
					break;
				case 'I':
					sb.Append(dateTime.Format("hh"));
					break;
				case 'i':
					sb.Append(dateTime.Format("mm"));
					break;
				case 'j':
					// Padded to three digits, so day 5 of the year becomes "005".
					sb.Append(string.Format("{0:000}", dateTime.GetDayOfYear()));
					break;
				case 'k':
					sb.Append(dateTime.GetHour());
					break;
				case 'l':
					// The leading % makes .NET read a single-letter custom pattern, giving the
					// 12-hour hour without padding.
					sb.Append(dateTime.ToDateTime().ToString("%h"));
					break;
				case 'M':
					throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%M" }), new object[0]);
				case 'm':
					sb.Append(dateTime.Format("MM"));
					break;
				case 'p':
					// %p and %r choose AM for hours 0 to 11 and PM otherwise.
					if(dateTime.GetHour() < 12)
						sb.Append("AM");
					else
						sb.Append("PM");
					break;
				case 'r':
					sb.Append(dateTime.Format("hh:mm:ss"));
					if(dateTime.GetHour() < 12)
						sb.Append(" AM");
					else
						sb.Append(" PM");
					break;
				case 'S':
					sb.Append(dateTime.Format("ss"));
					break;
				case 's':
					sb.Append(dateTime.Format("ss"));
					break;
				case 'T':
					sb.Append(dateTime.Format("HH:mm:ss"));
					break;
				case 'U':
					// %U is one less than FlexibleDateTime's own week number, padded to two
					// digits.
					sb.Append(string.Format("{0:00}", dateTime.GetWeekOfYear() - 1));
					break;
				case 'u':
					// %u, %v and %x use the current culture's calendar, with weeks starting on
					// Monday and only full weeks counted, so results follow the thread culture; %u
					// subtracts one.
					sb.Append(string.Format("{0:00}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) - 1));
					break;
				case 'V':
					sb.Append(string.Format("{0:00}", dateTime.GetWeekOfYear()));
					break;
				case 'v':
					sb.Append(string.Format("{0:00}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
					break;
				case 'W':
					sb.Append(dateTime.Format("dddd"));
					break;
				case 'w':
					sb.Append(dateTime.GetDayOfWeek());
					break;
				case 'X':
					sb.Append(string.Format("{0:0000}", dateTime.GetWeekOfYear()));
					break;
				case 'x':
					sb.Append(string.Format("{0:0000}", DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateTime.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
					break;
				case 'Y':
					sb.Append(dateTime.Format("yyyy"));
					break;
				case 'y':
					sb.Append(dateTime.Format("yy"));
					break;
				case '%':
					sb.Append("%");
					break;
				// An unknown specifier outputs the character alone and drops the '%', so "%Q"
				// gives "Q"; "%%" gives a single '%' through the case above.
				default:
					sb.Append(ch);
					break;
				}
			}

			return sb.ToString();
		}
	}
}
