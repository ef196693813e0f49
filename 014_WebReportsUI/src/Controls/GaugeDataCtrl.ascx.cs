/*
 * Prepares gauge data inputs: a cell drop-down for the value, numeric and drop-down editors for
 * the minimum and maximum boundaries, and their labels. The PageInfo setter reaches the two
 * numeric boundary editors immediately. The three data drop-downs receive it only in Page_Load and
 * are then filled from the report, so PageInfo has to be assigned before Page_Load runs.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class GaugeDataCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl GaugeWizardValueLbl;
        protected DataDropDownCtrl GaugeWizardCellDropDown;
        protected HtmlGenericControl GaugeWizardDataRangeTypeLbl;
        protected HtmlGenericControl GaugeWizardDataRangeTypeStaticValueLabel;
        protected HtmlGenericControl GaugeWizardDataRangeTypeCellValueLabel;
        protected NumericEditCtrl GaugeWizardMinDataBoundary;
        protected NumericEditCtrl GaugeWizardMaxDataBoundary;
        protected DataDropDownCtrl GaugeWizardMinDataBoundaryDataDropDown;
        protected DataDropDownCtrl GaugeWizardMaxDataBoundaryDataDropDown;
        protected HtmlGenericControl GaugeWizardDataRangesLbl;
        protected HtmlGenericControl GaugeWizardColorByPercentLabel;
        protected HtmlGenericControl GaugeWizardColorByStaticValueLabel;
        protected HtmlGenericControl GaugeWizardColorByCellValueLabel;

        private PageInfo pageInfo;

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;

                GaugeWizardMinDataBoundary.PageInfo = value;
                GaugeWizardMaxDataBoundary.PageInfo = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[]{"GaugeDataCtrl","DropDownCtrl","NumericEditCtrl"});

            this.AddHelpKey("tabGaugeData");

            // The drop-downs take whatever pageInfo holds at load time, so if PageInfo was never
            // set they load from the report without page info.
            GaugeWizardCellDropDown.PageInfo = pageInfo;
            GaugeWizardMinDataBoundaryDataDropDown.PageInfo = pageInfo;
            GaugeWizardMaxDataBoundaryDataDropDown.PageInfo = pageInfo;

            GaugeWizardCellDropDown.LoadFromReport(true);
            GaugeWizardMinDataBoundaryDataDropDown.LoadFromReport(true);
            GaugeWizardMaxDataBoundaryDataDropDown.LoadFromReport(true);
        }
    }
}
