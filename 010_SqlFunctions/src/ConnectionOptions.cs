/*
 * Lists Elasticsearch indexes, types and aliases as tables and resolves the AWS credentials used
 * to sign those requests. JsonSchemaParser.Apply sends one GET to the _mapping or _alias endpoint
 * and registers itself as the request's sink. Its HandleName, HandleValue and HandleEnd handlers
 * walk the JSON response, recording each table, nested object and join relation in a
 * TableRegistry. Apply then pushes one result row per registry entry. AwsCredentialsResolver
 * merges connection properties and an optional credentials-file profile into request settings, and
 * caches temporary keys on the connection. The two STS request classes fetch those temporary keys.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Plain property holder: each getter returns the field set by its paired setter, e.g.
	/// ClearChildren returns the value stored by SetFlagged and GetNodeKind returns the value
	/// stored by SetDescription.
	/// </summary>
	internal sealed class ConnectionOptions : JsonNodeBase<ConnectionOptions>
	{
		/// <summary>
		/// Starts as true until AddChild stores another value.
		/// </summary>
		private bool hasChildren = true;
		private string parent = "";
		private string description = "";
		/// <summary>
		/// AddPair writes here through Put, and GetTextValue hands out this same table instance, so
		/// a caller's edits to it reach this object.
		/// </summary>
		private TypedHashtable<string, string> pairs = new TypedHashtable<string, string>();
		private bool flagged = false;

		public ConnectionOptions()
		{
		}

		public ConnectionOptions(int nodeKind, string name):
			base(nodeKind, name)
		{
		}

		public override ConnectionOptions CloneNode(ConnectionOptions node)
		{
			return null;
		}

		public bool GetChildren()
		{
			return hasChildren;
		}

		public void AddChild(bool value)
		{
			hasChildren = value;
		}

		public bool ClearChildren()
		{
			return flagged;
		}

		public void SetFlagged(bool value)
		{
			flagged = value;
		}

		public string GetParent()
		{
			return parent;
		}

		public void SetParent(string value)
		{
			parent = value;
		}

		public string GetNodeKind()
		{
			return description;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public void AddPair(string key, string value)
		{
			pairs.Put(key, value);
		}

		public TypedHashtable<string, string> GetTextValue()
		{
			return pairs;
		}
	}

	/// <summary>
	/// Builds the table list from the mapping or alias response: Apply issues the request, the
	/// three handlers fill tableRegistry while the response is read, and Apply turns the registry
	/// into result rows.
	/// </summary>
	internal class JsonSchemaParser : ElasticsearchConnection2, ITextSource, IListener, IEventHandler
	{
		/// <summary>
		/// Read from the getviews item; when true, the _alias endpoint is queried and alias names
		/// replace index names as table paths.
		/// </summary>
		internal Boolean useViews = false;
		internal String[] schemaNames = null;
		/// <summary>
		/// Numeric data model from ParseDataModel. Any nonzero value enables nested handling: 1
		/// appends nested paths to the owning table's jsonpath, and 2 registers each nested object
		/// as a child table.
		/// </summary>
		internal int dataModel = 0;
		/// <summary>
		/// Name of the top-level object currently being read; HandleEnd clears it once depth is
		/// below zero so the next top-level name is taken.
		/// </summary>
		internal String currentTable = "";

		// Tracks level of nested Elements/JSON objects
		internal int depth = -1;

		// Tracks the name of the object at each level
		internal String currentKey = "";

		// JSONPath Tracking Variables
		internal String currentPath = "";
		/// <summary>
		/// Type recorded for tables in the current index: the type name for version 6, or _doc when
		/// a version 7+ mapping goes straight to properties.
		/// </summary>
		internal String currentDocType = "";
		/// <summary>
		/// Set once a field of type join is seen, so later names and values under a relations key
		/// become child tables; cleared when depth returns to 0.
		/// </summary>
		internal bool inRelationsBlock = false;
		/// <summary>
		/// Reused for each nested path; HandleValue resets its length before building.
		/// </summary>
		internal SqlTextBuilder pathBuilder = new SqlTextBuilder();

		// Parent Table Tracking Variables
		internal int nestingIndex = -1;
		/// <summary>
		/// For each open nested table level, the depth at which HandleEnd closes that level; the
		/// arrays have a fixed 24 slots.
		/// </summary>
		internal int[] levelDepths = new int[24];
		/// <summary>
		/// Registry index of the table that owns the nested level at the same slot, used as the
		/// parent of the next nested table.
		/// </summary>
		internal int[] parentIds = new int[24];
		/// <summary>
		/// Created by Apply for each run with the same version value, which its renaming rule
		/// depends on.
		/// </summary>
		internal TableRegistry tableRegistry;

		public JsonSchemaParser()
		{
		}

		public String GetText()
		{
			String str = "";
			return str;
		}

		/// <summary>
		/// Reads connection settings, builds and signs the mapping request, streams the response
		/// through this object's handlers, and emits one row per registered table. A stored Failure
		/// is thrown only after every row has been pushed.
		/// </summary>
		public void Apply(IScriptContext context)
		{
			base.Request = context;
			// Elapsed holds the server version parsed from esversion, falling back to
			// DefaultVersion; every version test in this class and in the registry reads it.
			Elapsed = StringUtil.ToDouble(base.Request.GetItemText("esversion"), ElasticsearchConnection2.DefaultVersion);
			tableRegistry = new TableRegistry(Elapsed);

			useViews = StringUtil.ToBool(base.Request.GetItemText("getviews"), false);

			dataModel = ParseDataModel(StringUtil.DefaultIfEmpty(base.Request.GetItemText("datamodel"), "DOCUMENT"));

			if (!StringUtil.IsNullOrEmpty(base.Request.GetItemText("schemas")))
			{
				// The schemas item is split on commas; an empty or missing value leaves
				// schemaNames null.
				schemaNames = StringUtil.Split(base.Request.GetItemText("schemas"), true, ",");
			}

			// Default the schema name.
			if (Elapsed >= ElasticsearchConnection2.Version6 && (schemaNames == null || schemaNames.Length == 0)) {
				// Version 6+ code reads schemaNames[0] as the schema of every table it registers,
				// so a single default schema is supplied when none was given.
				schemaNames = new String[] { "Elasticsearch" };
			}

			String str = ElasticsearchConnection2.GetBaseUrl(base.Request.GetOutputItem());

			// Below version 6, a single schema scopes the request to that index, e.g. base URL +
			// "logs/" + "_mapping".
			if (Elapsed < ElasticsearchConnection2.Version6 && schemaNames != null && schemaNames.Length == 1) {
				str += StringUtil.UrlEncode(schemaNames[0]) + "/";
			}

			if (useViews)
			{
				str += "_alias";
			} else {
				str += "_mapping";
			}

			HttpRequestSettings cgiClient = new HttpRequestSettings(base.Request.GetOutputItem());
			cgiClient.Url(str);
			// Signs a GET with an empty body for the final URL, so the URL must be complete before
			// this call.
			SignAwsRequest(cgiClient, base.Request.GetOutputItem(), str, "GET", "");

			// The handlers read this session's entries by position, comparing them with key names
			// such as properties and relations, to learn the keys around the current value.
			DocumentWriter = new LineTextSession(this);
			DocumentWriter.SetFlag(false);
			DocumentWriter.Translate("CacheContent=False");

			HttpRequestEngine cLosureGetAndResponse = new HttpRequestEngine(cgiClient);
			// Routes the response into HandleName, HandleValue and HandleEnd, which fill
			// tableRegistry before the row loop runs.
			cLosureGetAndResponse.SetSecondarySink(this);
			try
			{
				cLosureGetAndResponse.GetRequest();
			} catch (Exception exception) {
				// A 405 from the alias endpoint ends the call with no rows and no error.
				if (useViews && cLosureGetAndResponse.GetStatusCode() == 405) {
					return;
				}
				// From version 5 a 404 also returns with no rows. Because this check comes first,
				// the missing-schema message below is only reached for versions under 5.
				if (Elapsed >= ElasticsearchConnection2.Version5 && cLosureGetAndResponse.GetStatusCode() == 404) {
					return;
				}
				if (schemaNames != null && schemaNames.Length == 1 && cLosureGetAndResponse.GetStatusCode() == 404) {
					// With exactly one schema requested, a 404 is reported as that schema not
					// existing, with the underlying message appended.
					throw new LogException("ElasticsearchTablesList", "The '" + schemaNames[0] + "' schema does not exist. (" + StringUtil.GetMessage(exception) + ")");
				}
				throw new LogException("ElasticsearchTablesList", StringUtil.GetMessage(exception));
			}
			finally
			{
				// Resets the request engine whether the request succeeded or failed.
				cLosureGetAndResponse.ResetState();
			}

			for (int i = 0; i < tableRegistry.GetCount();i++)
			{
				// Clears every field from the previous row first, because the parent and es_
				// columns are set only for some rows and would otherwise carry over.
				base.Request.GetResultItem().RemoveField("*");
				base.Request.GetResultItem().SetValue("schemaname", tableRegistry.GetSchemaName(i));
				base.Request.GetResultItem().SetValue("tablename", tableRegistry.GetTableName(i));
				base.Request.GetResultItem().SetValue("jsonpath", tableRegistry.GetJsonPath(i));
				base.Request.GetResultItem().SetValue("excludepaths", tableRegistry.GetExcludePaths(i));
				// A parent index of -1 marks a top-level table, which gets no parent columns.
				if (tableRegistry.GetParentIndex(i) >= 0) {
					base.Request.GetResultItem().SetValue("parenttablename", tableRegistry.GetTableName(tableRegistry.GetParentIndex(i)));
					base.Request.GetResultItem().SetValue("parenttablepath", tableRegistry.GetJsonPath(tableRegistry.GetParentIndex(i)));
				}
				// The es_ columns are filled only for version 6+, since older registrations leave
				// those columns null.
				if (Elapsed >= ElasticsearchConnection2.Version6)
				{
					base.Request.GetResultItem().SetValue("es_index", tableRegistry.GetEsIndex(i));
					base.Request.GetResultItem().SetValue("es_type", tableRegistry.GetEsType(i));
					base.Request.GetResultItem().SetValue("es_joinfield", tableRegistry.GetEsJoinField(i));
					base.Request.GetResultItem().SetValue("es_joinrelation", tableRegistry.GetEsJoinRelation(i));
				}
				base.Request.PushResult();
			}

			// Empties the registry so a later run starts from index -1 with no names taken.
			tableRegistry.Reset();

			if (Failure != null)
				throw Failure;
		}

		/// <summary>
		/// Handles one scalar value. Only version 6+ responses nested at least four levels deep are
		/// inspected, and surrounding quotes are stripped first. A type value decides join or
		/// nested handling, and other values inside a join block name relations.
		/// </summary>
		public void HandleValue(String String)
		{
			if (Elapsed >= ElasticsearchConnection2.Version6 && depth >= 4) {
				String String2 = StringUtil.Replace(String, "\"", "");
				if (currentKey.Equals("type"))
				{
					String String3 = String2.ToLower();
					if (String3.Equals("join")) {
						inRelationsBlock = true;
						// Removes the most recent registry entry by stepping currentIndex back;
						// the slot and its lookup name are not cleared.
						tableRegistry.Pop();
					} else if (dataModel != 0 && String3.Equals("nested")) {
						pathBuilder.SetLength(0);
						// We add 5 levels since a Nested Object is Type=Nested
						// Field=Properties Column=<nested obj>Field=Properties
						// Property=<col name> Property=Type Type=<the type>
						for (int i = Elapsed < 7 ? 5 : 4; i < (DocumentWriter.GetPosition() - 1); i++)
						{	
							if (!DocumentWriter.GetString(i).Equals("properties")) {
								if (pathBuilder.GetLength() > 0) {
									pathBuilder.Append("/");
								}
								pathBuilder.Append(DocumentWriter.GetString(i));
							}
						}
						if (dataModel == 2)
						{
							// The first nested level records depth 0 and the table of the current
							// index or alias as its parent; FindIndex returns -1 if that name was
							// never registered.
							if (nestingIndex < 0) {
								nestingIndex++;
								levelDepths[nestingIndex] = 0;
								parentIds[nestingIndex] = tableRegistry.FindIndex(currentPath);
							}
							// The nested table is named after the field holding the type key and
							// is registered under the parent of the current nesting level.
							int s = tableRegistry.PushTable(schemaNames[0], DocumentWriter.GetString(DocumentWriter.GetPosition() - 2), currentTable, currentDocType, null, null, pathBuilder.ToString(), parentIds[nestingIndex]);
							// The nested path is also listed as an exclude path of the parent, so
							// the parent's rows do not repeat the nested content.
							tableRegistry.AppendExcludePath(parentIds[nestingIndex], pathBuilder.ToString());
							nestingIndex++;
							// depth - 2 is reached again once HandleEnd has closed both the type
							// key and the nested field, and at that point this level is popped.
							levelDepths[nestingIndex] = depth - 2;
							parentIds[nestingIndex] = s;
						}
						else if (dataModel == 1)
						{
							// Data model 1 keeps one table per index and appends each nested path
							// to its jsonpath, comma separated.
							tableRegistry.AppendJsonPath(currentPath,pathBuilder.ToString());
						}
					}
				} else {
					if (inRelationsBlock) {
						// The key two back from the end is expected to be relations; when the
						// current key is empty, the offset moves one further back.
						int n = DocumentWriter.GetPosition() - 2;
						if (StringUtil.IsNullOrEmpty(currentKey)) {
							n--;
						}
						if (DocumentWriter.GetString(n).Equals("relations")) {
							// Each relation value becomes a child table named index_value. The key
							// before relations is stored as the join field, e.g. relations
							// {"question":"answer"} in index posts gives posts_answer.
							tableRegistry.AddTable(schemaNames[0], currentTable + "_" + String2, currentTable, currentDocType, DocumentWriter.GetString(n - 1), String2, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes one level. Below zero, the current top-level name is forgotten; otherwise depth
		/// drops by one. Nesting levels and the per-index state are then unwound to match.
		/// </summary>
		public void HandleEnd(String String)
		{
			if (depth < 0) {
				currentTable = "";
			} else {
				depth--;
			}
			// Leaves the innermost nested table once depth falls back to the value recorded when
			// that table was pushed.
			if (dataModel == 2 && nestingIndex >= 0 && levelDepths[nestingIndex] == depth)
			{
				nestingIndex--;
			}
			// Back at index level, so relation, path and doc-type state from the finished index
			// must not leak into the next one.
			if (Elapsed >= ElasticsearchConnection2.Version6 && depth == 0) {
				inRelationsBlock = false;
				currentPath = "";
				currentDocType = "";
			}
		}

		public void OnDocumentStart()
		{
		}

		public void OnDocumentEnd()
		{
		}

		public void OnArrayStart(String String)
		{
		}

		public void OnArrayEnd(String String)
		{
		}

		/// <summary>
		/// Handles one key name. Before the mappings or aliases key it only picks up the index
		/// name. At depth 0 it registers a table, at deeper levels it counts depth, and in a join
		/// block it registers relation tables.
		/// </summary>
		public void HandleName(String String)
		{
			if (depth < 0) {
				// Skips the root name json without changing state.
				if (String.Equals("json")) {
					// Ignore JSON Root 
				} else if (StringUtil.IsNullOrEmpty(currentTable)) {
					// If _mapping, then set it as destination
					currentTable = String;
				} else if (String.Equals("mappings") || (useViews && String.Equals("aliases"))) {
					// Level of index is depth
					depth++;
				}
			} else {
				// Names starting with a dot are not registered as tables; they only increase depth
				// in the branch below.
				if (depth == 0 && !currentTable.StartsWith("."))
				{
					depth++;
					if (Elapsed >= ElasticsearchConnection2.Version6)
					{
						// The table path is the alias name when listing views, otherwise the index
						// name.
						currentPath = useViews ? String : currentTable;
						if (Elapsed >= ElasticsearchConnection2.Version7) {
							if (String.Equals("properties")) {
								currentDocType = "_doc";
							} else if (!useViews) {
								// Ignore the custom type name, as the
								// _mapping endpoint does not include it in the 
								// response.
								return;
							}
						} else {
							currentDocType = String;
						}
						// With views, an alias met again under another index is registered once;
						// without views, every name is added and duplicates go through the
						// registry's renaming.
						if (tableRegistry.FindIndex(currentPath) == -1 || !useViews) {
							tableRegistry.AddTable(schemaNames[0], currentPath, currentTable, currentDocType, null, null, null);
						}
					} else {
						// Below version 6 the index is used as schema and the type name as table,
						// with no es_ columns.
						tableRegistry.AddTable(currentTable, String, null, null, null, null, null);
					}
				} else {
					depth++;
				}
				if (inRelationsBlock) {
					// The key two back must be relations and the current key must match relations.
					// The key three back supplies the join field for the new index_name table.
					if (DocumentWriter.GetString(DocumentWriter.GetPosition() - 2).Equals("relations") && StringHelper2.Matches(currentKey, "relations")) {
						tableRegistry.AddTable(schemaNames[0], currentTable + "_" + String, currentTable, currentDocType, DocumentWriter.GetString(DocumentWriter.GetPosition() - 3), String, null);
					}
				}
				// Remembered so the next value or name knows which key it belongs to.
				currentKey = String;
			}
		}
	}

	/// <summary>
	/// Stores registered tables in parallel arrays indexed by registration order, plus a
	/// name-to-index map. In version 6+ it keeps table names unique by prefixing path parts, then
	/// the index name, then a counter.
	/// </summary>
	internal sealed class TableRegistry
	{
		internal double version = ElasticsearchConnection2.ZeroVersion;
		internal String separator = "_";
		/// <summary>
		/// -1 means empty; GetCount returns currentIndex + 1.
		/// </summary>
		internal int currentIndex = -1;

		// Hold index and title in running dictionary of impacted indices
		internal TypedHashtable<string, int> nameIndex = new TypedHashtable<string, int>();

		// Col1: Original scheme/table name
		internal string[] schemaNames = new string[64];

		// Col2: New scheme/table name
		internal string[] tableNames = new string[64];

		// Col3: Original index/db name
		internal string[] esIndexes = new string[64];

		// Col4: Original type/table name
		internal string[] esTypes = new string[64];

		// Col5: Join field name
		internal string[] esJoinFields = new string[64];

		// Col6: Join relation name
		internal string[] esJoinRelations = new string[64];

		// Col7: JSONPath
		internal string[] jsonPaths = new string[64];

		// Col8 : Response of excluded paths
		internal string[] excludePaths = new string[64];

		// Col9: Parent index
		internal int[] parentIndexes = new int[64];

		/// <summary>
		/// The version decides whether duplicate names are renamed (version 6 and above) or simply
		/// re-pointed to the newest entry.
		/// </summary>
		public TableRegistry(double esVersion)
		{
			version = esVersion;
		}

		/// <summary>
		/// Registers a top-level table, using -1 as the parent index.
		/// </summary>
		public int AddTable(String schemaName, String tableName, String esIndex, String esType, String esJoinField, String esJoinRelation, String jsonPath)
		{
			return (PushTable( schemaName,  tableName,  esIndex,  esType,  esJoinField,  esJoinRelation,  jsonPath, -1));
		}

		// Returns: [Integer] - current index
		public int PushTable(String schemaName, String tableName, String esIndex, String esType, String esJoinField, String esJoinRelation, String jsonPath, int parentIndex)
		{
			currentIndex++;

			// Try to grow arrays
			if ( currentIndex == tableNames.Length - 1 )
			{
				this.Grow();
			}
			
			// Set up proposed values
			schemaNames[currentIndex] = schemaName;
			esIndexes[currentIndex] = esIndex;
			esTypes[currentIndex] = esType;
			esJoinFields[currentIndex] = esJoinField;
			esJoinRelations[currentIndex] = esJoinRelation;
			// A null path is stored as empty so later appends and the emptiness test work on a
			// string.
			jsonPaths[currentIndex] = jsonPath == null ? "" : jsonPath;

			// Populate this later.
			excludePaths[currentIndex] = "";
			parentIndexes[currentIndex] = parentIndex;

			// Append to FROM if parent index exists
			if ( version >= ElasticsearchConnection2.Version6 && nameIndex.ContainsKey(tableName) )
			{
				// Set indexOfParent to the export of the parent table
				int indexOfParent = nameIndex.GetItem(tableName);
				// If the existing holder has no path to draw prefixes from, the new entry is the
				// one renamed, using its own path.
				if (StringUtil.IsNullOrEmpty(jsonPaths[indexOfParent])) {
					indexOfParent = currentIndex;
				}

				string parentName = tableName;
				string[] parentParts = StringUtil.Split(jsonPaths[indexOfParent], true, "/");
				bool canAppend = false;
				// Prefixes path parts from the second-to-last backwards until a free name appears.
				// For example, an earlier items with path "order/items" becomes order_items, and
				// the new entry keeps items.
				for (int i1 = parentParts.Length - 2; i1 >= 0; i1--)
				{
					// Seek to see if parent part names exist
					parentName = parentParts[i1] + separator + parentName;

					// If this node name is not taken, break out.
					if (!nameIndex.ContainsKey(parentName)) {
						canAppend = true;
						break;
					}
				}

				// If not appending, check if index + type then appending
				// is required
				if (!canAppend)
				{
					// When every path prefix is taken, the index name is prefixed too; if even
					// that exists, _1, _2 and so on are tried, e.g. logs_items_1.
					parentName = esIndexes[indexOfParent] + separator + parentName;
					if ( nameIndex.ContainsKey(parentName) ) {
						int tempInt = 1;
						while(nameIndex.ContainsKey(parentName + separator + tempInt))
						{
							tempInt++;
						}
						parentName = parentName + separator + tempInt;
					}

				}

				// Cascade move, since nodes have to be added in parents
				//    first.
				if (indexOfParent != currentIndex) {
					// The earlier entry takes the longer name and the plain name is re-pointed to
					// the new entry. The old mapping stays, so both names lead to the right slots.
					tableNames[indexOfParent] = parentName;
					nameIndex.Put( parentName, indexOfParent );
					tableNames[currentIndex] = tableName;
					nameIndex.Put( tableName, currentIndex );
				} 
				else
				{
					tableNames[currentIndex] = parentName;
					nameIndex.Put( parentName, currentIndex );
				}
			} else {
				// Append as is
				tableNames[currentIndex] = tableName;
				nameIndex.Put( tableName, currentIndex );
			}

			return currentIndex;
		}
		
		/// <summary>
		/// Steps back one slot without clearing it or its name mapping; the next push overwrites
		/// the slot.
		/// </summary>
		public void Pop()
		{
			currentIndex--;
		}

		public int GetCount()
		{
			return (currentIndex + 1);
		}

		public void Reset()
		{
			// Arrays are kept as they are and old slots are overwritten by later pushes.
			currentIndex = -1;
			nameIndex.Clear();
		}
		
		public String GetSchemaName(int index)
		{
			return schemaNames[index];
		}

		public String GetTableName(int index)
		{
			return tableNames[index];
		}

		public String GetEsIndex(int index)
		{
			return esIndexes[index];
		}

		public String GetEsType(int index)
		{
			return esTypes[index];
		}

		public String GetEsJoinField(int index)
		{
			return esJoinFields[index];
		}

		public String GetEsJoinRelation(int index)
		{
			return esJoinRelations[index];
		}

		public String GetJsonPath(int index)
		{
			return jsonPaths[index];
		}

		public String GetExcludePaths(int index)
		{
			return excludePaths[index];
		}

		public int GetParentIndex(int index)
		{
			return parentIndexes[index];
		}

		/// <summary>
		/// Returns -1 for unknown names, which AppendExcludePath then ignores.
		/// </summary>
		public int FindIndex(String name)
		{
			if ( nameIndex.ContainsKey(name) ) {
				return nameIndex.GetItem(name);
			}
			return -1;
		}

		/// <summary>
		/// Does nothing when the name is not registered; otherwise adds the path to that table's
		/// jsonpath, joined by commas.
		/// </summary>
		public void AppendJsonPath(String name, String path)
		{
			if ( nameIndex.ContainsKey(name) )
			{
				
				int i = nameIndex.GetItem(name);
				if (StringUtil.IsNullOrEmpty(jsonPaths[i])) {
					jsonPaths[i] = path;
				} else {
					jsonPaths[i] = jsonPaths[i] + "," + path;
				}
			} 
		}

		public void AppendExcludePath(int index, String path)
		{
			// Indexes outside 0..currentIndex, such as -1 from a failed lookup, are ignored.
			if ((index < 0) || (index > currentIndex)) {
				return;
			}
			if (StringUtil.IsNullOrEmpty(excludePaths[index])) {
				excludePaths[index] = path;
			} else {
				excludePaths[index] = excludePaths[index] + "," + path;
			}
		}

		/// <summary>
		/// Copies slots 0..currentIndex into new arrays of twice the current index and replaces all
		/// nine arrays together, so they stay the same length.
		/// </summary>
		private void Grow()
		{
			// grow it by a guaranteed growth factor
			int capacity = currentIndex * 2;

			// Now duplicate this's capacity by a factor of 2
			string[] schemaNames = new string[capacity];
			string[] tableNames = new string[capacity];
			string[] esIndexes = new string[capacity];
			string[] esTypes = new string[capacity];
			string[] esJoinFields = new string[capacity];
			string[] esJoinRelations = new string[capacity];
			string[] jsonPaths = new string[capacity];
			string[] excludePaths = new string[capacity];
			int[] parentIndexes = new int[capacity];

			for (int i = 0; i <= currentIndex; i++)
			{
				schemaNames[i] = this.schemaNames[i];
				tableNames[i] = this.tableNames[i];
				esIndexes[i] = this.esIndexes[i];
				esTypes[i] = this.esTypes[i];
				esJoinFields[i] = this.esJoinFields[i];
				esJoinRelations[i] = this.esJoinRelations[i];
				jsonPaths[i] = this.jsonPaths[i];
				excludePaths[i] = this.excludePaths[i];
				parentIndexes[i] = this.parentIndexes[i];
			}

			this.schemaNames = schemaNames;
			this.tableNames = tableNames;
			this.esIndexes = esIndexes;
			this.esTypes = esTypes;
			this.esJoinFields = esJoinFields;
			this.esJoinRelations = esJoinRelations;
			this.jsonPaths = jsonPaths;
			this.excludePaths = excludePaths;
			this.parentIndexes = parentIndexes;
		}
	}

	/// <summary>
	/// Fills request settings with AWS credentials from connection properties and an optional
	/// credentials-file profile. It chooses EC2 role, SAML single sign-on, or static keys, and
	/// caches temporary keys on the connection as _accesskey, _secretkey, _sessiontoken and
	/// _expires.
	/// </summary>
	class AwsCredentialsResolver
	{
		/// <summary>
		/// Copied under the same name, with the profile value taking precedence over the connection
		/// property.
		/// </summary>
		static string[] copiedProperties;
		/// <summary>
		/// Each is first looked up as an AWS-prefixed connection property, then under the bare
		/// name.
		/// </summary>
		static string[] awsPrefixedProperties;
		/// <summary>
		/// Serialises EC2 metadata refreshes across threads.
		/// </summary>
		static internal Object syncLock = new Object();

		static AwsCredentialsResolver()
		{
			copiedProperties = new string[] { "MfaSerialNumber", "MfaToken", "TemporaryTokenDuration", "AwsExternalId", "PageSize", "Timeout", "Location", "hidingrequest", "hidingreponse" };
			awsPrefixedProperties = new string[] { "AccessKey", "SecretKey", "Region", "RoleARN", "PrincipalARN", "UseVirtualHosting" };
		}

		/// <summary>
		/// Order matters: profile and connection values are copied first, then one auth branch
		/// fills keys, and finally cached temporary keys override them unless
		/// UseOriginalCredentials is set.
		/// </summary>
		public static void ApplyCredentials(IScriptContext context, IValueNode settings, DataConnection connection)
		{
			ProfileConfigReader.ProfileSection profileSection = null;
			string AWSCredentialsFile = connection.GetConnectionProperty("AWSCredentialsFile");
			if (StringUtil.IsNullOrEmpty(AWSCredentialsFile) && StringUtil.EqualsIgnoreCase(connection.GetConnectionProperty("authscheme"), "AWSCredentialsFile"))
			{
				// Without an explicit file, the path is derived from the parent of the
				// application-data folder, going one level further up when the OS major version is
				// 6 or higher.
				AWSCredentialsFile = System.IO.Directory.GetParent(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)).FullName;
				if (System.Environment.OSVersion.Version.Major >= 6)
				{
					AWSCredentialsFile = System.IO.Directory.GetParent(AWSCredentialsFile).ToString();
				}
				if (!StringUtil.IsNullOrEmpty(AWSCredentialsFile))
				{
					// Use slash from path to determine OS
					if (AWSCredentialsFile.IndexOf("/") > -1) 
					{
						AWSCredentialsFile = AWSCredentialsFile + (AWSCredentialsFile.EndsWith("/") ? "" : "/") + ".aws/credentials";
					} else {
						AWSCredentialsFile = AWSCredentialsFile + (AWSCredentialsFile.EndsWith("\\") ? "" : "\\") + ".aws\\credentials";
					}
				}
			}
			if (!StringUtil.IsNullOrEmpty(AWSCredentialsFile))
			{
				String profile = StringUtil.DefaultIfEmpty(connection.GetConnectionProperty("AWSCredentialsFileProfile"), "default");
				ProfileConfigReader awsCLICredentials = new ProfileConfigReader(AWSCredentialsFile);
				// A missing profile is an error rather than a silent fallback; the profile name
				// defaults to default.
				if (awsCLICredentials.GetProfiles().ContainsKey(profile))
				{
					profileSection = awsCLICredentials.GetProfiles().GetItem(profile);
				}  else {
					throw new LogException("AmazonadoUtilsV2", "Couldn't find any configurations for profile [" + profile + "].");
				}
			}
			foreach(string prefix in awsPrefixedProperties)
			{
				// The AWS-prefixed connection property is read without the profile. Only when it
				// leaves the setting empty is the bare name tried from the profile, then from the
				// connection.
				CopyPropertyAs(connection, null, settings, "AWS" + prefix, prefix);
				if (StringUtil.IsNullOrEmpty(settings.GetValue(prefix)))
				{
					CopyPropertyAs(connection, profileSection, settings, prefix, prefix);
				}
			}
			// When AWSRegion is NORTHERNVIRGINIA and a Region property exists, the Region property
			// replaces the value copied above.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("AWSRegion")) && StringUtil.EqualsIgnoreCase(connection.GetConnectionProperty("AWSRegion"), "NORTHERNVIRGINIA") && !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Region")))
			{
				settings.SetValue("Region", connection.GetConnectionProperty("Region"));
			}
			foreach(string prefix in copiedProperties) 
			{
				CopyProperty(connection, profileSection, settings, prefix);
			}
			// Registers a retry for responses whose /json/__type contains ExpiredTokenException.
			StringUtil.AddRetryCondition(settings, new string[0], new string[0], new string[] { "/json/__type" }, new string[] { "ExpiredTokenException" }, "CONTAINS");
			bool flag = StringUtil.ToBool(settings.GetValue("UseOriginalCredentials"), false);
			if (StringUtil.EqualsIgnoreCase(connection.GetConnectionProperty("authscheme"), "AwsEC2Roles") || GetProfileBool(connection, profileSection, "UseEC2Roles", false))
			{
				bool flag2 = !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_sessiontoken"));
				// The metadata service is called unless temporary keys are already cached and
				// UseOriginalCredentials is off. In that case the cached keys are applied in the
				// final block.
				if (flag || !flag2)
				{
					settings.SetValue("Ec2Credentials", "true");
					ApplyEc2Credentials(context, connection, settings);
				}
			} else {
				if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "SSOProperties")))
				{
					// SSO needs both role and principal ARNs before any identity provider is
					// contacted.
					if (StringUtil.IsNullOrEmpty(settings.GetValue("RoleARN")))
					{
						throw ErrorMessages4.CreateError("", "Please enter RoleArn in order to complete the SSO login.");
					}
					if (StringUtil.IsNullOrEmpty(settings.GetValue("PrincipalARN")))
					{
						throw ErrorMessages4.CreateError("", "Please enter PrincipalArn in order to complete the SSO login.");
					}
					if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "TemporaryTokenDuration")))
					{
						settings.SetValue("Duration", GetProfileProperty(connection, profileSection, "TemporaryTokenDuration"));
					}

					// Also stored under the RoleArn spelling, alongside RoleARN.
					settings.SetValue("RoleArn", settings.GetValue("RoleARN"));
					settings.SetValue("TemporaryCredentials", "true");
					ApplySsoCredentials(context, connection, settings);
				} else {
					// Falls back to the user and password connection properties for the key pair
					// and fails when a key is still empty.
					if (StringUtil.IsNullOrEmpty(settings.GetValue("AccessKey")) && !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("user"))) {
						settings.SetValue("AccessKey", connection.GetConnectionProperty("user"));
					} else if (StringUtil.IsNullOrEmpty(settings.GetValue("AccessKey"))) {
						throw ErrorMessages4.CreateError("Connection Exception", "An Access Key must be specified.");
					}
					if (StringUtil.IsNullOrEmpty(settings.GetValue("SecretKey")) && !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("password"))) {
						settings.SetValue("SecretKey", connection.GetConnectionProperty("password"));
					}
					else if (StringUtil.IsNullOrEmpty(settings.GetValue("SecretKey")))
					{
						throw ErrorMessages4.CreateError("Connection Exception", "A Secret Key must be specified.");
					}

					// A profile or connection SecurityToken wins, then AwsSessionToken. Only when
					// neither is present are the MFA and duration settings passed on.
					if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "SecurityToken")))
					{
						settings.SetValue("SecurityToken", GetProfileProperty(connection, profileSection, "SecurityToken"));
						settings.SetValue("TemporaryCredentials", "true");
					}
					else if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("AwsSessionToken")))
					{
						settings.SetValue("SecurityToken", connection.GetConnectionProperty("AwsSessionToken"));
						settings.SetValue("TemporaryCredentials", "true");
					}
					else
					{
						if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "MfaSerialNumber")))
						{
							settings.SetValue("MfaSerial", GetProfileProperty(connection, profileSection, "MfaSerialNumber"));
						}
						if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "MfaToken")))
						{
							settings.SetValue("MfaToken", GetProfileProperty(connection, profileSection, "MfaToken"));
						}
						if (!StringUtil.IsNullOrEmpty(GetProfileProperty(connection, profileSection, "TemporaryTokenDuration")))
						{
							settings.SetValue("Duration", GetProfileProperty(connection, profileSection, "TemporaryTokenDuration"));
						}
					}
				}
			}

			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_role_session_name")))
			{
				settings.SetValue("_role_session_name", connection.GetConnectionProperty("_role_session_name"));
			}
			// Unless original credentials are forced, cached temporary keys replace whatever the
			// branches above set.
			if (!flag)
			{
				if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_accesskey")))
				{
					settings.SetValue("AccessKey", connection.GetConnectionProperty("_accesskey"));
				}
				if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_secretkey")))
				{
					settings.SetValue("SecretKey", connection.GetConnectionProperty("_secretkey"));
				}
				if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_sessiontoken")))
				{
					settings.SetValue("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
				}
			}
		}

		/// <summary>
		/// Returns the profile value whenever it is non-null, even if empty; CopyPropertyAs instead
		/// falls back to the connection when the profile value is empty.
		/// </summary>
		static String GetProfileProperty(DataConnection connection, ProfileConfigReader.ProfileSection profileSection, string str)
		{
			if (profileSection != null && profileSection.GetSetting(str) != null)
			{
				return profileSection.GetSetting(str);
			}
			return connection.GetConnectionProperty(str);
		}

		static bool GetProfileBool(DataConnection connection, ProfileConfigReader.ProfileSection profileSection, string param, bool flag)
		{
			if (profileSection != null && profileSection.GetSetting(param) != null)
			{
				return StringUtil.ToBool(profileSection.GetSetting(param), flag);
			}
			return connection.GetBoolProperty(param, flag);
		}

		static void CopyProperty(EvdeFen.Sql.IDataConnection connection, ProfileConfigReader.ProfileSection profileSection, IValueNode settings, String prefix)
		{
			CopyPropertyAs(connection, profileSection, settings, prefix, prefix);
		}

		/// <summary>
		/// Sets target only when the profile or connection value is non-empty, so an existing
		/// setting is never cleared.
		/// </summary>
		static void CopyPropertyAs(EvdeFen.Sql.IDataConnection connection, ProfileConfigReader.ProfileSection profileSection, IValueNode settings, string prefix, string target)
		{
			if (profileSection != null && !StringUtil.IsNullOrEmpty(profileSection.GetSetting(prefix))) {
				settings.SetValue(target, profileSection.GetSetting(prefix));
			} else if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty(prefix))) {
				settings.SetValue(target, connection.GetConnectionProperty(prefix));
			}
		}

		/// <summary>
		/// Refreshes role credentials from EC2 metadata when the cache has expired, checking expiry
		/// again inside the lock so only one thread fetches. It then copies the cached keys into
		/// settings in every case.
		/// </summary>
		public static void ApplyEc2Credentials(IScriptContext context, DataConnection connection, IValueNode settings)
		{
			if (CredentialsExpired(connection)) {
				lock(syncLock)
				{
					if (CredentialsExpired(connection))
                    {
						// The value stored under the empty key is saved and put back after the
						// metadata call, but only when it was non-empty. Keep-alive stays disabled
						// afterwards.
						String savedValue = settings.GetValue("");
						settings.SetValue("usehttpkeepalive", "false");
						IValueNode[] results = context.GetItems(new Ec2MetadataCredentialProvider(), settings);
						if (!StringUtil.IsNullOrEmpty(savedValue)) {
							settings.SetValue("", savedValue);
						}
						// An empty Token in the first result counts as failure and raises an error
						// asking for a role.
						if (results.Length > 0 && !StringUtil.IsNullOrEmpty(results[0].GetValue("Token"))) {
							connection.SetConnectionProperty("_accesskey", results[0].GetValue("accesskeyid"));
							connection.SetConnectionProperty("_secretkey", results[0].GetValue("secretaccesskey"));
							connection.SetConnectionProperty("_sessiontoken", results[0].GetValue("token"));
							connection.SetConnectionProperty("_expires", results[0].GetValue("expiration"));
						} else {
							throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
						}
					}
				}
			}
			settings.SetValue("AccessKey", connection.GetConnectionProperty("_accesskey"));
			settings.SetValue("SecretKey", connection.GetConnectionProperty("_secretkey"));
			settings.SetValue("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
		}

		/// <summary>
		/// On expiry, obtains a SAML response from the configured identity provider and exchanges
		/// it through AssumeRoleWithSamlRequest. It then copies the cached keys into settings.
		/// Unlike the EC2 path it takes no lock.
		/// </summary>
		static void ApplySsoCredentials(IScriptContext context, DataConnection connection, IValueNode settings)
		{
			if (CredentialsExpired(connection)) {
				AuthSchemeResolver.ApplySsoProperties(connection, settings);

				var scheme = AuthSchemeResolver.ResolveScheme(connection, settings);

				string samlResponse = null;
				if (scheme == AuthScheme.Okta) {
					var okta = new OktaAuthenticator(settings.GetValue("IdpSystemUserName"), settings.GetValue("IdpSystemPassword"), settings.GetValue("OktaDomain"), settings.GetValue("OktaAppEmbedLink"), settings.GetValue("OktaApiToken"));
					okta.UseSettings(settings);
					samlResponse = okta.Authenticate(context);
				} else if (scheme == AuthScheme.PingFederate) {
					var pingFederate = new AdfsSamlCredentialProvider(settings.GetValue("IdpSystemUserName"), settings.GetValue("IdpSystemPassword"), settings.GetValue("IdpUrl"), "urn:amazon:webservices");
					pingFederate.SetCookieJar(settings);
					samlResponse = pingFederate.Authenticate(context);
				} else if (scheme == AuthScheme.Azure) {
					// Azure uses an existing Token, or OAuthAccessToken when Token is empty, as
					// the response.
					samlResponse = StringUtil.DefaultIfEmpty(settings.GetValue("Token"), settings.GetValue("OAuthAccessToken"));
				}else if (scheme == AuthScheme.ADFS) {
					var adfs = new AdfsAuthenticator(settings.GetValue("IdpUrl"), settings.GetValue("adfsrelyingpartyname"), settings);
					samlResponse = adfs.Authenticate(context);
				}

				// Any scheme not matched above leaves the response null and falls to the error
				// naming that scheme.
				if (!StringUtil.IsNullOrEmpty(samlResponse)) {
                    settings.SetValue("", samlResponse);
					IValueNode[] credentials = context.GetItems(new AssumeRoleWithSamlRequest(), settings);

					if (credentials.Length > 0) {
						connection.SetConnectionProperty("_accesskey", credentials[0].GetValue("accesskeyid"));
						connection.SetConnectionProperty("_secretkey", credentials[0].GetValue("secretaccesskey"));
						connection.SetConnectionProperty("_sessiontoken", credentials[0].GetValue("sessiontoken"));
						connection.SetConnectionProperty("_expires", credentials[0].GetValue("expiration"));
					} else {
						throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to retrieve temporary credentials with Role: [{0}]."), settings.GetValue("RoleARN"));
					}
                } else {
					throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to retrieve the SAML response from the {0} identity provider."), AuthSchemeResolver.SchemeToName(scheme));
				}
			}
			settings.SetValue("AccessKey", connection.GetConnectionProperty("_accesskey"));
			settings.SetValue("SecretKey", connection.GetConnectionProperty("_secretkey"));
			settings.SetValue("SecurityToken", connection.GetConnectionProperty("_sessiontoken"));
		}

		/// <summary>
		/// Treats missing expiry as expired, and also any expiry less than 120 seconds away. For
		/// example, expiry at 10:00:00 checked at 09:58:30 leaves 90 seconds, so it refreshes.
		/// </summary>
		static bool CredentialsExpired(DataConnection connection)
		{
			bool flag = false;
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("_expires")))
			{
				FlexibleDateTime dateTime = FlexibleDateTime.ParseExact(connection.GetConnectionProperty("_expires"), "yyyy-MM-dd'T'HH:mm:ssZ");
				FlexibleDateTime now = FlexibleDateTime.Now();
				if (dateTime.GetUnixSeconds() - now.GetUnixSeconds() < 120L)
				{
					flag = true;
				}
			}
			else
			{
				flag = true;
			}
			return flag;
		}
	}

	/// <summary>
	/// XPaths into an STS error response, used by both STS requests to locate the error code and
	/// message.
	/// </summary>
	class StsErrorPaths
	{
		public static string[] ErrorCodePaths;
		public static string[] ErrorMessagePaths;
		public static string NamespaceWithPrefix;
		public static string NamespaceDeclaration;

		private StsErrorPaths() { }

		static StsErrorPaths()
		{
			ErrorCodePaths = new string[] { "/ErrorResponse/Error/Code" };
			ErrorMessagePaths = new string[] { "/ErrorResponse/Error/Message" };
			NamespaceWithPrefix = "<ns prefix='amz' name='http://ns.example/ns?AmazonOps/v1/'/>";
			NamespaceDeclaration = "<ns name='http://ns.example/ns?AmazonOps/v1/'/>";
		}
	}

	/// <summary>
	/// Calls STS AssumeRole with a signed GET and emits the Credentials element of the response as
	/// output values.
	/// </summary>
	sealed class AssumeRoleRequest : ITextSource
	{
		public string GetText()
		{
			return "";
		}

		public void Apply(IScriptContext cGIServer)
		{
			HttpRequestSettings requestSettings = new HttpRequestSettings(cGIServer.GetOutputItem());
			HttpRequestEngine request = new HttpRequestEngine(requestSettings);

			IValueNode errorNode = cGIServer.CreateItem();
			StringUtil.SetErrorPaths(errorNode, StsErrorPaths.ErrorMessagePaths, StsErrorPaths.ErrorCodePaths);
			requestSettings.LoadRetryRules(errorNode);

			String region;
			// When ToRegionName yields nothing for the Region value, it is passed through
			// ToAwsRegionCode; otherwise it is used as given.
			if (StringUtil.IsNullOrEmpty(SigV4Signer.ToRegionName(cGIServer.GetItemText("Region"))))
			{
				region = SigV4Signer.ToAwsRegionCode(cGIServer.GetItemText("Region"));
			}
			else
			{
				region = cGIServer.GetItemText("Region");
			}

			String externalId = cGIServer.GetItemText("AwsExternalId");
			// A supplied _role_session_name is used; otherwise an escaped generated name is
			// created.
			String sessionName = StringUtil.DefaultIfEmpty(cGIServer.GetItemText("_role_session_name"), StringUtil.Escape("EvdeFen_" + StringUtil.GenerateId(), true));
			// DurationSeconds defaults to 3600, and optional ExternalId, SerialNumber and
			// TokenCode parameters are added only when set. Parameter names appear in alphabetical
			// order.
			String url = "https://sts." + SigV4Signer.BuildEndpointHost(region) + "/?Action=AssumeRole&DurationSeconds=" + (!StringUtil.IsNullOrEmpty(cGIServer.GetItemText("Duration")) ? StringUtil.UrlEncode(cGIServer.GetItemText("Duration")) : "" + 3600) + (!StringUtil.IsNullOrEmpty(externalId) ? "&ExternalId=" + StringUtil.Escape(externalId, true) : "") + "&RoleArn=" + StringUtil.Escape(cGIServer.GetItemText("RoleArn"), true) + "&RoleSessionName=" + sessionName + (!StringUtil.IsNullOrEmpty(cGIServer.GetItemText("MfaSerial")) ? "&SerialNumber=" + StringUtil.Escape(cGIServer.GetItemText("MfaSerial"), true) : "") + (!StringUtil.IsNullOrEmpty(cGIServer.GetItemText("MfaToken")) ? "&TokenCode=" + StringUtil.Escape(cGIServer.GetItemText("MfaToken"), true) : "") + "&Version=2011-06-15";
											
			FlexibleDateTime now = FlexibleDateTime.UtcNow();
			// The date header is set before signing, because the signer receives ExtraParams along
			// with the same timestamp.
			requestSettings.SetExtraParam("x-amz-date", now.Format("yyyyMMdd'T'HHmmss'Z'"));

			String authorization = SigV4Signer.BuildAuthorizationHeader("sts", cGIServer.GetItemText("AccessKey"), cGIServer.GetItemText("SecretKey"), now, region, "GET", url, "", requestSettings.ExtraParams());
			requestSettings.AuthenticationType(authorization);

			requestSettings.Url(url);
			
			if (!StringUtil.IsNullOrEmpty(cGIServer.GetItemText("SecurityToken")))
			{
				requestSettings.SetExtraParam("x-amz-security-token", cGIServer.GetItemText("SecurityToken"));
			}

			String msgBodyData = new ChunkHandlerLink().Send(request, "GET");

			MirorelXmlBase parser = new MirorelXmlBase(cGIServer);
			parser.SetEmitRepeatNames(false);

			parser.SetReturnValues(false);
			// Only values under /AssumeRoleResponse/AssumeRoleResult/Credentials become output;
			// FlushCurrentRecord emits the last record.
			parser.InitializeWithPath(new ColumnCollection(), "/AssumeRoleResponse/AssumeRoleResult/Credentials", true);

			parser.ParseText(msgBodyData);
			parser.FlushCurrentRecord();
		}
	}

	/// <summary>
	/// Exchanges a SAML assertion for temporary keys through an STS AssumeRoleWithSAML POST, with
	/// the parameters sent as a form body.
	/// </summary>
	sealed class AssumeRoleWithSamlRequest : ITextSource
	{
		public string GetText()
		{
			return "";
		}

		public void Apply(IScriptContext cGIServer)
		{
			string samlAssertion = cGIServer.GetItemText("SamlAssertion");
			string roleArn = StringUtil.UrlEncode(cGIServer.GetItemText("RoleARN"));
			string principalArn = StringUtil.UrlEncode(cGIServer.GetItemText("PrincipalARN"));
			// Same duration rule as AssumeRoleRequest: a given Duration is URL-encoded, otherwise
			// 3600 is used.
			string duration = !StringUtil.IsNullOrEmpty(cGIServer.GetItemText("Duration")) ? StringUtil.UrlEncode(cGIServer.GetItemText("Duration")) : "" + 3600;
			string msgData = "Action=AssumeRoleWithSAML&DurationSeconds=" + duration + "&Version=2011-06-15&RoleArn=" + roleArn + "&PrincipalArn=" + principalArn + "&SAMLAssertion=" + samlAssertion;

			IValueNode errorNode = cGIServer.CreateItem();
			StringUtil.SetErrorPaths(errorNode, StsErrorPaths.ErrorMessagePaths, StsErrorPaths.ErrorCodePaths);

			HttpRequestSettings requestSettings = new HttpRequestSettings(cGIServer.GetOutputItem());
			HttpRequestEngine request = new HttpRequestEngine(requestSettings);
			try
			{
				requestSettings.Body("application/xml");
				requestSettings.ContentType("application/x-www-form-urlencoded; charset=utf-8");

				request.LoadFile(msgData);
				requestSettings.LoadRetryRules(errorNode);

				FlexibleDateTime now = FlexibleDateTime.UtcNow();

				requestSettings.SetExtraParam("x-amz-date", now.Format(""));

				String region = cGIServer.GetItemText("Region");
				if (StringUtil.IsNullOrEmpty(SigV4Signer.ToRegionName(region)))
				{
					region = SigV4Signer.ToAwsRegionCode(region);
				}

				String address = "https://sts." + SigV4Signer.BuildEndpointHost(region) + "/";

				requestSettings.Url(address);

				String msgBodyData = new ChunkHandlerLink().Send(request, "POST");

				MirorelXmlBase parser = new MirorelXmlBase(cGIServer);
				parser.SetEmitRepeatNames(false);

				parser.SetReturnValues(false);
				// Output comes from the Credentials element of the SAML response;
				// ApplySsoCredentials reads accesskeyid, secretaccesskey, sessiontoken and
				// expiration from the first result.
				parser.InitializeWithPath(new ColumnCollection(), "/AssumeRoleWithSAMLResponse/AssumeRoleWithSAMLResult/Credentials", true);

				parser.ParseText(msgBodyData);
				parser.FlushCurrentRecord();
			}
			finally
			{
				// Resets the request engine whether or not the call or the parse failed.
				request.ResetState();
			}
		}
	}
}
