/*
 * Holds the fields every client report type shares: name, description, categories and filters.
 * Name and description are saved to the factory's Active report, and categories and filters
 * through pageInfo. Derived report classes call Save and Load first, then add their own parts.
 */
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientSimpleReport 
	{
		public ClientReportName Name;
		public ClientReportDescription Description;
		public ClientReportCategories Categories;
		public ClientReportFilters Filters;

		public virtual void Save( PageInfo pageInfo )
		{
			Name.Save(pageInfo.ReportObjectFactory.Active);
			Description.Save(pageInfo.ReportObjectFactory.Active);
			Categories.Save(pageInfo);
            // Adds one entity per Save call whenever setup supplies API report options with an
            // entity object.
            if (pageInfo.SetupData.ApiReportOptions != null && pageInfo.SetupData.ApiReportOptions.HasEntityObject)
            {
                pageInfo.Report.Entities.Add(pageInfo.SetupData.ApiReportOptions.CreateEntity(pageInfo));
            }

            // Filters are saved last, after categories and any added entity.
            Filters.Save( pageInfo, false );
		}

		protected static void Load( ClientSimpleReport clientReport, PageInfo pageInfo )
		{
			clientReport.Name = ClientReportName.Load( pageInfo.ReportObjectFactory.Active );
			clientReport.Description = ClientReportDescription.Load( pageInfo.ReportObjectFactory.Active );
			clientReport.Categories = ClientReportCategories.Load( pageInfo );
			clientReport.Filters = ClientReportFilters.Load( pageInfo );
		}
	}
}
