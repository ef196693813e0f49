namespace SqlFunctions
{
/// <summary>
  ///  DATEFROMPARTS(year, month, day)
  ///  Return a DATE value for the specified year, month, and day values. If an invalid value is specified, an error is returned.
  ///  Arguments:
  ///  year:
  ///  Integer expression.
  ///  month:
  ///  Integer expression.
  ///  day:
  ///  Integer expression.
  ///  Example:
  ///  DATEFROMPARTS(2015,9,13) returns '2015-09-13'.
/// </summary>
	internal class DateFromPartsFunction: ArgumentCheckedFunctionBase
	{
	  public DateFromPartsFunction(): base("DATEFROMPARTS", 5, 3, 3) {}

	  public override object Evaluate(object[] args)
	  {
	    ValidateArgs(args);
	    if (IsNullValue(args[0]) || IsNullValue(args[1]) || IsNullValue(args[2]))
	      return null;

	    int year = ValueConverter.K(args[0], 0);
	    int month = ValueConverter.K(args[1], 0);
	    int day = ValueConverter.K(args[2], 0);
	    object result = new FlexibleDateTime(year, month, day);
	    return result;
	  }
	}
}
