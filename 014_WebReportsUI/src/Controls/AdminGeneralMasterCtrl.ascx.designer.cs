using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralMasterCtrl
    {
        protected HtmlGenericControl AdminGeneralParameter;
        protected HtmlGenericControl AdminGeneralValue;
        protected HtmlGenericControl MainCtrlContainer;
        protected AdminGeneralMainCtrl MainCtrl;
        protected HtmlGenericControl CultureCtrlContainer;
        protected AdminGeneralCultureCtrl CultureCtrl;
        protected HtmlGenericControl FeatureCtrlContainer;
        protected AdminGeneralFeatureCtrl FeatureCtrl;
        protected HtmlGenericControl ProgrammableObjectCtrlContainer;
        protected AdminGeneralProgrammableObjectCtrl ProgrammableObjectCtrl;
        protected HtmlGenericControl FilterCtrlContainer;
        protected AdminGeneralFilterCtrl FilterCtrl;
        protected HtmlGenericControl DatabaseCtrlContainer;
        protected AdminGeneralDatabaseCtrl DatabaseCtrl;
        protected HtmlGenericControl RemoteExecutionCtrlContainer;
        protected AdminGeneralRemoteExecutionCtrl RemoteExecutionCtrl;
        protected HtmlGenericControl UserCtrlContainer;
        protected AdminGeneralUserCtrl UserCtrl;
        protected HtmlGenericControl OtherCtrlContainer;
        protected AdminGeneralOtherCtrl OtherCtrl;
        protected HtmlGenericControl EtlCtrlContainer;
        protected AdminGeneralEtlCtrl EtlCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;
    }
}
