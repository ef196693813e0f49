/*
 * Builds the server control tree for a chart designer's Chart Data tab and for part of its
 * appearance settings, as part of a partial user control class. Each builder creates one control
 * and, where the class has a matching field, stores it there. For user controls it calls
 * InitializeAsUserControl against the current page, then sets the ID, CSS classes and attributes
 * and returns the control. The tab builder is where the pieces come together: it calls the smaller
 * builders in a fixed order and splices their results between literal HTML fragments, so the
 * rendered markup depends on that exact sequence. The appearance builders for labels, numeric
 * limits, sort selects and legend checkboxes return their controls without attaching them to any
 * parent, so placing them is left to the caller.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP
{
	public partial class expressviewdesignctrl_ascx : WebReports.UI.Controls.ExpressViewDesignCtrl
	{
		/// <summary>
		/// Creates the Y dropdown for a scatter series and stores it in its field.
		/// InitializeAsUserControl runs before the ID and CssClass are set, so the control is bound
		/// to this.Page first. The DebuggerNonUserCode attribute, which every builder here carries,
		/// makes the debugger step over the method. The tab builder calls this once, while filling
		/// the hidden scatter series template.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private searchabledropdownctrl_ascx __BuildControlExpressViewChartDataScatterSeriesYSearchDD() {
			searchabledropdownctrl_ascx __ctrl;
			// The field receives the control in the same statement that constructs it, so it
			// already points at the new instance while the rest of the builder runs; calling the
			// builder again would replace the field with a fresh control.
			this.ExpressViewChartDataScatterSeriesYSearchDD = __ctrl = new searchabledropdownctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewChartDataScatterSeriesYSearchDD";
			__ctrl.CssClass = "wrExpressViewChartScatterSeriesSearchDD";
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the add-series image button for the scatter series template. data-languageid is
		/// not a typed property, so it is written as a raw attribute through IAttributeAccessor.
		/// The button shares the wrExpressViewScatterDataSeriesBtn class with the remove button and
		/// differs from it only in ID, language id and image name.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private imagebtn_ascx __BuildControlAddSeriesBtn() {
			imagebtn_ascx __ctrl;
			this.AddSeriesBtn = __ctrl = new imagebtn_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "AddSeriesBtn";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-languageid", "AddSeriesBtn");
			__ctrl.CssClass = "wrImageButton wrRippleButton wrExpressViewScatterDataSeriesBtn";
			__ctrl.ImageName = "AddBtn.png";
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the remove-series button the same way as the add button, but with Delete.png as
		/// its image. The tab builder adds it after the add button and a divider div, so both
		/// buttons end up in the same container.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private imagebtn_ascx __BuildControlRemoveSeriesBtn() {
			imagebtn_ascx __ctrl;
			this.RemoveSeriesBtn = __ctrl = new imagebtn_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "RemoveSeriesBtn";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-languageid", "RemoveSeriesBtn");
			__ctrl.CssClass = "wrImageButton wrRippleButton wrExpressViewScatterDataSeriesBtn";
			__ctrl.ImageName = "Delete.png";
			return __ctrl;
		}
		
		/// <summary>
		/// Assembles the Chart Data tab as one TabItem. It interleaves static HTML fragments with
		/// controls from the other builders through IParserAccessor.AddParsedSubObject. Children
		/// are appended, and later rendered, in call order. The literal strings open and close div
		/// elements across separate calls, so moving, removing or inserting a single call can leave
		/// the markup unbalanced. The tab holds two sibling content containers: the standard
		/// labels-and-values layout, and a scatter layout that starts with display:none. The
		/// TabItem is not stored in a field, so the caller reaches it only through the return
		/// value.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private TabItem __BuildControl__control97() {
			TabItem __ctrl;
			__ctrl = new TabItem("TabItem");
			// ID names the server control, while Key and Name are separate TabItem properties with
			// their own values; data-tabtitle goes on as a raw attribute.
			__ctrl.ID = "ExpressViewChartDataTab";
			__ctrl.Key = "expressViewChartData";
			__ctrl.Name = "ChartData";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tabtitle", "ExpressViewChartDataTab");
			
			// One parser accessor is reused for every child below, and each AddParsedSubObject
			// call appends the next child after the previous one.
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			// Opens the standard content container and its instructions div; both stay open until
			// later literals close them. Ids written inside literal markup are plain text, not
			// server controls, so server code cannot look them up.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"ExpressViewChartDataTabContentContainer\" class=" +
					"\"wrExpressViewContentContainer\">\r\n\t\t\t\t\t<div id=\"ExpressViewChartDataTabInstruction" +
					"s\" class=\"wrExpressViewChartDataTabInstructions\">\r\n\t\t\t\t\t\t"));
			// The instruction control is the only server child of the instructions div; the
			// literal that follows closes that div and opens the labels container.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControl__control98();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"ExpressViewChartDataLabelsContainer\"" +
					" class=\"wrExpressViewChartDataLabelsContainer\">\r\n\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControl__control99();
			__parser.AddParsedSubObject(__ctrl2);
			// The labels dropdown and the series-labels dropdown sit in separate containers, and
			// the second container starts hidden with display:none.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartDataLabelsSearchDDContainer\" cla" +
					"ss=\"wrExpressViewChartDataLabelsSearchDDContainer\">\r\n\t\t\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl3 = this.__BuildControlExpressViewChartDataLabelsSearchDD();
			__parser.AddParsedSubObject(__ctrl3);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartSeriesLabelsSearchD" +
					"DContainer\" class=\"wrExpressViewChartSeriesLabelsSearchDDContainer\" style=\"disp" +
					"lay:none\">\r\n\t\t\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl4 = this.__BuildControlExpressViewChartSeriesLabelsSearchDD();
			__parser.AddParsedSubObject(__ctrl4);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartLabelsSearchD" +
					"DAddBtnContainer\" class =\"wrExpressViewChartLabelsSearchDDAddBtnContainer\">\r\n\t\t\t\t\t\t" +
					"\t"));
			imagebtn_ascx __ctrl5 = this.__BuildControlExpressViewChartLabelsSearchDDAddBtn();
			__parser.AddParsedSubObject(__ctrl5);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t\t\t\t\t"));
			// From here, nine message controls are added one after another with only whitespace
			// literals between them, followed by the label drop zone. All of them land inside the
			// labels add-button container opened above, which the literal after the drop zone
			// closes.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlExpressViewChartLabelsTooManyValuesMsg();
			__parser.AddParsedSubObject(__ctrl6);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlExpressViewChartMaxTwoLabelsMsg();
			__parser.AddParsedSubObject(__ctrl7);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8 = this.__BuildControlExpressViewChartKPINoLabelsMsg();
			__parser.AddParsedSubObject(__ctrl8);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControlExpressViewChartNoReportFooterLabelsMsg();
			__parser.AddParsedSubObject(__ctrl9);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10 = this.__BuildControlExpressViewChartSingleSeriesSingleLabelMsg();
			__parser.AddParsedSubObject(__ctrl10);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlExpressViewChartSingleSeriesMultiValuesNoLabelMsg();
			__parser.AddParsedSubObject(__ctrl11);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl12 = this.__BuildControlExpressViewChartParetoSingleLabelMsg();
			__parser.AddParsedSubObject(__ctrl12);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl13 = this.__BuildControlExpressViewChartParetoMultiValuesNoLabelMsg();
			__parser.AddParsedSubObject(__ctrl13);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl14 = this.__BuildControlExpressViewChartLabelDropZoneErrorMsg();
			__parser.AddParsedSubObject(__ctrl14);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl15 = this.__BuildControlExpressViewChartLabelsDropZone();
			__parser.AddParsedSubObject(__ctrl15);
			// Closes the add-button container and the labels container, then opens the values
			// container, which stays open through the values drop zone.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"Exp" +
					"ressViewChartDataValuesContainer\" class=\"wrExpressViewChartDataValuesContainer\"" +
					">\r\n\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl16 = this.__BuildControlExpressViewChartDataValuesLbl();
			__parser.AddParsedSubObject(__ctrl16);
			// The dropdown host and the list container are empty divs here. The values template
			// div carries data-seriestemplate="1" and display:none, and its only server child is
			// the values dropdown added next.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\t\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartValuesDropDownDropDownCont" +
					"ainer\"></div>\t\t\t\t\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartValuesListContainer\" " +
					"class=\"wrExpressViewChartValuesListContainer\"></div>\r\n\t\t\t\t\t\t<div data-serie" +
					"stemplate=\"1\" style=\"display:none\" id=\"ExpressViewChartDataValuesTemplate\">\r\n\t\t" +
					"\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl17 = this.__BuildControlExpressViewChartDataValuesSearchDD();
			__parser.AddParsedSubObject(__ctrl17);
			// Closes the values template and opens the values add-button container. As in the
			// labels section, the add button comes first, then six message controls and the values
			// drop zone, all inside that container.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartValuesSearchD" +
					"DAddBtnContainer\" class =\"wrExpressViewChartSearchDDAddBtnContainer\">\r\n\t\t\t\t\t\t" +
					"\t"));
			imagebtn_ascx __ctrl18 = this.__BuildControlExpressViewChartValuesSearchDDAddBtn();
			__parser.AddParsedSubObject(__ctrl18);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl19 = this.__BuildControlExpressViewChartSingleSeriesSingleValueMsg();
			__parser.AddParsedSubObject(__ctrl19);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl20 = this.__BuildControlExpressViewChartParetoSingleValueMsg();
			__parser.AddParsedSubObject(__ctrl20);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl21 = this.__BuildControlExpressViewChartValuesTooManyLabelsMsg();
			__parser.AddParsedSubObject(__ctrl21);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl22 = this.__BuildControlExpressViewChartKPIMaxValuesMsg();
			__parser.AddParsedSubObject(__ctrl22);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl23 = this.__BuildControlExpressViewChartLabelsNoGroupValuesMsg();
			__parser.AddParsedSubObject(__ctrl23);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl24 = this.__BuildControlExpressViewChartValueDropZoneErrorMsg();
			__parser.AddParsedSubObject(__ctrl24);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl25 = this.__BuildControlExpressViewChartValuesDropZone();
			__parser.AddParsedSubObject(__ctrl25);
			// Closes the values add-button container, the values container and the standard
			// content container, then opens the scatter container, which starts hidden with
			// display:none.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t" +
					"\t\t<div id=\"ExpressViewChartDataTabScatterContentContainer\" class=\"wrExpressViewContentContainer\" style=\"display:no" +
					"ne\">\r\n\t\t\t\t\t<div id=\"ExpressViewChartDataTabScatterInstructions\" class=\"wrE" +
					"xpressViewChartDataTabInstructions\">\r\n\t\t\t\t\t\t"));
			// The scatter instructions come from a different builder than the standard
			// instructions, although both divs share the wrExpressViewChartDataTabInstructions
			// class.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl26 = this.__BuildControl__control100();
			__parser.AddParsedSubObject(__ctrl26);
			// The scatter layout holds an instructions div, a dropdown host placed absolutely 40px
			// from the top, an empty series list container and a hidden series template marked
			// data-seriestemplate="1". The template has three parts, series, X and Y. Each part
			// pairs a label with a dropdown and ends with a hidden text input of class
			// wrExpressViewScatterDropZone.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"ExpressViewChartScatterValuesDr" +
					"opDownDropDownContainer\" style=\"top: 40px; position: absolute\"></div>\t\t\t\t\r\n\t\t\t" +
					"\t\t<div id=\"ExpressViewChartScatterSeriesListContainer\" class=\"wrExpressViewCh" +
					"artScatterSeriesListContainer\"></div>\r\n\t\t\t\t\t<div data-seriestemplate=\"1\" style=" +
					"\"display:none\" id=\"ExpressViewChartDataScatterSeriesTemplate\">\r\n\t\t\t\t\t\t<div id=\"Ex" +
					"pressViewChartDataScatterSeriesSeriesSearchDDContainer\" class=\"wrExpressViewChart" +
					"DataScatterSeriesSeriesSearchDDContainer\">\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl27 = this.__BuildControlExpressViewChartDataScatterSeriesSeriesLbl();
			__parser.AddParsedSubObject(__ctrl27);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl28 = this.__BuildControlExpressViewChartDataScatterSeriesSeriesSearchDD();
			__parser.AddParsedSubObject(__ctrl28);
			// The series part has its own hidden text input before its drop-zone input, so it
			// holds two inputs where the X and Y parts hold one each.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<input id=\"ExpressViewChartDataScatterSeriesSeriesInput" +
					"\" class=\"wrExpressViewChartDataScatterSeriesSeriesInput\" type=\"text\" style=\"dis" +
					"play:none\"/>\r\n\t\t\t\t\t\t\t<input type=\"text\" class=\"wrExpressViewScatterDropZon" +
					"e\" style=\"display:none\"/>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChartD" +
					"ataScatterSeriesXSearchDDContainer\" class=\"wrExpressViewChartDataScatterSeriesXS" +
					"earchDDContainer\">\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl29 = this.__BuildControlExpressViewChartDataScatterSeriesXLbl();
			__parser.AddParsedSubObject(__ctrl29);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl30 = this.__BuildControlExpressViewChartDataScatterSeriesXSearchDD();
			__parser.AddParsedSubObject(__ctrl30);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<input type=\"text\" class=\"wrExpressViewScatterDropZo" +
					"ne\" style=\"display:none\"/>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChart" +
					"DataScatterSeriesYSearchDDContainer\" class=\"wrExpressViewChartDataScatterSeries" +
					"YSearchDDContainer\">\r\n\t\t\t\t\t\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl31 = this.__BuildControlExpressViewChartDataScatterSeriesYLbl();
			__parser.AddParsedSubObject(__ctrl31);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));
			searchabledropdownctrl_ascx __ctrl32 = this.__BuildControlExpressViewChartDataScatterSeriesYSearchDD();
			__parser.AddParsedSubObject(__ctrl32);
			// After the Y part, a single container holds both series buttons: the add button
			// first, then a divider div, then the remove button.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t<input type=\"text\" class=\"wrExpressViewScatterDropZon" +
					"e\" style=\"display:none\"/>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div id=\"ExpressViewChart" +
					"ScatterSeriesRemoveBtnContainer\" class =\"wrExpressViewChartScatterSeriesRemoveBt" +
					"nContainer\">\r\n\t\t\t\t\t\t\t"));
			imagebtn_ascx __ctrl33 = this.__BuildControlAddSeriesBtn();
			__parser.AddParsedSubObject(__ctrl33);
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\t\r\n\t\t\t\t\t\t\t<div id=\"BtnDivider\" class=\"wrExpressViewScatterSeri" +
					"esBtnDivider\"></div>\r\n\t\t\t\t\t\t\t"));
			imagebtn_ascx __ctrl34 = this.__BuildControlRemoveSeriesBtn();
			__parser.AddParsedSubObject(__ctrl34);
			// The auto-input message starts at opacity 0, so it is invisible but still takes up
			// layout space, unlike the drop-zone message beside it, which uses display:none. The
			// final literal closes the button container, the template and the scatter container,
			// which leaves the tab's markup balanced.
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t\t\t\t\t<div id=\"ExpressViewScatterAutoInputMsg\" class=\"w" +
					"rExpressViewScatterAutoInputMsg\" style=\"opacity: 0\">Input Y has been filled auto" +
					"matically</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewScatterDropZoneMsg\" styl" +
					"e=\"display:none\"></div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t" +
					""));
			// Returns the filled TabItem. Controls inside it whose builders set a field can also
			// be reached through those fields.
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the Chart Title legend and stores it in its field. Unlike the axis-title legends
		/// further down, it sets no class attribute, and its only child is the fixed text Chart
		/// Title.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewVizAppearanceChartTitleLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			// The string passed to HtmlGenericControl sets the rendered tag name, here legend.
			this.ExpressViewVizAppearanceChartTitleLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewVizAppearanceChartTitleLbl";
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Chart Title"));
			return __ctrl;
		}		
		
		/// <summary>
		/// Builds the Subtitle legend. It has no ID and is assigned to no field, so the returned
		/// reference is the only handle on it. Its data-languageid and class are both written as
		/// raw attributes through IAttributeAccessor.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control102() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-languageid", "ExpressViewVizAppearanceSubtitleLbl");
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Subtitle"));
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the X-axis title legend with the shared input-label class. The Y-axis builder
		/// that follows is identical except for its field, ID and text.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewVizAppearanceXAxisTitleLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewVizAppearanceXAxisTitleLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewVizAppearanceXAxisTitleLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("X-Axis Title"));
			return __ctrl;
		}
		
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewVizAppearanceYAxisTitleLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewVizAppearanceYAxisTitleLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewVizAppearanceYAxisTitleLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Y-Axis Title"));
			return __ctrl;
		}
		
		/// <summary>
		/// Heading legend for the value axis limits group. Like the Chart Title, Exclude Values,
		/// Sort Data By and Legend Position headings, it carries no class attribute.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceValueAxisLimitsLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceValueAxisLimitsLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewAppearanceValueAxisLimitsLbl";
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Value Axis Limits"));
			return __ctrl;
		}
		
		/// <summary>
		/// Label for the minimum field. It is built as a label element, not a legend, and uses the
		/// shared input-label class.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceAxisMinLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceAxisMinLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			__ctrl.ID = "ExpressViewAppearanceAxisMinLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Minimum Value"));
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the minimum numeric input, with BlankWhenZero, AllowBlank and AllowDecimals all
		/// set to true. The maximum input and both exclude inputs use exactly the same CssClass and
		/// flags, so a behaviour change meant for all four has to be repeated in each builder.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private numericeditctrl_ascx __BuildControlExpressViewVizValueAxisMin() {
			numericeditctrl_ascx __ctrl;
			this.ExpressViewVizValueAxisMin = __ctrl = new numericeditctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewVizValueAxisMin";
			__ctrl.CssClass = "wrSelect1";
			__ctrl.BlankWhenZero = true;
			__ctrl.AllowBlank = true;
			__ctrl.AllowDecimals = true;
			return __ctrl;
		}
		
		/// <summary>
		/// Label for the maximum field, built the same way as the minimum label except for its
		/// field, ID and text.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceAxisMaxLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceAxisMaxLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			__ctrl.ID = "ExpressViewAppearanceAxisMaxLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Maximum Value"));
			return __ctrl;
		}
		
		/// <summary>
		/// Maximum numeric input, set up the same way as the minimum input except for its field and
		/// ID.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private numericeditctrl_ascx __BuildControlExpressViewVizValueAxisMax() {
			numericeditctrl_ascx __ctrl;
			this.ExpressViewVizValueAxisMax = __ctrl = new numericeditctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewVizValueAxisMax";
			__ctrl.CssClass = "wrSelect1";
			__ctrl.BlankWhenZero = true;
			__ctrl.AllowBlank = true;
			__ctrl.AllowDecimals = true;
			return __ctrl;
		}
		
		/// <summary>
		/// Heading legend for the exclude-values group; it carries no class attribute.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceExcludeValuesLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceExcludeValuesLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewAppearanceExcludeValuesLbl";
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Exclude Values"));
			return __ctrl;
		}
		
		/// <summary>
		/// Label for the lower exclusion bound, with the same shape and class as the axis limit
		/// labels.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceLessThanLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceLessThanLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			__ctrl.ID = "ExpressViewAppearanceLessThanLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Less Than"));
			return __ctrl;
		}
		
		/// <summary>
		/// Numeric input for the lower exclusion bound, with the same CssClass and three flags as
		/// the axis limit inputs.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private numericeditctrl_ascx __BuildControlExpressViewVizExcludeLessThan() {
			numericeditctrl_ascx __ctrl;
			this.ExpressViewVizExcludeLessThan = __ctrl = new numericeditctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewVizExcludeLessThan";
			__ctrl.CssClass = "wrSelect1";
			__ctrl.BlankWhenZero = true;
			__ctrl.AllowBlank = true;
			__ctrl.AllowDecimals = true;
			return __ctrl;
		}
		
		/// <summary>
		/// Label for the upper exclusion bound, matching the Less Than label except for its field,
		/// ID and text.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceGreaterThanLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceGreaterThanLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
			__ctrl.ID = "ExpressViewAppearanceGreaterThanLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Greater Than"));
			return __ctrl;
		}
		
		/// <summary>
		/// Numeric input for the upper exclusion bound, with the same settings as the lower-bound
		/// input.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private numericeditctrl_ascx __BuildControlExpressViewVizExcludeGreaterThan() {
			numericeditctrl_ascx __ctrl;
			this.ExpressViewVizExcludeGreaterThan = __ctrl = new numericeditctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "ExpressViewVizExcludeGreaterThan";
			__ctrl.CssClass = "wrSelect1";
			__ctrl.BlankWhenZero = true;
			__ctrl.AllowBlank = true;
			__ctrl.AllowDecimals = true;
			return __ctrl;
		}
		
		/// <summary>
		/// Heading legend for the sort settings. A LiteralControl writes its text to the page as
		/// given, with no encoding, so any entity in the string reaches the browser unchanged.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewAppearanceSortDataByLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewAppearanceSortDataByLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewAppearanceSortDataByLbl";
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Sort Data By&hellipl"));
			return __ctrl;
		}		
		
		/// <summary>
		/// Builds the sort-field select and stores it in its field. Only the ID is set and no
		/// option items are added here, so the select renders with no choices unless items are
		/// added to it after construction.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlSelect __BuildControlSortDataBySelect() {
			System.Web.UI.HtmlControls.HtmlSelect __ctrl;
			this.SortDataBySelect = __ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
			__ctrl.ID = "SortDataBySelect";
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the sort-direction select. Like the sort-field select, it sets only its ID and
		/// starts with no items.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlSelect __BuildControlSortDataByDirectionSelect() {
			System.Web.UI.HtmlControls.HtmlSelect __ctrl;
			this.SortDataByDirectionSelect = __ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
			__ctrl.ID = "SortDataByDirectionSelect";
			return __ctrl;
		}
		
		/// <summary>
		/// Point Labels legend. Unlike the group headings around it, it carries the shared
		/// input-label class.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewPointLabelsContentLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewPointLabelsContentLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewPointLabelsContentLbl";
			((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Point Labels"));
			return __ctrl;
		}
		
		/// <summary>
		/// Heading legend for the legend position group; it carries no class attribute.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewLegendDisplayLbl() {
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			this.ExpressViewLegendDisplayLbl = __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
			__ctrl.ID = "ExpressViewLegendDisplayLbl";
			
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Legend Position"));
			return __ctrl;
		}
		
		/// <summary>
		/// Builds the None choice of the legend position group as a custom checkbox. Only the ID
		/// and LabelLanguageId are set, and nothing in these builders links the three position
		/// checkboxes to one another.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private customcheckboxctrl_ascx __BuildControlLegendDisplayNone() {
			customcheckboxctrl_ascx __ctrl;
			this.LegendDisplayNone = __ctrl = new customcheckboxctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "LegendDisplayNone";
			__ctrl.LabelLanguageId = "ExpressViewLegendPositionNone";
			return __ctrl;
		}
		
		/// <summary>
		/// Right choice of the legend position group, set up like None except for its field, ID and
		/// language id.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private customcheckboxctrl_ascx __BuildControlLegendDisplayRight() {
			customcheckboxctrl_ascx __ctrl;
			this.LegendDisplayRight = __ctrl = new customcheckboxctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "LegendDisplayRight";
			__ctrl.LabelLanguageId = "ExpressViewLegendPositionRight";
			return __ctrl;
		}
		
		/// <summary>
		/// Bottom choice, the last of the three legend position checkboxes, built the same way as
		/// the other two.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		private customcheckboxctrl_ascx __BuildControlLegendDisplayBottom() {
			customcheckboxctrl_ascx __ctrl;
			this.LegendDisplayBottom = __ctrl = new customcheckboxctrl_ascx();
			((System.Web.UI.UserControl)__ctrl).InitializeAsUserControl(this.Page);
			__ctrl.ID = "LegendDisplayBottom";
			__ctrl.LabelLanguageId = "ExpressViewLegendPositionBottom";
			return __ctrl;
		}
	}
}
