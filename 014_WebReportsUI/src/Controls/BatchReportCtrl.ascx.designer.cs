namespace WebReports.UI.Controls
{
	public partial class BatchReportCtrl
	{
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox isBatchReportCB;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchRunAsBatchLbl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchLowerContainer;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchEmailLbl;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchToLbl;
		protected System.Web.UI.HtmlControls.HtmlInputText BatchEmailTo;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchCcLbl;
		protected System.Web.UI.HtmlControls.HtmlInputText BatchEmailCc;
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleBatchTableLbl;
		protected NestedDataFieldsCtrl DataFieldsCtrl;
	}
}
