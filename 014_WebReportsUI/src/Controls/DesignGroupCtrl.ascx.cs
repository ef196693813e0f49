/*
 * Builds the server-rendered body of the group dialog. LoadCallback loads the posted report data
 * into the session's page info, loads this control through ControlLoader, and sets its page info
 * and group type. It then renders the control under an ID taken from the group type. On load the
 * control registers its script and decides whether the break selector may offer formulas. It then
 * appends a description block whose paragraph IDs depend on the group type. Page_Load reads
 * pageInfo and groupType, so both setters must run first, as LoadCallback does before rendering.
 */
using System;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public class DesignGroupCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl	GroupHeaderSelectLbl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl	BreakContainer;
		protected BreakSelectCtrl	BreakSelectCtrl;
		PageInfo					pageInfo = null;
		string						groupType;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "DesignGroupCtrl");

			// Formulas are offered only when the setup flag is on and the group is not
			// "Subreport"; a null group type compares unequal and so still allows them.
			BreakSelectCtrl.AllowFormulas = pageInfo.SetupData.General.IsShowGroupHeadersFormulaButton && (groupType != "Subreport");

			LoadData();
			UIExtentions.AddHelpKey(this, "dialogGroup");
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback(string reportData, string groupType)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			// Report data is loaded into the factory before the control is created, so the control
			// sees the posted report when it builds.
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("DesignGroupCtrl");
			DesignGroupCtrl designCtrl = (DesignGroupCtrl)controlLoader.UserControl;
			designCtrl.PageInfo = pageInfo;
			designCtrl.GroupType = groupType;

			// GroupTypeId picks the render ID; an unrecognised group type yields "".
			return controlLoader.Render(designCtrl.GroupTypeId);
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				// The break selector gets the same page info, so it must already exist when this
				// setter runs.
				BreakSelectCtrl.PageInfo = value;
			}
		}

		public string GroupType
		{
			set
			{
				groupType = value;
			}
		}

		private void LoadData()
		{
			AddDescriptiveText();
		}

		private void AddDescriptiveText()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl descriptionDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			descriptionDiv.Attributes["class"] = "wrFullWidth wrDesignGroupHeaderInfo";
			this.Controls.Add(descriptionDiv);

			// Select group header description
			System.Web.UI.HtmlControls.HtmlGenericControl groupHeaderTitle = new System.Web.UI.HtmlControls.HtmlGenericControl("p");
			groupHeaderTitle.ID = "GroupHeaderSelectInfo";
			groupHeaderTitle.Attributes["runat"] = "server";
			groupHeaderTitle.Attributes["class"] = "wrFlowLabel1";
			descriptionDiv.Controls.Add(groupHeaderTitle);

			System.Web.UI.HtmlControls.HtmlGenericControl line = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			line.Attributes["class"] = "wrLine";
			descriptionDiv.Controls.Add(line);

			System.Web.UI.HtmlControls.HtmlGenericControl groupTitle = new System.Web.UI.HtmlControls.HtmlGenericControl("p");

			// There is no default case, so an unrecognised group type leaves this paragraph
			// without an ID.
			switch (groupType)
			{
				case "Header":
					groupTitle.ID = "GroupHeaderInfo";
					break;
				case "Footer":
					groupTitle.ID = "GroupFooterInfo";
					break;
				case "Subreport":
					groupTitle.ID = "RepeatingGroupInfo";
					break;
			}

			groupTitle.Attributes["runat"] = "server";
			groupTitle.Attributes["class"] = "wrFlowLabel1";
			descriptionDiv.Controls.Add(groupTitle);
		}

		public string GroupTypeId
		{
			get
			{
				switch (groupType)
				{
					case "Header":
						return "GroupHeaderTitleLbl";
					case "Footer":
						return "GroupFooterTitleLbl";
					case "Subreport":
						return "RepeatingGroupTitleLbl";
					default:
						return "";
				}
			}
		}
	}
}
