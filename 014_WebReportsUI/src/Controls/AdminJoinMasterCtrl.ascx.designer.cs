namespace WebReports.UI.Controls
{
    public partial class AdminJoinMasterCtrl
    {
        protected AdminJoinCtrl JoinCtrl;

        protected ImageBtn ApplyBtn;

        protected ImageBtn OkBtn;
    }
}
