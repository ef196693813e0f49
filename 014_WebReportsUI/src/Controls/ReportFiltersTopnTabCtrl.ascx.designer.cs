namespace WebReports.UI.Controls
{
    public partial class ReportFiltersTopnTabCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDivTopNTab;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersTopNDescription;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ReportFiltersUseTopN;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersDescriptionLabel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersTopNTopBottomLabel;
        protected System.Web.UI.HtmlControls.HtmlSelect ReportFiltersTopnTopBottomDD;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ReportFiltersTopNAllCB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersTopnNLabel;
        protected System.Web.UI.HtmlControls.HtmlInputText ReportFiltersTopnNInput;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersTopNValueLabel;
        protected DataDropDownCtrl ReportFiltersTopNCellDD;
        protected System.Web.UI.HtmlControls.HtmlSelect ReportFiltersTopnDirectionDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersForeachDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersTopNForeachLabel;
        protected SearchableDropDownCtrl ReportFiltersTopNGroupDD;
    }
}
