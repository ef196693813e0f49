namespace SqlFunctions
{
  /// <summary>
  ///  DAYOFWEEK(date)
  ///  Returns the day of the week of the specified date. Number with value 1 (Sunday) through 7 (Saturday).
  ///  Arguments:
  ///  date
  ///  Syntax:
  ///  DAYOFWEEK(date)
  ///  Example:
  ///  DAYOFWEEK(getdate())
  /// </summary>
	internal class DayOfWeekFunction: ArgumentCheckedFunctionBase
	{
	  public DayOfWeekFunction(): base("DAYOFWEEK", 11, 1, 1) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    if (IsNullValue(args[0]))
	      return null;

	    FlexibleDateTime rVal = ValueConverter.lJ(args[0], new FlexibleDateTime());
	    return rVal.DayOfWeekNumber() + 1;
	  }
	}
}
