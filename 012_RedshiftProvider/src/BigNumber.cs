/*
 * Formats an arbitrary-size integer as decimal text. When there is no word array, smallValue is
 * printed directly. Otherwise FormatNumber reads bits as 32-bit words with the most significant
 * word last and converts them into base-10^9 limbs. It then writes nine digits per limb, filling a
 * char array from the right, and adds '-' when smallValue is negative. Sizes that overflow int are
 * reported as FormatException.
 */
using System;
using System.Globalization;

namespace RedshiftProvider
{
    /// <summary>
    /// Class representing arbitrary precision integer.
    /// </summary>
    internal class BigNumber
    {
        public override string ToString()
        {
            return this.FormatNumber(this);
        }

        /// <summary>
        /// Drops at most one high zero word, because only the last element is checked: [5, 0] gives
        /// 1.
        /// </summary>
        internal static int GetSignificantLength(uint[] b)
        {
            int c = b.Length;
            return (b[c - 1] == 0U) ? (c - 1) : c;
        }

        // formats number
        private string FormatNumber(BigNumber b)
        {
            if (b.bits == null)
            {
                string text = b.smallValue.ToString("D", (IFormatProvider)System.Globalization.NumberFormatInfo.CurrentInfo);
                return text;
            }
            else
            {
                int value = BigNumber.GetSignificantLength(b.bits);
                uint[] p;

                try
                {
                    // how many base 10^9 digits we need to hold the value
                    // ~ 9 digits are encoded in 32 bits, + extra to ensure no overflows happen
                    p = new uint[checked(value * 10 / 9 + 2)];
                }
                catch (OverflowException inner)
                {
                    throw new FormatException("Format_TooLarge", inner);
                }

                uint[] array = p;
                int num = 0;
                // Multiply-and-add in base 10^9: each new word shifts every limb up by 2^32 and
                // adds itself in. Example with words [1, 1] (4294967297): the top word creates
                // limb 1. The next word turns that into 4294967297, leaving limb 294967297 and
                // carry 4, so the limbs become [294967297, 4].
                for (int j = value - 1; j >= 0; j--)
                {
                    uint num2 = b.bits[j];
                    for (int k = 0; k < num; k++)
                    {
                        ulong num3 = BigNumber.CombineWords(array[k], num2);
                        array[k] = (uint)(num3 % 1000000000UL);
                        num2 = (uint)(num3 / 1000000000UL);
                    }
                    // A carry left after all limbs is below 2^32, so at most two new limbs are
                    // needed.
                    if (num2 != 0U)
                    {
                        array[num++] = num2 % 1000000000U;
                        num2 /= 1000000000U;
                        if (num2 != 0U)
                        {
                            array[num++] = num2;
                        }
                    }
                }

                char[] c;
                int num4;

                try
                {
                    // Nine chars per limb plus one for a minus sign. The array gets one spare slot
                    // beyond that.
                    num4 = checked(num * 9);
                    if (b.smallValue < 0)
                    {
                        num4 = checked(num4 + 1);
                    }
                    c = new char[checked(num4 + 1)];
                }
                catch (OverflowException inner)
                {
                    throw new FormatException("Format_TooLarge", inner);
                }

                int num6 = num4;
                // Lower limbs always produce exactly nine digits, zero padded, so 5 becomes
                // 000000005.
                for (int l = 0; l < num - 1; l++)
                {
                    uint num5 = array[l];
                    for (int m = 0; m < 9; m++)
                    {
                        c[--num6] = (char)(48U + num5 % 10U);
                        num5 /= 10U;
                    }
                }
                // The top limb is written without leading zeros.
                uint num7 = array[num - 1];
                while (num7 != 0U)
                {
                    c[--num6] = (char)(48U + num7 % 10U);
                    num7 /= 10U;
                }
                if (b.smallValue < 0)
                {
                    char c2 = '-';
                    c[--num6] = c2;
                }

                // The text starts at num6, which skips the unused slots left by the top limb's
                // missing zeros. The limbs [294967297, 4] give "4294967297".
                string text = new string(c, num6, num4 - num6);
                return text;
            }
        }

        /// <summary>
        /// The value itself when no words are present, otherwise its sign.
        /// </summary>
        private int smallValue;
        /// <summary>
        /// Magnitude words, least significant first; null means the value lives in smallValue.
        /// </summary>
        private uint[] bits;

        /// <summary>
        /// b is the high half: (1, 1) gives 4294967297.
        /// </summary>
        public static ulong CombineWords(uint b, uint c)
        {
            ulong d = ((ulong)b << 32 | (ulong)c);
            return d;
        }

    }
}
