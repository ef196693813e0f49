/*
 * Moves an advanced report's base fields (name, description, categories, filters) plus its sorts
 * and layout between the browser model and pageInfo.Report. Load fills the base fields first, then
 * builds the sorts from the report's sort collection and loads the layout. Both save methods write
 * the base fields, then the sorts, then the layout.
 */
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientAdvancedReport : ClientSimpleReport
	{
		public ClientReportSorts Sorts;
		public ClientSimpleReportLayout Layout;

		public override void Save(PageInfo pageInfo)
		{
			base.Save(pageInfo);

            Sorts.Save(pageInfo);
			Layout.Save(pageInfo, true, true); 
		}

		/// <summary>
		/// Follows the same order as Save, but passes false as the layout's first flag. It returns
		/// the layout save's boolean result to the caller.
		/// </summary>
		public bool SaveNoSimpleWhenEmpty (PageInfo pageInfo)
		{
			bool isReportEmpty;

			base.Save(pageInfo);

			Sorts.Save(pageInfo);
			isReportEmpty = Layout.Save(pageInfo, false, true); 
            return isReportEmpty;

		}
		public static ClientAdvancedReport Load(PageInfo pageInfo)
		{
			ClientAdvancedReport clientReport = new ClientAdvancedReport();

			Load(clientReport, pageInfo);

			return clientReport;
		}

		protected static void Load(ClientAdvancedReport clientReport, PageInfo pageInfo)
		{
			ClientSimpleReport.Load( clientReport, pageInfo );

			clientReport.Sorts = new ClientReportSorts(pageInfo.Report.Sorts, false );
			clientReport.Layout = ClientSimpleReportLayout.Load( pageInfo );
		}
	}
}
