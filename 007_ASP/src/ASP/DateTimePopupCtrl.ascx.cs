/*
 * Builds the server-side control tree for a date and time popup. The popup has a calendar block
 * with previous and next images and month and year selects in a header, then a table whose header
 * row is a server-side HtmlTableRow and whose body is an empty tbody in literal markup. After the
 * calendar come a Today button, a clock dropdown for hours and minutes, and a Now button.
 * FrameworkInitialize runs base initialization, then __BuildControlTree, which appends literal
 * markup and controls in render order. Each helper creates one control, stores it in the inherited
 * member of the same name, sets its ID and attributes, and returns it; the selects, header row and
 * tbody get no contents here.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
	public class datetimepopupctrl_ascx : global::WebReports.UI.Controls.DateTimePopupCtrl
	{
		/// <summary>
		/// Static flag shared by every instance; set to true by the first constructor call and left
		/// set afterwards.
		/// </summary>
		private static bool __initialized;
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public datetimepopupctrl_ascx()
		{
			((global::System.Web.UI.UserControl)(this)).AppRelativeVirtualPath = "~/DateTimePopupCtrl.ascx";
			if ((global::ASP.datetimepopupctrl_ascx.__initialized == false))
			{
				global::ASP.datetimepopupctrl_ascx.__initialized = true;
			}
		}
		
		/// <summary>
		/// Returns the request's profile cast to DefaultProfile; another profile type makes the
		/// cast throw.
		/// </summary>
		protected global::System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		/// <summary>
		/// Returns the running application object cast to global_asax; the cast throws for any
		/// other type.
		/// </summary>
		protected global::ASP.global_asax ApplicationInstance
		{
			get
			{
				return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCalPrev()
		{
			global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
			// Previous-month arrow image; the Src path is relative, so it resolves against the
			// requesting page's URL, and Alt is set to an empty string.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
			this.CalPrev = __ctrl;
			__ctrl.ID = "CalPrev";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalPrev wrDisableSelection");
			__ctrl.Src = "Images/CalendarPrev.png";
			__ctrl.Alt = "";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlCalMonthSelect()
		{
			global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
			// Month select with no options added here; its items must come from elsewhere before
			// it is useful.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
			this.CalMonthSelect = __ctrl;
			__ctrl.ID = "CalMonthSelect";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalMonthSelect");
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlCalYearSelect()
		{
			global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
			// Year select, likewise created with no options.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
			this.CalYearSelect = __ctrl;
			__ctrl.ID = "CalYearSelect";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalYearSelect");
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlCalNext()
		{
			global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
			// Next-month arrow image, configured like CalPrev apart from ID, class and image.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
			this.CalNext = __ctrl;
			__ctrl.ID = "CalNext";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalNext wrDisableSelection");
			__ctrl.Src = "Images/CalendarNext.png";
			__ctrl.Alt = "";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlTableRow __BuildControlCalHeaderRow()
		{
			global::System.Web.UI.HtmlControls.HtmlTableRow __ctrl;
			// Header row of the calendar table, created with no cells.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlTableRow();
			this.CalHeaderRow = __ctrl;
			__ctrl.ID = "CalHeaderRow";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalTodayButton()
		{
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			// Today button rendered as a <div> with fixed text rather than a button element.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.CalTodayButton = __ctrl;
			__ctrl.ID = "CalTodayButton";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalTodayButton");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Today"));
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.dropdownctrl_ascx __BuildControlClockDD()
		{
			global::ASP.dropdownctrl_ascx __ctrl;
			// Clock dropdown: InputEnabled is true, the format is TimeHM, and the drop-down area
			// is 200 pixels high by 110 pixels wide.
			__ctrl = new global::ASP.dropdownctrl_ascx();
			this.ClockDD = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "ClockDD";
			__ctrl.InputEnabled = true;
			__ctrl.Format = global::WebReports.UI.Controls.DropDownCtrlFormat.TimeHM;
			__ctrl.DropDownHeight = new global::System.Web.UI.WebControls.Unit(200D, global::System.Web.UI.WebControls.UnitType.Pixel);
			__ctrl.DropDownWidth = new global::System.Web.UI.WebControls.Unit(110D, global::System.Web.UI.WebControls.UnitType.Pixel);
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCalNowButton()
		{
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			// Now button, a <div> with fixed text like CalTodayButton.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.CalNowButton = __ctrl;
			__ctrl.ID = "CalNowButton";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCalNowButton");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Now"));
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void __BuildControlTree(global::ASP.datetimepopupctrl_ascx __ctrl)
		{
			// EnableViewState is not changed here, so this control keeps the default view state
			// setting.
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			// Opens DateTimeCalendar and CalHeader; CalHeader is closed in the literal that
			// follows CalNext, and DateTimeCalendar after the table.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n\r\n<div id=\"DateTimeCalendar\">\r\n\t<div id=\"CalHeader\" class=\"wrCalHeade" +
					"r\">\r\n\t\t"));
			global::System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControlCalPrev();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			global::System.Web.UI.HtmlControls.HtmlSelect __ctrl2 = this.__BuildControlCalMonthSelect();
			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			global::System.Web.UI.HtmlControls.HtmlSelect __ctrl3 = this.__BuildControlCalYearSelect();
			__parser.AddParsedSubObject(__ctrl3);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			global::System.Web.UI.HtmlControls.HtmlImage __ctrl4 = this.__BuildControlCalNext();
			__parser.AddParsedSubObject(__ctrl4);
			// Wraps CalHeaderRow in <thead>, so the row renders inside the calendar table.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<table id=\"CalTable\" class=\"wrCalTable\">\r\n\t\t<thead>"));
			global::System.Web.UI.HtmlControls.HtmlTableRow __ctrl5 = this.__BuildControlCalHeaderRow();
			__parser.AddParsedSubObject(__ctrl5);
			// The tbody with id CalBody is plain markup and renders empty.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</thead>\r\n\t\t<tbody id=\"CalBody\"></tbody>\r\n\t</table>\r\n</div>\r\n\r\n"));
			// The Today button is appended after DateTimeCalendar closes, so it renders outside
			// the calendar div.
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlCalTodayButton();
			__parser.AddParsedSubObject(__ctrl6);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"DateTimeClock\" class=\"wrClockDDContainer\">\r\n\t"));
			global::ASP.dropdownctrl_ascx __ctrl7 = this.__BuildControlClockDD();
			__parser.AddParsedSubObject(__ctrl7);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n"));
			// The Now button is the last child, with no literal after it.
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8 = this.__BuildControlCalNowButton();
			__parser.AddParsedSubObject(__ctrl8);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void FrameworkInitialize()
		{
			// Base initialization runs first, then the popup's children are attached.
			base.FrameworkInitialize();
			this.__BuildControlTree(this);
		}
	}
}
