/*
 * Holds the catalog level of the metadata cache: a table from normalized catalog name to
 * SchemaManager, a LoadState for how complete that catalog set is, and a Clock.x() reading from
 * construction that is used for expiry. LoadCatalogs and RecordObject fill the table,
 * ApplyNodeAction removes catalogs or forwards changes to nodes, and CollectObjects answers
 * queries, returning null whenever the cache cannot answer.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class CacheStore
	{
		private long createdTicks;

		private DataConnection connection;

		private TypedHashtable<string, SchemaManager> catalogs;

		/// <summary>
		/// Completeness of the catalog set; a query that names no catalog is answered only when
		/// this is Complete.
		/// </summary>
		public LoadState State;

		public CacheStore(DataConnection connection)
		{
			State = LoadState.None;
			this.connection = connection;
			createdTicks = Clock.x();
			catalogs = new TypedHashtable<string, SchemaManager>();
		}

		public void LoadCatalogs(CatalogInfo[] catalogInfos)
		{
			for (int i = 0; i < catalogInfos.Length; i++)
			{
				string key = SchemaCache.NormalizeKey(catalogInfos[i].GetCatalogName());
				// A catalog already present, or repeated in the array, is mapped to a fresh
				// SchemaManager, so the last duplicate wins and anything held by the old node is
				// dropped.
				if (!catalogs.ContainsKey(key))
				{
					catalogs.Put(key, new SchemaManager(catalogInfos[i], connection));
				}
				else
				{
					catalogs.Remove(key);
					catalogs.Put(key, new SchemaManager(catalogInfos[i], connection));
				}
			}
		}

		public void ApplyNodeAction(MetadataObjectKind type, string catalogName, string schemaName, string typeName)
		{
			if (type == MetadataObjectKind.Catalog)
			{
				// A null name means every catalog: the table is emptied and State returns to None.
				if (catalogName == null)
				{
					catalogs = new TypedHashtable<string, SchemaManager>();
					State = LoadState.None;
				}
				else
				{
					string key = SchemaCache.NormalizeKey(catalogName);
					if (catalogs.ContainsKey(key))
					{
						// The removal is applied to the Clone() result, which then replaces the
						// field; State drops to Partial because a catalog is now missing.
						TypedHashtable<string, SchemaManager> copy = (TypedHashtable<string, SchemaManager>)catalogs.Clone();
						copy.Remove(key);
						catalogs = copy;
						State = LoadState.Partial;
					}
				}
			}
			else
			{
				if (catalogName == null)
				{
					// Other kinds go to every node when no catalog is named, and otherwise to the
					// named node only; an unknown name is ignored.
					RecordList<SchemaManager> nodes = ListCatalogNodes();
					for (int i = 0; i < nodes.CountItems(); i++)
					{
						nodes.GetAt(i).ApplyChange(type, schemaName, typeName);
					}
				}
				else
				{
					SchemaManager node = this.FindCatalogNode(catalogName);
					if (node != null)
					{
						node.ApplyChange(type, schemaName, typeName);
					}
				}
			}
		}

		public SchemaManager FindCatalogNode(string catalogName)
		{
			SchemaManager result = null;
			string key = SchemaCache.NormalizeKey(catalogName);
			if (catalogs.ContainsKey(key))
			{
				result = catalogs.GetItem(key);
			}
			return result;
		}

		public RecordList<SchemaManager> ListCatalogNodes()
		{
			RecordList<SchemaManager> nodes = new RecordList<SchemaManager>();
			IValueSource keys = catalogs.GetKeyList();
			while (keys.YO())
			{
				string key = (string)keys.Yi();
				nodes.Add(catalogs.GetItem(key));
			}
			return nodes;
		}

		public void RecordObject(MetadataObjectKind type, string catalogName, string schemaName, string typeName, object temp)
		{
			string key = SchemaCache.NormalizeKey(catalogName);
			SchemaManager node;
			if (catalogs.ContainsKey(key))
			{
				node = catalogs.GetItem(key);
			}
			else
			{
				// An unseen catalog gets a node built from its name alone, so objects can be
				// recorded before the catalog list is loaded.
				node = new SchemaManager(new CatalogInfo(catalogName, null), connection);
				catalogs.Put(key, node);
			}
			node.Register(type, schemaName, typeName, temp);
		}

		public RecordList<object> CollectObjects(MetadataObjectKind cacheType, string catalogName, string schemaName, string objectName, string[] types)
		{
			RecordList<SchemaManager> candidates = new RecordList<SchemaManager>();
			if (catalogName == null)
			{
				candidates.AddRange((ICollection<SchemaManager>)ListCatalogNodes());
			}
			else
			{
				SchemaManager node = this.FindCatalogNode(catalogName);
				if (node != null)
				{
					candidates.Add(node);
				}
			}
			RecordList<object> result;
			if (cacheType == MetadataObjectKind.Catalog)
			{
				// An unnamed query needs State Complete; when State is Complete and there are no
				// nodes, the result is an empty list, not null.
				if (catalogName != null || State == LoadState.Complete)
				{
					if (candidates.CountItems() != 0 || State == LoadState.Complete)
					{
						RecordList<object> items = new RecordList<object>();
						for (int i = 0; i < candidates.CountItems(); i++)
						{
							items.Add(candidates.GetAt(i).GetCatalog());
						}
						result = items;
					}
					else
					{
						result = null;
					}
				}
				else
				{
					result = null;
				}
			}
			else
			{
				if (catalogName != null || State == LoadState.Complete)
				{
					if (candidates.CountItems() != 0)
					{
						RecordList<object> items = new RecordList<object>();
						for (int i = 0; i < candidates.CountItems(); i++)
						{
							// One node returning null makes the whole result null, because a
							// partial list would look like a full answer.
							RecordList<object> found = candidates.GetAt(i).Query(cacheType, schemaName, objectName, types);
							if (found == null)
							{
								result = null;
								return result;
							}
							items.AddRange((ICollection<object>)found);
						}
						result = items;
					}
					else
					{
						result = null;
					}
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public bool IsExpired(int timeout)
		{
			bool result;
			// A negative creation value never expires.
			if (createdTicks < 0L)
			{
				result = false;
			}
			else
			{
				long elapsed = Clock.x() - createdTicks;
				// timeout is scaled by 1000: with timeout 30 the store expires once the difference
				// between Clock.x() readings exceeds 30000.
				result = (elapsed > timeout * 1000);
			}
			return result;
		}
	}
}
