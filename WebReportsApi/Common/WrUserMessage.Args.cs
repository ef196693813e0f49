namespace WebReports.Api.Common
{
    public partial class WrUserMessage
    {
        /// <summary>A message by language key, with the values its text shows.</summary>
        public WrUserMessage(string key, params string[] args) : base(key) { Args = args; }

        public string[] Args { get; private set; }

        /// <summary>The text the user reads: a message by key in the session's language with its Args, a message made as text as it is.</summary>
        public string UserText
        {
            get
            {
                return Text(Message, Args);
            }
        }
    }
}
