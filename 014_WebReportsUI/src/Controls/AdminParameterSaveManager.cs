/*
 * Applies parameter edits sent from the admin client to the setup data and saves them. SaveData
 * walks each parcel and finds or creates the matching Parameter. When a data source is set, it
 * checks the dropdown fields against the columns of the chosen database object. It then copies the
 * parcel values onto the parameter and saves the admin data once after the loop. DeleteData
 * removes one parameter by id and saves. AdminParameterParcel and AdminParameterParcelList carry
 * the client's values.
 */
using System;
using System.Collections.Generic;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using System.Linq;
using System.Data.SQLite;
using Constants = WebReports.Api.Common.Constants;

namespace WebReports.UI.Controls
{
    public class AdminParameterSaveManager
    {
        #region Variable

        private PageInfo pageInfo;

        #endregion Variable

        #region Constructor

        public AdminParameterSaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        #endregion Constructor

        #region Save Data

        public void SaveData(AdminParameterParcelList parameterList)
        {
            ParameterCollection parameters = pageInfo.SetupData.Parameters;
            // parcels has to be non-null. An empty list changes no parameter but still saves.
            foreach (AdminParameterParcel parcel in parameterList.parcels)
            {
                //
                // Retrieve the parameter or add a new one
                //
                WebReports.Api.Common.Parameter parameter = parameters.GetParameter(parcel.OrigName);
                // The lookup tries the pre-edit name first, so a renamed parameter is updated in
                // place. For example, OrigName "Region" with Name "Area" finds Region, and its Id
                // becomes "Area" below. When neither name is found, a new parameter is added.
                if (parameter == null)
                {
                    parameter = parameters.GetParameter(parcel.Name);
                }
                if (parameter == null)
                {
                    parameter = new WebReports.Api.Common.Parameter { Id = parcel.Name };
                    parameters.Add(parameter);
                }
                
                // -1 means no dropdown data source, which skips the column checks.
                if (parcel.FilterDataSourceId != -1)
                {
                    DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, parcel.FilterDataSourceId, parcel.FilterObjectType);
                    
                    // An existing entity with this database name is reused and its fields are
                    // overwritten. Otherwise a temporary entity is created only to look up
                    // columns.
                    WebReports.Api.Reports.Entity entity = pageInfo.SetupData.Entities.GetEntity(parcel.FilterDbName, false, true);
                    bool added = false;
                    if (entity == null)
                    {
                        entity = pageInfo.SetupData.Entities.NewEntity(parcel.FilterDbName);
                        added = true;
                    }
                    
                    entity.DataSourceId = parcel.FilterDataSourceId;
                    entity.DbName = entity.FilterDbName = parcel.FilterDbName;
                    entity.SqlStmt = entity.FilterSqlStmt = parcel.FilterSqlText;
                    entity.FilterSchema = parcel.FilterSchema;
                    entity.ObjectType = entity.FilterObjectType = parcel.FilterObjectType;

                    // Column names come from the data object for this source and object type,
                    // using the entity just configured.
                    var entityColumnNames = dataObject.GetEntityColumnNames(entity.Name,false);
                    
                    // The temporary entity is removed before the checks, so it is gone whether or
                    // not a check throws.
                    if (added)
                    {
                        pageInfo.SetupData.Entities.Remove(entity);
                    }

                    // Both the value field and the display field must be columns of the object. A
                    // throw here stops the loop before SaveAdminData runs.
                    if (!entityColumnNames.Contains(parcel.ValueField))
                    {
                        throw WrUserMessage.GetMessage(
                            "AdminParameterValueFieldNotFound", WrUserMessageType.Warning, null
                        );
                    }
                    
                    if (!entityColumnNames.Contains(parcel.DisplayValueField))
                    {
                        throw WrUserMessage.GetMessage(
                            "AdminParameterDisplayValueFieldNotFound", WrUserMessageType.Warning, null
                        );
                    }
                    
                }
                
                // Every field is overwritten from the parcel, including Id, which completes a
                // rename.
                parameter.Id = parcel.Name;
                parameter.DataTypeStr = parcel.Type;
                parameter.IsHidden = parcel.IsHidden;
                parameter.PromptText = parcel.PromptText;
                parameter.Value = parcel.Value;
                parameter.DropdownDbName = parcel.FilterDbName;
                parameter.DropdownDataSourceId = parcel.FilterDataSourceId;
                parameter.DropdownSchemaName = parcel.FilterSchema;
                parameter.DropdownSqlStmt = parcel.FilterSqlText;
                parameter.DropdownObjectType = parcel.FilterObjectType;
                parameter.DropdownValueField = parcel.ValueField;
                parameter.DropdownDisplayValueField = parcel.DisplayValueField;
                parameter.DisplayDataTypeStr = parcel.DisplayType;
                parameter.StoredProcParams = parcel.StoredProcParams;
            }
            // One save covers all parcels.
            pageInfo.SetupData.SaveAdminData();
        }

        /// <summary>
        /// An unknown id throws a "Delete error" message instead of returning quietly, and nothing
        /// is saved in that case.
        /// </summary>
        public void DeleteData(string parameterId)
        {
            ParameterCollection parameters = pageInfo.SetupData.Parameters;
            
            WebReports.Api.Common.Parameter parameter = parameters.GetParameter(parameterId);
            
            if (parameter != null)
            {
                parameters.Remove(parameter);
                pageInfo.SetupData.SaveAdminData();
            }
            else
            {
                throw new WrUserMessage("Delete error", WrUserMessageType.Error, null);
            }
        }
        
        #endregion
    }

    public class AdminParameterParcel
    {
        public string Name;
        public string Type;
        public string Value;
        public bool IsHidden;
        public string PromptText;
        /// <summary>
        /// -1 when no dropdown data source is chosen.
        /// </summary>
        public int FilterDataSourceId;
        public string FilterDbName;
        public string FilterObjectType;
        public string FilterSchema;
        public string FilterSqlText;
        public string ValueField;
        public string DisplayValueField;
        public string DisplayType;
        public string StoredProcParams;
        /// <summary>
        /// Name of the parameter before this edit; SaveData uses it to find the parameter when the
        /// name has changed.
        /// </summary>
        public string OrigName;
    }

    public class AdminParameterParcelList
    {
        public List<AdminParameterParcel> parcels;
    }
}
