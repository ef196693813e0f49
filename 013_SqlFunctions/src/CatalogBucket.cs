/*
 * Holds one CatalogNode per catalog in a table keyed by the upper-cased catalog name, so lookups
 * ignore case and a null name maps to the empty key. Writes go through StoreObject, which creates
 * catalog nodes on demand and passes schema, table, view and procedure items down to CatalogNode.
 * Reads go through QueryObjects, which picks one or all catalogs and merges their answers. A null
 * result means the cache cannot answer, while an empty list is a trusted empty answer; Status and
 * the creation time decide when listings are trusted and when the bucket has aged out.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    /// <summary>
    /// Collects the set of catalog-based metadata caches and provides services which allow for iteration over all of them.
    /// </summary>
    internal sealed class CatalogBucket
    {
        // The time in milliseconds when this class was instantiated.
        private long createdAt = SystemUtil.GetUnixTimeMilliseconds();
        /// <summary>
        /// Keyed by NormalizeKey of the catalog name, so "Sales" and "SALES" share one node, while
        /// the node itself keeps the name as it was first given.
        /// </summary>
        private TypedHashtable<String, CatalogNode> catalogs;
        /// <summary>
        /// Tells whether the catalog list is fully loaded; the SchemaCatalog setters change it only
        /// while it is not yet Complete, so Complete sticks for the life of the bucket.
        /// </summary>
        public MetadataCacheAccess.CacheState Status = MetadataCacheAccess.CacheState.None;

        public CatalogBucket()
        {            
            this.catalogs = new TypedHashtable<String, CatalogNode>();
        }
        /// <summary>
        /// Both branches leave a fresh empty CatalogNode under the key, so re-registering a known
        /// catalog drops every schema and status already cached for it; a null array throws on
        /// Length.
        /// </summary>
        public void Register(string[] catalogNames)
        {
            for (int l = 0; l < catalogNames.Length; l++)
            {
                var key = SchemaCatalog.NormalizeKey(catalogNames[l]);
                
                if (!this.catalogs.ContainsKey(key))
                    this.catalogs.SetItem(key, new CatalogNode(catalogNames[l]));
                else
                {
                    this.catalogs.RemoveItem(key);
                    this.catalogs.SetItem(key, new CatalogNode(catalogNames[l]));
                }
            }
        }
        
        /// <summary>
        /// Returns the specified catalog-related metadata cache
        /// </summary>
        public CatalogNode FindEntry(String catalog)
        {
            CatalogNode node = null;
            String key = SchemaCatalog.NormalizeKey(catalog);

            // An unknown catalog gives null, which QueryObjects and the SchemaCatalog state
            // setters treat as nothing to act on.
            if (this.catalogs.ContainsKey(key))
            {
                node = this.catalogs.GetItem(key);
            }

            return node;
        }
        
        /// <summary>
        /// Returns all of the catalog-related metadata caches in a list.
        /// </summary>
        public ItemList<CatalogNode> GetAllEntries()
        {
            ItemList<CatalogNode> list = new ItemList<CatalogNode>();
            
            // Walks the key list and fetches each node by its key; an empty bucket gives an empty
            // list, not null.
            IObjectHolder keys = this.catalogs.GetKeyList();
            while (keys.IsDirty())
            {
                String key = (String) keys.GetObject();
                list.Add(this.catalogs.GetItem(key));
            }

            return list;
        }
        
        /// <summary>
        /// Sets the specified object as the metadata for the specified collection type.
        /// </summary>
        public void StoreObject(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, String tableName, Object value)
        {
            CatalogNode node;

            var key = SchemaCatalog.NormalizeKey(catalog);
            // Unlike Register, an existing node is kept and added to, so items stored earlier for
            // this catalog survive.
            if (this.catalogs.ContainsKey(key))
            {
                node = this.catalogs.GetItem(key);
            }
            else
            {
                node = new CatalogNode(catalog);
                this.catalogs.SetItem(key, node);
            }

            node.StoreObject(kind, schema, tableName, value);
        }
        
        /// <summary>
        /// Returns the specified metadata based on the collection, catalog, schema, and tablename.
        /// </summary>
        public ItemList<Object> QueryObjects(MetadataCacheAccess.MetadataKind kind, String catalog, String schema, String tableName)
        {
            var candidates = new ItemList<CatalogNode>();
            
            // A null catalog means every catalog; a named catalog that is unknown leaves the
            // candidate list empty.
            if (catalog == null)
            {
                candidates.AddRange(this.GetAllEntries());
            }
            else
            {
                var entry = this.FindEntry(catalog);
                
                if (entry != null)
                {
                    candidates.Add(entry);
                }
            }

            // Catalog listing: with Status Complete, a missing named catalog yields an empty list
            // meaning no such catalog; without Complete, an unfiltered request or a miss yields
            // null so the caller asks the source.
            if (kind == MetadataCacheAccess.MetadataKind.Catalogs)
            {
                if (catalog == null && this.Status != MetadataCacheAccess.CacheState.Complete)
                {
                    return null;
                }

                if (candidates.CountItems() == 0 && this.Status != MetadataCacheAccess.CacheState.Complete)
                {
                    return null;
                }

                var names = new ItemList<Object>();
                
                foreach (CatalogNode node in candidates)
                {
                    names.Add(node.GetName());
                }
                
                return names;
            }
            
            if (catalog == null && this.Status != MetadataCacheAccess.CacheState.Complete)
            {
                return null;
            }
            // For other kinds an empty candidate list is null whatever Status says, since no
            // catalog node exists to vouch for the absence.
            if (candidates.CountItems() == 0)
            {
                return null;
            }
            var results = new ItemList<Object>();
            foreach (CatalogNode node in candidates)
            {
                var items = node.QueryObjects(kind, schema, tableName);
                // One catalog that cannot answer fails the whole merge, so callers never get a
                // result that silently lacks some catalogs.
                if (items == null)
                {
                    return null;
                }
                results.AddRange(items);
            }
            
            return results;
        }
        
        /// <summary>
        /// Determines if the cache is aged out.
        /// </summary>
        public bool IsExpired(int agingTime)
        {
            // A negative creation time disables aging. Example: agingTime 300 gives a limit of
            // 300000 ms, so a bucket created 301 seconds ago is expired.
            if (this.createdAt < 0)
            {
                return false;
            }
            
            var elapsed = SystemUtil.GetUnixTimeMilliseconds() - this.createdAt;
            return elapsed > agingTime * 1000;
        }
    }
}
