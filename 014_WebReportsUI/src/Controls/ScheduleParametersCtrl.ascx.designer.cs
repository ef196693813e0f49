namespace WebReports.UI.Controls
{
    public partial class ScheduleParametersCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected ParameterValuesCtrl ParameterValuesCtrl;
    }
}
