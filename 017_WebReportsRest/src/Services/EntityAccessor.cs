/*
 * Converts between the REST EntityResource and the API Entity by overriding the create, get, save,
 * delete and list hooks of PrimaryResourceCollectionAccessor. A create checks the required fields
 * and looks for Id or Name conflicts in SetupData.Entities. It then builds the entity through
 * NewEntity and fills it with a partial Save. Save writes a scalar field when the save is complete
 * (PUT) or when the client value is not blank (PATCH). Reads expose only identity, category and
 * schema unless the caller is authorized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    using Api = WebReports.Api.Api;

    public class EntityAccessor : PrimaryResourceCollectionAccessor<Entity, IList<EntityListItemResource>, EntityResource>
    {
        #region IResourceAccess<EntityResource> members

        // Creates a new api reports entity object
        protected override Entity CreateApiResource(Api apiBase, EntityResource clientResource, bool isAuthorized)
        {
            // At least one of Id and DataName is required. When Id is empty, DataName stands in as
            // the id used for the conflict check, so Id "" with DataName "Orders" checks "Orders".
            if (String.IsNullOrEmpty(clientResource.Id) && String.IsNullOrEmpty(clientResource.DataName))
            { throw new LanvalinRestException(LanvalinRestExceptionId.MissingResourceId, "Entity POST must contain an Id or DbName"); }

            if (String.IsNullOrEmpty(clientResource.Name))
            { throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Entity POST must contain a Name"); }

            string checkId = String.IsNullOrEmpty(clientResource.Id) ? clientResource.DataName : clientResource.Id;
            if (apiBase.SetupData.Entities.GetById(checkId) != null)
            { throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict, "An Entity with the given Id '" + checkId + "' already exists."); }

            // A duplicate Name is refused as well as a duplicate Id, so both must be unique.
            if (apiBase.SetupData.Entities.GetEntity(clientResource.Name, false, true) != null)
            { throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict, "An Entity with the given Name already exists."); }

            // The conflict checks look in apiBase.SetupData.Entities, while get and delete look in
            // apiBase.Entities.
            Entity apiResource = apiBase.SetupData.Entities.NewEntity(clientResource.Id);
            apiResource.Id = clientResource.Id;

            // Called with isComplete false, so only non-blank fields are copied. Name is already
            // known to be present at this point.
            Save(clientResource, apiResource, false, isAuthorized);

            return apiResource;
        }

        // Saves (Either POST/PATCH) client to api objects
        protected override void SaveApiResource(EntityResource clientResource, Entity apiResource, bool isComplete, bool isAuthorized)
        { Save(clientResource, apiResource, isComplete, isAuthorized); }

        // Returns an Api Entity resource
        protected override Entity GetApiResource(Api api, string id, bool isAuthorized)
        {
            // Returns null when no entity has the id; the create path relies on the same null
            // result from GetById.
            return api.Entities.GetById(id);
        }

        // Deletes an api resource
        protected override bool DeleteApiResource(Api apiBase, string id, bool isAuthorized)
        {
            // Returns false instead of throwing when the entity is missing, leaving the not-found
            // handling to the caller.
            Entity apiResource = GetApiResource(apiBase, id, isAuthorized);
            if (apiResource == null)
            { return false; }

            apiBase.Entities.Remove(apiResource);
            return true;
        }
        #endregion

        /// <summary>
        /// A PUT (isComplete true) overwrites every scalar field, blanks included, and throws
        /// InvalidState when DataName, Name or DataSourceId is blank. A PATCH changes only
        /// non-blank fields, so a PATCH carrying just Name "Sales" renames the entity and leaves
        /// everything else untouched.
        /// </summary>
        private void Save(EntityResource clientResource, Entity apiResource, bool isComplete, bool isAuthorized)
        {
            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.DataName))
            {
                if ((isComplete) && String.IsNullOrWhiteSpace(clientResource.DataName))
                { throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a DataName"); }
                apiResource.DbName = clientResource.DataName;
            }

            if ((isComplete) ||
                !String.IsNullOrWhiteSpace(clientResource.CategoryName))
            {
                apiResource.Category = clientResource.CategoryName;
            }

            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.Name))
            {
                if ((isComplete) && String.IsNullOrWhiteSpace(clientResource.Name))
                { throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a Name"); }
                apiResource.Name = clientResource.Name;
            }

            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.Schema))
            {
                apiResource.Schema = clientResource.Schema;
            }

            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.SchemaAccessType))
            {
                // Enum.Parse ignores case but throws ArgumentException for an unknown name. Under
                // a PUT, a blank SchemaAccessType also reaches this call.
                apiResource.SchemaAccessType = (wrSchemaAccessType)Enum.Parse(typeof(wrSchemaAccessType), clientResource.SchemaAccessType, true);
            }

            // Parameters, key columns and tenants are appended to the existing collections and
            // never cleared, even on a PUT. A null or empty array leaves them unchanged.
            if (clientResource.Parameters != null && clientResource.Parameters.Length > 0)
            {
                foreach (var parameter in clientResource.Parameters)
                { apiResource.Parameters.Add(parameter); }
            }

            if (clientResource.KeyColumns != null && clientResource.KeyColumns.Length > 0)
            {
                // Each key column uses apiResource.Name, which the Name block above has already
                // updated. Moving this before that block would attach the old name.
                foreach (var keyColumn in clientResource.KeyColumns)
                { apiResource.KeyColumns.Add(new KeyColumn(apiResource.Name, keyColumn, JoinExpressionType.InnerJoin)); }
            }
            
            if (clientResource.TenantColumns != null && clientResource.TenantColumns.Length > 0)
            {
                foreach (var parameter in clientResource.TenantColumns)
                { apiResource.Tenants.Add(apiResource.Name, parameter.Column, parameter.Parameter); }
            }

            // The value must parse as an Int32. "12" gives 12, while "abc" throws the same
            // InvalidState as a missing value.
            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.DataSourceId))
            {
                if ((isComplete) && String.IsNullOrWhiteSpace(clientResource.DataSourceId))
                { throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a DataSourceId"); }

                int datasourceId = 0;
                if (!Int32.TryParse(clientResource.DataSourceId, out datasourceId))
                { throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a DataSourceId"); }
                apiResource.DataSourceId = datasourceId;
            }

            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.SqlStatement))
            {
                apiResource.SqlStmt = clientResource.SqlStatement;
            }
            
            if ((isComplete) || 
                !String.IsNullOrWhiteSpace(clientResource.DataType))
            {
                // A PUT without a DataType defaults the entity to "table". Otherwise the name must
                // match one of the cases exactly, since the switch is case-sensitive: "table" in
                // lowercase falls to the default and throws.
                if ((isComplete) && String.IsNullOrWhiteSpace(clientResource.DataType)) // Entities default to table
                { apiResource.ObjectType = "table"; }
                else
                {
                    switch (clientResource.DataType)
                    {
                        case "Assembly":
                            apiResource.ObjectType = "assembly";
                            break;
                        case "File":
                            apiResource.ObjectType = "xmltable";
                            break;
                        case "Function":
                            apiResource.ObjectType = "function";
                            break;
                        case "Procedure":
                            apiResource.ObjectType = "procedure";
                            break;
                        case "SqlStmt":
                            apiResource.ObjectType = "sql";
                            break;
                        case "Table":
                            apiResource.ObjectType = "table";
                            break;
                        case "View":
                            apiResource.ObjectType = "view";
                            break;
                        case "WebSvc":
                            apiResource.ObjectType = "websvc";
                            break;
                        case "MdxStmt":
                            apiResource.ObjectType = "mdx";
                            break;
                        default:
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a valid DataType");
                    }
                }
            }
        }

        // Creates a list of client resources from api list resources
        protected override IList<EntityListItemResource> CreateClientListResources(Api apiBase, bool isAuthorized, Func<Entity, bool, bool> shouldInclude)
        {
            // Ignores both isAuthorized and shouldInclude and lists every entity in
            // apiBase.Entities as an Id and Name pair.
            List<EntityListItemResource> clientResources = new List<EntityListItemResource>();
            foreach (var entity in apiBase.Entities)
            {
                clientResources.Add(new EntityListItemResource() { Id = entity.Id, Name = entity.Name });
            }
            return clientResources;
        }

        // Creates a client resource from api object. Adds "isAuthorized" to allow for hiding sensitive data
        protected override EntityResource CreateClientResource(Entity apiResource, bool isAuthorized)
        {
            EntityResource clientResource = new EntityResource();
            
            clientResource.Id = apiResource.Id;
            clientResource.Name = apiResource.Name;
            clientResource.CategoryName = apiResource.Category;
            clientResource.Schema = apiResource.Schema;
            // Callers who are not authorized get only Id, Name, CategoryName and Schema; every
            // other field stays null.
            if (isAuthorized)
            {
                clientResource.Schema = apiResource.Schema;
                clientResource.SchemaAccessType = apiResource.SchemaAccessType.ToString();
                clientResource.DataName = apiResource.DbName;
                clientResource.DataSourceId = apiResource.DataSourceId.ToString();
                // Reverses the DataType mapping in Save. An ObjectType not listed here leaves
                // DataType null.
                switch (apiResource.ObjectType)
                {
                    case "assembly":
                        clientResource.DataType = "Assembly";
                        break;
                    case "xmltable":
                        clientResource.DataType = "File";
                        break;
                    case "function":
                         clientResource.DataType = "Function";
                        break;               
                    case "procedure":
                         clientResource.DataType = "Procedure";
                        break;
                    case "sql":
                        clientResource.DataType = "SqlStmt";
                        break;                
                    case "table":
                        clientResource.DataType = "Table";
                        break;
                    case "view":
                        clientResource.DataType = "View";
                        break;
                    case "websvc":
                        clientResource.DataType = "WebSvc";
                        break;
                    case "mdx":
                        clientResource.DataType = "MdxStmt";
                        break;
                }

                // Only each key column's KeyName is returned, so the join type that Save sets is
                // not visible to clients.
                List<String> keyColumns = new List<string>();
                foreach (var column in apiResource.KeyColumns)
                { keyColumns.Add(column.KeyName); }
                clientResource.KeyColumns = keyColumns.ToArray();

                List<String> parameters = new List<string>();
                foreach (var parameter in apiResource.Parameters)
                { parameters.Add(parameter.Id); }
                clientResource.Parameters = parameters.ToArray();

                List<Tenant> tColumns = new List<Tenant>();
                foreach (var tenant in apiResource.Tenants)
                { tColumns.Add(new Tenant() { Column = tenant.ColumnName, Parameter = tenant.ParameterId }); }
                clientResource.TenantColumns = tColumns.ToArray();

                clientResource.SqlStatement = apiResource.SqlStmt;

                // FilterDropdownObject stays null unless the entity reports HasFilterData.
                if (apiResource.HasFilterData)
                {
                    clientResource.FilterDropdownObject = new FilterDropdownObject();
                    clientResource.FilterDropdownObject.FilterDbName = apiResource.FilterDbName;
                    clientResource.FilterDropdownObject.FilterDataSourceId = apiResource.FilterDataSourceId;
                    clientResource.FilterDropdownObject.FilterObjectType = apiResource.FilterObjectType;
                    clientResource.FilterDropdownObject.FilterSchema = apiResource.FilterSchema;
                    clientResource.FilterDropdownObject.FilterSqlStmt = apiResource.FilterSqlStmt;
                }
            }

            return clientResource;
        }
    }
}
