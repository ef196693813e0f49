/*
 * Copies report joins between the API ReportJoinCollection and a client-side list of
 * ClientReportJoin, one join per element and in order. Save clears the target collection first, so
 * it replaces the joins rather than merging them; an empty client list leaves the target empty.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
    public class ClientReportJoinCollection : List<ClientReportJoin>
    {
        public void Save(PageInfo pageInfo, ReportJoinCollection joinCollection)
        {
            joinCollection.Clear();
            foreach (var clientReportJoin in this)
            {
                var join = new Join();
                clientReportJoin.Save(join);
                joinCollection.Add(join);
            }
        }

        public static ClientReportJoinCollection Load(ReportJoinCollection joinCollection)
        {
            var clientJoinCollection = new ClientReportJoinCollection();
            foreach (var join in joinCollection)
            {
                clientJoinCollection.Add(ClientReportJoin.Load(join));
            }
            return clientJoinCollection;
        }
    }
}
