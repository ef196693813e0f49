/*
 * Builds cached column metadata in bulk for every entity of one data source and reports the
 * outcome as HTML. LoadCallback creates the control, sets PageInfo and DataSourceId, renders it,
 * and only then attaches GetData's entity list. Rendering runs Page_Load, which fills that list,
 * so the order of those calls matters. Page_Load skips entities that cannot be updated or that
 * already have metadata, adds every fetched column as physical metadata, and saves the admin data
 * once at the end.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using System.Text;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
	public partial class AdminBulkMetaDataCtrl : UserControl
	{
		private PageInfo pageInfo;
		public PageInfo PageInfo { get { return pageInfo; } set { pageInfo = value; } }
		private string DataSourceId;
		protected HtmlGenericControl AdminMasterInner;

		/// <summary>
		/// One entry per processed entity, including those whose column load failed, since the
		/// entry is added after the try/catch.
		/// </summary>
		List<EntityDetail> entityDetailsList = new List<EntityDetail>();

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminBulkMetaDataCtrl" });

			// DataSourceId must be set before rendering; int.Parse throws if it is not numeric.
			var dataSource = pageInfo.SetupData.DataSources.GetItem(int.Parse(DataSourceId));
			var sb = new StringBuilder("<h2>" + string.Format(pageInfo.LanguageDict.GetInfo("AdminMetadataProcessDataSourceMsg").Html, dataSource.Name) + "</h2><ul>");
			foreach (var entity in pageInfo.SetupData.Entities)
			{
				if (entity.DataSourceId != dataSource.Id)
				{
					continue;
				}

				if (!entity.IsUpdatable)
				{
					sb.Append("<li>" + string.Format(pageInfo.LanguageDict.GetInfo("AdminMetadataCannotUpdateMsg").Html, entity.DbName) + "</li>");
					continue;
				}

				// Entities that already have column metadata are reported and left unchanged.
				if (entity.ColumnMetadatas != null && entity.ColumnMetadatas.Count > 0)
				{
					sb.Append("<li>" + string.Format(pageInfo.LanguageDict.GetInfo("AdminMetadataHasMetadataMsg").Html, entity.DbName) + "</li>");
					continue;
				}
				sb.Append("<li>" + string.Format(pageInfo.LanguageDict.GetInfo("AdminMetadataProcessObjectMetadataMsg").Html, entity.DbName) + "<ul>");
				try
				{
					var dataObject = DataObjectBase.GetDataObject(pageInfo, entity.ObjectType, dataSource.DbType, dataSource.DataConnStr);
					dataObject.BaseDataObjectName = entity.DbName;
					var newCols = dataObject.GetEntityColumnData(entity.Id, true);
					foreach (var column in newCols)
					{
						var metadata = new EntityColumnMetadata(column.Name)
						{
							ColumnType = column.DataTypeString,
							ColumnSource = EntityColumnSource.Physical
						};
						entity.ColumnMetadatas.Add(column.Name, metadata);
						sb.Append("<li>" + string.Format(pageInfo.LanguageDict.GetInfo("AdminMetadataAddColumnInfoMsg").Html, column.Name, column.DataTypeString) + "</li>");
					}
					// The entity is marked cached only after all its columns are added. A failure
					// part-way leaves the columns already added in place.
					entity.SchemaAccessType = wrSchemaAccessType.Cached;
				}
				catch (Exception ex)
				{
					// A failure is shown as an error item for this entity only, and the loop moves
					// on to the next one.
					sb.Append("<li><span class=\"wrBulkMetadataError\">" + string.Format(PageInfo.LanguageDict.GetInfo("AdminErrorLoadingColumnsMsg").Html, entity.DbName, ex.Message) +
						"</span></li>");
				}
				sb.Append("</ul></li>");
				entityDetailsList.Add(new EntityDetail { entityName = entity.Name, sourceId = (entity.DataSourceId.ToString()), imageName = AdminMainTreeCtrl.GetObjectImageName(pageInfo, entity), toolTip = AdminMainTreeCtrl.GetObjectToolTip(pageInfo, entity) });
			}
			sb.Append("</ul>");

			AdminMasterInner.InnerHtml = sb.ToString();
			// Saved once, after every entity has been handled.
			PageInfo.SetupData.SaveAdminData();
		}

		internal class EntityDetail
		{
			public string entityName;
			public string imageName;
			public string toolTip;
			public string sourceId;
		}

		internal class Data
		{
			public EntityDetail[] entityDetails;
		}

		/// <summary>
		/// Packs the entity details gathered during Page_Load; it is empty if called before the
		/// control renders.
		/// </summary>
		internal Data GetData()
		{
			return new Data { entityDetails = entityDetailsList.ToArray() };
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadonlySessionRequired, pageInfoRequired: true)]
		// ReSharper disable once InconsistentNaming
		public static ResponseContent LoadCallback(string dataSourceId)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			var dataSource = pageInfo.SetupData.DataSources.GetItem(int.Parse(dataSourceId));
			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("AdminBulkMetaDataCtrl");
			var cont = (AdminBulkMetaDataCtrl)loader.UserControl;
			cont.PageInfo = pageInfo;
			cont.DataSourceId = dataSourceId;
			// Render runs Page_Load, so GetData must be called after it.
			var response = loader.Render("AdminBulkMetadata", AdminMainTreeCtrl.GetDataSourceImageName(dataSource.DbType));
			response.Data = cont.GetData();
			
			return response;
		}
	}
}
