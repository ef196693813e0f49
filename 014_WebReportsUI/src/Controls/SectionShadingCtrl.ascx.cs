/*
 * Builds the section-shading grid's columns on load and registers its script. The columns are a
 * resizable color column holding an embedded color picker, the from and to range columns, and a
 * delete column.
 */
using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for SectionShadingCtrl.
	/// </summary>
	public class SectionShadingCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected GridCtrl ShadingGrid;
		protected ImageBtn GridAddRowBtn;

		#region Web Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, typeof(SectionShadingCtrl).Name, false);
		
			LoadData();
			UIExtentions.AddHelpKey(this, "dialogSectionShading");
		}

		#endregion
		
		#region Private Members

		private void LoadData()
		{
			HtmTableColumn column = ShadingGrid.Columns.AddNewColumn();
			column.Resizable = true;
			column.Id = "SectionShadingColorLbl";
			column.Key = "color";
			// The color column hosts a new ColorPickerCtrl as its cell control, styled with the
			// grEmbeddedControl class.
			column.Template.TemplateType = HtmlTableColumnTemplateType.WebControl;
			ColorPickerCtrl colorPicker = new ColorPickerCtrl();
			colorPicker.CssClass = "grEmbeddedControl";
			column.Template.Custom.UserControl = colorPicker;

			// These columns are defined only by template type, so they get no Id or Key.
			ShadingGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.SectionShadingFrom;
			ShadingGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.SectionShadingTo;
			ShadingGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Delete;
		}
		
		#endregion
	}
}
