/*
 * Turns parser callbacks for a JSON text into result rows. Character buffers are written to a
 * TextSession created in InitializePaths, and the parser reports back through three callbacks:
 * AppendToken for an opening bracket or a name, SetCurrentName for the pending value, and
 * HandleToken for the end of an item or a closing bracket. These callbacks keep PathBuffer as the
 * slash-separated path of the current position, and PathMarks saves the PathBuffer.U() value taken
 * before each segment so that PopPath can hand it back to C. When that path matches a configured
 * top-level or repeating path, OutputState enters a group and the values below it become columns.
 * FlushRecords hands each finished row to Context or to OutputHandler.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Dynamic;

namespace SqlFunctions {
	internal class JsonStreamBase : JsonHandler, ITextSink, IEventHandler {
		protected internal IScriptContext Context;
		protected internal TextSession Parser;
		protected internal IScriptVisitor OutputHandler;
		/// <summary>
		/// Keyed by JSON path; HasNameMap caches whether any entry exists, so lookups can be
		/// skipped cheaply on every value.
		/// </summary>
		protected internal ColumnCollection NameMap = null;
		protected internal  bool NameCaching = true;
		protected internal StringSet TopLevelPaths = new StringSet();
		protected internal StringSet RepeatingPaths = new StringSet();
		protected internal StringSet OtherPaths = new StringSet();
		protected internal ColumnCollection NameElements = null;
		protected internal  int InputFormat = 0;
		protected internal  bool NamesEscaped = false;
		protected internal  string NameFormat = "{0}";
		protected internal string RootPath = null;
		protected internal  bool UsePageProvider = true;
		protected internal ColumnWriter OutputState = new ColumnWriter();
		protected internal string CurrentValue = null;
		protected internal SqlTextBuilder PathBuffer = new SqlTextBuilder(1024);
		/// <summary>
		/// PathMarks[i] holds the PathBuffer.U() value taken just before segment i was pushed;
		/// PathDepth indexes the last segment and is -1 while none is pushed.
		/// </summary>
		private  int[] PathMarks = new int[64];
		private  int PathDepth = -1;
		protected internal  bool HasNameMap = false;
		protected internal  bool HasRepeatPaths = false;
		protected internal  bool HasWildcard = false;
		/// <summary>
		/// Stores only successful ResolveRepeatPath lookups, keyed by the concrete path; a path
		/// with no match is rescanned every time.
		/// </summary>
		protected internal ColumnCollection ResolvedNameCache = new ColumnCollection();
		private  bool HasNameElements = false;
		protected internal  string WildcardPath = "";
		/// <summary>
		/// Set when '[' opens and cleared by SetCurrentName, by the next AppendToken and by a
		/// closing token, so a close that still sees it knows the array received nothing.
		/// </summary>
		protected internal  bool PendingValue = false;
		protected internal string PageName = null;
		/// <summary>
		/// Becomes true the first time EnsurePageProvider sees a PageName; after that EmitFlatValue
		/// stops capturing PageName from RootPath.
		/// </summary>
		protected internal  bool PageProviderReady = false;
		protected internal SubstringCache PathFormatter = new SubstringCache(2, 1);
		protected internal  bool IsObjectStart = false;
		protected internal  bool IsArrayStart = false;


		/// <summary>
		/// The context is required because FlushRecords draws result items from it and
		/// EnsurePageProvider reads the page provider from it.
		/// </summary>
		public JsonStreamBase(IScriptContext context) {
			if(context == null) {
				throw new LogException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			Context = context;
		}

		/// <summary>
		/// Must run before any buffer is written, because it creates the parser that Reset and
		/// ProcessBuffer use. Each path goes through ConvertToJsonPath. A path containing
		/// WildcardReplacement after its first character becomes a repeating path; every other path
		/// is top-level. With no paths at all, "/json" is the only top-level path. The sets are
		/// never cleared, so repeated calls accumulate paths.
		/// </summary>
		public virtual void InitializePaths(RecordList<string> paths) {
			Parser = new TextSession(this);
			ConfigureParser();
			if(paths.CountItems() == 0) {
				TopLevelPaths.Add("/json");
			}
			else {
				ItemEnumerator<string> enumerator = paths.CreateEnumerator();
				try {
					while(enumerator.MoveNext()) {
						string path = ConvertToJsonPath(enumerator.Current);
						if(path.IndexOf(WildcardReplacement) > 0) {
							RepeatingPaths.Add(path);
						}
						else {
							TopLevelPaths.Add(path);
						}
					}
				}
				finally {
					if(enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			OutputState.Reset();
			// Recomputed here because SetNameMap may already have run; HasRepeatPaths gates every
			// repeat lookup in TryEnterRecordPath.
			HasNameMap = this.NameMap != null && this.NameMap.e() > 0;
			HasRepeatPaths = RepeatingPaths != null && RepeatingPaths.F() > 0;
		}

		/// <summary>
		/// InputFormat and the charset are read when this runs, so a later change to InputFormat
		/// takes effect only after Reset.
		/// </summary>
		private void ConfigureParser() {
			Parser.SetFlag(false);
			Parser.Translate("CacheContent=False");
			Parser.Translate("TrackNameStackIndexes=True");
			Parser.Translate("FireEndElementBeforeStackUpdate=True");
			Parser.Translate("Charset=" + base.DefaultEncoding);
			Parser.Translate("InputFormat=" + InputFormat);
			Parser.Translate("FireEventsOnBrackets=True");
		}

		/// <summary>
		/// Reuses the existing parser; PathBuffer, the path marks and OutputState are left as they
		/// are.
		/// </summary>
		public  void Reset() {
			Parser.Skip();
			ConfigureParser();
		}

		/// <summary>
		/// A parser failure is rethrown with code "500". If its StringUtil.qD text contains
		/// "Invalid JSON" it goes through NameResolver.CreateError with an "Expected json" message;
		/// any other failure becomes a LogException carrying that text.
		/// </summary>
		public  void ProcessBuffer(char[] buffer, int offset, int count) {
			ThrowIfError();
			this.EnsureJsonContentType();
			try {
				Parser.WriteChars(buffer, offset, count);
			}
			catch(Exception ex) {
				if(StringUtil.qD(ex).Contains("Invalid JSON")) {
					throw NameResolver.CreateError("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.qD(ex) });
				}
				throw new LogException("500", StringUtil.qD(ex));
			}
		}

		/// <summary>
		/// OutputState is reset before ThrowIfError runs, so the reset happens even when that call
		/// throws.
		/// </summary>
		public virtual void FinishStream() {
			OutputState.Reset();
			ThrowIfError();
		}

		public virtual TypedHashtable<string, string> GetFlattenedMap() {
			throw new LogException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		public  void SetOutputHandler(IScriptVisitor handler) {
			OutputHandler = handler;
		}

		/// <summary>
		/// The map goes through RehashEntries with base.UseIndentation, while HasNameMap is tested
		/// on the argument that was passed in.
		/// </summary>
		public virtual void SetNameMap(ColumnCollection map) {
			this.NameMap = RehashEntries(map, base.UseIndentation);
			HasNameMap = map != null && map.e() > 0;
		}

		public  void SetNameCaching(bool enabled) {
			NameCaching = enabled;
		}

		public  void AppendIndex(int mode) {
			OutputState.SetNullHandling(mode);
		}

		public virtual void AppendText(string separator) {
			OutputState.SetSeparator(separator);
		}

		public virtual void SetNameElements(ColumnCollection elements) {
			NameElements = RehashEntries(elements, base.UseIndentation);
			HasNameElements = elements != null && elements.e() > 0;
		}

		/// <summary>
		/// Inputs that StringUtil.Xh flags fall back to "{0}".
		/// </summary>
		public  void SetNameFormat(string format) {
			if(StringUtil.Xh(format)) {
				NameFormat = "{0}";
			}
			else {
				NameFormat = format;
			}
		}

		public  void SetRootPath(string path) {
			RootPath = ConvertToJsonPath(path);
		}

		/// <summary>
		/// Like every callback here, a failure is stored in ParseError instead of being thrown, and
		/// once ParseError is set every later callback returns at once. What is stored depends on
		/// Parser.GetLength(): 5 stores null, 2 stores the value through StringUtil.KO unless
		/// NamesEscaped is set, and any other result keeps the value as given.
		/// </summary>
		public virtual void SetCurrentName(string value) {
			if(ParseError != null) {
				return;
			}
			try {
				if(Parser.GetLength() == 5) {
					CurrentValue = null;
				}
				else if(Parser.GetLength() == 2) {
					if(NamesEscaped) {
						CurrentValue = value;
					}
					else {
						CurrentValue = StringUtil.KO(value, true);
					}
				}
				else {
					CurrentValue = value;
				}
				PendingValue = false;
			}
			catch(Exception ex) {
				ParseError = ex;
			}
		}

		public virtual void AppendToken(string token) {
			if(ParseError != null) {
				return;
			}
			PendingValue = false;
			try {
				// Grows first, because PushPathPair writes PathMarks[PathDepth + 1], which would
				// be past the end once PathDepth is the last index.
				if(PathDepth == PathMarks.Length - 1) {
					this.GrowPathMarks();
				}
				if(HasWildcard) {
					WildcardPath = PathFormatter.Get(PathBuffer) + "/*";
				}
				IsObjectStart = false;
				IsArrayStart = false;
				// Brackets push no path segment and may instead open a record group through
				// TryEnterRecordPath. A name such as "items" is pushed as the pair "/" and
				// "items".
				if(token.Equals("{")) {
					IsObjectStart = true;
				}
				else if(token.Equals("[")) {
					IsArrayStart = true;
					PendingValue = true;
				}
				else {
					PushPathPair("/", token);
				}
				if(IsObjectStart || IsArrayStart) {
					TryEnterRecordPath(token);
				}
				CurrentValue = null;
			}
			catch(Exception ex) {
				ParseError = ex;
			}
		}

		public virtual void HandleToken(string token) {
			if(ParseError != null) {
				return;
			}
			bool isEmpty = false;
			// depth is the parser position minus one. A closing bracket or depth 0 takes the
			// closing branch; any other token is the value for the current path.
			int depth = Parser.GetPosition() - 1;
			if(token.Equals("}") || token.Equals("]") || depth == 0) {
				// For an array that opened and received nothing, an empty-string value is emitted.
				// This is skipped only when PathBuffer equals the group path and the item does not
				// sit right after an array bracket.
				if(PendingValue) {
					if(!this.PathEquals(PathBuffer, OutputState.GetCurrentPath()) || JsonHandler.IsAfterArrayBracket(Parser, depth)) {
						try {
							EmitValue("");
						}
						catch(Exception ex) {
							ParseError = ex;
						}
					}
				}
				if(OutputState.HasCurrentNode()) {
					// The group is left only when PathBuffer is exactly the group path, and for
					// "]" only when IsTwoBeforeArrayBracket is false.
					if(this.PathEquals(PathBuffer, OutputState.GetCurrentPath()) && (token.Equals("}") || !JsonHandler.IsTwoBeforeArrayBracket(Parser, depth))) {
						try {
							OutputState.ExitGroup();
							if(PendingValue && !OutputState.HasCurrentNode() && OutputState.HasRows() && !JsonHandler.IsAfterArrayBracket(Parser, depth)) {
								OutputState.TakeRow();
							}
						}
						catch(Exception ex) {
							ParseError = ex;
						}
					}
				}
				PendingValue = false;
				// At depth 0 any open group is exited, all waiting rows are flushed and the last
				// segment is popped.
				if (depth == 0) {
					try {
						if (OutputState.HasCurrentNode()) {
							OutputState.ExitGroup();
						}
						FlushRecords();
						PopPath();
					} catch (Exception ex) {
						ParseError = ex;
					}
				}
				return;
			}
			if(StringUtil.Xh(token)) {
				isEmpty = true;
			}
			try {
				// A non-empty token at GetLength 1 or 0 only pops the last path segment.
				if(!isEmpty && (Parser.GetLength() == 1 || Parser.GetLength() == 0)) {
					PopPath();
					return;
				}
				// When no value is pending, the parser entry at depth may name a record path. In
				// that case ProcessRecordEnd runs before ExitGroup, so that columns added by an
				// override still land in the row.
				if(CurrentValue == null && isEmpty == false && TryEnterRecordPath(Parser.GetString(Parser.GetPosition() - 1))) {
					ProcessRecordEnd();
					OutputState.ExitGroup();
					PopPath();
					return;
				}
				// An isEmpty token can open a record for its own path first, unless it sits right
				// after an array bracket at a nonzero index.
				if(isEmpty && !(JsonHandler.IsAfterArrayBracket(Parser, depth) && Parser.GetIndex(depth) != 0) && TryEnterRecordPath(token)) {
					ProcessRecordEnd();
				}
				EmitValue(token);
			}
			catch(Exception ex) {
				ParseError = ex;
			}
			if((isEmpty && PathBuffer.U() == OutputState.GetCurrentPath().Length) && !JsonHandler.IsAfterArrayBracket(Parser, depth)) {
				OutputState.ExitGroup();
			}
			CurrentValue = null;
			// The segment stays pushed when an isEmpty token's parser entry at depth is "[".
			if(!(isEmpty && Parser.GetString(depth).Equals("["))) {
				PopPath();
			}
		}

		public  void OnIndexedName(int index, string name) {
			//Do nothing.
		}

		public  void OnKey(string key){
			//Do nothing.
		}

		public  void OnRawText(string text){
			//Do nothing.
		}

		public  void OnStartDocument(){
			//Do nothing.
		}

		public  void OnEndDocument(){
			//Do nothing.
		}

		/// <summary>
		/// Returns true when the current path opens a record group, and repeating paths are tried
		/// before top-level ones. Entering the repeat group that is already current returns false,
		/// so nested tokens do not start a new row. When no group is open, waiting rows are flushed
		/// before the new group begins.
		/// </summary>
		private bool TryEnterRecordPath(string token) {
			string path = PathFormatter.Get(PathBuffer);
			string repeatPath = HasRepeatPaths ? this.ResolveRepeatPath(path) : null;
			if(HasRepeatPaths && StringUtil.Xh(repeatPath) == false) {
				if(OutputState.GetCurrentPath().Equals(repeatPath)) {
					return false;
				}
				if(!OutputState.HasCurrentNode()) {
					this.FlushRecords();
				}
				OutputState.EnterGroup(repeatPath);
				PathBuffer.C(0);
				PathBuffer.Ym(repeatPath);
				// PathMarks is rebuilt from the '/' positions of repeatPath, so later pops cut
				// back to the pattern's segments. For "/json/a/b" the marks are 0, 5 and 7, and
				// PathDepth ends at 2.
				int index = -1;
				PathDepth = -1;
				while(true) {
					index++;
					index = repeatPath.IndexOf('/', index);
					if(index >= 0) {
						PathDepth++;
						PathMarks[PathDepth] = index;
					}
					if(index < 0) {
						break;
					}
				}
				if(HasNameElements && NameElements.ContainsKey(repeatPath)) {
					// Walks back from two entries below the top past every "[" or "{" entry to
					// reach the enclosing name, which becomes the name-element column.
					int position = Parser.GetPosition() - 2;
					string name = Parser.GetString(position);
					while(name.Equals("[") || name.Equals("{")) {
						position--;
						name = Parser.GetString(position);
					}
					OutputState.AddPrefixedColumn(repeatPath + "[nameElement]", (string)NameElements.W(repeatPath), name);
				}
				return true;
			}
			else {
				if(TopLevelPaths.Contains(path)) {
					if(!OutputState.HasCurrentNode()) {
						this.FlushRecords();
					}
					OutputState.EnterGroup(path);
					if(HasNameElements && NameElements.ContainsKey(path)) {
						// On an opening bracket, the name is found past the bracket entries as for a
						// repeated item.
						string name = token;
						// Here the walk starts from the token itself, so a name token is used as
						// it is and a bracket token looks further down the parser stack.
						int position = Parser.GetPosition() - 2;
						while(name.Equals("[") || name.Equals("{")) {
							name = Parser.GetString(position);
							position--;
						}
						OutputState.AddPrefixedColumn(path + "[nameElement]", (string)NameElements.W(path), name);
					}
					return true;
				}
			}
			return false;
		}

		protected internal virtual void EmitValue(string token) {
			EmitFlatValue(token, false);
		}

		/// <summary>
		/// A NameMap entry for the exact path wins. Next comes a wildcard group with a name
		/// element, whose value column is written inside its repeat group when one exists.
		/// Otherwise a plain column is added, but only inside an open group and when skipColumn is
		/// false.
		/// </summary>
		protected internal virtual void EmitFlatValue(string token, bool skipColumn) {
			string path = PathFormatter.Get(PathBuffer);
			// The value at RootPath is remembered as PageName until EnsurePageProvider has
			// consumed one.
			if(!PageProviderReady && !StringUtil.Xh(RootPath) && RootPath.Equals(path)) {
				this.PageName = CurrentValue;
			}
			if(HasNameMap && this.NameMap.ContainsKey(path)) {
				OutputState.AddPrefixedColumn(path, (string)this.NameMap.W(path), CurrentValue);
			}
			else if(HasNameElements && OutputState.GetCurrentPath().EndsWith("/" + WildcardReplacement) && NameElements.ContainsKey(OutputState.GetCurrentPath() + "/" + WildcardReplacement)) {
				path = OutputState.GetCurrentPath() + "/" + WildcardReplacement;
				bool entered = false;
				if(HasRepeatPaths && RepeatingPaths.Contains(path)) {
					OutputState.EnterGroup(path);
					entered = true;
				}
				OutputState.AddPrefixedColumn(path + "[nameElement]", (string)NameElements.W(path), token);
				if(HasNameMap && this.NameMap.ContainsKey(path)) {
					OutputState.AddPrefixedColumn(path, (string)this.NameMap.W(path), CurrentValue);
				}
				if(entered) {
					OutputState.ExitGroup();
				}
			}
			else if(NameCaching && !skipColumn) {
				if(OutputState.HasCurrentNode()) {
					OutputState.AddColumn(path, CurrentValue);
				}
			}
		}

		protected internal void PushPath(string segment) {
			PathDepth++;
			PathMarks[PathDepth] = PathBuffer.U();
			PathBuffer.Ym(segment);
		}

		protected internal void PushPathPair(string separator, string segment) {
			PathDepth++;
			PathMarks[PathDepth] = PathBuffer.U();
			PathBuffer.Ym(separator).Ym(segment);
		}

		protected internal void PopPath() {
			PathBuffer.C(PathMarks[PathDepth]);
			PathDepth--;
		}

		/// <summary>
		/// Compares PathBuffer.U() with the length first, then compares characters from the end
		/// backwards, without building a string.
		/// </summary>
		protected internal bool PathEquals(SqlTextBuilder buffer, string path) {
			if(buffer.U() != path.Length) {
				return false;
			}
			int index = path.Length - 1;
			while(index >= 0) {
				if(buffer.d(index) != path[index]) {
					return false;
				}
				index--;
			}
			return true;
		}

		/// <summary>
		/// Drains every waiting row; each row and the current column map are set on a new context
		/// result item before it is pushed or handed to OutputHandler.
		/// </summary>
		protected internal virtual void FlushRecords() {
			while(OutputState.HasRows()) {
				this.EnsurePageProvider();
				IValueNode item = Context.GetResultItem();
				item.SetFlag(true);
				item.SetValueRows(OutputState.TakeRow());
				item.SetHashtable(OutputState.GetColumnMap());
				if(OutputHandler == null) {
					Context.PushResult();
				}
				else {
					OutputHandler.ProcessResponse(Context);
				}
			}
		}

		/// <summary>
		/// Runs at most once per stream, the first time PageName is set. PageProviderReady is set
		/// even when UsePageProvider is false, so a page name is never applied later.
		/// </summary>
		protected internal  void EnsurePageProvider() {
			if(!PageProviderReady && !StringUtil.Xh(this.PageName)) {
				PageProviderReady = true;
				if(UsePageProvider) {
					IKeyedAction provider = (IKeyedAction) Context.GetContextObject("PAGEPROVIDER");
					provider.ApplyState(StringUtil.Kw(NameFormat, this.PageName));
				}
			}
		}

		/// <summary>
		/// Doubles the capacity and copies only entries 0 through PathDepth, which are the only
		/// live marks.
		/// </summary>
		private void GrowPathMarks() {
			int size = PathMarks.Length * 2;
			int[] marks = new int[size];
			int index = 0;
			while(index <= PathDepth) {
				marks[index] = PathMarks[index];
				index++;
			}
			PathMarks = marks;
		}

		/// <summary>
		/// Scans the repeating paths in order and takes the first one that StringUtil.Of accepts
		/// for the path. A pattern ending in WildcardReplacement is skipped unless
		/// HasSameSlashCount holds, which keeps a wildcard from matching deeper descendants.
		/// </summary>
		private string ResolveRepeatPath(string path) {
			if(ResolvedNameCache.ContainsKey(path)) {
				return (string)ResolvedNameCache.W(path);
			}
			int index = 0;
			while(index < RepeatingPaths.F()) {
				if(StringUtil.Of((string)RepeatingPaths.b(index), path)) {
					if(((string)RepeatingPaths.b(index)).EndsWith(WildcardReplacement) && !HasSameSlashCount(path, (string)RepeatingPaths.b(index))) {
						index++;
						continue;
					}
					ResolvedNameCache.o(path, RepeatingPaths.b(index));
					return (string)RepeatingPaths.b(index);
				}
				index++;
			}
			return null;
		}

		/// <summary>
		/// Hook that runs when a record closes; subclasses add per-record columns here.
		/// </summary>
		protected internal virtual void ProcessRecordEnd() {
		}

		/// <summary>
		/// These four members forward the sink interface to ProcessBuffer, Reset and FinishStream.
		/// </summary>
		public  void WriteChars(char[] buffer) {
			ProcessBuffer(buffer, 0, buffer.Length);
		}

		public  void WriteBuffer(char[] buffer, int offset, int count) {
			ProcessBuffer(buffer, offset, count);
		}

		public  void ResetState() {
			Reset();
		}

		public  void Complete() {
			FinishStream();
		}

		public  static  int DefaultPathMode = ColumnWriter.NullOmit;
		public  static  int DefaultNameMode = ColumnWriter.NullWrite;
	}
}
