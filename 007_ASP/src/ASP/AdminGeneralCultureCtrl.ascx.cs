/*
 * Builds the server-side control tree for the culture-settings admin panel: a close-button image
 * followed by an HTML table with one header row and 12 setting rows, each pairing a label span
 * with an input control. Each private builder creates one control, stores it in the matching field
 * inherited from AdminGeneralCultureCtrl, sets its ID and attributes, and returns it.
 * __BuildControlTree calls the builders in table order and places literal HTML fragments between
 * them, so the order of Controls.Add calls is the render order. FrameworkInitialize runs that tree
 * build, then hands the instance and base type to AdminMarkup.Fields.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

using WebReports.UI.Controls;

namespace ASP
{
	/// <summary>
	/// Supplies the markup half of AdminGeneralCultureCtrl by filling the control fields that the
	/// base type declares, so base-class code finds them populated once initialization has run.
	/// </summary>
	public class admingeneralculturectrl_ascx : WebReports.UI.Controls.AdminGeneralCultureCtrl
	{
		/// <summary>
		/// Static, so it is shared by every instance in the application domain and flips to true on
		/// the first construction only.
		/// </summary>
		private static bool __initialized;

		public admingeneralculturectrl_ascx()
		{
			// Gives the control its virtual path, which ASP.NET uses as the base when resolving
			// relative URLs such as the close button's image path.
			base.AppRelativeVirtualPath = "~/AdminGeneralCultureCtrl.ascx";
			if (!__initialized)
				__initialized = true;
		}

		#region __BuildControl methods.

		/// <summary>
		/// Creates the close image placed above the table; its Src is relative, so it resolves
		/// against the virtual path set in the constructor.
		/// </summary>
		private HtmlImage __BuildControlCloseBtn()
		{
			HtmlImage __ctrl;

			#region Control Tree
			__ctrl = new HtmlImage();
			// The field is assigned before any property is set, so base-class code that reads
			// CloseBtn gets the very object that ends up in the tree.
			this.CloseBtn = __ctrl;
			__ctrl.Alt = "";
			__ctrl.Src = "Images/CloseButtonSmall.png";
			__ctrl.ID = "CloseBtn";
			__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Header text for the panel; unlike the row labels below it carries no data-issettingskey
		/// attribute.
		/// </summary>
		private HtmlGenericControl __BuildControlAdminGeneralCultureSettings()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralCultureSettings = __ctrl;
			__ctrl.ID = "AdminGeneralCultureSettings";

			__ctrl.Controls.Add(new LiteralControl(
				"Culture Settings"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Row label for the date format input; every row label in this panel is a span marked with
		/// data-issettingskey="1", while the header span is left without it.
		/// </summary>
		private HtmlGenericControl __BuildControlAdminGeneralDateFormat()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralDateFormat = __ctrl;
			__ctrl.ID = "AdminGeneralDateFormat";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Date Format"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Creates the wrapped input for the date format; the time, date-time, separator, currency
		/// and decimal inputs below follow this same pattern.
		/// </summary>
		private adminwrappedinputctrl_ascx __BuildControlDateFormat()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.DateFormat = __ctrl;
			// InitializeAsUserControl runs before the ID is set and before the control is added to
			// the tree, so the child control has its Page and its own tree in place when it joins
			// this one.
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "DateFormat";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralTimeFormat()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralTimeFormat = __ctrl;
			__ctrl.ID = "AdminGeneralTimeFormat";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Time Format"));
			#endregion

			return __ctrl;
		}

		private adminwrappedinputctrl_ascx __BuildControlTimeFormat()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.TimeFormat = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "TimeFormat";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralDateTimeFormat()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralDateTimeFormat = __ctrl;
			__ctrl.ID = "AdminGeneralDateTimeFormat";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"DateTime Format"));
			#endregion

			return __ctrl;
		}

		private adminwrappedinputctrl_ascx __BuildControlDateTimeFormat()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.DateTimeFormat = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "DateTimeFormat";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralDateTimeValues()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralDateTimeValues = __ctrl;
			__ctrl.ID = "AdminGeneralDateTimeValues";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"DateTime Values Treated As"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Creates the select for how date-time values are treated; no options are added in this
		/// method, and the select is placed inside Td1 rather than directly in the tree.
		/// </summary>
		private HtmlSelect __BuildControlDateTimeTreatedAs()
		{
			HtmlSelect __ctrl;

			#region Control Tree
			__ctrl = new HtmlSelect();
			this.DateTimeTreatedAs = __ctrl;
			__ctrl.ID = "DateTimeTreatedAs";
			__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Unlike the other value cells, this td is a server control, so it renders its own opening
		/// and closing tags; the literals around it in __BuildControlTree leave those tags out to
		/// match.
		/// </summary>
		private HtmlTableCell __BuildControlTd1()
		{
			HtmlTableCell __ctrl;

			#region Control Tree
			__ctrl = new HtmlTableCell("td");
			this.Td1 = __ctrl;
			__ctrl.ID = "Td1";
			__ctrl.Attributes["class"] = "wrAdminTableCell";

			// These whitespace literals reproduce the line breaks around the select within the
			// cell, so the rendered output keeps the same layout.
			__ctrl.Controls.Add(new LiteralControl(
				"\r\n\t\t\t"));

			// The select is built and added here, so DateTimeTreatedAs is only reachable in the
			// page tree through Td1.
			HtmlSelect __ctrl6 = __BuildControlDateTimeTreatedAs();
			__ctrl.Controls.Add(__ctrl6);

			__ctrl.Controls.Add(new LiteralControl(
				"\r\n        "));
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralNumericSeparator()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralNumericSeparator = __ctrl;
			__ctrl.ID = "AdminGeneralNumericSeparator";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Numeric Separator Symbol"));
			#endregion

			return __ctrl;
		}

		private adminwrappedinputctrl_ascx __BuildControlSeparatorSymbol()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.SeparatorSymbol = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "SeparatorSymbol";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralNumericCurrency()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralNumericCurrency = __ctrl;
			__ctrl.ID = "AdminGeneralNumericCurrency";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Numeric Currency Symbol"));
			#endregion

			return __ctrl;
		}

		private adminwrappedinputctrl_ascx __BuildControlCurrencySymbol()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.CurrencySymbol = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "CurrencySymbol";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralNumericDecimal()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralNumericDecimal = __ctrl;
			__ctrl.ID = "AdminGeneralNumericDecimal";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Numeric Decimal Symbol"));
			#endregion

			return __ctrl;
		}

		private adminwrappedinputctrl_ascx __BuildControlDecimalSymbol()
		{
			adminwrappedinputctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new adminwrappedinputctrl_ascx();
			this.DecimalSymbol = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "DecimalSymbol";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralNumericDecimalPlaces()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralNumericDecimalPlaces = __ctrl;
			__ctrl.ID = "AdminGeneralNumericDecimalPlaces";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Numeric Decimal Places"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Numeric editor for decimal places with MaxValue 8 and no MinValue set here;
		/// BlankWhenZero is false, so the intent is for a zero entry to be kept rather than
		/// blanked.
		/// </summary>
		private numericeditctrl_ascx __BuildControlDecimalPlaces()
		{
			numericeditctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new numericeditctrl_ascx();
			this.DecimalPlaces = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "DecimalPlaces";
			__ctrl.Is10Pt = false;
			__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
			__ctrl.MaxValue = 8;
			__ctrl.BlankWhenZero = false;
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralCurrencyDecimalPlaces()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralCurrencyDecimalPlaces = __ctrl;
			__ctrl.ID = "AdminGeneralCurrencyDecimalPlaces";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Currency Decimal Places"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Configured identically to DecimalPlaces (same class, MaxValue 8, BlankWhenZero false),
		/// so a change to one usually needs the same change in the other.
		/// </summary>
		private numericeditctrl_ascx __BuildControlCurrencyDecimalPlaces()
		{
			numericeditctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new numericeditctrl_ascx();
			this.CurrencyDecimalPlaces = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "CurrencyDecimalPlaces";
			__ctrl.Is10Pt = false;
			__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
			__ctrl.MaxValue = 8;
			__ctrl.BlankWhenZero = false;
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralApplyGeneralFormatDecimalPlaces()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralApplyGeneralFormatDecimalPlaces = __ctrl;
			__ctrl.ID = "AdminGeneralApplyGeneralFormatDecimalPlaces";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Apply Numeric Decimal Places to General Cell Formatting"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Another select that gets no options in this method; it and
		/// ApplyGeneralCurrencyRightAlignment share the same full-width dropdown classes.
		/// </summary>
		private HtmlSelect __BuildControlApplyGeneralFormatDecimalPlaces()
		{
			HtmlSelect __ctrl;

			#region Control Tree
			__ctrl = new HtmlSelect();
			this.ApplyGeneralFormatDecimalPlaces = __ctrl;
			__ctrl.ID = "ApplyGeneralFormatDecimalPlaces";
			__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralApplyGeneralCurrencyRightAlignment()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralApplyGeneralCurrencyRightAlignment = __ctrl;
			__ctrl.ID = "AdminGeneralApplyGeneralCurrencyRightAlignment";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Apply General Currency Right Alignment"));
			#endregion

			return __ctrl;
		}

		private HtmlSelect __BuildControlApplyGeneralCurrencyRightAlignment()
		{
			HtmlSelect __ctrl;

			#region Control Tree
			__ctrl = new HtmlSelect();
			this.ApplyGeneralCurrencyRightAlignment = __ctrl;
			__ctrl.ID = "ApplyGeneralCurrencyRightAlignment";
			__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
			#endregion

			return __ctrl;
		}

		private HtmlGenericControl __BuildControlAdminGeneralServerTimeZoneOffset()
		{
			HtmlGenericControl __ctrl;

			#region Control Tree
			__ctrl = new HtmlGenericControl("span");
			this.AdminGeneralServerTimeZoneOffset = __ctrl;
			__ctrl.ID = "AdminGeneralServerTimeZoneOffset";
			__ctrl.Attributes["data-issettingskey"] = "1";

			__ctrl.Controls.Add(new LiteralControl(
				"Server Time Zone Offset"));
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// The only numeric editor here that allows decimals and blanks and sets a MinValue, with a
		/// range of -24 to 24, so an entry such as -5.5 lies inside the configured bounds.
		/// </summary>
		private numericeditctrl_ascx __BuildControlServerTimeZoneOffset()
		{
			numericeditctrl_ascx __ctrl;

			#region Control Tree
			__ctrl = new numericeditctrl_ascx();
			this.ServerTimeZoneOffset = __ctrl;
			__ctrl.InitializeAsUserControl(Page);
			__ctrl.ID = "ServerTimeZoneOffset";
			__ctrl.Is10Pt = false;
			__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
			__ctrl.AllowDecimals = true;
			__ctrl.AllowBlank = true;
			__ctrl.MinValue = -24;
			__ctrl.MaxValue = 24;
			__ctrl.BlankWhenZero = false;
			#endregion

			return __ctrl;
		}

		/// <summary>
		/// Build Control Tree
		/// </summary>
		private void __BuildControlTree(admingeneralculturectrl_ascx __ctrl)
		{
			#region Control Tree
			HtmlImage __ctrl1 = __BuildControlCloseBtn();
			__ctrl.Controls.Add(__ctrl1);

			// Opens the table and the header cell spanning both columns; the header span is added
			// next, and the following literal closes that cell and row.
			__ctrl.Controls.Add(new LiteralControl(
				"\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n        <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));

			HtmlGenericControl __ctrl3 = __BuildControlAdminGeneralCultureSettings();
			__ctrl.Controls.Add(__ctrl3);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl5 = __BuildControlAdminGeneralDateFormat();
			__ctrl.Controls.Add(__ctrl5);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl7 = __BuildControlDateFormat();
			__ctrl.Controls.Add(__ctrl7);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl9 = __BuildControlAdminGeneralTimeFormat();
			__ctrl.Controls.Add(__ctrl9);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl11 = __BuildControlTimeFormat();
			__ctrl.Controls.Add(__ctrl11);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl13 = __BuildControlAdminGeneralDateTimeFormat();
			__ctrl.Controls.Add(__ctrl13);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl15 = __BuildControlDateTimeFormat();
			__ctrl.Controls.Add(__ctrl15);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl17 = __BuildControlAdminGeneralDateTimeValues();
			__ctrl.Controls.Add(__ctrl17);

			// Ends the label cell without opening a value cell, because Td1 renders its own td
			// element.
			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        "));

			HtmlTableCell __ctrl19 = __BuildControlTd1();
			__ctrl.Controls.Add(__ctrl19);

			// Starts by closing the row directly, with no closing td, since Td1 has already closed
			// its own cell.
			__ctrl.Controls.Add(new LiteralControl(
				"\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl21 = __BuildControlAdminGeneralNumericSeparator();
			__ctrl.Controls.Add(__ctrl21);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl23 = __BuildControlSeparatorSymbol();
			__ctrl.Controls.Add(__ctrl23);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl25 = __BuildControlAdminGeneralNumericCurrency();
			__ctrl.Controls.Add(__ctrl25);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl27 = __BuildControlCurrencySymbol();
			__ctrl.Controls.Add(__ctrl27);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl29 = __BuildControlAdminGeneralNumericDecimal();
			__ctrl.Controls.Add(__ctrl29);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">"));

			adminwrappedinputctrl_ascx __ctrl31 = __BuildControlDecimalSymbol();
			__ctrl.Controls.Add(__ctrl31);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl33 = __BuildControlAdminGeneralNumericDecimalPlaces();
			__ctrl.Controls.Add(__ctrl33);

			// The value cells for the three numeric editors carry a trailing space inside the
			// opening td, which reaches the output as text before the editor.
			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n\t    <td class=\"wrAdminTableCell\"> "));

			numericeditctrl_ascx __ctrl35 = __BuildControlDecimalPlaces();
			__ctrl.Controls.Add(__ctrl35);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl37 = __BuildControlAdminGeneralCurrencyDecimalPlaces();
			__ctrl.Controls.Add(__ctrl37);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n\t    <td class=\"wrAdminTableCell\"> "));

			numericeditctrl_ascx __ctrl39 = __BuildControlCurrencyDecimalPlaces();
			__ctrl.Controls.Add(__ctrl39);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl41 = __BuildControlAdminGeneralApplyGeneralFormatDecimalPlaces();
			__ctrl.Controls.Add(__ctrl41);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));

			HtmlSelect __ctrl43 = __BuildControlApplyGeneralFormatDecimalPlaces();
			__ctrl.Controls.Add(__ctrl43);

			// The two select rows wrap their select in line breaks and indentation inside the
			// cell, matching the whitespace written for Td1.
			__ctrl.Controls.Add(new LiteralControl(
				"\r\n        </td>\r\n    </tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl45 = __BuildControlAdminGeneralApplyGeneralCurrencyRightAlignment();
			__ctrl.Controls.Add(__ctrl45);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));

			HtmlSelect __ctrl47 = __BuildControlApplyGeneralCurrencyRightAlignment();
			__ctrl.Controls.Add(__ctrl47);

			__ctrl.Controls.Add(new LiteralControl(
				"\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));

			HtmlGenericControl __ctrl49 = __BuildControlAdminGeneralServerTimeZoneOffset();
			__ctrl.Controls.Add(__ctrl49);

			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n\t    <td class=\"wrAdminTableCell\"> "));

			numericeditctrl_ascx __ctrl51 = __BuildControlServerTimeZoneOffset();
			__ctrl.Controls.Add(__ctrl51);

			// Closes the last row and the table; nothing is added after this, so the time zone
			// editor is the final control in the tree.
			__ctrl.Controls.Add(new LiteralControl(
				"</td>\r\n    </tr>\r\n</table>\r\n"));
			#endregion

		}
		
		#endregion
		
		#region Web Form Designer generated code
		
		/// <summary>
		/// Builds the tree during framework initialization, after the base implementation has run,
		/// so every field exists before later page events use it.
		/// </summary>
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			// The tree is built before AdminMarkup.Fields is called, so that call receives an
			// instance whose fields are already set.
			__BuildControlTree(this);
			// the controls of the code-behind that this compiled version does not build
			AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralCultureCtrl));
		}
		
		#endregion

		#region Framework properties

		/// <summary>
		/// Casts the request's profile to DefaultProfile; if the context holds a non-null profile
		/// of another type, the explicit cast throws InvalidCastException.
		/// </summary>
		protected System.Web.Profile.DefaultProfile Profile
		{
			get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
		}

		/// <summary>
		/// Casts the running application instance to global_asax, so this property only works while
		/// that is the HttpApplication type serving the request.
		/// </summary>
		protected global_asax ApplicationInstance
		{
			get { return ((global_asax)(this.Context.ApplicationInstance)); }
		}

		#endregion

	}
}
