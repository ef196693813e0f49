/*
 * Holds the table of message texts behind the provider's errors and lends itself to
 * MessageFormatter2 as the resolver that turns a message key into display text. The single shared
 * Instance is built when the type is first used, and its constructor fills the table once; only
 * the constructor writes to it. FormatMessage and CreateException both hand Instance to
 * MessageFormatter2 along with the caller's key and arguments. Localize answers lookups for the
 * resource named MessageFormatter2.ResourceName. Keys are the English texts that callers pass in:
 * some map to themselves, a few map to different English wording, and many map to Japanese text.
 */
using System;

namespace MongoDbProvider
{
    internal class ErrorMessages : IPathResolver
    {
        /// <summary>
        /// Shared object that every static helper below passes on. The constructor is protected, so
        /// this is the instance built here. It is a plain public static field, so assigning another
        /// object to it changes what FormatMessage and CreateException hand to MessageFormatter2.
        /// </summary>
        public static ErrorMessages Instance = new ErrorMessages();
        /// <summary>
        /// Maps a message key, which is the exact English text a caller passes, to the text to
        /// show. Lookups match the whole string, so a key with different spacing or punctuation
        /// misses, and Localize then falls back to the key itself.
        /// </summary>
        private TypedHashtable<string, string> messages = null;

        protected ErrorMessages()
        {
            // The table is filled before Instance can be read, because the static field
            // initializer runs this constructor to completion.
            this.messages = new TypedHashtable<string, string>();
            // Each Replace stores one key/text pair. An entry whose text equals its key still
            // yields the English text, but it is listed as a known key.
            this.messages.Replace("The parameter is not a valid value.", "The parameter is not a valid value.");
            this.messages.Replace("Convert String to Date fail.", "Convert String to Date fail.");
            this.messages.Replace("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
            this.messages.Replace("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
            this.messages.Replace("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
            this.messages.Replace("The value {0} is not a numeric.", "The value {0} is not a numeric.");
            this.messages.Replace("The parameters can't be null.", "The parameters can't be null.");
            // The stored text differs from the key ('-' in place of 'to'), so a lookup of this key
            // yields the other wording. The {0} and {1} placeholders are kept for the formatter.
            this.messages.Replace("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
            this.messages.Replace("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
            // From here many keys map to Japanese text. Callers keep passing the English key and
            // get the Japanese text back when the resource name matches.
            this.messages.Replace("You must set one parameter.", "1つのパラメータを設定する必要があります。");
            this.messages.Replace("Two parameters are required.", "2つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set three parameters.", "3つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set four parameters.", "4つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set five parameters.", "5つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
            this.messages.Replace("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
            this.messages.Replace("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
            this.messages.Replace("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
            this.messages.Replace("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
            this.messages.Replace("You must provide a number to convert.", "変換する数値を設定する必要があります。");
            this.messages.Replace("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
            this.messages.Replace("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
            this.messages.Replace("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
            this.messages.Replace("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
            this.messages.Replace("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
            this.messages.Replace("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
            this.messages.Replace("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
            this.messages.Replace("Year is not a valid value.", "年の値が無効です。");
            this.messages.Replace("Month is not a valid value.", "月の値が無効です。");
            this.messages.Replace("Day is not a valid value.", "日付の値が無効です。");
            this.messages.Replace("The date part cannot be null.", "datepartの値をnullにすることはできません。");
            this.messages.Replace("Invalid date-time string.", "値は有効な日時文字列ではありません！");
            this.messages.Replace("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
            // This key was already stored above with slightly different Japanese text. Which of
            // the two texts Localize returns depends on whether Replace overwrites an existing
            // key.
            this.messages.Replace("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
            this.messages.Replace("No parameters are accepted.", "引数はありません。");
            this.messages.Replace("Invalid date-part string.", "datepartの文字列が無効です！");
            this.messages.Replace("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
            this.messages.Replace("Hour is not a valid value.", "時間の値が無効です。");
            this.messages.Replace("Seconds is not a valid value.", "秒の値が無効です。");
            this.messages.Replace("Minutes is not a valid value.", "分の値が無効です。");
            this.messages.Replace("Fraction is not valid.", "小数部分の値が無効です。");
            this.messages.Replace("Precision parameter is not valid.", "有効桁数の値が無効です。");
            // Repeats the Hour key stored earlier with the same text, so the result is the same
            // whichever entry is kept.
            this.messages.Replace("Hour is not a valid value.", "時間の値が無効です。");
            this.messages.Replace("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
            this.messages.Replace("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
            this.messages.Replace("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
            this.messages.Replace("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
            this.messages.Replace("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
            this.messages.Replace("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
            this.messages.Replace("Value of precision does not fall into the valid range.", "Value of precision does not fall into the valid range.");
            this.messages.Replace("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
            this.messages.Replace("Year is not yet supported.", "年はまだサポートされていません。");
            this.messages.Replace("Quarter is not yet supported.", "四半期はまだサポートされていません。");
            this.messages.Replace("Month is not yet supported.", "月はまだサポートされていません。");
            this.messages.Replace("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
            this.messages.Replace("Week is not yet supported.", "週はまだサポートされていません。");
            this.messages.Replace("Weekday is not yet supported.", "曜日はまだサポートされていません。");
            this.messages.Replace("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
            this.messages.Replace("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
            this.messages.Replace("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
            this.messages.Replace("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
            this.messages.Replace("Wrong interval specified.", "Wrong interval specified.");
            this.messages.Replace("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
            this.messages.Replace("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
            this.messages.Replace("The parameter is not a numeric.", "The parameter is not a numeric.");
            this.messages.Replace("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
            this.messages.Replace("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
            this.messages.Replace("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
            this.messages.Replace("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
            this.messages.Replace("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
            // The key and the stored text differ in the function name inside the message (TO_DAYS
            // versus TODAYS), so a localized lookup returns the second wording.
            this.messages.Replace("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
            this.messages.Replace("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
            this.messages.Replace("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
            this.messages.Replace("The parameter '{0}' is not supported!", "The parameter '{0}' is not supported!");
        }

        /// <summary>
        /// Resolves a key for a resource, and only the resource named
        /// MessageFormatter2.ResourceName is served from the table. Any other resource name, a key
        /// not in the table, or an empty stored text returns the key unchanged; for example, a
        /// HASHBYTES message that was never added comes back exactly as written. resourceName must
        /// not be null, since Equals is called on it.
        /// </summary>
        public string Localize(string resourceName, string key)
        {
            string result = key;
            bool check = !resourceName.Equals(MessageFormatter2.ResourceName);
            if (!check)
            {
                string localized = this.messages.Get(key);
                // Whatever Get returns for the key is tested with StringUtil.IsEmpty, and only a
                // non-empty result replaces the key.
                check = StringUtil.IsEmpty(localized);
                if (!check)
                {
                    result = localized;
                }
            }

            string text = result;
            return text;
        }

        /// <summary>
        /// Formats a message through MessageFormatter2, with the shared instance as resolver.
        /// Callers pass an English key and its arguments, e.g. ("Invalid expression syntax {0}.",
        /// "^^") for the syntax error that EXPR raises.
        /// </summary>
        public static string FormatMessage(string message, params object[] args)
        {
            string result = MessageFormatter2.FormatMessage(Instance, message, args);
            return result;
        }

        /// <summary>
        /// Builds the ResolverException that the functions throw, again passing the shared
        /// instance. Callers either pass a key plus arguments here, or format first with
        /// FormatMessage and pass the finished text with no arguments.
        /// </summary>
        public static ResolverException CreateException(string category, string message, params object[] args)
        {
            ResolverException result = MessageFormatter2.CreateException(Instance, category, message, args);
            return result;
        }
    }
}
