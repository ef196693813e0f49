using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP
{
    public partial class expressviewdesignctrl_ascx
    {
        /// <summary>
        /// The chart's appearance tab, from its markup (ExpressViewDesignCtrl.ascx): titles, value axis limits, excluded
        /// values, sorting, point labels, legend, label display, number format, fonts and data colors. Its server
        /// controls come from their builders where the compiled class has them, the others are made here.
        /// </summary>
        private TabItem __BuildControl__control101()
        {
            var tab = new TabItem("TabItem") { ID = "ExpressViewChartAppearanceTab", Key = "expressViewChartAppearance", Name = "ChartAppearance", ContentCssClass = "wrExpressViewVizAppearanceTabContent" };
            ((IAttributeAccessor)tab).SetAttribute("data-tabtitle", "ExpressViewChartAppearanceTab");
            IParserAccessor parser = tab;
            parser.AddParsedSubObject(new LiteralControl("\t\t\t\t<div id=\"ExpressViewChartAppearanceTabContentContainer\" class=\"wrExpressViewContentContainer\"></div>\r\n\t\t\t\t<div class=\"wrExpressViewVizAppearanceAccordionContainer\"></div>\r\n\t\t\t\t<div class=\"wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceTitlesContainer\" style=\"display:none\">\r\n\t\t\t\t\t<fieldset class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewVizAppearanceChartTitleLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<input type=\"text\" id=\"ChartTitleInput\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControl__control102());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<input type=\"text\" id=\"SubtitleInput\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"XAxisTitleContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewVizAppearanceXAxisTitleLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<input type=\"text\" id=\"XAxisTitleInput\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"YAxisTitleContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewVizAppearanceYAxisTitleLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<input type=\"text\" id=\"YAxisTitleInput\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceDataContainer\" style=\"display:none\">\r\n\t\t\t\t\t<fieldset id=\"ValueAxisLimitsContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceValueAxisLimitsLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceAxisMinLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewVizValueAxisMin());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceAxisMaxLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewVizValueAxisMax());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"ExcludeValuesContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceExcludeValuesLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceLessThanLbl());
            parser.AddParsedSubObject(new LiteralControl(""));
            parser.AddParsedSubObject(__BuildControlExpressViewVizExcludeLessThan());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceGreaterThanLbl());
            parser.AddParsedSubObject(new LiteralControl(""));
            parser.AddParsedSubObject(__BuildControlExpressViewVizExcludeGreaterThan());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"SortDataByContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewAppearanceSortDataByLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlSortDataBySelect());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer\">\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlSortDataByDirectionSelect());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"PointLabelsContentContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewPointLabelsContentLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<select id=\"PointLabelsContent\">\r\n\t\t\t\t\t\t\t\t<option value=\"None\" data-languageid=\"ChartWizardPointLabelsNone\">None</option>\r\n\t\t\t\t\t\t\t\t<option value=\"DataValues\" data-languageid=\"ChartWizardPointLabelsDataValues\">Data Values</option>\r\n\t\t\t\t\t\t\t\t<option value=\"Percent\" data-languageid=\"ChartWizardPointLabelsPercent\">Percent of Data Values</option>\r\n\t\t\t\t\t\t\t\t<option value=\"DataLabels\" data-languageid=\"ChartWizardPointLabelsDataLabels\">Data Labels</option>\r\n\t\t\t\t\t\t\t\t<option value=\"DataLabelsAndDataValues\" data-languageid=\"ChartWizardPointLabelsDataLabelsAndValues\">Data Labels and Data Values</option>\r\n\t\t\t\t\t\t\t</select>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"LegendDisplayContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewLegendDisplayLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlLegendDisplayNone());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlLegendDisplayRight());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlLegendDisplayBottom());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"LabelDisplayContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span id=\"ExpressViewLabelDisplayLbl\" data-languageid=\"LabelDisplay\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<select id=\"LabelDisplay\">\r\n\t\t\t\t\t\t\t\t<option value=\"None\" data-languageid=\"PieChartLabelDisplayOptionNone\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t<option value=\"Value\" data-languageid=\"PieChartLabelDisplayOptionValue\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t<option value=\"Percent\" data-languageid=\"PieChartLabelDisplayOptionPercent\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t<option value=\"Category\" data-languageid=\"PieChartLabelDisplayOptionCategory\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t<option value=\"ValueCategory\" data-languageid=\"PieChartLabelDisplayOptionValueCategory\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t<option value=\"PercentCategory\" data-languageid=\"PieChartLabelDisplayOptionPercentCategory\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t</select>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<div id=\"KPIValueDisplayContainer\" class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t<span id=\"ExpressViewKPIFormatLbl\" data-languageid=\"Format\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<select id=\"KPIValueDisplay\">\r\n\t\t\t\t\t\t\t<option value=\"value\" data-languageid=\"IndicatorValue\">Indicator Value</option>\r\n\t\t\t\t\t\t\t<option value=\"label\" data-languageid=\"Label\">Label</option>\r\n\t\t\t\t\t\t\t<option value=\"labelValue\" data-languageid=\"LabelAndValue\">Label and Value</option>\r\n\t\t\t\t\t\t</select>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<fieldset class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span id=\"ExpressViewNumberFormatLbl\" data-languageid=\"NumberFormat\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewNumberFormatContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelNumberFormatLeft\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t<span id=\"ExpressViewDecPlacesLbl\" data-languageid=\"DecPlace\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new numericeditctrl_ascx(), "ExpressViewVizDecimalPlaces"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewVizUseThousandsSeparator");
                c.LabelLanguageId = "UseThousandSeparator";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewVizUseCurrencySymbol");
                c.LabelLanguageId = "UseCurrencySymbol";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewVizUsePercentSign");
                c.LabelLanguageId = "UsePercentSign";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelNumberFormatRight\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t<span id=\"ExpressViewChartSymbolLbl\" data-languageid=\"Symbol\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t<input type=\"text\" id=\"ExpressViewVizDecimalPlacesSymbol\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t<input type=\"text\" id=\"ExpressViewVizThousandsSeparatorSymbol\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewNumberFormatColumnItem\">\r\n\t\t\t\t\t\t\t\t\t<input type=\"text\" id=\"ExpressViewVizPercentSignSymbol\" class=\"wrExpressViewRightPaneAccordianItemContainerBlockInput\" />\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceStylingContainer\" style=\"display:none\">\r\n\t\t\t\t\t<fieldset id=\"StylingTitleContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span id=\"ExpressViewAppearanceStylingTitleLbl\" data-languageid=\"Title\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontFamilyContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontFamily\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new dropdownctrl_ascx(), "ExpressViewVizTitleFontFamily");
                c.Items.Add(new DropDownItem("Arial", "Arial"));
                c.Items.Add(new DropDownItem("Sans-Serif", "Sans-Serif"));
                c.Items.Add(new DropDownItem("Times", "Times New Roman"));
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontSizeContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontSize\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new numericeditctrl_ascx(), "ExpressViewVizTitleFontSize"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewVizTitleColorContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"Color\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new moderncolorchooser_ascx(), "ExpressViewVizTitleFontColor"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewVizTitlePositionContainer\">\r\n\t\t\t\t\t\t\t\t\t<span id=\"ExpressViewAppearancePositionLbl\" data-languageid=\"Position\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t<select id=\"ExpressViewVizTitlePosition\" class=\"wrExpressViewVizTitlePositionSelect\">\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"topLeft\" data-languageid=\"PositionTopLeft\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"topCenter\" data-languageid=\"PositionTopCenter\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"topRight\" data-languageid=\"PositionTopRight\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"bottomLeft\" data-languageid=\"PositionBottomLeft\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"bottomCenter\" data-languageid=\"PositionBottomCenter\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t\t<option value=\"bottomRight\" data-languageid=\"PositionBottomRight\" class=\"wrExpressViewRightPanelFloatingLbl\"></option>\r\n\t\t\t\t\t\t\t\t\t</select>\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"StylingSubtitleContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span data-languageid=\"Subtitle\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontFamilyContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontFamily\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new dropdownctrl_ascx(), "ExpressViewVizSubtitleFontFamily");
                c.Items.Add(new DropDownItem("Arial", "Arial"));
                c.Items.Add(new DropDownItem("Sans-Serif", "Sans-Serif"));
                c.Items.Add(new DropDownItem("Times", "Times New Roman"));
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontSizeContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontSize\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new numericeditctrl_ascx(), "ExpressViewVizSubtitleFontSize"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<span data-languageid=\"Color\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new moderncolorchooser_ascx(), "ExpressViewVizSubtitleFontColor"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"StylingLabelsContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span data-languageid=\"DataLabels\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontFamilyContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontFamily\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new dropdownctrl_ascx(), "ExpressViewVizLabelsFontFamily");
                c.Items.Add(new DropDownItem("Arial", "Arial"));
                c.Items.Add(new DropDownItem("Sans-Serif", "Sans-Serif"));
                c.Items.Add(new DropDownItem("Times", "Times New Roman"));
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewAppearanceFontSizeContainer\">\r\n\t\t\t\t\t\t\t\t\t<span data-languageid=\"FontSize\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new numericeditctrl_ascx(), "ExpressViewVizLabelsFontSize"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<span data-languageid=\"Color\" class=\"wrExpressViewRightPanelFloatingLbl\"></span>\r\n\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(AppearanceChild(new moderncolorchooser_ascx(), "ExpressViewVizLabelsFontColor"));
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t\t<fieldset id=\"StylingDataColorsContainer\" class=\"wrExpressViewRightPaneFieldSet\">\r\n\t\t\t\t\t\t<span id=\"ExpressViewAppearanceStylingDataColorsLbl\" data-languageid=\"DataAndLimitColors\" class=\"wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading\"></span>\r\n\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneFieldSetContent\">\r\n\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPaneBlockInputDiv\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewCheckboxContainer\">\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewChartAppearanceThemeCheckbox");
                c.LabelLanguageId = "Theme";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewChartAppearanceLinearRangeCheckbox");
                c.LabelLanguageId = "LinearRange";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t\t"));
            {
                var c = AppearanceChild(new customcheckboxctrl_ascx(), "ExpressViewChartAppearanceCustomColorsCheckbox");
                c.LabelLanguageId = "CustomColors";
                parser.AddParsedSubObject(c);
            }
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlColorThemeSelect());
            parser.AddParsedSubObject(new LiteralControl("\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t<div id=\"LinearRangeContainer\">\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup\">\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlBeginColorLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlBeginColorChooser());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t\t<div class=\"wrExpressViewRightPanelFloatingInputGroup\">\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlEndColorLbl());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlEndColorChooser());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t\t<div id=\"CustomColorsContainer\" class=\"wrExpressViewAppearanceCustomColorsContainer\">\r\n\t\t\t\t\t\t\t\t<div id=\"CustomColorsList\" class=\"wrExpressViewAppearanceCustomColorsList\"></div>\r\n\t\t\t\t\t\t\t\t<button type=\"button\" id=\"ExpressViewCustomColorAddBtn\" class=\"wrExpressViewChartSearchDDAddBtn wrExpressViewVizColorAddBtn wrRippleButton\"></button>\r\n\t\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</fieldset>\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return tab;
        }

        /// <summary>A control of the appearance tab without a builder of its own: initialized on the page, with its id.</summary>
        private T AppearanceChild<T>(T ctrl, string id) where T : UserControl
        {
            ctrl.InitializeAsUserControl(Page);
            ctrl.ID = id;
            return ctrl;
        }
    }
}
