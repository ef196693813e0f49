/*
 * Streams a temporary report file to the browser. It reads the package, language, inline flag and
 * browser type from URL parameters. It checks the package's session ID against the current
 * session, then fetches the encrypted temp file from cloud storage to the package's download path.
 * Finally it transmits that file with a Content-Disposition header. Missing parameters or a
 * session mismatch register an "UnauthorizedMsg" page error. Any other exception, including a bad
 * "bt" value or a missing file, returns without ending the response.
 */
using WebReports.Api.CloudStorage;
using System;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;

namespace WebReports.UI.Controls
{
    public class DownloadReportFile : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            HttpResponse response = HttpContext.Current.Response;
            try
            {
                PageInfo pageInfo = new PageInfo(true, true, false) { SetupData = new SetupData() };

                string reqData = UIUtilities.GetUrlParam("p");
                string langId = UIUtilities.GetUrlParam("l");
                bool isInline = UIUtilities.GetUrlParam("w") == "1";
                // Enum.Parse throws when "bt" is missing or not a BrowserType name, and that
                // exception lands in the generic catch below.
                BrowserType browserType = (BrowserType)Enum.Parse(typeof(BrowserType), UIUtilities.GetUrlParam("bt"));

                // The language is reset to the default before throwing, because no valid language
                // ID was supplied for the error message.
                if (reqData == null || langId == null)
                {
                    Settings.SetDefaultLanguage();
                    throw new WrUnauthorizedException();
                }

                DownloadReportFilePackage package = new DownloadReportFilePackage(reqData);
                Settings.SetValue("Language", langId);

                response.Clear();

                // A package is honoured only by the session that created it; any other session is
                // treated as unauthorized.
                if (HttpContext.Current.Session.SessionID != package.SessionId)
                {
                    throw new WrUnauthorizedException();
                }

                // The package's cloud service is copied into the fresh setup data, so the
                // retrieval below reads from the same service that stored the file.
                pageInfo.SetupData.General.TempCloudService = package.TempCloudService;

                CloudStorageBase.RetrieveTempFile(pageInfo, package.DownloadFn, CloudStoragePathType.TempEncrypted, false);
                // Uses the UTF-8 "filename*" form with a percent-encoded name; for example, "Sales
                // Q1" becomes "filename*=UTF-8''Sales%20Q1".
                string contentDisposition = "filename*=UTF-8''" + Uri.EscapeDataString(package.ReportName);
                // A "w" parameter of "1" asks the browser to display the file inline; any other
                // value makes it an attachment.
                response.AppendHeader("Content-Disposition", string.Format("{0};{1}", isInline ? "inline" : "attachment", contentDisposition));
                response.ContentType = "text/xml";

                response.TransmitFile(package.DownloadFn);
            }
            catch (WrUnauthorizedException)
            {
                UIUtilities.RegisterPageError(this, "UnauthorizedMsg");
                return;
            }
            catch (Exception) // TransmitFile can throw an exception if the file doesn't exist. No need to log this exception.
            {
                return;
            }

            // if no exception is thrown, we end the response
            response.End();

        }
    }
}
