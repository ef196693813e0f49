/*
 * Returns the UTF-8 byte count of a value's string form, for OCTET_LENGTH; null input gives null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class OctetLength : ScalarFunctionBase
    {
        public OctetLength() : base("OCTET_LENGTH", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            var text = ScalarFunctionBase.Converter.GetValueAsString(args[0], "");
            try
            {
                // Characters outside ASCII take more than one byte: "abc" gives 3 and "é" gives 2.
                return System.Text.Encoding.UTF8.GetByteCount(text);
            }
            catch (Exception)
            {
                // Any encoding failure becomes a Function error naming the argument's runtime
                // type.
                throw ErrorMessages.CreateError("Function",
                    ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.",
                        args[0].GetType().ToString(), "BINARY"));
            }
        }
    }
}
