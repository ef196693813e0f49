/*
 * Static web-service entry points that register a new entity over a named data source and set a
 * column alias on an existing entity. Each call resolves its Api object from apiId through
 * WsApi.GetApiObject, edits the entity model and calls api.SaveData only after every earlier step
 * has succeeded. Any exception is handed to WsApi.ThrowException. Add and Add2 forward to Add3,
 * passing null for the object id and schema they do not take.
 */
using System;
using WebReports.Api;
using WebReports.Api.Reports;
using wrApi = WebReports.Api.Api;

namespace WebServiceApi
{
    /// <summary>
    /// Entity Elements Object wrapper for WebService API
    /// </summary>
    public class WsEntity
    {
        #region Create Entity methods

        /// <summary>
        /// Shortest overload: both objectId and schemaName reach Add3 as null.
        /// </summary>
        public static bool Add(string apiId, string dataSourceName, int objectType, string objectName,
                                string mnemonicName, string keyName, string categoryName, string sqlStmt,
                                string parameterIds, string tenants)
        {
            return WsEntity.Add3(apiId, dataSourceName, objectType, objectName, null, null, mnemonicName, keyName, categoryName, sqlStmt, parameterIds, tenants);
        }

        /// <summary>
        /// Same as Add but with an explicit objectId; schemaName still reaches Add3 as null.
        /// </summary>
        public static bool Add2(string apiId, string dataSourceName, int objectType, string objectName, string objectId,
                                string mnemonicName, string keyName, string categoryName, string sqlStmt,
                                string parameterIds, string tenants)
        {
            return WsEntity.Add3(apiId, dataSourceName, objectType, objectName, objectId, null, mnemonicName, keyName, categoryName, sqlStmt, parameterIds, tenants);
        }


        /// <summary>
        /// Builds one entity in a fixed order: it checks the data source, maps objectType to a type
        /// string, and fills in the names and SQL. It then adds comma-separated key columns, the
        /// prompt parameters that exist, and the tenant/parameter pairs before saving. The mnemonic
        /// passed to NewEntity is the entity's handle, while objectName becomes DbName.
        /// </summary>
        public static bool Add3(string apiId, string dataSourceName, int objectType, string objectName, string objectId, string schemaName,
                                string mnemonicName, string keyName, string categoryName, string sqlStmt,
                                string parameterIds, string tenants)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);

                WebReports.Api.Data.DataSource dataSource = api.DataSources.GetDataSource(dataSourceName);
                // An unknown data source name stops the call before NewEntity is reached.
                if (dataSource == null)
                    throw new Exception("WdEntity.Add: Error retrieving dataSourceName: " + dataSourceName);
              
                // get the entity object manager
                WebReports.Api.Reports.EntityObjectManager oEntityManager = api.Entities;

                // create the entity object
                Entity oEntity = oEntityManager.NewEntity(mnemonicName);

                // set data source and object type
                oEntity.DataSourceId = dataSource.Id;
                // Codes 0 to 6 and 8 map to type strings. The value 7, negative values and
                // anything above 8 fall to default and throw, so nothing is saved.
                switch (objectType)
                {
                    case 0:
                        oEntity.ObjectType = "table"; break;    // DATA_TYPE_TABLE
                    case 1:
                        oEntity.ObjectType = "view"; break;     // DATA_TYPE_VIEW
                    case 2:
                        oEntity.ObjectType = "function"; break; // DATA_TYPE_FUNCTION
                    case 3:
                        oEntity.ObjectType = "procedure"; break;    // DATA_TYPE_PROCEDURE
                    case 4:
                        oEntity.ObjectType = "sql"; break;      // DATA_TYPE_SQL
                    case 5:
                        oEntity.ObjectType = "websvc"; break;   // DATA_TYPE_WEBSERVICE
                    case 6:
                        oEntity.ObjectType = "assembly"; break; // DATA_TYPE_ASSEMBLY
                    case 8:
                        oEntity.ObjectType = "mdx"; break;      // DATA_TYPE_MDX
                    default:
                        throw new Exception("WdEntity.Add: Invalid objectType: " + objectType);
                }

                // set object name and SQL statement
                oEntity.Id=objectId;
                oEntity.DbName = objectName;
                oEntity.Schema = schemaName;
                oEntity.Category = categoryName;
                oEntity.SqlStmt = sqlStmt;

                // set key column names
                string[] keyNames = keyName.Split(',');
                // Split is called without a null check, so keyName must be non-null. Each
                // comma-separated name is trimmed and added as a key column under this entity's
                // Name; for example, "OrderId, LineNo" adds OrderId and LineNo.
                foreach (string key_name in keyNames)
                    oEntity.KeyColumns.Add(oEntity.Name, key_name.Trim());

                // set prompt-type parameters, if any
                if (!String.IsNullOrEmpty(parameterIds))
                {
                    string[] parameter_ids = parameterIds.Split(',');
                    for (int i = 0; i < parameter_ids.Length; i++)
                    {
                        parameter_ids[i] = parameter_ids[i].Trim();
                        // Ids that do not resolve to an existing parameter are skipped silently,
                        // so a misspelled id does not fail the call.
                        WebReports.Api.Common.Parameter parameter = api.Parameters.GetParameter(parameter_ids[i], true);
                        if (parameter != null)
                            // add parameter id to entity
                            oEntity.Parameters.Add(parameter_ids[i].Trim());
                    }
                }

                // set tenant-type parameters, if any
                if (!String.IsNullOrEmpty(tenants))
                {
                    string[] tenant_ids = tenants.Split(',');
                    // tenants is read as alternating tenant id and parameter id, stepping by 2, so
                    // "t1,P1,t2,P2" yields the pairs (t1,P1) and (t2,P2). An odd count makes
                    // tenant_ids[i + 1] run past the end and throw, which lands in the catch
                    // below.
                    for (int i = 0; i < tenant_ids.Length; i += 2)
                    {
                        string tenant_id = tenant_ids[i].Trim();
                        string parameter_id = tenant_ids[i + 1].Trim();
                        WebReports.Api.Common.Parameter parameter = api.Parameters.GetParameter(parameter_id, true);
                        // A pair whose parameter id is unknown is skipped, the same way unknown
                        // prompt parameters are.
                        if (parameter != null)
                            // add tenant id & parameter id to entity
                            oEntity.Tenants.Add(oEntity.Name, tenant_id.Trim(),parameter_id.Trim());
                    }
                }  
             
                // save the entity
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                // false is returned only if WsApi.ThrowException comes back without throwing.
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// Looks up the entity by objectName, sets the alias for one column and saves. A missing
        /// entity throws before anything is changed.
        /// </summary>
        public static bool SetColumnAlias(string apiId, string objectName, string columnName, string alias)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                Entity entity = api.Entities.GetEntity(objectName, true, true);
                if (entity == null)
                    throw new Exception("WsEntity.SetColumnAlias: Error retrieving objectName: " + objectName);

                // set the column alias
                entity.ColumnMetadatas.SetColumnAlias(columnName,alias);

                // save the api
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }
        #endregion
    }
}
