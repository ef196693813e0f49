/*
 * Renders a custom drop-down: a container that holds either an editable input or a plain text
 * element, plus a hidden div listing the items for client script. Callers set Format, CssClass,
 * ToolTip, the sizes and Items before Page_Load. Page_Load then applies the format's font size,
 * arrow image and classes, builds the item div, and adds a start-up script that calls
 * Utilities.OnLoadDropDownCtrl. The current value is kept in the container's data-value attribute,
 * which both Text and Value write. The Value setter also looks up the matching item to choose the
 * visible text.
 */
using System;
using System.Collections.Generic;
using WebReports.Api.Common;
using System.Text;
using System.Web;
using System.Drawing.Text;

namespace WebReports.UI.Controls
{
	public class DropDownCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl DropDownContainer;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DropDownInputContainer;
		protected System.Web.UI.HtmlControls.HtmlInputText      DropDownInput;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DropDownText;
		protected System.Web.UI.HtmlControls.HtmlImage          DropDownImage;

		private System.Web.UI.WebControls.Unit   dropDownWidth = new System.Web.UI.WebControls.Unit("100%");
		/// <summary>
		/// An empty Unit here or in dropDownWidth drops that dimension from the list's inline style
		/// in CreateDropdown.
		/// </summary>
		private System.Web.UI.WebControls.Unit   dropDownHeight = new System.Web.UI.WebControls.Unit("100px");
		private System.Web.UI.WebControls.Unit   dropDownFontSize = new System.Web.UI.WebControls.Unit("10pt");
		private DropDownItemCollection           items = new DropDownItemCollection();
		/// <summary>
		/// The prefix keeps IDs distinct between instances; this ID becomes both the item div's id
		/// and the container's data-dropid.
		/// </summary>
		private string                           dropDownID = string.Format("{0}_DropDownDropDown", UIUtilities.GetUniqueIdPrefix());
		private DropDownCtrlFormat               format = DropDownCtrlFormat.Medium;

		private string cssClass;
		/// <summary>
		/// When true, the input gets tabIndex -1, taking it out of keyboard tab order.
		/// </summary>
		private bool noTabIndex;

		public bool NoTabIndex
		{
			set { noTabIndex = value; }
		}
		private string toolTip;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "DropDownCtrl");

			// This must be set or the dropdown will not be able to get this value by using element.closest(".wrDDContainer")
			DropDownContainer.Attributes["data-dropid"] = dropDownID;

			// Set formatting
			switch (format)
			{
				case DropDownCtrlFormat.Small:
					// Every format sets FontSize, whose private setter writes the size to both the
					// input and the text element.
					FontSize = new System.Web.UI.WebControls.Unit("8pt");
					DropDownImage.Src = "Images/DropDownArrow2.png";
					DropDownContainer.Attributes["class"] = "wrDDContainer wrDDContainerSmallFormat";
					break;
				case DropDownCtrlFormat.TextOnly:
					// entries are plain text: the medium look, marked for the client's styles
					FontSize = new System.Web.UI.WebControls.Unit("10pt");
					DropDownImage.Src = "Images/DropDownArrow2.png";
					DropDownContainer.Attributes["class"] = "wrDDContainer wrDDContainerTextOnlyFormat";
					break;
				case DropDownCtrlFormat.Medium:
					FontSize = new System.Web.UI.WebControls.Unit("10pt");
					DropDownImage.Src = "Images/DropDownArrow2.png";
					DropDownContainer.Attributes["class"] = "wrDDContainer";
					break;
				// Time format swaps in a clock image and wires the input to the date-time editor's
				// keypress, blur and focus handlers.
				case DropDownCtrlFormat.Time:
					FontSize = new System.Web.UI.WebControls.Unit("12px");
					DropDownImage.Src = "Images/Clock.png";
					DropDownContainer.Attributes["class"] = "wrDDContainer";
					DropDownInput.Attributes["onkeypress"] = "Utilities.DateTimeEditCtrl.OnKeypressFn(event);";
					DropDownInput.Attributes["onblur"] = "Utilities.DateTimeEditCtrl.OnBlurFn(event);";
					DropDownInput.Attributes["onfocus"] = "Utilities.DateTimeEditCtrl.OnFocusFn(event);";
					break;
				case DropDownCtrlFormat.Large:
					FontSize = new System.Web.UI.WebControls.Unit("12pt");
					DropDownImage.Src = "Images/DropDownArrow2.png";
					DropDownContainer.Attributes["class"] = "wrDDContainer wrDDContainerLargeFormat";
					// Large is the only format that also restyles the inner input container.
					DropDownInputContainer.Attributes["class"] = "wrDDInputContainerLargeFormat";
					break;
			}

			if (noTabIndex)
			{
				DropDownInput.Attributes["tabIndex"] = "-1";
			}

			// The editable class is appended after the switch, because each format assignment
			// above replaces the whole class attribute.
			if (InputEnabled)
			{
				DropDownContainer.Attributes["class"] += " wrDDInputContainerEditable";
			}

			if (!string.IsNullOrWhiteSpace(cssClass))
			{
				// The caller's class goes last; for example, Medium with input enabled and "myCls"
				// gives "wrDDContainer wrDDInputContainerEditable myCls".
				DropDownContainer.Attributes["class"] = string.Format("{0} {1}", DropDownContainer.Attributes["class"], cssClass);
			}

			if (!string.IsNullOrWhiteSpace(toolTip))
			{
				DropDownInput.Attributes["title"] = toolTip;
			}

			if (format == DropDownCtrlFormat.Time)
			{
				DropDownInput.Attributes["data-lastvalue"] = "";
			}

			// The item list is built only after all attributes are set, and is added to this
			// control rather than to the container.
			CreateDropdown();

			System.Web.UI.HtmlControls.HtmlGenericControl onLoadScript = new System.Web.UI.HtmlControls.HtmlGenericControl("script");
			onLoadScript.Attributes["type"] = "text/javascript";
			System.Web.UI.WebControls.Literal literal = new System.Web.UI.WebControls.Literal();
			// The script targets the container by its ClientID, so it runs against this instance's
			// rendered element.
			literal.Text = string.Format("Utilities.OnLoadDropDownCtrl('{0}', false);", this.DropDownContainer.ClientID);
			onLoadScript.Controls.Add(literal);

			DropDownContainer.Controls.Add(onLoadScript);
		}

		private void CreateDropdown()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl dropDown = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			dropDown.Attributes.Add("id", dropDownID);
			dropDown.Attributes.Add("class", "wrDDDropDown");
			// With the defaults this gives "display:none;font-size:10pt;height:100px;width:100%;";
			// the list starts hidden.
			dropDown.Attributes.Add("style", "display:none;" +
				String.Format("font-size:{0}", dropDownFontSize.ToString() + ";") +
				(!dropDownHeight.IsEmpty ? String.Format("height:{0}", dropDownHeight.ToString() + ";") : "") +
				(!dropDownWidth.IsEmpty ? String.Format("width:{0}", dropDownWidth.ToString() + ";") : ""));

			StringBuilder innerHtml = new StringBuilder("");
			for (int i = 0; i < Items.Count; i++)
			{
				DropDownItem item = Items[i];
				// Each item div carries its index and HTML-attribute-encoded value, plus edittext
				// and data only when they are set.
				innerHtml.Append("<div class='wrDDItem wrInputText'");
				innerHtml.AppendFormat(" data-index='{0}'", i);
				innerHtml.AppendFormat(" data-value='{0}'", HttpUtility.HtmlAttributeEncode(item.Value));
				if (item.EditText != null)
				{
					innerHtml.AppendFormat(" data-edittext='{0}'", HttpUtility.HtmlAttributeEncode(item.EditText));
				}
				if (item.Data != null)
				{
					innerHtml.AppendFormat(" data-data='{0}'", HttpUtility.HtmlAttributeEncode(item.Data));
				}
				innerHtml.Append(">");
				// TemplateText is appended as raw markup, which lets PopulateWithFonts show each
				// font name in its own face.
				innerHtml.Append(item.TemplateText);
				innerHtml.Append("</div>");
			}

			dropDown.InnerHtml = innerHtml.ToString();
			this.Controls.Add(dropDown);
		}

		// Used to set javascript that will be executed after the control is initialized
		public string OnClientLoad
		{
			set { DropDownContainer.Attributes["data-onload"] = value; }
		}

		// The Text property returns the value of the control. If there's an EditText for the current value,
		// EditText (the visible text) will differ from Value.
		public string Text
		{
			// Returns the same data-value attribute that Value reads, not the input's current
			// text.
			get { return DropDownContainer.Attributes["data-value"]; }
			set
			{
				// Unlike Value, this writes the raw string everywhere without an item lookup, so
				// no item's Text or EditText is applied.
				DropDownInput.Value = value;
				DropDownText.InnerHtml = value;
				DropDownContainer.Attributes["data-value"] = value;

				if (format == DropDownCtrlFormat.Time)
				{
					DropDownInput.Attributes["data-lastvalue"] = value;
				}
			}
		}

		public string Value
		{
			set
			{
				// If no item matches, the raw value is shown as is. If one matches, the input
				// shows its Text and the text element prefers its EditText.
				DropDownItem item = Items.GetItemByValue(value);

				DropDownContainer.Attributes["data-value"] = value;
				
				if (format == DropDownCtrlFormat.Time)
				{
					DropDownInput.Attributes["data-lastvalue"] = value;
				}

				if (item != null)
				{
					DropDownInput.Value = item.Text;
					// data-data is written only when the matched item has Data, so a value from an
					// earlier item stays when the new item has none.
					if (item.Data != null)
					{
						DropDownContainer.Attributes["data-data"] = item.Data;
					}
					DropDownText.InnerHtml = item.EditText != null ?  item.EditText : item.Text;
				}
				else
				{
					DropDownInput.Value = value;
					DropDownText.InnerHtml = value;
				}
			}
			get { return DropDownContainer.Attributes["data-value"]; }
		}

		public string CssClass
		{
			set
			{
				cssClass = value;
			}
		}

		public string ToolTip
		{
			set
			{
				toolTip = value;
			}
		}

		public System.Web.UI.WebControls.Unit DropDownWidth
		{
			get	{ return dropDownWidth; }
			set	{ dropDownWidth = value; }
		}

		public System.Web.UI.WebControls.Unit DropDownHeight
		{
			get	{ return dropDownHeight; }
			set	{ dropDownHeight = value; }
		}

		// The FontSize property controls the default font size for this control.
		// The setter is private because the font size needs to be specified in terms
		// of all the input controls at render time.
		private System.Web.UI.WebControls.Unit FontSize
		{
			// Reads back the size stored on the input's style, which is empty until the FontSize
			// setter runs in Page_Load.
			get { return new System.Web.UI.WebControls.Unit(DropDownInput.Style["font-size"]); }
			set
			{
				// Set font sizes of inputs
				DropDownInput.Style["font-size"] = value.ToString();
				DropDownText.Style["font-size"] = value.ToString();
			}
		}

		// The font size for the dropdown after it's opened. This is generally
		// allow a smaller size to prevent the need to scroll.
		public System.Web.UI.WebControls.Unit DropDownFontSize
		{
			get { return dropDownFontSize; }
			set { dropDownFontSize = value; }
		}

		// If set to false the inner input text box will be hidden.
		public bool InputEnabled
		{
			// The input and the text element are mutually exclusive: the setter makes exactly one
			// of them visible.
			get { return DropDownInput.Visible; }
			set
			{
				if (value)
				{
					DropDownInput.Visible = true;
					DropDownText.Visible = false;
				}
				else
				{
					DropDownInput.Visible = false;
					DropDownText.Visible = true;
				}
			}
		}
		
		public DropDownCtrlFormat Format
		{
			set { format = value; }
		}

		public string DropDownID
		{
			get { return dropDownID; }
			// Must be set before Page_Load, which copies this ID onto the container and the item
			// div.
			set { dropDownID = value; }
		}
		
		public DropDownItemCollection Items
		{
			get { return items; }
		}

		public void PopulateWithFonts()
		{
			// Existing items are cleared first, so this replaces the list rather than extending
			// it.
			Items.Clear();

			InstalledFontCollection installedFonts = new InstalledFontCollection();
			List<string> fontNamesSorted = new List<string>();
			foreach (System.Drawing.FontFamily currentFont in installedFonts.Families)
			{
				fontNamesSorted.Add(currentFont.Name);
			}
			// Font family names come from the fonts installed on the server and are sorted with
			// the default string comparer.
			fontNamesSorted.Sort();
			foreach (string font in fontNamesSorted)
			{
				Items.Add(new DropDownItem(string.Format("<span class='wrNoWrap' style='font-family:{0};'>{0}</span>", font), font, null, null, DropDownItemTemplate.Default));
			}
		}

		public bool HasItemWithValue(string searchValue)
		{
			// The match is an exact, case-sensitive string comparison against each item's Value; a
			// null search value matches only items whose Value is null.
			return Items.Find(delegate(DropDownItem item)
				{
					return item.Value == searchValue;
				}) != null;
		}
	}
}
