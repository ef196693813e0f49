/*
 * Carries a report's name to the client and keeps the loaded name in OriginalName. Save writes
 * back only Name, so Description, FilterDescription and OriginalName never reach the report.
 */
using WebReports.Api.Reports;
using WebReports.Api.Common;

namespace WebReports.UI.Client
{
	public class ClientReportName 
	{
		public string OriginalName;

		public string Name;
		public string Description;
		public string FilterDescription;

		public void Save(ReportObject reportObj)
		{
			reportObj.Name = Name;
		}

		public static ClientReportName Load( ReportObject reportObj )
		{
			ClientReportName clientReportName = new ClientReportName
			{
				OriginalName = reportObj.Name,
				Name = reportObj.Name
			};

			return clientReportName;
		}
	}
}
