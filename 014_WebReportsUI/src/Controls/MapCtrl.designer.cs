namespace WebReports.UI.Controls
{
    public partial class MapCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected SplitterCtrl MapWizardSplitter;
        protected TabCtrl MapTabCtrl;
        protected MapTypeCtrl MapTypeCtrl;
        protected MapLocationsCtrl MapLocationsCtrl;
        protected MapDataCtrl MapDataCtrl;
        protected WidgetPreviewCtrl WizardPreviewCtrl;
    }
}
