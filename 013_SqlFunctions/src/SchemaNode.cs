/*
 * Caches the tables, views and procedures of one schema in three maps keyed by upper-cased name,
 * each paired with a load state. StoreItem files an item into the map for its kind, SetStatus
 * moves a kind's state, and GetItems reads back through CollectItems, which uses that state to
 * decide whether the cached contents can answer. Null from GetItems means the caller must fetch
 * from the source, while an empty list means the schema is known to lack the object.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
   internal sealed class SchemaNode
   {
       /// <summary>
       /// One state per collection; each starts as None and SetStatus never moves one off Complete.
       /// </summary>
       private MetadataCacheAccess.CacheState tablesState;
       private MetadataCacheAccess.CacheState viewsState;
       private MetadataCacheAccess.CacheState proceduresState;

       // The host SchemaInfo
       private SchemaInfo schemaInfo = null;

       // Collections for each metadata type
       private PropertyMap tables = null;
       private PropertyMap views = null;
       private PropertyMap procedures = null;
       
       // Constructor
       internal SchemaNode(SchemaInfo schema)
       {
           this.schemaInfo = schema;
           this.tablesState = MetadataCacheAccess.CacheState.None;
           this.viewsState = MetadataCacheAccess.CacheState.None;
           this.proceduresState = MetadataCacheAccess.CacheState.None;
           this.tables = new PropertyMap();
           this.views = new PropertyMap();
           this.procedures = new PropertyMap();
       }
       
	   // Gets the host SchemaInfo
       public SchemaInfo GetSchema()
       {
           SchemaInfo result = schemaInfo;
           return result;
       }
       
	   // Sets the state flag for the given collection
       public void SetStatus(MetadataCacheAccess.MetadataKind kind, MetadataCacheAccess.CacheState state)
       {
           // Kinds other than tables, views and procedures are ignored, as is any change to a
           // state already Complete.
           if (kind == MetadataCacheAccess.MetadataKind.Tables)
           {
               if (this.tablesState != MetadataCacheAccess.CacheState.Complete)
               {
                   this.tablesState = state;
               }
           }
           else if (kind == MetadataCacheAccess.MetadataKind.Views)
           {
               if (this.viewsState != MetadataCacheAccess.CacheState.Complete)
               {
                   this.viewsState = state;
               }
           }
           else if (kind == MetadataCacheAccess.MetadataKind.Procedures)
           {
               if (this.proceduresState != MetadataCacheAccess.CacheState.Complete)
               {
                   this.proceduresState = state;
               }
           }
           
           return;
       }
       
	   // Sets metadata content for the given tableName and collection.
       public void StoreItem(MetadataCacheAccess.MetadataKind kind, String tableName, Object v)
       {
           // Items of any other kind are dropped without error.
           if (kind == MetadataCacheAccess.MetadataKind.Tables)
           {
               PutValue(tableName, v, this.tables );
           }
           else if (kind == MetadataCacheAccess.MetadataKind.Views)
           {
               PutValue(tableName, v, this.views );
           }
           else if (kind == MetadataCacheAccess.MetadataKind.Procedures)
           {
               PutValue(tableName, v, this.procedures );
           }
           return;
       }
       
       /// <summary>
       /// Adds the data based upon a value and a reference.
       /// </summary>
       private static void PutValue(String name, Object value, PropertyMap map  )
       {
           var key = SchemaCatalog.NormalizeKey(name);

           // Removing first means the entry is written anew even when the key exists; a null name
           // is stored under the empty key.
           if (map.ContainsKey(key))
           {
               map.Remove(key);
               map.ReplaceValue(key, value);
           }
           else
           {
               map.ReplaceValue(key, value);
           }
       }
       
       private static ItemList<Object> CollectItems(MetadataCacheAccess.CacheState state, String tableName, PropertyMap map  )
       {
           var items = new ItemList<Object>();

           // A null name lists every value in the map; otherwise only the one upper-cased key is
           // looked up.
           if (tableName == null)
           {
               IObjectHolder keys = map.GetKeys();
               
               while (keys.IsDirty())
               {
                   items.Add(map.GetValue(keys.GetObject()));
               }
           }
           else
           {
               var key = SchemaCatalog.NormalizeKey(tableName);
               
               if (map.ContainsKey(key))
               {
                   items.Add(map.GetValue(key));
               }
           }
           
           // Example: with the state still None a full listing returns null, and a named table is
           // returned if cached but gives null if not; once Complete, a missing name gives an
           // empty list.
           if (tableName == null && state != MetadataCacheAccess.CacheState.Complete)
           {
               return null;
           }
           if (items.CountItems() == 0 && state != MetadataCacheAccess.CacheState.Complete)
           {
               return null;
           }

           return items;
       }
       
       /// <summary>
       /// Gets the metadata contents for the given collection.
       /// </summary>
       public ItemList<Object> GetItems(MetadataCacheAccess.MetadataKind kind, String tableName)
       {
           if (kind == MetadataCacheAccess.MetadataKind.Tables)
           { 
               return CollectItems(tablesState,tableName,tables); 
           } 
           else if (kind == MetadataCacheAccess.MetadataKind.Views)
           { 
               return CollectItems(viewsState,tableName,views); 
           } 
           else if (kind == MetadataCacheAccess.MetadataKind.Procedures)
           { 
               return CollectItems(proceduresState,tableName,procedures); 
           } 
           else
           {
               // Catalogs, Schemas and any other kind have no map here, so they report a miss.
               return null;
           }
       }
   }
}
