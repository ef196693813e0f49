/*
 * Configures the report-parameter grid used by composite report dialogs and serves, over Ajax, the
 * prompted parameters of a named report. Page_Load defines three columns: a resizable name column,
 * a type dropdown whose first choice is labelled according to ReportType, and a custom prompt
 * column hosting a CompositeReportParameterPromptEditCtrl. LoadReportParameterPrompts runs against
 * the session's PageInfo rather than any instance state. Both ReportType and PageInfo must be set
 * before Page_Load runs.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.UI.Controls;
using WebReports.UI.Client;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
	public class CompositeReportParameterPromptsCtrl : UserControl
	{
		protected HtmlGenericControl
			MainDiv;
		protected GridCtrl
			ReportParametersGrid;
		protected HtmlGenericControl NoParametersContainer;
		protected HtmlGenericControl CompositeReportOptionsNoParametersLbl;
		PageInfo pageInfo = null;
		/// <summary>
		/// Only Dashboard and Chained are handled; any other value makes Page_Load throw while it
		/// builds the type column.
		/// </summary>
		public wrReportType ReportType;
		public PageInfo PageInfo
		{
			// Write-only; it is read once, in Page_Load, when the prompt column's template control
			// is created.
			set { pageInfo = value; }
		}
		protected void Page_Load(object sender, EventArgs e)
		{
			// Registers the scripts of this control together with those of the edit controls its
			// prompt column hosts.
			UIUtilities.RegisterJavascriptResource(this, new string[] { "CompositeReportParameterPromptsCtrl", "CompositeReportParameterPromptEditCtrl", "ParameterValuesCtrl", "EditCtrl", "NumericEditCtrl", "DateTimeEditCtrl" }, false);
			// PROMPT NAME
			HtmTableColumn column = ReportParametersGrid.Columns.AddNewColumn(30.0f);
			column.Id = "CompositeReportOptionsParameterReportPromptNameLbl";
			column.Key = "name";
			column.Resizable = true;
			// PROMPT TYPE
			column = ReportParametersGrid.Columns.AddNewColumn(120.0f);
			column.Id = "CompositeReportOptionsParameterReportPromptTypeLbl";
			column.Key = "type";
			column.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
			// Only the label of the first choice depends on the report type; its value is "common"
			// in every case.
			string paramTypeId;
			switch (ReportType)
			{
				case wrReportType.Dashboard: paramTypeId = "CompositeReportOptionsParameterValueCommonDashboardLbl"; break;
				case wrReportType.Chained: paramTypeId = "CompositeReportOptionsParameterValueCommonChainedLbl"; break;
				default: throw new Exception("Unhandled report type");
			}
			column.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(paramTypeId, "common"));
			column.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CompositeReportOptionsParameterValueReportLbl", "report"));
			column.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem("CompositeReportOptionsParameterValueValueLbl", "value"));
			// PROMPTS COLUMN
			column = ReportParametersGrid.Columns.AddNewColumn(70f);
			column.Id = "CompositeReportOptionsParameterReportPromptTextLbl";
			column.Key = "prompt";
			column.Resizable = true;
			// The custom template hosts a single CompositeReportParameterPromptEditCtrl built
			// here, and NoFocus is set on the column.
			column.Template.TemplateType = HtmlTableColumnTemplateType.Custom;
			column.Template.NoFocus = true;
			CompositeReportParameterPromptEditCtrl ctrl = new CompositeReportParameterPromptEditCtrl();
			ctrl.PageInfo = pageInfo;
			column.Template.Custom.UserControl = ctrl;
		}
		/// <summary>
		/// Returns an empty list when the name is blank or whitespace, when the repository load
		/// does not yield a Report, or when the report may not be executed.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly)]
		public static List<ClientParameterValue> LoadReportParameterPrompts(string reportName, string udfData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			List<ClientParameterValue> items = new List<ClientParameterValue>();


			if (!string.IsNullOrWhiteSpace(reportName))
			{
				Report rpt = (pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report);
				if (rpt != null && rpt.IsExecuteAllowed)
				{
					// ExecParameters is only read after CreateExecParameters has built it.
					rpt.CreateExecParameters();
					foreach (Parameter parameter in rpt.ExecParameters.SortedList)
					{
						// Parameters that do not prompt are skipped, and the result keeps the
						// SortedList order.
						if (parameter.Prompt)
						{
							ClientParameterValue clientParameterValue = new ClientParameterValue(parameter);
							// The value is overwritten with UIValue after the ClientParameterValue
							// is constructed from the parameter.
							clientParameterValue.Value = parameter.UIValue;
							items.Add(clientParameterValue);
						}
					}
				}
			}
			return items;
		}
	}
}
