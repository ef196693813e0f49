namespace WebReports.Api.Common
{
    public enum WrUserMessageType { Standard = 0, Warning = 1, Error = 2 }

    public partial class WrUserMessage
    {
        /// <summary>A message by language key (its text looked up when shown), with arguments for its placeholders.</summary>
        public WrUserMessage(string languageKey, WrUserMessageType type, params object[] args) : base(languageKey)
        {
            MessageType = type;
            Args = args;
        }

        public WrUserMessage(string languageKey, string arg0, string arg1) : this(languageKey, WrUserMessageType.Standard, arg0, arg1) { }

        public WrUserMessageType MessageType { get; set; }
        public object[] Args { get; set; }

        public static WrUserMessage GetMessage(string languageKey, WrUserMessageType type, params object[] args)
        {
            return new WrUserMessage(languageKey, type, args);
        }
    }
}
