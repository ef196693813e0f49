using System;
using System.Web;
using System.Web.UI;
using System.Text;

using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Grid listing the report's joins, followed by one row per group of Cartesian joins. PageInfo
	/// must be set before Page_Load.
	/// </summary>
	public class ReportJoinsGridCtrl : UserControl
	{
		protected GridCtrl JoinsGrid;

		private PageInfo pageInfo;

		#region page events

		protected void Page_Load(object sender, EventArgs e)
		{
			LoadData();
		}

		#endregion
		#region properties

		public PageInfo PageInfo
		{
			set
			{
				this.pageInfo = value;
			}
		}

		#endregion
		#region private methods

		private void LoadData()
		{
			HtmTableColumn c = JoinsGrid.Columns.AddNewColumn();

			c.Id = "ReportJoinsItem";
			c.Key = "item";
            c.Resizable = true;

            // With fewer than two categories, or no joins while advanced joins are off, the grid
            // shows one message row and stops. No edit or delete columns are added.
            if (pageInfo.Report.Entities.Count < 2)
			{
				JoinsGrid.Rows.AddNewRow().Cells.GetCell("item").Text = pageInfo.LanguageDict.GetInfo("ReportJoinsNoCategoriesTxt").Html;
				return;
			}

			if (pageInfo.Report.Joins.Count == 0 && !pageInfo.SetupData.General.IsShowAdvancedJoins)
			{
				JoinsGrid.Rows.AddNewRow().Cells.GetCell("item").Text = pageInfo.LanguageDict.GetInfo("ReportJoinsNoJoinsTxt").Html;
				return;
			}

			c.Template.TemplateType = HtmlTableColumnTemplateType.UserControl;
            ReportJoinItemCtrl cjIc = new ReportJoinItemCtrl(pageInfo);
            cjIc.CssClass = "grEmbeddedControl";
            c.Template.Custom.UserControl = cjIc;
			

			// Edit and delete columns exist only in advanced mode. In that mode the Cartesian
			// rows below disable these cells.
			if (pageInfo.SetupData.General.IsShowAdvancedJoins)
			{
				c = JoinsGrid.Columns.AddNewColumn();
				c.Template.TemplateType = HtmlTableColumnTemplateType.Edit;

				c = JoinsGrid.Columns.AddNewColumn();
				c.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
			}

			foreach (Join join in pageInfo.Report.Joins)
			{
				HtmTableCell cell = JoinsGrid.Rows.AddNewRow().Cells.GetCell("item");

				cell.ObjectValue = join;

				if (pageInfo.SetupData.General.IsShowAdvancedJoins)
				{
					StringBuilder fromColumns = new StringBuilder("");
					StringBuilder toColumns = new StringBuilder("");

					foreach (JoinColumn joinColumn in join.JoinColumns)
					{
						// Checking only fromColumns is enough, because both builders always get an
						// entry together.
						if (fromColumns.Length > 0)
						{
							fromColumns.Append(", ");
							toColumns.Append(", ");
						}

						fromColumns.Append(joinColumn.FromColumn.FullKeyName);
						toColumns.Append(joinColumn.ToColumn.FullKeyName);
					}

					cell.Tooltip = HttpUtility.HtmlAttributeEncode(string.Format("{0} >> {1}", fromColumns.ToString(), toColumns.ToString()));
				}
			}

            // Create a new CartesianJoinCollection and apply the report's Cartesian join
            // settings to it. The CartesianJoinCollection is used for the display since it
            // is grouped and knows which Cartesian joins are mandatory.
            //
            CartesianJoinCollection cartesianJoins = pageInfo.Report.CreateCartesianJoinCollection();
            cartesianJoins.SetUserParams(pageInfo.Report.CartesianJoins);

            // separate groups of cartesian joins by spacer rows not editable by users
            int start = 0;

            // EndGroups holds the last index of each group, counted inclusively. For example, with
            // ends {1, 4} the rows come from indexes 0–1 and 2–4.
            foreach (int endGroup in cartesianJoins.EndGroups) 
            {
                // break out individual group into its own collection
                CartesianJoinCollection groupJoins = new CartesianJoinCollection(pageInfo);

                for (int i = start; i <= endGroup; i++)
                {
                    groupJoins.Add(cartesianJoins[i]);
                }

                // add the the group to the grid
                HtmTableRow htmlRow = JoinsGrid.Rows.AddNewRow();
                htmlRow.Cells.GetCell("item").ObjectValue = groupJoins;

                if (pageInfo.SetupData.General.IsShowAdvancedJoins)
                {
                    htmlRow.Cells.GetCell("edit").IsDisabled = true;
                    htmlRow.Cells.GetCell("delete").IsDisabled = true;
                }

                // set attribute for javascript so it knows which table this is associated with
                htmlRow.AddAttribute("data-cartesian-entity", cartesianJoins[start].OneEntityName);

                // move to next group
                start = endGroup + 1;
            }
        }

		#endregion
	}
}
