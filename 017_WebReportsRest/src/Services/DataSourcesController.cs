/*
 * Exposes create, read, update and delete for data sources over REST by delegating to a
 * DataSourceAccessor. Each operation comes in two forms. A sid-based action authenticates from the
 * session id and returns data through ControllerHelper. A _Batch-named overload receives an
 * existing Api object and returns the plain result. Most actions set their status through
 * RESTResponse before returning.
 */
using System;
using System.Net;
using System.Web;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class DataSourcesController : Controller
    {
        public static string ServiceName = "DataSources";

        /// <summary>
        /// Shared by all actions of this controller instance, with CreateNoCheckId set.
        /// </summary>
        private DataSourceAccessor dsAccessor = new DataSourceAccessor() { CreateNoCheckId = true };

        [ActionNameAttribute("DSHandler")]
        [HttpGetAttribute]
        public ActionResult ListDataSources(string sid)
        {
            var dataSources = dsAccessor.AuthListResources(sid);

            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(dataSources);
        }


        /// <summary>
        /// Same listing, but from an Api supplied by the caller; the list is returned without
        /// wrapping.
        /// </summary>
        [ActionNameAttribute("DSHandler_Batch")]
        [HttpGetAttribute]
        public System.Collections.Generic.IList<DataSourceListItemResource> ListDataSources(Api.Api api)
        {
            var dataSources = dsAccessor.AuthListResources(api);

            RESTResponse.IndicateOk();

            return dataSources;
        }

        [ActionNameAttribute("DSHandler")]
        [HttpPostAttribute]
        public ActionResult CreateDataSource(string sid, DataSourceResource restDataSource)
        {
            restDataSource = dsAccessor.AuthCreateResource(sid, restDataSource);
            
            RESTResponse.IndicateCreated(ServiceName, new[] { restDataSource.Id });

            return ControllerHelper.GetReturnData(restDataSource);
        }


        [ActionNameAttribute("DSHandler_Batch")]
        [HttpPostAttribute]
        public DataSourceResource CreateDataSource(Api.Api api, DataSourceResource restDataSource)
        {
            // isBatch: true is passed only here; the sid variant uses the accessor's default.
            restDataSource = dsAccessor.AuthCreateResource(api, restDataSource, isBatch : true);
            
            RESTResponse.IndicateCreated(ServiceName, new[] { restDataSource.Id });

            return restDataSource;
        }

        [ActionNameAttribute("BulkHandler")]
        [HttpPostAttribute]
        public ActionResult BulkCreateDataSource(string sid, DataSourceResource[] dataSources)
        {
            // Each data source is created independently. A failure is counted and the loop moves
            // on, so earlier successes stay created.
            var bulk = new BulkCounter();

            bulk.TotalObjects = dataSources.Length;

            foreach(var dataSource in dataSources)
            {
                try
                {
                    dsAccessor.AuthCreateResource(sid, dataSource);
                    bulk.Success();
                }
                catch(Exception ex)
                {
                    // The exception detail is dropped; only the failure is counted.
                    bulk.Fail();
                }
            }

            // A single failure makes the whole response a bad status, though the counter is still
            // returned.
            if (bulk.FailIndexes.Length > 0)
            {
                RESTResponse.IndicateBadStatus();
            }
            else
            {
                RESTResponse.IndicateOk();
            }

            return ControllerHelper.GetReturnData(bulk);
        }

        [ActionNameAttribute("DSHandlerID")]
        [HttpGetAttribute]
        public ActionResult GetDataSource(string sid, string id)
        {
            var restDs = dsAccessor.AuthGetResource(sid, id);

            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(restDs);
        }


        [ActionNameAttribute("DSHandlerID_Batch")]
        [HttpGetAttribute]
        public DataSourceResource GetDataSource(Api.Api api, string id)
        {
            var restDataSource = dsAccessor.AuthGetResource(api, id);

            RESTResponse.IndicateOk();

            return restDataSource;
        }

        [ActionNameAttribute("DSHandlerID")]
        [AcceptVerbsAttribute("PATCH")]
        public ActionResult PatchDataSource(string sid, string id, DataSourceResource restDataSource)
        {
            // isComplete false gives PATCH behaviour: only non-blank fields are changed.
            dsAccessor.AuthSaveResource(sid, id, restDataSource, false);
            //Authenticate Normally

            return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.NoContent);
        }


        [ActionNameAttribute("DSHandlerID_Batch")]
        [AcceptVerbsAttribute("PATCH")]
        public ActionResult PatchDataSource(Api.Api api, string id, DataSourceResource restDataSource)
        {
            //Authenticate in the batch
            dsAccessor.AuthSaveResource(api, id, restDataSource, false);

            // Returns null content after setting 204, so the batch entry has no body.
            RESTResponse.IndicateNoContent();
            return null;
        }

        /// <summary>
        /// PUT passes isComplete true, which overwrites every field, blank ones included.
        /// </summary>
        [ActionNameAttribute("DSHandlerID")]
        [HttpPutAttribute]
        public ActionResult UpdateDataSource(string sid, string id, DataSourceResource restDataSource)
        {
            // Do authenticate normally
            dsAccessor.AuthSaveResource(sid, id, restDataSource, isComplete: true);

            return new HttpStatusCodeResult((int)System.Net.HttpStatusCode.NoContent);
        }



        [ActionNameAttribute("DSHandlerID_Batch")]
        [HttpPutAttribute]
        public System.Net.HttpStatusCode UpdateDataSource(Api.Api api, string id, DataSourceResource restDataSource)
        {
            //Authenticate in the batch
            dsAccessor.AuthSaveResource(api, id, restDataSource, isComplete: true);

            // Returns the status enum as the result object instead of setting it on RESTResponse.
            return HttpStatusCode.NoContent;

        }

        [ActionNameAttribute("DSHandlerID")]
        [HttpDeleteAttribute]
        public ActionResult DeleteDataSource(string sid, string id)
        {
            // Do authenticate normally
            dsAccessor.AuthDeleteResource(sid, id);

            // IndicateNoContent's result is returned directly as the action result.
            return RESTResponse.IndicateNoContent();
        }


        [ActionNameAttribute("DSHandlerID_Batch")]
        [HttpDeleteAttribute]
        public ActionResult DeleteDataSource(Api.Api api, string id)
        {
            //Authenticate in the batch
            dsAccessor.AuthDeleteResource(api, id);

            RESTResponse.IndicateNoContent();

            return null;
        }
    }
}
