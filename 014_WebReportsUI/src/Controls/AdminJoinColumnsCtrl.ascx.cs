/*
 * Builds an editable grid of column pairs for a join between two entities. LoadCallback sets
 * PageInfo and then calls LoadData before rendering. LoadData adds a "fromcolumn" dropdown column,
 * a "tocolumn" dropdown column and a client-plugin column, and fills each dropdown from its
 * entity's columns. It then adds one row for each existing pair, read from the string format that
 * AdminJoinCtrl builds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
	public partial class AdminJoinColumnsCtrl : UserControl
	{
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;
		protected GridCtrl ColumnsGrid;
		protected ImageBtn AddBtn;

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// existingColumnString holds pairs separated by "|~|", with the two sides of a pair
		/// separated by "|^|". Each side is split on '.', and the part at index 1 is used. For
		/// example, "A.x|^|B.y|~|A.z|^|B.w" gives two rows: x to y, and z to w. A pair without
		/// "|^|", or a side without a dot, throws IndexOutOfRangeException. Null or empty input
		/// adds no rows.
		/// </summary>
		public void LoadData(string entityFromName, string entityToName, string existingColumnString)
		{
			logger.Debug("LoadData: Begin");
			var fromCol = ColumnsGrid.Columns.AddNewColumn();
			fromCol.Resizable = true;
			fromCol.Id = "AdminJoinFromColumn";
			fromCol.Key = "fromcolumn";
			fromCol.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			LoadColumnsProcess(fromCol, entityFromName);
			var toCol = ColumnsGrid.Columns.AddNewColumn();
			toCol.Resizable = true;
			toCol.Id = "AdminJoinToColumn";
			toCol.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			toCol.Key = "tocolumn";
			LoadColumnsProcess(toCol, entityToName);
			// This column has no Key, so rows only set the two keyed cells.
			var endBlock = ColumnsGrid.Columns.AddNewColumn();
			endBlock.Template.TemplateType = HtmlTableColumnTemplateType.ClientPlugin;
			if (!string.IsNullOrEmpty(existingColumnString))
			{
				var columns = existingColumnString.Split(new string[] {"|~|"}, StringSplitOptions.None);
				foreach (var column in columns)
				{
					var columnInfo = column.Split(new string[] {"|^|"}, StringSplitOptions.None);
					var row = ColumnsGrid.Rows.AddNewRow();
					row.Cells.GetCell("fromcolumn").SelectedValue = columnInfo[0].Split('.')[1];
					row.Cells.GetCell("tocolumn").SelectedValue = columnInfo[1].Split('.')[1];
				}
			}
			logger.Debug("LoadData: End");
		}
		/// <summary>
		/// Finds the entity by name and gets the data object for its data source and object type,
		/// with the entity id as the base object name. It reads that object's columns and adds each
		/// ActualName as both the text and the value of an option. Columns whose metadata marks
		/// them NonPersisted are left out; columns without metadata are kept.
		/// </summary>
		private void LoadColumnsProcess(HtmTableColumn tableColumn, string objectEntityName)
		{
			EntityCollection entities = pageInfo.SetupData.Entities;
			Entity entity = entities.GetEntity(objectEntityName, false, true);

			string localBaseObjectName = entity.Id;
			DataObjectBase baseDataObject = DataObjectBase.GetDataObject(pageInfo, entity.DataSourceId, entity.ObjectType, false);
			baseDataObject.BaseDataObjectName = localBaseObjectName;
			EntityColumnCollection entityColumns = baseDataObject.GetEntityColumnData(localBaseObjectName, true);

			foreach (EntityColumn entityColumn in entityColumns)
			{
				EntityColumnMetadata m = pageInfo.SetupData.Entities.GetColumnMetaData(entityColumn.ActualFullName, false);
				if (m == null || m.ColumnSource !=
				    EntityColumnSource.NonPersisted)
				{
					tableColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, entityColumn.ActualName, entityColumn.ActualName));
				}
			}
		}

		public PageInfo PageInfo
		{
			get { return pageInfo; }
			set { pageInfo = value; }
		}

		/// <summary>
		/// PageInfo must be set before LoadData, because LoadColumnsProcess reads SetupData from
		/// it.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static ResponseContent LoadCallback(string entityFromName, string entityToName, string existingColumnString)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo( true);
			ControlLoader loader = new ControlLoader( pageInfo);
			loader.LoadControl( "AdminJoinColumnsCtrl" );
			AdminJoinColumnsCtrl sql = (AdminJoinColumnsCtrl)loader.UserControl;
			sql.PageInfo = pageInfo;
			sql.LoadData(entityFromName, entityToName, existingColumnString);
			return loader.Render();
		}
	}
}
