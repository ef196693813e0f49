namespace WebReports.UI.Controls
{
  public partial class DataObjectSQLCtrl
  {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl CtrlWrapper;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminSQLObjectNameLbl;
    protected AdminWrappedInputCtrl NameString;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminSQLObjectSourceLbl;
    protected global::System.Web.UI.HtmlControls.HtmlSelect SourceDD;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminSQLObjectParameterLbl;
    protected global::System.Web.UI.HtmlControls.HtmlSelect ParameterDD;
    protected ImageBtn AddBtn;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminSQLObjectTestLbl;
    protected global::System.Web.UI.HtmlControls.HtmlImage CheckmarkBtn;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminDataObjectSqlCodeWrapper;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea SQLArea;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportLevelUniqueKeyFieldsContainer;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsKeyFields;
    protected AdminEditableMenuItemCtrl KeyFields;
  }
}
