/*
 * Builds two matching trees of entities, one to pick the join's from side and one for its to side.
 * When setup holds exactly one data source, the entities are listed flat. Otherwise each entity is
 * placed under a parent node named after its data source. LoadCallback gets the page info from
 * session, fills both trees and renders the control for an Ajax request.
 */
using System;
using System.Web.UI;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;

using Newtonsoft.Json;

namespace WebReports.UI.Controls
{
    public partial class AdminJoinNameCtrl : UserControl
    {
        #region Private instance variables

        private PageInfo pageInfo;

        private readonly static Logger logger = Log.GetLogger("Lanvalin Logger");

        #endregion

        #region Protected control methods

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminJoinNameCtrl" });
        }

        #endregion

        #region Public methods

        public void LoadData(
            string fromName,
            string toName)
        {
            // Clearing both trees first lets a repeat call rebuild them instead of adding
            // duplicates.
            logger.Debug("LoadData: Start");

            JoinFromNameTree.Nodes.Clear();
            JoinToNameTree.Nodes.Clear();

            bool includeDataSource = false;
            TreeNodeCollection fromNodes = null;
            TreeNodeCollection toNodes = null;

            // With a single data source, grouping adds nothing, so both trees act as list boxes
            // and entities go straight into the root collections.
            if (pageInfo.SetupData.DataSources.Count == 1)
            {
                includeDataSource = true;
                JoinFromNameTree.TreatAsListBox = JoinToNameTree.TreatAsListBox = true;

                fromNodes = JoinFromNameTree.Nodes;
                toNodes = JoinToNameTree.Nodes;
            }

            DataSourceCollection sources = pageInfo.SetupData.DataSources;
            var entities = pageInfo.SetupData.Entities.ToList();
            // Sorts by data source name joined to display name, so entities are grouped by source
            // and ordered by name inside it; source "Sales" with "Orders" compares as
            // "SalesOrders". The source is looked up again on every comparison.
            entities.Sort((x, y) => (sources.GetItem(x.DataSourceId).Name + x.DbDisplayName).CompareTo((sources.GetItem(y.DataSourceId).Name + y.DbDisplayName)));

            foreach (Entity entity in entities)
            {
                DataSource source = pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId);

                // In the grouped case, fromNodes and toNodes are pointed at the current source's
                // parent node on each pass.
                if (!includeDataSource)
                {
                    string dataSourceName;

                    dataSourceName = source.Name;

                    // Both trees are searched for an existing parent node with a one-element path
                    // holding the source name.
                    TreeNode fromNode = JoinFromNameTree.Nodes.GetNode(new[] { dataSourceName });
                    TreeNode toNode = JoinToNameTree.Nodes.GetNode(new[] { dataSourceName });

                    // Only the from tree's result is checked. The to tree is always built in the
                    // same steps, so the two trees stay in step and toNode is found whenever
                    // fromNode is.
                    if (fromNode == null)
                    {
                        fromNode = new TreeNode(dataSourceName);
                        toNode = new TreeNode(dataSourceName);

                        // The data-master attribute marks a grouping node, as opposed to an entity
                        // node.
                        fromNode.Attributes["data-master"] = "1";
                        toNode.Attributes["data-master"] = "1";

                        JoinFromNameTree.Nodes.Add(fromNode);
                        JoinToNameTree.Nodes.Add(toNode);
                    }

                    fromNodes = fromNode.Nodes;
                    toNodes = toNode.Nodes;
                }

                TreeNode newFromTreeNode = new TreeNode(entity.DbDisplayName);
                newFromTreeNode.Attributes["data-name"] = entity.Name;
                newFromTreeNode.Attributes["data-objectid"] = entity.Id;
                // The data-allowfull flag is "0" for sources whose DbType is "mysql" and "1" for
                // all others, and is given to the client script on each entity node.
                newFromTreeNode.Attributes["data-allowfull"] = source.DbType != "mysql" ? "1" : "0";

                TreeNode newToTreeNode = new TreeNode(entity.DbDisplayName);
                newToTreeNode.Attributes["data-name"] = entity.Name;
                newToTreeNode.Attributes["data-objectid"] = entity.Id;
                newToTreeNode.Attributes["data-allowfull"] = source.DbType != "mysql" ? "1" : "0";

                // Each entity gets an identical node in both trees, so either side can choose any
                // entity.
                fromNodes.Add(newFromTreeNode);
                toNodes.Add(newToTreeNode);
            }

            // Selection depends only on fromName; when it is set, toName is also selected, and all
            // nodes along the path are expanded.
            if (fromName != null)
            {
                JoinFromNameTree.SetSelectedNode(new[] { fromName }, TreeCtrl.ExandNodesType.All);
                JoinToNameTree.SetSelectedNode(new[] { toName }, TreeCtrl.ExandNodesType.All);
            }

            logger.Debug("LoadData: End");
        }

        #endregion

        #region Public properties

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #endregion

        #region Ajax methods
        [WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.ReadOnly, false)]
        public static ResponseContent LoadCallback(
            string fromName,
            string toName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminJoinNameCtrl");

            AdminJoinNameCtrl ctrl = (AdminJoinNameCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;

            ctrl.LoadData(fromName, toName);

            return loader.Render();
        }

        #endregion
    }
}
