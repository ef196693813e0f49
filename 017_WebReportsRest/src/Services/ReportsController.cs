using System.Web.Mvc;
using WebReports.Api;

namespace WebReports.Rest.Services
{
    /// <summary>
    /// A controller that exposes functions related to executing reports.
    /// </summary>
    [RESTErrorHandler]
    public class ReportsController : Controller
    {
        /// <summary>
        /// Public static field, not a constant, so any code can reassign it at run time.
        /// </summary>
        public static string ServiceName = "Reports";

        /// <summary>
        /// Execute a report at the provided folder path.
        /// </summary>
        [ActionName("ReportsExecuteHandler")]
        [HttpPost]
        public ActionResult ExecuteReport(string sid, string type, ReportsResource reportResource)
        {
            //Now that we have a session, let's use the accessor.
            ReportsAccessor Accessor = new ReportsAccessor(sid);

            //Execute the data
            ReportExecuteResource executeData = Accessor.GetExecuteData(reportResource, type);

            // The status is set before the data is serialised, so a failure in serialising leaves
            // it set to OK and falls to the error handler.
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(executeData);
        }

        /// <summary>
        /// Execute a report at the provided folder path.
        /// </summary>
        [ActionName("ReportsExecuteHandler_Batch")]
        [HttpPost]
        public ReportExecuteResource ExecuteReport(Api.Api api, string type, ReportsResource reportResource)
        {
            //Now that we have a session, let's use the accessor.
            ReportsAccessor Accessor = new ReportsAccessor(api);

            //Execute the data
            ReportExecuteResource executeData = Accessor.GetExecuteData(reportResource, type);

            // This batch overload takes an already built Api instead of a session id and returns
            // the raw resource for the caller to combine.
            RESTResponse.IndicateOk();
            return executeData;
        }

        /// <summary>
        /// Retrieves the folder structure of reports and folders that the user (and role) is allowed to see.
        /// </summary>
        [ActionName("ReportsListHandler")]
        [HttpGet]
        public ActionResult ListReports(string sid)
        {
            //Create the accessor
            ReportsAccessor Accessor = new ReportsAccessor(sid);

            //Get the report tree
            ReportTree reportTree = Accessor.GetReportTree();

            // The tree holds only the folders and reports the session's user and role may see.
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(reportTree);
        }

             /// <summary>
        /// Retrieves the folder structure of reports and folders that the user (and role) is allowed to see.
        /// </summary>
        [ActionName("ReportsListHandler_Batch")]
        [HttpGet]
        public ReportTree ListReports(Api.Api api)
        {
            //Create the accessor
            ReportsAccessor Accessor = new ReportsAccessor(api);

            //Get the report tree
            ReportTree reportTree = Accessor.GetReportTree();

            // Batch form of the list call; the caller serialises the tree along with the other
            // batch results.
            RESTResponse.IndicateOk();
            return reportTree;
        }

    }

    /// <summary>
    /// A container class to submit resources to the report controller.
    /// </summary>
    public class ReportsResource : Accessors.IClientResource
    {
        public string Id { get; set; }
        public string ReportPath { get; set; }
        /// <summary>
        /// Defaults to true, so a client that leaves the property out still gets delete on load.
        /// </summary>
        public bool DeleteOnLoad
        {
            get;
            set;
        } = true;
        public ExecuteDataType DataType { get; set; }
        public SortResource[] Sorts { get; set; }
        public FilterResource[] Filters { get; set; }
    }
    public class SortResource
    {
        public string EntityName { get; set; }
        public string ColumnName { get; set; }
        public bool AscendingFlag { get; set; }
    }
    public class FilterResource
    {
        public string EntityName { get; set; }
        public string DataType { get; set; }
        public string ColumnName { get; set; }
        public string[] Values { get; set; }
        /// <summary>
        /// Operator is a bare integer whose codes are decided by the code that reads it.
        /// </summary>
        public int Operator { get; set; }
        public string FilterText { get; set; }
    }


    /// <summary>
    /// A container class returning the results of executing the report to the REST clients.
    /// </summary>
    public class ReportExecuteResource
    {
        public string ReportPath { get; set; }
        public string ExportType { get; set; }
        public string DataType { get; set; }
        public string ExecuteData { get; set; }
        public bool IsError { get; set; }
        public string[] ErrorList { get; set; }
        /// <summary>
        /// Serialises this whole object, the error fields included, with the shared Json helper.
        /// </summary>
        public string GetJsonString()
        {
            return Api.Common.Json.Serialize(this);
        }
    }
}
