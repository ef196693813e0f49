/*
 * Builds a searchable drop-down: a container div holding, in order, an arrow image, a drag handle,
 * a delete div, a formula button, a second input block that starts hidden, and the main text input
 * block. FrameworkInitialize runs base setup and then __BuildControlTree, which turns view state
 * on and adds the container from __BuildControlSearchableDropDownContainer. That builder calls one
 * builder per part. Every part except the formula button is made by its own builder, which stores
 * it in the inherited field of the same name. The two input builders differ only in id, field and
 * CSS class.
 */
namespace ASP
{
	public class searchabledropdownctrl_ascx: WebReports.UI.Controls.SearchableDropDownCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public searchabledropdownctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/SearchableDropDownCtrl.ascx";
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

		private void __BuildControlTree(searchabledropdownctrl_ascx __ctrl)
		{
			// View state is turned on, so state that these controls record after view state
			// tracking begins is saved across postbacks.
			__ctrl.EnableViewState = true;
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlSearchableDropDownContainer();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSearchableDropDownContainer()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.SearchableDropDownContainer = __ctrl;
			__ctrl.ID = "SearchableDropDownContainer";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDContainer");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-dd", "1");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControlDropDownImage();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlDragHandle();
			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlSearchDDDelete();
			__parser.AddParsedSubObject(__ctrl3);
			// the formula button the code-behind shows or hides (this compiled version predates it)
			this.FormulaBtn = new System.Web.UI.HtmlControls.HtmlGenericControl("div") { ID = "FormulaBtn" };
			// The button's class is set through the Attributes collection, and its field is
			// assigned inline rather than by a builder; both paths render the class attribute the
			// same way.
			this.FormulaBtn.Attributes["class"] = "wrSearchDDFormulaBtn";
			// No literal separates the delete div from the formula button, so the two render back
			// to back.
			__parser.AddParsedSubObject(this.FormulaBtn);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			// The second input block is added before the main one, so when made visible it renders
			// ahead of the main input block.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControlDropDownInput2Container();
			__parser.AddParsedSubObject(__ctrl4);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlDropDownInputContainer();
			__parser.AddParsedSubObject(__ctrl5);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDropDownInputContainer()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.DropDownInputContainer = __ctrl;
			__ctrl.ID = "DropDownInputContainer";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDInputContainer");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			System.Web.UI.HtmlControls.HtmlInputText __ctrl1 = this.__BuildControlDropDownInput();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlInputText __BuildControlDropDownInput()
		{
			System.Web.UI.HtmlControls.HtmlInputText __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
			this.DropDownInput = __ctrl;
			__ctrl.ID = "DropDownInput";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDInput wrInputText");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("autocomplete", "off");
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDropDownInput2Container()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.DropDownInput2Container = __ctrl;
			__ctrl.ID = "DropDownInput2Container";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDInput2Container");
			// With Visible set to false, the block and its input are not rendered at all, not
			// merely hidden by CSS, until server code sets Visible back to true.
			__ctrl.Visible = false;
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			// The input is still created and stored in DropDownInput2 while its container is
			// invisible, so server code can read or set it either way.
			System.Web.UI.HtmlControls.HtmlInputText __ctrl1 = this.__BuildControlDropDownInput2();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlInputText __BuildControlDropDownInput2()
		{
			// Mirrors __BuildControlDropDownInput; only the id, field and CSS class differ.
			System.Web.UI.HtmlControls.HtmlInputText __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
			this.DropDownInput2 = __ctrl;
			__ctrl.ID = "DropDownInput2";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDInput2 wrInputText");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("autocomplete", "off");
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSearchDDDelete()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.SearchDDDelete = __ctrl;
			__ctrl.ID = "SearchDDDelete";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDDelete");
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDragHandle()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.DragHandle = __ctrl;
			__ctrl.ID = "DragHandle";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDDragHandle");
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlImage __BuildControlDropDownImage()
		{
			System.Web.UI.HtmlControls.HtmlImage __ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
			this.DropDownImage = __ctrl;
			// The arrow image has an ID and a field, unlike the checkbox and dock images, so
			// server code can change it.
			__ctrl.ID = "DropDownImage";
			__ctrl.Src = "Images/DropDownArrow.png";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSearchDDImage");
			// As on the dock grips, the empty alt marks the arrow image as decorative.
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
