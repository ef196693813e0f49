namespace WebReports.UI.Controls
{
    public partial class MapLocationsCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardLocationInstructionsLbl;
        protected GridCtrl MapLocationsGrid;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardLastTierFormatLbl;
        protected global::System.Web.UI.HtmlControls.HtmlSelect MapWizardLastTierFormat;
    }
}
