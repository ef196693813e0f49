using System;
using WebReports.Api.Common;

namespace WebReports.Api.ExpressView
{
    public partial class ExpressView
    {
        public string GetXml() { return GetOuterXml(); }
    }
}
