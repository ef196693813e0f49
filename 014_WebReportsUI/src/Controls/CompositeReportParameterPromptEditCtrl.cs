/*
 * Builds the edit widget hosted in each row's prompt cell of the parameter grid: an outer div
 * holding two hidden divs, one with an EditCtrl for entering a parameter value and one with a
 * TextInputGridItemCtrl for entering prompt text. Page_Load builds the tree without rendering the
 * children, while the public RenderControl() rebuilds it and renders both children as well.
 */
using System;
using WebReports.Api;
using WebReports.Api.Common;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
	public class CompositeReportParameterPromptEditCtrl : CustomUserControl
	{
		/// <summary>
		/// Handed to the EditCtrl when the tree is built, so it has to be assigned before Page_Load
		/// or RenderControl runs; otherwise the EditCtrl receives null.
		/// </summary>
		PageInfo pageInfo = null;
		public PageInfo PageInfo
		{
			set { pageInfo = value; }
		}
		protected void Page_Load(object sender, EventArgs e)
		{
			RenderControl(false);
		}
		public void RenderControl()
		{
			RenderControl(true);
		}
		protected override void RenderControl(bool renderChildren)
		{
			// Clearing first lets repeated calls rebuild the tree instead of adding a second copy
			// of it.
			Controls.Clear();
			HtmlGenericControl mainContainer = new HtmlGenericControl("div");
			Controls.Add(mainContainer);
			HtmlGenericControl promptValueContainer = new HtmlGenericControl("div");
			mainContainer.Controls.Add(promptValueContainer);
			promptValueContainer.ID = "ParameterValueContainer";
			// Both containers start hidden through an inline style; nothing in this class ever
			// shows them.
			promptValueContainer.Style["display"] = "none";
			EditCtrl promptValueCtrl = new EditCtrl();
			promptValueContainer.Controls.Add(promptValueCtrl);
			promptValueCtrl.HideBorder = true;
			promptValueCtrl.Id = "EditCtrlContainer";
			promptValueCtrl.CssClass = "wrParameterValueEditCtrlContainer";
			promptValueCtrl.PageInfo = pageInfo;
			promptValueCtrl.ShowDataDropdownBtn = true;
			promptValueCtrl.MangleEditIds = true;
			HtmlGenericControl promptTextContainer = new HtmlGenericControl("div");
			mainContainer.Controls.Add(promptTextContainer);
			promptTextContainer.ID = "PromptTextContainer";
			promptTextContainer.Style["display"] = "none";
			TextInputGridItemCtrl promptTextCtrl = new TextInputGridItemCtrl();
			promptTextContainer.Controls.Add(promptTextCtrl);
			// Only the public parameterless overload passes true.
			if (renderChildren)
			{
				promptValueCtrl.RenderControl();
				promptTextCtrl.RenderControl();
			}
		}
	}
}
