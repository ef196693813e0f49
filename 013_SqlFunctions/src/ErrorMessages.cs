/*
 * Holds the English-keyed message table used to build localized error text for the SQL functions,
 * along with the static helpers the functions call to format messages and create exceptions. The
 * constructor fills the table once. Localize looks a key up only for the Japanese culture and
 * otherwise returns the key. FormatMessage and CreateException both pass the single shared
 * Instance to Localizer, so every caller goes through the same table. Callers either pre-format a
 * key with FormatMessage and hand the result to CreateException, or pass the key and its arguments
 * straight to CreateException.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	class ErrorMessages : ITextTransform
	{
		/// <summary>
		/// Maps each English message key to the text returned for the Japanese culture. Some
		/// entries map a key to itself, so lookups for them return the English wording unchanged.
		/// Keys must match the callers' strings exactly, including punctuation and placeholders
		/// such as {0}.
		/// </summary>
		private TypedHashtable<string, string> translations = null;

		/// <summary>
		/// Being protected, it can only be called from this class and derived classes; the static
		/// Instance field calls it once to build the shared table.
		/// </summary>
		protected ErrorMessages()
		{
			translations = new TypedHashtable<string, string>();
			// When adding an entry, keep the key exactly equal to the string passed at the call
			// site, since Localize matches on the exact text and falls back to the key when
			// nothing matches.
			translations.SetItem("The parameter is not a valid value.", "The parameter is not a valid value.");
			translations.SetItem("Convert String to Date fail.", "Convert String to Date fail.");
			translations.SetItem("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
			translations.SetItem("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
			translations.SetItem("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
			translations.SetItem("The value {0} is not a numeric.", "The value {0} is not a numeric.");
			translations.SetItem("The parameters can't be null.", "The parameters can't be null.");
			translations.SetItem("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
			translations.SetItem("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
			// Parameter-count messages such as this one carry Japanese text, while the keys stay
			// English so call sites never change with the culture.
			translations.SetItem("You must set one parameter.", "1つのパラメータを設定する必要があります。");
			translations.SetItem("Two parameters are required.", "2つのパラメータを設定する必要があります。");
			translations.SetItem("You must set three parameters.", "3つのパラメータを設定する必要があります。");
			translations.SetItem("You must set four parameters.", "4つのパラメータを設定する必要があります。");
			translations.SetItem("You must set five parameters.", "5つのパラメータを設定する必要があります。");
			translations.SetItem("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
			translations.SetItem("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
			translations.SetItem("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
			translations.SetItem("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			translations.SetItem("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
			translations.SetItem("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
			translations.SetItem("You must provide a number to convert.", "変換する数値を設定する必要があります。");
			translations.SetItem("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
			translations.SetItem("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
			translations.SetItem("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
			translations.SetItem("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
			translations.SetItem("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
			translations.SetItem("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
			translations.SetItem("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
			translations.SetItem("Year is not a valid value.", "年の値が無効です。");
			translations.SetItem("Month is not a valid value.", "月の値が無効です。");
			translations.SetItem("Day is not a valid value.", "日付の値が無効です。");
			translations.SetItem("The date part cannot be null.", "datepartの値をnullにすることはできません。");
			translations.SetItem("Invalid date-time string.", "値は有効な日時文字列ではありません！");
			translations.SetItem("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
			translations.SetItem("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
			translations.SetItem("No parameters are accepted.", "引数はありません。");
			translations.SetItem("Invalid date-part string.", "datepartの文字列が無効です！");
			translations.SetItem("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
			translations.SetItem("Hour is not a valid value.", "時間の値が無効です。");
			translations.SetItem("Seconds is not a valid value.", "秒の値が無効です。");
			translations.SetItem("Minutes is not a valid value.", "分の値が無効です。");
			translations.SetItem("Fraction is not valid.", "小数部分の値が無効です。");
			translations.SetItem("Precision parameter is not valid.", "有効桁数の値が無効です。");
			translations.SetItem("Hour is not a valid value.", "時間の値が無効です。");
			translations.SetItem("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
			translations.SetItem("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
			translations.SetItem("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
			translations.SetItem("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
			translations.SetItem("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
			translations.SetItem("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			translations.SetItem("Value of precision does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			// Keys that contain {0} keep the placeholder in their translation as well.
			translations.SetItem("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
			translations.SetItem("Year is not yet supported.", "年はまだサポートされていません。");
			translations.SetItem("Quarter is not yet supported.", "四半期はまだサポートされていません。");
			translations.SetItem("Month is not yet supported.", "月はまだサポートされていません。");
			translations.SetItem("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
			translations.SetItem("Week is not yet supported.", "週はまだサポートされていません。");
			translations.SetItem("Weekday is not yet supported.", "曜日はまだサポートされていません。");
			translations.SetItem("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
			translations.SetItem("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
			translations.SetItem("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
			translations.SetItem("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", "The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.");
			translations.SetItem("Wrong interval specified.", "Wrong interval specified.");
			translations.SetItem("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
			translations.SetItem("The format '{0}' in DATE_FORMAT function is not yet supported.", "The format '{0}' in DATE_FORMAT function is not yet supported.");
			translations.SetItem("The parameter is not a numeric.", "The parameter is not a numeric.");
			translations.SetItem("The URI is invalid '{0}'.", "The URI is invalid '{0}'.");
			translations.SetItem("The value '{0}' can't be cast to LONG.", "The value '{0}' can't be cast to LONG.");
			translations.SetItem("The value '{0}' can't be cast to INTEGER.", "The value '{0}' can't be cast to INTEGER.");
			translations.SetItem("The value '{0}' can't be cast to SHORT", "The value '{0}' can't be cast to SHORT");
			translations.SetItem("Wrong list of parameters in the aggregate function {0}", "Wrong list of parameters in the aggregate function {0}");
			translations.SetItem("The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TODAYS function is not reliable.");
		}
		/// <summary>
		/// Returns the translated text only when culture equals Localizer.JapaneseCulture and the
		/// table has a non-empty entry for the exact key; any other culture, or an unknown key,
		/// returns text unchanged. For example, a Japanese-culture call for 'Year is not a valid
		/// value.' returns the table's Japanese entry, while an unlisted message comes back as is.
		/// culture must not be null, since culture.Equals is called on it.
		/// </summary>
		public string Localize(string culture, string text)
		{
			string result = text;
			if (culture.Equals(Localizer.JapaneseCulture))
			{
				string translated = translations.GetItem(text);
				if (!Utilities.IsNullOrEmpty(translated))
				{
					result = translated;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns whatever Localizer.Localize produces for the message and args with this class's
		/// shared Instance; most functions here wrap the result in CreateException.
		/// </summary>
		public static string FormatMessage(string message, params object[] args)
		{
			string text = Localizer.Localize(Instance, message, args);
			return text;
		}
		/// <summary>
		/// Builds the exception through Localizer.CreateMessage with the shared Instance. context
		/// is passed through and is 'Function' at every call site in these files, and message may
		/// be a key with args or text already formatted by FormatMessage.
		/// </summary>
		public static DetailedException CreateException(string context, string message, params object[] args)
		{
			return Localizer.CreateMessage(Instance, context, message, args);
		}
		/// <summary>
		/// Set by a static field initializer, so it is in place before FormatMessage or
		/// CreateException can read it, even though it is declared last.
		/// </summary>
		public static ErrorMessages Instance = new ErrorMessages();
	}
}
