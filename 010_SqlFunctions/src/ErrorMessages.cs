/*
 * Keeps one shared table from English error-message templates to Japanese text, and uses it to
 * localize messages and to build LogException objects for the SQL functions. The static
 * constructor creates Instance once, and the protected constructor fills the table, so callers
 * reach the table only through Instance. Localize gives back the Japanese entry only for the
 * Japanese language code and only when a non-empty entry exists; in every other case it returns
 * the English text unchanged. FormatMessage and CreateError pass Instance, the text and the
 * arguments on to LocalizedMessages.
 */
namespace SqlFunctions {
	internal class ErrorMessages : LocalizedResourcesBase
	{

		/// <summary>
		/// The shared instance holding the error messages of the SQL functions.
		/// </summary>
		public static ErrorMessages Instance;

		/// <summary>
		/// Runs once, before the first use of the class, so Instance is filled before FormatMessage
		/// or CreateError can read it.
		/// </summary>
		static ErrorMessages()
		{
			Instance = new ErrorMessages();
		}

		/// <summary>
		/// Lookup table keyed by the exact English template, placeholders included, with the text
		/// to show for Japanese as the value.
		/// </summary>
		private TypedHashtable<string, string> messages = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ErrorMessages()
		{
			// The table is filled here and never changed afterwards, so Localize only ever reads
			// it.
			messages = new TypedHashtable<string, string>();
			// Entries whose value repeats the key still match in Localize, but they return the
			// English text even for Japanese.
			messages.Put("The parameter is not a valid value.", "The parameter is not a valid value.");
			messages.Put("Convert String to Date fail.", "Convert String to Date fail.");
			// Keys are compared as exact strings, so a key must be the unformatted template with
			// its {0} and {1} placeholders, and the value must keep the same placeholders so the
			// arguments can still be put in.
			messages.Put("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
			messages.Put("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
			messages.Put("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
			messages.Put("The value {0} is not a numeric.", "The value {0} is not a numeric.");
			messages.Put("The parameters can't be null.", "The parameters can't be null.");
			messages.Put("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
			messages.Put("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
			// From here on most values are Japanese; a message is translated only if its template
			// is spelled exactly like one of these keys.
			messages.Put("You must set one parameter.", "1つのパラメータを設定する必要があります。");
			messages.Put("Two parameters are required.", "2つのパラメータを設定する必要があります。");
			messages.Put("You must set three parameters.", "3つのパラメータを設定する必要があります。");
			messages.Put("You must set four parameters.", "4つのパラメータを設定する必要があります。");
			messages.Put("You must set five parameters.", "5つのパラメータを設定する必要があります。");
			messages.Put("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
			messages.Put("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
			messages.Put("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
			messages.Put("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			messages.Put("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
			messages.Put("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
			messages.Put("You must provide a number to convert.", "変換する数値を設定する必要があります。");
			messages.Put("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
			messages.Put("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
			messages.Put("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
			messages.Put("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
			messages.Put("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
			messages.Put("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
			messages.Put("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
			messages.Put("Year is not a valid value.", "年の値が無効です。");
			messages.Put("Month is not a valid value.", "月の値が無効です。");
			messages.Put("Day is not a valid value.", "日付の値が無効です。");
			messages.Put("The date part cannot be null.", "datepartの値をnullにすることはできません。");
			messages.Put("Invalid date-time string.", "値は有効な日時文字列ではありません！");
			messages.Put("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
			messages.Put("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
			messages.Put("No parameters are accepted.", "引数はありません。");
			messages.Put("Invalid date-part string.", "datepartの文字列が無効です！");
			messages.Put("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
			messages.Put("Hour is not a valid value.", "時間の値が無効です。");
			messages.Put("Seconds is not a valid value.", "秒の値が無効です。");
			messages.Put("Minutes is not a valid value.", "分の値が無効です。");
			messages.Put("Fraction is not valid.", "小数部分の値が無効です。");
			messages.Put("Precision parameter is not valid.", "有効桁数の値が無効です。");
			messages.Put("Hour is not a valid value.", "時間の値が無効です。");
			messages.Put("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
			messages.Put("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
			messages.Put("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
			messages.Put("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
			messages.Put("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
			messages.Put("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			messages.Put("Value of precision does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			// Example of a translated template that keeps its placeholder: the Japanese value
			// still has [{0}], so the value given for {0} appears in either language.
			messages.Put("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
			messages.Put("Year is not yet supported.", "年はまだサポートされていません。");
			messages.Put("Quarter is not yet supported.", "四半期はまだサポートされていません。");
			messages.Put("Month is not yet supported.", "月はまだサポートされていません。");
			messages.Put("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
			messages.Put("Week is not yet supported.", "週はまだサポートされていません。");
			messages.Put("Weekday is not yet supported.", "曜日はまだサポートされていません。");
			messages.Put("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
			messages.Put("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
			messages.Put("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
			// This and the entries below keep the English text as the value, so Localize returns
			// them unchanged for Japanese too.
			messages.Put("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
			messages.Put("Wrong interval specified.", "Wrong interval specified.");
			messages.Put("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
			messages.Put("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
			messages.Put("The parameter is not a numeric.", "The parameter is not a numeric.");
			messages.Put("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
			messages.Put("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
			messages.Put("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
			messages.Put("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
			messages.Put("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
			messages.Put("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
			messages.Put("The parameter is not valid for function ROW_NUMBER.", "The parameter is not valid for function ROW_NUMBER.");
			messages.Put("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
			messages.Put("The parameter '{0}' is not supported!", "The parameter '{0}' is not supported!");
		}

		/// <summary>
		/// Translates an English message into the given language.
		/// </summary>
		public string Localize(string language, string englishMessage)
		{
			// Holds the table entry while the Japanese lookup runs; it is read only inside that
			// branch.
			string translated;
			// The English text is the default result, so any language other than Japanese, and any
			// missing entry, gives back the input unchanged.
			string result = englishMessage;
			// Equals is called on language, so a null language throws a NullReferenceException
			// instead of falling back to English.
			if (language.Equals(LocalizedMessages.JapaneseLanguage))
			{
				translated = messages.GetItem(englishMessage);
				// A null or empty entry counts as no translation, so the English text is kept
				// rather than returning an empty message.
				if (!string.IsNullOrEmpty(translated))
				{
					result = translated;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the translated message.
		///
		/// @param englishMessage
		///            English Text
		/// @param args
		///            List of Arguments
		/// @return Translated Message
		/// </summary>
		public static string FormatMessage(string englishMessage, params object[] args)
		{
			// Hands the shared instance, the template and its arguments to
			// LocalizedMessages.GetMessage and returns the string it builds.
			string message = LocalizedMessages.GetMessage(Instance,englishMessage,args);
			return message;
		}

		/// <summary>
		/// Generate a Function Exception.
		///
		/// @param code
		///            Error Code
		/// @param message
		///            Message
		/// @return The exception
		/// </summary>
		public static LogException CreateError(string code, string message, params object[] args)
		{
			// Builds the exception but does not throw it; callers write "throw
			// ErrorMessages.CreateError(...)" themselves.
			LogException e = LocalizedMessages.CreateException(Instance,code,message,args);
			return e;
		}
	}

}
