/*
 * Evaluates DATENAME by lowercasing the first argument, looking it up in a static alias table
 * built once in the static constructor, and returning the selected part of the date as a string.
 * Numeric parts become text by string concatenation, while month and weekday come from the date's
 * Format with the patterns "MMMM" and "dddd". The table uses DATEADD's numbering plus tzoffset as
 * number 13. That part raises an error, as does any unknown alias.
 */
using System;
using System.Data;
using System.Globalization;

namespace SqlFunctions
{
  /// <summary>
  ///  DATENAME(datepart,date)
  ///  Returns a string which represents the date part given by datepart of the date.
  ///  Arguments:
  ///  datepart
  ///  date
  ///  Syntax:
  ///  DATENAME(datepart,date)
  ///  Example:
  ///  DATENAME(MONTH, getdate())
  /// </summary>
	internal class DateNameFunction: ArgumentCheckedFunctionBase
	{
	  /// <summary>
	  /// Lowercase alias to part number; the switch in Evaluate must use the same numbers.
	  /// </summary>
	  private static PropertyMap datePartMap;

	  public DateNameFunction(): base("DATENAME", 16, 2, 2) {}

	  static DateNameFunction()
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
	    datePartMap.ReplaceValue("tzoffset", (object) 13);
	    datePartMap.ReplaceValue("tz", (object) 13);
	  }

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    // A null or empty date part is rejected before the date is read; the date argument has no
	    // null check of its own, so a null date goes on to the conversion below.
	    if (IsNullValue(args[0]) || ValueConverter.ll(args[0], null).Length <= 0)
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
	    string dateText = ValueConverter.ll(args[1], null);
	    FlexibleDateTime date = ValueConverter.lJ(dateText, new FlexibleDateTime());
	    int intervalType = -1;
	    // The input is lowercased both for the check and for the fetch, because all keys are
	    // stored in lowercase.
	    if (datePartMap.ContainsKey(ValueConverter.ll(args[0], null).ToLower()))
		  intervalType = (int)datePartMap.GetValue((object)ValueConverter.ll(args[0], null).ToLower());
	    switch (intervalType)
	    {
	      case 0:
		    return "" + (object)date.Year();
	      case 1:
		    // Quarter from month by integer division: August gives (8 - 1) / 3 + 1 = 3.
		    return "" + (object)((date.Month() - 1) / 3 + 1);
	      case 2:
		    return date.Format("MMMM");
	      case 3:
		    return "" + (object)date.DayOfYear();
	      case 4:
		    return "" + (object)date.Day();
	      case 5:
		    // Week 1 is the week that contains January 1, and weeks always start on Sunday here;
		    // unlike DATEPART, no argument changes the first day.
		    return "" + (object)new GregorianCalendar().GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
	      case 6:
		    return date.Format("dddd");
	      case 7:
		    return "" + (object)date.Hour();
	      case 8:
		    return "" + (object)date.Minute();
	      case 9:
		    return "" + (object)date.Second();
	      case 10:
		    return "" + (object)date.Millisecond();
	      case 11:
		    return date.Format("");
	      case 12:
		    return date.Format("");
	      case 13:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported."));
	      default:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
		}
	  }
	}
}
