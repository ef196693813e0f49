/*
 * Holds a number as an unsigned digit string, a power-of-ten exponent and a sign, so its value is
 * digits × 10^exponent. FormatNumber writes it in E notation. ToDecimalWithScale converts it to a
 * decimal. When GetIntegerDigitCount exceeds the scale, it builds the integer and fraction parts
 * by hand; otherwise it parses the FormatNumber output.
 */
using System.Text;

namespace MongoDbProvider {
    // Simplified BigDecimal
    public class ScientificNumber {
        private int exponent;
        
        private bool positive;
        
        private BigNumberDigits digits;

        public ScientificNumber(string digits, int exponent, bool positive) {
            this.digits = new BigNumberDigits(digits);
            this.exponent = exponent;
            this.positive = positive;
        }
        
        public int GetExponent() {
            int result = this.exponent;
            return result;
        }
        
        /// <summary>
        /// For digits "123", exponent 2 gives 5, exponent -2 gives 3 and exponent -5 gives 5. A
        /// negative exponent never brings the count below the digit length.
        /// </summary>
        public int GetIntegerDigitCount() {
            int length = this.digits.ToString().Length;
            int count;
            if ((this.exponent >= 0)) {
                count = (length + this.exponent);
            }
            else {
                if ((-this.exponent <= length)) {
                    count = length;
                }
                else {
                    count = -this.exponent;
                }
            }
            return count;
        }

        public bool IsPositive() {
            bool result = this.positive;
            return result;
        }
        
        /// <summary>
        /// For digits "125", exponent -2 and a negative sign, the output is "-125E-2". An exponent
        /// of 0 adds no suffix.
        /// </summary>
        public string FormatNumber() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            string result;
            if ((this.positive == false)) {
                builder.Append("-");
            }
            builder.Append(this.digits.ToString());
            if ((this.exponent != 0)) {
                if ((this.exponent > 0)) {
                    builder.Append("E+");
                    builder.Append(this.exponent);
                }
                else {
                    builder.Append("E-");
                    builder.Append(-this.exponent);
                }
            }
            result = builder.ToString();
            return result;
        }
        
        /// <summary>
        /// A scale of 0 or less yields 0. The manual path keeps the first scale positions, counted
        /// from the leading digit, or from the decimal point when the value is below 1. It pads
        /// with zeros up to the point and truncates rather than rounds. For example, "12345" with
        /// exponent 0 and scale 3 gives 12300, and "12345" with exponent -2 and scale 4 gives
        /// 123.4.
        /// </summary>
        public decimal ToDecimalWithScale(int scale) {
            string integerPart;
            string fractionPart;
            string digitText;
            int pointPosition;
            decimal result;
            if ((scale <= 0)) {
                result = new decimal(0);
            }
            else if ((this.GetIntegerDigitCount() > scale)) {
                digitText = this.digits.ToString();
                // Position of the decimal point counted from the left of digitText. 0 or less
                // means the value is below 1, with -pointPosition zeros after the point.
                pointPosition = (digitText.Length + this.GetExponent());
                if ((pointPosition <= 0)) {
                    integerPart = "0";
                    if ((scale <= -pointPosition)) {
                        fractionPart = "0";
                    }
                    else if ((scale >= (digitText.Length + -pointPosition))) {
                        fractionPart = (this.Zeros((-pointPosition)) + digitText);
                    }
                    else {
                        fractionPart = (this.Zeros((-pointPosition)) + digitText.Substring(0, (scale - -pointPosition)));
                    }
                }
                else if ((pointPosition >= digitText.Length)) {
                    fractionPart = "0";
                    if ((scale <= digitText.Length)) {
                        if ((digitText.Length == scale)) {
                            integerPart = (digitText + this.Zeros((pointPosition - scale)));
                        }
                        else {
                            integerPart = (digitText.Substring(0, scale) + this.Zeros((pointPosition - scale)));
                        }
                    }
                    else if ((scale >= pointPosition)) {
                        if ((pointPosition == digitText.Length)) {
                            integerPart = digitText;
                        }
                        else {
                            integerPart = (digitText + (this.Zeros((pointPosition - digitText.Length)) + ""));
                        }
                    }
                    else {
                        integerPart = (digitText + (this.Zeros((pointPosition - digitText.Length)) + ""));
                    }
                }
                else {
                    if ((scale <= pointPosition)) {
                        int length;
                        if ((pointPosition == scale)) {
                            length = pointPosition;
                        }
                        else {
                            length = scale;
                        }
                        integerPart = (digitText.Substring(0, length) + this.Zeros((pointPosition - length)));
                        fractionPart = "0";
                    }
                    else if ((scale >= digitText.Length)) {
                        integerPart = digitText.Substring(0, pointPosition);
                        fractionPart = digitText.Substring(pointPosition, (digitText.Length - pointPosition));
                    }
                    else {
                        integerPart = digitText.Substring(0, pointPosition);
                        fractionPart = digitText.Substring(pointPosition, (scale - pointPosition));
                    }
                }
                // The sign is added here because both parts come from unsigned digits.
                // InvariantCulture keeps '.' as the separator.
                result = decimal.Parse((((this.IsPositive() ? "" : "-") + integerPart) + ("." + fractionPart)), System.Globalization.CultureInfo.InvariantCulture);
            }
            else {
                // NumberStyles.Any lets the parse accept the leading minus and the E exponent in
                // the FormatNumber output.
                result = decimal.Parse(this.FormatNumber(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
            return result;
        }
        
        /// <summary>
        /// A count of zero or less gives an empty string.
        /// </summary>
        private string Zeros(int count) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (
            ; (count-- > 0); 
            ) {
                builder.Append('0');
            }
            string result;
            result = builder.ToString();
            return result;
        }
    }
}
