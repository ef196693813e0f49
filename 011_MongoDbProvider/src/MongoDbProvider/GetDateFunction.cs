/*
 * Implements GETDATE, GETUTCDATE, GREATEST, HASHBYTES and HEX. The two date functions either
 * delegate to CurrentDateFunction or SystemDateFunction, or convert a given date to UTC. GREATEST
 * picks the largest argument with the comparer supplied by the evaluation context, and in Prepare
 * it predicts a result type code from the arguments' bindings. HASHBYTES hashes string or byte
 * input through StringUtil.ComputeHash, and HEX renders numbers or character codes as uppercase
 * hexadecimal.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal class GetDateFunction : SqlFunctionBase
    {
        public GetDateFunction() : base("GETDATE", 6, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // A new CurrentDateFunction is created on each call and given the same context and
            // arguments; its result is returned as it is.
            CurrentDateFunction function = new CurrentDateFunction();
            object result = function.Evaluate(context, args);
            return result;
        }
    }

    internal class GetUtcDateFunction : SqlFunctionBase
    {
        public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // With no argument, the current time comes from a new SystemDateFunction. With one
            // argument, that value is converted to UTC.
            bool check = args == null || !(args.Length > 0);
            object result;
            if (!check)
            {
                object value = args[0];
                DateTimeValue date = null;
                check = !(value is string);
                if (!check)
                {
                    try
                    {
                        // A string that fails to parse leaves date null, so the call returns null
                        // rather than throwing.
                        date = DateTimeValue.ParseDateTimeString((string)value);
                    }
                    catch (Exception)
                    {
                        // an unparsable string yields null
                    }
                }
                else
                {
                    check = !(value is DateTimeValue);
                    if (!check)
                    {
                        date = (DateTimeValue)value;
                    }
                }

                // An argument of any type other than a string or a DateTimeValue also leaves date
                // null, so the call returns null.
                check = date == null;
                if (!check)
                {
                    result = date.ToUtc();
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                SystemDateFunction function = new SystemDateFunction();
                result = function.Evaluate(context, args);
            }

            return result;
        }
    }

    /**
     * GREATEST(value1, value2 [, valueN)
     *
     * Returns the largest value of the list of expressions.
     * The return type depends on the list of expressions passed to this function.
     * When any value in the list is null, null will be returned.
     *
     * Examples:
     *
     * GREATEST(1,2,3) = 3
     *
     */
    internal class GreatestFunction : SqlFunctionBase
    { // QGreatest
        public GreatestFunction() : base("GREATEST", -99, 1, -1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // A single argument is returned as it is, even when null, without using the comparer.
            bool check = !(args.Length == 1);
            object result;
            if (!check)
            {
                result = args[0];
            }
            else
            {
                object greatest = args[0];
                if (this.IsNull(greatest))
                {
                    return null;
                }

                // The comparer comes from the context, so the ordering follows its rules. The
                // context must not be null on this path.
                IValueComparer comparer = context.GetComparer();
                for (int i = 1; i < args.Length; i++)
                {
                    object value = args[i];
                    // Arguments after the first are checked for null here.
                    check = !this.IsNull(value);
                    if (!check)
                    {
                        return null;
                    }

                    // The current value is replaced only when the comparer reports BIGGER. For
                    // GREATEST(1, 3, 2), 3 replaces 1 but 2 does not replace 3, so the result is
                    // 3.
                    check = !comparer.Compare(value, greatest, ComparisonType.BIGGER);
                    if (!check)
                    {
                        greatest = value;
                    }
                }

                result = greatest;
            }

            return result;
        }

        public override IFunctionArg Prepare(IFunctionArg[] args)
        {
            // Each slot holds the dynamic binding's type when there is one, and otherwise the
            // static one. An argument with neither binding keeps 0, which is outside the numeric
            // set and so sends resolution down the non-numeric branch.
            int[] types = new int[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                bool check = args[i].GetDynamicBinding() == null;
                if (!check)
                {
                    types[i] = args[i].GetDynamicBinding().GetDataType();
                }
                else
                {
                    check = args[i].GetStaticBinding() == null;
                    if (!check)
                    {
                        types[i] = args[i].GetStaticBinding().GetDataType();
                    }
                }
            }

            int dataType = ResolveResultType(types);
            MetaInfo meta = new MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            IFunctionArg result = new FunctionArgument(meta, null);
            return result;
        }

        /// <summary>
        /// When every code is in the numeric set, the first of 7, 8, 15, 12 and 11 found, in that
        /// order, wins; so {11, 8} gives 8. A list holding only 10s, or an empty list, matches none
        /// of them and gets the default 16. Otherwise a list that is all 6, all 5 or all 17 keeps
        /// that code, and any other mix gives 16.
        /// </summary>
        private static int ResolveResultType(int[] types)
        {
            int result = 16;
            bool check = !AreAllNumeric(types);
            if (!check)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 7);
                    if (!check)
                    {
                        return 7;
                    }
                }

                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 8);
                    if (!check)
                    {
                        return 8;
                    }
                }

                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 15);
                    if (!check)
                    {
                        return 15;
                    }
                }

                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 12);
                    if (!check)
                    {
                        return 12;
                    }
                }

                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 11);
                    if (!check)
                    {
                        return 11;
                    }
                }
            }
            else
            {
                check = !AreAllOfType(types, 6);
                if (!check)
                {
                    return 6;
                }

                check = !AreAllOfType(types, 5);
                if (!check)
                {
                    return 5;
                }

                check = !AreAllOfType(types, 17);
                if (!check)
                {
                    return 17;
                }

                for (int i = 0; i < types.Length; i++)
                {
                    check = !(types[i] == 16);
                    if (!check)
                    {
                        return 16;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when every code is one of 12, 7, 15, 8, 11 or 10. An empty array counts as all
        /// numeric.
        /// </summary>
        private static bool AreAllNumeric(int[] types)
        {
            for (int i = 0; i < types.Length; i++)
            {
                int type = types[i];
                bool numeric = type == 12 || type == 7 || type == 15 || type == 8 || type == 11 || type == 10;
                if (!numeric)
                {
                    bool result = false;
                    return result;
                }
            }

            bool all = true;
            return all;
        }

        /// <summary>
        /// True only when every code equals expected, and also true for an empty array.
        /// </summary>
        private static bool AreAllOfType(int[] types, int expected)
        {
            for (int i = 0; i < types.Length; i++)
            {
                int type = types[i];
                bool same = type == expected;
                if (!same)
                {
                    bool result = false;
                    return result;
                }
            }

            bool all = true;
            return all;
        }
    }

    internal class HashBytesFunction : SqlFunctionBase
    {
        public HashBytesFunction() : base("HASHBYTES", 1, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            // A null algorithm or a null input gives null.
            bool check = !this.IsNull(args[0]) && !this.IsNull(args[1]);
            object result;
            if (!check)
            {
                result = null;
            }
            else
            {
                // The algorithm name is matched in lower case, so "MD5" and "md5" select the same
                // hash.
                string algorithm = args[0].ToString().ToLower();
                check = !(args[1] is string) && !(args[1] is byte[]);
                if (!check)
                {
                    byte[] data = null;
                    check = !(args[1] is string);
                    if (!check)
                    {
                        // String input becomes bytes through StringUtil.GetBytes, so the hash
                        // depends on the encoding that method uses.
                        data = StringUtil.GetBytes((string)args[1]);
                    }
                    else
                    {
                        check = !(args[1] is byte[]);
                        if (!check)
                        {
                            data = (byte[])args[1];
                        }
                    }

                    // Four names are recognized and mapped to the algorithm names that
                    // StringUtil.ComputeHash takes. Any other name skips every branch, and the
                    // function returns null instead of raising an error.
                    check = !algorithm.Equals("md5");
                    if (!check)
                    {
                        return StringUtil.ComputeHash("MD5", data);
                    }

                    check = !algorithm.Equals("sha1");
                    if (!check)
                    {
                        return StringUtil.ComputeHash("SHA-1", data);
                    }

                    check = !algorithm.Equals("sha2_256");
                    if (!check)
                    {
                        return StringUtil.ComputeHash("SHA-256", data);
                    }

                    check = !algorithm.Equals("sha2_512");
                    if (!check)
                    {
                        return StringUtil.ComputeHash("SHA-512", data);
                    }
                }
                else
                {
                    // This key is not in the ErrorMessages table, so Localize returns it unchanged
                    // as the message text.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted.", new object[0]));
                }

                result = null;
            }

            return result;
        }
    }

    internal class HexFunction : SqlFunctionBase
    { // QHex
        public HexFunction() : base("HEX", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            CheckArguments(args);
            string hex = "";
            bool check = !this.IsNull(args[0]);
            object result;
            if (!check)
            {
                // A null argument gives the text "null", which the final uppercase step turns into
                // "NULL".
                hex = "null";
            }
            else
            {
                // Only boxed long, int and double values count as numbers here. Other numeric
                // types, such as decimal or short, fail the string test as well and raise the
                // invalid-value error.
                check = !(args[0] is long) && !(args[0] is int) && !(args[0] is double);
                if (!check)
                {
                    long number = SqlFunctionBase.Converter.GetValueAsLong(args[0], 0L);
                    // Convert.ToString with base 16 writes a negative long in its 16-digit two's
                    // complement form, so -1 gives ffffffffffffffff before uppercasing, while 255
                    // gives ff.
                    hex = Convert.ToString(number, 16);
                }
                else
                {
                    check = !(args[0] is string);
                    if (!check)
                    {
                        string text = SqlFunctionBase.Converter.GetValueAsString(args[0], null);
                        for (int i = 0; i < text.Length; i++)
                        {
                            // Each UTF-16 code unit is written in hex with no padding, so 'A' (65)
                            // gives "41" but a newline (10) gives the single digit "A".
                            int code = text[i];
                            hex += string.Format("{0:X}", code);
                        }
                    }
                    else
                    {
                        throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value.", new object[0]));
                    }
                }
            }

            // The uppercasing applies on every path, whether the input was numeric, a string or
            // null.
            result = hex.ToUpper();
            return result;
        }
    }
}
