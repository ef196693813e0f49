/*
 * Copies a report's sort list to the client and rebuilds it on save. Save clears the report's
 * sorts and adds one new Sort per client entry in list order, so removed or reordered entries take
 * effect.
 */
using System.Collections.Generic;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientReportSorts 
	{
		public List<ClientReportSort> Sorts;

		public ClientReportSorts()
		{
			Sorts = new List<ClientReportSort>();
		}

		/// <summary>
		/// With requireTitle set, each sort gets a title even when the report has none.
		/// </summary>
		public ClientReportSorts( ReportSortCollection sorts, bool requireTitle )
		{
			Sorts = new List<ClientReportSort>();

			foreach( Sort sort in sorts )
			{
				Sorts.Add( new ClientReportSort( sort, requireTitle ) );
			}
		}

		public void Save( PageInfo pageInfo )
		{
			// Cleared first, so saving an empty list leaves the report with no sorts.
			pageInfo.Report.Sorts.Clear();

			foreach( ClientReportSort clientReportSort in Sorts )
			{
				pageInfo.Report.Sorts.Add( clientReportSort.Save( pageInfo ) );
			}
		}
	}

	public class ClientReportSort 
	{
		public string SortText;
		public string Title;
		public bool SortAscending;
        public bool IsFormula;

		public ClientReportSort()
		{
		}

		public ClientReportSort( Sort sort, bool requireTitle )
		{
			SortText = sort.SortText;
			// The fallback applies only with requireTitle. For example, a sort with text "Amount"
			// and a blank title gets the title "Amount". Without requireTitle, the blank title is
			// kept.
			Title = requireTitle && string.IsNullOrWhiteSpace( sort.Title ) ? sort.SortText : sort.Title;
			SortAscending = sort.AscendingFlag;
			if( sort.IsFormula )
			{
				IsFormula = true;
			}
		}

		public Sort Save( PageInfo pageInfo )
		{
			Sort reportSort = new Sort( pageInfo )
			{
				SortText = SortText,
				Title = Title,
				AscendingFlag = SortAscending,
			};

			return reportSort;
		}
	}
}
