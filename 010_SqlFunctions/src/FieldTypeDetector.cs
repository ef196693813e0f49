/*
 * Infers a column's type by taking its sample values one at a time. Each candidate type has a flag
 * seeded from the parser options, and Detect only ever clears those flags, so the result narrows
 * to a type that every value seen so far fits. Detect scans characters for numeric, currency and
 * boolean shapes, then range-checks integers by length and parsing; once no number type is left,
 * it hands the value to DetectDate, which locks a parser shared by all instances. GetTypeName
 * reads the surviving flags in a fixed priority order, and ApplyTypeName sets them from a type
 * name instead.
 */
using System;
using System.Globalization;
using SqlFunctions;

namespace SqlFunctions
{
    internal class FieldTypeDetector
    {
        /// <summary>
        /// The value given to the constructor; Detect does not read it, and it serves only for
        /// equality and hashing.
        /// </summary>
        string source;
        /// <summary>
        /// Taken from the culture named by options.ArgumentPrefix, or from the invariant culture
        /// when that is empty; SetCulture can change them later.
        /// </summary>
        char decimalSeparator;
        char groupSeparator;

        public FieldTypeDetector(string value) : this(value, new ParserOptions()) { }

        /// <summary>
        /// Candidate flags. Detect never turns a false flag back to true, so once a type is ruled
        /// out it stays out until ApplyTypeName resets the set.
        /// </summary>
        bool isBoolean, isCurrency, isTime, isDate, isDateTime, isDouble, isInteger, isLong, isUnknown, allowPercent, trackLength;

        /// <summary>
        /// Longest value seen so far, recorded only when trackLength is set; -1 until then.
        /// </summary>
        int maxLength = -1;

        /// <summary>
        /// Set when date or datetime is a candidate; DetectDate clears it after its first
        /// successful parse, so the leading-number test runs at most once per detector.
        /// </summary>
        bool checkLeadingNumber;

        char minusSign = '-';
        char plusSign = '+';

        char[] dateSeparators = new char[] { '/', '-', ':', ' ', '.' };

        private string cultureName = CultureInfo.InvariantCulture.ToString();

        char percentSign = '%';
        /// <summary>
        /// Formats passed to the shared date parser; when the array is empty, DetectDate falls back
        /// to DateTime.TryParse.
        /// </summary>
        string[] dateFormats = new string[0];

        public FieldTypeDetector(string value, ParserOptions options)
        {
            this.source = value;

            // Each candidate flag is seeded from the option read here, for example isBoolean from
            // TrimValues; a flag left false here rules that type out for every value.
            isBoolean = options.TrimValues;
            isCurrency = options.AllowImplicitMultiply;
            isTime = options.CaseSensitive;
            isDate = options.AllowBinaryLiterals;
            isDateTime = options.AllowUnicodeMinus;
            isDouble = options.AllowScientific;

            isInteger = options.AllowBooleanWords;
            isLong = options.AllowEmptyOperands;
            // isUnknown starts true, so GetTypeName reports unknown until a non-empty value
            // reaches Detect.
            isUnknown = true;

            trackLength = options.AllowOctal;
            allowPercent = options.StrictMode;

            dateFormats = options.Delimiters;

            bool test = !isDate && !isDateTime;
            if (!test)
            {
                checkLeadingNumber = true;
            }
            test = !StringUtil.IsNullOrEmpty(options.ArgumentPrefix);
            if (!test)
            {
                // Convert.ToChar needs a one-character string, so a culture whose separator is
                // longer makes this throw.
                decimalSeparator = System.Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
                groupSeparator = System.Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator);
            }
            else
            {
                this.SetCulture(options.ArgumentPrefix);
            }
        }

        /// <summary>
        /// A null or empty name selects the invariant culture. The name is also kept for
        /// DetectDate, which parses dates with that culture.
        /// </summary>
        public void SetCulture(string name)
        {
            bool test = !StringUtil.IsNullOrEmpty(name);
            if (!test)
            {
                cultureName = CultureInfo.InvariantCulture.ToString();
            }
            else
            {
                cultureName = name;
            }
            decimalSeparator = System.Convert.ToChar(CultureInfo.GetCultureInfo(cultureName).NumberFormat.NumberDecimalSeparator);
            groupSeparator = System.Convert.ToChar(CultureInfo.GetCultureInfo(cultureName).NumberFormat.NumberGroupSeparator);
        }

        /// <summary>
        /// Narrows the candidate flags with one value and returns the resulting type name. A null
        /// or empty value changes nothing and returns the current name, which is unknown before any
        /// non-empty value has been seen.
        /// </summary>
        public string Detect(string value)
        {
            bool hasCurrency, hasDecimal, hasDigit, hasMantissa, hasExponent, hasExponentDigit, hasExponentSign;
            int spaceCount, index;
            char ch;

            int intLength, intValue, longLength;
            long longValue;

            int doubleLength;

            double doubleValue;

            string result;

            bool test = StringUtil.IsNullOrEmpty(value);
            if (!test)
            {
                test = (trackLength && (value.Length > maxLength));
                if (test)
                {
                    maxLength = value.Length;
                }

                isUnknown = false;
                hasCurrency = false;
                hasDecimal = false;
                hasDigit = false;
                hasMantissa = false;
                hasExponent = false;
                hasExponentDigit = false;
                hasExponentSign = false;

                spaceCount = 0;

                // A lone sign clears every flag, including isUnknown, so this value and every
                // later one report string.
                test = value.Equals("+") || value.Equals("-");
                if (test)
                {
                    isInteger = false;
                    isLong = false;
                    isDouble = false;
                    isBoolean = false;
                    isCurrency = false;
                    isTime = false;
                    isDate = false;
                    isDateTime = false;
                    isUnknown = false;
                }

                // A value that matches the time pattern while time is still a candidate settles
                // the type as time and rules out the rest; any other value rules time out for
                // good, so DetectDate always starts with isTime false.
                test = isTime && this.IsTimeValue(value);
                if (test)
                {
                    isTime = true;
                    isBoolean = false;
                    isCurrency = false;
                    isDate = false;
                    isDateTime = false;
                    isDouble = false;
                    isInteger = false;
                    isLong = false;
                    isUnknown = false;
                }
                else
                {
                    isTime = false;
                    // The character scan runs only while a number, boolean or currency type
                    // remains.
                    test = (isInteger || isLong || isDouble || isBoolean || isCurrency);
                    if (test)
                    {
                        for (index = 0; index < value.Length; index++)
                        {
                            ch = value[index];
                            test = ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'));
                            if (test)
                            {
                                test = isBoolean;
                                if (test)
                                {
                                    // Only the first character ever reaches this test, because a
                                    // leading letter either ends the scan or follows a digit that
                                    // has already ruled out boolean. A t, T, f or F survives when
                                    // it stands alone or when StringUtil2.IsEqual matches the
                                    // value to true or false.
                                    test = (ch == 't' || ch == 'T' || ch == 'f' || ch == 'F');
                                    if (test)
                                    {
                                        test = (value.Length > 1 && !StringUtil2.IsEqual(value, "true") && !StringUtil2.IsEqual(value, "false"));
                                        if (test)
                                        {
                                            isBoolean = false;
                                        }
                                    }
                                    else
                                    {
                                        isBoolean = false;
                                    }
                                }
                                // An e or E after a digit opens the exponent once. Setting
                                // hasDecimal as well means a decimal separator after it, as in
                                // 1e5.2, rules out double and currency. Any other letter rules out
                                // every number type and currency and ends the scan.
                                test = (hasMantissa && (ch == 'E' || ch == 'e') && !hasExponent);
                                if (test)
                                {
                                    hasExponent = true;
                                    hasDecimal = true;
                                }
                                else
                                {
                                    isInteger = false;
                                    isLong = false;
                                    isDouble = false;
                                    isCurrency = false;
                                    break;
                                }
                            }
                            else
                            {
                                // Any character that is not a letter rules out boolean.
                                isBoolean = false;
                                test = (isCurrency || isInteger || isLong || isDouble);
                                if (test)
                                {
                                    test = (ch >= '0' && ch <= '9');
                                    if (test)
                                    {
                                        hasDigit = true;

                                        // hasMantissa marks the first digit and hasExponentDigit
                                        // the first digit after the exponent; later digits change
                                        // neither.
                                        test = !hasMantissa && !hasExponent;
                                        if (test)
                                        {
                                            hasMantissa = true;
                                        }
                                        else
                                        {
                                            test = hasExponent && !hasExponentDigit;
                                            if (test)
                                            {
                                                hasExponentDigit = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A decimal separator rules out integer and long; a second
                                        // one also rules out double and currency.
                                        test = (ch == decimalSeparator);
                                        if (test)
                                        {
                                            isInteger = false;
                                            isLong = false;

                                            test = hasDecimal;
                                            if (test)
                                            {
                                                isCurrency = false;
                                                isDouble = false;
                                            }
                                            else
                                            {
                                                hasDecimal = true;
                                            }
                                        }
                                        else
                                        {
                                            // A currency symbol, judged by Unicode category,
                                            // leaves only currency; a second symbol rules that out
                                            // too. Spaces counted before the symbol are reset.
                                            test = (System.Char.GetUnicodeCategory(ch) == UnicodeCategory.CurrencySymbol);
                                            if (test)
                                            {
                                                isInteger = false;
                                                isLong = false;
                                                isDouble = false;

                                                test = hasCurrency;
                                                if (test)
                                                {
                                                    isCurrency = false;
                                                }
                                                else
                                                {
                                                    hasCurrency = true;
                                                    spaceCount = 0;
                                                }
                                            }
                                            else
                                            {
                                                // A sign directly after the exponent and before any
                                                // exponent digit is accepted once, as in 1e-5.
                                                test = ((ch == minusSign || ch == plusSign) && hasExponent && !hasExponentSign && !hasExponentDigit);
                                                if (test)
                                                {
                                                    hasExponentSign = true;
                                                }
                                                else
                                                {
                                                    // Apart from that case, a sign is allowed only as
                                                    // the first character; any other character reaching
                                                    // this point rules out integer and long.
                                                    test = ((ch == minusSign || ch == plusSign) && (index == 0));
                                                    if (!test)
                                                    {
                                                        isInteger = false;
                                                        isLong = false;

                                                        // The group separator keeps double and currency, as
                                                        // in 1,234.5 under the invariant culture; any other
                                                        // character rules out double.
                                                        test = (ch == groupSeparator);
                                                        if (!test)
                                                        {
                                                            isDouble = false;

                                                            test = (ch == ' ');
                                                            if (test)
                                                            {
                                                                spaceCount++;
                                                            }
                                                            // With a currency symbol present, a second space
                                                            // rules out currency. Otherwise the character must
                                                            // be a space or, when allowPercent is set, a percent
                                                            // sign that is the last character and not the first.
                                                            test = (hasCurrency && (spaceCount > 1));
                                                            if (test)
                                                            {
                                                                isCurrency = false;
                                                            }
                                                            else
                                                            {
                                                                test = ((ch == ' ') || (ch == percentSign && allowPercent && (index != 0 && index == (value.Length - 1))));
                                                                if (!test)
                                                                {
                                                                    isCurrency = false;
                                                                }
                                                            }

                                                            // Without a currency symbol, more than one space by
                                                            // the last character also rules out currency.
                                                            test = ((!hasCurrency) && (spaceCount > 1) && index == (value.Length - 1));
                                                            if (test)
                                                            {
                                                                isCurrency = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // A character past index 11 rules out integer. This check runs
                                    // only for characters that are not letters while a number or
                                    // currency type remains.
                                    test = (index > 11);
                                    if (test)
                                    {
                                        isInteger = false;
                                    }
                                    else
                                    {
                                        test = (index > 20);
                                        if (test)
                                        {
                                            isLong = false;
                                        }
                                        else
                                        {
                                            test = (index > 309);
                                            if (test)
                                            {
                                                isDouble = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // An exponent with no digit after it, as in 12e or 12e+, rules out the number
                    // types and currency.
                    test = (isInteger || isLong || isDouble || isCurrency) && hasMantissa && hasExponent;
                    if (test)
                    {
                        test = hasExponentDigit;
                        if (!test)
                        {
                            isInteger = false;
                            isLong = false;
                            isDouble = false;
                            isCurrency = false;
                        }
                    }

                    // A value with no digit at all, such as $ or ., cannot be a number or
                    // currency.
                    test = hasDigit;
                    if (!test)
                    {
                        isInteger = false;
                        isDouble = false;
                        isLong = false;
                        isCurrency = false;
                    }

                    test = isInteger;
                    if (test)
                    {
                        // Values shorter than 10 characters (11 with a leading minus) keep integer
                        // and longer ones lose it; only at exactly that length does Int32.TryParse
                        // decide. For example, 2147483648 fails there and is then judged as long.
                        intLength = (value[0] == minusSign ? 11 : 10);
                        test = (value.Length == intLength);
                        if (test)
                        {
                            isInteger = Int32.TryParse(value, out intValue);
                        }
                        else
                        {
                            test = (value.Length > intLength);
                            if (test)
                            {
                                isInteger = false;
                            }
                        }
                    }

                    test = isInteger;
                    if (!test)
                    {
                        test = isLong;
                        if (test)
                        {
                            // Same length rule for Int64: 19 characters, or 20 with a leading
                            // minus.
                            longLength = (value[0] == minusSign ? 20 : 19);
                            test = (value.Length == longLength);
                            if (test)
                            {
                                isLong = Int64.TryParse(value, out longValue);
                            }
                            else
                            {
                                test = (value.Length > longLength);
                                if (test)
                                {
                                    isLong = false;
                                }
                            }
                        }

                        test = isLong;
                        if (!test)
                        {
                            test = isDouble;
                            if (test)
                            {
                                // Double.TryParse runs only at 308 characters or more (309 with a
                                // leading minus); shorter values keep whatever the scan left.
                                doubleLength = (value[0] == minusSign ? 309 : 308);
                                test = (value.Length >= doubleLength);
                                if (test)
                                {
                                    isDouble = Double.TryParse(value, out doubleValue);
                                }
                            }
                            else
                            {
                                // This step is reached only after integer, long and double are all
                                // ruled out. If boolean or currency is still possible, the date
                                // and time types are dropped; otherwise DetectDate decides them.
                                test = (isBoolean || isCurrency);
                                if (test)
                                {
                                    isTime = false;
                                    isDate = false;
                                    isDateTime = false;
                                }
                                else
                                {
                                    test = (isTime || isDate || isDateTime);
                                    if (test)
                                    {
                                        this.DetectDate(value, dateFormats);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            result = this.GetTypeName();
            return result;
        }

        bool IsTimeValue(string value)
        {
            bool matched = timePattern.IsMatch(value);
            return matched;
        }

        /// <summary>
        /// Settles date, datetime and time for a value that no number type accepted. The static
        /// parser is locked, so detectors on other threads wait here.
        /// </summary>
        void DetectDate(string value, string[] formats)
        {
            FlexibleDateTime parsed;
            CultureInfo culture;
            DateTime dateValue;
            bool test;

            lock (FieldTypeDetector.dateParser)
            {
                test = (formats.Length > 0);
                if (test)
                {
                    // Formats are tried in order, and the first one that parses without throwing
                    // decides; any exception, including one raised while reading the parse result,
                    // moves on to the next format.
                    foreach (string format in formats)
                    {
                        try
                        {
                            parsed = null;
                            culture = !StringUtil.IsNullOrEmpty(cultureName) ? CultureInfo.GetCultureInfo(cultureName) : CultureInfo.InvariantCulture;
                            parsed = FieldTypeDetector.dateParser.ParseWithOptions(value, format, false, true, true, culture, true);
                            test = checkLeadingNumber;
                            if (test)
                            {
                                // If the text before a comma that is not the first character is
                                // accepted by StringUtil.IsNumeric, as with 12 in 12,5, date and
                                // datetime are ruled out; this runs only for the first value that
                                // parses.
                                test = (value.IndexOf(',') > 0 && StringUtil.IsNumeric(value.Substring(0, value.IndexOf(','))));
                                if (test)
                                {
                                    isDate = false;
                                    isDateTime = false;
                                }
                                checkLeadingNumber = false;
                            }

                            // A parsed time of exactly midnight keeps date; any other hour, minute
                            // or second rules date out and leaves datetime if it is still a
                            // candidate.
                            test = ((parsed.GetHour() == 0) && (parsed.GetMinute() == 0) && (parsed.GetSecond() == 0));
                            if (test)
                            {
                            }
                            else
                            {
                                isDate = false;
                            }
                            return;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Without formats, DateTime.TryParse with the detector's culture decides,
                    // treating values that carry no offset as local time.
                    culture = !StringUtil.IsNullOrEmpty(cultureName) ? CultureInfo.GetCultureInfo(cultureName) : CultureInfo.InvariantCulture;
                    test = System.DateTime.TryParse(value, culture, DateTimeStyles.AssumeLocal, out dateValue);
                    if (test)
                    {
                        test = (dateValue.Hour != 0 || dateValue.Minute != 0 || dateValue.Second != 0);
                        if (test)
                        {
                            isDate = false;
                        }

                        test = checkLeadingNumber;
                        if (test)
                        {
                            test = (value.IndexOf(',') > 0 && StringUtil.IsNumeric(value.Substring(0, value.IndexOf(','))));
                            if (test)
                            {
                                isDate = false;
                                isDateTime = false;
                            }
                            checkLeadingNumber = false;
                        }

                        return;
                    }
                }
            }

            // Reached when no format parsed or TryParse failed, so none of the date or time types
            // fits.
            isTime = false;
            isDate = false;
            isDateTime = false;
        }

        /// <summary>
        /// Reports the first surviving flag in the order integer, long, double, currency, boolean,
        /// date, datetime, time, and string when none survive. With the number options on, the
        /// values 1 then 2.5 rule out integer and long but keep double, so the result is double.
        /// </summary>
        public string GetTypeName()
        {
            string name;
            bool test;

            test = !isUnknown;
            if (!test)
            {
                name = "unknown";
            }
            else
            {
                test = isInteger;
                if (test)
                {
                    name = "integer";
                }
                else
                {
                    test = isLong;
                    if (test)
                    {
                        name = "long";
                    }
                    else
                    {
                        test = isDouble;
                        if (test)
                        {
                            name = "double";
                        }
                        else
                        {
                            test = isCurrency;
                            if (test)
                            {
                                name = "currency";
                            }
                            else
                            {
                                test = isBoolean;
                                if (test)
                                {
                                    name = "boolean";
                                }
                                else
                                {
                                    test = isDate;
                                    if (test)
                                    {
                                        name = "date";
                                    }
                                    else
                                    {
                                        test = isDateTime;
                                        if (test)
                                        {
                                            name = "datetime";
                                        }
                                        else
                                        {
                                            test = isTime;
                                            if (test)
                                            {
                                                name = "time";
                                            }
                                            else
                                            {
                                                name = "string";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Replaces detection with a named type. Matching is done on the lower-cased name: string
        /// clears every flag, a known alias sets exactly one flag, and any other name sets
        /// isUnknown. Later Detect calls narrow from that single candidate, and a null name throws
        /// at ToLower.
        /// </summary>
        public void ApplyTypeName(string typeName)
        {
            isUnknown = false;
            isCurrency = false;
            isInteger = false;
            isLong = false;
            isDouble = false;
            isTime = false;
            isDate = false;
            isDateTime = false;
            isBoolean = false;

            string lowered = typeName.ToLower();

            bool test = !StringUtil2.IsEqual(lowered, "string");
            if (!test)
            {
            }
            else
            {
                test = (lowered.Equals("int") || lowered.Equals("integer") || lowered.Equals("int32"));
                if (test)
                {
                    isInteger = true;
                }
                else
                {
                    test = (lowered.Equals("long") || lowered.Equals("int64") || lowered.Equals("bigint"));
                    if (test)
                    {
                        isLong = true;
                    }
                    else
                    {
                        test = (lowered.Equals("bool") || lowered.Equals("boolean"));
                        if (test)
                        {
                            isBoolean = true;
                        }
                        else
                        {
                            test = lowered.Equals("double");
                            if (test)
                            {
                                isDouble = true;
                            }
                            else
                            {
                                test = (lowered.Equals("datetime") || lowered.Equals("timestamp"));
                                if (test)
                                {
                                    isDateTime = true;
                                }
                                else
                                {
                                    test = lowered.Equals("date");
                                    if (test)
                                    {
                                        isDate = true;
                                    }
                                    else
                                    {
                                        test = lowered.Equals("time");
                                        if (test)
                                        {
                                            isTime = true;
                                        }
                                        else
                                        {
                                            test = lowered.Equals("currency");
                                            if (test)
                                            {
                                                isCurrency = true;
                                            }
                                            else
                                            {
                                                isUnknown = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches h:m:s with hours 0-23 and minutes and seconds 0-59, each allowed as a single
        /// digit, plus an optional fraction of 1 to 8 digits. For example, 7:05:3.25 matches, while
        /// 24:00:00 and 12:30 do not.
        /// </summary>
        static RegexMatcher timePattern = new RegexMatcher("^(2[0-3]|[01]?[0-9]):([0-5]?[0-9]):([0-5]?[0-9])(\\.[0-9]{1,8})?$", 1);
        /// <summary>
        /// One parser is shared by every detector, and DetectDate locks on it.
        /// </summary>
        static FlexibleDateTime dateParser = new FlexibleDateTime();

        /// <summary>
        /// Only the constructor's source string is hashed, consistent with Equals; a null source
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash;

            hash = (this.source == null) ? 0 : this.source.GetHashCode();

            return hash;
        }

        public override bool Equals(Object obj)
        {
            bool result;

            // Two detectors are equal when their source strings match. Null or an object of
            // another type is never equal.
            FieldTypeDetector other = obj as FieldTypeDetector;
            bool test = (other != null) && String.Equals(other.GetSource(), this.source);
            if (test)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public string GetSource()
        {
            string value;

            value = this.source;

            return (value);
        }
    }
}
