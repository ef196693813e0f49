/*
 * Builds the grid of data objects already in the report, one row per entity with a
 * suppress-duplicates checkbox, the name, an optional alias and a delete icon. Columns and rows
 * are both produced in LoadData when the control loads, so PageInfo and Sort must be set before
 * that. Custom SQL rows carry their data source, statement and key fields as row attributes for
 * the client.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportCategoriesGridCtrl : System.Web.UI.UserControl
	{
		protected GridCtrl CategoriesGrid;
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			LoadData();
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}

		public bool Sort { set => sort = value; }

		private void LoadData()
		{
			var suppressColumn = CategoriesGrid.Columns.AddNewColumn(75);
			suppressColumn.Id = "SupressDuplicatesLbl";
			suppressColumn.Key = "suppress";
			suppressColumn.Template.TemplateType = HtmlTableColumnTemplateType.CheckBox;

			var nameColumn = CategoriesGrid.Columns.AddNewColumn();
			nameColumn.Id = "CategoryNameLbl";
			nameColumn.Resizable = true;
			nameColumn.Key = "name";

			// The alias column exists only when setup shows category aliases and the report isn't
			// a dashboard; the clone branch below checks the same two conditions, so the alias
			// cell it fills is always present.
			if (pageInfo.SetupData.General.IsShowCategoryAlias
				&& pageInfo.Report.ReportType != wrReportType.Dashboard)
			{
				var aliasColumn = CategoriesGrid.Columns.AddNewColumn();
				aliasColumn.Id = "CategoryAliasLbl";
				aliasColumn.Resizable = true;
				aliasColumn.Key = "alias";
				aliasColumn.Template.TemplateType = HtmlTableColumnTemplateType.Text;
			}

			var deleteColumn = CategoriesGrid.Columns.AddNewColumn();
			deleteColumn.Template.TemplateType = HtmlTableColumnTemplateType.DeleteIcon;
			deleteColumn.Key = "delete";

			foreach (var entity in sort ? pageInfo.Report.EntitiesNoSchema.Sorted : pageInfo.Report.EntitiesNoSchema)
			{
				var row = CategoriesGrid.Rows.AddNewRow();

			row.Cells.GetCell("suppress").Checked = entity.GroupByFlag;
			bool isRemovable = false;
			// With join detection on, the delete icon is disabled and gets the no-delete tooltip
			// when IsRemoveable returns false; the page state is passed to it only when it is held
			// in in-memory session storage, otherwise null is passed.
			if (pageInfo.SetupData.General.IsDetectJoinedObjects)
			{
				//Let's make sure can be removed/restore
				isRemovable = !entity.IsRemoveable((WebReports.Api.Common.PageInfo.IsInMemorySessionStorage ? pageInfo : null));
			}
			row.Cells.GetCell("delete").IsDisabled = isRemovable;
			row.Cells.GetCell("delete").Tooltip = pageInfo.LanguageDict.GetInfo(isRemovable ? "ReportCategoriesNoDeleteMsg" : "ReportCategoriesDeleteMsg").Tooltip;

				row.AddAttribute("data-category", entity.Category);

				if (pageInfo.SetupData.General.IsShowCategoryAlias
					&& pageInfo.Report.ReportType != wrReportType.Dashboard
					&& !string.IsNullOrWhiteSpace(entity.ClonedFrom))
				{
					// clone
					string sourceName = pageInfo.Report.AllEntities.GetById(entity.ClonedFrom).Name;
					// A report-level clone shows its source object's name, with its own name in
					// the alias cell; for example, a clone named Orders2 of Orders shows Orders
					// and Orders2.
					if (entity.Affinity == ObjectAffinity.Report && !String.IsNullOrEmpty(entity.ClonedFrom))
					{
						row.Cells.GetCell("name").Text = sourceName;
						row.Cells.GetCell("alias").Value = entity.Name;
					}
					else
					{
						row.Cells.GetCell("name").Text = entity.Name;
					}
				}
				else
				{
					row.Cells.GetCell("name").Text = entity.Name;
				}

				if (entity.Affinity == ObjectAffinity.Report && entity.ObjectType == "sql")
				{
					if (pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
					{
						// edit button
						row.Cells.GetCell("name").Text = row.Cells.GetCell("name").Text + "<div class=\"wrGridRowEditSQLBtn\"></div>";
					}

					row.AddAttribute("data-iscustomsql", "1");
					row.AddAttribute("data-customsqldatasourceid", entity.DataSourceId);
					row.AddAttribute("data-customsqlstmt", HttpUtility.HtmlAttributeEncode(entity.SqlStmt));
					row.AddAttribute("data-customsqlkeyfields", this.GetUniqueKeyFieldString(entity.KeyColumns));
				}
			}
		}

		/// <summary>
		/// Joins key column names with commas and no spaces, so keys Id and Code give "Id,Code"; an
		/// empty collection gives an empty string.
		/// </summary>
		private string GetUniqueKeyFieldString(KeyColumnCollection keyColumns)
		{
			var builder = new StringBuilder("");
			foreach (var keyColumn in keyColumns)
			{
				if (builder.Length > 0)
					builder.Append(",");
				builder.Append(keyColumn.KeyName);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Defaults to true so a normal page load lists entities sorted; ReloadCallback turns it
		/// off.
		/// </summary>
		private bool sort = true;
	}
}
