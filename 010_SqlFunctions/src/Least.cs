/*
 * Evaluate computes LEAST by walking the arguments with the context's comparer, and Prepare works
 * out the result type code from the argument bindings. Evaluate keeps a running smallest value and
 * replaces it only when the comparer reports the next argument as smaller, so ties keep the
 * earlier value. ResolveResultType uses AllNumeric and AllOfType to choose between a numeric
 * priority order and same-type checks.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// LEAST over one or more arguments. With two or more arguments, any null makes the result null.
    /// </summary>
    internal class Least : ScalarFunctionBase
    {
        public Least() : base("LEAST", -99, 1, -1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            object a;

            // A single argument is returned as it is, without the null check that the loop
            // applies.
            if (args.Length == 1)
            {
                a = args[0];
            }
            else
            {
                object re, b;
                re = args[0];
                if (base.IsNullValue(re))
                {
                    return null;
                }

                EvdeFen.Sql.IValueComparer vc = null;
                vc = context.GetComparer();

                for(int i = 1; i < args.Length; i++)
                {
                    b = args[i];
                    if (base.IsNullValue(b))
                    {
                        return null;
                    }

                    // Compare(b, re, SMALLER) is true when b is smaller; for arguments 5, 2, 2 the
                    // result is the first 2.
                    if (vc.Compare(b, re, ComparisonType.SMALLER))
                    {
                        re = b;
                    }
                }

                a = re;
            }

            return a;
        }

        /// <summary>
        /// Collects one type code per argument, taking the dynamic binding before the static one.
        /// An argument with neither binding keeps code 0, which AllNumeric treats as non-numeric.
        /// The resolved type goes into the MetaInfo of the returned FunctionArgument.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] arguments)
        {
            var a = new int[arguments.Length];

            for (var i = 0; i < arguments.Length; ++i)
            {
                if (arguments[i].GetDynamicBinding() != null)
                {
                    a[i] = arguments[i].GetDynamicBinding().GetDataType();
                }else if (arguments[i].GetStaticBinding() != null)
                {
                    a[i] = arguments[i].GetStaticBinding().GetDataType();
                }
            }

            var type = ResolveResultType(a);
            var info = new MetaInfo(-1, "", "", "", "", GetName(), GetName(),
                type, 0, 0, 0,
                0, false, false, false, true, true, false, false, null, null
                , null);
            return new FunctionArgument(info, null);
        }

        /// <summary>
        /// When every code is numeric, the first of 7, 8, 15, 12 and 11 found anywhere in the list
        /// wins, in that priority order, so [11, 7] gives 7; a list of only 10 falls through to 16.
        /// Otherwise the result is 6, 5 or 17 only when every entry is that code, and 16 in every
        /// other case. An empty list counts as numeric and returns 16.
        /// </summary>
        private static int ResolveResultType(int[] b)
        {
            var re = 16;
            int elem;
            if (AllNumeric(b))
            {
                foreach(var i in b)
                {
                    elem = i;
                    if (elem == 7)
                    {
                        return 7;
                    }
                }

                foreach (var i in b)
                {
                    elem = i;
                    if (elem == 8)
                    {
                        return 8;
                    }
                }

                foreach (var i in b)
                {
                    elem = i;
                    if (elem == 15)
                    {
                        return 15;
                    }
                }

                foreach (var i in b)
                {
                    elem = i;
                    if (elem == 12)
                    {
                        return 12;
                    }
                }

                foreach (var i in b)
                {
                    elem = i;
                    if (elem == 11)
                    {
                        return 11;
                    }
                }

            }
            else
            {
                if (AllOfType(b, 6))
                {
                    return 6;
                }

                if (AllOfType(b, 5))
                {
                    return 5;
                }

                if (AllOfType(b, 17))
                {
                    return 17;
                }

                foreach (var i in b)
                {
                    elem = i;
                    if (elem == 16)
                    {
                        return 16;
                    }
                }
            }

            return re;
        }

        /// <summary>
        /// Returns true when every code is 12, 7, 15, 8, 11 or 10; an empty array also returns
        /// true.
        /// </summary>
        private static bool AllNumeric(int[] argsType)
        {
            int elem;
            foreach(int i in argsType)
            {
                elem = i;
                if (elem != 12 && elem != 7 && elem != 15 && elem != 8 && elem != 11 &&
                    elem != 10)
                {
                    return false;
                }
            }

            return true;
        }

       /// <summary>
       /// Returns true when every element equals d, including for an empty array.
       /// </summary>
       private static bool AllOfType(int[] c, int d)
        {
            int elem;
            foreach (int i in c)
            {
                elem = i;
                if (elem != d)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
