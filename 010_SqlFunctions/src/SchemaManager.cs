/*
 * Caches database metadata per schema and records, for each cached set, whether it is complete, so
 * a lookup can tell "known absent" apart from "not loaded". The same code maps column names to
 * ordinals, keeps named string settings and matches SQL columns to ColumnInfo records to build
 * SELECT statements. Calls flow from SchemaManager to SchemaEntry to TypeEntry: Register files
 * objects, Select and Drop set load states, ApplyChange invalidates, and Query returns null
 * whenever the cache cannot vouch for an answer, so the caller must ask the database instead.
 * Object names pass through SchemaCache.NormalizeKey both when stored and when looked up.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlFunctions
{
	/// <summary>
	/// Top of the cache: one SchemaEntry per normalized schema name, plus a State for the schema
	/// list as a whole. Only when State is Complete may Query answer an unfiltered schema listing
	/// from the cache.
	/// </summary>
	internal sealed class SchemaManager
	{
		/// <summary>
		/// ApplyChange resets this to None on a full invalidation and lowers it to Partial when one
		/// schema is dropped; nothing in this class raises it to Complete, so that is the caller's
		/// job.
		/// </summary>
		public LoadState State;

		private CatalogInfo catalog;

		private DataConnection connection;

		/// <summary>
		/// Keys come from SchemaCache.NormalizeKey, so every lookup must normalize the same way or
		/// it will miss.
		/// </summary>
		private TypedHashtable<string, SchemaEntry> entries;

		public SchemaManager(CatalogInfo catalog, DataConnection connection)
		{
			this.catalog = catalog;
			this.connection = connection;
			this.State = LoadState.None;
			this.entries = new TypedHashtable<string, SchemaEntry>();
		}

		public CatalogInfo GetCatalog()
		{
			CatalogInfo result = this.catalog;
			return result;
		}

		/// <summary>
		/// Invalidation entry point. For the Schema kind, a null name discards every entry and a
		/// named schema removes only that entry. For other kinds the change is passed to
		/// SchemaEntry.ApplyFilter: on every entry when schemaName is null, otherwise only on the
		/// matching one. An uncached schema is ignored.
		/// </summary>
		public void ApplyChange(MetadataObjectKind kind, string schemaName, string objectName)
		{
			if (kind == MetadataObjectKind.Schema)
			{
				if (schemaName == null)
				{
					this.entries = new TypedHashtable<string, SchemaEntry>();
					this.State = LoadState.None;
				}
				else
				{
					string key = SchemaCache.NormalizeKey(schemaName);
					if (this.entries.ContainsKey(key))
					{
						// Cloning, removing and then swapping the reference leaves the previous
						// table object unchanged, rather than removing from it in place.
						TypedHashtable<string, SchemaEntry> copy = (TypedHashtable<string, SchemaEntry>)this.entries.Clone();
						copy.Remove(key);
						this.entries = copy;
						// Partial rather than None: the remaining entries are still valid, but the
						// list can no longer be reported as complete.
						this.State = LoadState.Partial;
					}
				}
			}
			else
			{
				if (schemaName == null)
				{
					foreach (SchemaEntry entry in this.GetEntries())
					{
						entry.ApplyFilter(kind, objectName);
					}
					return;
				}
				SchemaEntry schemaEntry = this.FindEntry(schemaName);
				if (schemaEntry != null)
				{
					schemaEntry.ApplyFilter(kind, objectName);
				}
			}
		}

		/// <summary>
		/// Returns null for an uncached schema and never creates an entry; Register is the only
		/// method here that creates one.
		/// </summary>
		public SchemaEntry FindEntry(string schemaName)
		{
			SchemaEntry entry = null;
			string key = SchemaCache.NormalizeKey(schemaName);
			if (this.entries.ContainsKey(key))
			{
				entry = this.entries.GetItem(key);
			}
			return entry;
		}

		/// <summary>
		/// Copies the entries into a new list, so callers loop over that list rather than over the
		/// hashtable itself.
		/// </summary>
		private RecordList<SchemaEntry> GetEntries()
		{
			RecordList<SchemaEntry> list = new RecordList<SchemaEntry>();
			IValueSource keys = this.entries.GetKeyList();
			while (keys.YO())
			{
				string key = (string)keys.Yi();
				list.Add(this.entries.GetItem(key));
			}
			return list;
		}

		/// <summary>
		/// Sets the load state of table-type buckets in one schema, or in every cached schema when
		/// schemaName is null. Schemas registered later do not receive this state.
		/// </summary>
		public void Select(string schemaName, string[] tableTypes, LoadState state)
		{
			this.ApplyState(MetadataObjectKind.Table, state, schemaName, tableTypes);
		}

		/// <summary>
		/// This does not remove anything. It sets the procedure load state (kind Procedure) for one
		/// schema or for all of them, which decides whether an empty procedure lookup counts as a
		/// definite answer.
		/// </summary>
		public void Drop(string schemaName, LoadState state)
		{
			this.ApplyState(MetadataObjectKind.Procedure, state, schemaName, null);
		}

		/// <summary>
		/// For the Schema kind the key comes from objectName, the schema's own name, and any
		/// existing entry is replaced by a fresh SchemaEntry, which discards the tables and
		/// procedures cached under it. For any other kind the object is filed under schemaName, and
		/// a placeholder entry is created if the schema is not cached yet.
		/// </summary>
		public void Register(MetadataObjectKind kind, string schemaName, string objectName, object info)
		{
			string key;
			SchemaEntry entry;
			if (kind == MetadataObjectKind.Schema)
			{
				key = SchemaCache.NormalizeKey(objectName);
				if (!this.entries.ContainsKey(key))
				{
					// info must be a SchemaInfo here; any other object makes the cast throw
					// InvalidCastException.
					this.entries.Put(key, new SchemaEntry((SchemaInfo)info, this.connection));
				}
				else
				{
					this.entries.Remove(key);
					this.entries.Put(key, new SchemaEntry((SchemaInfo)info, this.connection));
				}
			}
			else
			{
				entry = null;
				key = SchemaCache.NormalizeKey(schemaName);
				if (!this.entries.ContainsKey(key))
				{
					// The placeholder's SchemaInfo takes the catalog name, or null when there is
					// no catalog. Creating it does not change State.
					entry = new SchemaEntry(new SchemaInfo((this.catalog == null ? null : this.catalog.GetCatalogName()), schemaName, null), this.connection);
					this.entries.Put(key, entry);
				}
				else
				{
					entry = this.entries.GetItem(key);
				}
				// SchemaEntry.AddItem only stores the Table and Procedure kinds, so objects of any
				// other kind are dropped silently.
				entry.AddItem(kind, objectName, info);
			}
		}

		/// <summary>
		/// A null result means "not answerable from the cache"; an empty list means the cache knows
		/// there is nothing. A named schema selects only its own entry, and a null name selects all
		/// entries.
		/// </summary>
		public RecordList<object> Query(MetadataObjectKind kind, string schemaName, string objectName, string[] tableTypes)
		{
			RecordList<object> result;
			RecordList<SchemaEntry> selected = new RecordList<SchemaEntry>();
			if (schemaName != null)
			{
				SchemaEntry schemaEntry = this.FindEntry(schemaName);
				if (schemaEntry != null)
				{
					selected.Add(schemaEntry);
				}
			}
			else
			{
				selected.AddRange(this.GetEntries());
			}
			if (kind == MetadataObjectKind.Schema)
			{
				// Listing every schema needs State Complete, while a named lookup can be answered
				// by a hit. For example, with a null schemaName and State Partial the result is
				// null even when entries exist.
				if (schemaName != null || this.State == LoadState.Complete)
				{
					// For example, when State is Complete and the named schema is not cached, the
					// result is an empty list, meaning that the schema is known not to exist.
					if (selected.CountItems() != 0 || this.State == LoadState.Complete)
					{
						RecordList<object> schemas = new RecordList<object>();
						foreach (SchemaEntry entry in selected)
						{
							schemas.Add(entry.GetSchema());
						}
						result = schemas;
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
			else if (schemaName != null || this.State == LoadState.Complete)
			{
				// Unlike the schema branch, an empty selection gives null here even when State is
				// Complete, so a missing schema never yields an empty object list.
				if (selected.CountItems() != 0)
				{
					RecordList<object> items = new RecordList<object>();
					foreach (SchemaEntry entry in selected)
					{
						RecordList<object> fetched = entry.Fetch(kind, objectName, tableTypes);
						// If any one schema cannot vouch for its part, the whole answer becomes
						// null and the items already gathered are discarded, so callers never
						// receive a partial union.
						if (fetched == null)
						{
							result = null;
							return result;
						}
						else
						{
							items.AddRange(fetched);
						}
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
			return result;
		}

		/// <summary>
		/// Shared by Select and Drop. A named schema that is not cached is skipped rather than
		/// created.
		/// </summary>
		private void ApplyState(MetadataObjectKind kind, LoadState state, string schemaName, string[] tableTypes)
		{
			SchemaEntry entry;
			if (schemaName != null)
			{
				entry = this.FindEntry(schemaName);
				if (entry != null)
				{
					entry.SetState(kind, state, tableTypes);
				}
			}
			else
			{
				foreach (SchemaEntry schemaEntry in this.GetEntries())
				{
					schemaEntry.SetState(kind, state, tableTypes);
				}
			}
		}
	}

	/// <summary>
	/// Cache for a single schema. Procedures sit in one collection with their own load state;
	/// tables sit in TypeEntry buckets keyed by upper-cased table type, and each bucket has its own
	/// status.
	/// </summary>
	internal sealed class SchemaEntry
	{
		/// <summary>
		/// This load state covers procedures only; table completeness is tracked per TypeEntry.
		/// </summary>
		private LoadState state;

		private SchemaInfo schema;

		private ColumnCollection procedures;

		private TypedHashtable<string, TypeEntry> typeEntries;

		private DataConnection connection;

		/// <summary>
		/// Creates buckets in advance for every table type and view type that the connection's
		/// table-type extension reports, keyed in upper case, so those types exist with status None
		/// before any table is registered.
		/// </summary>
		internal SchemaEntry(SchemaInfo schema, DataConnection connection)
		{
			this.schema = schema;
			this.state = LoadState.None;
			this.procedures = new ColumnCollection();
			this.connection = connection;
			this.typeEntries = new TypedHashtable<string, TypeEntry>();
			ITableTypeExtension tableTypeExtension = connection.GetTableTypeExtension();

			String[] tableTypes = tableTypeExtension.GetTableTypes();
			for (int i = 0; i < tableTypes.Length; ++i)
			{
				typeEntries.Put(tableTypes[i].ToUpper(), new TypeEntry(tableTypes[i]));
			}
			tableTypes = tableTypeExtension.GetViewTypes();
			for (int i = 0; i < tableTypes.Length; ++i)
			{
				typeEntries.Put(tableTypes[i].ToUpper(), new TypeEntry(tableTypes[i]));
			}
		}

		/// <summary>
		/// A named lookup answers with its hit, or with an empty list only when state is Complete.
		/// Listing everything needs Complete. For example, with state Partial a missing name gives
		/// null, while with state Complete it gives an empty list.
		/// </summary>
		private static RecordList<object> CollectItems(LoadState state, string name, ColumnCollection items)
		{
			RecordList<object> result;
			RecordList<object> found = new RecordList<object>();
			if (name != null)
			{
				string key = SchemaCache.NormalizeKey(name);
				if (items.ContainsKey(key))
				{
					found.Add(items.W(key));
				}
			}
			else
			{
				IValueSource keys = items.G();
				while (keys.YO())
				{
					found.Add(items.W(keys.Yi()));
				}
			}
			if (name != null || state == LoadState.Complete)
			{
				if (found.CountItems() != 0 || state == LoadState.Complete)
				{
					result = found;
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
			return result;
		}

		public SchemaInfo GetSchema()
		{
			SchemaInfo schemaInfo = this.schema;
			return schemaInfo;
		}

		/// <summary>
		/// The Table and View kinds only reach the buckets under the fixed keys "TABLE" and "VIEW",
		/// so buckets for other types are left alone. A null name clears the bucket back to None,
		/// and a named object is removed with the bucket marked Partial. Procedures follow the same
		/// pattern inline.
		/// </summary>
		public void ApplyFilter(MetadataObjectKind kind, string name)
		{
			if (kind == MetadataObjectKind.Table)
			{
				if (this.typeEntries.ContainsKey("TABLE"))
				{
					TypeEntry item = this.typeEntries.GetItem("TABLE");
					item.RemoveItem(name);
				}
			}
			else if (kind == MetadataObjectKind.View)
			{
				if (this.typeEntries.ContainsKey("VIEW"))
				{
					TypeEntry item1 = this.typeEntries.GetItem("VIEW");
					item1.RemoveItem(name);
				}
			}
			else if (kind == MetadataObjectKind.Procedure)
			{
				if (name == null)
				{
					this.procedures = new ColumnCollection();
					this.state = LoadState.None;
				}
				else
				{
					string key = SchemaCache.NormalizeKey(name);
					ColumnCollection copy = (ColumnCollection)this.procedures.Clone();
					copy.Remove(key);
					this.procedures = copy;
					// The procedures that remain are still valid, so the set becomes Partial
					// rather than None.
					this.state = LoadState.Partial;
				}
			}
		}

		/// <summary>
		/// A bucket that is already Complete, and a procedure state that is already Complete, are
		/// never lowered by this method; only ApplyFilter lowers them. Views are not a separate
		/// kind here: they are reached as table-type buckets through the Table kind.
		/// </summary>
		public void SetState(MetadataObjectKind kind, LoadState newState, string[] tableTypes)
		{
			if (kind == MetadataObjectKind.Table)
			{
				foreach (TypeEntry entry in this.GetTypeEntries(tableTypes))
				{
					if (entry.Status == LoadState.Complete)
					{
						continue;
					}
					entry.Status = newState;
				}
			}
			else if (kind == MetadataObjectKind.Procedure && this.state != LoadState.Complete)
			{
				this.state = newState;
			}
		}

		/// <summary>
		/// For the Table kind, info must be a TableInfo and its type chooses the bucket.
		/// Registering an object never changes a bucket's status or the procedure state.
		/// </summary>
		public void AddItem(MetadataObjectKind kind, string name, object info)
		{
			if (kind == MetadataObjectKind.Table)
			{
				TypeEntry item = null;
				string tableType = ((TableInfo)info).GetTableType();
				// A table with no type is filed under "TABLE". An upper-cased type with no
				// matching bucket gets a new bucket of its own.
				if (tableType == null)
				{
					tableType = "TABLE";
				}
				else
				{
					tableType = tableType.ToUpper();
				}
				if (this.typeEntries.ContainsKey(tableType))
				{
					item = this.typeEntries.GetItem(tableType);
				}
				else
				{
					item = new TypeEntry(tableType);
					this.typeEntries.Put(tableType, item);
				}
				item.SetItem(name, info);
			}
			else if (kind == MetadataObjectKind.Procedure)
			{
				string key = SchemaCache.NormalizeKey(name);
				if (this.procedures.ContainsKey(key))
				{
					this.procedures.Remove(key);
					this.procedures.o(key, info);
				}
				else
				{
					this.procedures.o(key, info);
				}
			}
		}

		/// <summary>
		/// Only the Procedure and Table kinds are served. View and every other kind return null,
		/// which Query treats as "not cached", so views must be requested through the Table kind
		/// with a view type in tableTypes.
		/// </summary>
		public RecordList<object> Fetch(MetadataObjectKind kind, string name, string[] tableTypes)
		{
			RecordList<object> result;
			if (kind == MetadataObjectKind.Procedure)
			{
				result = this.FetchProcedures(name);
			}
			else if (kind != MetadataObjectKind.Table)
			{
				result = null;
			}
			else
			{
				result = this.FetchTables(name, tableTypes);
			}
			return result;
		}

		/// <summary>
		/// Requested types are upper-cased, and types with no bucket are skipped without notice. A
		/// null array, or one whose first element is null, selects every bucket.
		/// </summary>
		private RecordList<TypeEntry> GetTypeEntries(string[] tableTypes)
		{
			RecordList<TypeEntry> list = new RecordList<TypeEntry>();
			if (tableTypes != null && tableTypes[0] != null)
			{
				int length = tableTypes.Length;
				for (int i = 0; i < length; i++)
				{
					string upper = tableTypes[i].ToUpper();
					if (!this.typeEntries.ContainsKey(upper))
					{
						continue;
					}
					list.Add(this.typeEntries.GetItem(upper));
				}
			}
			else
			{
				IValueSource keys = this.typeEntries.GetKeyList();
				while (keys.YO())
				{
					list.Add(this.typeEntries.GetItem((string)keys.Yi()));
				}
			}
			return list;
		}

		private RecordList<object> FetchProcedures(string name)
		{
			RecordList<object> result = SchemaEntry.CollectItems(this.state, name, this.procedures);
			return result;
		}

		/// <summary>
		/// Here an empty tableTypes array counts as asking for no types, so the loop gathers
		/// nothing and returns an empty list rather than null. A null array, or a null first
		/// element, means every bucket.
		/// </summary>
		private RecordList<object> FetchTables(string name, string[] tableTypes)
		{
			RecordList<object> result;
			RecordList<object> items = new RecordList<object>();
			RecordList<string> typeNames = new RecordList<string>();
			if (tableTypes != null && (tableTypes.Length == 0 || tableTypes[0] != null))
			{
				int length = tableTypes.Length;
				for (int i = 0; i < length; i++)
				{
					typeNames.Add(tableTypes[i].ToUpper());
				}
			}
			else
			{
				IValueSource keys = this.typeEntries.GetKeyList();
				while (keys.YO())
				{
					typeNames.Add((string)keys.Yi());
				}
			}
			for (int j = 0; j < typeNames.CountItems(); j++)
			{
				string typeName = typeNames.GetAt(j);
				// A requested type with no bucket adds nothing and does not turn the result into
				// null.
				if (!this.typeEntries.ContainsKey(typeName))
				{
					continue;
				}
				TypeEntry item = this.typeEntries.GetItem(typeName);
				RecordList<object> fetched = item.GetItems(name);
				// One bucket that cannot vouch for its part makes the whole table answer null, in
				// the same way as Query.
				if (fetched == null)
				{
					result = null;
					return result;
				}
				else
				{
					items.AddRange(fetched);
				}
			}
			result = items;
			return result;
		}
	}

	/// <summary>
	/// A bucket for tables of one type, keyed by normalized name. Status is public and is written
	/// by SchemaEntry.SetState as well as by RemoveItem.
	/// </summary>
	internal sealed class TypeEntry
	{
		public LoadState Status;

		private string typeName;

		private ColumnCollection items;

		public TypeEntry(string typeName)
		{
			this.typeName = typeName;
			this.items = new ColumnCollection();
			this.Status = LoadState.None;
		}

		public void SetItem(string name, object info)
		{
			string key = SchemaCache.NormalizeKey(name);
			if (this.items.ContainsKey(key))
			{
				this.items.Remove(key);
				this.items.o(key, info);
			}
			else
			{
				this.items.o(key, info);
			}
		}

		/// <summary>
		/// Uses the same rule as SchemaEntry.CollectItems: a named hit is always returned, while an
		/// empty or unfiltered answer needs Status Complete.
		/// </summary>
		public RecordList<object> GetItems(string name)
		{
			RecordList<object> result;
			RecordList<object> found = new RecordList<object>();
			if (name != null)
			{
				string key = SchemaCache.NormalizeKey(name);
				if (this.items.ContainsKey(key))
				{
					found.Add(this.items.W(key));
				}
			}
			else
			{
				IValueSource keys = this.items.G();
				while (keys.YO())
				{
					found.Add(this.items.W(keys.Yi()));
				}
			}
			if (name != null || this.Status == LoadState.Complete)
			{
				if (found.CountItems() != 0 || this.Status == LoadState.Complete)
				{
					result = found;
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
			return result;
		}

		/// <summary>
		/// A null name clears the bucket and resets it to None. A named removal sets Partial even
		/// when the bucket was None; the two states behave the same in GetItems, which only checks
		/// for Complete.
		/// </summary>
		public void RemoveItem(string name)
		{
			if (name == null)
			{
				this.items = new ColumnCollection();
				this.Status = LoadState.None;
			}
			else
			{
				string key = SchemaCache.NormalizeKey(name);
				ColumnCollection copy = (ColumnCollection)this.items.Clone();
				copy.Remove(key);
				this.items = copy;
				this.Status = LoadState.Partial;
			}
		}
	}

	/// <summary>
	/// Assigns each new column name the next dense ordinal and records it under both its exact
	/// spelling and its lower-case form. The class also holds a list of value-node parts.
	/// </summary>
	internal class ColumnMap
	{
		private SqlTable table;

		private ColumnInfoCollection columns;

		private RecordList<IValueNode> parts;

		private ColumnCollection nameMap;

		/// <summary>
		/// Usually holds two keys per column, the exact and the lower-case spelling, so its size is
		/// not the column count; Count reads nameMap instead.
		/// </summary>
		private TypedHashtable<string, int> ordinals;

		public ColumnMap(SqlTable table, RecordList<ColumnInfo> columnInfos)
		{
			this.table = table;
			this.ordinals = new TypedHashtable<string, int>();
			this.parts = new RecordList<IValueNode>();
			if (columnInfos != null)
			{
				foreach (ColumnInfo value in columnInfos)
				{
					this.AddColumn(value);
				}
			}
		}

		/// <summary>
		/// Returns 0 until the first column is added, because nameMap is only created at that
		/// point.
		/// </summary>
		public int Count()
		{
			int count = (this.nameMap == null ? 0 : this.nameMap.e());
			return count;
		}

		/// <summary>
		/// A name is refused when either its exact form or its lower-case form is already present.
		/// For example, adding "ID" gives ordinal 0 with keys "ID" and "id", adding "Name" gives 1,
		/// and then adding "id" returns false.
		/// </summary>
		public bool AddColumn(ColumnInfo columnInfo)
		{
			string columnName = columnInfo.GetColumnName();
			bool added;
			if (!this.ordinals.ContainsKey(columnName))
			{
				string lower = columnName.ToLower();
				if (!this.ordinals.ContainsKey(lower))
				{
					// The ordinal is the column count before the add, which keeps the ordinals
					// zero-based and gapless.
					int ordinal = (this.columns == null ? 0 : this.columns.Count());
					this.ordinals.Put(columnName, ordinal);
					this.ordinals.Put(lower, ordinal);
					if (this.nameMap == null)
					{
						this.nameMap = new ColumnCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.nameMap.o(lower, (object)ordinal);
					this.columns.AddItem(columnInfo);
					this.columns.ResetIndex();
					added = true;
					return added;
				}
				else
				{
					added = false;
					return added;
				}
			}
			else
			{
				added = false;
				return added;
			}
		}

		/// <summary>
		/// Applies the same duplicate rules as AddColumn and builds the ColumnInfo from the column
		/// name, passed as both constructor arguments.
		/// </summary>
		public bool AddSqlColumn(SqlColumn column)
		{
			string columnName = column.GetColumnName();
			if (!this.ordinals.ContainsKey(columnName))
			{
				string lower = columnName.ToLower();
				if (!this.ordinals.ContainsKey(lower))
				{
					int ordinal = (this.columns == null ? 0 : this.columns.Count());
					this.ordinals.Put(columnName, ordinal);
					this.ordinals.Put(lower, ordinal);
					if (this.nameMap == null)
					{
						this.nameMap = new ColumnCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.nameMap.o(lower, (object)ordinal);
					this.columns.AddItem(new ColumnInfo(columnName, columnName));
					this.columns.ResetIndex();
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Applies the same rules as AddColumn for a bare name.
		/// </summary>
		public bool AddName(string name)
		{
			if (!this.ordinals.ContainsKey(name))
			{
				string lower = name.ToLower();
				if (!this.ordinals.ContainsKey(lower))
				{
					int ordinal = (this.columns == null ? 0 : this.columns.Count());
					this.ordinals.Put(name, ordinal);
					this.ordinals.Put(lower, ordinal);
					if (this.nameMap == null)
					{
						this.nameMap = new ColumnCollection();
					}
					if (this.columns == null)
					{
						this.columns = new ColumnInfoCollection();
					}
					this.nameMap.o(lower, (object)ordinal);
					this.columns.AddItem(new ColumnInfo(name, name));
					this.columns.ResetIndex();
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Tries the exact spelling first, then the lower-case form, and returns -1 when neither is
		/// present. For example, after "Name" is added as ordinal 1, IndexOf("NAME") misses on the
		/// exact key but finds "name" and returns 1.
		/// </summary>
		public int IndexOf(string name)
		{
			int index;
			if (!this.ordinals.ContainsKey(name))
			{
				string lower = name.ToLower();
				if (!this.ordinals.ContainsKey(lower))
				{
					index = -1;
				}
				else
				{
					index = this.ordinals.GetItem(lower);
				}
			}
			else
			{
				index = this.ordinals.GetItem(name);
			}
			return index;
		}

		public ColumnCollection GetNameMap()
		{
			ColumnCollection map = this.nameMap;
			return map;
		}

		public SqlTable GetTable()
		{
			SqlTable sqlTable = this.table;
			return sqlTable;
		}

		/// <summary>
		/// Returns the registered columns when there are any. Otherwise it builds ColumnInfos from
		/// the first part's GetNames, and it returns an empty array when there are no parts either.
		/// </summary>
		public ColumnInfo[] GetColumns()
		{
			RecordList<ColumnInfo> list = new RecordList<ColumnInfo>();
			if (this.columns != null)
			{
				ColumnInfo[] columnInfoArray = this.columns.ToArray();
				return columnInfoArray;
			}
			else
			{
				if (this.parts.CountItems() > 0)
				{
					string[] names = this.parts.GetAt(0).GetNames();
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						list.Add(new ColumnInfo(name, name));
					}
				}
				ColumnInfo[] columnInfoArray1 = (ColumnInfo[])list.ToTypedArray(typeof(ColumnInfo));
				return columnInfoArray1;
			}
		}

		/// <summary>
		/// Returns a new list, so adding to it or clearing it does not change this map's parts.
		/// </summary>
		public RecordList<IValueNode> GetParts()
		{
			RecordList<IValueNode> list = new RecordList<IValueNode>();
			foreach (IValueNode part in this.parts)
			{
				list.Add(part);
			}
			RecordList<IValueNode> result = list;
			return result;
		}

		public void AddPart(IValueNode part)
		{
			this.parts.Add(part);
		}

		public void AddCondition(ValueList values)
		{
			// Passes the current nameMap, which is still null if no column has been added yet.
			IValueNode node = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.nameMap, values, (ValueList)null)), true);
			this.AddPart(node);
		}

		/// <summary>
		/// Removes only the parts; columns and ordinals stay in place.
		/// </summary>
		public void Clear()
		{
			this.parts.Clear();
		}
	}

	/// <summary>
	/// A string store shared by name: every call to GetInstance with the same name returns the same
	/// instance for the life of the process.
	/// </summary>
	internal sealed class SettingsCache : IKeyValueStore
	{
		private static object syncRoot;

		private static TypedHashtable<string, SettingsCache> instances;

		private TypedHashtable<string, string> values = new TypedHashtable<string, string>();

		static SettingsCache()
		{
			SettingsCache.syncRoot = new object();
			SettingsCache.instances = new TypedHashtable<string, SettingsCache>();
		}

		public SettingsCache()
		{
		}

		/// <summary>
		/// The first check runs without the lock. The second check inside the lock makes a caller
		/// that waited on the lock reuse the instance created in the meantime rather than replace
		/// it.
		/// </summary>
		public static SettingsCache GetInstance(string name)
		{
			SettingsCache instance;
			if (!SettingsCache.instances.ContainsKey(name))
			{
				lock (SettingsCache.syncRoot)
				{
					if (!SettingsCache.instances.ContainsKey(name))
					{
						SettingsCache created = new SettingsCache();
						SettingsCache.instances.Put(name, created);
						instance = created;
					}
					else
					{
						instance = SettingsCache.instances.GetItem(name);
					}
				}
				return instance;
			}
			else
			{
				instance = SettingsCache.instances.GetItem(name);
				return instance;
			}
		}

		public bool HasSetting(string name)
		{
			bool result = true;
			return result;
		}

		public string GetValue(string name)
		{
			string value;
			// Names that were never set give null.
			if (this.values.ContainsKey(name))
			{
				value = this.values.GetItem(name);
			}
			else
			{
				value = null;
			}
			return value;
		}

		public void SetNumber(string name, int value)
		{
		}

		public void SetValue(string name, string value)
		{
			this.values.Put(name, value);
		}

		public void Delete(string name)
		{
		}
	}

	/// <summary>
	/// Resolves a column by position: columnInfos is read at the index the column has in columns,
	/// so the two must line up and columnInfos must be at least as long. The table argument is not
	/// used.
	/// </summary>
	internal sealed class IndexedColumnResolver : ColumnResolverBase
	{
		private ColumnInfo[] columnInfos;

		private SqlCollection<SqlColumn> columns;

		public IndexedColumnResolver(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
		{
			this.columns = columns;
			this.columnInfos = columnInfos;
		}

		public override ColumnInfo FindColumnInfo(SqlTable table, SqlColumn column)
		{
			ColumnInfo columnInfo;
			int index = this.columns.IndexOf(column);
			// A negative index means the column is not in the collection, and null is returned.
			if (index <= -1)
			{
				columnInfo = null;
			}
			else
			{
				columnInfo = this.columnInfos[index];
			}
			return columnInfo;
		}
	}
    
	/// <summary>
	/// Resolves a SqlColumn to a ColumnInfo by first choosing the group for its table and then
	/// matching its name or alias within that group. Static helpers build ColumnInfo arrays and
	/// SELECT statements from column metadata.
	/// </summary>
	internal sealed class ColumnAliasResolver : ColumnResolverBase
	{
		/// <summary>
		/// Built on the first FindColumnInfo call from columnInfos and reused after that, so later
		/// changes to that array are not seen.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> columnsByTable;

		private ColumnInfo[] columnInfos;

		private bool useAliases;

		public ColumnAliasResolver(ColumnInfo[] columnInfos)
		{
			this.columnInfos = columnInfos;
			this.useAliases = false;
		}

		public void SetUseAliases(bool useAliases)
		{
			this.useAliases = useAliases;
		}

		/// <summary>
		/// When the column has no table, or its table's alias fails the StringUtil.Xh test,
		/// defaultTable is used. The group key is the table's alias, else its name, else the same
		/// fixed key GroupByTable uses for columns without a table alias.
		/// </summary>
		public override ColumnInfo FindColumnInfo(SqlTable defaultTable, SqlColumn column)
		{
			ColumnInfo columnInfo;
			if (this.columnsByTable == null)
			{
				this.columnsByTable = ColumnAliasResolver.GroupByTable(this.columnInfos);
			}
			string name = null;
			SqlTable table = column.GetTable();
			if (table == null || StringUtil.Xh(table.GetAlias()))
			{
				table = defaultTable;
			}
			if (table != null)
			{
				name = table.GetAlias();
				if (StringUtil.Xh(name))
				{
					name = table.GetName();
				}
			}
			if (StringUtil.Xh(name))
			{
				name = "__no_table_ref_#evdefen";
			}
			// The lookup key is lower-cased to match GroupByTable. The fixed key is already lower
			// case, so it still matches the form GroupByTable stores without lowering it.
			name = name.ToLower();
			ColumnInfoCollection item = null;
			if (this.columnsByTable.ContainsKey(name))
			{
				item = this.columnsByTable.GetItem(name);
			}
			if (item == null)
			{
				columnInfo = null;
				return columnInfo;
			}
			else
			{
				// Matching is by alias when useAliases is set or the column is not a
				// SqlGeneralColumn, as long as its alias passes the StringUtil.Xh test; otherwise
				// it is by column name.
				bool byAlias = this.useAliases;
				if (!byAlias && !(column is SqlGeneralColumn))
				{
					byAlias = true;
				}
				string alias = column.GetAlias();
				int ordinal = (!byAlias || StringUtil.Xh(alias) ? item.FindOrdinal(column.GetColumnName(), null) : item.FindOrdinal(null, alias));
				if (ordinal > -1)
				{
					columnInfo = item.GetAt(ordinal);
					return columnInfo;
				}
				else
				{
					columnInfo = null;
				}
			}
			return columnInfo;
		}

		/// <summary>
		/// The table name is the first non-null "TableName" value among the rows, and the loop
		/// stops at the next pass once one is found. If that value fails the StringUtil.Xh test,
		/// defaultTable is used. rows must hold at least as many rows as the ColumnInfos that are
		/// built, because each row is read by index.
		/// </summary>
		public static ColumnInfo[] GetColumnInfos(IDataConnection connection, string defaultTable, RecordList<IValueNode> rows)
		{
			string name = null;
			int num = 0;
			while (num < rows.CountItems())
			{
				if (name != null)
				{
					break;
				}
				name = rows.GetAt(num).GetValue("TableName");
				num++;
			}
			if (StringUtil.Xh(name))
			{
				name = defaultTable;
			}
			ScriptedConnection scriptedConnection = new ScriptedConnection(connection, null);
			ColumnInfo[] columnInfoArray = scriptedConnection.BuildColumnInfos(name, rows, false);
			ColumnInfo[] result = new ColumnInfo[columnInfoArray.Length];
			for (int i = 0; i < columnInfoArray.Length; i++)
			{
				ColumnInfo columnInfo = columnInfoArray[i];
				string baseColumnName = rows.GetAt(i).GetValue("BaseColumnName");
				// A row with no "BaseColumnName" falls back to the built column's own name.
				if (baseColumnName == null)
				{
					baseColumnName = columnInfo.GetColumnName();
				}
				result[i] = MetaInfo.CreateFrom(i, columnInfo.GetTableName(), columnInfo.GetTableName(), baseColumnName, columnInfo.GetColumnName(), columnInfo);
			}
			return result;
		}

		/// <summary>
		/// Throws when there is no metadata. With keysOnly set and no key columns, the SELECT is
		/// built with an empty column list rather than throwing. The FROM table uses the table's
		/// alias, or its name when the alias fails the StringUtil.Xh test.
		/// </summary>
		public static SqlQueryStatement BuildQuery(ColumnInfo[] columnInfos, SqlTable table, bool keysOnly, SqlStatement statement)
		{
			if (columnInfos == null || !(columnInfos.Length > 0))
			{
				throw ErrorFactory.o("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
			else
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columnInfos.Length; i++)
				{
					ColumnInfo columnInfo = columnInfos[i];
					if (!keysOnly || columnInfo.GetIsKey())
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string columnAlias = columnInfo.GetColumnAlias();
						if (statement != null)
						{
							if (!StringUtil.Xh(columnInfo.GetTableName()))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columnInfo.GetTableName());
								if (resolvedTable != null)
								{
									// Only the alias of the table resolved from the statement is
									// carried into the new column reference.
									sqlTable = new SqlTable(resolvedTable.GetAlias());
								}
							}
							if (!StringUtil.Xh(columnAlias))
							{
								sqlColumn = statement.GetResolvedColumn(columnInfo.GetTableName(), columnAlias);
							}
						}
						SqlGeneralColumn sqlGeneralColumn = null;
						if (sqlColumn == null)
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, columnInfo.GetColumnName());
						}
						else
						{
							// A column resolved from the statement keeps its own name and takes
							// the ColumnInfo's alias.
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), columnAlias);
						}
						sqlCollection.Add(sqlGeneralColumn);
					}
				}
				SqlQueryStatement sqlSelectStatement = new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(!StringUtil.Xh(table.GetAlias()) ? table.GetAlias() : table.GetName()), null, false, null, null, false, null);
				SqlQueryStatement sqlQueryStatement = sqlSelectStatement;
				return sqlQueryStatement;
			}
		}

		/// <summary>
		/// Because no statement is passed, neither tables nor columns are resolved: every column is
		/// a plain name with a null table.
		/// </summary>
		public static SqlParser CreateParser(ColumnInfoCollection columns, string tableName, bool keysOnly)
		{
			SqlParser sqlParser = ColumnAliasResolver.BuildParser(columns, tableName, keysOnly, null);
			return sqlParser;
		}

		/// <summary>
		/// Does the same as BuildQuery but reads the ColumnInfoCollection by index, uses the value
		/// from IndexOfItem as the alias, and uses tableName unchanged for FROM. An empty
		/// collection throws the same error.
		/// </summary>
		public static SqlParser BuildParser(ColumnInfoCollection columns, string tableName, bool keysOnly, SqlStatement statement)
		{
			if (columns.IsEmpty())
			{
				throw ErrorFactory.o("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
			else
			{
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columns.Count(); i++)
				{
					if (!keysOnly || columns.IsKeyAt(i))
					{
						SqlTable sqlTable = null;
						SqlColumn sqlColumn = null;
						string alias = columns.IndexOfItem(i);
						if (statement != null)
						{
							if (!StringUtil.Xh(columns.TableNameAt(i)))
							{
								SqlTable resolvedTable = statement.GetResolvedTable(columns.TableNameAt(i));
								if (resolvedTable != null)
								{
									sqlTable = new SqlTable(resolvedTable.GetAlias());
								}
							}
							if (!StringUtil.Xh(alias))
							{
								sqlColumn = statement.GetResolvedColumn(columns.TableNameAt(i), alias);
							}
						}
						SqlGeneralColumn sqlGeneralColumn = null;
						if (sqlColumn == null)
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, columns.ColumnNameAt(i));
						}
						else
						{
							sqlGeneralColumn = new SqlGeneralColumn(sqlTable, sqlColumn.GetColumnName(), alias);
						}
						sqlCollection.Add(sqlGeneralColumn);
					}
				}
				SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(sqlCollection, null, null, null, null, false, new SqlTable(tableName), null, false, null, null, false, null);
				SqlParser sqlParser = new SqlParser(sqlSelectStatement);
				return sqlParser;
			}
		}

		/// <summary>
		/// Groups the columns in their input order under the lower-case table alias. When a group
		/// is first created, it is also registered under the lower-case "InternalTableName" of that
		/// first column, so both keys lead to the same collection.
		/// </summary>
		private static TypedHashtable<string, ColumnInfoCollection> GroupByTable(ColumnInfo[] columnInfos)
		{
			TypedHashtable<string, ColumnInfoCollection> result;
			TypedHashtable<string, ColumnInfoCollection> groups = new TypedHashtable<string, ColumnInfoCollection>();
			if (columnInfos != null)
			{
				for (int i = 0; i < columnInfos.Length; i++)
				{
					ColumnInfo columnInfo = columnInfos[i];
					string tableAlias = columnInfo.GetTableAlias();
					string lower = (StringUtil.Xh(tableAlias) ? "__no_table_ref_#evdefen" : tableAlias.ToLower());
					ColumnInfoCollection item = null;
					if (!groups.ContainsKey(lower))
					{
						item = new ColumnInfoCollection();
						groups.Put(lower, item);
						string extraInfo = columnInfo.GetExtraInfo("InternalTableName");
						if (!StringUtil.Xh(extraInfo))
						{
							string lower1 = extraInfo.ToLower();
							groups.Put(lower1, item);
						}
					}
					else
					{
						item = groups.GetItem(lower);
					}
					item.AddItem(columnInfo);
				}
				result = groups;
			}
			else
			{
				result = groups;
			}
			return result;
		}
	}
}
