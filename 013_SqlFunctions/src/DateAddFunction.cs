/*
 * Evaluates DATEADD by lowercasing the first argument and looking it up in a static table of
 * date-part aliases, which gives a unit number from 0 to 12. It then shifts the date by the
 * interval in that unit and returns the date. The table is filled once in the static constructor,
 * and the switch in Evaluate depends on its numbering, so the two must change together. A null
 * interval or date gives null before the date part is checked, while an unknown alias, microsecond
 * or nanosecond raises an error.
 */
using System;
using System.Data;

namespace SqlFunctions
{
	/// <summary>
	///  DATEADD(datepart,n,date)
	///  Returns the date after adding n to date's datepart, where datepart is the name of a predefined enumerator which describes the
	///  part of the date to be considered.
	///  Arguments:
	///  datepart
	///  n
	///  date
	///  Syntax:
	///  DATEADD(datepart,n,date)
	///  Example:
	///  DATEADD(DAY, 2, '2010-05-13') returns '2010-05-15'.
	/// </summary>
	internal class DateAddFunction: ArgumentCheckedFunctionBase
	{
	  /// <summary>
	  /// Maps each lowercase alias to its unit number; several aliases share a number, so "yy",
	  /// "yyyy" and "year" all reach case 0.
	  /// </summary>
	  private static PropertyMap datePartMap;

	  public DateAddFunction(): base("DATEADD", 6, 3, 3) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    // This check runs before the date-part check, so DATEADD(NULL, 1, NULL) returns null
	    // rather than raising the invalid-parameter error.
	    if (IsNullValue(args[1]) || IsNullValue(args[2]))
	      return null;

	    long intervalNum = ValueConverter.U(args[1], 0L);
	    FlexibleDateTime date = ValueConverter.lJ(args[2], new FlexibleDateTime());
	    if (IsNullValue(args[0]))
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), new object[]{GetName()});
	    // Lowercasing here makes the lookup case-insensitive, because every key in the table is
	    // stored in lowercase.
	    string datePart = ValueConverter.ll(args[0], "").ToLower();
	    // Stays -1 for an alias that is not in the table, which sends the switch to the default
	    // branch and its invalid date part error.
	    int intervalType = -1;
	    if (datePartMap.ContainsKey(datePart))
		  intervalType = (int)datePartMap.GetValue((object)datePart);
	    switch (intervalType)
	    {
	      case 0:
		    date.AddYears((int)intervalNum);
		    break;
	      case 1:
		    // A quarter is three months, so DATEADD(q, 2, date) calls AddMonths(6).
		    date.AddMonths((int)intervalNum * 3);
		    break;
	      case 2:
		    date.AddMonths((int)intervalNum);
		    break;
	      case 3:
		    // Day of year, day and weekday (cases 3, 4 and 6) all add plain days.
		    date.AddDays((int)intervalNum);
		    break;
	      case 4:
		    date.AddDays((int)intervalNum);
		    break;
	      case 5:
		    // A week is seven days, so n = -2 moves the date back 14 days.
		    date.AddDays(7 * (int)intervalNum);
		    break;
	      case 6:
		    date.AddDays((int)intervalNum);
		    break;
	      case 7:
		    date.AddHours((int)intervalNum);
		    break;
	      case 8:
		    date.AddMinutes((int)intervalNum);
		    break;
	      case 9:
		    // Seconds and milliseconds pass the full long interval; every other unit casts it to
		    // int first.
		    date.AddSecondsLong(intervalNum);
		    break;
	      case 10:
		    date.AddMillisecondsLong(intervalNum);
		    break;
	      case 11:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported."));
	      case 12:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported."));
	      default:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", new object[]{datePart}));
		}
	    // The Add calls act on date itself and their return values are not read, so this returns
	    // the same instance they changed.
	    return date;
	  }

	  static DateAddFunction()
	  {
	    datePartMap = new PropertyMap();
	    datePartMap.ReplaceValue("year", (object) 0);
	    datePartMap.ReplaceValue("yy", (object) 0);
	    datePartMap.ReplaceValue("yyyy", (object) 0);
	    datePartMap.ReplaceValue("quarter", (object) 1);
	    datePartMap.ReplaceValue("qq", (object) 1);
	    datePartMap.ReplaceValue("q", (object) 1);
	    datePartMap.ReplaceValue("month", (object) 2);
	    datePartMap.ReplaceValue("mm", (object) 2);
	    datePartMap.ReplaceValue("m", (object) 2);
	    datePartMap.ReplaceValue("dayofyear", (object) 3);
	    datePartMap.ReplaceValue("dy", (object) 3);
	    datePartMap.ReplaceValue("y", (object) 3);
	    datePartMap.ReplaceValue("day", (object) 4);
	    datePartMap.ReplaceValue("dd", (object) 4);
	    datePartMap.ReplaceValue("d", (object) 4);
	    datePartMap.ReplaceValue("week", (object) 5);
	    datePartMap.ReplaceValue("wk", (object) 5);
	    datePartMap.ReplaceValue("ww", (object) 5);
	    datePartMap.ReplaceValue("weekday", (object) 6);
	    datePartMap.ReplaceValue("dw", (object) 6);
	    datePartMap.ReplaceValue("hour", (object) 7);
	    datePartMap.ReplaceValue("hh", (object) 7);
	    datePartMap.ReplaceValue("minute", (object) 8);
	    datePartMap.ReplaceValue("mi", (object) 8);
	    datePartMap.ReplaceValue("n", (object) 8);
	    datePartMap.ReplaceValue("second", (object) 9);
	    datePartMap.ReplaceValue("ss", (object) 9);
	    datePartMap.ReplaceValue("s", (object) 9);
	    datePartMap.ReplaceValue("millisecond", (object) 10);
	    datePartMap.ReplaceValue("ms", (object) 10);
	    datePartMap.ReplaceValue("microsecond", (object) 11);
	    datePartMap.ReplaceValue("mcs", (object) 11);
	    datePartMap.ReplaceValue("nanosecond", (object) 12);
	    datePartMap.ReplaceValue("ns", (object) 12);
	  }
	}
}
