/*
 * Implements SYSUTCDATETIME with no arguments, returning the current FlexibleDateTime converted
 * through ToUniversal.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SysUtcDateTimeFunction : ArgumentCheckedFunctionBase
    {
        public SysUtcDateTimeFunction()
            : base("SYSUTCDATETIME", 6, 0, 0)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            return FlexibleDateTime.Now().ToUniversal();
        }
    }
}
