using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class ChartTypeCtrl
    {
        protected HtmlGenericControl ChartTabTypeInstructions;
        protected HtmlGenericControl ChartTypeCategoryLine;
        protected HtmlButton ChartWizardTypeLineButton;
        protected HtmlButton ChartWizardTypeSplineButton;
        protected HtmlButton ChartWizardTypeAreaButton;
        protected HtmlButton ChartWizardTypeSplineAreaButton;
        protected HtmlButton ChartWizardTypeSparkLineButton;
        protected HtmlButton ChartWizardTypeZoomLineButton;
        protected HtmlButton ChartWizardTypeSpcButton;
        protected HtmlGenericControl ChartTypeCategoryBarAndColumn;
        protected HtmlButton ChartWizardTypeBarButton;
        protected HtmlButton ChartWizardTypeStackBarButton;
        protected HtmlButton ChartWizardTypeStackBar100Button;
        protected HtmlButton ChartWizardTypeColumnButton;
        protected HtmlButton ChartWizardTypeStackColumnButton;
        protected HtmlButton ChartWizardTypeStackColumn100Button;
        protected HtmlButton ChartWizardTypeParetoButton;
        protected HtmlButton ChartWizardTypeSparkColumnButton;
        protected HtmlGenericControl ChartTypeCategoryPieAndOtherSingleSeries;
        protected HtmlButton ChartWizardTypePieButton;
        protected HtmlButton ChartWizardTypeDoughnutButton;
        protected HtmlButton ChartWizardTypePyramidButton;
        protected HtmlButton ChartWizardTypeFunnelButton;
        protected HtmlGenericControl ChartTypeCategoryScatterAndBubble;
        protected HtmlButton ChartWizardTypeScatterButton;
        protected HtmlButton ChartWizardTypeZoomScatterButton;
        protected HtmlButton ChartWizardTypeBubbleButton;
        protected HtmlGenericControl ChartTypeCategoryCombination;
        protected HtmlButton ChartWizardTypeCombinationButton;
    }
}
