using System;

namespace SqlFunctions
{
  /// <summary>
  ///  DATETIMEFROMPARTS(year, month, day, hour, minute, seconds, milliseconds)
  ///  Return a DATETIME value for the specified year, month, day, hour, minute, seconds and milliseconds values.
  ///  If an invalid value is specified, an error is returned.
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
  ///  milliseconds:
  ///  Integer expression.
  ///  Example:
  ///  DATETIMEFROMPARTS(2005,12,31,23,59,59,13)
  /// </summary>
	internal class DateTimeFromPartsFunction: ArgumentCheckedFunctionBase
	{
	  public DateTimeFromPartsFunction(): base("DATETIMEFROMPARTS", 6, 7, 7) {}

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
	    int milliseconds;
	    try
	    {
	      milliseconds = ValueConverter.K( args[6], 0 );
		}
	    catch (Exception ex)
		{
	      throw ErrorMessages.CreateException( "Function", ErrorMessages.FormatMessage( "Milliseconds are not a valid value." ) );
		}
		object result = new FlexibleDateTime(year, month, day, hour, minute, seconds, milliseconds );
		return result;
	  }
	}
}
