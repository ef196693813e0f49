/*
 * Replaces the middle of a string with copies of one mask character, for MASK, keeping start
 * characters at the front and end characters at the back. A null or empty target or mask gives
 * null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Mask : ScalarFunctionBase
    {
        public Mask() : base("MASK", 16, 2, 4)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var target = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            if (!StringUtil.HasText(target))
            {
                return null;
            }

            var maskChar = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
            if (!StringUtil.HasText(maskChar))
            {
                return null;
            }

            // A mask longer than one character raises a Function error.
            if (maskChar.Length > 1)
            {
                throw ErrorMessages.CreateError("Function",
                    ErrorMessages.FormatMessage("The value for mask_character must be a single character"));
            }

            var start = 0;
            if (args.Length > 2)
            {
                start = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
                if (start < 0)
                {
                    throw ErrorMessages.CreateError("Function",
                        ErrorMessages.FormatMessage("You must provide a positive number for {0} index.", "start"));
                }
            }

            var end = 0;
            if (args.Length > 3)
            {
                end = ScalarFunctionBase.Converter.GetValueAsInt(args[3], 0);
                if (end < 0)
                {
                    throw ErrorMessages.CreateError("Function",
                        ErrorMessages.FormatMessage("You must provide a positive number for {0} index.", "end"));
                }
            }

            // For "123456789" with '*', start 2 and end 3, count is 9 - 3 - 2 = 4 and the result
            // is "12****789". When start and end together leave no character to hide, the target
            // is returned unchanged.
            int count = target.Length - end - start;
            if (count < 1)
            {
                return target;
            }

            var result = new SqlTextBuilder(StringUtil2.SubstringRange(target, 0, start));
            for (var i = 0; i < count; ++i)
            {
                result.Append(maskChar);
            }

            // With end 0 nothing follows the mask run, so everything from start onward is masked.
            if (end > 0)
            {
                result.Append(StringUtil2.SubstringFrom(target, target.Length - end));
            }

            return result.ToString();
        }
    }
}
