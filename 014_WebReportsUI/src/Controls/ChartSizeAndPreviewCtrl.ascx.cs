using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class ChartSizeAndPreviewCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ChartSizeAndPreviewCtrl");
			UIExtentions.AddHelpKey(this, "tabChartSizeAndPreview");
			//Hook up the labels to the radios that go with them so the user can just click the labels
			ChartSizeAndPreviewFitToCellLabel.Attributes["for"] = ChartSizeAndPreviewFitToCellInput.ClientID;
			// Pointing each label's "for" at its radio's ClientID lets a click on the label text
			// select that radio.
			ChartSizeAndPreviewSpecificSizeLabel.Attributes["for"] = ChartSizeAndPreviewSpecificSizeInput.ClientID;
		}

		public PageInfo PageInfo
		{
			// Pushes the same PageInfo into both numeric editors; setting it on this control alone
			// would leave them without one.
			set
			{
				pageInfo = value;
				ChartWizardHeight.PageInfo = value;
				ChartWizardWidth.PageInfo = value;
			}
		}
	}
}
