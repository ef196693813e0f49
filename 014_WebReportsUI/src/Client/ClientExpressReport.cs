/*
 * Extends the advanced report with an id, a theme and simple options. Save copies a non-blank id
 * and theme onto the report, saves the advanced fields through SaveNoSimpleWhenEmpty and ignores
 * its result, then saves the options. Load reads the id and theme before the advanced fields and
 * the options.
 */
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientExpressReport : ClientAdvancedReport 
	{
		public string Id;
		public string Theme;
		public ClientSimpleOptions Options;

		public override void Save(PageInfo pageInfo)
		{
			if (!string.IsNullOrWhiteSpace(Id))
				pageInfo.Report.Id = Id;   // Save the id from the browser into the unsaved report

			// A blank or whitespace theme leaves the report's current theme unchanged.
			if (!string.IsNullOrWhiteSpace(Theme)) 
				pageInfo.Report.ReportTheme = Theme;

			SaveNoSimpleWhenEmpty(pageInfo);
			Options.Save( pageInfo );
		}

		public static ClientExpressReport Load( PageInfo pageInfo )
		{
			ClientExpressReport clientReport = new ClientExpressReport
			{
				Id = pageInfo.Report.Id,
				Theme = pageInfo.Report.ReportTheme,
			};

			ClientAdvancedReport.Load(clientReport, pageInfo);
			clientReport.Options = ClientSimpleOptions.Load( pageInfo );

			return clientReport;
		}
	}
}
