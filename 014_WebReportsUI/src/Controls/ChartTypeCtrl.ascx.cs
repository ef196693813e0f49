/*
 * Sets a localised tooltip on every chart-type button of the chart wizard when the page loads, and
 * registers the control's script and help key. The text comes from pageInfo's language dictionary,
 * so PageInfo must be assigned before Page_Load runs. Otherwise the first lookup dereferences a
 * null field.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class ChartTypeCtrl : UserControl
    {
        /// <summary>
        /// Assigned only through the write-only PageInfo property and read only in Page_Load.
        /// </summary>
        PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ChartTypeCtrl");

            UIExtentions.AddHelpKey(this, "tabChartType");

            // Each language key is the button's field name without the "Button" suffix; for
            // example, ChartWizardTypePieButton uses "ChartWizardTypePie". A new button needs its
            // own designer field, language key and line here.
            ChartWizardTypeLineButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeLine").Html;
            ChartWizardTypeZoomLineButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeZoomLine").Html;
            ChartWizardTypeSpcButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeSpc").Html;
            ChartWizardTypeSplineButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeSpline").Html;
            ChartWizardTypeAreaButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeArea").Html;
            ChartWizardTypeSplineAreaButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeSplineArea").Html;
            ChartWizardTypeSparkLineButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeSparkLine").Html;
            ChartWizardTypeBarButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeBar").Html;
            ChartWizardTypeStackBarButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeStackBar").Html;
            ChartWizardTypeStackBar100Button.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeStackBar100").Html;
            ChartWizardTypeColumnButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeColumn").Html;
            ChartWizardTypeStackColumnButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeStackColumn").Html;
            ChartWizardTypeStackColumn100Button.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeStackColumn100").Html;
            ChartWizardTypeParetoButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypePareto").Html;
            ChartWizardTypeSparkColumnButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeSparkColumn").Html;
            ChartWizardTypePieButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypePie").Html;
            ChartWizardTypeDoughnutButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeDoughnut").Html;
            ChartWizardTypePyramidButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypePyramid").Html;
            ChartWizardTypeFunnelButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeFunnel").Html;
            ChartWizardTypeScatterButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeScatter").Html;
            ChartWizardTypeZoomScatterButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeZoomScatter").Html;
            ChartWizardTypeBubbleButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeBubble").Html;
            ChartWizardTypeCombinationButton.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ChartWizardTypeCombination").Html;
        }

        /// <summary>
        /// Write-only; the value is kept in the field for Page_Load.
        /// </summary>
        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }
    }
}
