namespace WebReports.UI.Controls
{
    public partial class DataFormatCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatCategoryLbl;

        protected ListContentCtrl ListContentCtrl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatGeneralLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatDecimalPlacesLbl;

        protected NumericEditCtrl DataFormatDecimalPlaces;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatDecimalSymbolLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatSeparatorLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatCurrencySymbolLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatPercentLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatBlankZeroLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatNegativeNumbersLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatNegativeSymbolLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatParensLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatNegativeColorContainer;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatNegativeColorLbl;

        protected ColorPickerCtrl DataFormatNegativeColor;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatDateInputLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DataFormatTextLbl;
    }
}
