/*
 * Exposes CRUD endpoints for report parameters, each as a pair of overloads: one takes a session
 * id string and wraps its result through ControllerHelper.GetReturnData, and one (the "_Batch"
 * actions) takes an already built Api object and returns the resource itself or null. Every
 * endpoint hands the work to a single ParameterAccessor and then sets the response status through
 * RESTResponse. Reads go through the accessor's UnAuth methods and writes through its Auth
 * methods. PATCH and PUT call the same save method and differ only in the boolean they pass. The
 * bulk endpoint creates items one at a time and reports per-item success and failure.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using WebReports.Rest.Services.Accessors;
using WebReports.Api.Common;
using WebReports.Api;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class ParametersController : Controller
    {
        /// <summary>
        /// Passed to IndicateCreated together with the new resource's Id, so created responses name
        /// this service.
        /// </summary>
        public static string ServiceName = "Parameters";
        /// <summary>
        /// Every endpoint in the controller delegates to this one accessor instance.
        /// </summary>
        private ParameterAccessor pAccessor = new ParameterAccessor();

        [ActionName("ParamsHandler")]
        [HttpGet]
        public ActionResult ListParameters(string sid)
        {
            // The filter never lists internal parameters and lists hidden ones only when
            // isAuthorized is true; for example, a hidden, non-internal parameter is dropped for
            // an unauthorized caller and kept for an authorized one.
            var viewResources = pAccessor.UnAuthListResources(sid, (x, isAuthorized) => { return !x.IsInternal && (isAuthorized || !x.IsHidden); });
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(viewResources);
        }

        /// <summary>
        /// Same filter as the sid overload, but the list is returned directly instead of being
        /// wrapped for an MVC response.
        /// </summary>
        [ActionName("ParamsHandler_Batch")]
        [HttpGet]
        public IList<ParameterListItemResource> ListParameters(WebReports.Api.Api api)
        {
            var viewResources = pAccessor.UnAuthListResources(api, (x, isAuthorized) => { return !x.IsInternal && (isAuthorized || !x.IsHidden); });
            RESTResponse.IndicateOk();
            return viewResources;
        }

        [ActionName("ParamsHandler")]
        [HttpPost]
        public ActionResult CreateParameter(string sid, ParameterResource restParm)
        {
            // Reassigned so that the response carries the resource the accessor returns, whose Id
            // the next line reports.
            restParm = pAccessor.AuthCreateResource(sid, restParm);
            RESTResponse.IndicateCreated(ServiceName, restParm.Id);
            return ControllerHelper.GetReturnData(restParm);
        }

        [ActionName("ParamsHandler_Batch")]
        [HttpPost]
        public ParameterResource CreateParameter(WebReports.Api.Api api, ParameterResource restParm)
        {
            // Unlike the sid overload, this call passes an extra true argument to the accessor.
            restParm = pAccessor.AuthCreateResource(api, restParm, true);
            RESTResponse.IndicateCreated(ServiceName, restParm.Id);
            return restParm;
        }

        [ActionName("BulkHandler")]
        [HttpPost]
        public ActionResult BulkCreateParameter(string sid, ParameterResource[] parmList)
        {
            // Collects the outcome of each item; the counter itself is the response body.
            BulkCounter counter = new BulkCounter();
            counter.TotalObjects = parmList.Length;
            // Items are created one by one in array order, so items created before a failure stay
            // created.
            foreach (ParameterResource restParm in parmList)
            {
                // Any exception from one item is swallowed and counted, so the loop continues; for
                // three items where the second throws, the counter records two successes and one
                // failure.
                try
                {
                    pAccessor.AuthCreateResource(sid, restParm);
                    counter.Success();
                }
                catch
                {
                    counter.Fail();
                }
            }
            // One failure is enough for a bad status; an empty array has no failures and gets OK.
            if (counter.FailIndexes.Length > 0)
            {
                RESTResponse.IndicateBadStatus();
            }
            else
            {
                RESTResponse.IndicateOk();
            }
            return ControllerHelper.GetReturnData(counter);
        }

        [ActionName("ParamsHandlerID")]
        [HttpGet]
        public ActionResult GetParameter(string sid, string id)
        {
            // No filter is passed here, unlike the list endpoints.
            var vwResource = pAccessor.UnAuthGetResource(sid, id);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(vwResource);
        }

        [ActionName("ParamsHandlerID_Batch")]
        [HttpGet]
        public ParameterResource GetParameter(WebReports.Api.Api api, string id)
        {
            var vwResource = pAccessor.UnAuthGetResource(api, id);
            RESTResponse.IndicateOk();
            return vwResource;
        }

        [AcceptVerbs("PATCH")]
        [ActionName("ParamsHandlerID")]
        public ActionResult PatchParameter(string sid, string id, ParameterResource restParm)
        {
            // false here versus true in the PUT handler is the only difference between PATCH and
            // PUT.
            pAccessor.AuthSaveResource(sid, id, restParm, false);
            return RESTResponse.IndicateNoContent();
        }

        [AcceptVerbs("PATCH")]
        [ActionName("ParamsHandlerID_Batch")]
        public ActionResult PatchParameter(WebReports.Api.Api api, string id, ParameterResource restParm)
        {
            // The status is set through RESTResponse, so this overload returns null instead of an
            // ActionResult.
            pAccessor.AuthSaveResource(api, id, restParm, false);
            RESTResponse.IndicateNoContent();
            return null;
        }

        [ActionName("ParamsHandlerID")]
        [HttpPut]
        public ActionResult UpdateParameter(string sid, string id, ParameterResource restParm)
        {
            // Same call as PATCH but with true.
            pAccessor.AuthSaveResource(sid, id, restParm, true);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("ParamsHandlerID_Batch")]
        [HttpPut]
        public ParameterResource UpdateParameter(WebReports.Api.Api api, string id, ParameterResource restParm)
        {
            pAccessor.AuthSaveResource(api, id, restParm, true);
            return null;
        }

        [ActionName("ParamsHandlerID")]
        [HttpDelete]
        public ActionResult DeleteParameter(string sid, string id)
        {
            // The status result of IndicateNoContent is returned as the action result.
            pAccessor.AuthDeleteResource(sid, id);
            return RESTResponse.IndicateNoContent();
        }
    
        [ActionName("ParamsHandlerID_Batch")]
        [HttpDelete]
        public ActionResult DeleteParameter(WebReports.Api.Api api, string id)
        {
            // As with batch PATCH, the status is set through RESTResponse and the method returns
            // null.
            pAccessor.AuthDeleteResource(api, id);
            RESTResponse.IndicateNoContent();
            return null;
        }
    }

}
