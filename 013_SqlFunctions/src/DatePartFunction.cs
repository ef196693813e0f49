/*
 * Evaluates DATEPART by looking up the lowercased first argument in a static alias table, built
 * once in the static constructor, and returning the selected part of the date, mostly as a boxed
 * int. An optional third argument sets the first day of the week as a number from 1 to 7. It is
 * checked and shifted before the switch, and the week and weekday cases use the shifted value.
 * Empty date text gives null, while a missing date part, a bad first-day value, tzoffset or an
 * unknown alias raises an error. The table adds ISO week, ISO weekday and ISO year as numbers 14
 * to 16 to DATENAME's numbering.
 */
using System;
using System.Data;
using System.Globalization;

namespace SqlFunctions
{
    /// <summary>
    /// DATEPART(datepart, date)
    /// Returns the numerical part given by datepart of the date.
    /// Arguments:
    /// datepart
    /// date
    /// Syntax:
    /// DATEPART(datepart,date)
    /// Example:
    /// DATEPART(MONTH, '2000-04-09 00:00:00.000') returns 4.
    /// </summary>
	internal class DatePartFunction: ArgumentCheckedFunctionBase
	{
	  private static PropertyMap datePartMap;

	  public DatePartFunction(): base("DATEPART", 11, 2, 3) {}

	  static DatePartFunction()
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
	    datePartMap.ReplaceValue("iso_week", (object) 14);
	    datePartMap.ReplaceValue("isowk", (object) 14);
	    datePartMap.ReplaceValue("isoww", (object) 14);
	    datePartMap.ReplaceValue("isoweek", (object) 14);
	    datePartMap.ReplaceValue("isodow", (object) 15);
	    datePartMap.ReplaceValue("isoyear", (object) 16);
	  }

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    // The date part is checked first, so a null part raises an error even when the date is
	    // empty.
	    if (IsNullValue(args[0]) || ValueConverter.ll(args[0], null).Length <= 0)
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The date part cannot be null."));
	    string dateVal = ValueConverter.ll(args[1], null);
	    // Empty or null date text returns null before the third argument is checked.
	    if (Utilities.IsNullOrEmpty(dateVal))
	      return null;
	    string weekDay = "";
	    string datePart = ValueConverter.ll(args[0], null).ToLower();
	    if (args.Length > 2)
	      weekDay = ValueConverter.ll(args[2], null);

	    FlexibleDateTime date = ValueConverter.lJ(dateVal, new FlexibleDateTime());
	    // Default first day when the third argument is absent or empty; the shift below turns 7
	    // into Sunday.
	    int datefirst = 7;
	    bool flag = false;
	    try
	    {
	      // A non-numeric value makes int.Parse throw, and the catch turns that into the same
	      // range error an out-of-range number gets.
	      if (weekDay != null && weekDay.Length > 0)
	        datefirst = int.Parse(weekDay);
	      if (datefirst >= 1 && datefirst <= 7)
	        flag = true;
	    }
	    catch (Exception ex)
	    {
	      flag = false;
	    }
	    if (!flag)
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The datefirst parameter must be an integer from 1 to 7."));
	    // Moves the value to a scale where 1 is Sunday: 7 becomes 1, 1 becomes 2 and 6 becomes 7.
	    // The week case subtracts 1 to get a DayOfWeek, so an input of 1 means Monday.
	    datefirst = datefirst % 7 + 1;
	    int intervalType = -1;
	    if (datePartMap.ContainsKey(datePart))
	      intervalType = (int)datePartMap.GetValue((object)datePart);
	    switch (intervalType)
	    {
	      case 0:
	        return date.Year();
	      case 1:
	        return (date.Month() - 1) / 3 + 1;
	      case 2:
	        return date.Month();
	      case 3:
	        return date.DayOfYear();
	      case 4:
	        return date.Day();
	      case 5:
	        // Returns a string, unlike most cases; week 1 contains January 1 and weeks start on
	        // the chosen first day.
	        return "" + (object)CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstDay, (DayOfWeek) (datefirst - 1));
	      case 6:
	        // Rotates the day number so the chosen first day counts as 1. With datefirst 2 (an
	        // input of 1), a dayOfWeek of 1 gives 1 - 2 + 8 = 7 and a dayOfWeek of 2 gives 1.
	        int dayOfWeek = date.DayOfWeekNumber() + 1;
	        if (dayOfWeek >= datefirst)
	          return dayOfWeek - datefirst + 1;
	        else
	          return dayOfWeek - datefirst + 8;
	      case 7:
	        return date.Hour();
	      case 8:
	        return date.Minute();
	      case 9:
	        return date.Second();
	      case 10:
	        return date.Millisecond();
	      case 11:
	        return Utilities.ParseIntOrDefault(date.Format(""), 0);
	      case 12:
	        return Utilities.ParseIntOrDefault(date.Format(""), 0);
	      case 13:
	        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("TZoffset is not yet supported."));
	      case 14:
	        // The ISO parts come straight from the date's ISO methods and do not use datefirst.
	        return date.IsoWeekOfYear();
	      case 15:
	        return date.IsoDayOfWeek();
	      case 16:
	        return date.IsoYear();
	      default:
	        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
		}
	  }
	}
}
