/*
 * Renders a select listing the data and formula cells of the current report, grouped into
 * optgroups by report section. The control is filled either by the PageInfo constructor, which
 * loads immediately, or by setting PageInfo and calling LoadFromReport; RenderControl then writes
 * the select from Items, Value and includeNone.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api;
using System.Web.UI.WebControls;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
	public class DataDropDownCtrl : CustomUserControl
	{
		/// <summary>
		/// Compared with each option's value, which is the cell Id as a string, to decide which
		/// option is marked selected.
		/// </summary>
		public override string Value { get; set; }
		public PageInfo PageInfo { get; set; }
		/// <summary>
		/// LoadFromReport appends to this list without clearing it, so a second call adds every
		/// group again.
		/// </summary>
		public List<OptionGroup> Items = new List<OptionGroup>();
		private bool includeNone = false;
		/// <summary>
		/// Defaults differ: this constructor omits the "none" entry unless asked, while a direct
		/// LoadFromReport call includes it by default.
		/// </summary>
		public DataDropDownCtrl(PageInfo pageInfo, bool includeNone = false)
		{
			PageInfo = pageInfo;
			LoadFromReport(includeNone);
		}
		public DataDropDownCtrl() { }
		protected void Page_Load(object sender, EventArgs e)
		{
			RenderControl(false);
		}
		/// <summary>
		/// PageInfo and its Report must be set before this runs. A new group starts whenever the
		/// section type or group break name differs from the previous data cell's row. Example:
		/// header, detail, header gives three groups, because the second header run is not merged
		/// into the first.
		/// </summary>
		public void LoadFromReport(bool includeNone = true)
		{
			this.includeNone = includeNone;
			string currentSectionType = null;
			string currentSectionName = null;

			OptionGroup currentOptionGroup = null;
			foreach (Row row in PageInfo.Report.Rows)
			{
				foreach (Cell cell in row.Cells)
				{
					// Cross-tab cells are excluded.
					if (cell.CrossTabFlag) continue;
					if (cell.IsData || cell.IsFormula)
					{
						// check sections
						if (row.SectionType != currentSectionType || row.GroupBreakName != currentSectionName)
						{
							// add new option group for row section
							currentOptionGroup = new OptionGroup(string.Format(row.GetSectionTypeName(false), row.GroupBreakName));
							Items.Add(currentOptionGroup);
							currentOptionGroup = Items[Items.Count - 1];
							currentSectionType = row.SectionType;
							currentSectionName = row.GroupBreakName;
						}
						currentOptionGroup.Items.Add(new ListItem(cell.Text, cell.Id.ToString()));
					}
				}
			}
		}
		protected override void RenderControl(bool renderChildren)
		{
			Controls.Clear();
			HtmlGenericControl dropdown = new HtmlGenericControl("select");
			dropdown.ID = ID;
			// A "CssClass" attribute on this control overrides the default classes of the select.
			if (Attributes["CssClass"] != null)
			{
				dropdown.Attributes["class"] = Attributes["CssClass"];
			}
			else
			{
				dropdown.Attributes["class"] = "grDD wrDataDropdownSelect";
			}
			Controls.Add(dropdown);
			// The "none" entry comes first and has the value "-1", with its text taken from the
			// language dictionary.
			if (includeNone)
			{
				HtmlGenericControl option = new HtmlGenericControl("option");
				option.InnerHtml = PageInfo.LanguageDict.GetInfo("DataDropDownNone", false).Html;
				option.Attributes["value"] = "-1";
				dropdown.Controls.Add(option);
			}
			foreach (OptionGroup group in Items)
			{
				HtmlGenericControl optGroup = new HtmlGenericControl("optgroup");
				optGroup.Attributes["label"] = group.Name;
				dropdown.Controls.Add(optGroup);
				foreach (ListItem item in group.Items)
				{
					HtmlGenericControl option = new HtmlGenericControl("option");
					option.Attributes["value"] = item.Value;
					option.InnerText = item.Text;
					// If several options carry the value held in Value, each of them is marked
					// selected.
					if (item.Value == Value)
					{
						option.Attributes["selected"] = "selected";
					}
					optGroup.Controls.Add(option);
				}
			}
		}

	}
}
