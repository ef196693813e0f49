/*
 * Implements a set of scalar SQL functions, from QUOTENAME to TRIM, each as an internal subclass
 * of ScalarFunctionBase. Each constructor passes the base constructor the function's SQL name and
 * three numbers; the last two match the fewest and most arguments its Evaluate reads. Every
 * Evaluate first calls ValidateArgumentCount and then reads its arguments through the shared
 * ScalarFunctionBase.Converter. A null value mostly gives null, though some functions return an
 * empty string, 0 or an error instead, and bad input is reported by throwing what
 * ErrorMessages.CreateError builds. The classes keep no instance fields; TO_DAYS and TRIM hold
 * only static values, and SYSDATETIME delegates to a fresh CurrentTimestampFunction.
 */
using SqlFunctions;
using System;
using System.Timers;
using System.Data.Common;
using System.Security.Cryptography;

namespace SqlFunctions
{
   // START-FUNCTIONS-------------------------------------------------

   // QUOTENAME
   internal class QuoteNameFunction : ScalarFunctionBase
   {
      public QuoteNameFunction()
         : base("QUOTENAME", 16, 1, 2)
      {
      }

      /// <summary>
      /// Returns null for a null value, an empty string or a string longer than 128 characters.
      /// Otherwise it builds the result in a SqlTextBuilder by passing Ym an opening character,
      /// then each input character, then the closing quote.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         // The converted string is fetched up to three times in this test, and a length of 0 or
         // above 128 makes the result null, so a 129-character name yields null rather than a
         // shortened name.
         if (IsNullValue(args[0]) || ScalarFunctionBase.Converter.GetValueAsString(args[0], null).Length == 0 || (ScalarFunctionBase.Converter.GetValueAsString(args[0], null).Length > 128))
            retVal = null;
         else
         {
            String input = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);

            Char cQuote = ']';
            // Only the first character of the second argument counts. A second argument of '"'
            // selects '"' as the quote, while a missing, null or empty one keeps ']'.
            if (args.Length <= 1 || IsNullValue(args[1]) || ScalarFunctionBase.Converter.GetValueAsString(args[1], null).Length == 0)
               cQuote = ']';
            else
               cQuote = ScalarFunctionBase.Converter.GetValueAsString(args[1], null)[0];

            // '[' is folded into ']' so both bracket characters produce the same pair, with '['
            // opening and ']' closing.
            if (cQuote == '[')
               cQuote = ']';

            SqlTextBuilder sb = new SqlTextBuilder();

            // The bracket pair is the only case where the opening and closing characters differ;
            // any other quote character is used at both ends.
            if (cQuote == ']')
               sb.Ym('[');
            else
               sb.Ym(cQuote);

            for (int i = 0; i < input.Length; i++)
            {
               char c = input[i];
               // Only the closing character is passed twice. With ']' as the quote, the input a]b
               // makes Ym receive '[', 'a', ']', ']', 'b' and finally ']'.
               if (c == cQuote)
                  sb.Ym(c).Ym(c);
               else
                  sb.Ym(c);
            }

            sb.Ym(cQuote);
            retVal = sb.ToString();
         }

         return retVal;
      }
   }

   // RADIANS
   internal class RadiansFunction : ScalarFunctionBase
   {
      public RadiansFunction()
         : base("RADIANS", 8, 1, 1)
      {
      }

      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double value = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            // Multiplies by π/180, so 180 yields π and -90 yields -π/2; no range reduction is
            // applied to the double.
            retVal = value * (Math.PI / 180);
         }

         return retVal;
      }
   }

   // RAND
   internal class RandFunction : ScalarFunctionBase
   {
      public RandFunction()
         : base("RAND", 8, 0, 1)
      {
      }

      /// <summary>
      /// With no argument each call seeds from Clock.x(). With one argument, the value converted to
      /// int is the seed. A fresh System.Random is built for every call, so a given seed gives the
      /// same value each time on a given runtime.
      /// </summary>
      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (args.Length == 0)
            retVal = NextRandom();
         else
         {
            int seed = ScalarFunctionBase.Converter.GetValueAsInt(args[0], 0);
            retVal = SeededRandom(seed);
         }

         return retVal;
      }

      /// <summary>
      /// Returns false because the unseeded result depends on Clock.x() at the moment of each call,
      /// so its value cannot be fixed ahead of evaluation.
      /// </summary>
      public override bool IsPreEvaluatable()
      {
         return false;
      }

      #region Privates

      private double NextRandom()
      {
         return SeededRandom(Clock.x());
      }

      /// <summary>
      /// The long seed is cast to int, which in C#'s default unchecked context keeps only the low
      /// 32 bits. The first NextDouble of that generator, in [0, 1), is the result.
      /// </summary>
      private double SeededRandom(long seed)
      {
         Random random = new Random((int)seed);
         return random.NextDouble();
      }

      #endregion
   }

   // REPLACE
   internal class ReplaceFunction : ScalarFunctionBase
   {
      public ReplaceFunction()
         : base("REPLACE", 16, 3, 3)
      {
      }

      /// <summary>
      /// Any null argument gives null. Two further branches depend on StringUtil.Xh. When it holds
      /// for the input, the result is null. When it holds for the pattern, the result is the third
      /// argument's string in place of the input. Only otherwise does StringUtil.os receive the
      /// input, the pattern and the replacement.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]) || IsNullValue(args[1]) || IsNullValue(args[2]))
            retVal = null;
         else
         {
            String input = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            if (StringUtil.Xh(input))
               retVal = null;
            else
            {
               String pattern = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
               if (StringUtil.Xh(pattern))
                  retVal = ScalarFunctionBase.Converter.GetValueAsString(args[2], null);
               else
               {
                  input = StringUtil.os(input, pattern, ScalarFunctionBase.Converter.GetValueAsString(args[2], null));

                  retVal = input;
               }
            }
         }

         return retVal;
      }
   }

   // REPLICATE
   internal class ReplicateFunction : ScalarFunctionBase
   {
      public ReplicateFunction()
         : base("REPLICATE", 16, 2, 2)
      {
      }

      /// <summary>
      /// A null first argument returns an empty string rather than null, while a count below 1
      /// returns null. The string's null check runs first, so REPLICATE(NULL, 0) gives "".
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         if (IsNullValue(args[0]))
            return "";

         int count = 0;
         count = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
         if (count < 1)
            return null;

         SqlTextBuilder sb = new SqlTextBuilder();
         String toBeRepeated = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);

         // Ym receives the same string once per remaining count, so a count of 3 makes three
         // calls; the builder's ToString is the result.
         while (count > 0)
         {
            sb.Ym(toBeRepeated);
            count--;
         }

         return sb.ToString();
      }
   }

   // REVERSE
   internal class ReverseFunction : ScalarFunctionBase
   {
      public ReverseFunction()
         : base("REVERSE", 16, 1, 1)
      {
      }

      /// <summary>
      /// Null input gives null. Otherwise a SqlTextBuilder is constructed from the converted
      /// string, and the result of T() on it is turned into the returned string.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            SqlTextBuilder sb = new SqlTextBuilder(ScalarFunctionBase.Converter.GetValueAsString(args[0], null));
            retVal = sb.T().ToString();
         }

         return retVal;
      }
   }

   // RIGHT
   internal class RightFunction : ScalarFunctionBase
   {
      public RightFunction()
         : base("RIGHT", 16, 2, 2)
      {
      }

      /// <summary>
      /// Either argument being null gives null, and a negative count raises an error rather than
      /// giving an empty string.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]) || IsNullValue(args[1]))
            retVal = null;
         else
         {
            String input = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            int numberOfChars = -1;
            numberOfChars = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
            if (numberOfChars < 0)
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must provide a positive number for the characters to count."));

            // The start bound is clamped at 0. For "hello" and 2 the bounds passed to
            // StringUtil2.U are 3 and 5; for 9 they are 0 and 5; for 0 both are 5.
            retVal = StringUtil2.U(input, Math.Max(0, input.Length - numberOfChars), input.Length);
         }

         return retVal;
      }
   }

   // ROUND
   internal class RoundFunction : ScalarFunctionBase
   {
      public RoundFunction()
         : base("ROUND", 8, 1, 3)
      {
      }

      /// <summary>
      /// Takes an optional number of places (default 0; negative values round to the left of the
      /// point) and an optional third argument. Any nonzero third argument switches from
      /// half-away-from-zero rounding to cutting toward zero.
      /// </summary>
      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            // The string form is read only to count the digits after the decimal point and to spot
            // an exponent form. The numeric value is taken separately below.
            String strArg = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            // An 'E' or 'e' marks exponent notation, where the text after '.' includes the
            // exponent, so its length cannot serve as a count of places.
            int expIdx = strArg.IndexOfAny(new[] { 'E', 'e' });
            int idx = strArg.IndexOf('.');

            int argDecimalPlaces = 0;
            // For a value shown as "12.345", idx is 2 and StringUtil2.d is given index 3. With no
            // '.' the count stays 0, so the first pass calls RoundHalfAwayFromZero on the value,
            // which leaves whole numbers as they are.
            if (idx > -1)
               argDecimalPlaces = StringUtil2.d(strArg, idx + 1).Length;

            double arg0 = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            int decimalPlaces = 0;
            if (args.Length > 1)
               decimalPlaces = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);

            bool shouldTruncate = false;
            if (args.Length > 2)
            {
               int truncateFlag = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
               if (truncateFlag != 0)
               {
                  shouldTruncate = true;
               }
            }

            // The value is first rounded to the number of digits its own text shows after the '.',
            // which clears binary noise such as 2.675 stored as 2.67499..., before the requested
            // rounding runs. Exponent forms skip that pass.
            double result = expIdx > -1 ? arg0 : RoundNonTruncate(argDecimalPlaces, arg0);

            // Worked example: ROUND(1234.5, -2) takes one place from the text, so the first pass
            // keeps 1234.5. The second pass divides by 100, adds 0.5 to 12.345 and floors to 12,
            // then multiplies by 100 to give 1200.
            if (shouldTruncate)
               result = RoundTruncate(decimalPlaces, result);
            else
               result = RoundNonTruncate(decimalPlaces, result);

            retVal = result;
         }

         return retVal;
      }

      /// <summary>
      /// The count of places picks the scale. 0 rounds to a whole number. A positive count scales
      /// up by 10^n, rounds and scales back down. A negative count scales down by 10^|n| and back
      /// up, which moves the rounding to the left of the point.
      /// </summary>
      private double RoundNonTruncate(int argDecimalPlaces, double result)
      {
         double dPow;
         double retVal;
         if (argDecimalPlaces == 0)
            retVal = RoundHalfAwayFromZero(result);
         else if (argDecimalPlaces > 0)
         {
            dPow = Math.Pow(10, (double)argDecimalPlaces);
            retVal = RoundHalfAwayFromZero(result * dPow) / dPow;
         }
         else
         {
            dPow = Math.Pow(10, (double)Math.Abs(argDecimalPlaces));
            retVal = RoundHalfAwayFromZero(result / dPow) * dPow;
         }

         return retVal;
      }
      /// <summary>
      /// Rounds halves away from zero by working on the magnitude: 2.5 becomes floor(3.0) = 3 and
      /// -2.5 becomes -3, where Math.Round's default would give 2 and -2.
      /// </summary>
      private double RoundHalfAwayFromZero(double dArg)
      {
         int sign = dArg < 0 ? -1 : 1;
         dArg = Math.Abs(dArg);
         double retVal = sign * Math.Floor(dArg + 0.5);
         return retVal;
      }
      /// <summary>
      /// Cuts toward zero at the given place by flooring the magnitude and then restoring the sign.
      /// -2.79 with 1 place gives 27.9, floored to 27, so -2.7; 1299 with -2 gives floor(12.99) =
      /// 12, so 1200.
      /// </summary>
      private double RoundTruncate(int decimalPlaces, double result)
      {
         int sign = result < 0 ? -1 : 1;
         result = Math.Abs(result);
         double dPow, retVal;
         if (decimalPlaces == 0)
            retVal = sign * Math.Floor(result);
         else
         {
            if (decimalPlaces > 0)
            {
               dPow = Math.Pow(10, (double)decimalPlaces);
               retVal = sign * Math.Floor(result * dPow) / dPow;
            }
            else
            {
               dPow = Math.Pow(10, (double)Math.Abs(decimalPlaces));
               retVal = sign * Math.Floor(result / dPow) * dPow;
            }
         }

         return retVal;
      }
   }

   // RTRIM
   internal class RTrimFunction : ScalarFunctionBase
   {
      public RTrimFunction()
         : base("RTRIM", 16, 1, 1)
      {
      }

      /// <summary>
      /// Unlike most functions here, a null value is not handled separately: the converted first
      /// argument goes straight to StringUtil.nh, and its result is returned.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         Object retVal = StringUtil.nh(ScalarFunctionBase.Converter.GetValueAsString(args[0], null));
         return retVal;
      }
   }

   // SECOND
   internal class SecondFunction : ScalarFunctionBase
   {
      public SecondFunction()
         : base("SECOND", 11, 1, 1)
      {
      }

      /// <summary>
      /// Null gives null. Otherwise the argument is converted by GetValueAsMIRORELDateTime, with a
      /// new FlexibleDateTime as its second argument, and GetSecond supplies the result.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            FlexibleDateTime arg = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
            retVal = arg.GetSecond();
         }

         return retVal;
      }
   }

   // SIGN
   internal class SignFunction : ScalarFunctionBase
   {
      public SignFunction()
         : base("SIGN", 11, 1, 1)
      {
      }

      /// <summary>
      /// Returns an int rather than a double: 0 for zero, -1 for negatives and 1 otherwise. NaN
      /// fails both the equality test and the less-than test, so it lands in the last branch and
      /// yields 1; -0.0 compares equal to 0 and yields 0.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double number = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 1);
            if (number == 0)
               retVal = 0;
            else if (number < 0)
               retVal = -1;
            else
               retVal = 1;
         }

         return retVal;
      }
   }

   // SIN
   internal class SinFunction : ScalarFunctionBase
   {
      public SinFunction()
         : base("SIN", 8, 1, 1)
      {
      }

      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double value = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            // The argument is taken in radians, as Math.Sin expects, so SIN(RADIANS(90)) gives 1.
            retVal = Math.Sin(value);
         }

         return retVal;
      }
   }

   // SMALLDATETIMEFROMPARTS
   internal class SmallDateTimeFromPartsFunction : ScalarFunctionBase
   {
      public SmallDateTimeFromPartsFunction()
         : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
      {
      }

      /// <summary>
      /// Each of the five parts is converted in its own try block, so a failed conversion reports
      /// which part was bad, and the caught exception is replaced by the function error. Seconds
      /// are always 0 in the built FlexibleDateTime, and no range checks run here before its
      /// constructor.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         int year = 0, month = 0, day = 0, hour = 0, minute = 0;
         try
         {
            year = ScalarFunctionBase.Converter.GetValueAsInt(args[0], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Year is not a valid value."));
         }

         try
         {
            month = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Month is not a valid value."));
         }

         try
         {
            day = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Day is not a valid value."));
         }

         try
         {
            hour = ScalarFunctionBase.Converter.GetValueAsInt(args[3], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Hour is not a valid value."));
         }

         try
         {
            minute = ScalarFunctionBase.Converter.GetValueAsInt(args[4], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Minutes is not a valid value."));
         }

         return new FlexibleDateTime(year, month, day, hour, minute, 0);
      }
   }

   // SOUNDEX
   internal class SoundexFunction : ScalarFunctionBase
   {
      public SoundexFunction()
         : base("SOUNDEX", 16, 1, 1)
      {
      }

      /// <summary>
      /// Builds a four-character code: the first character upper-cased, then digits for later
      /// consonants, then '0' padding.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         // Only a null reference and an empty string are caught here. IsNullValue is not
         // consulted, so every other value goes through conversion.
         if (args[0] == null)
            retVal = "0000";
         else if (args[0] is string && ((string)args[0]).Length == 0)
            retVal = "0000";
         else
         {
            String strToEvaluate = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            strToEvaluate = strToEvaluate.ToUpper();
            String soundEx = "" + strToEvaluate[0];
            // The loop stops as soon as four characters exist, so later letters never matter.
            // Worked example: "Robert" upper-cases to ROBERT. R is kept, O and E match no case, B
            // adds 1, R adds 6 and T adds 3, giving R163.
            for (int i = 1; soundEx.Length < 4 && i < strToEvaluate.Length; i++)
            {
               char c = strToEvaluate[i];
               // Characters that match no case, such as vowels, H, W, Y, digits and spaces, add
               // nothing. A repeated code is added each time it occurs, so BOBBY gives B, 1, 1 and
               // one padding 0: B110.
               switch (c)
               {
                  case 'B':
                  case 'F':
                  case 'P':
                  case 'V':
                     soundEx += '1';
                     break;
                  case 'C':
                  case 'G':
                  case 'J':
                  case 'K':
                  case 'Q':
                  case 'S':
                  case 'X':
                  case 'Z':
                     soundEx += '2';
                     break;
                  case 'D':
                  case 'T':
                     // Adding an int to a string appends its decimal digits in C#, so this appends
                     // '3' just as the char cases append their digits.
                     soundEx += 3;
                     break;
                  case 'L':
                     soundEx += 4;
                     break;
                  case 'M':
                  case 'N':
                     soundEx += 5;
                     break;
                  case 'R':
                     soundEx += 6;
                     break;
               }
            }

            //Pad the end with zeros to ensure a length of 4 
            while (soundEx.Length < 4)
            {
               soundEx += '0';
            }

            retVal = soundEx;
         }

         return retVal;
      }
   }

   // SPACE
   internal class SpaceFunction : ScalarFunctionBase
   {
      public SpaceFunction()
         : base("SPACE", 16, 1, 1)
      {
      }

      /// <summary>
      /// Null gives null. A count of 0 or below skips the loop and gives "", while a count of n
      /// builds n spaces by repeated concatenation, with a new string allocated on each pass.
      /// </summary>
      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         if (IsNullValue(args[0]))
            return null;

         int count = 0;
         count = ScalarFunctionBase.Converter.GetValueAsInt(args[0], 0);

         String retVal = "";
         while (count > 0)
         {
            retVal += " ";
            count--;
         }

         return retVal;
      }
   }

   // SPLIT
   internal class SplitFunction : ScalarFunctionBase
   {
      public SplitFunction()
         : base("SPLIT", 16, 3, 3)
      {
      }

      /// <summary>
      /// Any null argument, or a delimiter for which StringUtil.Xh holds, gives null. Only the
      /// delimiter's first character is passed to StringUtil.KI.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]) || IsNullValue(args[1]) || IsNullValue(args[2]))
            retVal = null;
         else
         {
            String strData = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            String strDelimiter = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
            if (StringUtil.Xh(strDelimiter))
               retVal = null;
            else
            {
               int requestedIndex = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 1);

               String[] arStrEle = StringUtil.KI(strData, strDelimiter[0]);

               // Positive indexes are 1-based and negative ones count back from the end. With
               // three elements, 2 maps to 1, -1 to 2 and -3 to 0, while 0 becomes -1 and 4
               // becomes 3; both of those are out of range and give null.
               if (requestedIndex < 0)
                  requestedIndex += arStrEle.Length;
               else
                  requestedIndex -= 1;  //1-based index

               if (requestedIndex < 0 || requestedIndex >= arStrEle.Length)
                  retVal = null;
               else
                  retVal = arStrEle[requestedIndex];
            }
         }

         return retVal;
      }
   }

   // SQRT
   internal class SqrtFunction : ScalarFunctionBase
   {
      public SqrtFunction()
         : base("SQRT", 8, 1, 1)
      {
      }

      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double value = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            retVal = ToDoubleOrNull(Math.Sqrt(value));
         }

         return retVal;
      }
   }

   // SQUARE
   internal class SquareFunction : ScalarFunctionBase
   {
      public SquareFunction()
         : base("SQUARE", 8, 1, 1)
      {
      }

      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double value = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            retVal = value * value;
         }

         return retVal;
      }
   }

   // STARTSWITH
   internal class StartsWithFunction : ScalarFunctionBase
   {
      public StartsWithFunction()
         : base("STARTSWITH", 11, 2, 2)
      {
      }

      /// <summary>
      /// Returns 1 or 0 and never null; a null on either side gives 0. Both strings are upper-cased
      /// before String.StartsWith, so letter case does not matter, and an empty second argument
      /// gives 1.
      /// </summary>
      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]) || IsNullValue(args[1]))
            retVal = 0;
         else
         {
            String arg0 = ScalarFunctionBase.Converter.GetValueAsString(args[0], "").ToUpper();
            String arg1 = ScalarFunctionBase.Converter.GetValueAsString(args[1], "").ToUpper();

            retVal = arg0.StartsWith(arg1) ? 1 : 0;
         }

         return retVal;
      }
   }

   // STR
   internal class StrFunction : ScalarFunctionBase
   {
      public StrFunction()
         : base("STR", 16, 1, 3)
      {
      }

      /// <summary>
      /// Formats a number as text sized by length (default 10), with decimals fraction digits. With
      /// no third argument, decimals stays -1 and only the integer part is written.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         double argument = 0.0;

         ValidateArgumentCount(args);
         try
         {
            argument = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0.0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must provide a number to convert."));
         }

         int length = 10;
         if (args.Length > 1)
         {
            length = -1;
            length = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
            if (length < 0)
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length."));
         }

         // A length of 0 gives null. This test runs before a minus sign takes its share, so
         // STR(-5, 1) passes it, reaches length 0 after the sign, and returns an empty string.
         if (length == 0)
            return null;

         int decimals = -1;
         if (args.Length > 2)
         {
            decimals = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
            if (decimals < 0)
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must provide a positive number for the decimal parameter."));
            if (decimals > 16)
               decimals = 16;
         }

         String sign = "";
         // The sign is set aside and takes one character from the length budget, so the rest of
         // the method works on the magnitude.
         if (argument < 0)
         {
            sign = "-";
            argument = Math.Abs(argument);
            length--;
         }

         long integerPart = ToLong(Math.Floor(argument));
         string converted = "";
         // When the integer digits do not fit, the result is length asterisks and the sign is
         // dropped: STR(12345, 3) gives "***" and STR(-12345, 3) gives "**".
         if (LongToString(integerPart).Length > length)
         {
            while (length-- > 0)
               converted += "*";

            return converted;
         }

         converted = LongToString(integerPart);
         length -= converted.Length;

         // Worked example, STR(-123.456, 8, 2): the sign leaves 7 characters, "123" leaves 4 and
         // the point leaves 3. precise is min(3, 2) = 2, the fraction rounds to 0.46, and (1.46 *
         // 100) rounds to 146, whose digits after the first give "-123.46".
         if (decimals <= 0)
            return sign + converted;

         // Room of one character or less cannot hold both a point and a digit, so STR(12.5, 3, 1)
         // returns "12".
         if (length <= 1)
            return sign + converted;

         length--;
         converted += ".";
         double fractionPart = argument % 1;

         int precise = Math.Min(length, decimals);
         fractionPart = RoundFraction(precise, fractionPart);
         // Rounding can reach 1.0, as 0.996 does at 2 digits. The carry then moves into the
         // integer part, so 9.996 with decimals 2 becomes "10." followed by "00".
         if (fractionPart >= 1)
         {
            fractionPart -= 1;
            converted = LongToString(integerPart + 1) + ".";
         }

         // Adding 1 before scaling keeps leading zeros: a fraction of 0.05 at 2 digits becomes
         // 105, and dropping the first digit leaves "05" rather than "5".
         return sign + converted + LongToString(ToLong(Math.Round((fractionPart + 1) * Math.Pow(10, precise)))).Substring(1);
      }

      private static long ToLong(double convertNumber)
      {
         // The cast truncates toward zero. Every value passed in here is already floored or
         // rounded and is non-negative.
         long convered = (long)convertNumber;
         return convered;
      }

      private static string LongToString(long convertNumber)
      {
         String convered = "" + convertNumber;
         return convered;
      }

      private static double RoundFraction(int decimals, double fractionPart)
      {
         // Math.Round with a digit count uses the .NET default midpoint rule, which rounds halves
         // to the even digit, unlike ROUND above, which rounds halves away from zero.
         double rounded = Math.Round(fractionPart, decimals);
         return rounded;
      }
   }

   // STRTODATE
   internal class StrToDateFunction : ScalarFunctionBase
   {
      public StrToDateFunction()
         : base("STRTODATE", 6, 2, 2)
      {
      }

      /// <summary>
      /// A null date raises an error rather than giving null. Any exception from
      /// FlexibleDateTime.ParseExact for the given text and format is replaced by that same error,
      /// so callers see one message for both cases.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         if (IsNullValue(args[0]))
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Convert String to Date fail."));

         String strDate = ScalarFunctionBase.Converter.GetValueAsString(args[0], "");
         String formatStr = ScalarFunctionBase.Converter.GetValueAsString(args[1], "");

         object retVal;
         try
         {
            FlexibleDateTime odt = FlexibleDateTime.ParseExact(strDate, formatStr);
            retVal = odt;
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Convert String to Date fail."));
         }

         return retVal;
      }
   }

   // STUFF
   internal class StuffFunction : ScalarFunctionBase
   {
      public StuffFunction()
         : base("STUFF", 16, 4, 4)
      {
      }

      /// <summary>
      /// Joins three pieces: StringUtil2.U of arg0 from 0 to the zero-based start, the fourth
      /// argument's string, and StringUtil2.d of arg0 from start plus length, clamped to the text
      /// length. If GetValueAsString returns null for the fourth argument, C# concatenation treats
      /// it as empty.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            String arg0 = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            String arg3 = ScalarFunctionBase.Converter.GetValueAsString(args[3], null);

            int arg1 = 0;
            try
            {
               arg1 = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0) - 1;
            }
            catch (Exception e)
            {
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must specify an integer for the start position."));
            }

            int arg2 = 0;
            try
            {
               arg2 = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
            }
            catch (Exception e)
            {
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must specify an integer for the length."));
            }

            // A start outside 1 to the text length, or a negative length, gives null. For "abcdef"
            // with start 2 and length 3, arg1 is 1, the bounds passed to U are 0 and 1, and d gets
            // index min(6, 4) = 4; a length of 10 would clamp that index to 6.
            if (arg1 < 0 || arg1 >= arg0.Length || arg2 < 0)
               retVal = null;
            else
               retVal = StringUtil2.U(arg0, 0, arg1) + arg3 + StringUtil2.d(arg0, Math.Min(arg0.Length, arg1 + arg2));
         }

         return retVal;
      }
   }

   // SUBSTRING
   internal class SubstringFunction : ScalarFunctionBase
   {
      public SubstringFunction()
         : base("SUBSTRING", 16, 2, 3)
      {
      }

      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            String input = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
            int start = -1;
            // The 1-based start becomes zero-based. Values below 1 are moved to 0 without
            // shortening the length, so SUBSTRING("hello", 0, 3) uses bounds 0 and 3.
            start = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0) - 1;
            if (start < 0)
               start = 0;

            // A start past the end returns an empty string before the length argument is read or
            // checked.
            if (start >= input.Length)
               return "";

            int length = input.Length - start;
            if (args.Length > 2)
               length = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
            if (length < 0)
               throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length."));

            // The end bound is clamped to the text length, so "hello" from 4 with length 10 passes
            // bounds 3 and 5 to StringUtil2.U.
            retVal = StringUtil2.U(input, start, Math.Min(input.Length, start + length));
         }

         return retVal;
      }
   }

   // SYSDATETIME
   internal class SysDateTimeFunction : ScalarFunctionBase
   {
      public SysDateTimeFunction()
         : base("SYSDATETIME", 6, 0, 0)
      {
      }

      /// <summary>
      /// Delegates to a new CurrentTimestampFunction on each call, passing on the same context and
      /// the empty argument array, and returns its result unchanged.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);

         CurrentTimestampFunction datetimef = new CurrentTimestampFunction();
         object retVal = datetimef.Evaluate(ctx, args);
         return retVal;
      }
   }
   // SYSUTCDATETIME
   internal class SysUtcDateTimeFunction : ScalarFunctionBase
   {
      public SysUtcDateTimeFunction()
         : base("SYSUTCDATETIME", 6, 0, 0)
      {
      }

      /// <summary>
      /// Unlike SYSDATETIME, this does not go through CurrentTimestampFunction; it reads
      /// FlexibleDateTime.Now() directly.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);

         object retVal = FlexibleDateTime.Now().ToUtc();
         return retVal;
      }
   }

   // TAN
   internal class TanFunction : ScalarFunctionBase
   {
      public TanFunction()
         : base("TAN", 8, 1, 1)
      {
      }

      public override Object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, Object[] args)
      {
         ValidateArgumentCount(args);
         object retVal;
         if (IsNullValue(args[0]))
            retVal = null;
         else
         {
            double value = ScalarFunctionBase.Converter.GetValueAsDouble(args[0], 0);
            retVal = ToDoubleOrNull(Math.Tan(value));
         }

         return retVal;
      }
   }

   // TIMEFROMPARTS
   internal class TimeFromPartsFunction : ScalarFunctionBase
   {
      public TimeFromPartsFunction()
         : base("TIMEFROMPARTS", 16, 5, 5)
      {
      }
      /// <summary>
      /// Returns a string, not a time value, after converting five parts with a separate error
      /// message for each. The range checks run only once all five conversions have succeeded, and
      /// the fraction itself is not range-checked.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);

         int hour = 0, minute = 0, second = 0, fractions = 0, precision = 0;

         try
         {
            hour = ScalarFunctionBase.Converter.GetValueAsInt(args[0], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Hour is not a valid value."));
         }

         try
         {
            minute = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Minutes is not a valid value."));
         }

         try
         {
            second = ScalarFunctionBase.Converter.GetValueAsInt(args[2], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Seconds is not a valid value."));
         }

         try
         {
            fractions = ScalarFunctionBase.Converter.GetValueAsInt(args[3], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Fraction is not valid."));
         }

         try
         {
            precision = ScalarFunctionBase.Converter.GetValueAsInt(args[4], 0);
         }
         catch (Exception e)
         {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Precision parameter is not valid."));
         }

         if (hour < 0 || hour > 23)
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Value of hour does not fall into the valid range."));

         if (minute < 0 || minute > 59)
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Value of minute does not fall into the valid range."));

         if (second < 0 || second > 59)
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Value of seconds does not fall into the valid range."));

         if (precision < 0 || precision > 7)
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Value of precision does not fall into the valid range."));

         // The parts are joined without zero padding, so 9, 5 and 3 give "9:5:3".
         string timeStr = "" + hour + ":" + minute + ":" + second;
         String str = "" + fractions;

         // The fraction's decimal digits are fitted to the precision. Fractions 5 with precision 3
         // becomes "500", and 12345 with precision 2 goes through StringUtil2.U with bounds 0 and
         // 2. Precision 0 drops both the fraction and the point.
         if (precision > str.Length)
         {
            int diff = precision - str.Length;
            while (diff-- > 0)
               str += "0";
         }
         else
         {
            if (precision <= 0)
               str = "";
            else
               str = StringUtil2.U(str, 0, precision);
         }

         if (str.Length > 0)
            timeStr += "." + str;

         string result = timeStr;

         return result;
      }
   }

   // TOSTRING
   internal class ToStringFunction : ScalarFunctionBase
   {
      public ToStringFunction()
         : base("TOSTRING", 16, 1, 1)
      {
      }

      /// <summary>
      /// Passes "" as GetValueAsString's second argument; the args test returns "" when there is no
      /// argument list.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         Object result;
         if (args == null || args.Length <= 0)
            result = "";
         else
            result = Converter.GetValueAsString(args[0], "");

         return result;
      }
   }

   // TO_DAYS
   internal class ToDaysFunction : ScalarFunctionBase
   {
      public ToDaysFunction()
         : base("TO_DAYS", 11, 1, 1)
      {
      }

      /// <summary>
      /// Reference point for the day count; Evaluate rejects earlier values.
      /// </summary>
      private static FlexibleDateTime BaseDate = new FlexibleDateTime(1582, 10, 15, 0, 0, 0);
      /// <summary>
      /// Day number added to the value that DifferenceIn returns from BaseDate.
      /// </summary>
      private static int BaseDayNumber = 578101;//add 578101

      /// <summary>
      /// The argument is converted with null as GetValueAsMIRORELDateTime's second argument, and a
      /// null result gives null. The check compares ticks, so BaseDate itself is accepted, and an
      /// earlier value raises an error that carries its ToString text.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         FlexibleDateTime odt = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], null);
         
         object retVal;
         if (odt == null)
            retVal = null;
         else if (odt.GetTicks() >= ToDaysFunction.BaseDate.GetTicks())
            retVal = (int)odt.DifferenceIn(ToDaysFunction.BaseDate, 0) + ToDaysFunction.BaseDayNumber;
         else throw ErrorMessages.CreateError("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", odt.ToString());

         return retVal;
      }
   }

   // TRIM
   internal class TrimFunction : ScalarFunctionBase
   {
      public TrimFunction()
         : base("TRIM", 16, 1, 3)
      {
      }

      /// <summary>
      /// Accepts TRIM(s), TRIM(mode, s) or TRIM(mode, chars, s), where the mode must match LEADING,
      /// TRAILING or BOTH through StringUtil.sx; any other mode raises an error.
      /// </summary>
      public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext ctx, object[] args)
      {
         ValidateArgumentCount(args);
         String inputString = null;
         String charToTrim = " ";
         int mode = BothMode;

         // With two or three arguments the first is the mode keyword and the input string is the
         // second or third argument. A single argument is the input string, trimmed on both sides.
         String trimModeStr = args.Length == 1 ? "BOTH" : ScalarFunctionBase.Converter.GetValueAsString(args[0], null);

         if (StringUtil.sx("LEADING", trimModeStr))
            mode = LeadingMode;
         else if (StringUtil.sx("TRAILING", trimModeStr))
            mode = TrailingMode;
         else if (StringUtil.sx("BOTH", trimModeStr))
            mode = BothMode;
         else
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'."));

         // With two arguments the set of characters to remove stays a single space.
         if (args.Length == 1)
            inputString = ScalarFunctionBase.Converter.GetValueAsString(args[0], null);
         else if (args.Length == 2)
            inputString = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
         else if (args.Length == 3)
         {
            charToTrim = ScalarFunctionBase.Converter.GetValueAsString(args[1], null);
            inputString = ScalarFunctionBase.Converter.GetValueAsString(args[2], null);
         }

         object retVal;
         // When StringUtil.Xh holds for the input, the result is "". A null set of characters
         // falls back to a single space.
         if (StringUtil.Xh(inputString))
            retVal = "";
         else if (mode == LeadingMode)
            retVal = charToTrim == null ? TrimLeading(" ", inputString) : TrimLeading(charToTrim, inputString);
         else if (mode == TrailingMode)
            retVal = charToTrim == null ? TrimTrailing(" ", inputString) : TrimTrailing(charToTrim, inputString);
         else
            retVal = charToTrim == null ? TrimBoth(" ", inputString) : TrimBoth(charToTrim, inputString);

         return retVal;
      }

      /// <summary>
      /// Each character of charToTrim counts on its own, in any order. With "xy" and "xyyxabcyx",
      /// the start stops at 4 on 'a' and the end stops at 7 after removing 'x' and 'y', so
      /// StringUtil2.U gets bounds 4 and 7. An empty charToTrim matches nothing and returns the
      /// input.
      /// </summary>
      private static String TrimBoth(string charToTrim, string inputString)
      {
         char[] arToTrim = charToTrim.ToCharArray();

         int start = 0;
         int end = inputString.Length;
         bool shouldTrim = true;
         // The scan stops at the first character not in the set, or when start meets end; an input
         // made only of set characters ends with start equal to end.
         while (start < end && shouldTrim)
         {
            shouldTrim = false;
            for (int j = 0; j < arToTrim.Length; j++)
            {
               if (inputString[start] == arToTrim[j])
               {
                  shouldTrim = true;
                  start++;
                  break;
               }
            }
         }

         shouldTrim = true;
         // The end > start test keeps the trailing scan from crossing the point the leading scan
         // reached.
         while (end > start && shouldTrim)
         {
            shouldTrim = false;
            for (int j = 0; j < arToTrim.Length; j++)
            {
               if (inputString[end - 1] == arToTrim[j])
               {
                  shouldTrim = true;
                  end--;
                  break;
               }
            }
         }

         // When nothing was removed, the input instance is returned without calling StringUtil2.U.
         String result = (start > 0 || end < inputString.Length) ? StringUtil2.U(inputString, start, end) : inputString;
         return result;
      }

      /// <summary>
      /// Same leading scan as TrimBoth, with end fixed at the input length.
      /// </summary>
      private static String TrimLeading(string charToTrim, string inputString)
      {
         char[] arToTrim = charToTrim.ToCharArray();

         int start = 0;
         int end = inputString.Length;
         bool shouldTrim = true;
         while (start < end && shouldTrim)
         {
            shouldTrim = false;
            for (int j = 0; j < arToTrim.Length; j++)
            {
               if (inputString[start] == arToTrim[j])
               {
                  shouldTrim = true;
                  start++;
                  break;
               }
            }
         }

         String result = (start > 0) ? StringUtil2.U(inputString, start, end) : inputString;
         return result;
      }

      /// <summary>
      /// Same trailing scan as TrimBoth, with start fixed at 0.
      /// </summary>
      private static String TrimTrailing(string charToTrim, string inputString)
      {
         char[] arToTrim = charToTrim.ToCharArray();

         int start = 0;
         int end = inputString.Length;
         bool shouldTrim = true;
         while (end > start && shouldTrim)
         {
            shouldTrim = false;
            for (int j = 0; j < arToTrim.Length; j++)
            {
               if (inputString[end - 1] == arToTrim[j])
               {
                  shouldTrim = true;
                  end--;
                  break;
               }
            }
         }

         String result = end < inputString.Length ? StringUtil2.U(inputString, start, end) : inputString;
         return result;
      }

      /// <summary>
      /// The mode codes are only compared with each other inside Evaluate.
      /// </summary>
      private static int LeadingMode = 0;
      private static int TrailingMode = 1;
      private static int BothMode = 2;
   }
}
