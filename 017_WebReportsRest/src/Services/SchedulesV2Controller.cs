/*
 * Serves schedule listing, creation, retrieval, partial and full update, deletion, and a flush of
 * the report scheduler, delegating storage to a shared ScheduleAccessor. Each operation has a
 * session-id action that returns a wrapped ActionResult and a _Batch action that works on a
 * supplied Api and returns plain data or null. Some session-id actions pass the sid straight to
 * the accessor. Others first load and authorize an Api through AuthCreateSaveApi and then use the
 * Api overloads. Request details are logged only when debug logging is enabled.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;
using WebReports.Rest.Schedules;

namespace WebReports.Rest.Services
{
    /// <summary>
    /// V2 Summary description for Schedules
    /// </summary>
    [RESTErrorHandler]
    public class SchedulesV2Controller : Controller
    {
        /// <summary>
        /// Shared by all instances; every log call below is guarded by IsDebugEnabled.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// One accessor per controller instance, with CreateNoCheckId set as it is constructed.
        /// </summary>
        private readonly ScheduleAccessor seAccessor = new ScheduleAccessor
        {
            CreateNoCheckId = true
        };

        // This service name
        public static string ServiceName = "SchedulesV2";

        // RESTful calls
        #region RESTful calls

        #region List detailed report schedules

        [ActionName("SchedulesHandler")]
        [HttpGet]
        public ActionResult ListSchedules(string sid)
        {
            var restScheduleListing = seAccessor.AuthListResources(sid);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restScheduleListing);
        }

        [ActionName("SchedulesHandler_Batch")]
        [HttpGet]
        public IList<ScheduleListItem> ListSchedules(WebReports.Api.Api api)
        {
            var restScheduleListing = seAccessor.AuthListResources(api);
            RESTResponse.IndicateOk();
            return restScheduleListing;
        }

        #endregion


        #region Create report schedule

        [ActionName("SchedulesHandler")]
        [HttpPost]
        public ActionResult CreateSchedule(string sid, ScheduleDetails restSchedule)
        {
            if (logger.IsDebugEnabled)
            {
                // The JSON serialization of the whole request runs only inside this guard, so it
                // costs nothing when debug logging is off.
                logger.Debug($"CreateSchedule:{Newtonsoft.Json.JsonConvert.SerializeObject(restSchedule)}");
            }

            // The returned schedule replaces the request object because the created status and the
            // log message below read its Id.
            restSchedule = seAccessor.AuthCreateResource(sid, restSchedule);

            // Give result
            RESTResponse.IndicateCreated(ServiceName, restSchedule.Id);
            if (logger.IsDebugEnabled)
            {
                logger.Warn($"Created new job {restSchedule.Id} for schedule '{restSchedule.ScheduleName}'");
            }

            return ControllerHelper.GetReturnData(restSchedule);
        }

        [ActionName("SchedulesHandler_Batch")]
        [HttpPost]
        public ScheduleDetails CreateSchedule(WebReports.Api.Api api, ScheduleDetails restSchedule)
        {
            // Differs from the session-id form by passing true as an extra argument to
            // AuthCreateResource.
            restSchedule = seAccessor.AuthCreateResource(api, restSchedule, true);

            // Give result
            RESTResponse.IndicateCreated(ServiceName, restSchedule.Id);
            return restSchedule;
        }

        #endregion

        #region Flush Report schedules

        [ActionName("SchedulesHandlerFlush")]
        [HttpPost]
        public ActionResult FlushSchedules(string sid)
        {
            // Loads the Api for the session and enforces authorization before the scheduler is
            // flushed.
            var api = AuthCreateSaveApi(sid);

            AuthFlushSchedules(api);
            // After flushing, the listing goes through the sid overload rather than reusing the
            // api loaded above, and no status is set here, unlike ListSchedules.
            var restScheduleListing = seAccessor.AuthListResources(sid);
            return ControllerHelper.GetReturnData(restScheduleListing);
        }
        
        [ActionName("SchedulesHandlerFlush_Batch")]
        [HttpPost]
        public IList<ScheduleListItem> FlushSchedules(WebReports.Api.Api api)
        {
            AuthFlushSchedules(api);

            return seAccessor.AuthListResources(api);
        }



        #endregion

        #region Retrieve/Edit/Replace detailed report schedule

        #region Retrieve

        [ActionName("SchedulesHandlerID")]
        [HttpGet]
        public ActionResult GetSchedule(string sid, string id)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Warn("Get Schedule on job " + id);
            }

            var api = AuthCreateSaveApi(sid);

            // Uses the Api overload once AuthCreateSaveApi has enforced authorization on the
            // loaded Api.
            var restSchedule = seAccessor.AuthGetResource(api, id);


            RESTResponse.IndicateOk();


            return ControllerHelper.GetReturnData(restSchedule);
        }
        
        [ActionName("SchedulesHandlerID_Batch")]
        [HttpGet]
        public ScheduleDetails GetSchedule(WebReports.Api.Api api, string id)
        {
            var restSchedule = seAccessor.AuthGetResource(api, id);


            RESTResponse.IndicateOk();


            return restSchedule;
        }

        #endregion

        #region Partial Edit

        [ActionName("SchedulesHandlerID")]
        [AcceptVerbs("PATCH")]
		public ActionResult PatchSchedule(string sid, string id, ScheduleDetails restSchedule)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Warn($"PatchSchedule on job {id}");
            }

            var api = AuthCreateSaveApi(sid);
            // The last argument is false here and true in UpdateSchedule, the PUT handler.
            seAccessor.AuthSaveResource(api, id, restSchedule, false);

            return RESTResponse.IndicateNoContent();
        }

        [ActionName("SchedulesHandlerID_Batch")]
        [AcceptVerbs("PATCH")]
        public ScheduleDetails PatchSchedule(WebReports.Api.Api api, string id, ScheduleDetails restSchedule)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Warn($"PatchSchedule on job {id}");
            }

            seAccessor.AuthSaveResource(api, id, restSchedule, false);

            // Re-reads the schedule after saving so the caller gets the stored state; GetSchedule
            // also sets the OK status.
            return GetSchedule(api, id);
        }

        #endregion

        #region Replace

        [ActionName("SchedulesHandlerID")]
        [HttpPut]
		public ActionResult UpdateSchedule(string sid, string id, ScheduleDetails restSchedule)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Warn($"Update Schedule on job {id}");
            }

            // Unlike PatchSchedule, this passes the sid straight to the accessor and does not call
            // AuthCreateSaveApi first.
            seAccessor.AuthSaveResource(sid, id, restSchedule, true);

            return RESTResponse.IndicateNoContent();
        }

        [ActionName("SchedulesHandlerID_Batch")]
        [HttpPut]
        public ScheduleDetails UpdateSchedule(WebReports.Api.Api api, string id, ScheduleDetails restSchedule)
        {
            seAccessor.AuthSaveResource(api, id, restSchedule, true);

            // The batch replace sets no status here and returns no body after saving.
            return null;
        }


        #endregion

        #endregion

        #region Delete single report schedule

        [ActionName("SchedulesHandlerID")]
        [HttpDelete]
        public ActionResult DeleteSchedule(string sid, string id)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Warn("Delete Schedule on job " + id);
            }

            // The no-content result is returned only if this delete call comes back without
            // throwing.
            seAccessor.AuthDeleteResource(sid, id);

            return RESTResponse.IndicateNoContent();
        }

        [ActionName("SchedulesHandlerID_Batch")]
        [HttpDelete]
        public ActionResult DeleteSchedule(WebReports.Api.Api api, string id)
        {
            seAccessor.AuthDeleteResource(api, id);
            // The batch form sets the no-content status and then hands null back to the batch
            // caller.
            RESTResponse.IndicateNoContent();
            return null;
        }

        #endregion
        #endregion

        #region Helper methods
        /// <summary>
        /// Loads an Api for the session and enforces authorization on it with a true flag before
        /// returning it. The session-id flush, get and patch actions use it.
        /// </summary>
        protected WebReports.Api.Api AuthCreateSaveApi(string sid)
        {
            WebReports.Api.Api api = RESTHelper.LoadApi(sid);
            Authorization.EnforceAuthorization(api, true);
            return api;
        }

        private void AuthFlushSchedules(WebReports.Api.Api api)
        {
            // A new ReportScheduler is built over the Api's PageInfo with false as its second
            // argument and then flushed; nothing is kept between calls.
            var reportScheduler = new ReportScheduler(api.PageInfo, false);
            reportScheduler.Flush();
        }

        #endregion
    }
}
