namespace WebReports.UI.Controls
{
    public partial class AdminDataSourceCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl CtrlWrapper;
        protected global::System.Web.UI.HtmlControls.HtmlImage CloseBtn;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NewDataSourceTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NameLbl;
        protected global::WebReports.UI.Controls.AdminWrappedInputCtrl NameString;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SourceTypeLbl;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell SourceTypeWrapper;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl OdbcDelimiterLbl;
        protected global::WebReports.UI.Controls.AdminWrappedInputCtrl OdbcDelimiterInput;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SchemaNameLbl;
        protected global::WebReports.UI.Controls.AdminWrappedInputCtrl SchemaNameInput;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ConnStringLbl;
        protected global::WebReports.UI.Controls.AdminCheckableTextInputCtrl ConnectionString;
    }
}
