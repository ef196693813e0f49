namespace SqlFunctions
{
  /// <summary>
  ///  DAYOFYEAR(date)
  ///  Returns the day of year for a certain date.
  ///  Arguments:
  ///  date
  ///  Syntax:
  ///  DAYOFYEAR(date)
  ///  Example:
  ///  DAYOFYEAR('1952-03-11') returns 71.
  /// </summary>
	internal class DayOfYearFunction: ArgumentCheckedFunctionBase
	{
	  public DayOfYearFunction(): base("DAYOFYEAR", 11, 1, 1) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    if (IsNullValue(args[0]))
	      return null;

	    FlexibleDateTime rVal = ValueConverter.lJ(args[0], new FlexibleDateTime());
	    return rVal.DayOfYear();
	  }
	}
}
