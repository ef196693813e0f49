/*
 * Declares a user control with no logic, only protected fields that ASP.NET fills from same-ID
 * server controls in its markup, so renaming a field requires renaming the markup ID too.
 */
#region Using Statements

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ClassLibrary2;
using ClassLibrary2.Wizard;
using ClassLibrary2.Queries;
using ClassLibrary2.Pages;
using ClassLibrary2.Tables;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;

#endregion


namespace WebReports.UI.Controls
{
    public class GaugeDataCtrl : UserControl
    {
        protected HtmlGenericControl GaugeWizardValueLbl;
        protected DataDropDownCtrl GaugeWizardCellDropDown;
        protected HtmlGenericControl GaugeWizardDataRangeTypeLbl;
        /// <summary>
        /// The data-range type label is followed by two option labels, one for a static value and
        /// one for a cell value.
        /// </summary>
        protected HtmlGenericControl GaugeWizardDataRangeTypeStaticValueLabel;
        protected HtmlGenericControl GaugeWizardDataRangeTypeCellValueLabel;
        /// <summary>
        /// The minimum and maximum boundaries each have two fields: a NumericEditCtrl here and a
        /// DataDropDownCtrl two lines below.
        /// </summary>
        protected NumericEditCtrl GaugeWizardMinDataBoundary;
        protected NumericEditCtrl GaugeWizardMaxDataBoundary;
        protected DataDropDownCtrl GaugeWizardMinDataBoundaryDataDropDown;
        protected DataDropDownCtrl GaugeWizardMaxDataBoundaryDataDropDown;
        protected HtmlGenericControl GaugeWizardDataRangesLbl;
        /// <summary>
        /// These three color-by labels repeat the percent, static value and cell value naming used
        /// above.
        /// </summary>
        protected HtmlGenericControl GaugeWizardColorByPercentLabel;
        protected HtmlGenericControl GaugeWizardColorByStaticValueLabel;
        protected HtmlGenericControl GaugeWizardColorByCellValueLabel;
    } // class
} // namespace
