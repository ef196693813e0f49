/*
 * Renders the report search control on request: GetCtrl loads it with the session PageInfo and
 * returns it under the DescriptionTab title key.
 */
using System;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for SearchReportsCtrl.
	/// </summary>
	public class SearchReportsCtrl : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		[AjaxMethod]
		public static ResponseContent GetCtrl()
		{
			ControlLoader loader = new ControlLoader(SessionVar.GetPageInfo(true));
			loader.LoadControl("SearchReportsCtrl");
			return loader.Render("DescriptionTab");
		}
	}
}
