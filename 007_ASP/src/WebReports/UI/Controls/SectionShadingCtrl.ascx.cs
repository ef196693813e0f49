/*
 * Edits a report section's row-shading rules in an editable grid and converts them between the
 * report XML and grid rows. On the first request InitializeControl builds a Where combo column
 * plus From, Thru, Forecolor, Backcolor and For Print columns. On every request it then calls
 * LoadRows, which fills the grid from the section's Shading element only when the grid holds at
 * most one row. GetShading walks the data rows back into a Shading element, and the ToString and
 * ToElement overloads return it. Row 0 of the grid is the designer template that AddRows copies
 * its cells from and GetShading skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;


using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public partial class SectionShadingCtrl : ControlBase
	{
		/// <summary>
		/// Replaced with a new empty list by RowChangeComplete.
		/// </summary>
		public List<DataGridEntry> RowChanges = new List<DataGridEntry>();

		/// <summary>
		/// InitializeControl
		/// </summary>
		protected override void InitializeControl()
		{
			// Columns are defined only on the first request; postbacks go straight to LoadRows.
			if(!IsPostBack)
			{
				ShadingGrid.Variables = Variables;
				ShadingGrid.AllowEntry = true;

				/* setup columns */
				ShadingGrid.AllowColumnAdd = false;
				ShadingGrid.DataColumns = new List<DataGridColumn>();
				// The Where column takes index 0, so the five loop columns land at indexes 1 to 5,
				// which AddRows and GetShading address by number.
				ShadingGrid.DataColumns.Add(WhereColumn());

				ShadingGrid.FixedRows = 1;

				for(int i = 1; i <= 5; i++)
				{
					DataGridColumn column = new DataGridColumn(ShadingGrid);

					switch(i)
					{
						case 1: column.Title = "From"; break;
						case 2: column.Title = "Thru"; break;
						case 3: column.Title = "Forecolor"; break;
						case 4: column.Title = "Backcolor"; break;
						case 5: column.Title = "For Print"; break;
					}

					ShadingGrid.DataColumns.Add(column);
				}

				ShadingGrid.InitializeControl();
			}

			// Runs on every request, postbacks included.
			LoadRows();
		}

		public class DataGridEntry
		{
			public int RowNumber;
			public string Type;

			/* We don't have a certain number of possible changes to a row.  We really don't know until we get the msgbox ActionClick here and see what they really changed. And currently, I'm not posting that info back. */
		}

		/* Used by designer */
		public DataGridColumn WhereColumn()
		{
			DataGridColumn column = new DataGridColumn(ShadingGrid);
			column.Title = "Where";
			column.x_InitializeCombo(ShadingGrid);
			// Combo value "1" (Odd/Even) and "2" (Total Lines) are what AddRows writes and what
			// GetShading tests against "1".
			column.x_ComboItems.Add(new ComboItem("1", "Odd/Even", "", ""));
			column.x_ComboItems.Add(new ComboItem("2", "Total Lines", "", ""));
			column.DataType = DataGridColumn.RWDataControlType.Both;

			return column;
		}

		/// <summary>
		/// Builds one grid row per FontData entry, with each cell copied from the designer cell of
		/// its column, then reinitializes the grid once after all rows are appended.
		/// </summary>
		private void AddRows(List<FontCtrl.FontData> shading)
		{
			int toRow;
			int fromRow;
			int cnt = 0;
			while(cnt < shading.Count)
			{
				DataGridRow row = new DataGridRow(ShadingGrid);

				DataGridCell cellwhere = new DataGridCell(ShadingGrid);
				cellwhere.Copy(ShadingGrid.Columns[0].Cells[0]); /* copy designer cell */

				// Odd/even rules always show From 0 and Thru 1; only Total Lines rules carry the
				// entry's own range, so FromLine 3 and ToLine 5 give the cells "3" and "5".
				if(shading[cnt].ColorType == FontCtrl.FontData.ForeOrBack.OddEven)
				{
					cellwhere.Value = "1";
					toRow = 1;
					fromRow = 0;
				}
				else
				{
					cellwhere.Value = "2";
					toRow = shading[cnt].ToLine;
					fromRow = shading[cnt].FromLine;
				}
				cellwhere.ComboValue = cellwhere.Value;
				cellwhere.Row = row;
				cellwhere.Modified = true;
				row.Cells.Add(cellwhere);

				DataGridCell cell1 = new DataGridCell(ShadingGrid);
				cell1.Copy(ShadingGrid.Columns[1].Cells[0]); /* copy designer cell */
				cell1.Text = fromRow.ToString();
				cell1.Row = row;
				cell1.Modified = true;
				row.Cells.Add(cell1);

				DataGridCell cell2 = new DataGridCell(ShadingGrid);
				cell2.Copy(ShadingGrid.Columns[2].Cells[0]); /* copy designer cell */
				cell2.Text = toRow.ToString();
				cell2.Row = row;
				cell2.Modified = true;
				row.Cells.Add(cell2);

				DataGridCell cellf = new DataGridCell(ShadingGrid);
				cellf.Copy(ShadingGrid.Columns[3].Cells[0]); /* copy designer cell */
				cellf.Value = shading[cnt].Color;
				cellf.ColorValue = cellf.Value;
				cellf.Row = row;
				cellf.Modified = true;
				row.Cells.Add(cellf);

				DataGridCell cellb = new DataGridCell(ShadingGrid);
				cellb.Copy(ShadingGrid.Columns[4].Cells[0]); /* copy designer cell */
				cellb.Value = shading[cnt].BackgroundColor;
				cellb.ColorValue = cellb.Value;
				cellb.Row = row;
				cellb.Modified = true;
				row.Cells.Add(cellb);

				DataGridCell cellp = new DataGridCell(ShadingGrid);
				cellp.Copy(ShadingGrid.Columns[5].Cells[0]); /* copy designer cell */
				// ApplyForPrint becomes "true" or "false" in lower case, and that string is parsed
				// back to fill BoolValue.
				cellp.Value = shading[cnt].ApplyForPrint.ToString().ToLower();
				cellp.BoolValue = bool.Parse(cellp.Value);
				cellp.Row = row;
				cellp.Modified = true;
				row.Cells.Add(cellp);

				// Row-level settings come from designer row 0 after the cells are filled; clearing
				// IsDesignedRow marks the copy apart from the template.
				row.Copy(ShadingGrid.Rows[0], ShadingGrid); /* copy designer row */
				row.IsDesignedRow = false;

				ShadingGrid.AllRows.Add(row);

				cnt++;
			}
			ShadingGrid.InitializeControl();
		}

		private void LoadRows()
		{
			/* LoadRows is called from InitializeControl which is always called one way or another and after ViewState is (un)loaded. */
            if (ShadingGrid.DataRows.Count <= 1)
            {
                // Rows load only when the section element has a Shading child.
                if (Report.XReport.Element(Applib.ns + Variables.Tag).Elements(Applib.ns + "Shading").Count() > 0)
                {
                    // The first Shading element is serialized and parsed by
                    // DataHelpers.ClipFontDataList into FontData entries.
                    List<FontCtrl.FontData> shading = DataHelpers.ClipFontDataList(Report.XReport.Element(Applib.ns + Variables.Tag).Element(Applib.ns + "Shading").ToString());

                    AddRows(shading);
                }
            }
		}

		public void ColorLoaded(string color)
		{
		}

		/* Used by page after save to reset rows that changed to Original color */
		public void RowChangeComplete()
		{
			RowChanges = new List<DataGridEntry>();
		}

		/// <summary>
		/// ToString - Converts shading grid to XML
		/// </summary>
		public string ToString(bool designMode)
		{
			return GetShading(designMode).ToString();
		}
		/// <summary>
		/// ToElement - Converts shading grid to XML
		/// </summary>
		public XElement ToElement()
		{
			return GetShading(false);
		}
		/// <summary>
		/// ToElement - Converts shading grid to XML
		/// </summary>
		public XElement ToElement(bool designMode)
		{
			return GetShading(designMode);
		}
		public XElement GetShading(bool designMode)
		{
			XElement color;
			XElement shading = new XElement(Applib.ns + "Shading");

			// Starts at 1 to skip designer row 0; with DataRows.Count 3, rows 1 and 2 are written.
			for(int i = 1; i <= ShadingGrid.DataRows.Count - 1; i++)
			{
				XAttribute cf;
				XAttribute cb;
				XAttribute print;
				XAttribute from;
				XAttribute to;
				// Design mode reads each cell's Text, otherwise its Value.
				if(designMode)
				{
					cf = new XAttribute("Foreground", ShadingGrid.Rows[i].Cells[3].Text);
					cb = new XAttribute("Background", ShadingGrid.Rows[i].Cells[4].Text);
					print = new XAttribute("ForPrint", ShadingGrid.Rows[i].Cells[5].Text);
					from = new XAttribute("FromRow", ShadingGrid.Rows[i].Cells[1].Text);
					to = new XAttribute("ToRow", ShadingGrid.Rows[i].Cells[2].Text);
				}
				else
				{
					cf = new XAttribute("Foreground", ShadingGrid.Rows[i].Cells[3].Value);
					cb = new XAttribute("Background", ShadingGrid.Rows[i].Cells[4].Value);
					print = new XAttribute("ForPrint", ShadingGrid.Rows[i].Cells[5].Value);
					from = new XAttribute("FromRow", ShadingGrid.Rows[i].Cells[1].Value);
					to = new XAttribute("ToRow", ShadingGrid.Rows[i].Cells[2].Value);
				}

				/* Remove the transparent color. */
				if(cf.Value == FontCtrl.FontData.TRANSPARENT)
					cf = null;

				if(cb.Value == FontCtrl.FontData.TRANSPARENT)
					cb = null;

				// Only the exact string "False" omits ForPrint; any other value is written.
				if(print.Value == "False")
					print = null;

				// LINQ to XML ignores null content, so dropped colors vanish from the element;
				// odd/even rules get Type="OddEven" and no range, Total Lines rules get FromRow
				// and ToRow.
				if(ShadingGrid.Rows[i].Cells[0].ComboValue == "1") /* odd/even */
					color = new XElement(Applib.ns + "Color",
								 new XAttribute("Type", "OddEven"),
								 cf,
								 cb);
				else /* total lines */
					color = new XElement(Applib.ns + "Color",
								 from,
								 to,
								 cf,
								 cb);

				if(print != null)
					color.Add(print);

				// The Row attribute records the Where cell, as Text in design mode or Value
				// otherwise.
				if(designMode)
					color.Add(new XAttribute("Row", ShadingGrid.Rows[i].Cells[0].Text));
				else
					color.Add(new XAttribute("Row", ShadingGrid.Rows[i].Cells[0].Value));

				shading.Add(color);
			}
			return shading;
		}
	}
}
