namespace WebReports.UI.Controls
{
    public partial class DataFieldsCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlSelect EntitiesDD;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFieldsDiv;
    }
}
