/*
 * Hosts ReportCategoriesCtrl. It registers its own script on load and passes the PageInfo it
 * receives straight to the inner categories control.
 */
using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for SimpleCategoriesCtrl.
	/// </summary>
	public class SimpleCategoriesCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected ReportCategoriesCtrl ReportCategoriesCtrl;

		private PageInfo pageInfo;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, typeof(SimpleCategoriesCtrl).Name, false);	
		}

		public PageInfo PageInfo
		{
			set { pageInfo = value; ReportCategoriesCtrl.PageInfo = value; }
		}
	}
}
