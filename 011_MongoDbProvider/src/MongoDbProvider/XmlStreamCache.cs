/*
 * Caches values for configured paths during XML streaming and writes them joined, once per row or
 * record. ProcessPaths builds pathMap and flags for indexed paths, registering "[0]" path variants
 * in base.f. WriteElement queues matching paths in pendingNames, and when skipCaching is set
 * FlushPreviousRecord and RecordElement also manage ElementRecord objects keyed by configured
 * paths. EndElement moves pending values and finished records into cachedValues, a path-to-list
 * map. FlushCachedValues writes each list through base.y.j and clears the map; it runs when v's
 * path equals base.y.l(), on FlushPending and, with paths set, on Finish. Exceptions in element
 * events are kept in o and stop later events.
 */
using System;
namespace MongoDbProvider
{
	internal class XmlStreamCache : XmlStreamBase
	{
		/// <summary>
		/// When true, WriteElement runs FlushPreviousRecord before and RecordElement after the base
		/// call, and ResetRecording leaves recording state as it is.
		/// </summary>
		private bool skipCaching = false;
		/// <summary>
		/// Passed to each ElementRecord created in RecordElement.
		/// </summary>
		private bool recordOption;
		/// <summary>
		/// True only when ProcessPaths produced a pathMap with entries; gates path matching in
		/// WriteElement and the flush in Finish.
		/// </summary>
		private bool hasPaths = false;
		/// <summary>
		/// Paths to collect, as returned by V(map, K, false).
		/// </summary>
		private ParameterMap pathMap = null;
		/// <summary>
		/// hasIndexedName: some path has '[' after its first character; hasZeroIndex: some indexed
		/// path does not have "[0]" only at its very end; hasBracketSuffix: some path ends with
		/// "]".
		/// </summary>
		protected internal bool hasIndexedName = false;
		protected internal bool hasZeroIndex = false;
		protected internal bool hasBracketSuffix = false;
		private PendingNameSet pendingNames = null;
		/// <summary>
		/// Path to list of values for the current row; lists are concatenated in order when
		/// flushed.
		/// </summary>
		private TypedHashtable<string, ColumnCollection<string>> cachedValues = null;
		/// <summary>
		/// Configured paths not yet reached while recording; recording stops once it is empty or
		/// dropped.
		/// </summary>
		private ParameterMap remainingPaths;
		private bool isRecording;
		/// <summary>
		/// Key to the base.y.l() value at the time the key was first recorded; membership routes
		/// text through yh in WriteText and lets EndElement start a cache list for a record.
		/// </summary>
		private TypedHashtable<string, string> recordedKeys = null;
		/// <summary>
		/// Record for the tracked element being built; closed and cleared in FlushPreviousRecord
		/// and RecordElement.
		/// </summary>
		private ElementRecord currentRecord = null;
		/// <summary>
		/// Parallel lists with attributeValues holding the last captured attributes; entries at
		/// equal index belong together.
		/// </summary>
		private ColumnCollection<string> attributeNames = null;
		private ColumnCollection<string> attributeValues = null;
		/// <summary>
		/// Unless skipCaching is set, recording is switched off and remainingPaths is cleared and
		/// dropped after the base reset.
		/// </summary>
		public override void ResetRecording(ItemList<string> items)
		{
			base.ResetRecording(items);
			bool skip = this.skipCaching;
			if (!skip)
			{
				this.isRecording = false;
				skip = (this.remainingPaths == null);
				if (!skip)
				{
					this.remainingPaths.Clear();
				}
				this.remainingPaths = null;
			}
		}
		public override void Finish()
		{
			// Pending cached values are written before the base finishes, only when paths were
			// configured.
			bool flush = this.hasPaths;
			if (flush)
			{
				this.FlushCachedValues();
			}
			base.Finish();
		}
		public override void SetSkipCaching(bool skip)
		{
			this.skipCaching = skip;
		}
		public override void StartRecording(ParameterMap map)
		{
			base.StartRecording(map);
			IHolder holder;
			// When base.o is set after the base call, every key from ConfigStore.x() goes into a
			// fresh remainingPaths with "" values and recording begins; otherwise recording is
			// off.
			bool recordAll = base.o;
			if (recordAll)
			{
				this.remainingPaths = new ParameterMap(ConfigStore.B());
				holder = ConfigStore.x();
				while (holder.lj())
				{
					this.remainingPaths.c((string)holder.lQ(), "");
				}
				this.isRecording = true;
			}
			else
			{
				this.isRecording = false;
			}
		}
		public override void ProcessPaths(ParameterMap map)
		{
			// Rebuilds pathMap and hasPaths; the flags below are only ever set here, never
			// cleared.
			this.pathMap = this.V(map, ((XmlStreamState)this).K, false);
			this.hasPaths = (this.pathMap != null && this.pathMap.B() > 0);
			bool found = this.hasPaths;
			if (found)
			{
				IHolder holder = this.pathMap.x();
				while (holder.lj())
				{
					string path = (string)holder.lQ();
					string attribute = "";
					// A path with '@' after its first character is split there by NameEquality.u
					// and NameEquality.p, and the attribute part is appended back to both sides of
					// the base.f mapping.
					int atIndex = path.IndexOf('@');
					if (atIndex > 0)
					{
						attribute = NameEquality.u(path, atIndex);
						path = NameEquality.p(path, 0, atIndex);
					}
					bool bracketEnd = !this.hasBracketSuffix && path.EndsWith("]");
					if (bracketEnd)
					{
						this.hasBracketSuffix = true;
					}
					// The "[0]" test uses IndexOf: "a/b[0]" gives 3, not below length 6 minus 3,
					// so nothing is mapped; "a[0]/b" gives 1, below 3, so the mapping is
					// registered; "a[1]/b" gives -1 and is mapped too.
					bool indexed = (path.IndexOf('[') > 0);
					if (indexed)
					{
						this.hasIndexedName = true;
						bool zeroAtEnd = (path.IndexOf("[0]") >= path.Length - 3);
						if (!zeroAtEnd)
						{
							this.hasZeroIndex = true;
							string plainPath = StringUtil.ka(path, "[0]", "");
							// A trailing "[0]" is cut from the mapped target with NameEquality.p,
							// while the key comes from StringUtil.ka(path, "[0]", "").
							bool endsWithZero = path.EndsWith("[0]");
							if (endsWithZero)
							{
								path = NameEquality.p(path, 0, path.Length - 3);
							}
							base.f.Replace(plainPath + attribute, path + attribute);
						}
					}
				}
			}
		}
		public override void WriteElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool failed = ((XmlStreamState)this).o != null;
			if (!failed)
			{
				// Taken from ara before the base call; RecordElement gets this value unless
				// indexed-name handling below replaces it.
				string path = ara.ToString();
				try
				{
					// An exception from FlushPreviousRecord is stored and returns at once, so
					// base.WriteElement does not run for this element.
					bool caching = this.skipCaching;
					if (caching)
					{
						this.FlushPreviousRecord(namespaceUri, localName, qualifiedName, isEmpty);
					}
				}
				catch (System.Exception ex)
				{
					((XmlStreamState)this).o = ex;
					return;
				}
				base.WriteElement(namespaceUri, localName, qualifiedName, isEmpty);
				bool inactive = !base.y.w();
				if (!inactive)
				{
					try
					{
						// Three candidate keys are tried against pathMap: v's path, ara's path
						// mapped through base.f when hasZeroIndex, and that path with the index
						// from NodeLevels.Y(NodeLevels.l() - 2) when hasBracketSuffix. Each match
						// calls S unless B() is false and q(key) is true.
						bool checkPaths = this.hasPaths;
						if (checkPaths)
						{
							string currentPath = v.ToString();
							bool wanted = this.pathMap.ContainsKey(currentPath);
							if (wanted)
							{
								bool pending = !this.pendingNames.B() && this.pendingNames.q(currentPath);
								if (!pending)
								{
									this.pendingNames.S(currentPath);
								}
							}
							bool indexed = this.hasIndexedName;
							if (indexed)
							{
								path = ara.ToString();
								bool zeroIndex = this.hasZeroIndex;
								if (zeroIndex)
								{
									bool mapped = base.f.ContainsKey(path);
									if (mapped)
									{
										path = base.f.Get(path);
									}
								}
								bool wantedPath = this.pathMap.ContainsKey(path);
								if (wantedPath)
								{
									bool pendingPath = !this.pendingNames.B() && this.pendingNames.q(path);
									if (!pendingPath)
									{
										this.pendingNames.S(path);
									}
								}
								bool bracketSuffix = this.hasBracketSuffix;
								if (bracketSuffix)
								{
									string indexedPath = path + "[" + NodeLevels.Y(NodeLevels.l() - 2) + "]";
									bool wantedIndexed = this.pathMap.ContainsKey(indexedPath);
									if (wantedIndexed)
									{
										bool pendingIndexed = !this.pendingNames.B() && this.pendingNames.q(indexedPath);
										if (!pendingIndexed)
										{
											this.pendingNames.S(indexedPath);
										}
									}
								}
							}
							// With B() false, pendingNames receives the local name and, when
							// isEnabled, each ColumnSource attribute.
							bool noPending = this.pendingNames.B();
							if (!noPending)
							{
								this.pendingNames.w(localName);
								bool withAttributes = this.isEnabled;
								if (withAttributes)
								{
									int count = ColumnSource.H();
									for (int i = 0; i < count; i++)
									{
										this.pendingNames.c(ColumnSource.k(i), ColumnSource.T(i));
									}
								}
							}
						}
						// RecordElement runs only after the base call and the path matching above,
						// with the possibly mapped path.
						bool caching = this.skipCaching;
						if (caching)
						{
							this.RecordElement(path, namespaceUri, localName, qualifiedName, isEmpty);
						}
					}
					catch (System.Exception ex2)
					{
						((XmlStreamState)this).o = ex2;
					}
				}
			}
		}
		public override void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool failed = ((XmlStreamState)this).o != null;
			if (!failed)
			{
				try
				{
					try
					{
						// Pending values, after receiving H's text, are appended to the
						// cachedValues list under N() for each step while x() holds, a new list
						// being made when the key is absent; v() follows each step.
						bool noPending = this.pendingNames.B();
						if (!noPending)
						{
							this.pendingNames.i(H.ToString());
							this.pendingNames.w();
							while (this.pendingNames.x())
							{
								bool missing = !this.cachedValues.ContainsKey(this.pendingNames.N());
								if (!missing)
								{
									this.cachedValues.Get(this.pendingNames.N()).Add(this.pendingNames.q());
								}
								else
								{
									ColumnCollection<string> values = new ColumnCollection<string>();
									values.Add(this.pendingNames.q());
									this.cachedValues.Replace(this.pendingNames.N(), values);
								}
								this.pendingNames.v();
							}
						}
						// A finished record joins an existing list, or starts one if its key is in
						// recordedKeys; otherwise its text is not cached.
						bool hasRecord = this.currentRecord != null;
						if (hasRecord)
						{
							this.currentRecord.T(H.ToString());
							this.currentRecord.T();
							bool cached = this.cachedValues.ContainsKey(this.currentRecord.O());
							if (cached)
							{
								this.cachedValues.Get(this.currentRecord.O()).Add(this.currentRecord.ToString());
							}
							else
							{
								bool recorded = this.recordedKeys.ContainsKey(this.currentRecord.O());
								if (recorded)
								{
									ColumnCollection<string> recordValues = new ColumnCollection<string>();
									recordValues.Add(this.currentRecord.ToString());
									this.cachedValues.Replace(this.currentRecord.O(), recordValues);
								}
							}
						}
						// Cached values are flushed when v's path equals base.y.l(), before base
						// end handling.
						bool flush = base.y.w() && this.cachedValues.CountEntries() > 0 && v.ToString().Equals(base.y.l());
						if (flush)
						{
							this.FlushCachedValues();
						}
						base.EndElement(namespaceUri, localName, qualifiedName, isEmpty);
					}
					catch (System.Exception ex)
					{
						((XmlStreamState)this).o = ex;
					}
				}
				finally
				{
				}
			}
		}
		protected internal override void FlushPending()
		{
			// Unlike Finish, this flush does not depend on hasPaths.
			bool flush = base.y.w() && this.cachedValues.CountEntries() > 0;
			if (flush)
			{
				this.FlushCachedValues();
			}
			base.FlushPending();
		}
		protected internal override void WriteText(string text)
		{
			// Visited paths are removed before text is routed, so recording may end on this very
			// call.
			this.RemoveVisitedPaths();
			bool recording = this.isRecording;
			if (recording)
			{
				// For a key in recordedKeys, after mapping through base.f, text goes to
				// base.yh(text, true) and base.WriteText is skipped.
				string key = ara.ToString();
				bool mapped = base.f.ContainsKey(key);
				if (mapped)
				{
					key = base.f.Get(key);
				}
				bool recorded = this.recordedKeys.ContainsKey(key);
				if (recorded)
				{
					base.yh(text, true);
					return;
				}
			}
			base.WriteText(text);
		}
		private void FlushCachedValues()
		{
			// All values of a key are passed in order through lz into one new TextBuffer, whose
			// text goes to base.y.j with ConfigStore.k(key), cast to string, as middle argument.
			IHolder holder = this.cachedValues.GetKeyCollection();
			while (holder.lj())
			{
				string key = (string)holder.lQ();
				ColumnCollection<string> values = this.cachedValues.Get(key);
				TextBuffer buffer = new TextBuffer();
				foreach (string value in values)
				{
					buffer.lz(value);
				}
				base.y.j(key, (string)ConfigStore.k(key), buffer.ToString());
			}
			this.cachedValues.Clear();
		}
		private void RemoveVisitedPaths()
		{
			// Removes from remainingPaths v's path, ara's path (mapped through base.f when e is
			// set) with "[NodeLevels.f()]" when base.Q holds, and that path alone when base.S
			// holds.
			bool active = this.isRecording && this.remainingPaths != null;
			if (active)
			{
				string currentPath = v.ToString();
				bool containsCurrent = this.remainingPaths.ContainsKey(currentPath);
				if (containsCurrent)
				{
					this.remainingPaths.Remove(currentPath);
				}
				string path = ara.ToString();
				bool useMapping = this.e;
				if (useMapping)
				{
					bool mapped = base.f.ContainsKey(path);
					if (mapped)
					{
						path = base.f.Get(path);
					}
				}
				bool indexed = base.Q;
				if (indexed)
				{
					string indexedPath = path + "[" + NodeLevels.f() + "]";
					bool containsIndexed = this.remainingPaths.ContainsKey(indexedPath);
					if (containsIndexed)
					{
						this.remainingPaths.Remove(indexedPath);
					}
				}
				bool plain = base.S;
				if (plain)
				{
					bool containsPath = this.remainingPaths.ContainsKey(path);
					if (containsPath)
					{
						this.remainingPaths.Remove(path);
					}
				}
				// When remainingPaths.B() is 0, remainingPaths is dropped and recording ends.
				bool done = this.remainingPaths.B() == 0;
				if (done)
				{
					this.remainingPaths = null;
					this.isRecording = false;
				}
			}
		}
		private void FlushPreviousRecord(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Acts only while recording, with recordedKeys non-empty and a current record whose
			// key has cached values.
			bool recording = this.isRecording;
			if (recording)
			{
				bool hasRecord = this.recordedKeys.CountEntries() > 0 && this.currentRecord != null && this.cachedValues.ContainsKey(this.currentRecord.O());
				if (hasRecord)
				{
					// Path of the element now starting: e.g. ara "a/b", NodeLevels.f() 2 and
					// localName "c" give "a/b[2]/c"; with ara.n() 0 it is v's path plus "/c".
					bool nested = ara.n() > 0;
					string path;
					if (nested)
					{
						path = ara.ToString() + ((NodeLevels.f() > 0) ? ("[" + NodeLevels.f() + "]") : "") + "/" + localName;
					}
					else
					{
						path = v.ToString() + "/" + localName;
					}
					// When that path differs from the record's key, the record's cached values are
					// written via base.y.j, extracted from cachedValues, and the record is closed
					// with f() and cleared.
					bool same = this.currentRecord.O().Equals(path) || !this.cachedValues.ContainsKey(this.currentRecord.O());
					if (!same)
					{
						ColumnCollection<string> values = this.cachedValues.Get(this.currentRecord.O());
						TextBuffer buffer = new TextBuffer();
						foreach (string value in values)
						{
							buffer.lz(value);
						}
						base.y.j(this.currentRecord.O(), (string)ConfigStore.k(this.currentRecord.O()), buffer.ToString());
						this.cachedValues.Extract(this.currentRecord.O());
						this.currentRecord.f();
						this.currentRecord = null;
					}
				}
			}
		}
		/// <summary>
		/// Runs only while recording, after the base WriteElement, and either hands a configured
		/// path to pendingNames or starts an ElementRecord for it.
		/// </summary>
		private void RecordElement(string path, string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			bool recording = this.isRecording;
			if (recording)
			{
				bool recorded = false;
				// Only elements deeper than base.y.l() whose arc is in KnownPaths are tried as
				// pending keys here.
				bool deeper = this.arc.Length > base.y.l().Length;
				if (deeper)
				{
					bool known = KnownPaths.ContainsKey(this.arc);
					if (known)
					{
						bool configured = ConfigStore.ContainsKey(this.arc);
						if (configured)
						{
							bool pending = !this.pendingNames.B() && this.pendingNames.q(this.arc);
							if (!pending)
							{
								this.pendingNames.S(this.arc);
								// Each accepted key gets NameEquality.u of arc from after its last
								// '/', plus the stored attribute pairs, for pendingNames.I() - 1.
								// Those pairs were captured from an earlier element, since this
								// element's attributes are stored only afterwards; remainingPaths
								// is dropped.
								this.pendingNames.n(NameEquality.u(this.arc, this.arc.LastIndexOf('/') + 1), this.pendingNames.I() - 1);
								bool hasAttributes = this.attributeNames.B() > 0;
								if (hasAttributes)
								{
									for (int i = 0; i < this.attributeNames.B(); i++)
									{
										this.pendingNames.U(this.attributeNames.O(i), this.attributeValues.O(i), this.pendingNames.I() - 1);
									}
								}
								this.remainingPaths = null;
								recorded = true;
							}
						}
						// With base.S, path (mapped through base.f when e is set) is tried, then,
						// with base.Q, the path with index NodeLevels.Y(NodeLevels.l() - 2), each
						// with the same handling as arc.
						bool plain = base.S;
						if (plain)
						{
							bool useMapping = this.e;
							if (useMapping)
							{
								bool mapped = base.f.ContainsKey(path);
								if (mapped)
								{
									path = base.f.Get(path);
								}
							}
							bool configuredPath = ConfigStore.ContainsKey(path);
							if (configuredPath)
							{
								bool pendingPath = !this.pendingNames.B() && this.pendingNames.q(path);
								if (!pendingPath)
								{
									this.pendingNames.S(path);
									this.pendingNames.n(NameEquality.u(this.arc, this.arc.LastIndexOf('/') + 1), this.pendingNames.I() - 1);
									bool hasPathAttributes = this.attributeNames.B() > 0;
									if (hasPathAttributes)
									{
										for (int j = 0; j < this.attributeNames.B(); j++)
										{
											this.pendingNames.U(this.attributeNames.O(j), this.attributeValues.O(j), this.pendingNames.I() - 1);
										}
									}
									this.remainingPaths = null;
									recorded = true;
								}
							}
							bool indexed = base.Q;
							if (indexed)
							{
								string indexedPath = path + "[" + NodeLevels.Y(NodeLevels.l() - 2) + "]";
								bool configuredIndexed = ConfigStore.ContainsKey(indexedPath);
								if (configuredIndexed)
								{
									bool pendingIndexed = !this.pendingNames.B() && this.pendingNames.q(indexedPath);
									if (!pendingIndexed)
									{
										this.pendingNames.S(indexedPath);
										this.pendingNames.n(NameEquality.u(this.arc, this.arc.LastIndexOf('/') + 1), this.pendingNames.I() - 1);
										bool hasIndexedAttributes = this.attributeNames.B() > 0;
										if (hasIndexedAttributes)
										{
											for (int k = 0; k < this.attributeNames.B(); k++)
											{
												this.pendingNames.U(this.attributeNames.O(k), this.attributeValues.O(k), this.pendingNames.I() - 1);
											}
										}
										this.remainingPaths = null;
										recorded = true;
									}
								}
							}
						}
					}
					// This element's attributes replace the stored pairs whenever isEnabled,
					// recorded or not.
					bool withAttributes = this.isEnabled;
					if (withAttributes)
					{
						this.attributeNames.Clear();
						this.attributeValues.Clear();
						int count = ColumnSource.H();
						for (int l = 0; l < count; l++)
						{
							this.attributeNames.Add(ColumnSource.k(l));
							this.attributeValues.Add(ColumnSource.T(l));
						}
					}
					// Once a pending key was accepted, any open record is closed with m() and
					// cleared.
					bool closeRecord = recorded && this.currentRecord != null;
					if (closeRecord)
					{
						this.currentRecord.m();
						this.currentRecord = null;
					}
				}
				bool notRecorded = !recorded;
				if (notRecorded)
				{
					// Otherwise ara's path, mapped through base.f, becomes a record key if
					// ConfigStore has it and KnownPaths lacks v's path.
					string key = ara.ToString();
					bool mappedKey = base.f.ContainsKey(key);
					if (mappedKey)
					{
						key = base.f.Get(key);
					}
					bool tracked = ConfigStore.ContainsKey(key) && !KnownPaths.ContainsKey(v.ToString());
					if (tracked)
					{
						// Only with NodeLevels.f() above 0 and a key not seen before: the key is
						// stored with base.y.l(), passed to base.y.a, and any open record's text
						// is cached under its own key before m() closes it.
						bool nested = NodeLevels.f() > 0;
						if (nested)
						{
							bool seen = this.recordedKeys.ContainsKey(key);
							if (!seen)
							{
								this.recordedKeys.Replace(key, base.y.l());
								base.y.a(key);
								bool hasRecord = this.currentRecord != null;
								if (hasRecord)
								{
									ColumnCollection<string> values = new ColumnCollection<string>();
									values.Add(this.currentRecord.ToString());
									this.cachedValues.Replace(this.currentRecord.O(), values);
									this.currentRecord.m();
								}
								this.remainingPaths = null;
							}
						}
						// A new record replaces currentRecord even when the previous one was not
						// cached above; it gets the local name and, with isEnabled, each
						// attribute, which is also stored in the parallel lists.
						this.currentRecord = new ElementRecord(key, this.recordOption);
						this.currentRecord.w(localName);
						bool recordAttributes = this.isEnabled;
						if (recordAttributes)
						{
							this.attributeNames.Clear();
							this.attributeValues.Clear();
							int count2 = ColumnSource.H();
							for (int m = 0; m < count2; m++)
							{
								this.currentRecord.T(ColumnSource.k(m), ColumnSource.T(m));
								this.attributeNames.Add(ColumnSource.k(m));
								this.attributeValues.Add(ColumnSource.T(m));
							}
						}
					}
					else
					{
						// For untracked elements whose parent path v is configured, only the
						// attributes are stored.
						bool parentTracked = ConfigStore.ContainsKey(v.ToString());
						if (parentTracked)
						{
							bool keepAttributes = this.isEnabled;
							if (keepAttributes)
							{
								this.attributeNames.Clear();
								this.attributeValues.Clear();
								int count3 = ColumnSource.H();
								for (int n = 0; n < count3; n++)
								{
									this.attributeNames.Add(ColumnSource.k(n));
									this.attributeValues.Add(ColumnSource.T(n));
								}
							}
						}
					}
				}
				// As in WriteElement, pendingNames receives the local name and attributes while
				// B() is false.
				bool noPending = this.pendingNames.B();
				if (!noPending)
				{
					this.pendingNames.w(localName);
					bool pendingAttributes = this.isEnabled;
					if (pendingAttributes)
					{
						int count4 = ColumnSource.H();
						for (int index = 0; index < count4; index++)
						{
							this.pendingNames.c(ColumnSource.k(index), ColumnSource.T(index));
						}
					}
				}
			}
		}
	}
}
