using System;

namespace WebReports.Api.Common
{
    /// <summary>Writes report objects in their stored form.</summary>
    public partial class Serialize
    {
        private readonly PageInfo pageInfo;

        public Serialize(PageInfo pageInfo) { this.pageInfo = pageInfo; }
    }
}
