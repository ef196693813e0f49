namespace WebReports.Api.Common
{
    public partial class WrUserMessage
    {
        /// <summary>A message by language key, with the values its text shows.</summary>
        public WrUserMessage(string key, params string[] args) : base(key) { Args = args; }

        public string[] Args { get; private set; }
    }
}
