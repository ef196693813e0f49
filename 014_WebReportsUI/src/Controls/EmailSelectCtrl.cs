/*
 * Lists the email addresses from EmailAddressList as tree nodes, with a different icon for
 * distribution groups and single people. The static LoadCallback builds the control through
 * ControlLoader for an Ajax request, gives it the session's PageInfo and returns the rendered
 * content.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls {
    public class EmailSelectCtrl : System.Web.UI.UserControl {
		protected HtmlGenericControl MainDiv;
		
		protected TreeCtrl EmailTree;
		protected ImageBtn AddBtn;
		private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden instances skip script registration and the email lookup.
            if (Visible) {
				UIUtilities.RegisterJavascriptResource(this, "EmailSelectCtrl");
                LoadData();
            }
        }
		
        PageInfo PageInfo {
            set { pageInfo = value; }
        }

        private void LoadData()
        {
            EmailAddressList emailList = new EmailAddressList(pageInfo);
            List<EmailAddress> emails = emailList.GetEmailList();
            foreach (EmailAddress email in emails) {
                // Each address becomes a node labelled with its formatted address; groups and
                // people get different icons.
                TreeNode node = new TreeNode(email.FormattedAddress, TreeNode.NodeType.Any) {
                    ImageName = email.IsDistributionGroup ? "TreeEmailGroup.png" : "TreeEmailPerson.png"
                };
                EmailTree.Nodes.Add(node);
            }
        }

		[AjaxMethod()]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader loader = new ControlLoader(pageInfo);
			
			EmailSelectCtrl ctrl = (EmailSelectCtrl)loader.LoadControl("EmailSelectCtrl");
			
			// LoadData reads pageInfo, so the private field is assigned directly before the loader
			// renders the control.
			ctrl.pageInfo = pageInfo;
			
			return loader.Render();
		}
	}
}
