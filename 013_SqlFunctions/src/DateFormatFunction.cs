using System;
using System.Data;
using System.Globalization;

namespace SqlFunctions
{
	/// <summary>
    /// DATE_FORMAT(date, format)
	/// Returns the date, formatted according to the specified format string. The following format specifiers can be used: 
    /// %W	Weekday name (Sunday..Saturday) 
    /// %Y	Year, numeric, four digits 
    /// %y	Year, numeric (two digits) 
    /// %a	Abbreviated weekday name (Sun..Sat) 
    /// %d	Day of the month, numeric (00..31) 
    /// %e	Day of the month, numeric (0..31) 
    /// %m	Month, numeric (00..12) 
    /// %c	Month, numeric (0..12) 
    /// %b	Abbreviated month name (Jan..Dec) 
    /// %j	Day of year (001..366) 
    /// %H	Hour (00..23) 
    /// %k	Hour (0..23) 
    /// %h	Hour (01..12) 
    /// %I	Hour (01..12) 
    /// %l	Hour (1..12) 
    /// %i	Minutes, numeric (00..59) 
    /// %r	Time, 12-hour (hh:mm:ss followed by AM or PM) 
    /// %T	Time, 24-hour (hh:mm:ss) 
    /// %S	Seconds (00..59) 
    /// %s	Seconds (00..59) 
    /// %f	Microseconds (000000..999999) 
    /// %p	AM or PM 
    /// %w	Day of the week (0=Sunday..6=Saturday) 
    /// %U	Week (00..53), where Sunday is the first day of the week 
    /// %u	Week (00..53), where Monday is the first day of the week 
    /// %V	Week (01..53), where Sunday is the first day of the week 
    /// %v	Week (01..53), where Monday is the first day of the week 
	/// </summary>
	internal class DateFormatFunction: ArgumentCheckedFunctionBase
	{
	  public DateFormatFunction(): base("DATE_FORMAT", 16, 2, 2) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    if (IsNullValue(args[0]))
		  return null;
	    string str = ValueConverter.ll(args[1], null);
	    if (Utilities.IsNullOrEmpty(str))
	      return null;
	    object dateVal = args[0];
	    FlexibleDateTime date = null;
	    if (dateVal is string)
	    {
	      try
	      {
	        date = FlexibleDateTime.Parse((string) dateVal);
	      }
		  catch (Exception ex)
		  {
	      }
	    }
	    else if (dateVal is FlexibleDateTime)
	      date = (FlexibleDateTime) dateVal;
	    if (date == null)
	      return null;
	    TextBuilder builder = new TextBuilder();
	    bool flag = false;
		for (int index = 0; index < str.Length; ++index)
	    {
	      char ch1 = str[index];
	      if (ch1 == '%' && !flag)
	      {
	        flag = true;
	        continue;
	      }
	      if (!flag)
	      {
	        builder.uS(ch1);
	        continue;
	      }
	      flag = false;
	      switch (ch1)
	      {
	        case 'a':
	          builder.uS(date.Format("ddd"));
	          break;
	        case 'b':
	          builder.uS(date.Format("MMM"));
	          break;
	        case 'c':
	          builder.uS((object) date.Month());
	          break;
	        case 'D':
	          throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[]{"%D"}));
	        case 'd':
	          builder.uS(date.Format("dd"));
	          break;
	        case 'e':
	          builder.uS((object) date.Day());
	          break;
	        case 'f':
	          builder.uS(date.GetDateTime().ToString("ffffff"));
	          break;
	        case 'H':
	          builder.uS(date.Format("HH"));
	          break;
	        case 'h':
	        case 'I':
	          builder.uS(date.Format("hh"));
	          break;
	        case 'i':
	          builder.uS(date.Format("mm"));
	          break;
	        case 'j':
	          builder.uS(string.Format("{0:000}", (object) date.DayOfYear()));
	          break;
	        case 'k':
	          builder.uS((object) date.Hour());
	          break;
	        case 'l':
	          builder.uS(date.GetDateTime().ToString("%h"));
	          break;
	        case 'M':
	          throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[]{"%M"}));
	        case 'm':
	          builder.uS(date.Format("MM"));
	          break;
	        case 'p':
	          if (date.Hour() >= 12)
	            builder.uS("PM");
	          else
	            builder.uS("AM");
	          break;
	        case 'r':
	          builder.uS(date.Format("hh:mm:ss"));
	          if (date.Hour() >= 12)
	            builder.uS(" PM");
	          else
	            builder.uS(" AM");
	          break;
	        case 's':
	        case 'S':
	          builder.uS(date.Format("ss"));
	          break;
	        case 'T':
	          builder.uS(date.Format("HH:mm:ss"));
	          break;
	        case 'U':
	          builder.uS(string.Format("{0:00}", (object) (date.WeekOfYear() - 1)));
	          break;
	        case 'u':
	          builder.uS(string.Format("{0:00}", (object) (DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) - 1)));
	          break;
	        case 'V':
	          builder.uS(string.Format("{0:00}", (object) date.WeekOfYear()));
	          break;
	        case 'v':
	          builder.uS(string.Format("{0:00}", (object) DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
	          break;
	        case 'W':
	          builder.uS(date.Format("dddd"));
	          break;
	        case 'w':
	          builder.uS((object) date.DayOfWeekNumber());
	          break;
	        case 'X':
	          builder.uS(string.Format("{0:0000}", (object) date.WeekOfYear()));
	          break;
	        case 'x':
	          builder.uS(string.Format("{0:0000}", (object) DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.GetDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
	          break;
	        case 'Y':
	          builder.uS(date.Format("yyyy"));
	          break;
	        case 'y':
	          builder.uS(date.Format("yy"));
	          break;
	        case '%':
	          builder.uS("%");
	          break;
	        default:
	          builder.uS(ch1);
	          break;
	      }
	    }
	    return builder.ToString();
	  }
	}
}
