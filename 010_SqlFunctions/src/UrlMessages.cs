/*
 * Supplies the URL validation message and builds exceptions through LocalizedMessages from one
 * shared instance.
 */
namespace SqlFunctions {
    using System;
    internal class UrlMessages : LocalizedResourcesBase {
        public static readonly string InvalidUrlMessage;
        private static UrlMessages instance;
        static UrlMessages() {
            // Assigned before the instance is built, since its constructor uses this text as a
            // lookup key.
            InvalidUrlMessage = "The url must begin with http:// or https://";
            instance = new UrlMessages();
        }
        private TypedHashtable<string, string> translations = null;
        private UrlMessages() {
            translations = new TypedHashtable<string, string>();
            translations.Put(InvalidUrlMessage, "");
        }
        /// <summary>
        /// Only the Japanese language consults the table, and only a non-empty entry replaces the
        /// message; otherwise the message is returned unchanged.
        /// </summary>
        public string ResolveValue(string language, string message) {
            string result = message;
            if (language.Equals(LocalizedMessages.JapaneseLanguage)) {
                string translated = translations.GetItem(message);
                if (!StringUtil.IsNullOrEmpty(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        public static LogException BuildRecord(string code, string message, params object[] args) {
            LogException exception = LocalizedMessages.CreateException(instance, code, message, args);
            return exception;
        }
    }
}
