namespace WebReports.UI.Controls
{
    public partial class AdminLoginCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminLoginUserId;

        protected AdminWrappedInputCtrl UserIdInput;

        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminLoginPassword;

        protected AdminWrappedPasswordCtrl PasswordInput;
    }
}
