/*
 * Tutorial control on the express-view designer base. Page_Load registers the tip and tutorial
 * scripts, and LoadCallback builds and renders a fresh instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class ExpressViewTutorial : BaseDesignCtrl
	{
		protected HtmlGenericControl EVTutorialSupertitle;
		protected HtmlGenericControl EVTutorialTitle;
		protected HtmlGenericControl EVTutorialCaption;
		protected HtmlGenericControl EVTutorialSkip;

        protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new []{"TipCtrl", "TutorialCtrl" });
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback()
		{
			// Initialize is given the session's PageInfo before rendering. Unlike the other
			// callbacks, no key is passed to Render.
			PageInfo pi = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pi);
			loader.LoadControl("ExpressViewTutorial");
			((ExpressViewTutorial)loader.UserControl).Initialize(pi);
			return loader.Render();
		}
	}
}
