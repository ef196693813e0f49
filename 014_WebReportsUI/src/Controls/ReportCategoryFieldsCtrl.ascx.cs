/*
 * Shows the field list of one setup data object when it is added to the report under a chosen
 * category. LoadCallback sets the page state, category and entity name before rendering, because
 * Page_Load reads all three. Loading then adds a clone of the setup entity, tagged with that
 * category, to the report's entities and lists the original's column names as tree nodes.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportCategoryFieldsCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected TreeCtrl DataFieldsTree;
		private PageInfo pageInfo;
		private string categoryName;
		private string entityName;

		protected void Page_Load(object sender, EventArgs e)
		{
			Entity orgEntity = pageInfo.SetupData.Entities.GetEntity(entityName, false, true);
			// An unknown entity name adds nothing to the report and leaves the tree empty.
			if (orgEntity != null)
			{
				Entity entity = orgEntity.Clone();
				entity.Category = categoryName;
				pageInfo.Report.Entities.Add(entity);

				int rowCount = orgEntity.GetRowCountForDisplay(Entity.ColumnTypeFilter.None);
				for (int rowI = 0; rowI < rowCount; rowI++)
				{
					var treeNode = new TreeNode(TreeNode.NodeType.Any);
					treeNode.Html = orgEntity.GetColumn(rowI).Name;
					DataFieldsTree.Nodes.Add(treeNode);
				}
			}
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}

		public string CategoryName
		{
			set
			{
				categoryName = value;
			}
		}

		public string EntityName
		{
			set
			{
				entityName = value;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadCallback(string categoryName, string entityName)
		{
			var pageInfo = SessionVar.GetPageInfo(true);

			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("ReportCategoryFieldsCtrl");
			var ctrl = (ReportCategoryFieldsCtrl)loader.UserControl;
			ctrl.PageInfo = pageInfo;
			ctrl.CategoryName = categoryName;
			ctrl.EntityName = entityName;
			var response = loader.Render();
			// The entity name, HTML-encoded, is returned as the response's language HTML.
			response.LanguageData.Html = HttpUtility.HtmlEncode(entityName);

			return response;
		}
	}
}
