/*
 * Evaluates DATEDIFF by looking up the lowercased first argument in a static alias table, built
 * once with the same numbering DATEADD uses. It then asks the end date for its Difference from the
 * start date in the matching unit. A null start or end gives null before the date part is
 * examined. The unit number passed to Difference is a separate selector that does not match the
 * table's numbers, so each case carries its own translation. An unknown alias, microsecond or
 * nanosecond raises an error.
 */
using System;
using System.Data;

namespace SqlFunctions
{
  /// <summary>
  ///  DATEDIFF(datepart,start,end)
  ///  Returns end - start in terms of datepart, where datepart is the name of a predefined enumerator which describes the time part to be considered.
  ///  Arguments:
  ///  datepart
  ///  start
  ///  end
  ///  Syntax:
  ///  DATEDIFF(datepart,start,end)
  ///  Example:
  ///  DATEDIFF(MONTH, '2005-05-17', '2007-03-01') returns 22
  /// </summary>
	internal class DateDiffFunction: ArgumentCheckedFunctionBase
	{
	  /// <summary>
	  /// Lowercase aliases mapped to unit numbers 0 to 12; Evaluate lowercases its input, so the
	  /// lookup ignores case.
	  /// </summary>
	  private static PropertyMap datePartMap;

	  public DateDiffFunction(): base("DATEDIFF", 12, 3, 3) {}

	  static DateDiffFunction()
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

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    // Returning here first means a null date part with a null date yields null instead of the
	    // quoting error below.
	    if (IsNullValue(args[1]) || IsNullValue(args[2]))
	      return null;

	    // This is the start date and date2 is the end date; in the cases below the end date calls
	    // Difference and the start date is its argument.
	    FlexibleDateTime date1 = ValueConverter.lJ(args[1], new FlexibleDateTime(0L));
	    FlexibleDateTime date2 = ValueConverter.lJ(args[2], new FlexibleDateTime(0L));
	    if (IsNullValue(args[0]))
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted."), new object[]{GetName()});
	    string datePart = ValueConverter.ll(args[0], "").ToLower();
	    // Remains -1 for an unrecognized alias, which the switch sends to the default error.
	    int intervalType = -1;
	    if (datePartMap.ContainsKey(datePart))
	      intervalType = (int)datePartMap.GetValue((object)datePart);
	    switch (intervalType)
	    {
	      case 0:
		    // Table number 0 (year) becomes Difference selector 8; quarter passes 7 and month
		    // passes 6.
		    return (object) date2.Difference(date1, 8);
	      case 1:
		    return (object) date2.Difference(date1, 7);
	      case 2:
		    return (object) date2.Difference(date1, 6);
	      case 3:
		    // Day of year, day and weekday all pass selector 0, so all three give the same result.
		    return (object) date2.Difference(date1, 0);
	      case 4:
		    return (object) date2.Difference(date1, 0);
	      case 5:
		    // Week passes 5, and hour, minute, second and millisecond below pass 1, 2, 3 and 4.
		    return (object) date2.Difference(date1, 5);
	      case 6:
		    return (object) date2.Difference(date1, 0);
	      case 7:
		    return (object) date2.Difference(date1, 1);
	      case 8:
		    return (object) date2.Difference(date1, 2);
	      case 9:
		    return (object) date2.Difference(date1, 3);
	      case 10:
		    return (object) date2.Difference(date1, 4);
	      case 11:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Microsecond is not yet supported."));
	      case 12:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Nanosecond is not yet supported."));
	      default:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date part string [{0}],", new object[]{datePart}));
		}
	  }
	}
}
