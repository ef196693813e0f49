/*
 * Builds a fixed cross-tab report layout on save. It adds one column and three page-header rows,
 * with a centered, bold, size-14 title cell holding the report's BaseName. If a cross-tab is
 * present, it adds a report-footer row with a body cell and hands that cell to CrossTabHelper.
 * Load restores only the base fields, so CrossTab stays null after loading.
 */
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientCrossTabReport : ClientSimpleReport
	{
		public ClientCrossTab CrossTab;

		public override void Save( PageInfo pageInfo )
		{
			base.Save( pageInfo );

			pageInfo.Report.Columns.Add( new Column( pageInfo ) );

			AddRow( pageInfo, "Page Header" );
			AddRow( pageInfo, "Page Header" );

			Cell headerCell = new Cell(pageInfo, 0, 0)
			{
				Text = pageInfo.Report.BaseName,
				Style =
				{
					Size = 14,
					Bold = true,
					HorizontalAlign = wrHorizontalAlign.Center,
				}
			};

			pageInfo.Report.Cells.Add( headerCell );

			AddRow( pageInfo, "Page Header" );

			// Without a cross-tab, the report gets only the header rows and the title cell.
			if( CrossTab != null )
			{
				AddRow( pageInfo, "Report Footer" );
				// Position (3,0) is the fourth row when the four rows added here are the report's
				// only rows.
				Cell bodyCell = new Cell( pageInfo, 3, 0 );
				pageInfo.Report.Cells.Add( bodyCell );

				CrossTabHelper.AddCrossTabToReport( pageInfo, bodyCell.Id, CrossTab );
			}

			// Set last, after the cross-tab has been added, so the title spans every column
			// present at that point.
			headerCell.ColSpan = pageInfo.Report.Columns.Count;
		}

		public static ClientCrossTabReport Load( PageInfo pageInfo )
		{
			ClientCrossTabReport clientReport = new ClientCrossTabReport();

			ClientSimpleReport.Load( clientReport, pageInfo );

			return clientReport;
		}

		private Row AddRow( PageInfo pageInfo, string sectionType )
		{
			Row newRow = new Row( pageInfo ) { SectionType = sectionType };

			pageInfo.Report.Rows.Add( newRow );

			return newRow;
		}
	}
}
