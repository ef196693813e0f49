using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class CustomCheckboxCtrl : System.Web.UI.UserControl
	{
		/// <summary>
		/// PageInfo must be set before Page_Load, which throws without it. LabelLanguageId picks
		/// the dictionary entry used for both the label text and its tooltip.
		/// </summary>
		public PageInfo PageInfo;
		public string LabelLanguageId; //The ID of the language entry to use for the label
		public string GroupId;
		public bool Checked;
		public string CssClass;
		public bool ShowLabel = true;

		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] { "CustomCheckboxCtrl" });

			//Check for required values
			if (PageInfo == null)
			{
				// Stops here because the label lookup below would fail without a dictionary.
				throw new Exception("PageInfo needs to be set for CustomCheckboxCtrl to render");
			}
			
			//Set properties on the container
			CheckboxContainer.ID = this.ID;
			// The container takes this control's own ID with static client IDs, so script can find
			// it by that exact ID and read its data-groupid.
			CheckboxContainer.ClientIDMode = System.Web.UI.ClientIDMode.Static;
			if (GroupId != null)
			{
				CheckboxContainer.Attributes.Add("data-groupid", GroupId);
			}
			if (CssClass != null)
			{
				// Appends to any class already in the markup rather than replacing it. For
				// example, CssClass "x" gives "<existing> x".
				CheckboxContainer.Attributes["class"] += " " + CssClass;
			}

			//Set the checked value
			if (Checked)
			{
				CustomCheckboxInput.Checked = true;
			}

			//Set properties on the checkbox input
			CustomCheckboxInput.ID = ID + "_Input";

			//Associate the label with the actual input element
			CustomCheckboxLabel.Attributes["for"] = CustomCheckboxInput.ClientID;

			//Tag the label with the language entry and set the text value
			if (!ShowLabel)
			{
				//Hide the text container
				CustomCheckboxLabelText.Attributes["style"] = "display:none";
			}
			// The label is still filled in when ShowLabel is false. It is only hidden, so the
			// tooltip is kept.
			CustomCheckboxLabelText.InnerHtml = this.PageInfo.LanguageDict.GetInfo(this.LabelLanguageId, false).Html;
			CustomCheckboxLabelText.Attributes["title"] = this.PageInfo.LanguageDict.GetInfo(this.LabelLanguageId, false).Tooltip;


		}
	}
}
