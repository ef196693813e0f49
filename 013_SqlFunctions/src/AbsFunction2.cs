using System;
using System.Data.Common;

namespace SqlFunctions
{
    /// <summary>
    /// ABS function.
    /// </summary>
    class AbsFunction2 : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// The arguments are the name, result type code 8, and a minimum and maximum of 1 argument.
        /// </summary>
        public AbsFunction2(): base("ABS", 8, 1, 1)
        {
        
        }

        /// <summary>
        /// Returns the absolute value of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);

            if (!b)
            {
                obj = null;
            }
            else
            {
                // A null argument already returned above, so the default 0.0 applies only when the
                // conversion falls back to it.
                num = ValueConverter.s(args[0], 0.0);
                obj = Math.Abs(num);
            }
            return obj;
        }
    }

    /// <summary>
    /// ACOS function.
    /// </summary>
    class AcosFunction2 : ArgumentCheckedFunctionBase
    {
        public AcosFunction2(): base("ACOS", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the arc cosine of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null or out of range argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            float num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);

            if (!b)
            {
                obj = null;
            }
            else
            {
                // The default -2 lies outside [-1, 1], so a value that cannot be converted gives
                // null instead of a wrong angle.
                num = ValueConverter.Q(args[0], -2f);
                // Only values between -1 and 1 are valid.
                b = !(-1f > num) && !(num > 1f);

                if (!b)
                {
                    obj = null;
                }
                else
                {
                    obj = Math.Acos(num);
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// ASCII function.
    /// </summary>
    class AsciiFunction2 : ArgumentCheckedFunctionBase
    {
        public AsciiFunction2()
        : base("ASCII", 11, 1, 1)
        {
        }

        /// <summary>
        /// Returns the code of the first character of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the code, 0 for an empty string, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);

            string str;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                // A non-null argument that converts to an empty string gives 0.
                str = ValueConverter.ll(args[0], "\0");
                if (str.Length <= 0)
                {
                    obj = 0;
                }
                else
                {
                    // Returns the UTF-16 code unit, so it can be above 127 for non-ASCII text.
                    obj = (int)str[0];
                }
            }
            return obj;
        }
    }

    /// <summary>
    /// ASIN function.
    /// </summary>
    class AsinFunction2 : ArgumentCheckedFunctionBase
    {
        public AsinFunction2()
        : base("ASIN", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the arc sine of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);

            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                // Arguments outside [-1, 1] give NaN rather than null, unlike ACOS.
                obj = Math.Asin(num);
            }
            return obj;
        }
    }

    /// <summary>
    /// ATAN function.
    /// </summary>
    class AtanFunction2 : ArgumentCheckedFunctionBase
    {
        public AtanFunction2()
        : base("ATAN", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the arc tangent of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                obj = Math.Atan(num);
            }
            return obj;
        }
    }

    /// <summary>
    /// ATAN2 function, evaluated as ATN2.
    /// </summary>
    class Atan2Function2 : ArgumentCheckedFunctionBase
    {
        private Atn2Function _atn2Function;

        /// <summary>
        /// Accepts exactly two arguments and delegates all work, including argument checks, to
        /// ATN2.
        /// </summary>
        public Atan2Function2()
        : base("ATAN2", 8, 2, 2)
        {
            _atn2Function = new Atn2Function();
        }

        /// <summary>
        /// Returns the arc tangent of the two arguments.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result of ATN2 </returns>
        public override object Evaluate(object[] args)
        {
            object Obj = _atn2Function.Evaluate(args);
            return Obj;
        }
    }

    /// <summary>
    /// ATN2 function.
    /// </summary>
    class Atn2Function : ArgumentCheckedFunctionBase
    {
        public Atn2Function()
        : base("ATN2", 8, 2, 2)
        {
        
        }

        /// <summary>
        /// Returns the arc tangent of the quotient of the two arguments.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null if an argument is null </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            double num2;
            object obj;
            bool b;

            b = !IsNullValue(args[0]) && !IsNullValue(args[1]);

            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                num2 = ValueConverter.s(args[1], 0.0);
                // The first argument is y and the second is x, as in Math.Atan2(y, x). For
                // example, (1, 1) gives about 0.785.
                obj = Math.Atan2(num, num2);
            }
            return obj;
        }
    }

    /// <summary>
    /// CEILING function.
    /// </summary>
    class CeilingFunction2 : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// Accepts from 1 to 255 arguments, but only the first is used.
        /// </summary>
        public CeilingFunction2()
        : base("CEILING", 11, 1, 255)
        {
        }

        /// <summary>
        /// Returns the smallest integer not less than the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);

            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                // The result is converted to an int. For example, 2.1 gives 3 and -2.1 gives -2.
                obj = ValueConverter.K((object)Math.Ceiling(num), 0);
            }
            return obj;
        }
    }

    /// <summary>
    /// CHAR function.
    /// </summary>
    class CharFunction2 : ArgumentCheckedFunctionBase
    {
        public CharFunction2()
        : base("CHAR", 16, 1, 1)
        {
        }

        /// <summary>
        /// Returns the character for the code given by the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the character, or null for a null or out of range argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);

            int num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                // The default -1 is out of range, so a value that cannot be converted gives null.
                num = ValueConverter.K(args[0], -1);
                // Only codes between 0 and 255 are valid.
                b = num < 0 || num > 255;

                if (b)
                {
                    obj = null;
                }
                else
	            {
        		    obj = ((char)num).ToString();
	            }
            }
            return obj;
        }
    }

    /// <summary>
    /// CHARINDEX function.
    /// </summary>
    class CharIndexFunction2 : ArgumentCheckedFunctionBase
    {
        public CharIndexFunction2()
        : base("CHARINDEX", 11, 2, 3)
        {
        }

        /// <summary>
        /// A single static searcher is shared by every instance and every call.
        /// </summary>
        private static StringSearcher Searcher = new StringSearcher();

        /// <summary>
        /// Returns the position of the first argument in the second one.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the position, or null if an argument is null </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            string source;
            object obj;
            bool b;

            b = !IsNullValue(args[0]) && !IsNullValue(args[1]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                // With two arguments only the search string is passed; a third argument is passed
                // as a second element in the same array.
                b = args.Length == 2;

                if (b)
                {
                    // The second argument is the text searched and the first is what is searched
                    // for.
                    source = Searcher.aX(ValueConverter.ll(args[1], null), new string[1] { ValueConverter.ll(args[0], null) });

                }
                else
                {
                    source = Searcher.aX(ValueConverter.ll(args[1], null), new string[2] { ValueConverter.ll(args[0], null), ValueConverter.ll(args[2], null) });

                }
                // The searcher returns a string that is converted to an int; -1 is the default if
                // it cannot be converted.
                obj = ValueConverter.K(source, -1);
            }
            return (obj);
        }
    }

    /// <summary>
    /// CHAR_LENGTH function.
    /// </summary>
    class CharLengthFunction : ArgumentCheckedFunctionBase
    {
        public CharLengthFunction()
        : base("CHAR_LENGTH", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the length of a string argument; other values are measured as octets.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the length </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            OctetLengthFunction octetLength;
            object num;

            // Only actual string values are measured in characters; anything else, including null,
            // goes to OCTET_LENGTH.
            bool b = !(args[0] is string);
            if (!b)
            {
                num = ((string)args[0]).Length;
            }
            else
            {
                octetLength = new OctetLengthFunction();
                num = octetLength.Evaluate(args);
            }
            return num;
        }
    }

    /// <summary>
    /// CONCAT function.
    /// </summary>
    class ConcatFunction2 : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// The -1 maximum appears to mean the argument count is unbounded; at least one argument is
        /// required.
        /// </summary>
        public ConcatFunction2()
        : base("CONCAT", 16, 1, -1)
        {
        }

        /// <summary>
        /// Joins all arguments; null arguments are treated as empty strings.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the joined string </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            string[] array = new string[args.Length];
            int num = 0;
            bool b;
            object obj;
            while (true)
            {
                b = num < args.Length;

                if (!b)
                {
                    break;
                }
                object obj2 = args[num];
                // A null argument becomes "", so one null does not make the whole result null.
                array[num] = ValueConverter.ll(obj2, "");

                num++;
            }
            obj = Utilities.JoinValues("", array);
            return obj;
        }
    }

    /// <summary>
    /// CONTAINS function.
    /// </summary>
    class ContainsFunction2 : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// Accepts up to three arguments, but only the first two are used.
        /// </summary>
        public ContainsFunction2()
        : base("CONTAINS", 11, 1, 3)
        {
        }

        /// <summary>
        /// Checks whether the first argument contains the second one.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> 1 if found, 0 if not or for a null first argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            object obj;
            bool b;
            b = !IsNullValue(args[0]);
            if (!b)
            {
                // A null first argument gives the int 0, as when the text is not found.
                obj = 0;
            }
            else
            {
                b = !IsNullValue(args[1]);
                if (!b)
                {

                    // A null search string throws instead of returning a result.
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
                }

                // Uses String.IndexOf(string), which compares with the current culture and is
                // case-sensitive.
                if (ValueConverter.ll(args[0], null).IndexOf(ValueConverter.ll(args[1], null)) < 0)
                {
                    obj = 0;
                }
                else
                {
                    obj = 1;
                }
            }
            return (obj);
        }
    }

    /// <summary>
    /// COS function.
    /// </summary>
    class CosFunction2 : ArgumentCheckedFunctionBase
    {
        public CosFunction2()
        : base("COS", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the cosine of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b = !IsNullValue(args[0]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                obj = Math.Cos(num);
            }
            return obj;
        }
    }

    /// <summary>
    /// COT function.
    /// </summary>
    class CotFunction2 : ArgumentCheckedFunctionBase
    {
        public CotFunction2()
        : base("COT", 8, 1, 1)
        {
        }

        /// <summary>
        /// Returns the cotangent of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the result, or null for a null argument </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            double num;
            object obj;
            bool b;

            b = !IsNullValue(args[0]);
            if (!b)
            {
                obj = null;
            }
            else
            {
                num = ValueConverter.s(args[0], 0.0);
                // Computed as cos/sin. At 0 the sine is 0, so the result is positive infinity
                // rather than null or an error.
                obj = Math.Cos(num) / Math.Sin(num);
            }
            return obj;
        }
    }

    /// <summary>
    /// CURRENT_DATE function.
    /// </summary>
    class CurrentDateFunction2 : ArgumentCheckedFunctionBase
    {
        public CurrentDateFunction2()
        : base("CURRENT_DATE", 5, 0, 0)
        {
        }

        /// <summary>
        /// Returns the current date without time.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the current date </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            // Now is read once, so year, month and day all come from the same instant.
            FlexibleDateTime now = FlexibleDateTime.Now();
            object obj = new FlexibleDateTime(now.Year(), now.Month(), now.Day());
            return obj;
        }
    }

    /// <summary>
    /// CURRENT_TIMESTAMP function.
    /// </summary>
    class CurrentTimestampFunction2 : ArgumentCheckedFunctionBase
    {
        public CurrentTimestampFunction2()
        : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        /// <summary>
        /// Returns the current date and time.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the current timestamp </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            object obj = FlexibleDateTime.Now();
            return obj;
        }
    }

    /// <summary>
    /// DATE function.
    /// </summary>
    class DateFunction : ArgumentCheckedFunctionBase
    {
        public DateFunction()
        : base("DATE", 5, 1, 1)
        {
        }

        /// <summary>
        /// Returns the date part of the argument.
        /// </summary>
        /// <param name="args"> function arguments </param>
        /// <returns> the date without time </returns>
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            FlexibleDateTime date;

            bool b = !(args[0] is FlexibleDateTime);
            if (!b)
            {
                date = (FlexibleDateTime)args[0];
            }
            else
            {
                // Values that cannot be converted fall back to a default FlexibleDateTime, which
                // is then truncated like any other value.
                date = ValueConverter.lJ(args[0], new FlexibleDateTime());
            }
            // Only year, month and day are kept; the time part is dropped.
            date = new FlexibleDateTime(date.Year(), date.Month(), date.Day());
            object obj = date;
            return obj;
        }
    }
}
