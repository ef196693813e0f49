namespace SqlFunctions
{
  /// <summary>
  ///  DAYOFMONTH(date)
  ///  Returns the day of the month for a certain date. The return value is between 1 and 31.
  ///  Arguments:
  ///  date
  ///  Syntax:
  ///  DAYOFMONTH(date)
  ///  Example:
  ///  DAYOFMONTH('1952-03-11') returns 11
  /// </summary>
	internal class DayOfMonthFunction: ArgumentCheckedFunctionBase
	{
	  private DayFunction dayFunction;

	  public DayOfMonthFunction(): base("DAYOFMONTH", 11, 1, 1)
	  {
	    this.dayFunction = new DayFunction();
	  }

	  public override object Evaluate(object[] args)
	  {
	    return this.dayFunction.Evaluate(args);
	  }
	}
}
