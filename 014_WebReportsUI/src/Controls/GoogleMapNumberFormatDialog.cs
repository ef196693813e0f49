/*
 * Number format dialog for map values, built on demand. LoadCallback loads the control through
 * ControlLoader using the session's PageInfo. It hands that PageInfo to the decimal-places editor
 * and returns the rendered dialog under the title label key. Page_Load does no work.
 */
using System;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;

using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public class GoogleMapNumberFormatDialog : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected HtmlGenericControl dialogGoogleMapNumberFormat;
		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl GoogleMapNumberFormatFormatLbl;
		protected HtmlGenericControl DataFormatDecimalPlacesLbl;
		protected NumericEditCtrl GoogleMapNumberFormatDecimalPlaces;
		protected HtmlGenericControl DataFormatDecimalSymbolLbl;
		protected HtmlInputText GoogleMapNumberFormatDecimalSymbol;
		protected HtmlGenericControl DataFormatSeparatorLbl;
		protected HtmlInputText GoogleMapNumberFormatThousandsSeparator;
		protected HtmlGenericControl DataFormatCurrencySymbolLbl;
		protected HtmlInputText GoogleMapNumberFormatCurrencySymbol;
		protected HtmlGenericControl DataFormatPercentLbl;

		protected void Page_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Only set from LoadCallback, before rendering, so the decimal-places editor has page info
		/// when it renders.
		/// </summary>
		private PageInfo PageInfo
		{
			get { return pageInfo; }
			set
			{
				GoogleMapNumberFormatDecimalPlaces.PageInfo = value;

				pageInfo = value;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false)]
		public static ResponseContent LoadCallback()
		{
			PageInfo args = WebReports.Api.Common.SessionVar.GetPageInfo(true);
			ControlLoader cl = new ControlLoader(args);
			cl.LoadControl("GoogleMapNumberFormatDialog");
			GoogleMapNumberFormatDialog ctrl = (GoogleMapNumberFormatDialog)cl.UserControl;
			// Set after LoadControl and before Render; the cast depends on the loader returning
			// this control type.
			ctrl.PageInfo = args;

			return cl.Render("GoogleMapNumberFormatDialogTitleLbl");
		}
	}
}
