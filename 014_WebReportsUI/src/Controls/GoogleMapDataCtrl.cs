/*
 * Data tab of the map wizard. It sets its help key, then fills the metric drop-down from the
 * report in Page_Load. That drop-down needs PageInfo first, so the setter must run before the
 * control loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;


namespace WebReports.UI.Controls
{
	public class GoogleMapDataCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl GoogleMapDataLbl;
		protected DataDropDownCtrl GoogleMapDataMetric;
		protected HtmlInputText GoogleMapDataLabel;
		protected HtmlInputRadioButton GoogleMapPrimaryMetricInput;
		protected HtmlGenericControl DataFormatButton;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIExtentions.AddHelpKey(this, "tabGoogleMapData");
			LoadData();
		}
		
		public PageInfo PageInfo
		{
			get { return pageInfo; }
			// Passes the value to the metric drop-down as well, since LoadFromReport runs against
			// it.
			set
			{
				pageInfo = value;
				this.GoogleMapDataMetric.PageInfo = value;
			}
		}

		private void LoadData()
		{
			GoogleMapDataMetric.LoadFromReport(true);
		}
	}
}
