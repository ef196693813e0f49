/*
 * Implements SYSDATETIME with no arguments by creating a CurrentTimestampFunction2 and returning
 * whatever its Evaluate gives for the same argument array.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SysDateTimeFunction : ArgumentCheckedFunctionBase
    {
        public SysDateTimeFunction()
            : base("SYSDATETIME", 0x6, 0, 0)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            CurrentTimestampFunction2 function = new CurrentTimestampFunction2();
            object result = function.Evaluate(args);
            return result;
        }
    }
}
