using System;

namespace WebReports.Api.Common
{
    public partial class General
    {
        /// <summary>Several web servers share the sessions and the temp files (through TempCloudService).</summary>
        public bool IsWebFarmSupport { get; set; }
    }
}
