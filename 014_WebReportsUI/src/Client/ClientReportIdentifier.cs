/*
 * Holds report identifiers on the client: each pairs a full report name with a UdfData string, and
 * a list type wraps several.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Client
{
    public class ClientReportIdentifier
    {
        public string FullReportName;
        public string UdfData;
    }

    public class ClientReportIdentifierList
    {
        public List<ClientReportIdentifier> ReportIdentifiers = new List<ClientReportIdentifier>();
    }
}
