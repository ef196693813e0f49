/*
 * Size and preview tab of the map wizard. On load it registers its script and help key. It then
 * points each radio label's for attribute at the radio button's client ID, so a click on the label
 * selects that option. The PageInfo setter passes page info on to the height and width editors.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class GoogleMapSizeAndPreviewCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected HtmlInputRadioButton GoogleMapSizeAndPreviewFitToCellInput;
		protected HtmlGenericControl GoogleMapSizeAndPreviewFitToCellLabel;
		protected HtmlInputRadioButton GoogleMapSizeAndPreviewSpecificSizeInput;
		protected HtmlGenericControl GoogleMapSizeAndPreviewSpecificSizeLabel;
		protected HtmlGenericControl GoogleMapWizardHeightLbl;
		protected NumericEditCtrl GoogleMapWizardHeight;
		protected HtmlGenericControl GoogleMapWizardWidthLbl;
		protected NumericEditCtrl GoogleMapWizardWidth;
		protected HtmlGenericControl GoogleMapSizeAndPreviewMapTypeSelectLbl;
		protected HtmlSelect GoogleMapSizeAndPreviewMapTypeSelect;
		
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "GoogleMapSizeAndPreviewCtrl");
			UIExtentions.AddHelpKey(this, "tabGoogleMapSizeAndPreview");

			// ClientID is the rendered element ID, which can differ from the server ID, so it is
			// read at load time.
			GoogleMapSizeAndPreviewFitToCellLabel.Attributes["for"] = this.GoogleMapSizeAndPreviewFitToCellInput.ClientID;
			GoogleMapSizeAndPreviewSpecificSizeLabel.Attributes["for"] = this.GoogleMapSizeAndPreviewSpecificSizeInput.ClientID;
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				GoogleMapWizardHeight.PageInfo = value;
				GoogleMapWizardWidth.PageInfo = value;
			}
		}
	}
}
