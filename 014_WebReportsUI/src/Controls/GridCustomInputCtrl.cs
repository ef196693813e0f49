/*
 * Builds a grid cell's custom editor as one text input, filled from the string given through
 * Value; OnInit builds it, so the input shows whatever Value held at that moment.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls {
	public class GridCustomInputCtrl : CustomUserControl {
		private string value = "";
		private PageInfo pageInfo;

		protected override void OnInit(EventArgs e) {
			RenderControl(false);
			base.OnInit(e);
		}

		public override string Value {
			set {
				this.value = value;
			}
		}

		public PageInfo PageInfo {
			set { this.pageInfo = value; }
		}

		protected override void RenderControl(bool renderChildren) {
			// Clearing first means another call replaces the input instead of adding a second one.
			this.Controls.Clear();
			HtmlInputText textBox = new HtmlInputText("text");
			Controls.Add(textBox);
			textBox.ID = "ValueInput";
			textBox.Attributes["class"] = "wrGridCustomInput wrBorderBox";
			textBox.Attributes["autocomplete"] = "off";
			// A null Value shows as an empty box.
			textBox.Value = value == null ? "" : value;
		}
	}
}
