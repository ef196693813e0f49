/*
 * Applies admin edits to the page's data source collection and saves them. SaveData walks the
 * submitted parcels, matching each one to an existing source by its original name or creating a
 * new source. It then saves the setup data once and returns JSON that pairs each parcel's position
 * with the resulting source Id. GetObjectInfo counts the entities bound to a named source.
 * DeleteData removes a source along with its dependent entities, joins and events, and reports
 * what was removed in a DataSourceDeleteList. All three read and write the SetupData held by the
 * PageInfo given to the constructor.
 */
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks.Data;
using System.Collections.Generic;

namespace WebReports.UI.Controls
{
    public class AdminDataSourceSaveManager
    {
        private PageInfo pageInfo;

        public AdminDataSourceSaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        /// <summary>
        /// Pairs a parcel's zero-based position in the submitted list with the Id of the data
        /// source it ended up in; a list of these is what SaveData serializes.
        /// </summary>
        public class NewSourceInfo
        {
            public int ParcelId;

            public int SourceId;

            public NewSourceInfo(int parcelId, int sourceId)
            {
                this.ParcelId = parcelId;
                this.SourceId = sourceId;
            }
        }

        public string SaveData(AdminSourceParcelList sources)
        {
            List<NewSourceInfo> newSourceInfos = new List<NewSourceInfo>();
            DataSourceCollection dataSourceCollection = pageInfo.SetupData.DataSources;
            int parcelIdx = 0;
            // Parcels are handled in list order, so parcelIdx equals each parcel's index; for
            // example, the third parcel gets ParcelId 2.
            foreach(AdminSourceParcel parcel in sources.parcels) {
                // The lookup uses OrigName, the name before editing, so a renamed source is found
                // and updated in place instead of being added again.
                DataSource dataSource = dataSourceCollection.GetDataSource(parcel.OrigName);
                if(dataSource != null) {
                    dataSource.Name = parcel.Name;
                    dataSource.DbType = parcel.Type;
                    dataSource.OdbcDelim = parcel.OdbcDelimiter;
                    dataSource.DataConnStr = parcel.Conn;
                    dataSource.Schema = parcel.SchemaName; 
                } else {
                    dataSource = new DataSource();
                    dataSource.Name = parcel.Name;
                    dataSource.DbType = parcel.Type;
                    dataSource.OdbcDelim = parcel.OdbcDelimiter;
                    dataSource.DataConnStr = parcel.Conn;
                    dataSource.Schema = parcel.SchemaName; 
                    dataSourceCollection.Add(dataSource);
                }
                // One entry is added per parcel, whether it updated an existing source or created
                // a new one.
                newSourceInfos.Add(new NewSourceInfo(parcelIdx++, dataSource.Id));
            }
            // Saving happens once, after every parcel has been applied.
            pageInfo.SetupData.SaveAdminData();
            return Json.Serialize(newSourceInfos);
        }

        /// <summary>
        /// Counts the entities whose DataSourceId matches the Id of the source found by name; for
        /// example, three entities on that source give 3.
        /// </summary>
        public int GetObjectInfo(string sourceName) {
            int objectCount = 0;
            EntityCollection entityCollection = this.pageInfo.SetupData.Entities;
            int dataSourceId = this.pageInfo.SetupData.DataSources.GetDataSource(sourceName).Id;
            foreach(Entity entity in entityCollection) {
                if(entity.DataSourceId == dataSourceId) {
                    objectCount++;
                }
            }
            return objectCount;
        }

        /// <summary>
        /// Removes the named source and everything tied to its Id, recording the names and Ids of
        /// what was removed. The Id is kept before Remove because the later
        /// RemoveAllForDataSourceId calls need it. When no source has that name, WrUserMessage is
        /// thrown and nothing is saved.
        /// </summary>
        public DataSourceDeleteList DeleteData(string sourceName)
        {
            DataSourceDeleteList deleteList = new DataSourceDeleteList();
            DataSourceCollection dataSourceCollection = pageInfo.SetupData.DataSources;
            DataSource deletedSource = dataSourceCollection.GetDataSource(sourceName);
            if(deletedSource != null) {
                deleteList.DataSourceName = deletedSource.Name;
                int deletedId = deletedSource.Id;
                dataSourceCollection.Remove(deletedSource);
                EntityCollection entityCollection = this.pageInfo.SetupData.Entities;
                JoinCollection joinCollection = this.pageInfo.SetupData.Joins;
                ServerEventCollection serverEventCollection = pageInfo.SetupData.ServerEvents;
                ActionEventCollection actionEventCollection = pageInfo.SetupData.ActionEvents;
                // EntityNames and JoinNames are filled through the lists passed into this call,
                // not through a return value.
                pageInfo.SetupData.Entities.RemoveAllForDataSourceId(deletedId, deleteList.EntityNames, deleteList.JoinNames);
                deleteList.ActionEventIds.AddRange(pageInfo.SetupData.ActionEvents.RemoveAllForDataSourceId(deletedId));
                deleteList.ServerEventIds.AddRange(pageInfo.SetupData.ServerEvents.RemoveAllForDataSourceId(deletedId));
                pageInfo.SetupData.SaveAdminData();
            } else {
                throw new WrUserMessage("Delete error", WrUserMessageType.Standard, null);
            }
            return deleteList;
        }

    }

    public class AdminSourceParcelList
    {
        public List<AdminSourceParcel> parcels;
    }

    /// <summary>
    /// Reports what DeleteData removed. The constructor creates every list, so the removal calls
    /// can append to them straight away.
    /// </summary>
    public class DataSourceDeleteList
    {
        public List<string> EntityNames;
        public List<string> JoinNames;
        public List<int> ServerEventIds;
        public List<int> ActionEventIds;
        public string DataSourceName;

        public DataSourceDeleteList() {
            this.EntityNames = new List<string>();
            this.JoinNames = new List<string>();
            this.ServerEventIds = new List<int>();
            this.ActionEventIds = new List<int>();
        }
    }
}
