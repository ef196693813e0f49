/*
 * Converts a top-N filter between client strings and the API's ExpressViewTopNFilter. FilterField
 * passes through Utilities.ConvertAliasToId on Save and ConvertIdToAlias on Load. Direction is a
 * string on the client and an ExpressViewTopNFilterDirection on the API side. N, AggType and the
 * per-group list are copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Client
{
    public class ClientExpressViewTopNFilter
    {
        public List<string> ForEachGroups = new List<string>();
        public string Direction;
        public int N;
        public string AggType;
        public string FilterField;

        public void Save(PageInfo pageInfo, ExpressViewTopNFilter topN)
        {
            topN.FilterField = Utilities.ConvertAliasToId(pageInfo, this.FilterField);
            // Parsing ignores case, so a Direction that differs from a member name only in letter
            // case still converts. An unknown name throws ArgumentException.
            topN.Direction = (ExpressViewTopNFilterDirection)Enum.Parse(typeof(ExpressViewTopNFilterDirection), this.Direction, true);
            topN.N = this.N;
            topN.AggType = AggType;
            // Entries equal to String.Empty are skipped and the rest are added to
            // topN.ForEachGroups in order. For example, ["A", "", "B"] adds "A" and "B".
            for (int i = 0; i < ForEachGroups.Count(); i++)
            {
                if (ForEachGroups[i] != String.Empty)
                {
                    topN.ForEachGroups.Add(ForEachGroups[i]);
                }
            }
        }

        public static ClientExpressViewTopNFilter Load(PageInfo pageInfo, ExpressViewTopNFilter topN)
        {
            ClientExpressViewTopNFilter clientTopN = new ClientExpressViewTopNFilter();
            // Direction is stored as the enum member name, which Save parses back. Every
            // ForEachGroups entry is copied with no filtering.
            clientTopN.FilterField = Utilities.ConvertIdToAlias(pageInfo, topN.FilterField);
            clientTopN.Direction = topN.Direction.ToString();
            clientTopN.N = topN.N;
            clientTopN.AggType = topN.AggType;
            for (int i = 0; i < topN.ForEachGroups.Count; i++)
            {
                clientTopN.ForEachGroups.Add(topN.ForEachGroups[i]);
            }
            return clientTopN;
        }
    }
}
