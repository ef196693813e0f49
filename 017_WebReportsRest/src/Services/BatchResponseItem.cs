/*
 * Pairs a call's HTTP status code, kept as a string, with whatever object that call returned.
 */
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class BatchResponseItem
    {
        public BatchResponseItem()
        {
        }

        /// <summary>
        /// Example: rc 500 is stored as "500".
        /// </summary>
        public BatchResponseItem(int rc, object response)
        {
            ReturnCode = rc.ToString();
            ResponseContent = response;
        }

        public string ReturnCode { get; set; }
        public object ResponseContent { get; set; }
        
    }
}
