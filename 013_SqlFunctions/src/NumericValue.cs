/*
 * Holds a signed decimal number as a digit mantissa scaled by a power of ten, with the sign kept
 * separately. ToDecimalWithScale uses the exponent and GetIntegerLength to cut the digit string to
 * a given number of digits before parsing it as a decimal.
 */
using System;
using System.Text;

namespace SqlFunctions
{
    public class NumericValue
    {
        private int exponent;
		private bool isPositive;
		private BigInteger mantissa;

		public NumericValue(string digits, int exp, bool positive) {

			mantissa = new BigInteger(digits);
			exponent = exp;
			isPositive = positive;
		}

		public int GetExponent() {

			int x = exponent;

			return x;
		}

		/// <summary>
		/// Counts the digit positions the value spans. Mantissa 123 gives 5 with exponent 2, 5 with
		/// exponent -5 (0.00123), and 3 with exponent -1.
		/// </summary>
		public int GetIntegerLength() {

			int digCount = mantissa.ToString().Length;
			if (exponent >= 0) {
				return digCount+exponent;
			}
			if (-exponent > digCount) {
				return -exponent;
			}
			return digCount;
		}

		public bool IsPositive() {

			bool result = isPositive;

			return result;
		}

		public String ToScientificString() {

			StringBuilder sb = new StringBuilder();
			if (!isPositive) {
				sb.Append("-");
			}
			sb.Append(mantissa.ToString());
			if (exponent != 0) {
				if (exponent > 0) {
					sb.Append("E+");
					sb.Append(exponent);
				} else {
					sb.Append("E-");
					sb.Append(-exponent);
				}
			}
			String output = sb.ToString();

			return output;
		}

		public decimal ToDecimalWithScale(int i) {

			decimal d;
			String whole, dec, digits;
			int location;
			// A scale of zero or less gives 0. When the span from GetIntegerLength fits within i,
			// the final branch parses the whole scientific string instead.
			if (i <= 0) {
				d = new decimal(0);
			} else if (GetIntegerLength() > i) {
				digits = mantissa.ToString();
				// location is where the decimal point falls in the digit string. Digits 12345 with
				// exponent -2 give location 3, and i = 4 yields whole 123 and dec 4, parsed as
				// 123.4.
				location = digits.Length+GetExponent();
				if (location <= 0) {
					whole = "0";
					// For a point left of every digit, leading zeros are added: digits 12,
					// exponent -5 and i = 4 give dec 0001, that is 0.0001.
					if (i <= -location) {
						dec = "0";
					} else if (i >= digits.Length+-location) {
						dec = PadZeros(-location)+digits;
					} else {
						dec = PadZeros(-location)+digits.Substring(0,i-(-location));
					}
				} else if (location >= digits.Length) {
					dec = "0";
					if (i <= digits.Length) {
						// Digits past the first i become zeros, so digits 123, exponent 2 and i =
						// 2 give 12000.
						whole = (digits.Length == i?digits:digits.Substring(0,i))+PadZeros(location-i);
					} else if (i >= location) {
						whole = location == digits.Length?digits:digits+PadZeros(location-digits.Length);
					} else {
						whole = digits+PadZeros(location-digits.Length);
					}
				} else {
					if (i <= location) {
						whole = digits.Substring(0,location == i?location:i)+PadZeros(location-i);
						dec = "0";
					} else if (i >= digits.Length) {
						whole = digits.Substring(0,location);
						dec = digits.Substring(location,digits.Length-location);
					} else {
						whole = digits.Substring(0,location);
						dec = digits.Substring(location,i-location);
					}
				}
				d = decimal.Parse((IsPositive() ? "":"-")+whole+"."+dec, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				d = decimal.Parse(ToScientificString(),System.Globalization.NumberStyles.Any);
			}
			return d;
		}

		private String PadZeros(int size) {

			StringBuilder leading = new StringBuilder();

			while (size-- > 0) {
				leading.Append('0');
			}
			String directed = leading.ToString();

			return directed;
		}
    }
}
