/*
 * Request body for batch email delivery of a schedule: a nullable attach flag, To and Cc address
 * arrays, and three strings for the batch email entity category, entity and field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using WebReports.Api.Scheduler;

namespace WebReports.Rest.Schedules
{
    public class ScheduleBatchInfo
    {
        public bool? AttachReportToEmail { get; set; }
        public string[] ToAddresses { get; set; }

        public string[] CcAddresses { get; set; }

        public string BatchEmailEntityCategory { get; set; }

        public string BatchEmailEntity { get; set; }

        public string BatchEmailField { get; set; }
    }
}
