/*
 * Exposes a delimited text file as a SQL data source and layers user-defined views over another
 * data access. CsvDataAccess turns parsed create, insert, select and drop statements into file
 * writes, whole-file reads and file deletion, and passes transactions and most catalog calls to
 * the next IDataAccess when one exists. A select returns rows gathered by CsvRowBuffer.
 * CsvResultSet is a forward-only result set that reads values through per-column readers and can
 * return each underlying row again while its builder queues keep succeeding. ViewAwareDataAccess
 * merges view catalogs, schemas, tables and columns from UserViewProvider objects with the next
 * layer's answers, and rewrites selects or sends view DDL to the providers.
 */
using System;
using System.Text;
using System.Data.Common;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Forward-only result set over an underlying IResultSet, where column c is always read through
	/// readers[c]. The builders are reset for each underlying row, and Next keeps returning that
	/// same row while AdvanceBuilders succeeds.
	/// </summary>
	internal sealed class CsvResultSet : PagedResultSetBase {
		private EvdeFen.Sql.IResultSet results;
		private ISqlValueReader[] readers;
		private ISqlColumnBuilder[] builders;
		/// <summary>
		/// True when the next call to Next must first move the underlying set. ReadNextRow clears
		/// it, and a failed AdvanceBuilders sets it again.
		/// </summary>
		private bool needsRead;
		/// <summary>
		/// pending and matched are refilled by ReadNextRow for every underlying row, and
		/// AdvanceBuilders and TakeMatched move builders between them.
		/// </summary>
		private ItemQueue<ISqlColumnBuilder> pending;
		private ItemQueue<ISqlColumnBuilder> matched;
		/// <summary>
		/// Starts at -1, so the first successful Next makes GetRow return 0.
		/// </summary>
		private int rowIndex;
		/// <summary>
		/// Read once from the connection's convertdatetimetogmt property (default false) and passed
		/// to each D.I call in GetColumnValue.
		/// </summary>
		private bool convertToGmt;
		
		public CsvResultSet(EvdeFen.Sql.IResultSet en, IDataSession conn, ISqlValueReader[] columns, ISqlColumnBuilder[] indexes) : base(conn, null) {
			results = en;
			readers = columns;
			builders = indexes;
			needsRead = true;

			pending = new ItemQueue<ISqlColumnBuilder>();
			matched = new ItemQueue<ISqlColumnBuilder>();

			rowIndex = -1;
			// metadata is assigned before base.BuildColumnHandlers runs. GetColumnValue later
			// indexes both metadata and columnHandlers by the same column number.
			metadata = BuildColumnInfos();
			base.BuildColumnHandlers();

			convertToGmt = conn.GetBoolProperty("convertdatetimetogmt", false);
		}
		
		/// <summary>
		/// Always false, so the cursor never moves backward. Absolute likewise always returns
		/// false.
		/// </summary>
		public override bool Previous() {
			bool b = false;
			return b;
		}
		
		/// <summary>
		/// On the first call needsRead is true, so ReadNextRow moves the underlying set, and if it
		/// has no row Next returns false at once. Later calls skip the read as long as the previous
		/// AdvanceBuilders succeeded.
		/// </summary>
		public override bool Next() {
			bool b;
			if(needsRead) {
				b = ReadNextRow();
				if(!b) return false;
			}
			
			// AdvanceBuilders reports false when no more combinations remain for the current row;
			// needsRead is then set so the following loop reads underlying rows until one primes
			// its first combination.
			b = AdvanceBuilders();
			needsRead = !b;
			while(needsRead) {
				b = ReadNextRow();
				// ReadNextRow sets needsRead to false, so once the underlying set is exhausted b
				// stays false, the loop ends and Next returns false.
				if (b) {
					b = AdvanceBuilders();
					needsRead = !b;
				}
			}
			// rowIndex counts returned combinations, not underlying rows, so it can exceed the
			// number of underlying rows.
			if(b) {
				rowIndex++;
			}
			
			return b;
		}
		
		public override bool Absolute(int n) {
			bool b = false;
			return b;
		}
		
		public override void Close() {
			// A second Close returns here without closing the underlying set again.
			if(closed) return;
			
			results.Close();
			
			base.Close();
		}
		
		public override int GetRow() {
			return rowIndex;
		}
		
		/// <summary>
		/// Rows-affected counts and page watchers go straight to the underlying set.
		/// </summary>
		public override int GetRowsAffected() {
			return results.GetRowsAffected();
		}
		
		public override void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher w) {
			results.AddNextPageWatcher(w);
		}
		
		/// <summary>
		/// -99 means no type was requested, and GetColumnValue then uses the column's metadata
		/// type.
		/// </summary>
		public override object GetValue(int c) {
			return GetValue(c, -99);
		}
		
		public override object GetValue(int c, int t) {
			return this.GetColumnValue(c, t);
		}
		
		private object GetColumnValue(int c, int t) {
			// A column number out of range yields null rather than an exception.
			if(c < 0 || c >= readers.Length) return null;
			
			int dataType = t;
			// The default 16 survives only when metadata is null. Otherwise the column's metadata
			// type replaces it.
			if(t == -99) {
				dataType = 16;
			}
			
			int s = 0;
			if(c > -1 && metadata != null) {
				EvdeFen.Sql.ColumnInfo col = metadata[c];
				if(t == -99) {
					dataType = col.GetDataType();
				}
				// The column scale is read only for data types 7, 8 and 15. For every other type s
				// stays 0.
				switch(dataType) {
				case 7:
				case 8:
				case 15:
					s = col.GetScale();
					break;
				}
			}
			
			ISqlValueReader column = readers[c];
			
			object ob;
			// A reader with HasValue reads a typed value straight from results. Otherwise ReadName
			// supplies text, which goes to the column handler's D.I together with the type, the
			// scale and convertToGmt.
			if(column.HasValue()) {
				ob = column.ReadValue(results, dataType);
			} else {
				string t2 = column.ReadName(results);
				
				if(dataType == -99) {
					dataType = metadata[c].GetDataType();
				}
				
				try {
					ob = base.columnHandlers[c].D.I(t2, dataType, s, this.convertToGmt);
				} catch(Exception e) {
					// If D.I fails for a type that IsIgnoredType accepts, the error is logged
					// through the connection's logger when there is one, and the value becomes
					// null. For any other type the exception is thrown again.
					if(IsIgnoredType(dataType)) {
						if(connection != null) {
							ILogger logger = connection.GetLogger();
							if(logger != null) {
								logger.Log(0, "", ExceptionFormatter.T(e));
							}
						}
						ob = null;
					} else {
						throw e;
					}
				}
			}
			
			return ob;
		}
		
		/// <summary>
		/// Builds one ColumnInfo per reader, in reader order, so metadata[c] always describes
		/// readers[c].
		/// </summary>
		private EvdeFen.Sql.ColumnInfo[] BuildColumnInfos() {
			EvdeFen.Sql.ColumnInfo[] colInfo = new EvdeFen.Sql.ColumnInfo[readers.Length];
			for(int i=0; i < colInfo.Length; i++) {
				colInfo[i] = this.readers[i].GetColumnInfo();
			}
			return colInfo;
		}
		
		/// <summary>
		/// Takes builders from matched with T until matched.U() holds. The first builder that
		/// reports IsPrimaryKey is put back with v and true is returned. Each builder before it is
		/// made non-nullable and moved to pending.
		/// </summary>
		private bool TakeMatched() {
			while(!matched.U()) {
				ISqlColumnBuilder index = matched.T();
				bool bb = index.IsPrimaryKey();
				if(bb) {
					matched.v(index);
					return true;
				}
				index.SetNullable(false);
				pending.v(index);
			}
			return false;
		}
		
		/// <summary>
		/// Walks pending: builders reporting IsPrimaryKey move to matched, and each one that does
		/// not is set non-nullable and requeued, and TakeMatched runs before the sweep goes on.
		/// Returns true only when a combination for the current row is ready.
		/// </summary>
		private bool AdvanceBuilders() {
			// When pending.U() holds on entry, TakeMatched must succeed before the sweep starts,
			// or false is returned at once.
			if(pending.U()) {
				if(!TakeMatched()) return false;
			}
			// A builder that reports IsPrimaryKey moves to matched. One that does not is made
			// non-nullable and requeued to pending, and TakeMatched must then succeed or the sweep
			// stops with false.
			while(pending.p() > 0) {
				ISqlColumnBuilder index = pending.T();
				bool bb = index.IsPrimaryKey();
				if(!bb) {
					index.SetNullable(false);
					pending.v(index);
					if(!TakeMatched()) return false;
					continue;
				}
				matched.v(index);
			}
			return true;
		}
		
		private bool ReadNextRow() {
			// needsRead is cleared before the underlying read, so Next's retry loop ends even when
			// results.Next returns false.
			this.needsRead = false;
			
			bool rrs = results.Next();
			
			// Whether or not a row was read, both queues are cleared and every builder is marked
			// nullable and queued again, from the last array element to the first.
			pending.C();
			matched.C();
			for(int j = this.builders.Length - 1; j >= 0; j--) {
				builders[j].SetNullable(true);
				pending.v(builders[j]);
			}
			
			return rrs;
		}
	}
}
namespace SqlFunctions
{
	/// <summary>
	/// IDataAccess layer backed by one delimited text file, with an optional next layer.
	/// Transaction, isolation, catalog, schema, table and procedure calls go to next when it exists
	/// and fall back to fixed defaults otherwise, while column, foreign key and index lookups
	/// always return empty arrays.
	/// </summary>
	internal class CsvDataAccess : IDataAccess {
		private IDataSession session;
		private IDataAccess next;
		private IDataStatement preparedStatement;
		
		private string delimiter;
		private string fileName;
		
		private bool outputBom;
		private TypedHashtable<string, ColumnMap> columnMaps = new TypedHashtable<string, ColumnMap>();
		/// <summary>
		/// writeLock is static while writer belongs to each instance, so opens, writes, closes and
		/// deletes from every instance go through one lock, even when they target different files.
		/// </summary>
		private static object writeLock = new object();
		/// <summary>
		/// Opened lazily by Write and set back to null by CloseWriter, so the next Write opens the
		/// file again in append mode.
		/// </summary>
		private System.IO.TextWriter writer = null;
		
		private static byte[] utf8Bom = new byte[] {
			239,
			187,
			191
		};

		public CsvDataAccess(IDataSession conn, IDataAccess next) {
			this.session = conn;
			this.next = next;
		}
		
		/// <summary>
		/// Without a next layer, autocommit reports true and the isolation level reports 0, and the
		/// setters and transaction calls do nothing.
		/// </summary>
		public bool GetAutoCommit() {
			bool ac;
			if(next != null) {
				ac = next.GetAutoCommit();
			} else {
				ac = true;
			}
			return ac;
		}
		
		public void SetAutoCommit(bool ac) {
			if(next != null) {
				next.SetAutoCommit(ac);
			}
		}
		
		public void BeginTransaction() {
			if(next != null) {
				next.BeginTransaction();
			}
		}
		
		public void CommitTransaction() {
			if(next != null) {
				next.CommitTransaction();
			}
		}
		
		public void RollbackTransaction() {
			if(next != null) {
				next.RollbackTransaction();
			}
		}
		
		public int GetIsolationLevel() {
			int il;
			if(next != null) {
				il = next.GetIsolationLevel();
			} else {
				il = 0;
			}
			return il;
		}
		
		public void SetIsolationLevel(int level) {
			if(next != null) {
				next.SetIsolationLevel(level);
			}
		}
		
		public void Reset() {
		}
		
		/// <summary>
		/// Without a next layer, catalog, schema, table and procedure lookups return new empty
		/// arrays.
		/// </summary>
		public CatalogInfo[] GetCatalogs() {
			CatalogInfo[] cs;
			if(next != null) {
				cs = next.GetCatalogs();
			} else {
				cs = new CatalogInfo[0];
			}
			return cs;
		}
		
		public SchemaInfo[] GetSchemas(string catalog) {
			SchemaInfo[] ss;
			if(next != null) {
				ss = next.GetSchemas(catalog);
			} else {
				ss = new SchemaInfo[0];
			}
			return ss;
		}
		
		public TableInfo[] GetTables(string cat, string sc, string t, string[] ts) {
			TableInfo[] ti;
			if(next != null) {
				ti = next.GetTables(cat, sc, t, ts);
			} else {
				ti = new TableInfo[0];
			}
			return ti;
		}
		
		/// <summary>
		/// These three lookups ignore next and always return empty arrays.
		/// </summary>
		public ColumnInfo[] GetColumns(string cat, string sc, string t) {
			ColumnInfo[] ci = new ColumnInfo[0];
			return ci;
		}
		
		public ForeignKeyInfo[] GetForeignKeys(string cat, string sc, string t, int type) {
			ForeignKeyInfo[] fki = new ForeignKeyInfo[0];
			return fki;
		}

		public IndexInfo[] GetIndexes(string cat, string sc, string t) {
			IndexInfo[] ii = new IndexInfo[0];
			return ii;
		}
		
		public SpInfo[] GetProcedures(string cat, string sc, string p) {
			SpInfo[] spi;
			if(next != null) {
				spi = next.GetProcedures(cat, sc, p);
			} else {
				spi = new SpInfo[0];
			}
			return spi;
		}
		
		public SpParameterInfo[] GetProcedureParameters(string cat, string sc, string p) {
			SpParameterInfo[] spi;
			if(next != null) {
				spi = next.GetProcedureParameters(cat, sc, p);
			} else {
				spi = new SpParameterInfo[0];
			}
			return spi;
		}
		
		/// <summary>
		/// DataStatement is the fallback when there is no next layer or when next returns null.
		/// </summary>
		public IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query) {
			IDataStatement ids = null;
			if(next != null) {
				ids = next.CreateStatement(query);
			}
			if(ids == null) {
				ids = new DataStatement(session, query);
			}
			return ids;
		}
		
		/// <summary>
		/// The statement is recorded only when there is no next layer, and only a recorded
		/// statement lets ExecuteQuery write inserts.
		/// </summary>
		public PreparedResult PrepareQuery(IDataStatement s) {
			PreparedResult pr;
			if(next != null) {
				pr = next.PrepareQuery(s);
			} else {
				this.preparedStatement = s;
				pr = null;
			}
			return pr;
		}
		
		/// <summary>
		/// A statement saved by PrepareQuery is used only when it is the statement executed. The
		/// prepared statement is only recorded when no next layer exists.
		/// </summary>
		public EvdeFen.Sql.IResultSet ExecuteQuery(IDataStatement s, QueryParameterCollection parameters, int maxcolsize) {
			EvdeFen.Sql.SQLQuery sq = s.GetQuery();
			EvdeFen.Sql.SqlParser q = null;
			if(this.preparedStatement != s) {
				q = sq.GetQuery();
			} else {
				q = this.preparedStatement.GetQuery().GetQuery();
			}
			
			// The statement kinds are checked in the order create table, insert, select, drop, and
			// the first non-null one is handled. Drop closes the writer before removing the file,
			// so no open handle remains. Every path except select returns the same ResultSetChain
			// result limited to 1.
			if(q.GetCreateTable() != null) {
				CreateTable(q.GetCreateTable());
			} else if(q.GetInsert() != null) {
				if(preparedStatement == s) {
					InsertRow(parameters);
				}
			} else if(q.GetSelect() != null) {
				return this.ReadAll();
			} else if(q.GetDrop() != null) {
				CloseWriter();
				DeleteFile(fileName);
			}
			
			return new ResultSetChain(session, null).WithLimit(1).GetResultSet();
		}
		
		public void TestConnection() {
		}
		
		public void Connect() {
			// When StringUtil.Xh holds for the file name, the filename property is tried first and
			// then _connection. A name that is already set is kept across Connect calls.
			if(StringUtil.Xh(this.fileName)) {
				this.fileName = this.session.GetConnectionProperty("filename");
				if(StringUtil.Xh(this.fileName)) {
					this.fileName = this.session.GetConnectionProperty("_connection");
				}
			}

			// OutputBom defaults to true when the property is not set.
			outputBom = this.session.GetBoolProperty("OutputBom", true);

			// The delimiter defaults to a comma. The words tab, semicolon and comma, as matched by
			// StringUtil2.J, become the characters they name, and any other value is used as
			// given, so "|" stays "|".
			string d = this.session.GetConnectionProperty("delimiter");
			if(StringUtil.Xh(d)) {
				d = ",";
			}
			if(StringUtil2.J(d, "tab")) {
				d = "\t";
			} else if(StringUtil2.J(d, "semicolon")) {
				d = ";";
			} else if(StringUtil2.J(d, "comma")) {
				d = ",";
			}
			delimiter = d;
		}
		
		/// <summary>
		/// Disconnect closes the writer, which also writes out any buffered text.
		/// </summary>
		public void Disconnect() {
			CloseWriter();
		}
		
		public IDataAccess GetNext() {
			return this.next;
		}
		
		public void CancelQuery(IDataStatement s) {
		}
		
		/// <summary>
		/// When the file already exists nothing is written and an error is raised only for the
		/// plain form. Otherwise a header line of the column names is appended.
		/// </summary>
		private void CreateTable(EvdeFen.Sql.SqlCreateTableStatement q) {
			if(StringUtil.b(fileName)) {
				if(!q.GetCreateIfNotExists()) {
					throw new LogException("csv", "Table already exists");
				}
			} else {
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> cdefs = q.GetColumnDefinitions();
				ValueList cols = new ValueList();
				for(int i = 0; i < cdefs.Size(); i++) {
					EvdeFen.Sql.SqlColumnDefinition cdef = cdefs.Get(i);
					cols.Add(cdef.ColumnName);
				}
				
				// The column names, in definition order, form a single row in al that
				// StringUtil.om joins with the delimiter. The text is written without a flush, so
				// it may stay buffered until the writer is closed.
				ValueList al = new ValueList();
				al.Add(cols);			
				string rd = StringUtil.om(al, delimiter, false);
				Write(rd, false);
			}
		}

		/// <summary>
		/// Each parameter's original value becomes one field, in parameter order, and the row is
		/// formatted and written the same way as the header.
		/// </summary>
		private int InsertRow(QueryParameterCollection parameters) {
			ValueList hp = new ValueList();
			for(int j = 0; j < parameters.Size(); j++) {
				QueryParameter param = parameters.Get(j);
				hp.Add(param.GetOriginalValue());
			}
			
			ValueList al = new ValueList();
			al.Add(hp);			
			string s = StringUtil.om(al, delimiter, false);
			Write(s, false);

			return 1;
		}
		
		private EvdeFen.Sql.IResultSet ReadAll() {
			// Closing the writer first makes sure the header and any earlier inserts reach the
			// file before it is read.
			CloseWriter();
			// File.OpenText throws if the file does not exist, for example for a select issued
			// before any create or insert.
			TextReader sr = System.IO.File.OpenText(this.fileName);
			EvdeFen.Sql.MetaInfo[] meta;
			GrowList<ValueList> rows;
			try {
				// The first line is the header. Each field that StringUtil.KJ returns becomes a
				// column named by it, and all columns get the same MetaInfo settings apart from
				// their position and name.
				string thl = sr.ReadLine();
				string[] qa = StringUtil.KJ(thl, delimiter);
				meta = new EvdeFen.Sql.MetaInfo[qa.Length];
				for(int j = 0; j < qa.Length; j++) {
					meta[j] = new EvdeFen.Sql.MetaInfo(j, null, null, null, null, qa[j], qa[j], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
				}

				// The rest of the file goes to CsvWriter2 in chunks of up to 4096 characters, with
				// cp as its target. p.Complete runs after the last chunk, and cp's rows then
				// become the result.
				CsvRowBuffer cp = new CsvRowBuffer();
				
				CsvWriter2 p = new CsvWriter2(cp, delimiter, false, "\r\n");
				int ch;
				char[] buf = new char[4096];
				while((ch = sr.Read(buf, 0, 4096)) > 0) {
					p.WriteBuffer(buf, 0, ch);
				}
				
				p.Complete();
				rows = cp.GetRows();
			} finally {
				// An error while closing the reader is swallowed, so it cannot replace an
				// exception already thrown in the try block.
				try {
					if(sr != null) sr.Close();
				} catch(Exception) {
				}
			}
			
			return new ResultSetChain(session, null).WithRowsOf(meta, rows).GetResultSet();
		}

		private void DeleteFile(string s) {
			// Deletion runs under the same lock as writing.
			lock(writeLock) {
				if(StringUtil.b(s)) {
					StringUtil.z(s);
				}
			}
		}
		
		private void OpenWriter(string s, bool bm) {
			lock(writeLock) {
				if(writer == null) {
					// Opens in append mode with Encoding.UTF8. StreamWriter writes that encoding's
					// preamble only when the stream is at position zero, so appending to an
					// existing file adds no second mark.
					writer = new StreamWriter(s, true, System.Text.Encoding.UTF8);
				}
			}
		}
		
		/// <summary>
		/// The writer is opened lazily on first write and stays open until Disconnect, a select or a drop; text is
		/// flushed only when flush is true.
		/// </summary>
		private void Write(string text, bool flush) {
			// OpenWriter takes the same lock again on the same thread, which Monitor allows.
			lock(writeLock) {
				if(writer == null) {
					OpenWriter(fileName, outputBom);
				}
				// A null text still opens the writer but writes nothing.
				if(text != null) {
					writer.Write(text);
					if(flush) {
						writer.Flush();
					}
				}
			}
		}
		
		private void CloseWriter() {
			lock(writeLock) {
				if(writer != null) {
					writer.Close();
				}
				writer = null;
			}
		}
	}

	/// <summary>
	/// Collects parsed rows. DeleteFile adds one value to the row being built, creating the row on
	/// first use, and Clear appends that row to rows and starts a new one. Clear with no values
	/// appends a null row, and GetRows returns null if Clear never ran.
	/// </summary>
	internal sealed class CsvRowBuffer : IFileCleaner {
		private GrowList<ValueList> rows;
		
		private ValueList currentRow;
		
		public void DeleteFile(String s) {
			if(currentRow == null) {
				currentRow = new ValueList();
			}
			currentRow.Add(s);
		}
		
		public void Clear() {
			if(rows == null) {
				rows = new GrowList<ValueList>();
			}
			rows.Add(currentRow);
			currentRow = null;
		}
		
		public GrowList<ValueList> GetRows() {
			return rows;
		}
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// Returns a new empty array for any arguments.
	/// </summary>
	internal class EmptyNameSource : IDirectoryLister
	{
		public string[] ListEntries(string cat, string sc, string t) {
			string[] sa = new string[0];
			return sa;
		}
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// Proxy data access that puts user-defined views from UserViewProvider objects in front of the
	/// next layer. All views appear under one catalog and one schema, catalog, schema, table and
	/// column lookups merge or prefer them, and view DDL goes to the providers.
	/// </summary>
	internal class ViewAwareDataAccess : ProxyIDataAccess
	{
		private IDataSession session;
		
		private RecordList<UserViewProvider> viewProviders;
		
		/// <summary>
		/// Cached after the first call to GetViewSchemaName.
		/// </summary>
		private string viewSchemaName;
		
		public ViewAwareDataAccess(IDataSession conn, IDataAccess next)
			: base(conn, next)
		{
			this.session = conn;
			viewProviders = new RecordList<UserViewProvider>();
		}
		
		/// <summary>
		/// Providers are consulted in the order they were added. For column lookups the first
		/// matching provider wins, while view substitution and view DDL reach every provider.
		/// </summary>
		public void AddViewSource(UserViewProvider module) {
			viewProviders.Add(module);
		}
		
		/// <summary>
		/// The next layer's catalogs come first. The view catalog is passed to b only when
		/// IndexOfName finds no catalog with that name.
		/// </summary>
		public override CatalogInfo[] GetCatalogs() {
			CatalogInfoCollection catalogs = null;
			if(_next != null) {
				catalogs = new CatalogInfoCollection(_next.GetCatalogs());
			}
			if(catalogs == null) {
				catalogs = new CatalogInfoCollection();
			}
			CatalogInfo[] modulecatalogs = GetViewCatalogs();
			foreach (CatalogInfo modulecatalog in modulecatalogs) {
				if (catalogs.IndexOfName(modulecatalog.GetCatalogName()) == -1) {
					catalogs.b(modulecatalog);
				}
			}
			return catalogs.ToArray();
		}
		
		/// <summary>
		/// With a next layer, view schemas join its list only when catalog is null or matches the
		/// view catalog per StringUtil.sx, and only when that catalog and schema pair is not
		/// already present. Without a next layer, the view schemas are returned for any catalog.
		/// </summary>
		public override SchemaInfo[] GetSchemas(string catalog) {
			SchemaInfoList r = null;
			if(_next != null) {
				r = new SchemaInfoList(_next.GetSchemas(catalog));
			}
			if(r != null) {
				string cat = GetViewCatalogName();
				if(catalog == null || StringUtil.sx(catalog, cat)) {
					SchemaInfo[] moduleschemas = GetViewSchemas();
					foreach (SchemaInfo moduleschema in moduleschemas) {
						if (r.IndexOfSchema(moduleschema.GetCatalogName(), moduleschema.GetSchemaName()) == -1) {
							r.b(moduleschema);
						}
					}
				}
				return r.ResetIndex();
			}
			return GetViewSchemas();
		}
		
		public override ColumnInfo[] GetColumns(string cat, string sc, string t) {
			string catalogName = GetViewCatalogName();
			string schemaName = GetViewSchemaName();
			// Views are searched only when catalog and schema are null or match the view names and
			// StringUtil.Xh does not hold for t. The name found in a provider's VIEWS list
			// replaces t, so the provider receives its own spelling. Without a match, the call
			// goes to next.
			if ((cat == null || StringUtil.sx(cat, catalogName)) && (sc == null || StringUtil.sx(sc, schemaName)) && !StringUtil.Xh(t)) {
				string q = t;
				ColumnInfo[] viewColumns = null;
				using (ItemEnumerator<UserViewProvider> providers = viewProviders.CreateEnumerator()) {
					while(providers.MoveNext()) {
						UserViewProvider module = providers.get_Current();
						string[] viewNames = module.GetViewNames(UserViewProvider.ViewTypeName);
						int index = StringUtil.sh(viewNames, q);
						if (index >= 0) {
							q = viewNames[index];
							viewColumns = module.GetViewColumns(cat, sc, q);
							break;
						}
					}
				}
				if (viewColumns != null) {
					return viewColumns;
				}
			}
			return _next.GetColumns(cat, sc, t);
		}
		
		public override TableInfo[] GetTables(string cat, string sc, string t, string[] ts) {
			TableInfoCollection tables = new TableInfoCollection();
			string catalogName = GetViewCatalogName();
			string schemaName = GetViewSchemaName();
			// Views are listed when ts is null or StringUtil.sb finds VIEW in it, and catalog and
			// schema are null or match. When session.GetSqlOptions().e() is true, the catalog,
			// schema and view names pass through StringUtil.XJ. A null t lists every view name.
			if(ts == null || StringUtil.sb(ts, "VIEW")) {
				if((cat == null || StringUtil.sx(cat, catalogName)) && (sc == null || StringUtil.sx(sc, schemaName))) {
					if(viewProviders != null) {
						for(int i = 0; i < viewProviders.CountItems(); i++) {
							UserViewProvider module = viewProviders.GetAt(i);
							string[] viewNames = module.GetViewNames(UserViewProvider.ViewTypeName);
							bool quoted = session.GetSqlOptions().e();
							if (quoted) {
								catalogName = StringUtil.XJ(catalogName);
								schemaName = StringUtil.XJ(schemaName);
							}
							foreach(string viewName in viewNames) {
								if(t == null || StringUtil.sx(t, viewName)) {
									string tableName = viewName;
									if (quoted) {
										tableName = StringUtil.XJ(tableName);
									}
									tables.b(new TableInfo(catalogName, schemaName, tableName, "VIEW", null, null, false, null));
								}
							}
						}
					}
				}
			}
			// The next layer's tables are appended unless StringUtil.sx matches both cat and sc
			// against the view names as they stand at this point. A request aimed at the view
			// catalog and schema therefore returns views only.
			if(!StringUtil.sx(cat, catalogName) || !StringUtil.sx(sc, schemaName)) {
				if(_next != null) {
					tables.S(_next.GetTables(cat, sc, t, ts));
				}
			}
			return tables.GetAll();
		}
		
		public override EvdeFen.Sql.IResultSet ExecuteQuery(IDataStatement s, QueryParameterCollection parameters, int maxcolsize) {
			EvdeFen.Sql.SQLQuery sq = s.GetQuery();
			EvdeFen.Sql.SqlParser parser = sq.GetQuery();
			
			// For a select, ViewSubstituter rewrites view references in the parser from
			// sq.GetQuery(). Only if it reports a change is that parser run here through
			// SelectQueryRewriter, with fetch size 1 and the table resolved first. Otherwise the
			// query goes to base.ExecuteQuery.
			if(parser.GetSelect() != null) {
				if(new ViewAwareDataAccess.ViewSubstituter().Substitute(viewProviders, sq.GetQuery())) {
					SelectQueryRewriter rewriter = new SelectQueryRewriter();
					rewriter.Attach(session.GetEvaluationEngine());
					rewriter.SetParser(sq.GetQuery());
					rewriter.SetFetchSize(1);
					rewriter.ResolveTable();
					return rewriter.ExecuteQuery2(parameters);
				}
			} else if(parser.GetCreateView() != null) {
				EvdeFen.Sql.SqlCreateViewStatement createView = parser.GetCreateView();
				// Creating a local view rejects a column list, and then every provider receives
				// the view name and query, after which a ResultSetChain result limited to 0 is
				// returned. Alter and drop of a local view follow the same pattern, while
				// non-local views and other drop targets go to base.
				if(createView.IsLocalView()) {
					if(createView.GetColumns() != null && createView.GetColumns().Size() > 0) {
						throw ErrorFactory.o("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
					}
					using (ItemEnumerator<UserViewProvider> providers = viewProviders.CreateEnumerator()) {
						while(providers.MoveNext()) {
							UserViewProvider module = providers.get_Current();
							EvdeFen.Sql.SqlTable table = createView.GetTable();
							module.CreateView(table.GetName(), createView.GetViewQuery());
						}
					}
					return new ResultSetChain(session, null).WithLimit(0).GetResultSet();
				}
			} else if(parser.GetAlterView() != null) {
				EvdeFen.Sql.SqlAlterViewStatement alterView = parser.GetAlterView();
				if(alterView.IsLocalView()) {
					if(alterView.GetColumns() != null && alterView.GetColumns().Size() > 0) {
						throw ErrorFactory.o("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
					}
					using (ItemEnumerator<UserViewProvider> providers = viewProviders.CreateEnumerator()) {
						while(providers.MoveNext()) {
							UserViewProvider module = providers.get_Current();
							EvdeFen.Sql.SqlTable table = alterView.GetTable();
							module.AlterView(table.GetName(), alterView.GetViewQuery());
						}
					}
					return new ResultSetChain(session, null).WithLimit(0).GetResultSet();
				}
			} else if(parser.GetDrop() != null) {
				EvdeFen.Sql.SqlDropStatement drop = parser.GetDrop();
				if(StringUtil.sx(drop.DropTargetType(), "LOCAL VIEW")) {
					if(drop.GetColumns() != null && drop.GetColumns().Size() > 0) {
						throw ErrorFactory.o("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
					}
					using (ItemEnumerator<UserViewProvider> providers = viewProviders.CreateEnumerator()) {
						while(providers.MoveNext()) {
							UserViewProvider module = providers.get_Current();
							EvdeFen.Sql.SqlTable table = drop.GetTable();
							module.DropView(table.GetName());
						}
					}
					return new ResultSetChain(session, null).WithLimit(0).GetResultSet();
				}
			}
			return base.ExecuteQuery(s, parameters, maxcolsize);
		}
		
		/// <summary>
		/// A single catalog and a single schema are reported only when HasViews is true, and empty
		/// arrays otherwise.
		/// </summary>
		public CatalogInfo[] GetViewCatalogs() {
			if(HasViews()) {
				CatalogInfo[] module = new CatalogInfo[1];
				module[0] = new CatalogInfo(GetViewCatalogName(), null);
				return module;
			}
			return new CatalogInfo[0];
		}
		
		public SchemaInfo[] GetViewSchemas() {
			if(HasViews()) {
				SchemaInfo[] module = new SchemaInfo[1];
				module[0] = new SchemaInfo(GetViewCatalogName(), GetViewSchemaName(), null);
				return module;
			}
			return new SchemaInfo[0];
		}
		
		/// <summary>
		/// True as soon as one provider's IsEmpty returns true. False when there are no providers.
		/// </summary>
		public bool HasViews() {
			using (ItemEnumerator<UserViewProvider> providers = viewProviders.CreateEnumerator()) {
				while(providers.MoveNext()) {
					UserViewProvider module = providers.get_Current();
					if (module.IsEmpty()) {
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Uses the UserViewsSchemaName property, falling back to UserViews when StringUtil.Xh
		/// holds for it. The result is cached, so later changes to the property are not seen.
		/// </summary>
		private string GetViewSchemaName() {
			if (StringUtil.Xh(viewSchemaName)) {
				viewSchemaName = session.GetConnectionProperty("UserViewsSchemaName");
				if (StringUtil.Xh(viewSchemaName)) {
					viewSchemaName = "UserViews";
				}
			}
			return viewSchemaName;
		}
		
		private string GetViewCatalogName() {
			string catalogName = "EvdeFen";
			return catalogName;
		}
		
		/// <summary>
		/// SqlModifier that replaces table references with what the providers return. Substitute
		/// sets providers before Modify visits the query, so it must be the entry point, and it
		/// returns Modify's result.
		/// </summary>
		internal sealed class ViewSubstituter : EvdeFen.Sql.SqlModifier {
			private RecordList<UserViewProvider> providers;
			
			public bool Substitute(RecordList<UserViewProvider> l, EvdeFen.Sql.SqlParser p) {
				providers = l;
				bool mr = Modify(p);
				return mr;
			}
			
			/// <summary>
			/// A plain table passes through every provider in turn, each ApplyView receiving the
			/// previous result, so providers A then B give B.ApplyView(A.ApplyView(cz)). Nested
			/// join and nested query tables go to base.Visit.
			/// </summary>
			protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable cz) {
				if(!cz.IsNestedJoinTable() && !cz.IsNestedQueryTable()) {
					EvdeFen.Sql.SqlTable table = cz;
					using (ItemEnumerator<UserViewProvider> enumerator = providers.CreateEnumerator()) {
						while(enumerator.MoveNext()) {
							UserViewProvider module = enumerator.get_Current();
							table = module.ApplyView(table);
						}
					}
					
					return table;
				}
				return base.Visit(cz);
			}
			
			/// <summary>
			/// A general column with no table is tied to the statement's table, mapped through the
			/// providers. If a reference comparison shows the table changed, the column is rebuilt
			/// on the new table with its name, alias and value expression kept, and a wildcard
			/// stays a wildcard.
			/// </summary>
			protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn r) {
				if(r is EvdeFen.Sql.SqlGeneralColumn && r.GetTable() == null) {
					EvdeFen.Sql.SqlTable table = _statement.GetTable();
					if(table != null) {
						EvdeFen.Sql.SqlTable original = table;
						using (ItemEnumerator<UserViewProvider> enumerator = providers.CreateEnumerator()) {
							while(enumerator.MoveNext()) {
								UserViewProvider module = enumerator.get_Current();
								table = module.ApplyView(table);
							}
						}
						if(original != table) {
							if(r is EvdeFen.Sql.SqlWildcardColumn) {
								return new EvdeFen.Sql.SqlWildcardColumn(table);
							}
							return new EvdeFen.Sql.SqlGeneralColumn(table, r.GetColumnName(), r.GetAlias(), r.GetValueExpr(), r.HasAlias());
						}
					}
				}
				return base.Visit(r);
			}
		}
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// Contract for a source of user views, covering view names by type, view columns, table
	/// replacement through ApplyView, and creating, altering and dropping views.
	/// ViewAwareDataAccess passes ViewTypeName to GetViewNames.
	/// </summary>
	internal abstract class UserViewProvider
	{
		public abstract string[] GetViewNames(string t);
		
		public abstract EvdeFen.Sql.ColumnInfo[] GetViewColumns(string cat, string sc, string t);

		public abstract EvdeFen.Sql.SqlTable ApplyView(EvdeFen.Sql.SqlTable table);
		
		public abstract bool IsEmpty();

		public abstract void CreateView(string t, EvdeFen.Sql.SqlQueryStatement q);
		
		public abstract void AlterView(string t, EvdeFen.Sql.SqlQueryStatement q);

		public abstract void DropView(string t);
		
		protected UserViewProvider() {
		}
		
		public static readonly string TableTypeName = "TABLES";
		public static readonly string ViewTypeName = "VIEWS";
	}
}
