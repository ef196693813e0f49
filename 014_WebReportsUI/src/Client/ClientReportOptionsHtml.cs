/*
 * Carries HTML output options, including the toolbar mode and the interactive filters and sorts.
 * The pageInfo constructor reads them from the report, and Save writes them back. Filters and
 * sorts are written only when setup allows interactive HTML.
 */
using System;

using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientReportOptionsHtml 
	{
		public bool ShowGrid;
		public bool SimulatePdf;
		public bool AllowColumnHide;
		public string ShowHtmlToolbar;
		public int RowRangeLimit;
		public ClientReportDynamicFilters Filters;
		public ClientReportDynamicSorts Sorts;

		/// <summary>
		/// Leaves Filters and Sorts null. Save reads them only when interactive HTML is allowed.
		/// </summary>
		public ClientReportOptionsHtml()
		{
		}

		public ClientReportOptionsHtml( PageInfo pageInfo )
		{
			ShowGrid = pageInfo.Report.ShowGrid;
			SimulatePdf = pageInfo.Report.SimulatePdf;
			AllowColumnHide = pageInfo.Report.AllowColumnHide;
			// Stores the toolbar mode's enum name, which Enum.GetName returns as null for an
			// undefined value.
			ShowHtmlToolbar = Enum.GetName( typeof( wrUiManagedShowType ), pageInfo.Report.ShowHtmlToolbar );

			RowRangeLimit = pageInfo.Report.RowRangeLimit;

			Filters = new ClientReportDynamicFilters( pageInfo, pageInfo.Report.DynamicFilters, false );
			Sorts = new ClientReportDynamicSorts( pageInfo );
		}
		
		public void Save( PageInfo pageInfo )
		{
			pageInfo.Report.ShowGrid = ShowGrid;
			pageInfo.Report.SimulatePdf = SimulatePdf;
			pageInfo.Report.AllowColumnHide = AllowColumnHide;
			// A null or empty toolbar value falls back to Toggle. Any other value is parsed
			// case-sensitively and throws if unknown.
			pageInfo.Report.ShowHtmlToolbar = string.IsNullOrEmpty( ShowHtmlToolbar ) ? wrUiManagedShowType.Toggle : ( wrUiManagedShowType ) Enum.Parse( typeof( wrUiManagedShowType ), ShowHtmlToolbar );
			pageInfo.Report.RowRangeLimit = RowRangeLimit;

			// When interactive HTML is off, the report's existing dynamic filters and sorts are
			// left untouched.
			if( pageInfo.SetupData.General.AllowInteractiveHtml )
			{
				pageInfo.Report.DynamicFilters = Filters.Save( pageInfo );

				Sorts.Save( pageInfo );
			}
		}
	}
}
