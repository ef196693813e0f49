/*
 * Builds a styled checkbox: a container div holding a checkbox input and a label, where the label
 * holds a box with a checkmark image and a ripple div, followed by a text span.
 * FrameworkInitialize runs base setup and then __BuildControlTree, which calls the container
 * builder. That builder calls the input and label builders in order, and the label builder calls
 * the image and text builders. Each builder that creates a named control stores it in the matching
 * inherited field (CheckboxContainer, CustomCheckboxInput, CustomCheckboxLabel,
 * CustomCheckboxLabelText) so the base class can work with it.
 */
namespace ASP
{
	public class customcheckboxctrl_ascx: WebReports.UI.Controls.CustomCheckboxCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public customcheckboxctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/CustomCheckboxCtrl.ascx";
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

		private void __BuildControlTree(customcheckboxctrl_ascx __ctrl)
		{
			// Here the container is built before the parser is obtained, and the order does not
			// matter because only the AddParsedSubObject call attaches it.
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlCheckboxContainer();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCheckboxContainer()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.CheckboxContainer = __ctrl;
			__ctrl.ID = "CheckboxContainer";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCustomCheckbox");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			// The input is added before the label, so in the rendered HTML the input comes
			// directly before the label, separated only by whitespace.
			System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl1 = this.__BuildControlCustomCheckboxInput();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlCustomCheckboxLabel();
			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCustomCheckboxLabel()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
			this.CustomCheckboxLabel = __ctrl;
			__ctrl.ID = "CustomCheckboxLabel";
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrCustomCheckboxBox\">\r\n\t\t\t"));
			// The checkmark image sits inside the literal box div. The literal before it opens the
			// box, and the literal after it adds the ripple div and closes the box, so the three
			// pieces must stay in this order.
			System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControl__control2();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrCustomCheckboxRipple\"></div>\r\n\t\t</div>\r\n\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlCustomCheckboxLabelText();
			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCustomCheckboxLabelText()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
			this.CustomCheckboxLabelText = __ctrl;
			__ctrl.ID = "CustomCheckboxLabelText";
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Eternal Winter Mode"));
			return __ctrl;
		}

		/// <summary>
		/// The image gets no ID and is not stored in a field, so server code can reach it only
		/// through the label's child controls.
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlImage __BuildControl__control2()
		{
			System.Web.UI.HtmlControls.HtmlImage __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
			__ctrl.Src = "Images/CheckboxCheckmark.png";
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlCustomCheckboxInput()
		{
			System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
			this.CustomCheckboxInput = __ctrl;
			__ctrl.ID = "CustomCheckboxInput";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "checkbox");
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
