namespace SqlFunctions
{
  /// <summary>
  ///  DAY(date)
  ///  Returns the day of the month for a certain date.  The return value is between 1 and 31.
  ///  Arguments:
  ///  date
  ///  Syntax:
  ///  DAY(date)
  ///  Example:
  ///  DAY('1952-03-11') returns 11
  /// </summary>
	internal class DayFunction: ArgumentCheckedFunctionBase
	{
	  public DayFunction(): base("DAY", 11, 1, 1) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    if (IsNullValue(args[0]))
	      return null;

	    FlexibleDateTime rVal = ValueConverter.lJ(args[0], new FlexibleDateTime());
	    return rVal.Day();
	  }
	}
}
