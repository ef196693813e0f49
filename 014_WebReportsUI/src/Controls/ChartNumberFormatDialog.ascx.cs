/*
 * Server side of a chart number-format dialog that is built only when the client asks for it.
 * LoadCallback reads the page info from the session, loads this control through a ControlLoader,
 * gives it that page info and returns the rendered markup. The PageInfo setter passes the same
 * object on to the decimal-places editor, so the dialog and its numeric editor share one page
 * info.
 */
using System;
using System.Web;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ChartNumberFormatDialog : System.Web.UI.UserControl
    {
        #region Fields

        protected System.Web.UI.HtmlControls.HtmlGenericControl dialogChartNumberFormat;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartNumberFormatUseCellFormatLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ChartNumberFormatFormatLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatDecimalPlacesLbl;
        protected NumericEditCtrl ChartNumberFormatDecimalPlaces;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatDecimalSymbolLbl;
        protected System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatDecimalSymbol;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatSeparatorLbl;
        protected System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatThousandsSeparator;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatCurrencySymbolLbl;
        protected System.Web.UI.HtmlControls.HtmlInputText ChartNumberFormatCurrencySymbol;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DataFormatPercentLbl;

        private PageInfo pageInfo;

        #endregion

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets PageInfo.
        /// </summary>
        private PageInfo PageInfo
        {
            get { return pageInfo; }
            // Forwards the value to the decimal-places editor before storing it, so the child
            // control must already exist when this runs.
            set
            {
                ChartNumberFormatDecimalPlaces.PageInfo = value;
                pageInfo = value;
            }
        }

        #endregion

        [AjaxMethod(AjaxSessionStateRequirement.RequiresExclusive, false)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("ChartNumberFormatDialog");
            ChartNumberFormatDialog ctrl = (ChartNumberFormatDialog)loader.UserControl;
            // Set only after LoadControl, because the setter reaches into a child control that
            // exists only once the control has been loaded.
            ctrl.PageInfo = pageInfo;

            // Renders the loaded control, passing the ChartNumberFormatDialogTitleLbl key, into
            // the response content returned to the client.
            return loader.Render("ChartNumberFormatDialogTitleLbl");
        }
    }
}
