/*
 * Returns the current timestamp by checking for no arguments and then delegating to a new
 * CurrentTimestampFunction2 created on each call.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    class GetDateFunction : ArgumentCheckedFunctionBase
	{
		public GetDateFunction() : base("GETDATE", 6, 0, 0)
        {
        }
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			CurrentTimestampFunction2 currentTimestamp = new CurrentTimestampFunction2();
			object result = currentTimestamp.Evaluate(args);
			return result;
		}
	}
}
