namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedOptionsDialog {

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl GeneralFieldSet;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutOptionsGeneralLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox SuppressDetailRowCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SuppressDetailRowLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShadingFieldSet;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutOptionsShadingLegend;

        protected global::WebReports.UI.Controls.SectionShadingCtrl SectionShadingCtrl;
    }
}
