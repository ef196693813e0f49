/*
 * Builds the report joins dialog and writes the joins edited in the browser back to the session
 * report. Each Ajax callback takes the session PageInfo and reloads the report from the client's
 * serialized data with LoadFromData. It then renders the dialog or only its grid, or rebuilds the
 * joins through SaveData, and returns the updated client-side report data. The PageInfo setter
 * must run before Page_Load, because Page_Load and the entity-select helpers read pageInfo.
 * SaveData clears both join collections first, so the lists sent from the client replace every
 * existing join.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	public class ReportJoinsCtrl : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl ReportJoinsLbl;
		protected HtmlGenericControl JoinsGridContainer;
		protected ReportJoinsGridCtrl ReportJoinsGridCtrl;
		protected HtmlGenericControl JoinsAdvancedContainer;
		protected ImageBtn AddBtn;
		protected HtmlGenericControl JoinEditFromLbl;
		protected HtmlSelect JoinEditFromSelect;
		protected HtmlGenericControl JoinEditToLbl;
		protected HtmlSelect JoinEditToSelect;
		protected ImageBtn ReportJoinsRecreateBtn;
		protected HtmlGenericControl JoinsCartesianContainer;
		protected HtmlGenericControl ReportJoinsEnableCartesianLbl;
		protected HtmlSelect ReportJoinsEnableCartesianDD;

		/// <summary>
		/// Set only through the PageInfo setter and null until then; Page_Load dereferences it
		/// straight away.
		/// </summary>
		private PageInfo pageInfo;

		#region page events

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportJoinsCtrl");

			// The advanced section appears only when setup enables advanced joins and the report
			// has at least two entities; a single-entity report gets only the plain splitter class
			// and no advanced container.
			if (!pageInfo.SetupData.General.IsShowAdvancedJoins || pageInfo.Report.Entities.Count < 2)
			{
				JoinsGridContainer.Attributes["class"] = "wrDialogSplitter";
				JoinsAdvancedContainer.Visible = false;
			}
			else
			{
                // Temporarily force Cartesian processing on so that the possible
                // Cartesian joins are generated, then restore the report's setting.
                wrTrueFalseDefault oldEnableCartesianProcessing = pageInfo.Report.EnableCartesianProcessing;
				pageInfo.Report.EnableCartesianProcessing = wrTrueFalseDefault.True;

                CartesianJoinCollection cartesianJoins = pageInfo.Report.CreateCartesianJoinCollection();

				pageInfo.Report.EnableCartesianProcessing = oldEnableCartesianProcessing;

				// if there are no possible cartesian joins, don't put them into the client so the 'options' button is suppresed
				if (cartesianJoins.Count == 0)
				{
					JoinsCartesianContainer.Visible = false;
					JoinsGridContainer.Attributes["class"] = "wrDialogSplitter wrJoinsGridAdvancedWithoutCartesian";
				}
				else
				{
					// Item values are the enum names (Default, True, False), which SaveData turns
					// back into the enum with Enum.Parse; only the item text is localized.
					ReportJoinsEnableCartesianDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("Default").Html, wrTrueFalseDefault.Default.ToString()));
					ReportJoinsEnableCartesianDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("True").Html, wrTrueFalseDefault.True.ToString()));
					ReportJoinsEnableCartesianDD.Items.Add(new System.Web.UI.WebControls.ListItem(pageInfo.LanguageDict.GetInfo("False").Html, wrTrueFalseDefault.False.ToString()));
					// Reads the setting after it was restored, so the dropdown shows the report's
					// saved value and not the True forced above.
					ReportJoinsEnableCartesianDD.Value = pageInfo.Report.EnableCartesianProcessing.ToString();
				}
			}

			// Both selects list the entities in Report.Entities order, which
			// SetEntitySelectSelected relies on when it maps entities to SelectedIndex with
			// IndexOf, so it must run after these fills.
			FillEntitySelect(JoinEditFromSelect);
			FillEntitySelect(JoinEditToSelect);
			SetEntitySelectSelected();

			UIExtentions.AddHelpKey(this, "dialogJoins");
		}

		#endregion
		#region properties

		/// <summary>
		/// Write-only. The child grid is null when the control is created with new, as in
		/// ReloadCallback and OkCallback, so the null check lets those callers set PageInfo without
		/// a null reference.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				this.pageInfo = value;

				if (ReportJoinsGridCtrl != null)
				{
					ReportJoinsGridCtrl.PageInfo = value;
				}
			}
		}

		#endregion
		#region private methods

		/// <summary>
		/// Adds each entity name as one option of the select.
		/// </summary>
		private void FillEntitySelect(HtmlSelect entitySelect)
		{
			foreach (Entity entity in pageInfo.Report.Entities)
			{
				entitySelect.Items.Add(entity.Name);
			}
		}

		/// <summary>
		/// Preselects a From/To pair that has no join yet. For each entity in turn, it takes every
		/// other entity, drops those joined to it in either direction, and stops at the first
		/// entity with one left over. Example: entities A, B, C with one join A to B: for A only C
		/// is left, so From=A and To=C. If every pair is already joined, nothing is selected.
		/// </summary>
		private void SetEntitySelectSelected()
		{
			foreach (Entity entity in pageInfo.Report.Entities)
			{
				ReportEntityCollection doesNotExistEntities = pageInfo.Report.Entities.Clone(false);
				doesNotExistEntities.Remove(entity);

				foreach (Join join in pageInfo.Report.Joins)
				{
					if (join.EntityFromName == entity.Name)
					{
						doesNotExistEntities.Remove(doesNotExistEntities.GetEntity(join.EntityToName, false, true));
					}
					else if (join.EntityToName == entity.Name)
					{
						doesNotExistEntities.Remove(doesNotExistEntities.GetEntity(join.EntityFromName, false, true));
					}
				}

				if (doesNotExistEntities.Count > 0)
				{
					// These indexes line up with the select options only because both selects were
					// filled in the same Report.Entities order.
					JoinEditFromSelect.SelectedIndex = pageInfo.Report.Entities.IndexOf(entity);
					JoinEditToSelect.SelectedIndex = pageInfo.Report.Entities.IndexOf(doesNotExistEntities[0]);
					break;
				}
			}
		}

		/// <summary>
		/// Rebuilds the report's normal and Cartesian joins from the client lists. When
		/// enableCartesianProcessing is null, as ReloadCallback passes it, the report's Cartesian
		/// setting is left unchanged.
		/// </summary>
		public void SaveData(List<ClientReportJoin> reportJoins, List<ClientReportCartesianJoin> reportCartesianJoins, string enableCartesianProcessing = null)
		{
			// update page info with values from javascript
			pageInfo.Report.Joins.Clear();
			pageInfo.Report.CartesianJoins.Clear();

			foreach (ClientReportJoin reportJoin in reportJoins)
			{
				SaveNormalJoin(reportJoin);
			}

			foreach (ClientReportCartesianJoin reportCartesianJoin in reportCartesianJoins)
			{
				SaveCartesianJoin(reportCartesianJoin);
			}

            if (enableCartesianProcessing != null)
            {
                // Expects an enum name such as "True", as the dropdown values supply; a string
                // that matches no name makes Enum.Parse throw.
                pageInfo.Report.EnableCartesianProcessing = (wrTrueFalseDefault)Enum.Parse(typeof(wrTrueFalseDefault), enableCartesianProcessing);
            }
        }

		/// <summary>
		/// Builds one Join from client data. A column's override flag is set when its entity
		/// differs from the join's own entity; for example, a join A to B whose from-column belongs
		/// to C gets hasFromColumnEntityOverride true.
		/// </summary>
		private void SaveNormalJoin(ClientReportJoin reportJoin)
		{
			Join join = new Join();
			join.EntityFromName = reportJoin.EntityFromName;
			join.EntityToName = reportJoin.EntityToName;
			join.Type = reportJoin.Type;

			foreach (ClientReportJoinColumn clientJoinColumn in reportJoin.JoinColumns)
			{
                KeyColumn fromColumn = new KeyColumn(clientJoinColumn.fromColumn.entityName, clientJoinColumn.fromColumn.keyName, clientJoinColumn.fromColumn.expressionType);
                KeyColumn toColumn = new KeyColumn(clientJoinColumn.toColumn.entityName, clientJoinColumn.toColumn.keyName, clientJoinColumn.toColumn.expressionType);
				JoinColumn joinColumn = new JoinColumn(fromColumn, clientJoinColumn.comparison, toColumn, clientJoinColumn.conjunction, clientJoinColumn.level);
				joinColumn.hasFromColumnEntityOverride = (fromColumn.EntityName != join.EntityFromName);
				joinColumn.hasToColumnEntityOverride = (toColumn.EntityName != join.EntityToName);
				join.JoinColumns.Add(joinColumn);
			}

			// Both entity names must resolve among the report's entities, or the join is rejected
			// before it is added.
			if (pageInfo.Report.Entities.GetEntity(join.EntityFromName, false, true) == null || pageInfo.Report.Entities.GetEntity(join.EntityToName, false, true) == null)
			{
				throw new Exception("Attempt to add an invalid JOIN from '" + reportJoin.EntityFromName + "' to '" + reportJoin.EntityToName + "'");
			}
			pageInfo.Report.Joins.Add(join);
		}

		private void SaveCartesianJoin(ClientReportCartesianJoin reportCartesianJoin)
		{
			// Only the two entity names and MustHaveRow are copied from the client object.
			CartesianJoin cartesianJoin = new CartesianJoin(reportCartesianJoin.OneEntityName, reportCartesianJoin.ManyEntityName);
            cartesianJoin.MustHaveRow = reportCartesianJoin.MustHaveRow;
			pageInfo.Report.CartesianJoins.Add(cartesianJoin);
		}

		#endregion
		#region Ajax

		/// <summary>
		/// Loads the whole dialog. PageInfo is set before Render because Page_Load reads it. The
		/// rendered HTML uses the ReportJoinsTitleLbl title, and Data carries the joins the client
		/// script starts from.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent LoadCallback(string reportData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportJoinsCtrl");
			((ReportJoinsCtrl)controlLoader.UserControl).PageInfo = pageInfo;

			ResponseContent responseContent = controlLoader.Render("ReportJoinsTitleLbl");
			responseContent.Data = BuildReportJoinLoadData(pageInfo);
			return responseContent;
		}

		struct ReportJoinLoadData
		{
			public ClientReportJoin[] Joins;
			public ClientReportCartesianJoin[] CartesianJoins;
			public bool AllowEdits;
			public string ReportData;
		}

		/// <summary>
		/// Normal joins come from Report.Joins, but Cartesian joins come from
		/// CreateCartesianJoinCollection rather than Report.CartesianJoins. Editing needs more than
		/// one entity and either existing joins or advanced mode; for example, 3 entities, no joins
		/// and advanced off gives AllowEdits false.
		/// </summary>
		static ReportJoinLoadData BuildReportJoinLoadData(PageInfo pageInfo)
		{
			// allow users to edit the joins if more than one category
            bool allowEdits = pageInfo.Report.Entities.Count > 1 && (pageInfo.Report.Joins.Count > 0 || pageInfo.SetupData.General.IsShowAdvancedJoins);

			ReportJoinLoadData reportJoinData = new ReportJoinLoadData();
			// Each array is sized to its source count, so slot i holds the client copy of item i.
			ClientReportJoin[] clientReportJoins = new ClientReportJoin[pageInfo.Report.Joins.Count];

			for (int i = 0; i < pageInfo.Report.Joins.Count; i++)
			{
				Join join = pageInfo.Report.Joins[i];
				clientReportJoins[i] = ClientReportJoin.Load(join);
			}

			CartesianJoinCollection cartesianJoins = pageInfo.Report.CreateCartesianJoinCollection();
			ClientReportCartesianJoin[] clientReportCartesianJoins = new ClientReportCartesianJoin[cartesianJoins.Count];

			for (int i = 0; i < cartesianJoins.Count; i++)
			{
				CartesianJoin cartesianJoin = cartesianJoins[i];
				clientReportCartesianJoins[i] = ClientReportCartesianJoin.Load(cartesianJoin);
			}

			reportJoinData.Joins = clientReportJoins;
			reportJoinData.CartesianJoins = clientReportCartesianJoins;
			reportJoinData.AllowEdits = allowEdits;
			reportJoinData.ReportData = pageInfo.Report.GetClientSideData();

			return reportJoinData;
		}

		/// <summary>
		/// Reply of ReloadCallback: the regenerated grid HTML and the report data to keep on the
		/// client.
		/// </summary>
		struct ReportJoinReloadData
		{
			public string GridHtml;
			public string ReportData;
		}

		/// <summary>
		/// Applies the client's unsaved edits to the session report and re-renders only the grid.
		/// No Cartesian setting is passed, so the report keeps its current one.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent ReloadCallback(List<ClientReportJoin> reportJoins, List<ClientReportCartesianJoin> reportCartesianJoins, string reportData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			// A control created with new has no child controls; it is used here only for SaveData.
			ReportJoinsCtrl ctrl = new ReportJoinsCtrl();
			ctrl.PageInfo = pageInfo;
			ctrl.SaveData(reportJoins, reportCartesianJoins);
			    
			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportJoinsGridCtrl");
			((ReportJoinsGridCtrl)controlLoader.UserControl).PageInfo = pageInfo;

			ReportJoinReloadData reportJoinReloadData = new ReportJoinReloadData();
			reportJoinReloadData.GridHtml = controlLoader.Render().Html;
			reportJoinReloadData.ReportData = pageInfo.Report.GetClientSideData(true); // save out definition after server has reloaded the report

			ResponseContent responseContent = new ResponseContent();
			responseContent.Data = reportJoinReloadData;

			return responseContent;
		}

		/// <summary>
		/// Discards all normal joins and rebuilds them with CreateJoins; this method does not clear
		/// Report.CartesianJoins. Returns the grid HTML together with the same load data as
		/// LoadCallback.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent RecreateJoins(string reportData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();

			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			pageInfo.Report.Joins.Clear();
			pageInfo.Report.CreateJoins();

			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportJoinsGridCtrl");
			((ReportJoinsGridCtrl)controlLoader.UserControl).PageInfo = pageInfo;

			ResponseContent responseContent = controlLoader.Render();
			responseContent.Data = BuildReportJoinLoadData(pageInfo);
			return responseContent;
		}

		/// <summary>
		/// Commits the dialog, including the Cartesian setting, and returns the serialized report
		/// for the client to keep.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static string OkCallback(List<ClientReportJoin> reportJoins, List<ClientReportCartesianJoin> reportCartesianJoins, string reportData, string enableCartesianProcessing)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			ReportJoinsCtrl ctrl = new ReportJoinsCtrl();
			ctrl.PageInfo = pageInfo;
			ctrl.SaveData(reportJoins, reportCartesianJoins, enableCartesianProcessing);

			return pageInfo.Report.GetClientSideData();
		}
		#endregion
	}
}
