using System;

namespace WebReports.Api.Common
{
    /// <summary>A message for the user (not an error); IsQuestion asks the client for a yes/no answer.</summary>
    public partial class WrUserMessage : Exception
    {
        public WrUserMessage(string message, bool isQuestion = false) : base(message) { IsQuestion = isQuestion; }

        public bool IsQuestion { get; set; }
    }
}
