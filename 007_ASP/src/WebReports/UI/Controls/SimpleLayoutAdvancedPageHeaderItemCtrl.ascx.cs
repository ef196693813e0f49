/*
 * Edits a simple layout's page header: an enable checkbox, title and image checkboxes with
 * position selects and column-span editors, and an uploaded picture with a preview. InitHeaderInfo
 * loads saved settings into these inputs and keeps the picture name in ViewState as Original.
 * GetHeaderSection reads the inputs back into a PageHeader XML element. OnLoad subscribes to the
 * upload control, so a finished upload stores client IDs in Application state, flags the checkbox
 * and raises CBUpdating.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;
using System.Xml.Linq;


namespace WebReports.UI.Controls
{
	public partial class SimpleLayoutAdvancedPageHeaderItemCtrl : ControlBase
	{
		/// <summary>
		/// Raised through Raise_CBUpdating once an upload completes.
		/// </summary>
		public event EventHandler CBUpdating;


		/// <summary>
		/// Picture
		/// </summary>
		public string Picture
		{
			get
			{
				// Falls back to Original only when nothing was uploaded and Original is non-empty;
				// with no upload and Original "logo.png" it returns "logo.png", otherwise the
				// upload name, which may be "".
				if(UploadCtrl.UploadedFilename == "")
					if(Original != "")
						return Original;
				return UploadCtrl.UploadedFilename;
			}
		}

		/// <summary>
		/// Original
		/// </summary>
		public string Original
		{
			get
			{
				// ViewState keeps the name across postbacks, and a missing entry reads as "".
				if(ViewState["Original"] == null)
					return "";
				return (string) ViewState["Original"];
			}
			set
			{
				ViewState["Original"] = value;
			}
		}

		public bool PageHeaderTitle
		{
			get
			{
				if(PageHeaderTitleCB.Checked)
					return true;
				return false;
			}
		}

		public string TitlePosition
		{
			get
			{
				return PageHeaderTitlePosition.Value;
			}
		}

		public int PageHeaderTitleColSpan
		{
			get
			{
				return (int)PageHeaderTitleCellSpan.Value;
			}
		}

		public bool PageHeaderImage
		{
			get
			{
				if(PageHeaderImageCB.Checked)
					return true;
				return false;
			}
		}

		public string ImagePosition
		{
			get
			{
				return PageHeaderImagePosition.Value;
			}
		}

		public int PageHeaderImageColSpan
		{
			get
			{
				return (int)PageHeaderImageCellSpan.Value;
			}
		}

		public void InitHeaderInfo(bool title, string titlePos, int titleColSpan, bool image, string imagePos, int imageColSpan, string picture, string alt)
		{
			// Loading saved settings always turns the header on.
			PageHeaderCB.Checked = true;

			PageHeaderTitleCB.Checked = title;
			PageHeaderTitlePosition.Value = titlePos;
			PageHeaderTitleCellSpan.Value = titleColSpan;

			PageHeaderImageCB.Checked = image;
			PageHeaderImagePosition.Value = imagePos;
			PageHeaderImageCellSpan.Value = imageColSpan;

			/* Save picture file names */
			UploadCtrl.UploadedFilename = picture; /* Only keep last one. */
			// Both names hold the same picture, so Picture returns it until a new upload replaces
			// UploadedFilename.
			Original = picture;

			UploadPreview.Src = DataHelpers.WRLATESTTEMP + picture;
			UploadPreview.Alt = alt;
		}

		public void FileUploaded(string filename, string alt)
		{
			UploadPreview.Src = DataHelpers.WRLATESTTEMP + filename;
			UploadPreview.Alt = alt;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			UploadCtrl.FileUploaded += (sender, e2) =>
			{
                /* The image loses focus after upload, so focus is set manually once the upload is done. */
                Application[DataHelpers.ExpandFileUploadAdvanced()] = UploadCtrl.UploadType.ToString() + ";" + UploadCtrl.ClientID + ";" + UploadCtrl.TableID + ";" + ClientID + ";" + UploadImageBtn.ClientID;

                this.Variables.SessionVariables.Add("ChangingTabs", "No");

				// The flag is set before CBUpdating is raised, so handlers run after it is in
				// place.
				PageHeaderCB.Attributes["data-Uploaded"] = "1";
				Raise_CBUpdating();
            };


		}

		public XElement GetHeaderSection()
		{
			XElement section = null;
			XElement img = null;
			XElement text = null;

			XAttribute enabled = new XAttribute("enable", PageHeaderCB.Checked);
			XAttribute showTitle = new XAttribute("Title", PageHeaderTitleCB.Checked);
			XAttribute showImage = new XAttribute("Image", PageHeaderImageCB.Checked);

			string place = "Left";
			place = PageHeaderTitlePosition.Value;
			XAttribute titlePos = new XAttribute("TitlePos", place);
			place = PageHeaderImagePosition.Value;
			XAttribute imagePos = new XAttribute("ImagePos", place);

			XAttribute titleColspan = null;
			XAttribute imageColspan = null;

			// Spans are written only above 1; a span of 2 gives TitleColspan="2", while 1 omits
			// the attribute.
			if(PageHeaderTitleCellSpan.Value > 1)
				titleColspan = new XAttribute("TitleColspan", PageHeaderTitleCellSpan.Value);

			if(PageHeaderImageCellSpan.Value > 1)
				imageColspan = new XAttribute("ImageColspan", PageHeaderImageCellSpan.Value);

			XAttribute picture = new XAttribute("PictureFile", Picture);
			/* Drop the attribute if there is no picture uploaded */
			if(Picture == "")
				picture = null;

			if(Picture != "")
				img = new XElement(Applib.ns + "picture", picture);

			XAttribute titleAlt = null;

			// When the preview alt is "NoPreview.png", neither the Alt attribute nor the
			// CRPageTitle element is written.
			if(UploadPreview.Alt != "NoPreview.png" )
				titleAlt = new XAttribute("Alt", UploadPreview.Alt);


			if(titleAlt != null)
				text = new XElement(Applib.ns + "CRPageTitle", titleAlt);

			// Attributes appear in this order, followed by the optional colspans, then picture and
			// CRPageTitle.
			section = new XElement(Applib.ns + "PageHeader", enabled, showTitle, showImage, titlePos, imagePos);
			if(titleColspan != null) section.Add(titleColspan);
			if(imageColspan != null) section.Add(imageColspan);

			if(img != null) section.Add(img);
			if(text != null) section.Add(text);

			return section;
		}

		/// <summary>
		/// InitializeControl
		/// </summary>
		protected override void InitializeControl()
		{
			// Registers the client-side setup call with MainDiv's client ID.
			OnLoadJavaScript.AppendLine("wrSetupAdvancedSimpleLayoutHeader('" + MainDiv.ClientID + "');"); 
		}

		private void Raise_CBUpdating()
		{
			// Nothing is raised when no handler is attached.
			if(CBUpdating != null)
				CBUpdating(this, EventArgs.Empty);
		}

		public void UpdateChangeState()
		{
			// data-changed mirrors the header checkbox, while data-original is always set to "1".
			if (PageHeaderCB.Checked)
				MainDiv.Attributes["data-changed"] = "1";
			else
				MainDiv.Attributes["data-changed"] = "0";
				
			MainDiv.Attributes["data-original"] = "1";
		}

	}
}
