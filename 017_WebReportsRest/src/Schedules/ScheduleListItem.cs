/*
 * Summary row for one schedule in a listing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NodaTime;

namespace WebReports.Rest.Schedules
{
    public class ScheduleListItem
    {
        public string Id { get; set; }

        public string ScheduleName { get; set; }

        public string Type { get; set; }

        public string ReportName { get; set; }

        /// <summary>
        /// Both execution dates are carried as preformatted strings, so no date parsing or time
        /// zone conversion happens in this class.
        /// </summary>
        public string LastExecDate { get; set; }

        public string NextExecDate { get; set; }

        /// <summary>
        /// StringEnumConverter writes Status and JobType as enum names, so renaming an enum member
        /// changes the JSON that clients see.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public WebReports.Api.Scheduler.JobStatus Status { get; set; }

        public int RunCount { get; set; }

        public string UserId { get; set; }

        public string CompanyId { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ScheduleApiJobType JobType { get; set; }
    }
}
