using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectSQLCtrl
    {
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminSQLObjectNameLbl;
        protected AdminWrappedInputCtrl NameString;
        protected HtmlGenericControl AdminSQLObjectSourceLbl;
        protected HtmlSelect SourceDD;
        protected HtmlGenericControl AdminSQLObjectParameterLbl;
        protected HtmlSelect ParameterDD;
        protected ImageBtn AddBtn;
        protected HtmlGenericControl AdminSQLObjectTestLbl;
        protected HtmlImage CheckmarkBtn;
        protected HtmlTextArea SQLArea;
    }
}
