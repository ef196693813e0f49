/*
 * Groups a name with a list of report filter data fields; the list starts empty rather than null.
 */
#region Use directives

using System.Collections.Generic;

using WebReports.Api.Reports;
using WebReports.Api.Common;

#endregion

namespace WebReports.UI.Controls
{
    public class ReportFilterDataObject
    {
        public string Name;

        public List<ReportFilterDataField> DataFields = new List<ReportFilterDataField>();
    }
}
