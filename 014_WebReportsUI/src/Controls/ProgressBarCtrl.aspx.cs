/*
 * Server-side progress bar user control whose only work is registering its client script resource
 * each time the page loads.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Renders a horizontal status bar.
	/// </summary>
	public class ProgressBarCtrl : UserControl
	{
		protected HtmlGenericControl MainDiv;

		protected void Page_Load(object sender, EventArgs e)
		{
            // Runs on every load, postbacks included, since there is no IsPostBack check.
            UIUtilities.RegisterJavascriptResource(this, "ProgressBarCtrl");
		}
    }
}
