using System;

namespace WebReports.Api.Common
{
    /// <summary>Thrown when a caller lacks the rights for a call.</summary>
    public partial class WrUnauthorizedException : Exception
    {
        public WrUnauthorizedException() : base("Unauthorized") { }
        public WrUnauthorizedException(string message) : base(message) { }
    }
}
