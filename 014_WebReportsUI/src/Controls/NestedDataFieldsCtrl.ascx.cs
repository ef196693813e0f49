using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api;
using WebReports.UI.Client;
using WebReports.Ajax;
using WebReports.Api.Composite.Chained;
using System.Data;
using System.Text.RegularExpressions;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Controls {
	/// <summary>
	/// Server-side tree of data objects and their fields for report building. Column nodes are
	/// built up front for entities in EntitiesToLoad, or for all of them when IncludeColumns is
	/// set; other entity nodes load their columns on demand through GetDataFieldNodesCallback.
	/// </summary>
	public class NestedDataFieldsCtrl : UserControl {
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
		private Regex CategoryRegex = new Regex(@"(?<branch>.*?)\\(?<remaining>.*)", RegexOptions.Compiled);

		#region fields
		private enum CollectionType {
			SetupData,
			Report,
			List
		}

		private class TreeImageInfo {
			public string ImageName;
			public string ImageTooltip;
		}

		private PageInfo pageInfo;

		public List<string> EntitiesToLoad = new List<string>();
		public bool ShowReportTree;
		public string DataFieldsContainerCssClass;
		public bool ShowJoinableObjects;
		public bool IncludeSearch;
		public bool IncludeColumns;
		public bool IncludeAddNodeButton;
		public bool IncludeDataFieldsTreeFormulaAddButton = true;

		public string ReportName { get; set; }
		public string ReportId { get; set; }

		protected HtmlGenericControl DataFieldsContainer;
		protected HtmlGenericControl SearchContainer;
		protected HtmlGenericControl SearchBoxContainer;
		protected HtmlInputText SearchBox;
		protected HtmlImage SearchButton;
		protected HtmlImage ClearButton;
		protected TreeCtrl DataFieldsTree;

		#endregion
		#region controlevents
		public PageInfo PageInfo {
			set {
				this.pageInfo = value;
				this.DataFieldsTree.PageInfo = value;
			}
		}
		/// <summary>
		/// The PageInfo setter must run before this, because the tree is filled from pageInfo and
		/// the setter also hands it to DataFieldsTree.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e) {
			UIUtilities.RegisterJavascriptResource(this, "NestedDataFieldsCtrl");

			// Build tree nodes only
			FillTreeFromEntities(true);

			this.DataFieldsTree.EmptyText = this.pageInfo.LanguageDict.GetInfo("DataFieldSearchNoResults").Html;
			this.DataFieldsTree.ImageCssClass = "wrTrI";
			this.DataFieldsTree.NodeCssClass = "wrNestedDataFieldsTreeDataField";
			this.DataFieldsTree.UseSelectedImages = true;
			this.DataFieldsTree.IncludeAddFormulaButton = this.IncludeDataFieldsTreeFormulaAddButton;
			this.DataFieldsTree.TreeHeaderLblId = "DataFieldsTreeHeaderLbl";

			// Needs to be here for initial PageInfo load since page load occurs before PageInfo is loaded
			this.DataFieldsContainer.Attributes["data-reportname"] = this.ReportName;
			this.DataFieldsContainer.Attributes["data-reportid"] = this.ReportId;

			if (!IncludeSearch) {
				DataFieldsTree.ContainerCssClass += " wrNestedDataFieldsTreeNoSearch";
				DataFieldsTree.TreeHeaderCssClass += " wrNestedDataFieldsTreeHeaderNoSearch"; // You have to use +=, otherwise it will sometimes overwrite existing css classes
			}

			this.DataFieldsTree.IncludeAddNodeButton = this.IncludeAddNodeButton;

			// Placeholder text for search box
			this.SearchBox.Attributes["placeholder"] = this.pageInfo.LanguageDict.GetInfo("DataFieldSearchPlaceholderText").Html;

			// Add space in between any css classes that may be applied through the container css class parameter
			if (this.DataFieldsContainerCssClass != null) {
				this.DataFieldsContainer.Attributes["class"] += " " + this.DataFieldsContainerCssClass;
			}

			this.SearchBoxContainer.Visible = this.IncludeSearch;
			this.SearchButton.Visible = this.IncludeSearch;
			this.ClearButton.Visible = this.IncludeSearch;
		}
		#endregion

		#region methods
		/// <summary>
		/// Only entities whose effective schema access is UndefinedTable are checked. For those,
		/// reading VisibleColumns throws when no column metadata exists, and that counts as an
		/// error.
		/// </summary>
		private static bool DoesEntityHaveMetadataError(Entity entity) {
			if (entity.GetEffectiveSchemaAccessType(false) != wrSchemaAccessType.UndefinedTable) { return false; }

			try {
				// The read is done only for its exception; the value is discarded.
				var _ = entity.VisibleColumns;
			} catch (WrNoMetadataColumnsDefinedException) {
				logger.ErrorFormat("There are no metadata columns defined on Entity \"{0}\", so its fields cannot be accessed from the DataFields control.  Please add metadata for all columns in the data object.", entity.Name);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Picks the icon and tooltip for a column by its data type. Any type not listed, such as a
		/// boolean or one added later, gets no icon and no tooltip.
		/// </summary>
		private static TreeImageInfo GetTreeImageInfoFromColumn(PageInfo pageInfo, EntityColumn column) {
			switch (column.FormatDataType) {
				case FormatDataType.Text:
					return new TreeImageInfo { ImageName = "TreeText.png", ImageTooltip = pageInfo.LanguageDict.GetInfo("VisualizationDataTypeText").Html };
				case FormatDataType.Date:
				case FormatDataType.DateTime:
				case FormatDataType.Time:
					return new TreeImageInfo { ImageName = "TreeDate.png", ImageTooltip = pageInfo.LanguageDict.GetInfo("VisualizationDataTypeDateTime").Html };
				case FormatDataType.Numeric:
				case FormatDataType.UnsignedBigInt:
				case FormatDataType.UnsignedInt:
				case FormatDataType.UnsignedSmallInt:
				case FormatDataType.UnsignedTinyInt:
				case FormatDataType.decimalNumeric:
				case FormatDataType.varbinary:
					return new TreeImageInfo { ImageName = "TreeNumeric.png", ImageTooltip = pageInfo.LanguageDict.GetInfo("VisualizationDataTypeNumeric").Html };
				case FormatDataType.image:
					return new TreeImageInfo { ImageName = "TreeImage.png", ImageTooltip = pageInfo.LanguageDict.GetInfo("VisualizationDataTypeImage").Html };
				default:
					return new TreeImageInfo { ImageName = null, ImageTooltip = null };
			}
		}
		#endregion

		#region internal helpers
		/// <summary>
		/// Returns the entities to show. SetupData gives every entity, Report gives the active
		/// report's entities and, if ShowJoinableObjects is set, the entities joined to them, and
		/// List gives the given ids. entityIds is required for List.
		/// </summary>
		private List<Entity> GetRequiredEntitiesCollection(CollectionType collectionType, List<string> entityIds = null) {
			List<Entity> rtn = new List<Entity>();

			// Start by populating a list of entities that we know about
			switch (collectionType) {
				case CollectionType.SetupData:
					return pageInfo.SetupData.Entities.ToList();

				case CollectionType.Report:
					// Not sure why, but the report entity collection is two different types depending on what type of report you're trying to create the tree for
					ReportEntityCollection reportEntities;
					if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.Chained) {
						reportEntities = ((ChainedReport)pageInfo.ReportObjectFactory.Active).GetEntities(true);
					} else if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.ExpressViewPage) {
						ExpressView view = ((ExpressView)pageInfo.ReportObjectFactory.Active);
						reportEntities = view.Entities;
						// Stores the cast view back as the active report object.
						pageInfo.ReportObjectFactory.Active = view;
					} else {
						reportEntities = pageInfo.Report.Entities;
					}

					if (ShowJoinableObjects) {
						// Used as a set of entity names already added, so an entity reachable
						// through several joins appears only once. The int value is never read.
						Dictionary<string, int> entityNameDict = new Dictionary<string, int>();
						ReportEntityCollection joinableEntityCollection = new ReportEntityCollection(pageInfo); // So we're not modifying the report's entity collection itself
						foreach (var entity in reportEntities) {
							int dictValue;
							if (!entityNameDict.TryGetValue(entity.Name, out dictValue)) {
								entityNameDict.Add(entity.Name, 0);
								joinableEntityCollection.Add(entity);
							}
							foreach (var joinableEntityName in pageInfo.SetupData.Joins.GetJoinedEntityNames(entity.Name)) {
								if (!entityNameDict.TryGetValue(joinableEntityName, out dictValue)) {
									entityNameDict.Add(joinableEntityName, 0);
									var joinedEntity = pageInfo.SetupData.Entities.GetEntity(joinableEntityName, false, true);
									// Joins may name entities missing from setup data; those are skipped.
									if (joinedEntity != null) {
										joinableEntityCollection.Add(joinedEntity);
									}
								}
							}
						}
						return joinableEntityCollection;
					}

					return reportEntities;

				case CollectionType.List:
					// Each id must exist; one unknown id fails the whole load instead of being
					// skipped.
					foreach (string entityId in entityIds) {
						Entity entity = pageInfo.SetupData.Entities.GetEntity(entityId, true, false);
						if (entity == null) throw new Exception(String.Format("Entity {0} could not be found in collection.", entityId));
						rtn.Add(entity);
					}
					break;
			}
			return rtn;
		}
		/// <summary>
		/// Rebuilds DataFieldsTree from scratch. Entities come from entityIds, then the active
		/// report when ShowReportTree is set, and otherwise from all setup data. When
		/// includeColumnsWithMetadataErrors is false, entities with metadata errors are left out
		/// entirely, as the search does.
		/// </summary>
		private void FillTreeFromEntities(bool includeColumnsWithMetadataErrors, List<string> entityIds = null) {
			bool includeAllColumnsLocal = this.IncludeColumns;
			bool expandChildren = false;
			DataFieldsTree.Nodes.Clear();

			List<Entity> requiredEntities;
			if (entityIds != null) {
				requiredEntities = this.GetRequiredEntitiesCollection(CollectionType.List, entityIds);
			} else if (ShowReportTree && pageInfo.ReportObjectFactory.Active != null) {
				requiredEntities = this.GetRequiredEntitiesCollection(CollectionType.Report);
			} else {
				requiredEntities = this.GetRequiredEntitiesCollection(CollectionType.SetupData);
			}

			// An API entity object replaces every entity chosen above. It is registered in setup
			// data, shown with all its columns and expanded.
			if (pageInfo.SetupData.ApiReportOptions != null && pageInfo.SetupData.ApiReportOptions.HasEntityObject) {
				Entity entity = pageInfo.SetupData.ApiReportOptions.CreateEntity(pageInfo);
				requiredEntities = new List<Entity>();
				requiredEntities.Add(entity);
				pageInfo.SetupData.AddEntityToCollection(entity);
				includeAllColumnsLocal = true;
				expandChildren = true;
			}

			foreach (Entity entity in requiredEntities) {
				bool containsMetadataError = false;
				try {
					if (DoesEntityHaveMetadataError(entity)) {
						containsMetadataError = true;
						if (!includeColumnsWithMetadataErrors) {
							continue; // move onto the next entity
						}
					}
				} catch (WrDbConnectException) { // Happens sometimes for some reason, not really sure why, prevents any crashes so will include for now
					continue;
				}
				// Custom clones are checked against the security of the data object they were
				// cloned from, so a clone is allowed exactly when its source is.
				string dataObjectId = (!String.IsNullOrEmpty(entity.ClonedFrom) && entity.Affinity == ObjectAffinity.Custom) ? entity.ClonedFrom : entity.Id;

				bool allowReportCustomSQLObject = pageInfo.SetupData.Roles.ActiveRole.Security.IncludeReportCustomSQLObjects;
				bool isCustomSQLObject = entity.Affinity == ObjectAffinity.Custom && entity.ObjectType == "sql";

				// Custom SQL objects skip the data object allow list. They are shown only if the
				// role or the general setting allows report custom SQL objects.
				if (isCustomSQLObject || pageInfo.SetupData.Roles.ActiveRole.Security.DataObjects.IsAllowed(dataObjectId)) {
					if (isCustomSQLObject && !allowReportCustomSQLObject && !pageInfo.SetupData.General.IsAllowReportCustomSQLObjects) {
						continue; // move onto the next entity
					}

					// No category (empty or none) counts as uncategorised. An entity with categories gets
					// one node under each category path.
					if (string.IsNullOrEmpty(entity.Category)) {
						List<TreeNode> columnNodes = null;
						if (includeAllColumnsLocal || EntitiesToLoad.IndexOf(entity.Name) != -1) {
							columnNodes = GetEntityColumnTreeNodes(pageInfo, entity.Name);
							// If null, immediately move onto next entity,  because we're going to skip this one
							// Can happen if no metadata defined, or can't connect to the view object, etc
							if (columnNodes == null) { continue; }
						}

						TreeNode entityNode = AddEntityNode(entity, DataFieldsTree.Nodes, containsMetadataError);
						entityNode.Expanded = expandChildren;
						if (includeAllColumnsLocal || EntitiesToLoad.IndexOf(entity.Name) != -1) {
							entityNode.Nodes.AddRange(columnNodes);
						}
					} else {
						foreach (var category in entity.Categories) {
							List<TreeNode> columnNodes = null;
							if (includeAllColumnsLocal || EntitiesToLoad.IndexOf(entity.Name) != -1) {
								// The category and entity name are joined with the same separator
								// that GetEntityColumnTreeNodes splits on.
								columnNodes = GetEntityColumnTreeNodes(pageInfo, category + "|*{*}*|" + entity.Name);
								// If null, immediately move onto next entity, because we're going to skip this one
								// Can happen if no metadata defined, or can't connect to the view object, etc
								if (columnNodes == null) { continue; }
							}

							// Nested category paths use "|*{*}*|" as the level separator. For
							// example "Sales|*{*}*|East" becomes the folders Sales and then East.
							string[] categoryHierarchy = category.Split(new string[] { "|*{*}*|" }, StringSplitOptions.None);

							TreeNode categoryNode = DataFieldsTree.GetNode(categoryHierarchy, TreeNode.NodeType.Category);
							// Folders are reused when they already exist, so entities that share a
							// category path end up under one folder chain.
							if (categoryNode == null) {
								categoryNode = DataFieldsTree.CreateNodeHierarchy(categoryHierarchy, "TreeFolder.png", TreeNode.NodeType.Category);
							}

							TreeNode entityNode = AddEntityNode(entity, categoryNode.Nodes, containsMetadataError);
							entityNode.Expanded = expandChildren;
							if (includeAllColumnsLocal || EntitiesToLoad.IndexOf(entity.Name) != -1) {
								entityNode.Nodes.AddRange(columnNodes);
							}
						}
					}
				}
			}

			// Don't sort the nodes if the context menu sort column event is defined
			ReportObject report = pageInfo.ReportObjectFactory.Active;
			if (report == null || !report.ServerEvents.IsEventDefined(ServerEventType.RenderingDataFieldsSortFields)) {
				DataFieldsTree.Sort();
			}
		}
		/// <summary>
		/// Adds an entity node under parentNodes. Its columns load on the client on demand unless
		/// they were, or will be, filled in on the server, or the entity has a metadata error.
		/// </summary>
		private TreeNode AddEntityNode(Entity entity, TreeNodeCollection parentNodes, bool isMetadataError) {
			string entityTooltip = pageInfo.LanguageDict.GetInfo(entity.ObjectDescription, true).Tooltip;
			TreeNode entityNode = new TreeNode(TreeNode.NodeType.Entity);
			entityNode.Attributes.Add("data-entityid", entity.Id); // Used to get the columns of leaf entities at runtime
			entityNode.Text = entity.Name;
			entityNode.CssClass = "wrTrNd";
			entityNode.ImageName = isMetadataError ? "TreeError.png" : "TreeEntity.png";
			entityNode.ImageTooltip = isMetadataError ? pageInfo.LanguageDict.GetInfo("DataFieldMissingMetadata").Html : null;
			entityNode.NodeTooltip = !String.IsNullOrEmpty(entityTooltip) ? entityTooltip : entity.ObjectDescription;
			entityNode.LoadChildrenDynamically = !EntitiesToLoad.Contains(entity.Name) && !IncludeColumns && !isMetadataError;
			entityNode.Attributes.Add("data-entitynode", "");
			entityNode.Attributes.Add("data-color", entity.Color.Name);
			parentNodes.Add(entityNode);
			return entityNode;
		}
		/// <summary>
		/// fullName is either "entity" or "category path|*{*}*|entity", split at the last
		/// separator. Returns an empty list when the entity is not found or the active role may not
		/// use it, a single message node when no columns are visible, and null on metadata,
		/// connection or scheduler errors; callers treat null as a reason to skip the entity.
		/// </summary>
		public static List<TreeNode> GetEntityColumnTreeNodes(PageInfo pageInfo, string fullName) {
			var splitResult = fullName.LastIndexOf("|*{*}*|");
			string category = splitResult != -1 ? fullName.Substring(0, splitResult) : "";
			string entityName = splitResult != -1 ? fullName.Substring(splitResult + "|*{*}*|".Length) : fullName;

			List<TreeNode> nodes = new List<TreeNode>();
			pageInfo.LoadLanguageDict();
			Entity entity = pageInfo.SetupData.Entities.GetEntity(pageInfo, category, entityName);
			if (entity == null) {
				// We want to support looking into Entities that may not exist in Business Views that further call the DataFields control through embedded cohorts, FU emails, realtime most recently modified dashboards, etc.
				entity = pageInfo.SetupData.Entities.GetEntity(pageInfo, string.Empty, entityName);
			}
			if (entity == null) {
				logger.Error("Entity '" + fullName + "' could not be found in collection.");
				return nodes;
			}
			// A data object the active role may not use lists no columns, by the same rule as the tree.
			string dataObjectId = (!String.IsNullOrEmpty(entity.ClonedFrom) && entity.Affinity == ObjectAffinity.Custom) ? entity.ClonedFrom : entity.Id;
			bool isCustomSQLObject = entity.Affinity == ObjectAffinity.Custom && entity.ObjectType == "sql";
			bool allowed = isCustomSQLObject
				? (pageInfo.SetupData.Roles.ActiveRole.Security.IncludeReportCustomSQLObjects || pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
				: pageInfo.SetupData.Roles.ActiveRole.Security.DataObjects.IsAllowed(dataObjectId);
			if (!allowed) {
				return nodes;
			}

			try {
				if (entity.VisibleColumns.Count == 0) {
					nodes.Add(new TreeNode(TreeNode.NodeType.Any) { CssClass = "wrTrNdI", ImageName = null, Checkbox = false, Text = pageInfo.LanguageDict.GetInfo("DashboardDockDataFieldsNoFieldsVisible").Html });
					return nodes;
				}
				foreach (EntityColumn column in entity.VisibleColumns) {
					TreeNode columnNode = new TreeNode(TreeNode.NodeType.Any) {
						CssClass = "",
						ImageName = GetTreeImageInfoFromColumn(pageInfo, column).ImageName,
						ImageTooltip = GetTreeImageInfoFromColumn(pageInfo, column).ImageTooltip,
						NodeTooltip = entity.ColumnMetadatas.GetColumnDescription(column.Name),
						Checkbox = false,
						Text = column.Name
					};
					columnNode.Attributes.Add("data-leaf", "1"); // Needed only for Grid Add
					columnNode.Attributes.Add("data-datatype", EntityColumn.GetDataType(column.FormatDataType));
					columnNode.Attributes.Add("data-fullfieldname", column.FullName);
					columnNode.Attributes.Add("data-iscustomcolumn", column.IsLanvalinFormula.ToString());

					// Check if this column has metadata
					// Images can't be filterable or sortable
					EntityColumnMetadata metadata = entity.ColumnMetadatas.GetMetadata(column.ActualName, false);
					// A column with no metadata counts as filterable; only an explicit No turns it
					// off. Image columns are never marked.
					if ((metadata == null || !(metadata.IsFilterable == FilterableType.No)) && column.FormatDataType != FormatDataType.image) {
						columnNode.Attributes.Add("data-isfilterable", "");
					}
					metadata = entity.ColumnMetadatas.GetMetadata(column.ActualName, false);
					if ((metadata == null || !(metadata.IsSortable == ConditionalBoolean.No)) && column.FormatDataType != FormatDataType.image) {
						columnNode.Attributes.Add("data-issortable", "");
					}
					nodes.Add(columnNode);
				}

				return nodes;
			} catch (WrNoMetadataColumnsDefinedException docDataEx) {
				logger.Error("Error loading columns for entity '" + fullName + "' because no metadata is defined for the entity.", docDataEx);
				return null; // Don't show this node in the tree if data fields tree was loaded through embedded dashboards...since the user can't fix it anyway
			} catch (WrDbConnectException docDataEx) {
				logger.Error("Error loading columns for entity '" + fullName + ".'  There may be an issue communicating with the data source.", docDataEx);
				return null; // Don't show this node in the tree if data fields tree was loaded through embedded dashboards...since the user can't fix it anyway
			} catch (WrSchedulerException wrEx) {
				logger.Error(wrEx);
				return null;
			}
		}
		#endregion

		#region callbacks
		/// <summary>
		/// Renders the whole control. When reportData is given, it loads that report as active and
		/// forces the report tree with all columns.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static ResponseContent LoadCallback(bool includeAddNodeButton, bool includeSearch, string reportData, bool includeAllColumns, List<string> entitiesToLoad, ClientApiReportOptions apiReportOptions) {
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			using (new PerfLog("NestedDataFieldsCtrl.LoadCallback", pageInfo, PerfLog.Level.DEBUG)) {
				ControlLoader loader = new ControlLoader(pageInfo);
				loader.LoadControl("NestedDataFieldsCtrl");
				NestedDataFieldsCtrl ctrl = (NestedDataFieldsCtrl)loader.UserControl;
				ctrl.PageInfo = pageInfo;
				ctrl.IncludeAddNodeButton = includeAddNodeButton;
				ctrl.IncludeSearch = includeSearch;
				ctrl.IncludeColumns = includeAllColumns;
				// A null list from the client is replaced so the Contains and IndexOf calls do not
				// fail.
				ctrl.EntitiesToLoad = entitiesToLoad == null ? new List<string>() : entitiesToLoad;
				if (reportData != null) {
					ctrl.ShowReportTree = true;
					ctrl.IncludeColumns = true;
					pageInfo.ReportObjectFactory.LoadFromData(reportData);
				}

				if (apiReportOptions != null) {
					pageInfo.SetupData.ApiReportOptions = apiReportOptions.ConvertToApiReportOptions();
				}

				return loader.Render();
			}
		}
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static List<ClientTreeNode> GetDataFieldNodesCallback(string fullName, string reportName, string reportId) {
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			if (reportName != null) { // Support for loading the nodes of embedded dashboards...tree is loaded or searched but there is no report object initialized at the time, but we still want to support viewing columns
				pageInfo.ReportObjectFactory.LoadFromRepository(reportName, false);
			}
			List<TreeNode> nodes = GetEntityColumnTreeNodes(pageInfo, fullName);
			// A null result means a load error and is shown as a user message. An empty list, for
			// an entity that was not found, is returned as is.
			if (nodes == null) { throw new WrUserMessage("ErrorLoadingColumns"); }
			return nodes.Select(delegate (TreeNode node) { return ClientTreeNode.Load(node); }).ToList();
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static ClientTree SearchCallback(string searchText, List<string> entityIds = null) {
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("NestedDataFieldsCtrl");
			NestedDataFieldsCtrl ctrl = (NestedDataFieldsCtrl)loader.UserControl;
			ctrl.PageInfo = pageInfo;
			ctrl.IncludeColumns = true; // We want to search through the columns, so we have to include them, then filter on them
			ctrl.FillTreeFromEntities(false, entityIds);
			ctrl.DataFieldsTree.Nodes.Filter(searchText);
			foreach (TreeNode child in ctrl.DataFieldsTree.Nodes) {
				child.ExpandAll();
			}
			return ClientTree.Load(ctrl.DataFieldsTree);
		}
		#endregion
	}
}
