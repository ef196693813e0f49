/*
 * Location grid of the map wizard. On load it adds three columns: a region column 120 wide keyed
 * region, a resizable cellID column, and an 18-wide delete column that holds a button template. It
 * then loads the cell drop-down from the report.
 */
using System;

using WebReports.Api.Common;
using WebReports.Api.Maps;

using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public class GoogleMapLocationGridCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;
		private bool sort = true;

		protected GridCtrl GoogleMapLocationGrid;
		protected DataDropDownCtrl MapLocationTypeCellID_DD;

		protected void Page_Load(object sender, EventArgs e)
		{
			LoadData();
		}

		public PageInfo PageInfo
		{
			// Also passes the page info to the cell drop-down, which Page_Load loads from the
			// report, so this must be set before load.
			set
			{
                pageInfo = value;
                MapLocationTypeCellID_DD.PageInfo = value;
			}
		}

        public bool Sort
        {
            set { sort = value; }
        }

		#region private methods

		private void LoadData()
		{
			HtmTableColumn c = GoogleMapLocationGrid.Columns.AddNewColumn(120);
			c.Id = "RegionType";			
			c.Key = "region";

			HtmTableColumn c2 = GoogleMapLocationGrid.Columns.AddNewColumn();
			c2.Id = "CellID";
			c2.Resizable = true;
			c2.Key = "cellID";
		
			HtmTableColumn c3 = GoogleMapLocationGrid.Columns.AddNewColumn(18);
			c3.Template.TemplateType = HtmlTableColumnTemplateType.SelectFewButtonsContainer;
			c3.Key = "delete";

			MapLocationTypeCellID_DD.LoadFromReport(true);
		}
		
		#endregion
	}
}
