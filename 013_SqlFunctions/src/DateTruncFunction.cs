using System.Data;

namespace SqlFunctions
{
	/// <summary>
    /// DATE_TRUNC(date, format)
	/// Returns the date truncated according to the specified format string. The following format specifiers can be used: 
        /// CC, SCC	One hundred years (1901, 2001, 2101). 
        /// SYYYY, YYYY, YEAR, SYEAR, YYY, YY, Y	Four digits (2003). 
        /// Q	Starting month of the calendar quarter (January, April, July, October). 
        /// MONTH, MON, MM, RM	Starting day of the month. 
        /// WW	Starting calendar week day (1996-02-29 maps to 1996-02-26). 
        /// W	Starting week of the month (dates 1-7 => 1, dates 8-14 => 8, dates 15-21=>15, etc.). 
        /// DDD, DD, J	Starting day. 
        /// DAY, DY, D	Starting day of the week (Sunday). 
        /// HH, HH12, HH24	Hour. 
        /// MI	Minutes.
	/// </summary>
	internal class DateTruncFunction: ArgumentCheckedFunctionBase
	{
	  private static PropertyMap formatMap;

	  public DateTruncFunction(): base("DATE_TRUNC", 6, 1, 2) {}

	  static DateTruncFunction()
	  {
	    formatMap = new PropertyMap();
	    formatMap.ReplaceValue("CC", (object) 0);
	    formatMap.ReplaceValue("SCC", (object) 0);
	    formatMap.ReplaceValue("SYYYY", (object) 1);
	    formatMap.ReplaceValue("YYYY", (object) 1);
	    formatMap.ReplaceValue("YEAR", (object) 1);
	    formatMap.ReplaceValue("SYEAR", (object) 1);
	    formatMap.ReplaceValue("YYY", (object) 1);
	    formatMap.ReplaceValue("YY", (object) 1);
	    formatMap.ReplaceValue("Y", (object) 1);
	    formatMap.ReplaceValue("Q", (object) 2);
	    formatMap.ReplaceValue("MONTH", (object) 3);
	    formatMap.ReplaceValue("MON", (object) 3);
	    formatMap.ReplaceValue("MM", (object) 3);
	    formatMap.ReplaceValue("RM", (object) 3);
	    formatMap.ReplaceValue("WW", (object) 6);
	    formatMap.ReplaceValue("W", (object) 7);
	    formatMap.ReplaceValue("DDD", (object) 4);
	    formatMap.ReplaceValue("DD", (object) 4);
	    formatMap.ReplaceValue("J", (object) 4);
	    formatMap.ReplaceValue("DAY", (object) 5);
	    formatMap.ReplaceValue("DY", (object) 5);
	    formatMap.ReplaceValue("D", (object) 5);
	    formatMap.ReplaceValue("HH", (object) 8);
	    formatMap.ReplaceValue("HH12", (object) 8);
	    formatMap.ReplaceValue("HH24", (object) 8);
	    formatMap.ReplaceValue("MI", (object) 9);
	  }

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    FlexibleDateTime date = ValueConverter.lJ(args[0], new FlexibleDateTime());
	    string format = null;
	    if (args.Length > 1)
		  format = ValueConverter.ll(args[1], null);
	    else
	      format = "DD";
	    int intervalType = -1;
	    if (formatMap.ContainsKey(format))
	      intervalType = (int) formatMap.GetValue((object) format);
	    switch (intervalType)
	    {
	      case 0:
	        int year1 = date.Year();
	        if (year1 > 99)
	        {
	          int num = year1 / 100;
	          year1 = num * 100 + 1;
	        }
	        return new FlexibleDateTime(year1, 1, 1, 0, 0, 0);
	      case 1:
	        return new FlexibleDateTime(date.Year(), 1, 1, 0, 0, 0);
	      case 2:
	        int num1 = date.Month();
		    return new FlexibleDateTime(date.Year(), num1 - (num1 - 1) % 3, 1, 0, 0, 0);
	      case 3:
		    return new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
	      case 6:
		    FlexibleDateTime rVal1 = new FlexibleDateTime(date.Year(), 1, 1, 0, 0, 0);
		    date.AddDays(-((date.DayOfWeekNumber() - rVal1.DayOfWeekNumber() + 7) % 7));
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
	      case 7:
		    FlexibleDateTime rVal2 = new FlexibleDateTime(date.Year(), date.Month(), 1, 0, 0, 0);
		    date.AddDays(-((date.DayOfWeekNumber() - rVal2.DayOfWeekNumber() + 7) % 7));
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
	      case 4:
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
	      case 5:
		    date.AddDays(-date.DayOfWeekNumber());
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), 0, 0, 0);
	      case 8:
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), date.Hour(), 0, 0);
	      case 9:
		    return new FlexibleDateTime(date.Year(), date.Month(), date.Day(), date.Hour(), date.Minute(), 0);
	      default:
		    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
		}
	  }
	}
}
