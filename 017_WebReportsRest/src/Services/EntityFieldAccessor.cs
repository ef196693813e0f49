/*
 * Maps a data object's fields between REST resources and the reporting API, where each field is an
 * entity column plus an optional metadata override. GetBaseApiResource finds the entity by id.
 * GetApiResource and CreateClientListResources bundle the entity, a column and its metadata into
 * an EntityColumnPackage keyed by the column's actual name. CreateClientResource turns a package
 * into an EntityFieldResource, laying metadata over the column's own name and type.
 * CreateApiResource and Save write changes only into the entity's ColumnMetadatas collection,
 * adding an entry when an override first appears and removing it when none is left.
 */
using System;
using System.Collections.Generic;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class EntityFieldAccessor : SecondaryResourceCollectionAccessor<Entity, EntityFieldAccessor.EntityColumnPackage, IList<EntityFieldListItemResource>, EntityFieldResource>
    {
        //the wrapper for api entity column, and entity columnmetadata
        public class EntityColumnPackage
        {
            public Entity Entity;
            public EntityColumn Column;
            /// <summary>
            /// Null when the entity stores no metadata for the column; CreateClientResource then
            /// reports defaults, and Save works on a fresh metadata object instead.
            /// </summary>
            public EntityColumnMetadata ColumnMetaData;
        }

        /// <summary>
        /// Builds an authenticated Api for the session id through AuthCreateApi, for callers that
        /// need the Api object itself.
        /// </summary>
        public Api.Api GetApiResource(string sid)
        {
            return AuthCreateApi(sid);
        }

        /// <summary>
        /// bid is the entity id; the entity is the base under which every field resource lives.
        /// </summary>
        protected override Entity GetBaseApiResource(Api.Api api, string bid)
        {
            //get by entity id
            return api.Entities.GetById(bid);
        }
        /// populate the metadata property of the field (not the field itself).
        /// create a field metadata using the client resource, and then add fieldmetadata to entity
        protected override EntityColumnPackage CreateApiResource(Entity apiBase, EntityFieldResource clientResource, bool isAuthorized)
        {
            //clientResource name must be set, but if not assume that user intended id to stand for both field and its mnemonic name
            if (clientResource.Id == null && clientResource.Name == null)
                throw new LanvalinRestException(LanvalinRestExceptionId.MissingResourceId);
            //as a convenience, default the id to name in cases where name is provided and the field is unknown,so we may create the field
            //and the user assumed we would default the id to 'name'.
            if (clientResource.Id == null)
                clientResource.Id = clientResource.Name;
            //as a convenienve, clear the mnemonic name if the user provided the mnemonic name using the 'id' property.
            if (clientResource.Id == clientResource.Name)
                clientResource.Name = null;

            //build a metadata object out of new client resource
            EntityColumnMetadata cMetadata = new EntityColumnMetadata(clientResource.Id);
            // Filterable and ColumnSource are parsed by enum name, ignoring case, so
            // 'notfilterable' matches FilterableType.NotFilterable; an unknown name makes
            // Enum.Parse throw ArgumentException before the metadata is added to the entity.
            if (!string.IsNullOrEmpty(clientResource.Filterable))
                cMetadata.IsFilterable = (FilterableType)Enum.Parse(typeof(FilterableType),clientResource.Filterable,true);
            // IsVisible is nullable: true or false becomes ConditionalBoolean.True or False, and
            // an absent value leaves the metadata's own default.
            if (clientResource.IsVisible.HasValue)
                cMetadata.IsVisible = clientResource.IsVisible.Value ? ConditionalBoolean.True : ConditionalBoolean.False;
            if (!string.IsNullOrEmpty(clientResource.Name))
                cMetadata.MnemonicName = clientResource.Name;
            // The supplied type text is stored lowercased as given; unlike Save, it is not parsed
            // as a DataType here, so any text is accepted.
            if (!string.IsNullOrEmpty(clientResource.Type))
                cMetadata.ColumnType = clientResource.Type.ToLower();
            else
                cMetadata.ColumnType = "string"; //default to string, if none is supplied
            if (!string.IsNullOrEmpty(clientResource.Value))
                cMetadata.ColumnValue = clientResource.Value;
            // Description and SortAndGroupBy are copied even when null, unlike the fields above,
            // which are set only when non-empty.
            cMetadata.ColumnDescription = clientResource.Description;
            if (!string.IsNullOrEmpty(clientResource.ColumnSource))
                cMetadata.ColumnSource = (EntityColumnSource)Enum.Parse(typeof(EntityColumnSource), clientResource.ColumnSource, true);
            cMetadata.SortAndGroupByFormula = clientResource.SortAndGroupBy;
            // Only at this point does the request reach the entity. For example, Id null with Name
            // 'Total' becomes Id 'Total' and Name null, so the metadata is keyed 'Total', has no
            // mnemonic name and has type 'string'.
            apiBase.ColumnMetadatas.Add(cMetadata);

            return null;
        }

        protected override bool DeleteApiResource(Entity apiBase, string id, bool isAuthorized)
        {
            // Fields are the data object's columns; no route deletes one.
            throw new LanvalinRestException(LanvalinRestExceptionId.MethodNotAllowed, "Fields cannot be deleted.");
        }

        /// <summary>
        /// id is matched against the column's actual name, the same key the metadata collection
        /// uses; ColumnMetaData is null when no override is stored.
        /// </summary>
        protected override EntityColumnPackage GetApiResource(Entity apiBase, string id, bool isAuthorized)
        {
            //return a package that contains the entity, the entity column, and the field metadata
            return new EntityColumnPackage()
            {
                Entity = apiBase,
                Column = apiBase.GetColumnByActualName(id),
                ColumnMetaData = apiBase.ColumnMetadatas.GetMetadata(id, false)
            };
        }

        /// <summary>
        /// isComplete is true for a full replace and false for a partial update; Save applies every
        /// field on a complete save but only supplied ones otherwise.
        /// </summary>
        protected override void SaveApiResource(EntityFieldResource clientResource, EntityColumnPackage apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource,apiResource,isComplete,isAuthorized);
        }

        //save the supplied information to the supplied base resource.
        private void Save(EntityFieldResource clientResource, EntityColumnPackage apiResource, bool isComplete, bool isAuthorized)
        {
            // Work on a detached metadata object when none exists, so it joins the entity only if
            // the request leaves something overridden, as decided at the end of this method.
            bool hasMetaData = true;
            EntityColumnMetadata metaData = apiResource.ColumnMetaData;
            if(metaData==null)
            {
                hasMetaData = false;
                metaData = new EntityColumnMetadata(apiResource.Column.ActualName);
            }
            // On a partial save a blank Name leaves the mnemonic as is. A Name equal to the Id
            // clears the mnemonic so the column name shows: Id 'cust_id' with Name 'Customer'
            // stores 'Customer', while Name 'cust_id' stores null. On a complete save a missing
            // Name also clears it, since null differs from the Id.
            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Name))
            {
                if (clientResource.Name != clientResource.Id)
                {
                    metaData.MnemonicName = clientResource.Name;
                }
                else
                {
                    metaData.MnemonicName = null;
                }
            }
            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Type))
            {
                // A null Type gets here only on a complete save, and it clears the stored type.
                if (clientResource.Type == null)
                    metaData.ColumnType = null;
                else
                {
                    // Enum.Parse matches DataType names ignoring case and throws ArgumentException
                    // for unknown names; numeric text such as '99' parses to an undeclared value
                    // and lands in the default branch. Each listed member maps to the lowercase
                    // string kept in metadata, e.g. Int64 to 'int', Double to 'float' and Uuid to
                    // 'guid'.
                    switch ((DataType)Enum.Parse(typeof(DataType), clientResource.Type, true))
                    {
                        case DataType.String:
                            metaData.ColumnType = "string";
                            break;
                        case DataType.Date:
                            metaData.ColumnType = "date";
                            break;
                        case DataType.DateTime:
                            metaData.ColumnType = "datetime";
                            break;
                        case DataType.Time:
                            metaData.ColumnType = "time";
                            break;
                        case DataType.Int64:
                            metaData.ColumnType = "int";
                            break;
                        case DataType.Decimal:
                            metaData.ColumnType = "decimal";
                            break;
                        case DataType.Double:
                            metaData.ColumnType = "float";
                            break;
                        case DataType.Boolean:
                            metaData.ColumnType = "boolean";
                            break;
                        case DataType.GlobalBinary: //BIT
                            metaData.ColumnType = "bit";
                            break;
                        case DataType.Uuid:
                            metaData.ColumnType = "guid";
                            break;
                        case DataType.Currency:
                            metaData.ColumnType = "currency";
                            break;
                        case DataType.Image:
                            metaData.ColumnType = "image";
                            break;
                        default:
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState,
                                "Request must contain a resource with a valid Type");
                    }
                }
            }
            if (isComplete || clientResource.Filterable != null)
                metaData.IsFilterable = (FilterableType)Enum.Parse(typeof(FilterableType), clientResource.Filterable, true);
            if (isComplete || clientResource.IsVisible != null)
                metaData.IsVisible = clientResource.IsVisible.Value ? ConditionalBoolean.True : ConditionalBoolean.False;
            // Value, Description and SortAndGroupBy skip empty strings on a partial save, so only
            // a complete save can clear them.
            if (isComplete || !string.IsNullOrEmpty(clientResource.Value))
            {
                metaData.ColumnValue = clientResource.Value;
            }
            if (isComplete || !string.IsNullOrEmpty(clientResource.Description))
            {
                metaData.ColumnDescription = clientResource.Description;
            }
            if (isComplete || !string.IsNullOrEmpty(clientResource.ColumnSource))
            {
                // Parsed by name, ignoring case, as in CreateApiResource; an unknown name throws
                // before the entity is touched.
                metaData.ColumnSource = (EntityColumnSource)Enum.Parse(typeof(EntityColumnSource), clientResource.ColumnSource, true);
            }
            if (isComplete || !string.IsNullOrEmpty(clientResource.SortAndGroupBy))
            {
                metaData.SortAndGroupByFormula = clientResource.SortAndGroupBy;
            }
            //if the metadata already exists, we don't have to do anything more. if the metadata passed to us is new, add it to the apibase.
            if (metaData.HasOverride && !hasMetaData)
            {
                apiResource.Entity.ColumnMetadatas.Add(metaData);
            }
            // Once the request has cleared every override, the stored entry is removed by the
            // column's actual name, so a field that no longer differs from its column keeps no
            // empty entry.
            if(!metaData.HasOverride && hasMetaData)
            {
                apiResource.Entity.ColumnMetadatas.Remove(apiResource.Column.ActualName);
            }
        }

        /// <summary>
        /// Builds one package per column, in the entity's column order, so shouldInclude can judge
        /// each field together with its metadata. The list item carries the column's own Name,
        /// because mnemonic names are applied only by CreateClientResource.
        /// </summary>
        protected override IList<EntityFieldListItemResource> CreateClientListResources(Entity apiBase, bool isAuthorized, Func<EntityColumnPackage, bool, bool> shouldInclude)
        {
            List<EntityFieldListItemResource> resources = new List<EntityFieldListItemResource>();

            foreach (EntityColumn column in apiBase.Columns)
            {
                EntityColumnPackage x = new EntityColumnPackage()
                {
                    Entity = apiBase,
                    Column = column,
                    ColumnMetaData = apiBase.ColumnMetadatas.GetMetadata(column.ActualName, false)
                };
                if (shouldInclude(x, isAuthorized))
                {
                    resources.Add(new EntityFieldListItemResource()
                        {
                            Id = column.ActualName,
                            Name = column.Name
                        });
                }
            }

            return resources;
        }

        protected override EntityFieldResource CreateClientResource(EntityColumnPackage apiResource, bool isAuthorized)
        {
            // A null package yields a null resource rather than an exception.
            if (apiResource == null)
                return null;

            EntityFieldResource resource = new EntityFieldResource()
                {
                    Id = apiResource.Column.ActualName,
                    Name = apiResource.Column.Name,
                    Type = apiResource.Column.DataTypeEnum.ToString()
                };

            // With no metadata the field is reported with defaults, not filterable and visible;
            // Value, Description, ColumnSource and SortAndGroupBy stay null.
            if (apiResource.ColumnMetaData == null)
            {
                resource.Filterable = FilterableType.NotFilterable.ToString();
                resource.IsVisible = true;
            }
            else
            {
                // A mnemonic name replaces the column name. Without one, the column name stays.
                if (!string.IsNullOrEmpty(apiResource.ColumnMetaData.MnemonicName))
                    resource.Name = apiResource.ColumnMetaData.MnemonicName;
                resource.Value = apiResource.ColumnMetaData.ColumnValue;
                resource.Description = apiResource.ColumnMetaData.ColumnDescription;
                resource.ColumnSource = apiResource.ColumnMetaData.ColumnSource.ToString();
                resource.SortAndGroupBy = apiResource.ColumnMetaData.SortAndGroupByFormula;
                resource.Filterable = apiResource.ColumnMetaData.IsFilterable.ToString();
                switch (apiResource.ColumnMetaData.IsVisible)
                {
                    // default(ConditionalBoolean) is the enum's zero value. The compiler rejects
                    // duplicate case labels, so that value differs from True and False, and here
                    // it counts as visible like True. Any other value leaves IsVisible null.
                    case default(ConditionalBoolean):
                    case ConditionalBoolean.True:
                        resource.IsVisible = true;
                        break;
                    case ConditionalBoolean.False:
                        resource.IsVisible = false;
                        break;
                }
            }

            return resource;
        }
    }
}
