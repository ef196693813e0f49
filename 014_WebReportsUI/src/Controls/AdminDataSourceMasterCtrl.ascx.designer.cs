namespace WebReports.UI.Controls
{
    public partial class AdminDataSourceMasterCtrl
    {
        protected global::WebReports.UI.Controls.AdminDataSourceCtrl DataSourceCtrl;
        protected global::WebReports.UI.Controls.ImageBtn ApplyBtn;
        protected global::WebReports.UI.Controls.ImageBtn OkBtn;
    }
}
