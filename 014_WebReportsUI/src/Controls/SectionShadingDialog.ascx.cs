/*
 * Presents SectionShadingCtrl as a dialog. LoadCallback loads it with the session PageInfo and
 * renders it under the SectionShadingTitleLbl title key, and Page_Load registers the dialog's
 * script.
 */
using System;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for SectionShadingDialog.
	/// </summary>
	public class SectionShadingDialog : System.Web.UI.UserControl
	{
		protected SectionShadingCtrl SectionShadingCtrl;

		#region Ajax

		[AjaxMethod]
		public static ResponseContent LoadCallback()
		{
			ControlLoader loader = new ControlLoader(SessionVar.GetPageInfo(true));
			SectionShadingDialog control = (SectionShadingDialog) loader.LoadControl("SectionShadingDialog");

			return loader.Render("SectionShadingTitleLbl");
		}
		
		#endregion
		
		#region Web Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, typeof(SectionShadingDialog).Name, false);
		}

		#endregion
	}
}
