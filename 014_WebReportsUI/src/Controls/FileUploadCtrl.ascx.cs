/*
 * Renders a file-upload container whose look and behavior are carried entirely in attributes on
 * MainDiv. The attributes are a CSS class, tooltip data and the upload type, which the registered
 * FileUploadCtrl script can read on the client. The write-only properties must be set before
 * Page_Load runs, because the attributes are written there from those fields. CreatePopupMenuItem
 * loads this control through ControlLoader and wraps it with an image and a text span to form one
 * popup menu entry.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
  public class FileUploadCtrl : UserControl
  {
    #region Controls

    protected HtmlGenericControl MainDiv;

    #endregion

    #region Private Fields

    /// <summary>
    /// Starts empty, so MainDiv keeps the class from its markup unless a non-blank class is
    /// supplied.
    /// </summary>
    private string cssClass = "";
    private PageInfo pageInfo;
    private FileUploadType fileuploadType;
    private string tooltipId;
    private string tooltipAnchorId;

    #endregion

    #region Protected Methods

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "FileUploadCtrl" });
      if (!String.IsNullOrWhiteSpace(cssClass))
        MainDiv.Attributes["class"] = cssClass;

      if (!String.IsNullOrWhiteSpace(tooltipAnchorId))
        MainDiv.Attributes["data-tooltipid"] = tooltipAnchorId;

      // The tooltip text is looked up through pageInfo, so PageInfo must be set whenever TooltipId
      // is given.
      if (!String.IsNullOrWhiteSpace(tooltipId))
        MainDiv.Attributes["data-tooltip"] = pageInfo.LanguageDict.GetInfo(tooltipId).Tooltip;

      // The enum name is lowercased for the client, so Template becomes "template".
      MainDiv.Attributes["data-filetype"] = fileuploadType.ToString().ToLower();
    }

    #endregion

    #region Public Properties

    public PageInfo PageInfo { set { pageInfo = value; } }
    public string CssClass { set { cssClass = value; } }
    public FileUploadType UploadType { set { fileuploadType = value; } }
    public string TooltipId { set { tooltipId = value; } }
    public string TooltipAnchorId { set { tooltipAnchorId = value; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// Builds a popup menu item as a detached div, and the caller is responsible for adding it to a
    /// page. The upload control gets the popup menu class, and textId and imageId become the IDs of
    /// the span and image. The span's text is left unset here.
    /// </summary>
    public static HtmlGenericControl CreatePopupMenuItem(PageInfo pageInfo, FileUploadType uploadType, string id, string imageId, string textId, string imageSrc)
    {
      ControlLoader loader = new ControlLoader(pageInfo);
      FileUploadCtrl FileUpload = (FileUploadCtrl)loader.LoadControl("FileUploadCtrl");
      FileUpload.PageInfo = pageInfo;
      FileUpload.UploadType = uploadType;
      FileUpload.ID = id;
      FileUpload.CssClass = "wrPopupMenuUploadCtrl";

      HtmlGenericControl Div1 = new HtmlGenericControl("div");

      HtmlGenericControl Span = new HtmlGenericControl("span");
      Span.ID = textId;
      Span.Attributes["data-puil"] = "1";

      HtmlImage Image = new HtmlImage();
      Image.ID = imageId;
      Image.Src = imageSrc;
      Image.Attributes["class"] = "wrPopupMenuItemImg";
      Image.Attributes["data-puii"] = "1";

      // Children render in this order: image, then text span, then the upload control.
      Div1.Controls.Add(Image);
      Div1.Controls.Add(Span);
      Div1.Controls.Add(FileUpload);

      return Div1;
    }
  
    #endregion
  
    #region Enumerations

    public enum FileUploadType
    {
      Image,
      Template,
      Report
    }

    #endregion
  }
}
