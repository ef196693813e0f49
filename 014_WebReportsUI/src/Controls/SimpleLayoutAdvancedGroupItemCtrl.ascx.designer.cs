namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedGroupItemCtrl {

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GroupByCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl GroupByCBLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl GroupDetailPopup;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeByLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect GroupingName;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeSpaceLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GroupingSpaceCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeSpaceCBLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeHeaderLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GroupingHeaderCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeHeaderCBLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeHeaderTextLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect GroupingHeaderData;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeHeaderFormulaBtn;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeTotalLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GroupingTotalCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutSummarizeTotalCBLbl;
    }
}
