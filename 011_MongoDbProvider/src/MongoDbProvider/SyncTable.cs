/*
 * Turns lists of before and after column values into parameterized delete, insert, upsert or
 * update statements, and stores user defined views in a file through a reader and a writer that
 * share one nested layout. SyncTable picks the statement kind in BuildSql, and each builder method
 * appends to the same Parameters list in the order the placeholders appear. The view reader and
 * writer get their cache entry from one static table keyed by the file name, so instances for the
 * same path share that entry. CriteriaEvaluator picks a comparison family from the runtime types
 * of both operands before it compares them. MultipleResultSet puts several result sets behind one
 * cursor, and InMemoryResultSet serves rows held in a collection. The last namespace holds ALTER
 * TABLE action types that pass their option and parts to a base class.
 */
namespace MongoDbProvider {
	using System;
	using System.Data;
	using EvdeFen.Sql;

	/// <summary>
	/// This class encapsulates the generation of an insert, upsert, update or delete statement from the provided
	/// before and after values.
	/// </summary>
	internal class SyncTable {
		/// <summary>
		/// Generates the query with the default SQL builder and returns it as a string.
		/// </summary>
		/// <returns> The generated query string.</returns>
		public string GetSql() {
			// Passing null lets BuildSql create the default SqlBuilder, so both entry points use
			// the same generation path.
			String retVal = BuildSql(null);
			return retVal;
		}

		/// <summary>
		/// This method is responsible for generating a prepared statement on the back-end. This will yield a statement
		/// with variable fields (represented by '@_n' in the query, where 'n' is a number - representing the parameter
		/// number passed to the query at that location).
		/// </summary>
		/// <param name="builder">
		/// An optional SQL Builder class - a default one is created when none is given.
		/// </param>
		/// <returns>A valid prepared statement to send to the back end.</returns>
		public string BuildSql(SqlBuilder builder) {
			SqlStatement query;
			String retVal;
			// When both lists report MW() of zero, no statement kind can be chosen, so the call
			// throws before anything is added to Parameters.
			if (this.AfterValues.MW() == 0 && this.BeforeValues.MW() == 0) {
				throw new Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}
			
			// The kind is chosen in this order: no after values gives DELETE; otherwise IsInsert
			// or no before values takes the insert path; only with both lists present and IsInsert
			// false is an UPDATE built. Example: before {id=1} and after {id=1,name=x} with
			// IsInsert false gives UPDATE; the same lists with IsInsert true go to BuildInsert,
			// which then emits an upsert.
			if (this.AfterValues.MW() == 0) {
				query = this.BuildDelete();
			}
			else if (IsInsert || this.BeforeValues.MW() == 0) {
				query = this.BuildInsert();
			}
			else {
				query = this.BuildUpdate();
			}

			// Build renders the statement tree here, but Parameters was already filled by the
			// builder method above, in the same order as its '@_n' placeholders.
			if (builder == null) {
				builder = SqlBuilder.CreateBuilder();
			}

			retVal = builder.Build(query);
			return retVal;

		}

		/// <summary>
		/// Builds SET columns only for after values that differ from their before value, then a
		/// WHERE clause from all before values. The SET loop runs first, so its parameters come
		/// before the criteria parameters in Parameters, which matches their order in the
		/// statement.
		/// </summary>
		private SqlStatement BuildUpdate() {
			SqlTable table;
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			ColumnValue entry;
			String afterKey;
			bool found;
			// For each after entry, the inner loop stops at the first before entry with the same
			// name. found stays false when the name has no before entry or its value differs, so
			// new columns are written too. Example: before {a=1,b=2} and after {a=1,b=3,c=4} sets
			// b and c and skips a.
			foreach (ColumnValue aEntry in AfterValues.c()) {
				entry = aEntry;
				afterKey = entry.Value;
				found = false;
				foreach (ColumnValue bEntry in this.BeforeValues.c()) {
					if (bEntry.Name.Equals(entry.Name)) {
						String beforeKey = bEntry.Value;
						if (beforeKey.Equals(afterKey)) {
							found = true;
						}
						break;
					}
				}
				if (found) {
					continue;
				}
				// The index is read before Add, so the '@_n' placeholder and the '_n' parameter
				// get the same number. Both the name and the value go through StripQuotes.
				int index = this.Parameters.MW();
				columns.Add(new SqlGeneralColumn(StripQuotes(entry.Name), new SqlValueExpression("@_" + index)));
				this.Parameters.Add(new ColumnValue("_" + index, StripQuotes(entry.Value)));
			}
			// When UseTableNameOnly is true, a catalog, schema and table reference is built, with
			// each empty or null part passed as null. When it is false, only the bare table name
			// is used.
			if (this.UseTableNameOnly) {
				table = new SqlTable(this.Catalog == null || this.Catalog.Length == 0 ? null : this.Catalog, this.Schema == null || this.Schema.Length == 0 ? null : this.Schema, this.TableName == null || this.TableName.Length == 0 ? null : this.TableName);
				
			} else {
				table = new SqlTable(this.TableName);
			}
			
			// BuildCriteria runs after the SET loop has finished, so its parameters come after the
			// SET parameters.
			SqlUpdateStatement qUpdate = new SqlUpdateStatement(null);
			qUpdate.SetTable(table);
			qUpdate.SetCriteria(this.BuildCriteria());
			qUpdate.SetColumns(columns);
			return qUpdate;

		}

		/// <summary>
		/// Emits one column and one parameter for each after value, with no comparison against
		/// before values. The table reference follows the same UseTableNameOnly rule as
		/// BuildUpdate.
		/// </summary>
		private SqlStatement BuildInsert() {
			SqlTable table;
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			ColumnValue entry;
			int index;
			foreach (ColumnValue aEntry in this.AfterValues.c()) {
				entry = aEntry;
				index = this.Parameters.MW();
				columns.Add(new SqlGeneralColumn(StripQuotes(entry.Name), new SqlValueExpression("@_" + index)));
				this.Parameters.Add(new ColumnValue("_" + index, StripQuotes(entry.Value)));
			}
			if (this.UseTableNameOnly) {
				table = new SqlTable(this.Catalog == null || this.Catalog.Length == 0 ? null : this.Catalog, this.Schema == null || this.Schema.Length == 0 ? null : this.Schema, this.TableName == null || this.TableName.Length == 0 ? null : this.TableName);
				
			} else {
				table = new SqlTable(this.TableName);
			}
			
			SqlStatement qInsert;
			// IsInsert true gives an upsert. A plain insert is produced only when IsInsert is
			// false and BuildSql came here because there are no before values.
			if (IsInsert) {
				qInsert = new SqlUpsertStatement(null);
			} else {
				qInsert = new SqlInsertStatement(null);
			}
			
			qInsert.SetTable(table);
			qInsert.SetColumns(columns);
			return qInsert;
		}

		/// <summary>
		/// Only a value longer than two characters that starts and ends with a double quote is
		/// passed to NameEquality.p with positions 1 and Length - 1. Anything else, including a
		/// bare pair of quotes, is returned unchanged. The argument must not be null, because
		/// Length is read first.
		/// </summary>
		protected internal static String StripQuotes(String a) {
			String retVal;
			if (a.Length > 2 && a.StartsWith("\"") && a.EndsWith("\"")) {
				retVal = NameEquality.p(a, 1, a.Length - 1);
			}
			else {
				retVal = a;
			}

			return retVal;
		}

		/// <summary>
		/// This method generates a prepared DELETE statement by selectively setting criteria for column names
		/// and their respective values.
		/// </summary>
		/// <returns>The complete and valid DELETE statement.</returns>
		private SqlStatement BuildDelete() {
			// A delete needs no after values, so the WHERE clause built from the before values is
			// the only place parameters are added.
			SqlTable table;
			SqlDeleteStatement qDelete = new SqlDeleteStatement(null);

			if (this.UseTableNameOnly) {
				table = new SqlTable(this.Catalog == null || this.Catalog.Length == 0 ? null : this.Catalog, this.Schema == null || this.Schema.Length == 0 ? null : this.Schema, this.TableName == null || this.TableName.Length == 0 ? null : this.TableName);
				
			} else {
				table = new SqlTable(this.TableName);
			}
			
			qDelete.SetTable(table);
			qDelete.SetCriteria(this.BuildCriteria());
			return qDelete;
		}
		
		private SqlConditionNode BuildCriteria() {
			SqlConditionNode node = null;
			foreach (ColumnValue entry in this.BeforeValues.c()) {
				int index = this.Parameters.MW();
				if (node == null) {
					node = new SqlCriteria(new SqlGeneralColumn(StripQuotes(entry.Name)), ComparisonType.EQUAL, new SqlValueExpression("@_" + index));
				} else {
					node = new SqlCondition(node, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(StripQuotes(entry.Name)), ComparisonType.EQUAL, new SqlValueExpression("@_" + index)));
				}
				this.Parameters.Add(new ColumnValue("_" + index, StripQuotes(entry.Value)));
			}
			return node;
		}


		/// <summary>
		/// The catalog the table belongs to, if any.
		/// </summary>
		public String Catalog = "";
		/// <summary>
		/// The schema the table belongs to, if any.
		/// </summary>
		public String Schema = "";
		/// <summary>
		/// The final and most specific name that this table will have. 
		/// </summary>
		public String TableName = "";

		/// <summary>
		/// When using a generic diff to create a query (such as with generateUpdate), you should use the beforeColumns
		/// variable to keep track of the columns and values we should be keeping track of as pre-update values. 
		/// </summary>
		public ItemList<ColumnValue> BeforeValues = new ItemList<ColumnValue>();
		/// <summary>
		/// When using a generic diff to create a query (such as with generateUpdate), you should use the afterColumns
		/// variable to keep track of the columns and values we should be using to determine our post-update values. 
		/// </summary>
		public ItemList<ColumnValue> AfterValues = new ItemList<ColumnValue>();
		
		/// <summary>
		/// An ordered list of column, value pairs that will be used when generating the SQL stuff later.
		/// </summary>
		public ItemList<ColumnValue> Parameters = new ItemList<ColumnValue>();

		/// <summary>
		/// Should the statement be an upsert versus an insert?
		/// </summary>
		public bool IsInsert = false;
		/// <summary>
		/// Should the table be qualified with its catalog and schema?
		/// </summary>
		public bool UseTableNameOnly = false;
	}
}namespace MongoDbProvider {
	using System;
	using EvdeFen.Sql;

	/// <summary>
	/// Base for the view reader and writer. It holds the file path and the logger and returns the
	/// cache entry that all instances for that path share.
	/// </summary>
	internal class CachedViewBase {
		protected internal String ViewName;
		protected internal ILogger Logger;

		public CachedViewBase(String fileLocation, ILogger logger) {
			ViewName = fileLocation;
			Logger = logger;
		}

		/// <summary>
		/// Returns the shared cache entry for the file, creating it when it does not exist yet.
		/// </summary>
		/// <returns>An instance of CacheEntry2</returns>
		protected internal CacheEntry2 GetOrCreateEntry() {
			// The key is StringUtil.ve applied to ViewName, so every reader and writer whose
			// ViewName gives the same key gets the same CacheEntry2 object. A missing key gets a
			// new entry, built from 0 and the key, which is stored before it is returned.
			String fname = StringUtil.ve(ViewName, true);
			CacheEntry2 retVal;
			if (entries.ContainsKey(fname)) {
				retVal = entries.Get(fname);
			}
			else {
				retVal = new CacheEntry2(0, fname);
				entries.Replace(fname, retVal);
			}
			
				
			return retVal;
		}

		/// <summary>
		/// Static, so the map outlives any single reader or writer and is shared by all of them.
		/// </summary>
		private static TypedHashtable<String, CacheEntry2> entries = new TypedHashtable<String, CacheEntry2>();
	}
	internal sealed class UserDefinedViewReader : CachedViewBase, ITreeWriter, IReadableView {
		private TextParser reader;
		private ItemList<String> names;
		private ItemList<String> queries;

		private String currentQuery;
		/// <summary>
		/// Nesting level kept by HandleStart and HandleValue: 1 is the outer object, 2 is a view
		/// keyed by its name, and 3 is a property inside that view.
		/// </summary>
		private int depth = 0;
		private TextBuffer text = new TextBuffer();
		/// <summary>
		/// Starts at -1 so that the first successful MoveNext lands on entry 0.
		/// </summary>
		private int index = -1;
		private int count = 0;


		public UserDefinedViewReader(String fileLocation, ILogger logger) : base(fileLocation, logger) {
			this.ViewName = fileLocation;
		}

		public void ReadSource() {
			// The entry's i() call is paired with T() in the outer finally, so T() runs even when
			// parsing throws.
			CacheEntry2 fileStreamFactory = GetOrCreateEntry();
			try {
				fileStreamFactory.i();
				// The parser is created with this object as its callback target. It is disposed
				// and set to null after every parse, so each ReadSource builds a new parser.
				if (this.reader == null) {
					this.reader = new TextParser((ITreeWriter)this);
					this.reader.L("StringProcessingOptions=3");
				}

				// The cursor and the lists are reset, so a second ReadSource replaces the earlier
				// results instead of adding to them.
				this.index = -1;
				this.count = 0;
				this.depth = 0;
				this.names = new ItemList<String>();
				this.queries = new ItemList<String>();
				
				try {
					this.reader.N(this.ViewName);
					this.reader.T();
				} catch (Exception) {
					// Any failure from N or T is replaced by the exception that MessageFormatter.n
					// returns, and the original exception is not passed on.
					throw MessageFormatter.n("UserDefinedViewReader", "Unable to read from the file.");
				}
				finally {
					if (this.reader != null) {
						this.reader.Dispose();
						this.reader = null;
					}
				}
				// count is set only after parsing finishes; until then MoveNext sees the reset
				// value of 0.
				this.count = this.names.MW();
			}
			finally {
				fileStreamFactory.T();
			}
		}

		/// <summary>
		/// Returns false before ReadSource has run and once index reaches count - 1. Example: with
		/// two views, index goes from -1 to 0 to 1, and the third call returns false.
		/// </summary>
		public bool MoveNext() {
			bool retVal;
			if (this.names == null) {
				retVal = false;
			}
			else if (this.index >= (this.count - 1)) {
				retVal = false;
			}
			else {
				this.index++;
				retVal = true;
			}
			
			
			return retVal;
		}

		public String CurrentColumnName() {
			String retVal;
			if (this.names == null) {
				retVal = null;
			}
			else {
				// Reads at the current index, so a call before the first successful MoveNext
				// passes -1 to sV.
				retVal = this.names.sV(this.index);
			}
			return retVal;
		}

		public String CurrentValue() {
			String retVal;
			if (this.queries == null) {
				retVal = null;
			}
			else {
				retVal = this.queries.sV(this.index);
			}
			return retVal;
		}

		/// <summary>
		/// Text is collected only at depth 3, inside a property of a view; text at other depths is
		/// dropped.
		/// </summary>
		public void SetValue(String text) {
			if (this.depth == 3) {
				this.text.lz(text);
			}
		}

		/// <summary>
		/// Called as an element closes. At depth 3, a 'query' element stores the collected text as
		/// currentQuery and clears the buffer; at depth 2, the view named noname is recorded with
		/// that query. Depth then drops by one. This matches the shape WriteViewEntry writes: an
		/// outer object of "name":{"query":"..."} members.
		/// </summary>
		public void HandleValue(String noname) {
			switch (this.depth) {
				case 3:
					if (StringUtil.eq("query", noname)) {
						this.currentQuery = text.ToString();
						this.text.F(0);
					}
					break;
				case 2:
					this.AddView(noname, this.currentQuery);
					break;
				default:
					break;
			}

			this.depth -= 1;
		}

		public void OnLocation(int paramInt, String paramString) {
		}

		public void OnString(String localName) {
		}

		public void OnProperty(String localName) {
		}

		public void OnStart() {
		}

		public void OnEnd() {
		}

		/// <summary>
		/// Each opening element raises depth and clears the buffer, so only text inside the
		/// innermost open element is collected.
		/// </summary>
		public void HandleStart(String localName) {
			this.depth += 1;
			this.text.F(0);
		}

		/// <summary>
		/// The characters are forwarded only while a parser exists; once ReadSource has disposed
		/// it, this call does nothing.
		/// </summary>
		public void OnCharacters(char[] paramArrayOfChar, int paramInt1, int paramInt2) {
			if (this.reader != null) {
				this.reader.f(paramArrayOfChar, paramInt1, paramInt2);
			}
		}

		/// <summary>
		/// Both lists are appended together, so the same index gives a view's name and its query.
		/// </summary>
		private void AddView(String name, String query) {
			this.names.Add(name);
			this.queries.Add(query);
		}
	}

	/// <summary>
	/// Writes user defined views to a file.
	/// </summary>
	internal sealed class UserDefinedViewWriter : CachedViewBase {
		/// <summary>
		/// Created or cleared by BeginWrite. WriteViewEntry dereferences this field, so BeginWrite
		/// must be called first.
		/// </summary>
		internal TextBuffer jsonBuffer;

		public UserDefinedViewWriter(String path, ILogger logger) : base(path, logger) {
		}

		/// <summary>
		/// Gets the shared entry and calls w() on it; EndWrite later calls S() on the same entry.
		/// </summary>
		public void BeginWrite() {
			CacheEntry2 fileStreamFactory = GetOrCreateEntry();
			fileStreamFactory.w();
			if (this.jsonBuffer == null) {
				this.jsonBuffer = new TextBuffer();
			}
			else {
				this.jsonBuffer.F(0);
			}
		}

		public void EndWrite() {
			// Only when jsonBuffer.n() is positive is the buffer closed with StringUtil.d and '}'
			// and written to ViewName. Otherwise, only the StringUtil.B and StringUtil.cP check
			// below runs.
			if (this.jsonBuffer != null && this.jsonBuffer.n() > 0) {
				this.jsonBuffer.lz(StringUtil.d).lz("}");
				if (StringUtil.B(this.ViewName)) {
					StringUtil.cP(this.ViewName);
				}

				try {
					StringUtil.P(jsonBuffer.ToString(), this.ViewName, false);
				}
				catch (ResolverException ex) {
					// If the write fails, the entry's S() is called here because the rethrow skips
					// the cleanup block at the end of the method. The error is logged at level 1
					// first.
					if (this.Logger != null) {
						this.Logger.Log(1, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", StringUtil.Pd(ex));
					}
					GetOrCreateEntry().S();
					throw ex;
				}
				this.jsonBuffer.F(0);
			}
			else if (StringUtil.B(this.ViewName)) {
				StringUtil.cP(this.ViewName);
			}

			//we clean up the file stream whether or not we write to the file.
			try {
				// A failure in S() here is logged at level 3 and swallowed, unlike a write
				// failure, which is rethrown.
				CacheEntry2 facade = GetOrCreateEntry();
				facade.S();
			}
			catch (ResolverException ex) {
				if (this.Logger != null) {
					this.Logger.Log(3, "UserDefinedViewWriter", "Closing the user defined view failed. Error: {0}", StringUtil.Pd(ex));
				}
			}
		}

		/// <summary>
		/// Builds the JSON text by hand. The first call opens '{', and later calls put ',' before
		/// their entry. Each entry is an object keyed by the view name, which goes through
		/// StringUtil.on, and it holds a single "query" member. The closing '}' is added only by
		/// EndWrite.
		/// </summary>
		public void WriteViewEntry(String viewName, String viewQuery) {
			if (this.jsonBuffer.n() == 0) {
				this.jsonBuffer.lz("{").lz(StringUtil.d);
			}
			else {
				this.jsonBuffer.lz(",").lz(StringUtil.d);
			}
			this.jsonBuffer.lz("\t").lz(StringUtil.on(viewName)).lz(":{").lz(StringUtil.d);
			this.jsonBuffer.lz("\t\t\"query\":").lz(StringUtil.on(viewQuery)).lz(StringUtil.d);
			this.jsonBuffer.lz("\t}");
		}
	}

	/// <summary>
	/// This class performs database comparison operations on a pair of supplied Objects based
	/// on their relative position to one another.
	/// </summary>
	internal class CriteriaEvaluator {
		/// <summary>
		/// Static and shared by all evaluators; every typed comparison reads both operands through
		/// it.
		/// </summary>
		private static ValueConverter2 converter = new ValueConverter2();

		/// <summary>
		/// Compares two Objects based on the comparison type provided.
		/// </summary>
		/// <param name="a">The first Object in the comparison.</param>
		/// <param name="b">The second Object in the comparison. </param>
		/// <param name="dComparisonType">
		/// The type of comparison that is being performed. In other words,
		/// this determines where a lies in relation to b.
		/// </param>
		/// <returns> <code>true</code> if the comparison is satisfied. <code>false</code> otherwise.</returns>
		public bool Evaluate(Object a, Object b, ComparisonType dComparisonType) {
			// Maps each ComparisonType to a helper, and the negated kinds invert the helper's
			// result. So NOT_IN with a b that is not an object array returns true, and a type not
			// listed returns false.
			bool retVal;
			switch (dComparisonType) {
				case ComparisonType.EQUAL:
					retVal = AreEqual(a, b);
					break;
				case ComparisonType.NOT_EQUAL:
					retVal = !AreEqual(a, b);
					break;
				case ComparisonType.BIGGER:
					retVal = IsGreater(a, b, false);
					break;
				case ComparisonType.BIGGER_EQUAL:
					retVal = IsGreater(a, b, true);
					break;
				case ComparisonType.SMALLER:
					retVal = IsLess(a, b, false);
					break;
				case ComparisonType.SMALLER_EQUAL:
					retVal = IsLess(a, b, true);
					break;
				case ComparisonType.IN:
					retVal = IsIn(a, b);
					break;
				case ComparisonType.NOT_IN:
					retVal = !IsIn(a, b);
					break;
				case ComparisonType.CONTAINS:
					retVal = ContainsValue(a, b);
					break;
				case ComparisonType.LIKE:
					retVal = IsLike(a, b);
					break;
				case ComparisonType.IS:
					retVal = IsValue(a, b);
					break;
				case ComparisonType.IS_NOT:
					retVal = !IsValue(a, b);
					break;
				default:
					retVal = false;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Picks one comparison family from both operands, checked in a fixed priority: bool first
		/// (2, the integral path), then DateTimeValue (4), then float, double or decimal (3), then
		/// integer types (2), and string otherwise (1). Example: an int 3 with a double 2.5 gives
		/// 3, so both are read as doubles and not as longs; true with 1 gives 2.
		/// </summary>
		private static int GetCompareType(Object a, Object b) {
			int retVal;
			if (CriteriaEvaluator.IsBoolean(a) || CriteriaEvaluator.IsBoolean(b)) {
				retVal = 2;
			}
			else if (CriteriaEvaluator.IsDateTime(a) || CriteriaEvaluator.IsDateTime(b)) {
				retVal = 4;
			}
			else if (CriteriaEvaluator.IsDecimal(a) || CriteriaEvaluator.IsDecimal(b)) {
				retVal = 3;
			}
			else if (CriteriaEvaluator.IsIntegral(a) || CriteriaEvaluator.IsIntegral(b)) {
				retVal = 2;
			}
			else {
				retVal = 1;
			}
			
			
			return retVal;
		}

		private static bool IsIntegral(Object a) {
			bool retVal = (a is sbyte) || (a is byte) || (a is short) || (a is ushort)
			   || (a is int) || (a is uint) || (a is long) || (a is ulong);
			return retVal;
		}

		private static bool IsDecimal(Object a) {
			bool retVal = (a is float) || (a is double) || (a is decimal);
			return retVal;
		}

		private static bool IsDateTime(Object a) {
			bool retVal = (a is DateTimeValue);
			return retVal;
		}

		private static bool IsBoolean(Object a) {
			bool retVal = (a is bool);
			return retVal;
		}

		/// <summary>
		/// In every typed branch, a null b gives false before any conversion. A null a with a
		/// non-null b is converted with that branch's default: "", 0L, 0.0 or null. DateTime values
		/// are equal when their q() values match.
		/// </summary>
		private static bool AreEqual(Object a, Object b) {
			int fType = CriteriaEvaluator.GetCompareType(a, b);
			bool retVal;
			if (fType == 1) {
				// String
				if (null == b) {
					retVal = false;
				}
				else {
					String valueA = converter.GetValueAsString(a, "");
					String valueB = converter.GetValueAsString(b, "");
					retVal = StringUtil.eX(valueA, valueB);
				}
			}
			else if (fType == 2) {
				// Integral
				if (null == b) {
					retVal = false;
				}
				else {
					long valueA = converter.GetValueAsLong(a, 0L);
					long valueB = converter.GetValueAsLong(b, 0L);
					retVal = (valueA == valueB);
				}
			} 
			else if (fType == 3) {
				// Decimal
				if (null == b) {
					retVal = false;
				}
				else {
					double valueA = converter.GetValueAsDouble(a, 0.0);
					double valueB = converter.GetValueAsDouble(b, 0.0);
					// Exact double equality: values such as 0.1 + 0.2 and 0.3 compare as unequal
					// after conversion.
					retVal = (valueA == valueB);
				}
			} 
			else if (fType == 4) {
				// DateTime
				if (null == b) {
					retVal = false;
				}
				else {
					DateTimeValue valueA = converter.GetValueAsMIRORELDateTime(a, null);
					DateTimeValue valueB = converter.GetValueAsMIRORELDateTime(b, null);
					if (null == valueA || null == valueB) {
						retVal = false;
					}
					else {
						Int64 first = valueA.q();
						Int64 second = valueB.q();
						retVal = (first == second);
					}
				}
			} 
			else {
				retVal = (a == b);
			}
			
			return retVal;
		}

		/// <summary>
		/// d selects the inclusive form. Strings are compared with String.CompareTo, which uses the
		/// current culture. In the DateTime branch, a null operand is caught by the converter's
		/// null default and the null check that follows.
		/// </summary>
		private static bool IsGreater(Object a, Object b, bool d) {
			int fType = CriteriaEvaluator.GetCompareType(a, b);
			bool retVal;
			if (fType == 1) {
				// String
				if (null == b) {
					retVal = false;
				}
				else {
					String valueA = converter.GetValueAsString(a, "");
					String valueB = converter.GetValueAsString(b, "");
					retVal = d ? (valueA.CompareTo(valueB) >= 0) : (valueA.CompareTo(valueB) > 0);
				}
			} 
			else if (fType == 2) {
				// Integral
				if (null == b) {
					retVal = false;
				}
				else {
					long valueA = converter.GetValueAsLong(a, 0L);
					long valueB = converter.GetValueAsLong(b, 0L);
					retVal = d ? (valueA >= valueB) : (valueA > valueB);
				}
			} 
			else if (fType == 3) {
				// Decimal
				if (null == b) {
					retVal = false;
				}
				else {
					double valueA = converter.GetValueAsDouble(a, 0.0);
					double valueB = converter.GetValueAsDouble(b, 0.0);
					retVal = d ? (valueA >= valueB) : (valueA > valueB);
				}
			} 
			else if (fType == 4) {
				// DateTime
				DateTimeValue valueA = converter.GetValueAsMIRORELDateTime(a, null);
				DateTimeValue valueB = converter.GetValueAsMIRORELDateTime(b, null);
				if (null == valueA || null == valueB) {
					retVal = false;
				}
				else {
					Int64 first = valueA.q();
					Int64 second = valueB.q();
					retVal = d ? (first >= second) : (first > second);
				}
			} 
			else {
				retVal = false;
			}
			
			return retVal;
		}

		/// <summary>
		/// Mirror of IsGreater with the operators reversed; d again selects the inclusive form, and
		/// the fallback branch gives false.
		/// </summary>
		private static bool IsLess(Object a, Object b, bool d) {
			int fType = CriteriaEvaluator.GetCompareType(a, b);
			bool retVal;
			if (fType == 1) {
				// String
				if (null == b) {
					retVal = false;
				}
				else {
					String valueA = converter.GetValueAsString(a, "");
					String valueB = converter.GetValueAsString(b, "");
					retVal = d ? (valueA.CompareTo(valueB) <= 0) : (valueA.CompareTo(valueB) < 0);
				}
			} 
			else if (fType == 2) {
				// Integral
				if (null == b) {
					retVal = false;
				}
				else {
					long valueA = converter.GetValueAsLong(a, 0L);
					long valueB = converter.GetValueAsLong(b, 0L);
					retVal = d ? (valueA <= valueB) : (valueA < valueB);
				}
			} 
			else if (fType == 3) {
				// Decimal
				if (null == b) {
					retVal = false;
				}
				else {
					double valueA = converter.GetValueAsDouble(a, 0.0);
					double valueB = converter.GetValueAsDouble(b, 0.0);
					retVal = d ? (valueA <= valueB) : (valueA < valueB);
				}
			} 
			else if (fType == 4) {
				// DateTime
				DateTimeValue valueA = converter.GetValueAsMIRORELDateTime(a, null);
				DateTimeValue valueB = converter.GetValueAsMIRORELDateTime(b, null);
				if (null == valueA || null == valueB) {
					retVal = false;
				}
				else {
					Int64 first = valueA.q();
					Int64 second = valueB.q();
					retVal = d ? (first <= second) : (first < second);
				}
			} 
			else {
				retVal = false;
			}
			
			return retVal;
		}

		/// <summary>
		/// Only the string family applies, so a number or bool on either side gives false. For
		/// example, ContainsValue("a1", 1) is false because 1 selects the integral family.
		/// </summary>
		private static bool ContainsValue(Object a, Object b) {
			int fType = CriteriaEvaluator.GetCompareType(a, b);
			bool retVal;
			if (fType == 1) {
				String valueA = converter.GetValueAsString(a, "");
				String valueB = converter.GetValueAsString(b, "");
				retVal = valueA.Contains(valueB);
			} 
			else {
				retVal = false;
			}
			
			return retVal;
		}

		/// <summary>
		/// LIKE applies only when both operands fall into the string family. The pattern b goes
		/// through StringUtil.cI before LikePattern.n matches it against a.
		/// </summary>
		private static bool IsLike(Object a, Object b) {
			int fType = CriteriaEvaluator.GetCompareType(a, b);
			bool retVal;
			if (fType == 1) {
				String valueA = converter.GetValueAsString(a, "");
				String valueB = converter.GetValueAsString(b, "");
				retVal = LikePattern.n(valueA, StringUtil.cI(valueB));
			} 
			else {
				retVal = false;
			}
			
			return retVal;
		}

		/// <summary>
		/// b must be an object array. Each element is tested with AreEqual, so the family is picked
		/// again for each element, and the first match returns true. Example: a = 2 with b = {2L,
		/// "y"} stops at the first element with true.
		/// </summary>
		private static bool IsIn(Object a, Object b) {
			bool retVal;
			if (b is object[]) {
				object[] bValues = (object[])b;
				int i = 0;
				while (i < bValues.Length) {
					object bValue = bValues[i];
					if (CriteriaEvaluator.AreEqual(a, bValue)) {
						retVal = true;
						return retVal;
					}
					++i;
				}
			}
			retVal = false;
			return retVal;
		}

		/// <summary>
		/// IS compares only against null or a bool. When b is null, the result is true exactly when
		/// a is null; when b is a bool, both are read as booleans with default false; any other b
		/// gives false.
		/// </summary>
		private static bool IsValue(Object a, Object b) {
			bool retVal;
			if (null == b) {
				retVal = (null == a);
			}
			else if (b is bool) {
				bool valueA = converter.GetValueAsBoolean(a, false);
				bool valueB = converter.GetValueAsBoolean(b, false);
				retVal = valueA == valueB;
			}
			else {
				retVal = false;
			}
			
			return retVal;
		}
	}

	/// <summary>
	/// Presents resultSets as one cursor: current indexes the active set, and row counts successful
	/// moves, starting at -1 before any row is reached.
	/// </summary>
	internal class MultipleResultSet : IResultSet {
		/// <summary>
		/// Advances current only when a later set exists; the pre-increment moves current before
		/// that set is fetched.
		/// </summary>
		private IResultSet NextResultSet() {
			IResultSet retVal;
			if (this.current + 1 < this.resultSets.B()) {
				retVal = this.resultSets.O(++this.current);
			}
			else {
				retVal = null;
			}
			
			return retVal;
		}

		private IResultSet PreviousResultSet() {
			IResultSet retVal;
			if (this.current - 1 >= 0) {
				retVal = this.resultSets.O(--this.current);
			}
			else {
				retVal = null;
			}
			
			return retVal;
		}

		/// <summary>
		/// Tries the active set first. When it has no earlier row, steps back through the earlier
		/// sets, calling Previous once on each, and stops at the first that returns true. row goes
		/// down by one only on success.
		/// </summary>
		public bool Previous() {
			bool stop;
			IResultSet rs;
			try {
				stop = this.resultSets.O(this.current).Previous();
				if (!stop) {
					while (true) {
						rs = PreviousResultSet();
						if (rs == null) {
							break;
						}
						stop = rs.Previous();
						if (stop) {
							break;
						}
					}
				}
				if (stop) row--;
			}
			catch (Exception ex) {
				throw new ResolverException("MultipleResultSet", ExceptionFormatter.k(ex));
			}
			return stop;
		}

		/// <summary>
		/// Same scheme going forward; a set with no rows is passed over because its Next returns
		/// false and the loop moves on. Example: sets with 2, 0 and 1 rows give three true calls
		/// and then false, with current left on the last set. Any exception is rewrapped with the
		/// ExceptionFormatter.k text.
		/// </summary>
		public bool Next() {
			bool stop;
			IResultSet rs;
			try {
				stop = this.resultSets.B() > 0 && this.resultSets.O(this.current).Next();
				if (!stop) {
					while (true) {
						rs = NextResultSet();
						if (rs == null) {
							break;
						}
						stop = rs.Next();
						if (stop) {
							break;
						}
					}
				}
				if (stop) row++;
			}
			catch (Exception ex) {
				throw new ResolverException("MultipleResultSet", ExceptionFormatter.k(ex));
			}
			return stop;
		}

		/// <summary>
		/// Positions only within the active set: numRows is passed to that set, copied into row on
		/// success, and no other set is consulted.
		/// </summary>
		public bool Absolute(int numRows) {
			bool stop;
			try {
				stop = this.resultSets.O(this.current).Absolute(numRows);
				if (stop) row = numRows;
			}
			catch (Exception ex) {
				throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ex));
			}
			return stop;
		}
		
		/// <summary>
		/// Closes the sets in order; the first failure ends the loop and is rewrapped.
		/// </summary>
		public void Close() {
			try {
				foreach (IResultSet rs in this.resultSets) {
					rs.Close();
				}
			}
			catch (Exception ex) {
				throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ex));
			}
		}

		/// <summary>
		/// With no sets, an empty MetaInfo array is returned. Otherwise the active set's metadata
		/// is returned, so the result can change once Next crosses into another set.
		/// </summary>
		public ColumnInfo[] GetMetadata() {
			ColumnInfo[] retVal;
			try {
				if (this.resultSets.B() <= 0) {
					retVal = new MetaInfo[0];
				}
				else {
					retVal = this.resultSets.O(this.current).GetMetadata();
				}
			}
			catch (Exception ex) {
				throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ex));
			}
			return retVal;
		}

		/// <summary>
		/// row stays -1 until a Next, Previous or Absolute succeeds, so reading before positioning
		/// throws before the inner set is reached.
		/// </summary>
		public Object GetValue(int col) {
			Object retVal;
			if (this.row == -1) {
				throw new ResolverException("WrapperResultSet", MessageFormatter.v("You must iterate through the result set and check for the next row before reading from it."));
			}
			try {
				retVal = this.resultSets.O(this.current).GetValue(col);
			}
			catch (Exception ex) {
				throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ex));
			}
			return retVal;
		}

		public Object GetValue(int col, int fromType) {
			Object retVal;
			if (this.row == -1) {
				throw new ResolverException("WrapperResultSet", MessageFormatter.v("You must iterate through the result set and check for the next row before reading from it."));
			}
			try {
				retVal = this.resultSets.O(this.current).GetValue(col, fromType);
			}
			catch (Exception ex) {
				throw new ResolverException("WrapperResultSet", ExceptionFormatter.k(ex));
			}
			return retVal;
		}

		public int GetColumnCount() {
			int count = this.resultSets.O(this.current).GetColumnCount();
			return count;
		}

		public int GetRowsAffected() {
			int num = this.resultSets.O(this.current).GetRowsAffected();
			return num;
		}

		/// <summary>
		/// The watcher is ignored and not stored.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher np) {
			
		}


		private ItemCollection<IResultSet> resultSets = new ItemCollection<IResultSet>();
		/// <summary>
		/// Stays -1 until the first successful move, and GetValue checks it.
		/// </summary>
		private int row = -1;
		private int current = 0;
	}

	internal class ResultCacheHolder {
		private TypedHashtable<int, StatementHandle> entries;

		public ResultCacheHolder() {
			this.entries = new TypedHashtable<int, StatementHandle>();
		}
	}

	/// <summary>
	/// Serves rows held in memory through the ResultSetBase2 contract. position is the index of the
	/// current row, and -1 means before the first row.
	/// </summary>
	internal sealed class InMemoryResultSet : ResultSetBase2 {
		private ItemCollection<ExtensionList2> rows;
		private int position = -1;
		private int rowsAffected = -1;

		public InMemoryResultSet(IDbSession meta, ColumnInfo[] info, ItemCollection<ExtensionList2> rows) : base(meta, null) {
			this.N = info;
			this.rows = rows;
		}

		/// <summary>
		/// For a statement that only reports a count: there are no rows, the metadata is an empty
		/// array, and exuode is kept as the rows-affected value.
		/// </summary>
		public InMemoryResultSet(IDbSession meta, int exuode) : base(meta, null) {
			this.N = new ColumnInfo[0];
			this.rowsAffected = exuode;
		}

		public void ReleaseResources() {
			S();
		}

		/// <summary>
		/// A null rows list, from the count-only constructor or after Close, counts as zero.
		/// </summary>
		public override int RowCount() {
			int advert;
			if (this.rows == null) {
				advert = 0;
			}
			else {
				advert = this.rows.B();
			}
			return advert;
		}

		public override bool Previous() {
			bool retVal;
			if (this.position == 0) {
				retVal = false;
			}
			else {
				this.position--;
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// Stops at the last row without moving. Example: with 3 rows, position goes -1, 0, 1, 2,
		/// and the fourth call returns false.
		/// </summary>
		public override bool Next() {
			bool retVal;
			if (this.rows == null) {
				retVal = false;
			}
			else if (this.position == this.rows.B() - 1) {
				retVal = false;
			}
			else {
				this.position++;
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// Accepts -1 (before the first row) up to RowCount() - 1. A row out of that range leaves
		/// position unchanged and returns false.
		/// </summary>
		public override bool Absolute(int row) {
			bool retVal = row >= -1 && row < this.RowCount();
			if (retVal) this.position = row;
			return retVal;
		}

		/// <summary>
		/// Setting rows to null makes later Next, RowCount and GetColumnCount report no data.
		/// </summary>
		public override void Close() {
			if (!this.e) {
				this.position = -1;
				this.rows = null;
				base.Close();
			}
		}

		public override ColumnInfo[] GetMetadata() {
			ColumnInfo[] retVal = this.N;
			return retVal;
		}

		/// <summary>
		/// -99 means no target type, so the stored value is returned without conversion; a scale of
		/// -1 lets ConvertValue use the column's own scale.
		/// </summary>
		public override object GetValue(int col) {
			object retVal = this.ConvertValue(col, -99, -1);
			return retVal;
		}

		public override object GetValue(int col, int toType) {
			object retVal = this.ConvertValue(col, toType, -1);
			return retVal;
		}

		/// <summary>
		/// Returns zero whenever rows is null, whatever the metadata holds.
		/// </summary>
		public override int GetColumnCount() {
			int retVal;
			if (this.rows == null) {
				retVal = 0;
			}
			else {
				retVal = this.N.Length;
			}
			return retVal;
		}

		public override int GetRowsAffected() {
			int retVal = this.rowsAffected;
			return retVal;
		}

		public override void AddNextPageWatcher(INextPageWatcher npw) {
			
		}

		public override int GetRow() {
			int retVal = this.position;
			return retVal;
		}

		public void SetRowsAffected(int rowCount) {
			this.rowsAffected = rowCount;
		}

		/// <summary>
		/// Reads column c of the row at position. A null value, or a target type equal to the
		/// column's type, returns the stored object as it is. Otherwise the value is turned into a
		/// string with Convert.ToString and passed to K[c].yh with the target type and scale.
		/// </summary>
		private object ConvertValue(int c, int tDataType, int tScale) {
			object retVal;
			if (this.rows == null) {
				retVal = null;
			}
			else {
				Object value = this.rows.O(this.position).S(c);
				if (null == value) {
					retVal = value;
				}
				else {
					ColumnInfo col = N[c];
					if (tDataType != -99 && tDataType != N[c].GetDataType()) {
						int fType = tDataType;
						switch (fType) {
							// For target types 7, 8 and 15, a scale of -1 is replaced by the
							// column's own scale; other types keep the scale they were given.
							case 7:
							case 8:
							case 15:
								if (tScale == -1) tScale = col.GetScale();
								break;
						}
						try {
							retVal = K[c].yh(Convert.ToString(value), tDataType, tScale);
						}
						catch (Exception ex) {
							String error = "Error obtaining value for column '" + col.GetColumnName() + "': " + StringUtil.Pd(ex);
							// When this.x(tDataType) holds, the failure is logged at level 0 and
							// the cell reads as null. Otherwise it is thrown as a
							// ResolverException that names the column.
							if (this.x(tDataType)) {
								if (this.l != null) {
									this.l.Log(0, "", error);
								}
								retVal = null;
								return retVal;
							}
							throw new ResolverException("", error, ex);
						}
					}
					else {
						retVal = value;
					}
				}
			}
			return retVal;
		}
	}
}
namespace EvdeFen.Sql {
	using System;

	/// <summary>
	/// This class is to be used when in need of performing a table alteration operation, which
	/// may or may not include actions for column alteration/modification.
	/// </summary>
	public abstract class AlterAction {
		/// <summary>
		/// Protected, so only derived action types create instances; the base holds no state.
		/// </summary>
		protected AlterAction() {
		}
	}

	/// <summary>
	/// This table action class represents the whole of data required to alter/modify/add
	/// columns in a specific table.
	/// </summary>
	public sealed class AddColumnAction : AlterTableAction {
		/// <summary>
		/// A convenience constructor allowing for more fine tuning.
		/// </summary>
		/// <param name="definitions">Valid column definition list.</param>
		/// <param name="hasColumnKeyword">Basically the COLUMN keyword.</param>
		/// <param name="hasIfNotExistsForColumn">IF NOT EXISTS applied to columns only.</param>
		public AddColumnAction(SqlCollection<SqlColumnDefinition> definitions, Boolean hasColumnKeyword,
		                       Boolean hasIfNotExistsForColumn) : base(
		                                                               SqlAlterOptions.ADD_COLUMN, definitions,
		                                                               hasIfNotExistsForColumn, hasColumnKeyword, false) {
		}
	}

	/// <summary>
	/// Holds an optional constraint name, typed as SqlTable, and the constraint to add, and passes
	/// ADD_CONSTRAINT to the base.
	/// </summary>
	public sealed class AddConstraintAction : AlterTableAction {
		private readonly SqlTable _cnName;
		private readonly TableConstraint _tCs;

		public AddConstraintAction(SqlTable cnName, TableConstraint tCst)
			: base(SqlAlterOptions.ADD_CONSTRAINT) {
			_cnName = cnName;
			_tCs = tCst;
		}

		/// <summary>
		/// For a constraint without a name; GetConstraintName then returns null.
		/// </summary>
		public AddConstraintAction(TableConstraint tCst) : this(null, tCst) {
		}

		public TableConstraint GetTableConstraint() {
			TableConstraint retVal = _tCs;
			return retVal;
		}

		public SqlTable GetConstraintName() {
			SqlTable retVal = _cnName;
			return retVal;
		}
	}
}
