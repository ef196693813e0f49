/*
 * Maps selected English error messages to translations for one language and builds provider
 * exceptions through RuntimeInitializer.M, using the shared instance as the translator.
 */
using System;
using System.Data.Common;
namespace RedshiftProvider
{
	internal class LocalizedErrors : IStringJoiner
	{
		protected internal LocalizedErrors()
		{
			translations = new AliasDictionary<string, string>();
			translations.R("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
		}
		public static LocalizedErrors Instance = new LocalizedErrors();
		private AliasDictionary<string, string> translations = null;
		public string Translate(string language, string message)
		{
			string result = message;
			// For any other language, or a message without a translation, the original text is
			// returned unchanged.
			if (language.Equals(RuntimeInitializer.i))
			{
				string translated = translations.R(message);
				if (!StringHelper.Ro(translated))
				{
					result = translated;
				}
			}
			return result;
		}
		public static DataConnectionException CreateError(string errorType, string message, params object[] args)
		{
			return RuntimeInitializer.M(Instance, errorType, message, args);
		}
	}
}
