/*
 * Builds the server controls for a chart-type picker tab and for the Labels, Values and scatter X,
 * Y and Series fields that chart data is dragged into. Each private builder creates one control,
 * sets its ID, CSS class and attributes, adds any static text through
 * IParserAccessor.AddParsedSubObject, and returns the control to its caller. Builders for named
 * controls also store the new instance in the class field of the same name, so other members of
 * this partial class can reach it. The tab builder calls the heading-description builders in the
 * order the headings must render, with literal HTML for the button rows between them. Every
 * builder whose name ends in Msg renders its div hidden and gives it the shared
 * wrExpressViewChartMsg class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ASP
{
	public partial class expressviewdesignctrl_ascx : WebReports.UI.Controls.ExpressViewDesignCtrl
	{
		#region Control Builders

		/// <summary>
		/// DebuggerNonUserCode makes the debugger step over this builder. It creates the
		/// Miscellaneous heading that the chart-type tab builder places above the Scatter and KPI
		/// button row.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeMiscDescription()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			// The field is assigned as soon as the control exists, so the class holds the same
			// instance that ends up in the tab's child list.
			this.ChartTypeMiscDescription = __ctrl;
			__ctrl.ID = "ChartTypeMiscDescription";
			__ctrl.Attributes["class"] = "wrChartTypeDescription";
			// Casting to IParserAccessor lets static content be added as child controls, in the
			// same way that markup children are added.
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Miscellaneous"));
			return __ctrl;
		}

		/// <summary>
		/// Builds the chart-type tab. It fills the tab with a container div that holds five heading
		/// and button-row pairs, and the pairs render in the order they are added.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private WebReports.UI.Controls.TabItem __BuildControl__control96()
		{
			WebReports.UI.Controls.TabItem __ctrl;
			// The TabItem gets no class field, unlike the named description divs. Other code has
			// to locate it through its ID or through the parent it is added to.
			__ctrl = new WebReports.UI.Controls.TabItem("TabItem");
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartTypeTab";
			__ctrl.Key = "expressViewChartType";
			__ctrl.Name = "ChartType";
			// Selected is set to true, so this tab starts out as the chosen one.
			__ctrl.Selected = true;
			// data-tabtitle is written as an HTML attribute that carries the tab's title key.
			__ctrl.Attributes["data-tabtitle"] = "ExpressViewChartTypeTab";
			// This literal opens the ExpressViewChartTypeTabContentContainer div, and only the
			// last literal in this method closes it. Any literal placed between them must keep its
			// div tags balanced, or the container will swallow or cut off the markup that follows.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"ExpressViewChartTypeTabContentContainer\" class=\"wrExpressViewCont" +
						"entContainer\">\r\n\t\t\t\t\t"));
			// Every heading is a separate server control, not part of a literal string, so it can
			// be reached through its field. Its place in the sequence of AddParsedSubObject calls
			// fixes where it renders.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlChartTypeColumnandBarDescription();
			__parser.AddParsedSubObject(__ctrl1);
			// Each button uses type="button", so a click does not submit the enclosing form. The
			// first row holds four buttons (Bar, StackBar, StackBar100, Pareto). The second row
			// holds three (Column, StackColumn, StackColumn100) plus one
			// wrExpressViewChartTypeEmpty div, so it also fills four slots.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrExpressViewVizTypeButtonRow\">\r\n\t\t\t\t\t\t<button id=\"B" +
						"ar\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTy" +
						"peBar\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"StackBar\" class=\"wrImage" +
						"OnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackBar\" type=\"b" +
						"utton\"></button>\r\n\t\t\t\t\t\t<button id=\"StackBar100\" class=\"wrImageOnlyButton wr" +
						"ExpressViewChartTypeButton wrExpressViewChartTypeStackBar100\" type=\"button\"></b" +
						"utton>\r\n\t\t\t\t\t\t<button id=\"Pareto\" class=\"wrImageOnlyButton wrExpressViewChart" +
						"TypeButton wrExpressViewChartTypePareto\" type=\"button\"></button>\t\t\t\t\t\r\n\t\t\t\t" +
						"\t</div>\r\n\t\t\t\t\t<div class=\"wrExpressViewVizTypeButtonRow\">\r\n\t\t\t\t\t\t<button id=\"" +
						"Column\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChart" +
						"TypeColumn\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"StackColumn\" class=\"w" +
						"rImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackColumn" +
						"\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"StackColumn100\" class=\"wrImageOnl" +
						"yButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackColumn100\" type=" +
						"\"button\"></button>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewChartTypeEmpty\"></div>\t\t\t" +
						"\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t"));
			// The pie and single-series heading goes between the column row and the Pie, Donut,
			// Pyramid and Funnel row. Moving this call moves the heading.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlChartTypePieandSingleSeriesDescription();
			__parser.AddParsedSubObject(__ctrl2);
			// This row holds four buttons and needs no empty placeholder div.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrExpressViewVizTypeButtonRow\">\r\n\t\t\t\t\t\t<button id=\"P" +
						"ie\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartType" +
						"Pie\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"Donut\" class=\"wrImageOnlyButt" +
						"on wrExpressViewChartTypeButton wrExpressViewChartTypeDonut\" type=\"button\"></but" +
						"ton>\r\n\t\t\t\t\t\t<button id=\"Pyramid\" class=\"wrImageOnlyButton wrExpressViewChartType" +
						"Button wrExpressViewChartTypePyramid\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=" +
						"\"Funnel\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewCha" +
						"rtTypeFunnel\" type=\"button\"></button>\t\t\t\t\t\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlChartTypeLineAreaDescription();
			__parser.AddParsedSubObject(__ctrl3);
			// The Line, Spline, Area and SplineArea row again fills all four slots with buttons.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrExpressViewVizTypeButtonRow\">\r\n\t\t\t\t\t\t<button id=\"L" +
						"ine\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTy" +
						"peLine\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"Spline\" class=\"wrImageOnlyB" +
						"utton wrExpressViewChartTypeButton wrExpressViewChartTypeSpline\" type=\"button\"><" +
						"/button>\r\n\t\t\t\t\t\t<button id=\"Area\" class=\"wrImageOnlyButton wrExpressViewChart" +
						"TypeButton wrExpressViewChartTypeArea\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id" +
						"=\"SplineArea\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewC" +
						"hartTypeSplineArea\" type=\"button\"></button>\t\t\t\t\t\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t"));
			// This reuses the builder shown above. Because that builder assigns
			// ChartTypeMiscDescription, calling it a second time would overwrite the field with a
			// new instance.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControlChartTypeMiscDescription();
			__parser.AddParsedSubObject(__ctrl4);
			// The last row has two buttons (Scatter and KPI) and two empty placeholder divs, so it
			// keeps four slots like the other rows. The final closing div here ends the container
			// opened by the first literal.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrExpressViewVizTypeButtonRow\">\r\n\t\t\t\t\t\t<button id=\"S" +
						"catter\" class=\"wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChart" +
						"TypeScatter\" type=\"button\"></button>\r\n\t\t\t\t\t\t<button id=\"KPI\" class=\"wrImageOnlyBu" +
						"tton wrExpressViewChartTypeButton wrExpressViewChartTypeKPI\" type=\"button\"></but" +
						"ton>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewChartTypeEmpty\"></div>\t\r\n\t\t\t\t\t\t<div class=\"wr" +
						"ExpressViewChartTypeEmpty\"></div>\t\t\t\t\t\t\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t"));
			return __ctrl;
		}
		/// <summary>
		/// Builds an anonymous instruction div with no ID and no field. Its English text is written
		/// as a literal next to the data-languageid key ExpressViewChartDataTabInstructions.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control98()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartDataTabInstructions";
			// The line breaks and tabs inside the literal are rendered as whitespace around the
			// sentence. The curly quotes are literal Unicode characters in the source.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\tDrag items from your report into the ‘Labels’ and ‘Values’ fie" +
						"lds below\r\n\t\t\t\t\t\t"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the anonymous Labels caption. It has the data-languageid attribute and a CSS
		/// class but no ID.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control99()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartDataLabelsLbl";
			__ctrl.Attributes["class"] = "wrExpressViewChartDataLabelsLbl";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Labels"));
			return __ctrl;
		}
		/// <summary>
		/// Creates the searchable dropdown for chart labels and stores it in
		/// ExpressViewChartDataLabelsSearchDD.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartDataLabelsSearchDD()
		{
			searchabledropdownctrl_ascx __ctrl;
			__ctrl = new searchabledropdownctrl_ascx();
			this.ExpressViewChartDataLabelsSearchDD = __ctrl;
			// InitializeAsUserControl ties the new user control to the current Page before its ID
			// and CssClass are set.
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartDataLabelsSearchDD";
			__ctrl.CssClass = "wrExpressViewChartLabelsSearchDD";
			return __ctrl;
		}
		/// <summary>
		/// Creates a second labels dropdown with the same CSS class as the first, so a style rule
		/// on wrExpressViewChartLabelsSearchDD affects both. Only the ID and the stored field
		/// differ.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartSeriesLabelsSearchDD()
		{
			searchabledropdownctrl_ascx __ctrl;
			__ctrl = new searchabledropdownctrl_ascx();
			this.ExpressViewChartSeriesLabelsSearchDD = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartSeriesLabelsSearchDD";
			__ctrl.CssClass = "wrExpressViewChartLabelsSearchDD";
			return __ctrl;
		}
		/// <summary>
		/// Creates the add button next to the labels dropdowns from imagebtn_ascx, which is set up
		/// with the image file AddBtn.png.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private imagebtn_ascx __BuildControlExpressViewChartLabelsSearchDDAddBtn()
		{
			imagebtn_ascx __ctrl;
			__ctrl = new imagebtn_ascx();
			this.ExpressViewChartLabelsSearchDDAddBtn = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartLabelsSearchDDAddBtn";
			// The data-languageid attribute is set through Attributes, while the styling goes
			// through the control's own CssClass property.
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartLabelsDropZoneText";
			// The class list includes wrExpressViewScatterDataSeriesBtn, which the values add
			// button also carries.
			__ctrl.CssClass = "wrImageButton wrRippleButton wrExpressViewScatterDataSeriesBtn";
			__ctrl.ImageName = "AddBtn.png";
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message about adding a label once values are present. The count 3 is
		/// part of the literal text and is not computed.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartLabelsTooManyValuesMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartLabelsTooManyValuesMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartLabelsTooManyValuesMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			// Each message div is rendered with an inline display:none, so its text stays
			// invisible until that inline style is changed in the browser.
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("To add another label, remove 3 values"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message stating the two-label maximum. The number is fixed text.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartMaxTwoLabelsMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartMaxTwoLabelsMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartMaxTwoLabelsMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Charts can have a maximum of 2 labels"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message for KPI charts, which takes no labels. The escaped \' in the
		/// literal renders as a plain apostrophe.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartKPINoLabelsMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartKPINoLabelsMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartKPINoLabelsMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("KPI\'s cannot have labels"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message that rejects report footers as chart labels.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartNoReportFooterLabelsMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartNoReportFooterLabelsMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartNoReportFooterLabelsMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Report footers cannot be added as chart labels"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden one-label message for the "Pie and Other Single-Series" category. The
		/// \" escapes put literal double quotes around the category name, matching that category's
		/// heading.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartSingleSeriesSingleLabelMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartSingleSeriesSingleLabelMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartSingleSeriesSingleLabelMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Chart types in the \"Pie and Other Single-Series\" category can have one label"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message that single-series charts with several values take no label.
		/// Its text is split across two concatenated literals.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartSingleSeriesMultiValuesNoLabelMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartSingleSeriesMultiValuesNoLabelMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartSingleSeriesMultiValuesNoLabelMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Chart types in the \"Pie and Other Single-Series\" category that have multiple" +
						" values cannot have labels"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message that a Pareto chart takes only one label.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartParetoSingleLabelMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartParetoSingleLabelMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartParetoSingleLabelMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Pareto charts can only have one label"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message that a Pareto chart with several values takes no labels.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartParetoMultiValuesNoLabelMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartParetoMultiValuesNoLabelMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartParetoMultiValuesNoLabelMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Pareto charts that have multiple values cannot have labels"));
			return __ctrl;
		}
		/// <summary>
		/// Builds an empty, hidden error div for the labels drop zone and stores it in
		/// ExpressViewChartLabelDropZoneErrorMsg.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartLabelDropZoneErrorMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartLabelDropZoneErrorMsg = __ctrl;
			// Nothing is added as a child, so no IParserAccessor cast is needed and the div
			// renders with no text.
			__ctrl.ID = "ExpressViewChartLabelDropZoneErrorMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden labels drop zone with the class wrExpressViewChartDropZone, plus a
		/// data-languageid key and placeholder text.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartLabelsDropZone()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartLabelsDropZone = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartLabelsDropZone";
			__ctrl.Attributes["class"] = "wrExpressViewChartDropZone";
			__ctrl.Attributes["style"] = "display:none";
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartDropZoneText";
			// The placeholder ends in a single ellipsis character, not three dots.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Drag field here…"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the named Values caption. Unlike the anonymous Labels caption, it has an ID and a
		/// field, but it has no data-languageid attribute.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartDataValuesLbl()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartDataValuesLbl = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartDataValuesLbl";
			__ctrl.Attributes["class"] = "wrExpressViewChartDataValuesLbl";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Values"));
			return __ctrl;
		}
		
		/// <summary>
		/// Creates the values searchable dropdown. Its CSS class, wrExpressViewChartValuesSearchDD,
		/// differs from the class of the labels dropdowns.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartDataValuesSearchDD()
		{
			searchabledropdownctrl_ascx __ctrl;
			__ctrl = new searchabledropdownctrl_ascx();
			this.ExpressViewChartDataValuesSearchDD = __ctrl;
			// As with the other user controls, it is initialized against the Page before its
			// properties are assigned.
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartDataValuesSearchDD";
			__ctrl.CssClass = "wrExpressViewChartValuesSearchDD";
			return __ctrl;
		}
		
		/// <summary>
		/// Creates the values add button. It has the same class list and image as the labels add
		/// button, but a separate data-languageid key.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private imagebtn_ascx __BuildControlExpressViewChartValuesSearchDDAddBtn()
		{
			imagebtn_ascx __ctrl;
			__ctrl = new imagebtn_ascx();
			this.ExpressViewChartValuesSearchDDAddBtn = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartValuesSearchDDAddBtn";
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartValuesDropZoneText";
			__ctrl.CssClass = "wrImageButton wrRippleButton wrExpressViewScatterDataSeriesBtn";
			__ctrl.ImageName = "AddBtn.png";
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message allowing a single-series chart either one detail-column value
		/// or several report-footer values.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartSingleSeriesSingleValueMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartSingleSeriesSingleValueMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartSingleSeriesSingleValueMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Chart types in the \"Pie and Other Single-Series\" category can have one detail" +
						" column value, or multiple report footer values"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden Pareto version of the same value rule: one detail-column value, or
		/// several report-footer values.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartParetoSingleValueMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartParetoSingleValueMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartParetoSingleValueMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Pareto charts can have one detail column value, or multiple report footer valu" +
						"es"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message shown for adding values while a label blocks them. It pairs
		/// with the labels-side message built earlier.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartValuesTooManyLabelsMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartValuesTooManyLabelsMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartValuesTooManyLabelsMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("To add more values, remove a label"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message stating the six-value KPI limit. The number is literal text
		/// only.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartKPIMaxValuesMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartKPIMaxValuesMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartKPIMaxValuesMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("KPI\'s cannot have more than 6 values"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden message that rejects group headers as chart values.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartLabelsNoGroupValuesMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartLabelsNoGroupValuesMsg = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartLabelsNoGroupValuesMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Group headers cannot be added as chart values"));
			return __ctrl;
		}
		/// <summary>
		/// Builds an empty, hidden error div for the values drop zone, mirroring the labels-side
		/// error div.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartValueDropZoneErrorMsg()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartValueDropZoneErrorMsg = __ctrl;
			__ctrl.ID = "ExpressViewChartValueDropZoneErrorMsg";
			__ctrl.Attributes["class"] = "wrExpressViewChartMsg";
			__ctrl.Attributes["style"] = "display:none";
			return __ctrl;
		}
		/// <summary>
		/// Builds the hidden values drop zone. It repeats the labels drop zone's class,
		/// data-languageid key and placeholder text with a different ID.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartValuesDropZone()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.ExpressViewChartValuesDropZone = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartValuesDropZone";
			__ctrl.Attributes["class"] = "wrExpressViewChartDropZone";
			__ctrl.Attributes["style"] = "display:none";
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartDropZoneText";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Drag field here…"));
			return __ctrl;
		}
		/// <summary>
		/// Builds the anonymous instruction div for scatter charts, which names the X, Y and Series
		/// fields that the label and dropdown builders below create.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control100()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.Attributes["data-languageid"] = "ExpressViewChartDataTabScatterInstructions";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\tDrag items from your report into the ‘X’, \'Y\', and ‘Series’ fie" +
						"lds below\r\n\t\t\t\t\t\t"));
			return __ctrl;
		}
		
		/// <summary>
		/// Creates the Series caption as an HTML label element, not a div. No for attribute is set,
		/// so it is not linked to a form field by markup.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartDataScatterSeriesSeriesLbl()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			this.ExpressViewChartDataScatterSeriesSeriesLbl = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartDataScatterSeriesSeriesLbl";
			__ctrl.Attributes["class"] = "wrExpressViewChartDataScatterSeriesLbl";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Series"));
			return __ctrl;
		}
		
		/// <summary>
		/// Creates the Series dropdown for scatter data. It shares its CSS class with the X
		/// dropdown.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartDataScatterSeriesSeriesSearchDD()
		{
			searchabledropdownctrl_ascx __ctrl;
			__ctrl = new searchabledropdownctrl_ascx();
			this.ExpressViewChartDataScatterSeriesSeriesSearchDD = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartDataScatterSeriesSeriesSearchDD";
			__ctrl.CssClass = "wrExpressViewChartScatterSeriesSearchDD";
			return __ctrl;
		}
		/// <summary>
		/// Creates the X caption as a label element, with the same class as the other scatter
		/// captions.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartDataScatterSeriesXLbl()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			this.ExpressViewChartDataScatterSeriesXLbl = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartDataScatterSeriesXLbl";
			__ctrl.Attributes["class"] = "wrExpressViewChartDataScatterSeriesLbl";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("X"));
			return __ctrl;
		}
		
		/// <summary>
		/// Creates the X dropdown for scatter data, stored in
		/// ExpressViewChartDataScatterSeriesXSearchDD.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartDataScatterSeriesXSearchDD()
		{
			searchabledropdownctrl_ascx __ctrl;
			__ctrl = new searchabledropdownctrl_ascx();
			this.ExpressViewChartDataScatterSeriesXSearchDD = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartDataScatterSeriesXSearchDD";
			__ctrl.CssClass = "wrExpressViewChartScatterSeriesSearchDD";
			return __ctrl;
		}
		/// <summary>
		/// Creates the Y caption as a label element, styled like the Series and X captions.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewChartDataScatterSeriesYLbl()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			this.ExpressViewChartDataScatterSeriesYLbl = __ctrl;
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__ctrl.ID = "ExpressViewChartDataScatterSeriesYLbl";
			__ctrl.Attributes["class"] = "wrExpressViewChartDataScatterSeriesLbl";
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Y"));
			return __ctrl;
		}
		#endregion
	}
	
}
