/*
 * Holds Japanese translations of English error templates and supplies them through the shared
 * Instance when LocalizedMessages builds a LogException. Localize looks up the exact template
 * text, so a key only matches the unformatted message with its {0}-style placeholders.
 */
using System;
namespace SqlFunctions
{
	internal sealed class ErrorMessages5 : LocalizedResourcesBase
	{
		private TypedHashtable<string, string> translations = null;

		protected internal ErrorMessages5()
		{
            this.translations = new TypedHashtable<string, string>();
			this.translations.Put("The inputs could not be processed. An invalid attribute name '{0}' was used.", "入力値は処理できませんでした。無効な属性名'{0}'が使用されました。");
			this.translations.Put("The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
			this.translations.Put("The operation {0} expects a single value for the attribute {1}. More than one value was provided.", "操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。");
			this.translations.Put("The attribute {0} is required by {1}.", "{1}は、属性{0}を必要とします。");
			this.translations.Put("The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", "操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}");
			this.translations.Put("At least one attribute matching {0} is required to call the operation {1}.", "操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。");
			this.translations.Put("Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value.", "値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。");
			this.translations.Put("Trying to access the value of an attribute that does not exist.", "存在していない属性の値にアクセスしようとしています。");
		}

        public string Localize(string language, string message)
        {
            string result = message;
            // Any other language, or a message not in the table, returns the message unchanged. A
            // null language throws, because Equals is called on it.
            if (language.Equals(LocalizedMessages.JapaneseLanguage))
            {
                string text = this.translations.GetItem(message);
                if (text != null)
                {
                    result = text;
                }
            }
            return result;
        }

        public static LogException CreateError(string code, string message, params object[] args)
		{
            LogException result = LocalizedMessages.CreateException(ErrorMessages5.Instance, code, message, args);
			return result;
		}
		/// <summary>
		/// Initialized with the type's static fields, so the table is filled before CreateError
		/// reads Instance.
		/// </summary>
		public static ErrorMessages5 Instance = new ErrorMessages5();
	}
}
