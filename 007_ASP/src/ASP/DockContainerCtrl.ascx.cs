/*
 * Builds two dock panels, left then right, as sibling divs separated by a line break.
 * FrameworkInitialize runs base setup and then __BuildControlTree, which calls the left and right
 * dock builders. Each dock builder writes the contents and resize-bar divs as literal markup and
 * inserts a grip image inside the resize handle. The two server-side dock divs are stored in the
 * inherited LeftDock and RightDock fields, while the inner divs are plain markup with fixed
 * client-side ids.
 */
namespace ASP
{
	public class dockcontainerctrl_ascx: WebReports.UI.Controls.DockContainerCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public dockcontainerctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/DockContainerCtrl.ascx";
			if (!__initialized)
			{
				__initialized = true;
			}
		}

		override protected void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			__BuildControlTree(this);
		}

		private void __BuildControlTree(dockcontainerctrl_ascx __ctrl)
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlLeftDock();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlRightDock();
			__parser.AddParsedSubObject(__ctrl2);
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlLeftDock()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.LeftDock = __ctrl;
			__ctrl.ID = "LeftDock";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDockLeft wrDock");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			// These inner divs are literal text, not server controls, so their ids render exactly
			// as written and server code cannot reach them. The literal stops inside the handle
			// div so the image can be inserted there.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div id=\"LeftDockContents\" class=\"wrDockContents\"></div>\r\n\t<div id=\"LeftDockResizeBar\" class=\"wrDockResizerBar\">\r\n\t\t<div id=\"LeftDockResizeHandle\" class=\"wrDockResizerHandle\">\r\n\t\t\t"));
			System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControl__control2();
			__parser.AddParsedSubObject(__ctrl1);
			// Closes the handle and resize-bar divs that the previous literal opened.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n"));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlImage __BuildControl__control2()
		{
			System.Web.UI.HtmlControls.HtmlImage __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("ondragstart", "return false;");
			__ctrl.Src = "Images/GrabVert.png";
			// An empty alt marks the grip image as decorative.
			__ctrl.Alt = "";
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRightDock()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.RightDock = __ctrl;
			__ctrl.ID = "RightDock";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDockRight wrDock");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			// Same layout as the left dock, with Right in place of Left in every id.
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div id=\"RightDockContents\" class=\"wrDockContents\"></div>\r\n\t<div id=\"RightDockResizeBar\" class=\"wrDockResizerBar\">\r\n\t\t<div id=\"RightDockResizeHandle\" class=\"wrDockResizerHandle\">\r\n\t\t\t"));
			System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControl__control3();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n"));
			return __ctrl;
		}

		/// <summary>
		/// Repeats __BuildControl__control2 because each dock needs its own HtmlImage instance; a
		/// control can belong to only one parent's Controls collection.
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlImage __BuildControl__control3()
		{
			System.Web.UI.HtmlControls.HtmlImage __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("ondragstart", "return false;");
			__ctrl.Src = "Images/GrabVert.png";
			__ctrl.Alt = "";
			return __ctrl;
		}

		protected System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		protected global_asax ApplicationInstance
		{
			get
			{
				return ((global_asax)(this.Context.ApplicationInstance));
			}
		}
		#endregion
	}
}
