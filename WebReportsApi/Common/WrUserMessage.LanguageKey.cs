using System.Linq;

namespace WebReports.Api.Common
{
    public enum WrUserMessageType { Standard = 0, Warning = 1, Error = 2, Fatal = 3, Text = 4, Internal = 5 }

    public partial class WrUserMessage
    {
        /// <summary>A message by language key; the text shown is the key's entry in the session's language, with args in its placeholders.</summary>
        public WrUserMessage(string languageKey, WrUserMessageType type, params object[] args)
            : base(Text(languageKey, args))
        {
            MessageType = type;
        }

        public WrUserMessage(string languageKey, string arg0, string arg1) : this(languageKey, WrUserMessageType.Standard, arg0, arg1) { }

        public WrUserMessageType MessageType { get; set; }

        public static WrUserMessage GetMessage(string languageKey, WrUserMessageType type, params object[] args)
        {
            return new WrUserMessage(languageKey, type, args);
        }

        static string Text(string languageKey, object[] args)
        {
            string text = LanguageDictionary.GetLanguageInfo(languageKey).Html;
            // callers may name the session first (key, type, pageInfo, args...): the page info is no placeholder value
            if (args != null && args.Length > 0 && args[0] is PageInfo)
                args = args.Skip(1).ToArray();
            try { return args == null || args.Length == 0 ? text : string.Format(text, args); }
            catch (System.FormatException) { return text; }
        }
    }
}
