/*
 * Builds the server-side control tree for a border-editing dialog. When ASP.NET calls
 * FrameworkInitialize, the base class initializes first, then __BuildControlTree attaches a single
 * MainDiv. MainDiv's children are literal markup interleaved with a heading paragraph, a checkbox
 * label, and four pairs of colour picker and numeric width controls for the top, left, right and
 * bottom edges. Each __BuildControl method creates one control, stores it in the inherited member
 * of the same name, sets its ID and attributes, and returns it so the caller can append it.
 * Children render in the order of the AddParsedSubObject calls, and view state is switched off for
 * the whole dialog.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
	public class bordersdialog_ascx : global::WebReports.UI.Controls.BordersDialog
	{
		/// <summary>
		/// Static flag shared by every instance of this type; the first constructor call sets it to
		/// true and every later call finds it already set, so the branch below does work at most
		/// once per static lifetime.
		/// </summary>
		private static bool __initialized;
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public bordersdialog_ascx()
		{
			((global::System.Web.UI.UserControl)(this)).AppRelativeVirtualPath = "~/BordersDialog.ascx";
			if ((global::ASP.bordersdialog_ascx.__initialized == false))
			{
				global::ASP.bordersdialog_ascx.__initialized = true;
			}
		}
		
		/// <summary>
		/// Returns the request's profile cast to DefaultProfile; if Context.Profile is some other
		/// type, the cast throws InvalidCastException.
		/// </summary>
		protected global::System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		/// <summary>
		/// Returns the running HttpApplication cast to global_asax; the cast throws if the
		/// application object is of another type.
		/// </summary>
		protected global::ASP.global_asax ApplicationInstance
		{
			get
			{
				return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBorderLbl()
		{
			// Creates the dialog heading as an empty <p> with class wrFlowLabel1; it has no text
			// here, so any caption must be set through the inherited BorderLbl member.
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("p");
			this.BorderLbl = __ctrl;
			__ctrl.ID = "BorderLbl";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrFlowLabel1");
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBorderLockLbl()
		{
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
			this.BorderLockLbl = __ctrl;
			__ctrl.ID = "BorderLockLbl";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "BorderLockCB");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			// The label's only child is the fixed caption text.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Make Borders Uniform"));
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.colorpickerctrl_ascx __BuildControlBorderColorT()
		{
			global::ASP.colorpickerctrl_ascx __ctrl;
			// Top-edge colour picker; InitializeAsUserControl binds the new user control to the
			// hosting page before its ID is assigned.
			__ctrl = new global::ASP.colorpickerctrl_ascx();
			this.BorderColorT = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderColorT";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.numericeditctrl_ascx __BuildControlBorderWidthT()
		{
			global::ASP.numericeditctrl_ascx __ctrl;
			// Top-edge width editor; the four width editors (T, L, R, B) receive identical
			// settings and differ only in ID and the member they are stored in.
			__ctrl = new global::ASP.numericeditctrl_ascx();
			this.BorderWidthT = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderWidthT";
			__ctrl.Is10Pt = true;
			__ctrl.CssClass = "wrCellFormatBorderWidth";
			// Decimal(int[]) reads the low, middle and high 32-bit words plus a flags word; low =
			// 999 with zero high words, zero scale and positive sign gives MaxValue = 999.
			__ctrl.MaxValue = new global::System.Decimal(new int[] {
					999,
					0,
					0,
					0});
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.colorpickerctrl_ascx __BuildControlBorderColorL()
		{
			global::ASP.colorpickerctrl_ascx __ctrl;
			// Left-edge colour picker, set up exactly like BorderColorT.
			__ctrl = new global::ASP.colorpickerctrl_ascx();
			this.BorderColorL = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderColorL";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.numericeditctrl_ascx __BuildControlBorderWidthL()
		{
			global::ASP.numericeditctrl_ascx __ctrl;
			// Left-edge width editor, same settings as BorderWidthT.
			__ctrl = new global::ASP.numericeditctrl_ascx();
			this.BorderWidthL = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderWidthL";
			__ctrl.Is10Pt = true;
			__ctrl.CssClass = "wrCellFormatBorderWidth";
			__ctrl.MaxValue = new global::System.Decimal(new int[] {
					999,
					0,
					0,
					0});
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.colorpickerctrl_ascx __BuildControlBorderColorR()
		{
			global::ASP.colorpickerctrl_ascx __ctrl;
			// Right-edge colour picker, set up exactly like BorderColorT.
			__ctrl = new global::ASP.colorpickerctrl_ascx();
			this.BorderColorR = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderColorR";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.numericeditctrl_ascx __BuildControlBorderWidthR()
		{
			global::ASP.numericeditctrl_ascx __ctrl;
			// Right-edge width editor, same settings as BorderWidthT.
			__ctrl = new global::ASP.numericeditctrl_ascx();
			this.BorderWidthR = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderWidthR";
			__ctrl.Is10Pt = true;
			__ctrl.CssClass = "wrCellFormatBorderWidth";
			__ctrl.MaxValue = new global::System.Decimal(new int[] {
					999,
					0,
					0,
					0});
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.colorpickerctrl_ascx __BuildControlBorderColorB()
		{
			global::ASP.colorpickerctrl_ascx __ctrl;
			// Bottom-edge colour picker, set up exactly like BorderColorT.
			__ctrl = new global::ASP.colorpickerctrl_ascx();
			this.BorderColorB = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderColorB";
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::ASP.numericeditctrl_ascx __BuildControlBorderWidthB()
		{
			global::ASP.numericeditctrl_ascx __ctrl;
			// Bottom-edge width editor, same settings as BorderWidthT.
			__ctrl = new global::ASP.numericeditctrl_ascx();
			this.BorderWidthB = __ctrl;
			__ctrl.InitializeAsUserControl(this.Page);
			__ctrl.ID = "BorderWidthB";
			__ctrl.Is10Pt = true;
			__ctrl.CssClass = "wrCellFormatBorderWidth";
			__ctrl.MaxValue = new global::System.Decimal(new int[] {
					999,
					0,
					0,
					0});
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv()
		{
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
			// Root <div> of the dialog; every other control in this file is nested under it.
			__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.MainDiv = __ctrl;
			__ctrl.ID = "MainDiv";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			// Opens with a hidden <var> carrying a data-helpkey attribute, then opens
			// BorderContainer; that div and the ones opened below are closed only by the final
			// literal, so the literals must stay in this order to produce well-formed HTML.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<var style=\"display:none\" data-helpkey=\"tabCellFormatBorder\"></var>\r\n   " +
					" <div id=\"BorderContainer\" class=\"wrCenteredContainerParent wrScroll\">\r\n        "));
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlBorderLbl();
			__parser.AddParsedSubObject(__ctrl1);
			// Opens the measure container and the top row holding the raw BorderLockCB checkbox,
			// which the label appended next refers to.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        <div id=\"BorderMeasureContainer\">\r\n            <div id=\"BorderTop\">" +
					"\r\n                <input id=\"BorderLockCB\" type=\"checkbox\" class=\"wrChec" +
					"kbox\" />\r\n                "));
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlBorderLockLbl();
			__parser.AddParsedSubObject(__ctrl2);
			// Starts a three-by-three table: the top row has an empty corner cell, the top-edge
			// cell, and another empty corner.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            </div>\r\n            <table class=\"wrTableAutoWidth\" cellp" +
					"adding=\"0\" cellspacing=\"0\">\r\n                <tr>\r\n                    <td" +
					">\r\n                    </td>\r\n                    <td class=\"wrCellForma" +
					"tBorderCell\">\r\n                        "));
			global::ASP.colorpickerctrl_ascx __ctrl3 = this.__BuildControlBorderColorT();
			__parser.AddParsedSubObject(__ctrl3);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                        "));
			global::ASP.numericeditctrl_ascx __ctrl4 = this.__BuildControlBorderWidthT();
			__parser.AddParsedSubObject(__ctrl4);
			// Closes the top row and opens the middle row's left cell, BorderL.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                    </td>\r\n                    <td>\r\n                   " +
					" </td>\r\n                </tr>\r\n                <tr>\r\n                    <t" +
					"d id=\"BorderL\" class=\"wrCellFormatBorderCell\">\r\n                        "));
			global::ASP.colorpickerctrl_ascx __ctrl5 = this.__BuildControlBorderColorL();
			__parser.AddParsedSubObject(__ctrl5);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                        "));
			global::ASP.numericeditctrl_ascx __ctrl6 = this.__BuildControlBorderWidthL();
			__parser.AddParsedSubObject(__ctrl6);
			// The middle cell holds the BorderBox preview div with a non-breaking space, flanked
			// by the left and right edge cells.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                    </td>\r\n                    <td class=\"wrCellF" +
					"ormatBorderCell\">\r\n                        <div id=\"BorderBox\" class=\"wrCellF" +
					"ormatBorderBox wrBorderBox\">\r\n                            &nbsp;\r\n       " +
					"                 </div>\r\n                    </td>\r\n                  " +
					"  <td id=\"BorderR\" class=\"wrCellFormatBorderCell\">\r\n                     " +
					"   "));
			global::ASP.colorpickerctrl_ascx __ctrl7 = this.__BuildControlBorderColorR();
			__parser.AddParsedSubObject(__ctrl7);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                        "));
			global::ASP.numericeditctrl_ascx __ctrl8 = this.__BuildControlBorderWidthR();
			__parser.AddParsedSubObject(__ctrl8);
			// Closes the middle row and opens the bottom row, whose centre cell BorderB holds the
			// bottom-edge controls.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                    </td>\r\n                </tr>\r\n                <t" +
					"r>\r\n                    <td>\r\n                    </td>\r\n                 " +
					"   <td id=\"BorderB\" class=\"wrCellFormatBorderCell\">\r\n                     " +
					"   "));
			global::ASP.colorpickerctrl_ascx __ctrl9 = this.__BuildControlBorderColorB();
			__parser.AddParsedSubObject(__ctrl9);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                        "));
			global::ASP.numericeditctrl_ascx __ctrl10 = this.__BuildControlBorderWidthB();
			__parser.AddParsedSubObject(__ctrl10);
			// Closes the last row, the table, BorderMeasureContainer and BorderContainer;
			// MainDiv's own closing tag comes from the control itself.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                    </td>\r\n                    <td>\r\n             " +
					"       </td>\r\n                </tr>\r\n            </table>\r\n        </div>" +
					"\r\n    </div>\r\n"));
			return __ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void __BuildControlTree(global::ASP.bordersdialog_ascx __ctrl)
		{
			// Disabling view state on this control also disables it for every child, so none of
			// the pickers or editors persist values in view state across postbacks.
			__ctrl.EnableViewState = false;
			// Building MainDiv builds and nests all inner controls first; only the finished
			// subtree is appended to the dialog.
			global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void FrameworkInitialize()
		{
			// Base initialization runs before the tree is attached, so this dialog's children are
			// added afterwards.
			base.FrameworkInitialize();
			this.__BuildControlTree(this);
		}
	}
}
