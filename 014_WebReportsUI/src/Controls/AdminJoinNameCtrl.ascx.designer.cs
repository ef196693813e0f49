namespace WebReports.UI.Controls
{
    public partial class AdminJoinNameCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminJoinFromColumn;

        protected TreeCtrl JoinFromNameTree;

        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminJoinToColumn;

        protected TreeCtrl JoinToNameTree;
    }
}
