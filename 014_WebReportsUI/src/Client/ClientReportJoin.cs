using System;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
    /// <summary>
    /// Client form of a join between two entities.
    /// </summary>
    public class ClientReportJoin
    {
        public string EntityFromName;		// Identifies entity start point of the join
        public string EntityToName;             // Identifies entity end point of the join
        public string DbFromName;		// Physical name of database owning parent entity of the join
        public string DbToName;                 // Physical name of database owning child entity of the join
        public JoinType Type;               // Identifies the join type (INEXCLUSIVE, INCLUSIVE)
        public int Weight;                  // Weighted relevance placed on the parent pointing to the child
        public string Category = "";     // Enables one to categorically classify joins
        public ClientReportJoinColumn[] JoinColumns;	// Column tuples used in the join
    
        /// <summary>
        /// Only the entity names, type, weight and category are written back. The database names
        /// and join columns are sent to the client but not saved from it.
        /// </summary>
        public void Save(Join join)
        {
            join.EntityFromName = this.EntityFromName;
            join.EntityToName = this.EntityToName;
            join.Type = this.Type;
            join.Weight = this.Weight;
            join.Category = this.Category;
        }

        public static ClientReportJoin Load(Join join)
        {
            ClientReportJoin clientJoin = new ClientReportJoin();
            clientJoin.EntityFromName = join.EntityFromName;
            clientJoin.EntityToName = join.EntityToName;
            clientJoin.DbFromName = join.DbFromName;
            clientJoin.DbToName = join.DbToName;
            clientJoin.Type = join.Type;
            clientJoin.Weight = join.Weight;
            clientJoin.Category = join.Category;
            // join.JoinColumns must be non-null. The array is sized to its Count, so an empty join
            // gives an empty array, not null.
            clientJoin.JoinColumns = new ClientReportJoinColumn[join.JoinColumns.Count];
            for (int i = 0; i < join.JoinColumns.Count; i++)
            {
                clientJoin.JoinColumns[i] = ClientReportJoinColumn.Load(join.JoinColumns[i]);
            }
            return clientJoin;
        }
    }
}
