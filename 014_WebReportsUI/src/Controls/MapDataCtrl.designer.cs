namespace WebReports.UI.Controls
{
    public partial class MapDataCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MapWizardDataInstructionsLbl;
        protected GridCtrl MapDataValuesGrid;
    }
}
