/*
 * Builds the tree of data objects a user may add to the report, grouped into nested category
 * folders, then marks which ones can still be chosen. LoadData fills the tree from the setup
 * entities the active role allows, sorts it, and removes nodes named after report-level clones. It
 * then disables categories and objects according to the one-category and joined-object settings.
 * Category paths use the |*{*}*| separator between levels, and GetCategory walks such a path down
 * the tree one level at a time.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Api;
using WebReports.Api.Reports;
using WebReports.UI;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportCategoriesTreeCtrl : System.Web.UI.UserControl
	{
		protected TreeCtrl CategoriesTree;
		private PageInfo pageInfo;

		/// <summary>
		/// Splits a category path at its first separator because the branch group is lazy: for
		/// A|*{*}*|B|*{*}*|C, branch is A and remaining is B|*{*}*|C.
		/// </summary>
		private Regex CategoryRegex = new Regex(String.Format("(?<branch>.*?){0}(?<remaining>.*)", Regex.Escape("|*{*}*|")), RegexOptions.Compiled);

		protected void Page_Load(object sender, EventArgs e)
		{
			LoadData();
			CategoriesTree.PageInfo = pageInfo;
			CategoriesTree.SearchMode = TreeCtrl.SearchModes.FilterTree;
			CategoriesTree.IncludeAddNodeButton = true;
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}

		protected void LoadData()
		{
			CategoriesTree.Nodes.Clear();

			foreach (Entity entity in pageInfo.SetupData.Entities)
			{
				var customSQLCat = pageInfo.SetupData.Roles.ActiveRole.Security.IncludeReportCustomSQLObjects;
				var isCustomSQL = entity.Affinity == ObjectAffinity.Report && entity.ObjectType == "sql";
				// Custom SQL objects skip the role's data object check, but they are still dropped
				// unless either the role's security or the general setup allows them.
				if (isCustomSQL || pageInfo.SetupData.Roles.ActiveRole.Security.DataObjects.IsAllowed(entity.Id))
				{
					if (isCustomSQL && !customSQLCat && !pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
						continue;

					if (String.IsNullOrWhiteSpace(entity.Category))
					{
						AddEntityNode(entity, CategoriesTree.Nodes);
					}
					else
					{
						// An entity may sit in several categories separated by commas, each one a
						// path; a Category of "A,B|*{*}*|C" adds the entity under A and also under
						// B then C, creating missing folders.
						var categories = entity.Category.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

						foreach (var cat in categories)
						{
							var categoryArray = cat.Split(new string[] { "|*{*}*|" }, StringSplitOptions.None);
							var node = CategoriesTree.GetNode(categoryArray, TreeNode.NodeType.Category);
							if (node == null)
							{
								node = CategoriesTree.CreateNodeHierarchy(categoryArray, "TreeFolder.png", TreeNode.NodeType.Category);
							}
							AddEntityNode(entity, node.Nodes);
						}
					}
				}
			}
			CategoriesTree.Sort();

			foreach (Entity entity in pageInfo.Report.Entities)
			{
				// Any tree node whose text equals the name of a report-level clone is removed, at
				// whatever depth it sits.
				if (entity.Affinity == ObjectAffinity.Report && !String.IsNullOrEmpty(entity.ClonedFrom))
				{
					RemoveEntityNode(CategoriesTree.Nodes, entity.Name);
				}
			}

			SetSelectableEntities();
		}

		private void AddEntityNode(Entity entity, TreeNodeCollection parentNodes)
		{
			string desc = pageInfo.LanguageDict.GetInfo(entity.ObjectDescription, true).Tooltip;
			TreeNode treeNode = new TreeNode(TreeNode.NodeType.Entity);
			treeNode.Text = entity.Name;
			treeNode.CssClass = "wrTrNd";
			treeNode.ImageName = "TreeEntity.png";
			treeNode.NodeTooltip = !String.IsNullOrEmpty(desc) ? desc : entity.ObjectDescription;
			treeNode.Attributes.Add("data-leaf", "1");
			parentNodes.Add(treeNode);
		}

		private void SetSelectableEntities()
		{
			if (!pageInfo.SetupData.General.IsDetectJoinedObjects
				&& !pageInfo.SetupData.General.IsOneCategoryLimit)
				return;

			// An empty report has nothing to restrict against, so every category and object is
			// enabled.
			if (pageInfo.Report.Entities.Count == 0)
			{
				EnableCategory("", true);
				return;
			}

			string category = pageInfo.Report.Entities.GetSingleCategory();

			// With the one-category limit on and a single category in use, everything is disabled,
			// and then only that category's folder and its descendants are enabled again.
			if (pageInfo.SetupData.General.IsOneCategoryLimit
				&& !String.IsNullOrEmpty(category))
			{
				EnableCategory("", false);
				EnableCategory(category, true);
			}

			if (pageInfo.SetupData.General.IsDetectJoinedObjects)
			{
				// Join detection works inside that category's folder when it is found, otherwise
				// over the whole tree. All objects there are disabled first, and each report
				// entity then re-enables the setup objects joined to it that the report doesn't
				// hold yet, plus its own node when aliases are shown and it isn't a clone.
				TreeNodeCollection container = CategoriesTree.Nodes;
				if (pageInfo.SetupData.General.IsOneCategoryLimit
					&& !String.IsNullOrEmpty(category))
				{
					var node = GetCategory(category);
					if (node != null)
					{
						container = node.Nodes;
					}
				}

				EnableEntity(container, "", false);

				foreach (Entity entity in pageInfo.Report.Entities)
				{
					if (pageInfo.SetupData.General.IsShowCategoryAlias
						&& pageInfo.Report.ReportType != wrReportType.Dashboard
						&& String.IsNullOrEmpty(entity.ClonedFrom))
					{
						EnableEntity(container, entity.Name, true);
					}

					var joinedEntityNames = pageInfo.SetupData.Joins.GetJoinedEntityNames(entity.Name);
					foreach (string joinedName in joinedEntityNames)
					{
						if (pageInfo.Report.Entities.GetEntity(joinedName, false, true) == null)
						{
							EnableEntity(container, joinedName, true);
						}
					}
				}
			}
		}

		private void RemoveEntityNode(TreeNodeCollection entityNodes, string entityName)
		{
			// Removes the first matching node at each level it scans and descends into branches
			// that don't match, so matches in different branches can each be removed; returning
			// right after Remove stops enumerating a collection that has just changed.
			foreach (TreeNode treeNode in entityNodes)
			{
				if (entityName == treeNode.Text)
				{
					entityNodes.Remove(treeNode);
					return;
				}
				else if (treeNode.Nodes.Count > 0)
				{
					RemoveEntityNode(treeNode.Nodes, entityName);
				}
			}
		}

		private void EnableEntity(string entityName, bool isEnabled)
		{
			EnableEntity(CategoriesTree.Nodes, entityName, isEnabled);
		}

		private void EnableEntity(TreeNodeCollection nodes, string entityName, bool isEnabled)
		{
			foreach (TreeNode treeNode in nodes)
			{
				if (!treeNode.Leaf)
				{
					EnableEntity(treeNode.Nodes, entityName, isEnabled);
				}
				else
				{
					// An empty name matches every leaf, which is how a whole container is disabled
					// at once.
					if (String.IsNullOrEmpty(entityName) || treeNode.Text == entityName)
					{
						treeNode.Disabled = !isEnabled;
					}
				}
			}
		}

		private void EnableCategory(string category, bool isEnabled)
		{
			if (String.IsNullOrEmpty(category))
			{
				EnableCategory(CategoriesTree.Nodes, isEnabled);
				return;
			}

			TreeNode treeNode = GetCategory(category);

			if (treeNode != null)
			{
				treeNode.Disabled = !isEnabled;
				EnableCategory(treeNode.Nodes, isEnabled);
			}
		}

		private void EnableCategory(TreeNodeCollection nodes, bool isEnabled)
		{
			foreach (TreeNode treeNode in nodes)
			{
				treeNode.Disabled = !isEnabled;
				EnableCategory(treeNode.Nodes, isEnabled);
			}
		}

		private TreeNode GetCategory(string category)
		{
			return GetCategory(CategoriesTree.Nodes, category);
		}

		private TreeNode GetCategory(TreeNodeCollection nodes, string category)
		{
			foreach (TreeNode treeNode in nodes)
			{
				if (!treeNode.Leaf)
				{
					if (treeNode.Text == category)
					{
						return treeNode;
					}
					else
					{
						Match match = CategoryRegex.Match(category);
						if (match.Success && match.Groups["branch"].Value == treeNode.Text)
						{
							var subNode = GetCategory(treeNode.Nodes, match.Groups["remaining"].Value);
							if (subNode != null)
							{
								return subNode;
							}
						}
					}
				}
			}
			return null;
		}
	}
}
