namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectMasterCtrl
    {
        protected AdminDataObjectCtrl DataObjectCtrl;
        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;
    }
}
