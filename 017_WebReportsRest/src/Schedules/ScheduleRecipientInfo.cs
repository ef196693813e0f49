/*
 * Email delivery settings for schedule results. Nullable flags can be left unset by a request, and
 * To, Cc, Bcc and Reply-To addresses are separate string arrays, followed by subject and body
 * text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using WebReports.Api.Scheduler;

namespace WebReports.Rest.Schedules
{
    public class ScheduleRecipientInfo
    {
        public bool? EmailResults { get; set; }

        public bool? AttachOutputToEmail { get; set; }

        public string[] ToAddresses { get; set; }

        public string[] CcAddresses { get; set; }

        public string[] BccAddresses { get; set; }

        public string[] ReplyToAddresses { get; set; }

        public string EmailSubject { get; set; }

        public string EmailBody { get; set; }
    }
}
