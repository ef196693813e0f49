/*
 * Implements SOUNDEX as a code of at most four characters: the first character of the upper-cased
 * string, then one digit for each later letter in the coded groups, padded with '0' to length
 * four. Null and empty strings return "0000". Letters outside the groups, such as vowels, H, W and
 * Y, add nothing, and adjacent letters with the same digit each add that digit.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class SoundexFunction : ArgumentCheckedFunctionBase
    {
        public SoundexFunction()
            : base("SOUNDEX", 0x10, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (args[0] == null)
                return "0000";
            if (args[0] is string && ((string)args[0]).Length == 0)
                return "0000";
            string source = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            source = source.ToUpper();
            // The first character is kept as it is, even if it is not a letter, and the loop
            // starts at index 1.
            string result = ("" + source[0]);
            // The loop stops once four characters are collected: "ROBERT" gives R, then 1 for B, 6
            // for R and 3 for T, which is "R163".
            for (int i = 1; i < source.Length && result.Length < 4; ++i)
            {
                char current = source[i];
                switch (current)
                {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        result += '1';
                        break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        result += '2';
                        break;
                    case 'D':
                    case 'T':
                        result += '3';
                        break;
                    case 'L':
                        result += '4';
                        break;
                    case 'M':
                    case 'N':
                        result += '5';
                        break;
                    case 'R':
                        result += '6';
                        break;
                }
            }
            while (result.Length < 4)
            {
                result += '0';
            }
            return result;
        }
    }
}
