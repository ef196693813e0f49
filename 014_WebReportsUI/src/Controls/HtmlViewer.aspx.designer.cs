namespace WebReports.UI.Controls
{
    public partial class HtmlViewer
    {
        protected PopupMenuCtrl wrExecuteCellEditPopupMenu;
        protected PopupMenuCtrl wrExecuteCollapsePopupMenu;
        protected PopupMenuCtrl wrExecuteAddFilterMenu;
        protected PopupMenuCtrl wrExecuteClearActionsMenu;
        protected PopupMenuCtrl wrExecuteSaveActionsMenu;
        protected PopupMenuCtrl wrHtmlChartEditPopupMenu;
        protected PopupMenuCtrl wrExecuteColumnMenu;
        protected PopupMenuCtrl wrTruncatedDataMenu;
        protected System.Web.UI.HtmlControls.HtmlGenericControl HtmlViewerToolbarContainer;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerClearBtn;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerSaveBtn;
        protected ExportSelectCtrl ExportSelectCtrl;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerTruncatedAlertBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl PageNavigationTBContainer;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerPageHomeBtn;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerPageUpBtn;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerPageDownBtn;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerPageEndBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SearchTBContainer;
        protected System.Web.UI.HtmlControls.HtmlInputText HtmlViewerFindInput;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerSearchUpBtn;
        protected System.Web.UI.HtmlControls.HtmlImage HtmlViewerSearchDownBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl StyleDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl StyleDiv2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl EmbeddedReportErrorMsg;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DisplayDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScrollDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DocumentDiv;
        protected ProgressBarCtrl ProgressBarCtrl;
    }
}
