/*
 * Applies join edits and deletions to the joins held in the page's setup data, then saves the
 * admin data. AdminJoinParcel carries one edited join from the client, and AdminJoinParcelList
 * wraps the set sent by a save request.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;

using Newtonsoft.Json;

using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public class AdminJoinSaveManager
    {
        #region Private instance variables

        private PageInfo pageInfo;

        #endregion

        #region Constructor

        public AdminJoinSaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        #endregion

        #region Public methods

        public void SaveData(
            AdminJoinParcelList joinParcels)
        {
            JoinCollection joins = pageInfo.SetupData.Joins;

            // A null parcels list makes this foreach throw a NullReferenceException before
            // anything is saved.
            foreach (AdminJoinParcel retVal in joinParcels.parcels)
            {
                bool doAdd = false;

                // Lookup uses the original from and to names, so a join whose entity names were
                // changed in the editor still updates the existing record rather than creating a
                // second one.
                Join join = joins.GetItem(retVal.OrigFromName, retVal.OrigToName);

                if (join == null)
                {
                    doAdd = true;

                    join = new Join();
                }

                join.EntityFromName = retVal.EntityFromName;
                join.EntityToName = retVal.EntityToName;
                join.JoinColumns.DelimitedString = retVal.ColumnString;
                join.Type = retVal.JoinType;
                join.RelationType = retVal.RelationType;
                join.Weight = retVal.Weight;

                if (doAdd)
                {
                    // Only joins not found by their original names are added; matched joins were
                    // already updated in place.
                    joins.Add(join);
                }
            }

            // Saved once, after every parcel is applied.
            pageInfo.SetupData.SaveAdminData();
        }

        /// <summary>
        /// Counts the entities whose DataSourceId matches the id of the named data source; with
        /// five entities, two of them in that source, it returns 2.
        /// </summary>
        public int GetObjectInfo(string sourceName)
        {
            int retVal = 0;
            EntityCollection entities = pageInfo.SetupData.Entities;

            int sourceId = pageInfo.SetupData.DataSources.GetDataSource(sourceName).Id;

            foreach (Entity entity in entities)
            {
                if (entity.DataSourceId == sourceId)
                {
                    retVal++;
                }
            }

            return retVal;
        }

        public void DeleteData(
            string entityFromName,
            string entityToName)
        {
            JoinCollection joins = pageInfo.SetupData.Joins;

            Join join = joins.GetItem(entityFromName, entityToName);

            if (join != null)
            {
                joins.Remove(join);

                // Saves only after a successful removal.
                pageInfo.SetupData.SaveAdminData();
            }
            else
            {
                // A missing join throws a fatal user message and leaves the setup data unchanged.
                throw new WrUserMessage("Delete error", WrUserMessageType.Fatal, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Entity names and columns hold the edited values; OrigFromName and OrigToName name the join
    /// as it was before editing and are used only to find it.
    /// </summary>
    public class AdminJoinParcel
    {
        public string EntityFromName;  
        public string EntityToName;  
        public string ColumnString;
        public JoinType JoinType; 
        public int RelationType;
        public int Weight;
        public string OrigFromName;
        public string OrigToName;
    }

    public class AdminJoinParcelList
    {
        public List<AdminJoinParcel> parcels;
    }
}
