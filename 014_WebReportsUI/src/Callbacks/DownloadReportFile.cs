/*
 * Prepare loads a report by name, serializes it and writes it as UTF-8 to a temporary file. The
 * file name uses the report's base name and an extension made from the report type plus ".wr". The
 * file is also stored in temporary cloud storage. Prepare returns a DownloadReportFilePackage,
 * serialized to JSON and encrypted, that holds the file name, path, session id and temp cloud
 * service. The package's string constructor decrypts and deserializes that text to restore the
 * same fields.
 */
using System.IO;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Security.Permissions;

using WebReports.Api.CloudStorage;
using WebReports.Api.Common;
using WebReports.Api.ReportMgmt;
using WebReports.Ajax;

namespace WebReports.UI.Callbacks
{
  public class DownloadReportFile
  {
    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static string Prepare(string reportName)
    {
      PageInfo pageInfo = SessionVar.GetPageInfo(true);
      Api.Reports.ReportObject ro = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, false, null, true);
      string extension = ReportMgmtBase.GetObject(pageInfo).GetReportExtension(ro.ReportType) + ".wr";
      string sourcePath = pageInfo.SetupData.TempPath;
      // Builds a temporary file path under the site temp folder from the report's base name and
      // the composed extension.
      string downloadFn = Utilities.GetTempFn(sourcePath, ro.BaseName, extension);
      File.WriteAllBytes(downloadFn, Encoding.UTF8.GetBytes(ro.SerializeData(false, true)));
      CloudStorageBase.StoreTempFile(pageInfo, downloadFn, CloudStoragePathType.Temporary);

      var fileInfoPackage = new DownloadReportFilePackage(ro.BaseName + extension, downloadFn);
      return fileInfoPackage.ToString();
    }
  }

  public class DownloadReportFilePackage
  {
    public string ReportName;
    public string DownloadFn;
    public string SessionId;
    public string TempCloudService;

    public DownloadReportFilePackage() { }
    public DownloadReportFilePackage(string reportName, string downloadFn)
    {
      ReportName = reportName;
      DownloadFn = downloadFn;
      // Records the current session id; this requires an active HTTP session.
      SessionId = HttpContext.Current.Session.SessionID;
      TempCloudService = PageInfoCache.GetPageInfo(true).SetupData.General.TempCloudService;
    }

    /// <summary>
    /// Reverses ToString: decrypts the text, deserializes the JSON into a package and copies its
    /// four fields.
    /// </summary>
    public DownloadReportFilePackage(string encryptedData)
    {
      DownloadReportFilePackage info = (DownloadReportFilePackage)Json.Deserialize(SymmetricCryptography.DecryptData(encryptedData, false), this.GetType());
      ReportName = info.ReportName;
      DownloadFn = info.DownloadFn;
      SessionId = info.SessionId;
      TempCloudService = info.TempCloudService;
    }

    public override string ToString()
    {
      // The whole package is serialized to JSON and encrypted.
      return SymmetricCryptography.EncryptData(Json.Serialize(this), false);
    }
  }
}
