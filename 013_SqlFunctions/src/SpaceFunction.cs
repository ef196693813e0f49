/*
 * Implements SPACE: a null count yields an empty string; otherwise a string of that many spaces is
 * built one character at a time. Zero or negative counts also give an empty string.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class SpaceFunction : ArgumentCheckedFunctionBase
    {
        public SpaceFunction()
            : base("SPACE", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return "";
            int count;
            count = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[0], 0);
            string result = "";
            while (count > 0)
            {
                result += ' ';
                --count;
            }
            return result;
        }
    }
}
