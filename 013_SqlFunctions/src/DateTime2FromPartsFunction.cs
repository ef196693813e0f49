using System;

namespace SqlFunctions
{
  /// <summary>
  ///  DATETIME2FROMPARTS(year, month, day, hour, minute, seconds, fractions, precision)
  ///  Return a DATETIME2 value for the specified year, month, day, hour, and seconds values with the specified fraction and
  ///  precision. If an invalid value is specified, an error is returned.
  ///  Arguments:
  ///  year:
  ///  Integer expression.
  ///  month:
  ///  Integer expression.
  ///  day:
  ///  Integer expression.
  ///  hour:
  ///  Integer expression.
  ///  minute:
  ///  Integer expression.
  ///  seconds:
  ///  Integer expression.
  ///  fractions:
  ///  Integer expression.
  ///  precision:
  ///  Integer expression.
  ///  Example:
  ///  DATETIME2FROMPARTS(2010,12,31,23,59,59,1,2) returns '2010-12-31 23:59:59.01'.
  /// </summary>
	internal class DateTime2FromPartsFunction: ArgumentCheckedFunctionBase
	{
	  public DateTime2FromPartsFunction(): base("DATETIME2FROMPARTS", 6, 8, 8) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    int year;
	    try
	    {
	      year = ValueConverter.K(args[0], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Year is not a valid value."));
	    }
		int month;
	    try
	    {
	      month = ValueConverter.K(args[1], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value."));
		}
	    int day;
	    try
	    {
	      day = ValueConverter.K(args[2], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Day is not a valid value."));
		}
	    int hour;
	    try
	    {
	      hour = ValueConverter.K(args[3], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value."));
		}
	    int minute;
	    try
	    {
	      minute = ValueConverter.K(args[4], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value."));
		}
	    int seconds;
	    try
	    {
	      seconds = ValueConverter.K(args[5], 0);
	    }
	    catch (Exception ex)
	    {
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Seconds is not a valid value."));
		}
	    int fraction;
	    try
	    {
		  fraction = ValueConverter.K(args[6], 0);
		}
	    catch (Exception ex)
		{
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Fraction is not valid."));
		}
	    int precision;
	    try
		{
	      precision = ValueConverter.K(args[7], 0);
		}
	    catch (Exception ex)
		{
	      throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Precision parameter is not valid."));
		}
	    FlexibleDateTime date = new FlexibleDateTime(year, month, day, hour, minute, seconds);
	    string str = "" + (object)fraction;
	    if (precision > str.Length)
	    {
		  for (int len = precision - str.Length; len > 0; --len)
	        str = "0" + str;
		}
	    else if (precision <= 0)
        {
	      str = "";
        }
	    else
	      str = StringSlicer.g(str, 0, precision);
	    long n = 0;
	    try
	    {
	      n = (long) ValueConverter.K(str, 0);
	    }
	    catch (Exception ex)
	    {
	    }
	    // the fraction counts units of 10^-precision seconds
	    date.AddMillisecondsLong((long)(n * 1000 / Math.Pow(10, precision)));
	    object result = date;
	    return result;
	  }
	}
}
