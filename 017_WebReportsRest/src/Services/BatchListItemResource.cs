/*
 * Minimal list entry for a batch, carrying only its id.
 */
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class BatchListItemResource : IClientResource
    {
        public string Id { get; set; }
    }
}
