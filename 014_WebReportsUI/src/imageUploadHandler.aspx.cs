/*
 * Accepts one uploaded file per request and routes it by the "Type" form field. Images are
 * checked, saved under a GUID name in the temp path and copied to cloud storage. Templates are
 * stored as raw bytes. Report files are parsed into report objects, their embedded templates are
 * extracted, and the result is saved to the repository. Success answers 201 with the image source
 * or the file name, and any exception answers 500 with a message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.CloudStorage;
using WebReports.Api.Reports;
using WebReports.Api.ReportMgmt;
using WebReports.Api.ExpressView;

public class ImageUploadHandler : Page
{
  private static readonly WebReports.Api.Common.Logger logger = WebReports.Api.Common.Log.GetLogger("Lanvalin Logger");

  /// <summary>
  /// On Page_Load, it handles uploading of images. It reads in the "Type" and if it is an "image", it copies the file into
  /// the temporary folder. If it is a "template", it copies it into the templates folder. If it is a "report", it copies it into
  /// the reports folder.
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {
    PageInfo oPageInfo = null;

    try
    {
      JavaScriptSerializer js = new JavaScriptSerializer();
      // Lifts the serializer's default limit of 2,097,152 characters so that large settings
      // payloads still deserialize.
      js.MaxJsonLength = Int32.MaxValue;

      Context.Items["settings"] = js.Deserialize<Dictionary<string, object>>(Request.Form["Settings"]);

      PageInfoCache.Clear();
      oPageInfo = SessionVar.GetPageInfo(false);

      oPageInfo.LoadLanguageDict();

      string t = Request.Form["Type"];

      // Checked before Files[0] is read, since that index would otherwise throw.
      if (Request.Files.Count == 0)
      {
        throw new Exception("No files were uploaded to server.");
      }

      // Drops any directory part sent by the client, so "C:\\pics\\a.png" becomes "a.png".
      string fileName = Path.GetFileName(Request.Files[0].FileName);

      if (t == "image")
      {
        string ext = Path.GetExtension(fileName);
        // The extension is lowercased before lookup, so ".PNG" passes, while a name with no
        // extension yields "" and is rejected.
        if (Array.IndexOf(new[] { ".png", ".jpg", ".jpeg", ".jpe", ".jfif", ".gif", ".bmp", ".tif", ".tiff", ".ico" }, ext.ToLowerInvariant()) < 0)
        {
          throw new Exception("File is not a valid image.");
        }
        // Add guid to prevent collisions in the event that multiple images with the same name are uploaded
        string tempName = string.Format("img_{0}{1}", Utilities.GetGuid(), ext);
        string savePath = Path.Combine(oPageInfo.SetupData.TempPath, tempName);
        string src = Utilities.GetFullImageSrc(oPageInfo, tempName);

        Request.Files[0].SaveAs(savePath);

        CloudStorageBase.StoreTempFile(oPageInfo, tempName, CloudStoragePathType.Application);

        FileInfo fileInfo = new FileInfo(savePath);
        // A zero-byte file is deleted and reported as a save failure.
        if (fileInfo.Length == 0)
        {
          fileInfo.Delete();
          throw new Exception("Error saving file");
        }

        try
        {
          // Decoding catches files that have an image extension but not image content; such files
          // are deleted.
          Image.FromFile(savePath);
        }
        catch
        {
          fileInfo.Delete();
          throw new Exception("File is not a valid image.");
        }

        Response.StatusCode = 201;
        Response.Write(src);
      }
      else if (t == "template")
      {
        ReportMgmtBase oReportMgmt = ReportMgmtBase.GetObject(oPageInfo, null);

        // The buffer is sized from the declared content length of the first file.
        int iDataLength = Request.Files[0].ContentLength;
        byte[] b = new byte[iDataLength];

        Request.Files[0].InputStream.Read(b, 0, iDataLength);

        oReportMgmt.SaveTemplate(fileName, b);

        Response.StatusCode = 201;
        Response.Write(fileName);
      }
      else if (t == "report")
      {
        ReportMgmtBase oReportMgmt = ReportMgmtBase.GetObject(oPageInfo, null);

        int iDataLength = Request.Files[0].ContentLength;
        byte[] b = new byte[iDataLength];

        Request.Files[0].InputStream.Read(b, 0, iDataLength);

        string xml = Encoding.UTF8.GetString(b);

        // Takes off the last three characters, so "Sales.wr" becomes "Sales".
        var report = fileName.Substring(0, fileName.Length - ".wr".Length);

        var reportType = oReportMgmt.GetReportTypeFromFullName(report);
        report = oReportMgmt.GetReportNameFromFullName(report);

        // The client folder is joined with the plain report name and rejected if it is rooted, has
        // a parent-directory step or starts with "~".
        var folder = Path.Combine(Request.Form["Folder"], report);

        if (Path.IsPathRooted(folder) ||
            folder.Contains("..\\") ||
            folder.Contains("../") ||
            folder.StartsWith("~"))
        {
          throw new Exception("The \"Folder\" form field is invalid");
        }

        ReportObject oReport = ReportObjectFactory.LoadReport(oPageInfo, reportType, folder, xml, false);
        // A fresh GUID gives the uploaded report its own identity, and its name becomes the folder
        // path.
        oReport.Id = Utilities.GetGuid();
        oReport.Name = folder;

        Report oRep = oReport as Report;

        // The exact type test leaves out subclasses, so oRep is non-null whenever this branch
        // runs.
        if (oReport.GetType() == typeof(Report) &&
          !string.IsNullOrEmpty(oRep.TemplateName))
        {
          // The template name must be a bare file name that is not just dots or spaces, so
          // "sub\\t.pdf" and ".." both fail.
          if (Path.GetFileName(oRep.TemplateName) != oRep.TemplateName ||
              oRep.TemplateName.Trim('.', ' ').Length == 0)
          {
            throw new Exception("The report's template name is invalid");
          }

          // Check if the template already exists.
          // Otherwise, write the template to the templates folder.

          try
          {
            // An exception here is treated as "template absent", and the embedded copy is then
            // saved: dynamic templates as UTF-8 text, others decoded from Base64.
            string tmpXml = oReportMgmt.GetTemplate(oRep.TemplateName);
          }
          catch
          {
            oReportMgmt.SaveTemplate(oRep.TemplateName,
              oRep.TemplateType == Report.ReportTemplateType.Dynamic
              ? Encoding.UTF8.GetBytes(oRep.PdfTemplate)
              : Base64Encoding.Decode(oRep.PdfTemplate));
          }

          // The report now refers to the stored template by name instead of carrying it inline.
          oRep.PdfTemplate = oRep.TemplateName;
          oRep.TemplateName = null;
          oRep.EmbeddedPdfTemplate = null;
        }

        Serialize oSerialize = new Serialize(oPageInfo);

        // ExpressViews are saved as raw XML, while other reports go through the factory, which
        // gets them as its active object first.
        if (oReport.GetType() == typeof(ExpressView))
        {
          ExpressView expressView = (ExpressView)oReport;
          oReportMgmt.SaveReportXml(
            wrReportType.ExpressView,
            folder,
            expressView.GetXml());
        }
        else
        {
          oPageInfo.ReportObjectFactory.Active = oReport;
          oPageInfo.ReportObjectFactory.SaveToRepository(oReport);
        }

        Response.StatusCode = 201;
        Response.Write(fileName);
      }
      else
      {
        throw new Exception("Upload type " + t + " not recognized.");
      }
    }
    catch (WrUserMessage ex)
    {
      Response.StatusCode = 500;
      Response.Write(ex.Message);
    }
    catch (Exception ex)
    {
      // Walks to the innermost exception so that its message and trace are reported.
      for (; ex.InnerException != null; ex = ex.InnerException)
      {
      }

      // Details are shown only when the setting equals boolean true. Otherwise the localized
      // generic message is used, or "" if the failure came before page info loaded.
      string msg = HttpUtility.HtmlEncode(
        true.Equals(Settings.GetValue("ShowErrorDetail"))
          ? string.Format("{0}<br />{1}", ex.Message, ex.StackTrace)
          : oPageInfo != null ? oPageInfo.LanguageDict.GetInfo("GeneralErrorMsg", false).Html : "");

      Response.StatusCode = 500;
      Response.Write(msg);
    }
  }
}
