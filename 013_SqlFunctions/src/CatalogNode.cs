/*
 * Holds the cached metadata for one catalog as SchemaNode objects keyed by upper-cased schema
 * name. CatalogBucket hands each store and query down here; schema records replace their whole
 * node, while table, view and procedure items go into their schema's node, which is created on
 * first use. QueryObjects applies the same null-versus-empty rules as the bucket one level down,
 * using Status for schema listings and each SchemaNode's own state for the other kinds. The status
 * setters reach one named schema or, with a null schema, every schema already present.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Collects the metadata caches for a given catalog.
    /// </summary>
    internal sealed class CatalogNode
    {
        /// <summary>
        /// The catalog name as first given, not upper-cased; returned by GetName for catalog
        /// listings and used when building placeholder schema records.
        /// </summary>
        private String name;
        private TypedHashtable<String, SchemaNode> schemas;
        /// <summary>
        /// Governs only Schemas listings in QueryObjects; it is set from SchemaCatalog, which
        /// leaves it alone once it is Complete.
        /// </summary>
        public MetadataCacheAccess.CacheState Status = MetadataCacheAccess.CacheState.None;

        public CatalogNode(String name)
        {
            this.name = name;
            this.Status = MetadataCacheAccess.CacheState.None;
            schemas = new TypedHashtable<String, SchemaNode>();
        }
        
        public String GetName()
        {
            String catalogName = name;
            return catalogName;
        }
        
        /// <summary>
        /// Returns the schema-related metadata cache for a given schema.
        /// </summary>
        public SchemaNode FindSchema(String schema)
        {
            SchemaNode result = null;
            String key = SchemaCatalog.NormalizeKey(schema);
            
            // A missing schema gives null; a null schema name looks up the empty key.
            if (this.schemas.ContainsKey(key))
            {
                result = this.schemas.GetItem(key);
            }

            return result;
        }
        
        /// <summary>
        /// Returns all of the metadata caches for the catalog's schemas.
        /// </summary>
        public ItemList<SchemaNode> GetAllSchemas()
        {
            ItemList<SchemaNode> list = new ItemList<SchemaNode>();
            
            IObjectHolder keys = this.schemas.GetKeyList();
            while (keys.IsDirty())
            {
                String key = (String) keys.GetObject();
                list.Add(this.schemas.GetItem(key));
            }

            return list;
        }
        
        /// <summary>
        /// Sets the metadata state for the tables
        /// </summary>
        public void SetTableStatus(String schema, MetadataCacheAccess.CacheState state) 
        { 
            ApplyStatus(MetadataCacheAccess.MetadataKind.Tables, state, schema); 
        } 

        /// <summary>
        /// Sets the metadata state for the views
        /// </summary>
        public void SetViewStatus(String schema, MetadataCacheAccess.CacheState state) 
        { 
            ApplyStatus(MetadataCacheAccess.MetadataKind.Views, state, schema); 
        } 

        /// <summary>
        /// Sets the metadata state for the stored procs
        /// </summary>
        public void SetProcedureStatus(String schema, MetadataCacheAccess.CacheState state) 
        { 
            ApplyStatus(MetadataCacheAccess.MetadataKind.Procedures, state, schema); 
        } 


        /// <summary>
        /// For Schemas the schema name arrives in tableName and value must be a SchemaInfo,
        /// otherwise the cast throws.
        /// </summary>
        public void StoreObject(MetadataCacheAccess.MetadataKind kind, String schema, String tableName, Object value)
        {
            String key;
            SchemaNode node;

            if (kind == MetadataCacheAccess.MetadataKind.Schemas)
            {
                key = SchemaCatalog.NormalizeKey(tableName);
                // Replacing the node discards the tables, views and procedures and their states
                // cached under that schema, so storing a schema record after its contents empties
                // it.
                if (this.schemas.ContainsKey(key))
                {
                    this.schemas.RemoveItem(key);
                    this.schemas.SetItem(key, new SchemaNode((SchemaInfo)value));
                }
                else
                {
                    this.schemas.SetItem(key, new SchemaNode((SchemaInfo)value));
                }
            }
            else
            {
                node = null;
                key = SchemaCatalog.NormalizeKey(schema);

                if (this.schemas.ContainsKey(key))
                {
                    node = this.schemas.GetItem(key);
                }
                else
                {
					// A schema first seen through a table, view or procedure gets a placeholder
					// SchemaInfo built from this catalog's name, the schema as given and a null
					// map.
					node = new SchemaNode(new SchemaInfo(this.name, schema, (PropertyMap)null));
					this.schemas.SetItem(key, node);
                }

                node.StoreItem(kind, tableName, value);
            }
        }

        public ItemList<Object> QueryObjects(MetadataCacheAccess.MetadataKind kind, String schema, String tableName)
        {
            var candidates = new ItemList<SchemaNode>();
            if (schema == null)
            {
                candidates.AddRange(this.GetAllSchemas());
            }
            else
            {
                var result = this.FindSchema(schema);
                
                if (result != null)
                {
                    candidates.Add(result);
                }
            }
            
            // Schema listing: a known named schema gives its SchemaInfo; with Status Complete an
            // unknown schema gives an empty list; otherwise a full listing or a miss is null until
            // Status is Complete.
            if (kind == MetadataCacheAccess.MetadataKind.Schemas)
            {
                if (schema == null && this.Status != MetadataCacheAccess.CacheState.Complete)
                {
                    return null;
                }
                if (candidates.CountItems() == 0 && this.Status != MetadataCacheAccess.CacheState.Complete)
                {
                    return null;
                }
                var schemaInfos = new ItemList<Object>();
                foreach (var schemaCacheEntry in candidates)
                {
                    schemaInfos.Add(schemaCacheEntry.GetSchema());
                }
                return schemaInfos;
            }
            
            // Listing across all schemas needs this catalog's schema list to be Complete; an
            // unknown schema is null regardless, so SchemaNode states decide only for schemas that
            // exist.
            if (schema == null && this.Status != MetadataCacheAccess.CacheState.Complete)
            {
                return null;
            }
            if (candidates.CountItems() == 0)
            {
                return null;
            }

            var results = new ItemList<Object>();
            
            foreach(var schemaCacheEntry in candidates)
            {
                var result = schemaCacheEntry.GetItems(kind, tableName);
                
                // A schema whose collection cannot answer this request fails the whole result
                // rather than leaving a partial list.
                if (result == null)
                {
                    return null;
                }

                results.AddRange(result);
            }

            return results;
        }
        
        /// <summary>
        /// An unknown schema is ignored, so a state set before the schema is stored is lost;
        /// SchemaNode keeps a state once it reaches Complete.
        /// </summary>
        private void ApplyStatus(MetadataCacheAccess.MetadataKind kind, MetadataCacheAccess.CacheState state, String schema)
        {
            if (schema == null)
           {
              foreach(var schemaCacheEntry in GetAllSchemas())
              {
                 schemaCacheEntry.SetStatus(kind, state);
              }
           }
           else
           {
              var result = FindSchema(schema);

              if (result != null)
              {
                 result.SetStatus(kind, state);
              }
           }
        }        
    }
}
