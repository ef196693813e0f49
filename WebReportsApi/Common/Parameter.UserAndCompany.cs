namespace WebReports.Api.Common
{
    public partial class ParameterCollection
    {
        /// <summary>The values of the userId and companyId parameters (null when absent), as schedules record them.</summary>
        public string UserId { get { Parameter p = GetParameter("userId"); return p == null ? null : p.Value; } }
        public string CompanyId { get { Parameter p = GetParameter("companyId"); return p == null ? null : p.Value; } }
    }
}
