/*
 * Turns XML parser events into output through Writer. XmlStreamWriter, as an IXmlHandler, extends
 * CurrentPath on each element start and restores it on each end, using a stack of saved offsets.
 * It matches that path against the exact Paths and wildcard patterns set up by Initialize, and
 * flushes finished output through FlushNodes to Document or Sink. ConverterBase supplies path
 * normalization, the Error slot that the handlers fill instead of throwing, and PathTracker, which
 * counts repeated sibling names per depth. ArrayAwareWriter keeps a second path, IndexedPath, that
 * adds those counts as [n] indexes so values can match array-style source keys. The call order is
 * Initialize, then the events, then Finish, which rethrows any captured error.
 */
using System;

namespace RedshiftProvider {
internal class ConverterBase {
	/// <summary>
	/// NormalizePath rewrites "*" to this marker, and Initialize routes any normalized path
	/// containing it to WildcardPaths.
	/// </summary>
	public static string WildcardMarker = "%";

	protected internal string Charset = "utf-8";

	/// <summary>
	/// LoadSource passes this to CopyNormalized, where it lowercases the stored values, not the
	/// keys.
	/// </summary>
	protected internal bool LowerCaseKeys = true;

	public Exception Error;

	/// <summary>
	/// Capacities for CopyNormalized: the first entry larger than twice the source count is used.
	/// </summary>
	internal static int[] HashSizes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181,
		211, 233, 251, 271, 293, 313, 347, 373, 401 };

	/// <summary>
	/// A captured DataConnectionException is rethrown as it is; any other exception is wrapped with
	/// a generic JSON parsing message.
	/// </summary>
	public void ThrowIfError() {
		if (Error != null) {
			if (Error is DataConnectionException) {
				throw (DataConnectionException) Error;
			}
			throw new DataConnectionException( "JSON parsing error.", StringHelper.Px(Error));
		}
	}
	/// <summary>
	/// Configured paths and source keys both pass through here so they compare as equal strings.
	/// Backslashes become slashes and a leading "/" is added. A trailing "/" is dropped, except
	/// that "/" alone comes back unchanged, and an empty input returns "".
	/// </summary>
	public static string NormalizePath(string path, bool dropFirstIndex) {

		if (path.Length <= 0) {
			return "";
		}
		path = path.Replace("\\", "/");
		path = path.Replace("*", WildcardMarker);
		if (!path.StartsWith("/")) {
			path = "/" + path;
		}
		if (path.EndsWith("/")) {
			if (path.Length == 1) {
				return path;
			}
			path = StringUtil3.x(path, 0, path.Length - 1);
		}
		// With dropFirstIndex every "[0]" goes, so a/item[0]/v is /a/item/v at this point.
		if (dropFirstIndex) {
			path = path.Replace("[0]", "");
		}
		// Segments for which StringHelper.Ro is true are skipped. Each kept segment starts after
		// its first colon, or at index 0 when it has none, because IndexOf then returns -1.
		string[] segments = StringHelper.uk(path, "/");
		path = "";
		for (int i = 0; i < segments.Length; i++) {
			if (!StringHelper.Ro(segments[i])) {
				int colon = segments[i].IndexOf(':');
				string segment = segments[i];
				// Only the last segment may carry a bracket filter. Its colon is searched before
				// the bracket, so a colon inside the filter does not shift the start. The filter
				// tail goes to StringHelper.N with a pattern matching whitespace runs and &quot;
				// and an empty replacement.
				if (i == segments.Length - 1 && segments[i].IndexOf('[') > 0) {
					int bracket = segments[i].IndexOf('[');
					colon = segment.IndexOf(':', 0, bracket);
					path = path + "/" + StringUtil3.x(segment, colon + 1, bracket);
					string filter = StringUtil3.N(segment, bracket);
					filter = StringHelper.N(filter, "\\s+|&quot;", "");
					path = path + filter;
				} else {
					path = path + "/" + StringUtil3.x(segment, colon + 1, segment.Length);
				}
			}
		}

		return path;
	}
	public ObjectDictionary CopyNormalized(ObjectDictionary source, bool lowerCase, bool dropFirstIndex) {
		// A null source gives an empty dictionary of capacity 1.
		if (source == null) {
			return new ObjectDictionary(1);
		}
		// Example: 20 entries give 40, so 43 is chosen. With 201 or more entries no listed size is
		// larger, and twice the count is used as is.
		int size = source.GetCount() * 2;
		for (int i = 0; i < HashSizes.Length; i++) {
			if (HashSizes[i] > size) {
				size = HashSizes[i];
				break;
			}
		}
		ObjectDictionary result = new ObjectDictionary(size);
		IBoxedValue keys = source.GetKeys();
		while (keys.HasNext()) {
			// Keys and values are cast to string, so the source must hold only strings.
			string key = (string) keys.Next();
			string value = (string) source.GetValue(key);
			string path = NormalizePath(key, dropFirstIndex);
			result.SetValue(path, lowerCase ? value.ToLower() : value);
		}
		return result;
	}
	/// <summary>
	/// names and counts form the current stack. seenNames and seenCounts hold, per depth, each name
	/// already pushed under the current parent and its latest count.
	/// </summary>
	public sealed class PathTracker {

		private string[] names = new string[16];

		private int[] counts = new int[16];
		private SimpleList[] seenNames = new SimpleList[16];
		private SimpleList[] seenCounts = new SimpleList[16];
		private int capacity = 16;
		private int depth = 0;
		public void PushPath(string name) {
			// When the stack is full, all four arrays are doubled together and the first depth
			// entries are copied.
			if (depth == capacity) {
				capacity *= 2;
				string[] newNames = new string[capacity];
				SystemHelper.CopyArray(names, 0, newNames, 0, depth);
				names = newNames;
				int[] newCounts = new int[capacity];
				SystemHelper.CopyArray(counts, 0, newCounts, 0, depth);
				counts = newCounts;
				SimpleList[] newSeenNames = new SimpleList[capacity];
				SystemHelper.CopyArray(this.seenNames, 0, newSeenNames, 0, depth);
				this.seenNames = newSeenNames;
				SimpleList[] newSeenCounts = new SimpleList[capacity];
				SystemHelper.CopyArray(seenCounts, 0, newSeenCounts, 0, depth);
				this.seenCounts = newSeenCounts;
			}
			if (this.seenNames[depth] == null) {
				this.seenNames[depth] = new SimpleList();
				this.seenCounts[depth] = new SimpleList();
			}
			// The first occurrence of a name at a depth gets 0 and the next gets 1. Pushing b,
			// popping and pushing b again under one parent gives 0, then 1.
			int count = 0;
			int index = this.seenNames[depth].IndexOf(name);
			if (index >= 0) {
				count = (int) this.seenCounts[depth].GetItem(index);
				count++;
				this.seenCounts[depth][index] = count;
			} else {
				this.seenNames[depth].Add(name);
				this.seenCounts[depth].Add(count);
			}
			names[depth] = name;
			counts[depth] = count;
			depth++;
		}
		public void Pop() {
			if (depth <= 0) {
				return;
			}
			// Clearing the slot above the top drops the child counts of the element being closed,
			// so the children of its next sibling count from 0 again.
			if (depth < this.seenNames.Length) {
				this.seenNames[depth] = null;
				this.seenCounts[depth] = null;
			}
			depth--;
		}
		public string NameAt(int index) {
			string name = names[index];
			return name;
		}
		/// <summary>
		/// Returns -1 when the stack is empty.
		/// </summary>
		public int TopCount() {
			if (depth == 0) {
				return -1;
			}
			int count = counts[depth - 1];
			return count;
		}
		public int CountAt(int index) {
			int count = counts[index];
			return count;
		}
		public int CurrentDepth() {
			int current = depth;
			return current;
		}
	}
}
internal class XmlStreamWriter : ConverterBase, IXmlHandler {
	public static int DefaultFlags = ResultWriter.ajm;

	public static int AlternateFlags = ResultWriter.ajn;

	protected internal ObjectDictionary SourceTable;

	protected internal bool Streaming;

	protected internal SimpleList Paths;

	protected internal SimpleList WildcardPaths;

	protected internal bool AttributesPending;

	private bool preserveWhitespace = false;

	private bool trackRepeatPath = false;

	protected internal string PageBase = "%";

	protected internal string RootPath = "";

	protected internal ConverterBase.PathTracker PathStack;

	protected internal ResultWriter Writer;

	protected internal SqlTextBuilder ValueBuffer;

	protected internal string PendingText;

	protected internal bool IsEmptyValue;

	protected internal SqlTextBuilder CurrentPath;

	private int[] pathOffsets;

	private int offsetTop;

	protected internal bool HasSourceNodes;

	protected internal bool UseWildcards;

	protected internal bool HasAttributeKeys;

	protected internal ObjectDictionary AttributeKeys;

	protected internal ObjectDictionary WildcardCache;

	protected internal ObjectDictionary SeenPaths;

	protected internal bool HasRootPath;

	protected internal string PageKey = "";

	protected internal bool PageProviderSet = false;

	protected internal IScriptContext Document;

	protected internal SettingsWriter ProviderSettings;

	protected internal DocumentSink Sink;

	protected internal string LastElementPath;

	protected internal string LastElementName;

	protected internal string ElementName;
	/// <summary>
	/// Paths, WildcardPaths, Writer and CurrentPath are dereferenced here, so they must be assigned
	/// first. Paths and WildcardPaths are added to, not cleared.
	/// </summary>
	public virtual void Initialize(ItemList<string> paths) {
		this.HasRootPath = false;
		this.ProviderSettings = new SettingsWriter(this);
		this.ProviderSettings.f(false);
		this.ProviderSettings.Q(false);

		this.ProviderSettings.fc("CacheContent=False");
		this.ProviderSettings.fc("Charset=" + this.Charset);
		this.ProviderSettings.fc("StringProcessingOptions=1");
		this.ProviderSettings.fc("DisableEvalEntityEvent=True");
		this.ProviderSettings.fc("PreserveWhitespace=" + this.preserveWhitespace);

		// With no paths, "/" becomes the only exact path and HasRootPath is set.
		if (paths.j() == 0) {
			this.Paths.Add("/");
			this.HasRootPath = true;
		} else {
			ListEnumerator<string> enumerator = paths.K();
			try {
				while (enumerator.MoveNext()) {
					string rawPath = enumerator.Current;
					string path = ConverterBase.NormalizePath(rawPath, true);
					// Every non-empty normalized path starts with "/", so a marker is at index 1
					// or later. Only a normalized "/" sets HasRootPath.
					if (path.IndexOf(ConverterBase.WildcardMarker) > 0) {
						this.WildcardPaths.Add(path);
					} else {
						this.Paths.Add(path);

						if (path.Length == 1)
							this.HasRootPath = true;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable) enumerator).Dispose();
				}
			}
		}
		this.Writer.d();
		this.CurrentPath.y(0);

		// An existing array of at least 64 entries is kept. offsetTop -1 marks the offset stack as
		// empty.
		if ((this.pathOffsets == null) || (this.pathOffsets.Length < 64)) {
			this.pathOffsets = new int[64];
		}
		this.offsetTop = -1;
		// These flags are cached for the handlers, and LoadSource refreshes HasSourceNodes.
		this.HasSourceNodes = ((this.SourceTable != null) && (this.SourceTable.GetCount() > 0));
		this.UseWildcards = ((this.WildcardPaths != null) && (this.WildcardPaths.GetCount() > 0));
	}

	public virtual void Finish() {
		// When Writer.u() or Writer.m() is true, Writer.S() runs before the flush. The captured
		// error is rethrown only after Writer.d().
		if (this.Writer.u() || this.Writer.m()) {
			this.Writer.S();

			FlushNodes();
		}
		this.Writer.d();

		this.ThrowIfError();
	}

	public virtual AliasDictionary<string, string> GetFlatMap() {
		throw new DataConnectionException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
	}

	public virtual AliasDictionary<string, string> GetFlatMapCopy() {
		throw new DataConnectionException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
	}

	public virtual void WriteNodes(ObjectDictionary nodes) {
		// Uses true so "[0]" in source keys matches the unindexed paths this class builds.
		LoadSource(nodes, true);
	}

	protected internal void LoadSource(ObjectDictionary nodes, bool dropFirstIndex) {
		this.SourceTable = this.CopyNormalized(nodes, this.LowerCaseKeys, dropFirstIndex);
		this.HasSourceNodes = ((nodes != null) && (nodes.GetCount() > 0));
		if (this.HasSourceNodes) {
			IBoxedValue keys = this.SourceTable.GetKeys();
			while (keys.HasNext()) {
				string key = (string) keys.Next();
				// A key with "[@" inside its last segment sets HasAttributeKeys and registers an
				// entry derived from the key in AttributeKeys. WriteRepeatedAttributes checks that
				// entry before probing filtered keys.
				if (key.Contains("[@")) {
					int slash = key.LastIndexOf('/');
					int filter = StringUtil3.N(key, slash).IndexOf("[@");
					if (filter > 0) {
						this.HasAttributeKeys = true;
						if (this.AttributeKeys == null) {
							this.AttributeKeys = new ObjectDictionary();
						}
						string attributePath = StringUtil3.x(key, 0, slash + filter);
						this.AttributeKeys.SetValue(attributePath, "");
					}
				}
			}
		}
	}

	public virtual void SetAggregateFlag(bool aggregate) {
		throw new DataConnectionException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
	}

	public virtual void AggregateNodes(ObjectDictionary nodes) {
		throw new DataConnectionException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
	}

	public virtual void WriteText(string text) {
		// Once Error is set, the handlers return at once, so later events are ignored until Finish
		// reports it.
		if (this.Error != null) {
			return;
		}
		try {
			this.ValueBuffer.IT(text);
		} catch (Exception ex) {
			this.Error = ex;
		}
	}

	public virtual void WriteStartElement(string uri, string name, string rawName, bool isEmpty) {

		if (this.Error != null) {
			return;
		}
		// Text buffered before a child starts belongs to the parent. It is parked in PendingText
		// and restored when that child ends.
		if (this.ValueBuffer.Q() > 0) {
			this.PendingText = this.ValueBuffer.ToString();
			this.ValueBuffer.y(0);

			this.IsEmptyValue = false;
		}
		this.IsEmptyValue = isEmpty;
		try {
			// Growing before PushPath increments offsetTop keeps the next store in range.
			if (this.offsetTop == this.pathOffsets.Length - 1) {
				GrowOffsets();
			}
			int colon = name.IndexOf(':');
			// Only a colon after index 0 strips a prefix, so ":x" stays whole.
			if (colon > 0) {
				this.ElementName = StringUtil3.N(name, colon + 1);
			} else {
				this.ElementName = name;
			}
			this.PathStack.PushPath(this.ElementName);

			string path = null;
			// Without pending text, the parent path goes into SeenPaths, so its end event writes
			// no value. If the parent is the active wildcard pattern Writer.e(), the concrete form
			// is recorded too: /root/% with LastElementName row gives /root/row.
			if (this.PendingText == null) {
				this.LastElementPath = this.CurrentPath.ToString();
				if (!this.SeenPaths.Contains(this.LastElementPath)) {
					this.SeenPaths.SetValue(this.LastElementPath, "");
				}
				if (this.UseWildcards && this.Writer.e().Equals(this.LastElementPath) && this.LastElementPath.EndsWith("/" + ConverterBase.WildcardMarker)) {
					path = StringUtil3.x(this.LastElementPath, 0, this.LastElementPath.Length - 1) + this.LastElementName;
					this.SeenPaths.SetValue(path, "");
				}
			}

			if ((this.HasRootPath) && (!this.Writer.u()) && (this.CurrentPath.Q() == 0)) {
				this.Writer.x("/");
			}
			PushPath("/" + this.ElementName);

			path = this.CurrentPath.ToString();
			// A newly matched pattern flushes, starts with Writer.x, and replaces CurrentPath with
			// the pattern, so child paths extend the pattern.
			if (this.UseWildcards) {
				string wildcardPath = FindWildcardPath(path);
				if (!StringHelper.Ro(wildcardPath)) {
					if (!this.Writer.e().Equals(wildcardPath)) {
						FlushNodes();
						this.Writer.x(wildcardPath);

						if (this.trackRepeatPath) {
							SqlTextBuilder repeatPath = new SqlTextBuilder();
							for (int j = 0; j < this.PathStack.CurrentDepth(); j++) {
								repeatPath.IT("/").IT(this.PathStack.NameAt(j));
							}
							this.Writer.u(wildcardPath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
							this.Writer.u(wildcardPath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringHelper.uD(wildcardPath, "%", "*"));
						}

						this.CurrentPath.y(0);
						this.CurrentPath.IT(wildcardPath);

						// Offsets are rebuilt from the pattern's slashes so PopPath trims one
						// segment at a time. For /root/% the slashes at 0 and 5 give offsetTop 1.
						int index = -1;
						this.offsetTop = -1;
						do {
							index++;
							index = wildcardPath.IndexOf('/', index);
							if (index >= 0) {
								this.offsetTop += 1;
								this.pathOffsets[this.offsetTop] = index;
							}
						} while (index >= 0);

						this.LastElementName = this.ElementName;
					}
				}
			}

			// The exact match uses CurrentPath after any wildcard replacement.
			if (this.Paths.Contains(path)) {
				FlushNodes();
				if ((this.trackRepeatPath) && (!this.Writer.e().Equals(path))) {
					this.Writer.x(path);
					this.Writer.u(path + "[_repeatpath]", "_repeatpath", path);
				} else {
					this.Writer.x(path);
				}
			}

			if (this.AttributesPending) {
				WriteRepeatedAttributes();
			}
		} catch (Exception ex) {
			this.Error = ex;
		}
	}

	public virtual void WriteEndElement(string uri, string name, string rawName, bool isEmpty) {

		if (this.Error != null) {
			return;
		}

		if (name.IndexOf(':') > 0) {
			this.ElementName = StringUtil3.N(name, name.IndexOf(':') + 1);
		} else {
			this.ElementName = name;
		}

		string path = this.CurrentPath.ToString();

		bool written = false;
		// When this path equals Writer.e(), its value is written unless it had children, then
		// Writer.S() runs. The written flag prevents a second write below.
		if ((this.Writer.u()) && (path.Equals(this.Writer.e()))) {
			try {
				if (!this.SeenPaths.ContainsKey(path)) {
					WriteCurrentNode(this.ElementName);
				}
				this.Writer.S();
				written = true;
			} catch (Exception ex) {
				this.Error = ex;
			}
		}

		// offsetTop 0 means the outermost open segment is closing. Its value is written or pending
		// output flushed, and the path is popped without restoring PendingText.
		if (this.offsetTop == 0) {
			try {
				if ((this.HasRootPath) && (this.Writer.u()))
					WriteCurrentNode(this.ElementName);
				else {
					FlushNodes();
				}
				this.IsEmptyValue = false;
				this.ValueBuffer.y(0);
				this.PathStack.Pop();
				PopPath();
				return;
			} catch (Exception ex) {
				this.Error = ex;
			}
		} else {
			// Elements that had child elements write no value. For a path ending in the marker,
			// the check uses the concrete form recorded at start.
			if ((!this.UseWildcards) || (!path.EndsWith("/" + ConverterBase.WildcardMarker))) {
				if (this.SeenPaths.ContainsKey(path)) {
					this.PathStack.Pop();
					PopPath();
					return;
				}
			} else if (this.SeenPaths.ContainsKey(StringUtil3.x(path, 0, path.Length - 1) + this.ElementName)) {
				this.PathStack.Pop();
				PopPath();
				return;
			}
		}

		try {
			if (!written) {
				WriteCurrentNode(this.ElementName);
			}
		} catch (Exception ex) {
			this.Error = ex;
		}
		// PathStack and CurrentPath are popped together so both stay at the same depth.
		this.IsEmptyValue = false;
		this.ValueBuffer.y(0);
		if (this.PendingText != null) {
			this.ValueBuffer.IT(this.PendingText);
			this.PendingText = null;
		}

		this.PathStack.Pop();
		PopPath();
	}

	public void WriteAttributeValue(string name, string value) {

		if (this.Error != null) {
			return;
		}
		// The value goes to ValueBuffer like character data, and the name is ignored.
		this.ValueBuffer.IT(value);
	}

	/// <summary>
	/// These handlers have empty bodies, so comments, entities, instructions and whitespace do not
	/// change the output.
	/// </summary>
	public void WriteComment(string text) {
	}

	public void WriteCharacterEntity(int code, string text) {
	}

	public void WriteProcessingInstruction(string target, string[] values) {
	}

	public void WriteEvdeFen(string text) {
	}

	public void WriteWhitespace(string text) {
	}

	public void WriteEntityReference(string name) {
	}

	public void WriteRawValue(string name, string value) {
	}

	public void WriteNewLine(string text) {
	}

	protected internal virtual void WriteRepeatedAttributes() {
		int count = this.ProviderSettings.i();

		for (int j = 0; j < count; j++) {
			// With CurrentPath /a/b and L(j) id this is /a/b@id. If that is in AttributeKeys, the
			// other entries form filtered keys such as /a/b@id[@type=book]. Each filtered key
			// found in SourceTable is written with skipUnmapped true, and the unfiltered key is
			// always written after.
			string attributePath = this.CurrentPath.ToString() + "@" + this.ProviderSettings.L(j);
			if ((this.HasAttributeKeys) && (this.AttributeKeys.ContainsKey(attributePath))) {
				for (int other = 0; other < count; other++) {
					if (j != other) {
						string filter = "[@" + this.ProviderSettings.L(other) + "=" + this.ProviderSettings.w(other) + "]";
						string filteredPath = attributePath + filter;
						if (this.SourceTable.ContainsKey(filteredPath)) {
							WriteKeyedValue(filteredPath, this.ProviderSettings.L(j), this.ProviderSettings.w(j), true);
						}
					}
				}
			}
			WriteKeyValue(attributePath, this.ProviderSettings.L(j), this.ProviderSettings.w(j));
		}
	}

	protected internal virtual void WriteCurrentNode(string name) {
		WriteValueNode(name, false);
	}

	protected internal virtual void WriteValueNode(string name, bool skipUnmapped) {

		string path = this.CurrentPath.ToString();

		// The element at RootPath supplies PageKey until a page provider is set.
		if ((!this.PageProviderSet) && (!StringHelper.Ro(this.RootPath)) && (this.RootPath.Equals(path))) {
			this.PageKey = this.ValueBuffer.ToString();
		}

		// A mapped path goes to Writer.u with its mapped value and the buffered text, or null for
		// an empty element.
		if ((this.HasSourceNodes) && (this.SourceTable.ContainsKey(path))) {
			this.Writer.u(path, (string) this.SourceTable.GetValue(path), this.IsEmptyValue ? null : this.ValueBuffer.ToString());
		} else {
			// Unmapped paths reach Writer.m only when streaming, not skipped and Writer.u() is
			// true. A trailing marker is swapped for the name: /root/% with row gives /root/row.
			if ((this.Streaming) && (!skipUnmapped) && (this.Writer.u())) {
				if ((this.UseWildcards) && (this.WildcardPaths.Contains(path)) && (path.EndsWith("/" + ConverterBase.WildcardMarker))) {
					path = StringUtil3.x(path, 0, path.Length - 1) + name;
				}

				this.Writer.m(path, this.ValueBuffer.ToString());
			}
		}
	}

	protected internal virtual void WriteKeyValue(string path, string name, string value) {
		WriteKeyedValue(path, name, value, false);
	}

	protected internal virtual void WriteKeyedValue(string path, string name, string value,
			bool skipUnmapped) {

		string column = null;

		if ((this.HasSourceNodes) && (this.SourceTable.ContainsKey(path))) {
			this.Writer.u(path, (string) this.SourceTable.GetValue(path), value);
		} else {
			if ((this.Streaming) && (!skipUnmapped) && (this.Writer.u())) {
				if ((this.UseWildcards) && (path.Contains(ConverterBase.WildcardMarker))) {
					// The attribute name is kept as the column only for attributes directly on
					// Writer.e(); otherwise column stays null.
					if (path.StartsWith(this.Writer.e() + "@")) {
						column = name;
					}
					path = StringHelper.uD(path, ConverterBase.WildcardMarker, "");
				}

				this.Writer.u(path, column, value);
			}
		}
	}

	protected internal void PushPath(string segment) {
		this.offsetTop += 1;
		// Each PushPath must pair with a PopPath, which passes this saved value back to
		// CurrentPath.y.
		this.pathOffsets[this.offsetTop] = this.CurrentPath.Q();
		this.CurrentPath.IT(segment);
	}

	protected internal void PopPath() {
		if (this.offsetTop < 0) {
			return;
		}
		this.CurrentPath.y(this.pathOffsets[this.offsetTop]);
		this.offsetTop -= 1;
	}

	protected internal virtual void FlushNodes() {
		// This repeats while Writer.m() is true. Each pass fills the table from Document.rD() and
		// hands the document to Sink if one is set, else to Document.rb().
		while (this.Writer.m()) {
			EnsurePageProvider();

			IValueTable table = this.Document.rD();
			table.Ic(true);
			table.In(this.Writer.a());
			table.Iq(this.Writer.i());

			if (this.Sink == null) {
				this.Document.rb();
			} else
				this.Sink.b(this.Document);
		}
	}

	protected internal void EnsurePageProvider() {
		// This runs once PageKey is captured, so a RootPath value read after earlier flushes
		// applies only from the next flush on.
		if ((!this.PageProviderSet) && (!StringHelper.Ro(this.PageKey))) {
			PageSource pageSource = (PageSource) this.Document.rO("PAGEPROVIDER");
			pageSource.Ys(StringHelper.DO(this.PageBase, this.PageKey));
			this.PageProviderSet = true;
		}
	}

	private void GrowOffsets() {
		int size = this.pathOffsets.Length * 2;
		int[] offsets = new int[size];
		for (int j = 0; j <= this.offsetTop; j++) {
			offsets[j] = this.pathOffsets[j];
		}
		this.pathOffsets = offsets;
	}

	private string FindWildcardPath(string path) {
		// Only hits are cached, so a path with no matching pattern is tested again each time.
		if (this.WildcardCache.ContainsKey(path)) {
			return (string) this.WildcardCache.GetValue(path);
		}
		for (int i = 0; i < this.WildcardPaths.GetCount(); i++) {
			if (StringHelper.Dm((string) this.WildcardPaths.GetItem(i), path)) {
				// A pattern ending in the marker must also have the same slash count as the path.
				if ((((string) this.WildcardPaths.GetItem(i)).EndsWith(ConverterBase.WildcardMarker)) && (!SameDepth(path, (string) this.WildcardPaths.GetItem(i))))
					continue;
				this.WildcardCache.SetValue(path, this.WildcardPaths.GetItem(i));
				return (string) this.WildcardPaths.GetItem(i);
			}
		}

		return null;
	}

	/// <summary>
	/// /a/% and /a/b both count 2 slashes and match, while /a/b/c counts 3.
	/// </summary>
	private bool SameDepth(string first, string second) {
		int firstDepth = -1;
		int secondDepth = -1;
		for (int k = 0; k < first.Length; k++) {
			if (first[k] == '/') {
				firstDepth++;
			}

		}

		for (int k = 0; k < second.Length; k++) {
			if (second[k] == '/') {
				secondDepth++;
			}

		}

		bool same = firstDepth == secondDepth;
		return same;
	}
}

internal class ArrayAwareWriter : XmlStreamWriter {
	/// <summary>
	/// Set by WriteNodes from the source keys: any bracketed path, any "[0]" index, or a path
	/// ending in "]".
	/// </summary>
	protected internal bool HasBracketPath = false;

	protected internal bool HasFirstIndex = false;

	protected internal bool HasTrailingIndex = false;

	protected internal SqlTextBuilder IndexedPath;

	private int[] indexOffsets;

	private int indexTop;

	protected internal AliasDictionary<string, string> ArrayIndexMap = new AliasDictionary<string, string>();

	protected internal string StartPath;

	private bool indexedPathReady = false;

	public override void WriteNodes(ObjectDictionary nodes) {
		// Here "[0]" is kept in source keys.
		LoadSource(nodes, false);
		if (this.HasSourceNodes) {
			IBoxedValue keys = this.SourceTable.GetKeys();
			while (keys.HasNext()) {
				string path = (string) keys.Next();
				string attribute = "";
				// Text from the first '@' is split off and added back when map entries are stored.
				int at = path.IndexOf('@');
				if (at > 0) {
					attribute = StringUtil3.N(path, at);
					path = StringUtil3.x(path, 0, at);
				}

				if ((!this.HasTrailingIndex) && (path.EndsWith("]"))) {
					this.HasTrailingIndex = true;
				}

				if (path.IndexOf('[') > 0) {
					this.HasBracketPath = true;
					// IndexOf gives -1 when "[0]" is absent, so /a/b[1] qualifies (-1 < 4) while
					// /a/b[0] does not (4 < 4 is false).
					if (path.IndexOf("[0]") < path.Length - 3) {
						this.HasFirstIndex = true;
						string plainPath = StringHelper.uD(path, "[0]", "");
						if (path.EndsWith("[0]")) {
							path = StringUtil3.x(path, 0, path.Length - 3);
						}
						// The entry is keyed by the form without "[0]". WriteValueNode and
						// WriteKeyValue look paths up by that key.
						this.ArrayIndexMap.R(plainPath + attribute, path + attribute);
					}
				}
			}
		}
	}

	public override void WriteStartElement(string uri, string name, string rawName, bool isEmpty) {

		if (this.Error != null) {
			return;
		}
		this.indexedPathReady = false;
		// StartPath is the parent path, taken before the base handler pushes.
		this.StartPath = this.CurrentPath.ToString();

		base.WriteStartElement(uri, name, rawName, isEmpty);

		if (!this.Writer.u()) {
			return;
		}
		try {
			// IndexedPath is extended while it is longer than Writer.e(), and otherwise restarts
			// from CurrentPath. CountAt(depth - 2) is the parent's sibling count. For a second
			// item (count 1) with a child name, "[1]/name" is appended.
			if (this.IndexedPath.Q() > this.Writer.e().Length) {
				if ((this.PathStack.CountAt(this.PathStack.CurrentDepth() - 2) > 0) && (this.StartPath.Length > this.Writer.e().Length) && ((this.PendingText != null) || (this.SeenPaths.ContainsKey(this.StartPath)))) {
					PushIndexedPath("[" + this.PathStack.CountAt(this.PathStack.CurrentDepth() - 2) + "]/" + this.ElementName);
				} else {
					PushIndexedPath("/" + this.ElementName);
				}
			} else {
				this.indexTop = -1;
				this.IndexedPath.y(0);
				PushIndexedPath(this.CurrentPath.ToString());
			}

			// Base may call WriteRepeatedAttributes before IndexedPath is updated; this flag makes
			// the override wait.
			this.indexedPathReady = true;

			WriteRepeatedAttributes();
		} catch (Exception ex) {
			this.Error = ex;
		}
	}

	public override void WriteEndElement(string uri, string name, string rawName, bool isEmpty) {

		if (this.Error != null) {
			return;
		}
		try {
			// Base writes through IndexedPath, so PopIndexedPath must come after it.
			base.WriteEndElement(uri, name, rawName, isEmpty);
			PopIndexedPath();
		} catch (Exception ex) {
			this.Error = ex;
		}
	}

	protected internal override void WriteRepeatedAttributes() {
		if (!this.Writer.u()) {
			base.WriteRepeatedAttributes();
			return;
		}

		if (this.indexedPathReady) {
			int count = this.ProviderSettings.i();

			for (int j = 0; j < count; j++) {
				string attributePath;
				// A repeated element whose path has had children gets its own index before "@".
				if ((this.PathStack.TopCount() > 0) && (this.CurrentPath.Q() > this.Writer.e().Length) && (this.SeenPaths.ContainsKey(this.CurrentPath.ToString()))) {
					attributePath = this.IndexedPath.ToString() + "[" + this.PathStack.TopCount() + "]@" + this.ProviderSettings.L(j);
				} else {
					attributePath = this.IndexedPath.ToString() + "@" + this.ProviderSettings.L(j);
				}

				WriteKeyValue(attributePath, this.ProviderSettings.L(j), this.ProviderSettings.w(j));
			}
		}
	}

	protected internal override void WriteCurrentNode(string name) {
		WriteValueNode(name, false);
	}

	protected internal override void WriteValueNode(string name, bool skipUnmapped) {
		string path = this.IndexedPath.ToString();
		string indexed;
		// The path goes through ArrayIndexMap first, then the trailing-index key path[TopCount] is
		// tried. skipUnmapped stops here.
		if ((this.HasFirstIndex) && (this.ArrayIndexMap.ContainsKey(path)))
			path = (string) this.ArrayIndexMap.R(path);
		if (this.HasTrailingIndex) {
			indexed = path + "[" + this.PathStack.TopCount() + "]";
			if (this.SourceTable.ContainsKey(indexed)) {
				this.Writer.u(indexed, (string) this.SourceTable.GetValue(indexed), this.IsEmptyValue ? null : this.ValueBuffer.ToString());
			}
		}

		if (skipUnmapped) {
			return;
		}

		// A mapped bracketed path is written, and base also tries the plain CurrentPath with
		// skipUnmapped true.
		if ((this.HasBracketPath) && (this.SourceTable.ContainsKey(path))) {
			this.Writer.u(path, (string) this.SourceTable.GetValue(path), this.IsEmptyValue ? null : this.ValueBuffer.ToString());
			if (path.IndexOf('[') > 0) {
				base.WriteValueNode(name, true);
			}
			return;
		}

		if ((this.Streaming) && (this.Writer.u())) {
			if ((this.UseWildcards) && (this.CurrentPath.S(ConverterBase.WildcardMarker) > 0)) {
				base.WriteValueNode(name, false);
				return;
			}
			// Unmapped indexed paths go straight to Writer.m, with null for empty elements.
			if ((!this.HasSourceNodes) || (!this.SourceTable.ContainsKey(path))) {
				this.Writer.m(path, this.IsEmptyValue ? null : this.ValueBuffer.ToString());
			} else {
				base.WriteValueNode(name, false);
				return;
			}
		}

		base.WriteValueNode(name, true);
	}

	protected internal override void WriteKeyValue(string path, string name, string value) {
		string indexed;
		// The steps mirror WriteValueNode: map lookup, trailing-index variant, bracket mapping,
		// then streaming or base with skipUnmapped true.
		if ((this.HasFirstIndex) && (this.ArrayIndexMap.ContainsKey(path)))
			path = (string) this.ArrayIndexMap.R(path);
		if (this.HasTrailingIndex) {
			indexed = StringUtil3.x(path, 0, path.LastIndexOf('@')) + "[" + this.PathStack.TopCount() + "]@" + name;
			if (this.SourceTable.ContainsKey(indexed)) {
				this.Writer.u(indexed, (string) this.SourceTable.GetValue(indexed), value);
			}
		}

		if ((this.HasBracketPath) && (this.SourceTable.ContainsKey(path))) {
			this.Writer.u(path, (string) this.SourceTable.GetValue(path), value);
			if (path.IndexOf("[") > 0) {
				base.WriteKeyedValue(this.CurrentPath.ToString() + "@" + name, name, value, true);
			}
			return;
		}

		if ((this.Streaming) && (this.Writer.u())) {
			this.Writer.m(path, value);
		} else {
			if (this.HasSourceNodes)
				base.WriteKeyedValue(this.CurrentPath.ToString() + "@" + name, name, value, true);
		}
	}

	private void PushIndexedPath(string segment) {
		this.indexTop += 1;
		// Same pairing as PushPath, using indexOffsets and indexTop.
		this.indexOffsets[this.indexTop] = this.IndexedPath.Q();
		this.IndexedPath.IT(segment);
	}

	private void PopIndexedPath() {
		if (this.indexTop < 0) {
			return;
		}
		this.IndexedPath.y(this.indexOffsets[this.indexTop]);
		this.indexTop -= 1;
	}
}
}
