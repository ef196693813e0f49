/*
 * Rewrites result column names, adjusts result metadata and values through wrapping result sets,
 * and runs cache-related statements. ColumnTransformer's TransformColumns first resolves each name
 * through ColumnNameNormalizer when a scope level or the force flag is set, then passes it through
 * a PatternSanitizer built from the configured pattern. MetadataResultSet2, TrialResultSet and
 * DeleteMarkerResultSet wrap an inner IResultSet, forward row movement to it, and change only
 * metadata or returned values; ResultSetBase gives null-tolerant forwarding defaults. The four
 * statement classes derive from DataQueryBase, throw on the first run when context.XP is false for
 * their flag, and produce their result in ReadResult.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
/// <summary>
/// The three settings are read on every TransformColumns call, so they must be set before it runs;
/// the defaults (zero, false, null) leave names unchanged.
/// </summary>
internal sealed class ColumnTransformer : ITransformEvents {
		/// <summary>
		/// Any value above zero turns normalization on and is passed unchanged to
		/// ColumnNameNormalizer.
		/// </summary>
		private int scopeLevel;
		private bool forceTransform;
		/// <summary>
		/// Pattern text parsed by PatternSanitizer; StringUtil.Xh on it decides whether sanitizing
		/// runs.
		/// </summary>
		private string pattern;
		public ColumnTransformer() {
			this.scopeLevel= 0;
			this.forceTransform= false;
			this.pattern= null;
		}
		public void SetScopeLevel(int value) {
			scopeLevel= value;
		}
		public void SetForceTransform(bool value) {
			forceTransform= value;
		}
		public void SetPattern(string value) {
			pattern= value;
		}
		public void TransformColumns(TransformEventArgs args) {
			bool normalize= scopeLevel > 0 || forceTransform;
			bool sanitize= !StringUtil.Xh(pattern);
			// With neither step active, the input array itself becomes the output and no
			// ColumnInfo objects are created.
			if (!normalize && !sanitize) {
				args.TransformedColumns= args.Columns;
				return;
			}
			int count= args.Columns.Length;
			args.TransformedColumns= new ColumnInfo[count];
			PatternSanitizer sanitizer= null;
			// The name table, the key table and the sanitizer are created at most once per call
			// and shared by all columns, so each later column is resolved against the names
			// recorded for earlier ones.
			TypedHashtable<string, string> usedNames= null;
			SqlTable table= null;
			for (int index= 0; index < count; index++ ) {
				ColumnInfo column= args.Columns[index];
				// The alias wins over the column name when present; a column 'amount' aliased
				// 'total' starts from 'total'.
				string name= column.GetColumnAlias() == null ? column.GetColumnName() : column.GetColumnAlias();
				if (normalize) {
					if (usedNames == null) {
						usedNames= new TypedHashtable<string, string>();
					}
					if (table == null) {
						// A table built with an empty name supplies the prefix for every key
						// stored in usedNames.
						table= new SqlTable("");
					}
					name= ColumnNameNormalizer.ResolveColumnName(usedNames, table, name, scopeLevel, forceTransform);
					// The key joins the table's full name with the XT-processed resolved name in
					// brackets; the value is the resolved name itself.
					usedNames.Put(table.GetFullName() + "[" + StringUtil.XT(name) + "]", name);
				}
				// Sanitizing runs after normalization, so it works on the already resolved name.
				if (sanitize) {
					if (sanitizer == null) {
						sanitizer= new PatternSanitizer(pattern);
					}
					name= sanitizer.Sanitize(name);
				}
				// Ordinal, table name, table alias and column name are copied from the source;
				// only the visible name changes.
				args.TransformedColumns[index]= MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), name, column);
			}
		}
	/// <summary>
	/// Row values are passed through untouched; only column metadata is rewritten.
	/// </summary>
	public void TransformRows(TransformEventArgs args) {}
	}
/// <summary>
/// Parses a small pattern: bracket sets such as [a-z_] add allowed characters, [^...] sets add
/// excluded ones, and {n} or {min,max} set length bounds; other characters are ignored.
/// </summary>
internal sealed class PatternSanitizer {
		/// <summary>
		/// Stands for one character while High stays '\0', otherwise for the inclusive span Low
		/// through High.
		/// </summary>
		internal sealed class CharRange {
			public char Low;
			public char High;
			public CharRange() {
				this.Low= '\0';
				this.High= '\0';
			}
			public bool Matches(char value) {
				if (this.High == '\0') {
					return value == Low;
				}
				else {
					// With Low 'a' and High 'z', 'm' matches and 'A' does not.
					return value >= Low && value <= this.High;
				}
			}
		}
		/// <summary>
		/// Both start at -1, meaning no bound; Sanitize reads only maxLength.
		/// </summary>
		private int minLength;
		private int maxLength;
		/// <summary>
		/// Null until a non-negated set adds a range; while null, every character not excluded is
		/// allowed.
		/// </summary>
		private RecordList<PatternSanitizer.CharRange> allowedRanges;
		private RecordList<PatternSanitizer.CharRange> excludedRanges;
		public PatternSanitizer(string pattern) {
			minLength= -1;
			maxLength= -1;
			for (int position= 0; position < pattern.Length; position++ ) {
				char current= pattern[position];
				// After '[' the next character is read directly; a leading '^' turns every entry
				// of this set into an exclusion.
				if ('[' == current) {
					position++ ;
					current= pattern[position];
					bool negated= false;
					if (current == '^') {
						negated= true;
						position++ ;
					}
					PatternSanitizer.CharRange range= null;
					bool pendingRange= false;
					// The inner loop stops on ']', and the outer loop's increment then steps past
					// it.
					for (; position < pattern.Length; position++ ) {
						current= pattern[position];
						if (current == ']') {
							break;
						}
						// A dash means the next character closes the open range instead of
						// starting a new one, so "a-z" gives Low 'a' and High 'z'.
						if (current == '-') {
							pendingRange= true;
							continue;
						}
						// With no open range, as in "[-a]" or the second dash of "a-z-x", the
						// character after the dash is skipped.
						if (pendingRange) {
							if (range != null) {
								range.High= current;
								range= null;
							}
						} else {
							range= NewRange(negated);
							range.Low= current;
						}
						pendingRange= false;
					}
				} else {
					if (current == '{') {
						// One part between '{' and the next '}' sets both bounds, two parts set
						// min and max separately, and a side flagged by StringUtil.Xh stays -1;
						// without a closing '}' the brace is ignored.
						int end= pattern.IndexOf('}', position + 1);
						// Position is not moved past the braces, so their contents are visited
						// next and ignored unless one is '[' or '{'.
						if (end > position) {
							string[] bounds= StringUtil.oU(StringUtil2.U(pattern, position + 1, end), false, ',');
							if (bounds.Length == 1) {
								if (!StringUtil.Xh(bounds[0])) {
									minLength= maxLength= StringUtil.sv(bounds[0], -1);
								}
							} else {
								if (bounds.Length == 2) {
									if (!StringUtil.Xh(bounds[0])) {
										minLength= StringUtil.sv(bounds[0], -1);
									}
									if (!StringUtil.Xh(bounds[1])) {
										maxLength= StringUtil.sv(bounds[1], -1);
									}
								} else {
									continue;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Allowed characters are kept, others become '_' when '_' is itself allowed and are
		/// dropped otherwise; with [a-z_] the name 'Ab c' yields '_b_c'.
		/// </summary>
		public string Sanitize(string name) {
			SqlTextBuilder builder= new SqlTextBuilder();
			char replacement= '\0';
			if (IsAllowed('_')) {
				replacement= '_';
			}
			int length= name.Length;
			for (int index= 0; index < length; index++ ) {
				char current= name[index];
				if (IsAllowed(current)) {
					builder.Ym(current);
				} else {
					if (replacement != '\0') {
						builder.Ym(replacement);
					}
				}
				// Output stops once builder.U() reaches maxLength, checked after each input
				// character; minLength plays no part here.
				if (maxLength >= 0 && builder.U() >= maxLength) {
					break;
				}
			}
			string result= builder.ToString();
			return result;
		}
		/// <summary>
		/// Exclusions are checked first and win, so [a-z][^x] rejects 'x'; after that a character
		/// passes if it is in an allowed range, or if no allowed set exists.
		/// </summary>
		private bool IsAllowed(char value) {
			bool result;
			if (allowedRanges != null) {
				result= false;
			} else {
				result= true;
			}
			if (this.excludedRanges != null) {
				ItemEnumerator<PatternSanitizer.CharRange> enumerator= this.excludedRanges.CreateEnumerator();
				try {
					while (enumerator.MoveNext()) {
						PatternSanitizer.CharRange range= enumerator.Current;
						if (range.Matches(value)) {
							return false;
						}
					}
				} finally {
					if (enumerator != null) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			if (allowedRanges != null) {
				ItemEnumerator<PatternSanitizer.CharRange> enumerator= allowedRanges.CreateEnumerator();
				try {
					while (enumerator.MoveNext()) {
						PatternSanitizer.CharRange range= enumerator.Current;
						if (range.Matches(value)) {
							return true;
						}
					}
				} finally {
					if (enumerator != null) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The empty range is added to its list before the parser fills in Low and High, so the
		/// list holds the same object the parser keeps editing.
		/// </summary>
		private PatternSanitizer.CharRange NewRange(bool negated) {
			CharRange range= new CharRange();
			if (negated) {
				if (this.excludedRanges == null) {
					this.excludedRanges= new RecordList<PatternSanitizer.CharRange>();
				}
				this.excludedRanges.Add(range);
			} else {
				if (allowedRanges == null) {
					allowedRanges= new RecordList<PatternSanitizer.CharRange>();
				}
				allowedRanges.Add(range);
			}
			CharRange result= range;
			return result;
		}
	}
/// <summary>
/// Overrides column metadata from matching column definitions and known columns, optionally widens
/// long string columns, and flags columns whose data type changed so GetValue reads them with the
/// new type.
/// </summary>
internal sealed class MetadataResultSet2 : IResultSet {
		private ColumnInfoCollection knownColumns;
		private SqlCollection<SqlColumnDefinition> columnDefinitions;
		private ColumnInfo[] metadata;
		private IResultSet inner;
		private int maxStringLength;
		/// <summary>
		/// Indexed by column ordinal; stays null until GetMetadata first runs.
		/// </summary>
		private bool[] convertedColumns;
		public MetadataResultSet2(IResultSet inner, ColumnInfoCollection knownColumns, SqlCollection<SqlColumnDefinition> columnDefinitions, int maxStringLength) {
			this.inner= inner;
			this.knownColumns= knownColumns;
			this.columnDefinitions= columnDefinitions;
			this.metadata= null;
			this.maxStringLength= maxStringLength;
		}
		public bool Previous() {
			bool result= inner.Previous();
			return result;
		}
		public bool Next() {
			bool result= inner.Next();
			return result;
		}
		public bool Absolute(int row) {
			bool result= inner.Absolute(row);
			return result;
		}
		public void Close() {
			inner.Close();
		}
		public ColumnInfo[] GetMetadata() {
			// Metadata is built once and cached for later calls.
			if (metadata == null) {
				// Sized from the inner metadata, so the ordinal used as index below must fall
				// within the inner column count.
				convertedColumns= new bool[inner.GetMetadata().Length];
				if (knownColumns != null || columnDefinitions != null) {
					RecordList<EvdeFen.Sql.ColumnInfo> list= new RecordList<ColumnInfo>();
					ColumnInfo[] source= inner.GetMetadata();
					for (int index= 0; index < source.Length; index++ ) {
						ColumnInfo column= source[index];
						// The first definition whose name matches under StringUtil.sx, or null.
						SqlColumnDefinition definition= FindColumnDefinition(column.GetColumnName());
						ColumnInfo known= null;
						if (knownColumns != null) {
							known= knownColumns.ContainsName(column.GetColumnName()) ? knownColumns.GetByName(column.GetColumnName()) : null;
						}
						// A new column is built only when a definition exists or the known column
						// disagrees on the key flag; otherwise the inner column object is reused.
						if (definition != null || (known != null && column.GetIsKey() != known.GetIsKey())) {
							bool isKey= column.GetIsKey();
							// A definition's key flag takes precedence over the known column's.
							if (definition != null) {
								isKey= definition.IsKey;
							} else {
								if (known != null) {
									isKey= known.GetIsKey();
								}
							}
							int dataType= column.GetDataType();
							if (definition != null && !StringUtil.Xh(definition.DataType)) {
								// Only a type that really differs from the source marks the column
								// as converted.
								if (dataType != SqlSchemaHelper.GetDataTypeCode(definition.DataType)) {
									dataType= SqlSchemaHelper.GetDataTypeCode(definition.DataType);
									convertedColumns[column.GetOrdinal()]= true;
								}
							}
							int columnSize= column.GetColumnSize();
							int precision= column.GetPrecision();
							if (definition != null && !StringUtil.Xh(definition.ColumnSize)) {
								// A definition's ColumnSize sets both size and precision, each
								// through StringUtil.sv with 255 as its second argument.
								columnSize= StringUtil.sv(definition.ColumnSize, 255);
								precision= StringUtil.sv(definition.ColumnSize, 255);
							}
							int scale= column.GetScale();
							if (definition != null && !StringUtil.Xh(definition.Scale)) {
								scale= StringUtil.sv(definition.Scale, 0);
							}
							list.Add(new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), dataType, column.GetBinaryDataType(), columnSize, precision, scale, column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), isKey, column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), InfoUtilities.CloneExtraInfo(column)));
						} else {
							list.Add(column);
						}
					}
					metadata= list.ToArray();
				} else {
					metadata= inner.GetMetadata();
				}
				// With a positive limit, non-key columns of data type 16 larger than it are
				// reported with size int.MaxValue; at a limit of 4000, size 8000 is widened and
				// size 4000 is kept.
				if (maxStringLength > 0) {
					RecordList<EvdeFen.Sql.ColumnInfo> widened= new RecordList<ColumnInfo>();
					ColumnInfo[] source= metadata;
					for (int index= 0; index < source.Length; index++ ) {
						ColumnInfo column= source[index];
						if (column.GetDataType() == 16 && !column.GetIsKey() && column.GetColumnSize() > maxStringLength) {
							widened.Add(new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), int.MaxValue, column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(column)));
						} else {
							widened.Add(column);
						}
					}
					metadata= widened.ToArray();
				}
			}
			ColumnInfo[] result= metadata;
			return result;
		}
		public object GetValue(int colIndex) {
			object result;
			// Converted columns are read through the typed overload with the overridden type;
			// before GetMetadata runs, convertedColumns is null and reads go straight to the inner
			// set.
			if (convertedColumns != null && convertedColumns[colIndex]) {
				ColumnInfo[] columns= GetMetadata();
				object converted= GetValue(colIndex, columns[colIndex].GetDataType());
				return converted;
			}
			result= inner.GetValue(colIndex);
			return result;
		}
		public object GetValue(int colIndex, int dataType) {
			object result= inner.GetValue(colIndex, dataType);
			return result;
		}
		public int GetColumnCount() {
			int result= inner.GetColumnCount();
			return result;
		}
		public int GetRowsAffected() {
			int result= inner.GetRowsAffected();
			return result;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
			inner.AddNextPageWatcher(watcher);
		}
		private SqlColumnDefinition FindColumnDefinition(string columnName) {
			SqlColumnDefinition definition;
			if (columnDefinitions != null) {
				SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> enumerator= columnDefinitions.GetEnumerator();
				try {
					while (enumerator.MoveNext()) {
						definition= enumerator.Current;
						if (StringUtil.sx(columnName, definition.ColumnName)) {
							SqlColumnDefinition found= definition;
							return found;
						}
					}
				} finally {
					if (enumerator != null) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			definition= null;
			return definition;
		}
	}
}
namespace EvdeFen.Sql {
    /// <summary>
    /// Each navigation and data member forwards to _innerRS and, when it is null, returns false,
    /// null, 0 or -1 instead of calling it.
    /// </summary>
    public abstract class ResultSetBase : IResultSet
	{
		protected IResultSet _innerRS;
		protected ResultSetBase(IResultSet rs)
		{
			_innerRS= rs;
		}
		/// <summary>
		/// Leaves _innerRS null, so the forwarding members return their defaults.
		/// </summary>
		protected ResultSetBase() {}
		public IResultSet GetInnerRS() {
			IResultSet result= _innerRS;
			return result;
		}
		/// <summary>
		/// Returns -1 without consulting the inner set.
		/// </summary>
		public virtual int GetRow() {
			int result= -1;
			return result;
		}
		public virtual bool Previous() {
			bool result;
			if (_innerRS != null) {
				result= _innerRS.Previous();
			} else {
				result= false;
			}
			return result;
		}
		public virtual bool Next() {
			bool result;
			if (_innerRS != null) {
				result= _innerRS.Next();
			} else {
				result= false;
			}
			return result;
		}
		public virtual bool Absolute(int row) {
			bool result;
			if (_innerRS != null) {
				result= _innerRS.Absolute(row);
			} else {
				result= false;
			}
			return result;
		}
		public virtual void Close() {
			if (_innerRS != null) {
				_innerRS.Close();
			}
		}
		public virtual ColumnInfo[] GetMetadata() {
			ColumnInfo[] result;
			if (_innerRS != null) {
				result= _innerRS.GetMetadata();
				return result;
			}
			result= null;
			return result;
		}
		public virtual object GetValue(int colIndex) {
			object result;
			if (_innerRS != null) {
				result= _innerRS.GetValue(colIndex);
				return result;
			}
			result= null;
			return result;
		}
		public virtual object GetValue(int colIndex, int dataType) {
			object result;
			if (_innerRS != null) {
				result= _innerRS.GetValue(colIndex, dataType);
				return result;
			}
			result= null;
			return result;
		}
		public virtual int GetColumnCount() {
			int result;
			if (_innerRS != null) {
				result= _innerRS.GetColumnCount();
				return result;
			}
			result= 0;
			return result;
		}
		public virtual int GetRowsAffected() {
			int result;
			if (_innerRS != null) {
				result= _innerRS.GetRowsAffected();
				return result;
			}
			result= -1;
			return result;
		}
		public virtual void AddNextPageWatcher(INextPageWatcher watcher) {
			if (_innerRS != null) {
				_innerRS.AddNextPageWatcher(watcher);
			}
		}
	}
}
namespace SqlFunctions {
    /// <summary>
    /// Returns rows unchanged while freeRows is above zero, then masks string values of non-key
    /// columns.
    /// </summary>
    internal sealed class TrialResultSet : ResultSetBase {
		private int freeRows;
		public TrialResultSet(IResultSet rs, int freeRows) : base(rs)
		{
			this.freeRows= freeRows;
		}
		/// <summary>
		/// The counter drops before each move: with freeRows 2, the first Next leaves 1 and row one
		/// is intact, the second leaves 0 and values from row two on are masked.
		/// </summary>
		public override bool Next() {
			if (freeRows > 0) {
				freeRows-- ;
			}
			bool result= base.Next();
			return result;
		}
		public override object GetValue(int colIndex) {
			object value= base.GetValue(colIndex);
			// Masking starts only once the counter is exactly zero and touches only string values.
			if (freeRows == 0 && value is string) {
				ColumnInfo[] columns= base.GetMetadata();
				if (columns != null && colIndex < columns.Length) {
					ColumnInfo column= columns[colIndex];
					if (!column.GetIsKey()) {
						value= "N/A-Trial Version";
						// The text is cut to the column size, so a size-5 column gets "N/A-T".
						if (column.GetColumnSize() < "N/A-Trial Version".Length) {
							value= "N/A-Trial Version".Substring(0, column.GetColumnSize());
						}
					}
				}
			}
			object result= value;
			return result;
		}
	}
/// <summary>
/// Adds one extra column named _cdatasync_deleted after the inner columns and reports false for it
/// on every row.
/// </summary>
internal sealed class DeleteMarkerResultSet : IResultSet {
		private IResultSet inner;
		private ColumnInfo[] metadata;
		public DeleteMarkerResultSet(IResultSet inner) {
			this.inner= inner;
		}
		public bool Previous() {
			bool result= inner.Previous();
			return result;
		}
		public bool Next() {
			bool result= inner.Next();
			return result;
		}
		public bool Absolute(int row) {
			bool result= inner.Absolute(row);
			return result;
		}
		public void Close() {
			inner.Close();
			// Clearing the cache makes a later GetMetadata rebuild from the inner set.
			metadata= null;
		}
		public ColumnInfo[] GetMetadata() {
			if (metadata == null) {
				ColumnInfo[] source= inner.GetMetadata();
				int count= source.Length;
				// With 4 inner columns the marker takes ordinal and index 4 and the count becomes
				// 5.
				ColumnInfo[] columns= new ColumnInfo[count + 1];
				for (int index= 0; index < count; index++ ) {
					columns[index]= source[index];
				}
				// Following MetaInfo's argument order, the marker is nullable, read-only and not a
				// key.
				MetaInfo marker= new MetaInfo(count, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
				columns[count]= marker;
				metadata= columns;
			}
			ColumnInfo[] result= metadata;
			return result;
		}
		public object GetValue(int colIndex) {
			// The index equal to the inner count is the marker, answered without touching the
			// inner set.
			if (colIndex == inner.GetColumnCount()) {
				return false;
			} else {
				object result= inner.GetValue(colIndex);
				return result;
			}
		}
		public object GetValue(int colIndex, int dataType) {
			if (colIndex == inner.GetColumnCount()) {
				return false;
			} else {
				object result= inner.GetValue(colIndex, dataType);
				return result;
			}
		}
		public int GetColumnCount() {
			int result= inner.GetColumnCount() + 1;
			return result;
		}
		public int GetRowsAffected() {
			int result= inner.GetRowsAffected();
			return result;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
			inner.AddNextPageWatcher(watcher);
		}
	}
/// <summary>
/// Runs the inner query of a LOADMEMORY statement by wrapping it in a cache statement on the inner
/// statement's table.
/// </summary>
internal sealed class LoadMemoryStatement : DataQueryBase {
		protected internal override void OnPrepared() {
			base.OnPrepared();
			if (isFirstRun && !context.XP(OperationFlags.CacheFlag)) {
				throw ErrorFactory.o("LoadMemoryQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"LOADMEMORY"});
			}
		}
		protected internal override EvdeFen.Sql.IResultSet ReadResult() {
			// When context.uh() is true, an empty result with no columns and no rows comes back
			// and nothing is parsed.
			if (context.uh()) {
				return new ResultSetChain(context, null).WithRowsOf(new ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
			}
			SqlLoadMemoryQueryStatement loadQuery= parser.GetLoadMemoryQuery();
			SqlStatement innerStatement= SqlParser.Parse(loadQuery.GetQuery()).GetStatement();
			SqlCacheStatement cacheStatement= new SqlCacheStatement((Dialect)null);
			cacheStatement.SetTable(new SqlTable(innerStatement.GetTableName()));
			cacheStatement.SetCacheStatement(innerStatement);
			// The executor gets data access from context.DQ(false), the context and a parser over
			// the cache statement, then resolves the table and runs with this statement's
			// parameters at a fetch size of 1.
			CacheStatementExecutor executor= new CacheStatementExecutor(false);
			executor.SetTransactionAccess(context.DQ(false));
			executor.Attach(context);
			executor.SetParser(new SqlParser(cacheStatement));
			executor.SetFetchSize(1);
			executor.ResolveTable();
			IResultSet result= executor.ExecuteQuery2(parameters);
			return result;
		}
	}
/// <summary>
/// Runs the memory query text as a SELECT through context.DQ(false) and keeps the created statement
/// in the inherited field.
/// </summary>
internal sealed class MemoryQueryStatement : DataQueryBase {
		protected internal override void OnPrepared() {
			base.OnPrepared();
			if (isFirstRun && !context.XP(OperationFlags.CacheFlag)) {
				throw ErrorFactory.o("MemoryQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"MEMORYQUERY"});
			}
		}
		protected internal override EvdeFen.Sql.IResultSet ReadResult() {
			IDataAccess access= context.DQ(false);
			statement= access.CreateStatement(new SQLQuery(new SqlParser(parser.GetMemoryQuery().GetQuery(), null, StatementType.SELECT), 1));
			IResultSet result= access.ExecuteQuery(statement, parameters, 0);
			return result;
		}
	}
/// <summary>
/// Rewrites the statement with parameters, resolves its table and runs it through the data access,
/// refreshing the table's schema first when an INSERT is present.
/// </summary>
internal class CacheTableStatement : DataQueryBase {
		protected internal override void OnPrepared() {
			base.OnPrepared();
			if (isFirstRun && !context.XP(OperationFlags.CacheFlag)) {
				throw ErrorFactory.o("CacheTableStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHE"});
			}
		}
		protected internal override void ApplyRewrites() {
			// A collection is created when missing so the modifier always has one to work with.
			if (parameters == null) {
				parameters= new QueryParameterCollection();
			}
			ParameterizingModifier modifier= new ParameterizingModifier(context, parameters);
			// When the modifier changed the statement, it is built back to text and parsed again
			// before table info is resolved.
			if (modifier.Modify(parser)) {
				SqlBuilder builder= SqlBuilder.CreateBuilder("Sqlite");
				parser= SqlParser.Parse(builder.Build(parser.GetStatement()));
			}
			tableInfo= this.ResolveTableInfo();
			base.ApplyRewrites();
		}
		protected internal override EvdeFen.Sql.IResultSet ReadResult() {
			IDataAccess access= context.DQ(false);
			if (parser.GetInsert() != null) {
				RefreshSchema(access, tableInfo);
			}
			IResultSet result;
			try {
				statement= access.CreateStatement(new SQLQuery(parser, fetchSize, null, null));
				result= access.ExecuteQuery(statement, parameters, mode);
			} catch (Exception ex) {
				context.t("Executed query: " + parser.GetOriginal() + ". ", 0, "EXEC", "Orignl");
				context.t("Cache failed: " + StringUtil.qD(ex) + ".", 0, "META", "Cache ");
				throw ErrorMessages3.PassThrough(ex);
			}
			return result;
		}
		private void RefreshSchema(IDataAccess access, SqlTable table) {
			// Nothing happens when the table does not exist yet.
			if (TableHelper.TableExists(access, table)) {
				// Closing brackets are doubled so the name stays inside the quoting: a]b becomes
				// [a]]b].
				string query= "CACHE SCHEMA ONLY SELECT * FROM [" + table.GetName().Replace("]", "]]") + "]";
				IResultSet resultSet= null;
				DataQueryBase command= new CommandFactory().CreateCommand(context, 1, query);
				try {
					resultSet= command.ExecuteQuery2(null);
					resultSet.Close();
				} finally {
					if (resultSet != null) {
						resultSet.Close();
					}
					if (command != null) {
						command.Reset();
					}
				}
			}
		}
	}
/// <summary>
/// Requires ReplicateFlag rather than CacheFlag and hands the parsed check to CacheChecker with
/// this statement's data access.
/// </summary>
internal sealed class CheckCacheStatement : DataQueryBase {
		protected internal override void OnPrepared() {
			base.OnPrepared();
			if (isFirstRun && !context.XP(OperationFlags.ReplicateFlag)) {
				throw ErrorFactory.o("CheckCacheStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"CACHECACHE"});
			}
		}
		protected internal override EvdeFen.Sql.IResultSet ReadResult() {
			CacheChecker checker= new CacheChecker(context);
			IResultSet result= checker.Execute(GetDataAccess(), parser.GetCheckCache());
			return result;
		}
	}
}
