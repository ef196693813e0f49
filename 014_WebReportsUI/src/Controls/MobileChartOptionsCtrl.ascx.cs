/*
 * Options panel control for mobile charts. Page_Load registers its own script plus the color-input
 * and colourpicker scripts. LoadCallback is an Ajax entry point that renders a fresh instance with
 * the session's PageInfo. The protected label fields are not read or written anywhere in this
 * code-behind.
 */
namespace WebReports.UI.Controls
{
    using Api.Common;
    using Ajax;

    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public partial class MobileChartOptionsCtrl : UserControl
    {

        protected HtmlGenericControl ChartWizardLegendNoLbl;
        protected HtmlGenericControl ChartWizardLegendRightLbl;
        protected HtmlGenericControl ChartWizardLegendBottomLbl;

        protected HtmlGenericControl ChartWizardSortByOptionNone;
        protected HtmlGenericControl ChartWizardSortByOptionDataLabels;
        protected HtmlGenericControl ChartWizardSortByOptionDataValues;


        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "MobileChartOptionsCtrl", "MobileColorInputCtrl", "colourpicker" });
        }


        /// <summary>
        /// It takes no arguments, so every call renders the control without any per-request
        /// settings.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequiresSessionReadWrite, false, false)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);


            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("MobileChartOptionsCtrl");

            return loader.Render();
        }
    }
}
