/*
 * Builds the section-shading dialog's control tree. FrameworkInitialize calls __BuildControlTree,
 * which turns off view state and wraps one shading child control in a MainDiv div. The child is
 * also stored in the base class's SectionShadingCtrl field so inherited code works on the rendered
 * instance.
 */
using System.Diagnostics;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP
{
	public class sectionshadingdialog_ascx : global::WebReports.UI.Controls.SectionShadingDialog
	{
		private static bool @__initialized;

		[DebuggerNonUserCode]
		public sectionshadingdialog_ascx()
		{
			base.AppRelativeVirtualPath = "~/SectionShadingDialog.ascx";
			if (!@__initialized)
			{
				@__initialized = true;
			}
		}

		protected DefaultProfile Profile => (DefaultProfile)base.Context.Profile;

		protected global_asax ApplicationInstance => (global_asax)base.Context.ApplicationInstance;

		[DebuggerNonUserCode]
		private sectionshadingctrl_ascx __BuildControlSectionShadingCtrl()
		{
			sectionshadingctrl_ascx obj = new sectionshadingctrl_ascx();
			base.SectionShadingCtrl = obj;
			// Creating the child with new means InitializeAsUserControl is needed to build its
			// inner controls and attach it to this page.
			obj.InitializeAsUserControl(Page);
			obj.ID = "SectionShadingCtrl";
			return obj;
		}

		[DebuggerNonUserCode]
		private void __BuildControlTree(sectionshadingdialog_ascx @__ctrl)
		{
			// With view state off on the dialog, its children save none either. Their state must
			// therefore be rebuilt on every request.
			@__ctrl.EnableViewState = false;
			IParserAccessor parserAccessor = @__ctrl;
			// MainDiv is plain literal markup, not a server control. It renders with exactly this
			// id and cannot be reached from code.
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n\r\n<div id=\"MainDiv\" class=\"wrDialogMainDiv\">\r\n\t"));
			sectionshadingctrl_ascx value = __BuildControlSectionShadingCtrl();
			parserAccessor.AddParsedSubObject(value);
			parserAccessor.AddParsedSubObject(new LiteralControl("\r\n</div>\r\n"));
		}

		[DebuggerNonUserCode]
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			__BuildControlTree(this);
		}
	}
}
