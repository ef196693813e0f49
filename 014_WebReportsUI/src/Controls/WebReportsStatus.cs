/*
 * Status page that writes the object-reference tracker's HTML status into a div and links the
 * basic theme stylesheet.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class WebReportsStatus : UserControl
	{
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		protected HtmlGenericControl wrWebReportsStatus;

		protected void Page_Load(object sender, EventArgs e)
		{
			// The page needs a server-side head element, because Page.Header is null without one
			// and the Add would throw.
			wrWebReportsStatus.InnerHtml = (ObjectReferenceTracker.HtmlLogStatus());
			HtmlLink link = new HtmlLink();
			link.Href = "ApplicationThemes/Basic/WrCssResource.axd?type=WebReports&themeFolder=Basic";
			link.Attributes.Add("rel", "stylesheet");
			link.Attributes.Add("type", "text/css");
			this.Page.Header.Controls.Add(link);
		}
	}
}
