/*
 * Maps data source definitions between the REST shape and the Api's DataSources collection. Create
 * rejects a duplicate name, fills a new DataSource through Save and adds it to the collection. Get
 * and delete look items up by integer id. Save is shared by create and update: a complete update
 * overwrites every field, while a partial one changes only non-blank fields. The private enum is
 * the vocabulary clients use for database types, translated to and from the lowercase codes the
 * Api stores.
 */
using System;
using System.Collections.Generic;
using WebReports.Api;
using WebReports.Api.Data;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class DataSourceAccessor : PrimaryResourceCollectionAccessor<DataSource, IList<DataSourceListItemResource>, DataSourceResource>
    {
        /// <summary>
        /// Client-facing names, matched case-insensitively on input and written back with exactly
        /// these spellings.
        /// </summary>
        private enum DataSourceType
        {
            MsSql,
            MySql,
            ODBC,
            Postgres,
            Oracle,
            DB2,
            Informix,
            Assembly,
            WebService,
            File,
            MsOlap
        }

        protected override DataSource CreateApiResource(Api.Api apiBase, DataSourceResource clientResource, bool isAuthorized)
        {
            // Name uniqueness is checked against the existing collection before anything is built.
            var existingItem = apiBase.DataSources.GetDataSource(clientResource.Name);
            if (existingItem != null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict);
            }

            var apiResource = new DataSource();

            // With isComplete false, blank request fields leave the new DataSource's defaults in
            // place.
            Save(clientResource, apiResource, false, isAuthorized);

            apiBase.DataSources.Add(apiResource);

            return apiResource;
        }

        protected override DataSource GetApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            int numId;
            // Ids must be numeric, so "abc" raises InvalidResourceId. For a numeric id, whatever
            // GetItem returns is passed through, and DeleteApiResource treats null as not found.
            if(!int.TryParse(id, out numId))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidResourceId);
            }
            return apiBase.DataSources.GetItem(numId);
        }

        protected override bool DeleteApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            var existing = GetApiResource(apiBase, id, isAuthorized);
            if(existing == null)
            {
                // A missing item is reported as false rather than as an error.
                return false;
            }

            apiBase.DataSources.Remove(existing);
            return true;
        }

        protected override void SaveApiResource(DataSourceResource clientResource, DataSource apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        private void Save(DataSourceResource clientResource, DataSource apiResource, bool isComplete, bool isAuthorized)
        {
            // Rule for every field: with isComplete, the value is written even if it is null or
            // blank. Otherwise only non-blank values replace the current one.
            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Name))
            {
                apiResource.Name = clientResource.Name;
            }

            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Connection))
            {
                apiResource.DataConnStr = clientResource.Connection;
            }

            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Schema))
            {
                apiResource.Schema = clientResource.Schema;
            }

            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.DbType))
            {
                // A null DbType on a complete update defaults to MsSql. Enum.Parse ignores case,
                // so "MYSQL" becomes "mysql". A blank but non-null value on a complete update, or
                // an unknown name, makes Enum.Parse throw. A numeric string such as "3" parses to
                // the member with that value, which is Postgres.
                DataSourceType dbType = clientResource.DbType == null ? DataSourceType.MsSql : (DataSourceType)Enum.Parse(typeof(DataSourceType), clientResource.DbType, ignoreCase:true);

                switch(dbType)
                {
                    case DataSourceType.MsSql:
                        apiResource.DbType = "mssql";
                        break;
                    case DataSourceType.MySql:
                        apiResource.DbType = "mysql";
                        break;
                    case DataSourceType.ODBC:
                        apiResource.DbType = "odbc";
                        break;
                    case DataSourceType.Postgres:
                        apiResource.DbType = "postgres";
                        break;
                    case DataSourceType.Oracle:
                        apiResource.DbType = "oracle";
                        break;
                    case DataSourceType.DB2:
                        apiResource.DbType = "db2";
                        break;
                    case DataSourceType.Informix:
                        apiResource.DbType = "informix";
                        break;
                    case DataSourceType.Assembly:
                        apiResource.DbType = "assembly";
                        break;
                    // WebService is the one name whose stored code differs from it: "websvc".
                    case DataSourceType.WebService:
                        apiResource.DbType = "websvc";
                        break;
                    case DataSourceType.File:
                        apiResource.DbType = "file";
                        break;
                    case DataSourceType.MsOlap:
                        apiResource.DbType = "msolap";
                        break;
                }
            }
        }

        protected override IList<DataSourceListItemResource> CreateClientListResources(Api.Api apiBase,
            bool isAuthorized, Func<DataSource, bool, bool> shouldInclude)
        {
            List <DataSourceListItemResource> rtnValue = new List<DataSourceListItemResource>();
            foreach (var ds in apiBase.DataSources)
            {
                // A null filter includes every data source.
                if (shouldInclude != null && !shouldInclude(ds, isAuthorized))
                {
                    continue;
                }
                // List items carry only Id and Name.
                rtnValue.Add(new DataSourceListItemResource() { Id = ds.Id.ToString(), Name =  ds.Name });
            }
            return rtnValue;
        }

        protected override DataSourceResource CreateClientResource(DataSource apiResource, bool isAuthorized)
        {
            DataSourceResource resource = new DataSourceResource();
            resource.Id = apiResource.Id.ToString();
            resource.Name = apiResource.Name;
            resource.Connection = apiResource.DataConnStr;
            resource.Schema = apiResource.Schema;
            
            // Reverse mapping of the stored codes; any unrecognised or null code is reported as
            // MsSql.
            switch (apiResource.DbType)
            {
                case "mssql":
                    resource.DbType = DataSourceType.MsSql.ToString();
                    break;
                case "oracle":
                    resource.DbType = DataSourceType.Oracle.ToString();
                    break;
                case "websvc":
                    resource.DbType = DataSourceType.WebService.ToString();
                    break;
                case "assembly":
                    resource.DbType = DataSourceType.Assembly.ToString();
                    break;
                case "mysql":
                    resource.DbType = DataSourceType.MySql.ToString();
                    break;
                case "odbc":
                    resource.DbType = DataSourceType.ODBC.ToString();
                    break;
                case "file":
                    resource.DbType = DataSourceType.File.ToString();
                    break;
                case "postgres":
                    resource.DbType = DataSourceType.Postgres.ToString();
                    break;
                case "db2":
                    resource.DbType = DataSourceType.DB2.ToString();
                    break;
                case "informix":
                    resource.DbType = DataSourceType.Informix.ToString();
                    break;
                case "msolap":
                    resource.DbType = DataSourceType.MsOlap.ToString();
                    break;
                default:
                    resource.DbType = DataSourceType.MsSql.ToString();
                    break;
            }

            return resource;
        }
    }
}
