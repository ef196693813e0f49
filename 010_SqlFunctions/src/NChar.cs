/*
 * Returns the one-character string for a UTF-16 code unit number, for NCHAR.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class NChar : ScalarFunctionBase
    {
        public NChar() : base("NCHAR", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            // A null input returns SQL null.
            if (IsNullValue(args[0]))
            {
                return null;
            }

            int i = ScalarFunctionBase.Converter.GetValueAsInt(args[0], -1);
            // Only 0 to 65535 fit in a char. Other numbers, and unreadable input that falls back
            // to -1, give null; 65 gives "A".
            if (i < 0 || i > 65535)
            {
                return null;
            }

            return ((char)i).ToString();
        }
    }
}
