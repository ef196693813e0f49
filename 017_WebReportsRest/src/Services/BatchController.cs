/*
 * Runs a batch of REST calls that share one Api session within a single request. CreateBatch reads
 * the base configuration. It then resumes the session for a given sid, or creates one when an item
 * is a Sessions POST. Each item is replayed through WrRESTActionInvoker with that session, and
 * saving is deferred until the end, when it happens once. Each outcome becomes a
 * BatchResponseItem. A failure in the session-creating item aborts the whole batch; other failures
 * are recorded as 500 entries.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class BatchController : Controller
    {
        public static string ServiceName = "Batch";
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// One accessor per controller instance, with CreateNoCheckId and DeleteDoNotSaveApi set.
        /// </summary>
        private BatchAccessor bAccessor = new BatchAccessor() { CreateNoCheckId = true, DeleteDoNotSaveApi = true };



        [ActionNameAttribute("BatchHandler")]
        [HttpPostAttribute]
        public ActionResult CreateBatch(string config, string sid, BatchResource[] batchInfo)
        {
            var batchResponse = new List<BatchResponseItem>();
            Api.Api apiSession = null;

            // Step 1:  Load all api materials from the always loaded config file.
            string apiConfigFileName = HttpContext.Server.MapPath("~/Config") + "/WebReportsApi.xml";

            var config_dataset = new System.Data.DataSet();
            config_dataset.ReadXml(apiConfigFileName);


            // Only the first row of the webreportsapi table is used. apppath is required; the
            // other columns are optional.
            var configRow = config_dataset.Tables["webreportsapi"].Rows[0];

            var appPath = configRow["apppath"].ToString();

            if (string.IsNullOrEmpty(appPath))
            {
                throw new System.Exception("AppPath has not been set.  Please check value in " + apiConfigFileName);
            }

            var configStorageConnStr = config_dataset.Tables["webreportsapi"].Columns.Contains("configstorageconnstr") ? configRow["configstorageconnstr"].ToString() : null;
            // An empty configstorageconnstr becomes null, so Api receives null rather than an
            // empty string.
            configStorageConnStr = string.IsNullOrEmpty(configStorageConnStr) ? null : configStorageConnStr;

            // if sid provided we don't need to submit a payload.

            if (!string.IsNullOrEmpty(sid))
            {
                // Deferral stops each batched call from saving the session on its own; the single
                // save happens after the loop.
                apiSession = bAccessor.GetApiResource(sid);
                apiSession.DeferRestSaveData = true;

                if (apiSession == null)
                {
                    throw new System.Exception("Unable to create Api object for the given session id");
                }
            }

            // read payload of all information

            HttpContext.Request.InputStream.Position = 0;

            // The body is read again from position 0, since the stream may already have been read.
            // The result replaces the bound batchInfo.
            using (var sr = new System.IO.StreamReader(HttpContext.Request.InputStream, Encoding.UTF8))
            {
                var jsonSerializer = new Newtonsoft.Json.JsonSerializer();
                batchInfo = (BatchResource[])jsonSerializer.Deserialize(sr, typeof(BatchResource[]));
            }

            foreach (var itemInQuestion in batchInfo)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Method:" + itemInQuestion.Method + " Service:" + itemInQuestion.Service + " URL:" + itemInQuestion.URL);
                }

                bool createsSession = false;

                // A session is created only by the first Sessions POST, and only when no sid was
                // given. Later Sessions POSTs run against the existing session.
                if (itemInQuestion.Service == "Sessions" && itemInQuestion.Method == "POST" && apiSession == null)
                {
                    //One SID per batch
                    if (!string.IsNullOrWhiteSpace(config) && config.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                    {
                        throw new System.Exception("Invalid config name.");
                    }
                    apiSession = new Api.Api(appPath, string.IsNullOrWhiteSpace(config) ? null : (config + ".xml"), configStorageConnStr, true);
                    apiSession.DeferRestSaveData = true;

                    if (config_dataset.Tables["webreportsapi"].Columns.Contains("webreportsbaseurl"))
                    {
                        apiSession.WebReportsBaseUrl = configRow["webreportsbaseurl"].ToString();
                    }
                    createsSession = true;
                }
                try
                {
                    // Every item runs against the shared apiSession, which is still null if no
                    // session exists yet.
                    object ret = WrRESTActionInvoker.ExecuteAction(itemInQuestion.Service, itemInQuestion.URL, itemInQuestion.Method, itemInQuestion.Payload, callFromBatch: true, api: apiSession);
                    // An exception object that is returned instead of thrown is rethrown, so the
                    // catch below records it.
                    if (ret is LanvalinRestException)
                    {
                        throw ((LanvalinRestException)ret).BaseException;
                    }

                    // An error response aborts the batch only for the session-creating item. For
                    // other items it is stored like a normal result.
                    if (ret is LanvalinRestExceptionResponse & createsSession)
                    {
                        var errorThrown = ((LanvalinRestExceptionResponse)ret).GetException();

                        if (errorThrown != null)
                        {
                            throw errorThrown;
                        }
                        else
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.Unknown);
                        }
                    }
                    else {
                        // The status code is whatever the invoked action left on the current
                        // response.
                        batchResponse.Add(new BatchResponseItem(System.Web.HttpContext.Current.Response.StatusCode, ret));
                    }
                   
                }
                catch (System.Exception exc)
                {
                    logger.Error("Exception Processing Method:" + itemInQuestion.Method + " Service:" + itemInQuestion.Service + " URL:" + itemInQuestion.URL, exc);
                    // Without a session the remaining items cannot run, so the failure propagates
                    // out of the batch.
                    if (createsSession)
                    {
                        throw exc;
                    }
                    // Other failures are wrapped, recorded with status 500, and the loop
                    // continues.
                    var rEx = new LanvalinRestException(exc, null, 0);
                    batchResponse.Add(new BatchResponseItem((int)HttpStatusCode.InternalServerError, rEx));
                }
            }

            // Turning deferral off before SaveData lets the accumulated changes be written once.
            // The session id is then reported as the created resource.
            if (apiSession != null)
            {
                apiSession.DeferRestSaveData = false;
                apiSession.SaveData(false);
                RESTResponse.IndicateCreated(ServiceName,
                    new[] { apiSession.Id });
            }
            else
            {
                // Without a session nothing was created or saved.
                RESTResponse.IndicateBadStatus();
            }

            return ControllerHelper.GetReturnData(batchResponse);
        }
    }
}
