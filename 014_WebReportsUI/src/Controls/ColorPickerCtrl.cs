using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Rendors a control that allows the user to enter or select a color.
	/// </summary>
	public class ColorPickerCtrl : global::WebReports.Api.Common.CustomUserControl
	{
		private string value = "";

		private string onClientLoad;
		private string cssClass;
		private bool is8pt;
		private bool showTextBox = true;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "DropDownCtrl");

			RenderControl(false);
		}

		/// <summary>
		/// The javascript function to run when the control is loaded. This method should accept one argument. The control instance will be passed into that method when it is called.
		/// </summary>
		public string OnClientLoad
		{
			set
			{
				onClientLoad = value;
			}
		}

		/// <summary>
		/// The current color selection, as a value that can be displayed as the
		/// background color of an HTML element.
		/// </summary>
		public override string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public string CssClass
		{
			set { cssClass = value; }
		}

		public bool Is8Pt
		{
			set { is8pt = value; }
		}
		
		public bool ShowTextBox
		{
			set { showTextBox = value; }
		}


		/// <summary>
		/// Re-renders the control.
		/// </summary>
		public void RenderControl()
		{
			RenderControl(false);
		}

		protected override void RenderControl(bool renderChildren)
		{
			Controls.Clear();

			HtmlGenericControl MainDiv = new HtmlGenericControl("div");
			Controls.Add(MainDiv);

			MainDiv.ID = "DropDownContainer";
			// When the ID and ClientID are equal, the control has no naming container to make its
			// ID unique. In that case a generated prefix keeps several pickers on one page from
			// sharing the same element id.
			if (MainDiv.ID == MainDiv.ClientID)
				MainDiv.ID = string.Format("{0}_DropDownContainer", UIUtilities.GetUniqueIdPrefix());
			if (showTextBox)
				MainDiv.Attributes["class"] = string.Format("wrDDContainer {0}", cssClass).Trim();
			else
				MainDiv.Attributes["class"] = cssClass;
			// The data-dd and data-dropid attributes mark this div for the client-side dropdown
			// script and name the shared color picker drop panel it opens.
			MainDiv.Attributes["data-dd"] = "1";
			MainDiv.Attributes["data-dropid"] = "wrColorPickerDD";
			MainDiv.Attributes["runat"] = "server";
			if (!string.IsNullOrEmpty(onClientLoad))
				MainDiv.Attributes["data-onload"] = onClientLoad;

			HtmlGenericControl InputContainer = new HtmlGenericControl("div");
			MainDiv.Controls.Add(InputContainer);
			InputContainer.Attributes["class"] = "wrCPInputContainer";

			// See http://stackoverflow.com/a/147976 for the reason why the HtmlInputText object is being used here
			HtmlInputText DropDownInput = new HtmlInputText("text");
			InputContainer.Controls.Add(DropDownInput);
			DropDownInput.ID = "DropDownInput";
			// Trim is applied only to the suffix, so when is8pt is false the class string keeps a
			// trailing space.
			DropDownInput.Attributes["class"] = string.Format("wrDDInput wrInputText {0}", (is8pt ? "wrDD8Pt" : "").Trim());
			DropDownInput.Attributes["autocomplete"] = "off";
			// When the text box is hidden, the input is still rendered so the client script can
			// read and write the value.
			if (!showTextBox)
				DropDownInput.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");

			HtmlImage DropDownImage = new HtmlImage();
			MainDiv.Controls.Add(DropDownImage);
			DropDownImage.ID = "DropDownImage";
			DropDownImage.Attributes["class"] = is8pt ? "wrDDButton wrSmallColorPicker" : "wrDDButton wrColorPicker";

			// An empty value leaves the input blank and the swatch without a background color.
			if (!string.IsNullOrEmpty(value))
			{
				DropDownInput.Value = value;
				MainDiv.Attributes["data-value"] = value;
				DropDownImage.Style["background-color"] = value;
			}

			HtmlGenericControl TileJavascript = new HtmlGenericControl("script");
			TileJavascript.Attributes["type"] = "text/javascript";
			Literal var = new Literal();
			// The startup script is nested inside MainDiv and looks it up by ClientID, so it has
			// to be built after the final ID is assigned.
			var.Text = string.Format("Utilities.OnLoadColorPickerCtrl('{0}', true);", MainDiv.ClientID);
			TileJavascript.Controls.Add(var);
			MainDiv.Controls.Add(TileJavascript);
		}
	}
}
