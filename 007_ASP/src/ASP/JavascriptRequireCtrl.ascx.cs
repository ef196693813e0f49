/*
 * Binds the inherited control class to its markup path without adding any markup of its own. The
 * tree builder is empty, so everything this control renders comes from the base class.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ctrls = WebReports.UI.Controls;

namespace ASP
{
	public class javascriptrequirectrl_ascx : global::WebReports.UI.Controls.JavascriptRequireCtrl {
		
		
		private static bool __initialized;
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public javascriptrequirectrl_ascx() {
			this.AppRelativeVirtualPath = "~/JavascriptRequireCtrl.ascx";
			if ((global::ASP.javascriptrequirectrl_ascx.@__initialized == false)) {
				global::ASP.javascriptrequirectrl_ascx.@__initialized = true;
			}
		}
		
		protected global::System.Web.Profile.DefaultProfile Profile {
			get {
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		protected global::ASP.global_asax ApplicationInstance {
			get {
				return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
			}
		}
		
		/// <summary>
		/// Has no body, so the Controls collection is left exactly as the base class leaves it.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private void @__BuildControlTree(global::ASP.javascriptrequirectrl_ascx @__ctrl) {
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			this.@__BuildControlTree(this);
		}
	}
}
