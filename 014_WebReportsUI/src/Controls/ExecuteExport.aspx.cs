using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using WebReports.Api.CloudStorage;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Rest.Services;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Loads a execution that has been queued up and outputs it to the client.
    /// </summary>
    public class ExecuteExport : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            HttpResponse response = HttpContext.Current.Response;

            string executionId = UIUtilities.GetUrlParam("eid");  
            string language = UIUtilities.GetUrlParam("l");
            bool isInline = UIUtilities.GetUrlParam("ii") == "1";
            bool isXua = UIUtilities.GetUrlParam("xua") == "1";
            bool isRetrieve = UIUtilities.GetUrlParam("eit") == "1";
            bool isRest = UIUtilities.GetUrlParam("re") == "1";
            BrowserType type = BrowserType.Chrome;
            PageInfoCache.Clear();    

            if (isRest)
            {
                var filePath = Path.Combine(Encoding.UTF8.GetString(Convert.FromBase64String(UIUtilities.GetUrlParam("tp"))), Path.GetFileName(executionId) + ".syncexec");
                if (!File.Exists(filePath))
                {
                    Settings.SetDefaultLanguage();
                    UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null);
                    return;
                }

                var data = (ReportsAccessor.SynchronousExecutionData) JsonConvert.DeserializeObject(File.ReadAllText(filePath),
                    typeof(ReportsAccessor.SynchronousExecutionData));

                // The run's file is written beside its info file, in the temp folder; no other file is sent.
                if (Path.GetDirectoryName(Path.GetFullPath(data.fileName)) != Path.GetDirectoryName(Path.GetFullPath(filePath)))
                {
                    Settings.SetDefaultLanguage();
                    UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null);
                    return;
                }

                // We want Chrome to auto-open files when viewing inline.
                string restExtraHeader = type == BrowserType.Safari ? 
                    $"filename={data.downloadFn}" :
                    $"filename*=UTF-8''{HttpUtility.UrlEncode(data.downloadFn, Encoding.UTF8)}";

                response.AppendHeader("Content-Disposition", $"{(isInline ? "inline" : "attachment")};{restExtraHeader}");
                response.ContentType = $"application/{Path.GetExtension(data.downloadFn).Substring(1)}";
                if (data.deleteOnLoad)
                    File.Delete(filePath);

                response.TransmitFile(data.fileName);
                response.End();
                return;
            }

            if (executionId == null || language == null)
            {
                Settings.SetDefaultLanguage();
                UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null);
                return;
            }

            IExecution execution = isRetrieve ? ExecutionManager.GetActiveExecution(new Guid(executionId)) 
                                              : ExecutionManager.DeleteExecution(new Guid(executionId)); 

            if (execution == null)
            {
                // When using a two-tier architecture with front tier servers, we need to have the execution
                // retrieved from this other server.  In that situation, the first server already had osap
                // load this page, but kept a session open because the report execution was still being processed.
                // Then the client got connected to a different server, where the execution wasn't found.  We use 
                // the session num passed in to get the needed credentials.
                try
                {
                    var sessionNum = UIUtilities.GetUrlParam("sn");
                    Settings.SetValue("SessionNum", sessionNum);
                    var pageInfo = SessionVar.GetPageInfo(false);
                    if (pageInfo.SetupData.General.IsWebFarmSupport)
                    {
                        execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
                        CloudStorageBase.RetrieveTempFile(pageInfo, execution.DownloadFn);
                    }
                }
                catch (Exception ex)
                {
                    UIUtilities.RegisterPageError(this, "GeneralErrorMsg", ex);
                    return;
                }

                if (execution == null)
                {
                    Settings.SetDefaultLanguage();
                    UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null);
                    return;
                }
            }

            Settings.SetValue("Language", language);
            response.Clear();
            type = (BrowserType)Enum.Parse(typeof(BrowserType), UIUtilities.GetUrlParam("bt"));

            // See comment under the Page_Load function in ExportCtrl.aspx.cs about IE7 and IE8 and X-UA-Compatible.
            if (type == BrowserType.IE7 || type == BrowserType.IE8)
            {
                if (Path.GetExtension(execution.DownloadFn) == ".pdf" && !isXua)
                    response.Headers.Remove("X-UA-Compatible");
            }

            // We want Chrome to auto-open files when viewing inline.
            var filename = string.Format("{0}{1}", Path.GetFileName(execution.Name), Path.GetExtension(execution.DownloadFn));
            var extraHeader = "filename*=UTF-8''" + Uri.EscapeDataString(filename);
            
            response.AppendHeader("Content-Disposition", $"{(isInline ? "inline" : "attachment")};{extraHeader}");
            response.ContentType = $"application/{Path.GetExtension(execution.DownloadFn).Substring(1)}";

            response.TransmitFile(execution.DownloadFn);
            response.End();
        }
    }
}
