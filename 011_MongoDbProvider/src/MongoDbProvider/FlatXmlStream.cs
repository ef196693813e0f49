/*
 * Turns XML element events into flat path/value output by first collecting elements into a tree of
 * FlattenNode objects and writing them out later. WriteElement and EndElement move currentNode
 * into a child made by k(...) and back to E() whenever the element depth equals y.l().Length,
 * recording names, text and attributes on the node in between. FlushPending and Close both go
 * through FlushNodes, which hands each child to WriteNode. WriteNode writes attributes as
 * "path@name", repeated items as joined buffers and "path[i]" entries, and child nodes
 * recursively, through y.H and y.j. An exception caught in an element event is kept in the shared
 * o field, and later element events do nothing while it is set.
 */
using System;
namespace MongoDbProvider
{
	internal class FlatXmlStream : XmlStreamWriterBase
	{
		/// <summary>
		/// Zero turns indexed output of repeated items off (see IsRepeatLimited); a negative value
		/// allows any index; a positive N keeps indices 0 to N-1, e.g. N = 2 writes "[0]" and "[1]"
		/// and skips the third occurrence.
		/// </summary>
		protected internal int maxRepeatCount;
		/// <summary>
		/// Repeated items get "[i]" entries only while the depth passed to WriteItem is below this;
		/// depth grows by one per flattened composite repeated level.
		/// </summary>
		private int maxDepth;
		/// <summary>
		/// When true, object items and composite repeated items are expanded into one value per
		/// child path; when false they are written whole from item.k() and their path is put into
		/// emptyValues.
		/// </summary>
		protected internal bool flattenArrays = false;
		/// <summary>
		/// A non-final flush is deferred while the current node has fewer children than this.
		/// </summary>
		protected internal int minChildCount;
		/// <summary>
		/// When true, lz("\r\n") is called on a repeated-item buffer before each value after the
		/// first.
		/// </summary>
		private bool separateLines = false;
		/// <summary>
		/// Node receiving element data; WriteElement replaces it with the result of k(...),
		/// EndElement and Close with E().
		/// </summary>
		protected internal FlattenNode currentNode = null;
		/// <summary>
		/// Maps paths to the empty string; it is what GetEmptyValues returns.
		/// </summary>
		private TypedHashtable<string, string> emptyValues = null;
		/// <summary>
		/// When true and base.S is set, element text is stored as null instead of base.H's text.
		/// </summary>
		private bool nullOnEmpty = false;
		/// <summary>
		/// Incremented per written node for which y.V() is true; reset to zero whenever FlushNodes
		/// writes.
		/// </summary>
		protected internal int emittedCount = 0;
		public override void Close()
		{
			// With b set and y.w() true, currentNode first moves to its non-null E(), so the final
			// flush and N() act on that node instead of the one still open.
			bool moveUp = this.b && this.y.w() && this.currentNode.E() != null;
			if (moveUp)
			{
				this.currentNode = this.currentNode.E();
			}
			// Passing true skips every deferral condition in FlushNodes, so all children are
			// written before N() and the base close.
			this.FlushNodes(true);
			this.currentNode.N();
			base.Close();
		}
		public override TypedHashtable<string, string> GetRecordedMap()
		{
			TypedHashtable<string, string> map = this.y.j();
			return map;
		}
		public override TypedHashtable<string, string> GetEmptyValues()
		{
			TypedHashtable<string, string> values = this.emptyValues;
			return values;
		}
		public override void StartRecording(ParameterMap map)
		{
			// Element maps cannot be used with this stream; callers must choose one of the stream
			// types named in the message.
			throw new ResolverException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
		}
		public override void WriteElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Once o holds an exception, element events are ignored; exceptions raised below are
			// stored in o instead of propagating.
			bool failed = ((XmlStreamState)this).o != null;
			if (!failed)
			{
				// For the first element, when b is set, y.w() is false and base.v.n() is 0,
				// currentNode moves to a child made by k("/", "").
				bool startRoot = this.b && !this.y.w() && base.v.n() == 0;
				if (startRoot)
				{
					this.currentNode = this.currentNode.k("/", "");
				}
				// The base call comes before the depth checks, which read base.v after it.
				base.WriteElement(namespaceUri, localName, qualifiedName, isEmpty);
				bool inactive = !this.y.w();
				if (!inactive)
				{
					try
					{
						// At exactly the row depth (base.v.n() equal to y.l().Length) a new child
						// node is opened for this element; at other depths an empty element with
						// non-empty i only records its path and w on the current node.
						bool atRow = base.v.n() == this.y.l().Length;
						if (atRow)
						{
							this.currentNode = this.currentNode.k(base.v.ToString(), this.w);
						}
						else
						{
							bool hasText = isEmpty && !StringUtil.IsEmpty(this.i);
							if (hasText)
							{
								this.currentNode.w(base.v.ToString(), this.w);
							}
						}
						// Each attribute from ColumnSource, indices 0 to H()-1, is passed to
						// p(name, value) on the current node.
						bool withAttributes = this.isEnabled;
						if (withAttributes)
						{
							int count = ColumnSource.H();
							for (int i = 0; i < count; i++)
							{
								this.currentNode.p(ColumnSource.k(i), ColumnSource.T(i));
							}
						}
					}
					catch (System.Exception ex)
					{
						((XmlStreamState)this).o = ex;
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
						bool active = this.y.w();
						if (active)
						{
							// When base.H has content at the row depth, the local name is
							// recorded; if a ':' appears after the first character, NameEquality.u
							// is applied from the position after it instead of passing localName.
							bool hasName = base.H.n() > 0 && base.v.n() == this.y.l().Length;
							if (hasName)
							{
								this.currentNode.w(base.v.ToString(), (localName.IndexOf(':') > 0) ? NameEquality.u(localName, localName.IndexOf(':') + 1) : localName);
							}
							bool hasText = isEmpty && !StringUtil.IsEmpty(this.i);
							if (hasText)
							{
								// With nullOnEmpty and base.S both true the stored text is null,
								// otherwise base.H's string.
								this.currentNode.i(base.v.ToString(), (this.nullOnEmpty && base.S) ? null : base.H.ToString());
							}
							// Closing the row-depth element steps currentNode back to E(), pairing
							// with the k(...) call in WriteElement.
							bool atRow = base.v.n() == this.y.l().Length;
							if (atRow)
							{
								this.currentNode = this.currentNode.E();
							}
						}
						// Base end handling runs only after the node bookkeeping above.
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
		/// <summary>
		/// Non-final flush, so FlushNodes may defer writing.
		/// </summary>
		protected internal override void FlushPending()
		{
			this.FlushNodes(false);
		}
		protected internal virtual void FlushNodes(bool final)
		{
			// A non-final flush waits while the node has an E(), has no children (t() false) or
			// has fewer than minChildCount children; e.g. minChildCount 3 with 2 children defers.
			bool keep = !final && (this.currentNode.E() != null || !this.currentNode.t() || this.currentNode.x().B() < this.minChildCount);
			if (!keep)
			{
				// Every child node is written in order, then currentNode.k() is called.
				this.emittedCount = 0;
				bool hasChildren = this.currentNode.t();
				if (hasChildren)
				{
					ColumnCollection<FlattenNode> children = this.currentNode.x();
					for (int i = 0; i < children.B(); i++)
					{
						this.WriteNode(children.O(i));
					}
				}
				this.currentNode.k();
			}
		}
		/// <summary>
		/// Writes one node: y.n(node.q()) first, then node attributes, then each item via
		/// WriteChild, then the joined repeated-item buffers, then child nodes recursively; y.V()
		/// decides whether emittedCount grows, and y.r() plus the base flush finish the node.
		/// </summary>
		protected internal virtual void WriteNode(FlattenNode node)
		{
			this.y.n(node.q());
			TypedHashtable<string, int> kinds = node.v();
			// Counters and buffers are fresh per node, so "[i]" indices restart at 0 and joined
			// values never mix across nodes.
			TypedHashtable<string, int> counters = new TypedHashtable<string, int>();
			TypedHashtable<string, TextBuffer> buffers = new TypedHashtable<string, TextBuffer>();
			this.WriteAttributes(node.q(), node.f());
			for (int i = 0; i < node.H(); i++)
			{
				this.WriteChild(node.S(i), kinds, counters, buffers, 0);
			}
			// WriteItem only accumulates repeated values into buffers; each buffer is written once
			// here under its path, after all items.
			bool hasBuffers = buffers.CountEntries() > 0;
			if (hasBuffers)
			{
				IHolder holder = buffers.GetKeyCollection();
				while (holder.lj())
				{
					string key = (string)holder.lQ();
					this.WriteValue(key, buffers.Get(key).ToString());
				}
			}
			bool hasChildren = node.t();
			if (hasChildren)
			{
				ColumnCollection<FlattenNode> children = node.x();
				for (int j = 0; j < children.B(); j++)
				{
					this.WriteNode(children.O(j));
				}
			}
			// Checked after children, so a parent counts only if y.V() holds once its whole
			// subtree has been written.
			bool written = this.y.V();
			if (written)
			{
				this.emittedCount++;
			}
			this.y.r();
			base.FlushPending();
		}
		private void WriteChild(XmlElementInfo item, TypedHashtable<string, int> kinds, TypedHashtable<string, int> counters, TypedHashtable<string, TextBuffer> buffers, int depth)
		{
			this.WriteItem(item.a(), item, kinds, counters, buffers, depth);
		}
		/// <summary>
		/// Dispatches on the kind stored for item.a(), with -1 for paths that have none, comparing
		/// against FlattenNode.apx, apy and r.
		/// </summary>
		protected internal virtual void WriteItem(string path, XmlElementInfo item, TypedHashtable<string, int> kinds, TypedHashtable<string, int> counters, TypedHashtable<string, TextBuffer> buffers, int depth)
		{
			int kind = kinds.ContainsKey(item.a()) ? kinds.Get(item.a()) : -1;
			bool isPlain = kind == FlattenNode.apx;
			if (isPlain)
			{
				// A plain item whose path length equals y.l().Length is written with item.R() as
				// namespace; any other plain item is written by path only. Attributes follow in
				// both cases.
				bool isRow = this.y.w() && this.y.l().Length == path.Length;
				if (isRow)
				{
					this.WriteValueWithNamespace(path, item.R(), item.k());
				}
				else
				{
					this.WriteValue(path, item.k());
				}
				this.WriteAttributes(path, item);
			}
			else
			{
				// Object items are either expanded child by child at the same depth or written
				// whole with an emptyValues entry, depending on flattenArrays.
				bool isObject = kind == FlattenNode.apy;
				if (isObject)
				{
					bool flatten = this.flattenArrays;
					if (flatten)
					{
						this.WriteAttributes(path, item);
						bool isComposite = item.D();
						if (isComposite)
						{
							ColumnCollection<XmlElementInfo> children = item.n();
							foreach (XmlElementInfo child in children)
							{
								this.WriteItem(path + "/" + child.R(), child, kinds, counters, buffers, depth);
							}
						}
					}
					else
					{
						this.emptyValues.Replace(path, "");
						this.WriteValue(path, item.k());
					}
				}
				else
				{
					// Repeated items always add their item.k() to the per-path buffer, even when
					// the index limit below skips the "[i]" entry, so the joined value covers
					// every occurrence.
					bool isRepeated = kind == FlattenNode.r;
					if (isRepeated)
					{
						this.emptyValues.Replace(path, "");
						bool missing = !buffers.ContainsKey(path);
						if (missing)
						{
							buffers.Replace(path, new TextBuffer());
						}
						TextBuffer buffer = buffers.Get(path);
						bool separate = this.separateLines && buffer.n() > 0;
						if (separate)
						{
							buffer.lz("\r\n");
						}
						buffer.lz(item.k());
						// Indexed output needs a non-zero maxRepeatCount and depth below maxDepth.
						bool indexed = this.IsRepeatLimited() && depth < this.maxDepth;
						if (indexed)
						{
							int index = 0;
							// First occurrence of a path gets index 0, each later one the previous
							// plus one; e.g. the third "a/b" becomes "a/b[2]".
							bool first = !counters.ContainsKey(path);
							if (first)
							{
								counters.Replace(path, index);
							}
							else
							{
								index = counters.Get(path) + 1;
								counters.Replace(path, index);
							}
							// With maxRepeatCount 2, index 2 satisfies 2 >= 2 and is skipped; a
							// negative maxRepeatCount never skips.
							bool overLimit = this.maxRepeatCount >= 0 && index >= this.maxRepeatCount;
							if (!overLimit)
							{
								path = path + "[" + index + "]";
								bool isComposite = item.D();
								if (!isComposite)
								{
									// A non-composite item writes item.L().sV(0) under the indexed
									// path, then its attributes.
									this.WriteValue(path, item.L().sV(0));
									this.WriteAttributes(path, item);
								}
								else
								{
									// Composite items are written whole when flattenArrays is
									// false, else expanded into "path[i]/child" entries at depth +
									// 1.
									bool notFlattened = !this.flattenArrays;
									if (notFlattened)
									{
										this.emptyValues.Replace(path, "");
										this.WriteValue(path, item.k());
									}
									else
									{
										this.WriteAttributes(path, item);
										foreach (XmlElementInfo child in item.n())
										{
											this.WriteItem(path + "/" + child.R(), child, kinds, counters, buffers, depth + 1);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Reset, WriteText and WriteNodeData are empty overrides, so none of these reach the base
		/// implementation for this stream.
		/// </summary>
		protected internal override void Reset()
		{
		}
		protected internal override void WriteText(string text)
		{
		}
		protected internal override void WriteNodeData(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
		}
		protected internal virtual void OnValueWritten(string name, string value)
		{
		}
		/// <summary>
		/// All plain values pass through y.H; WriteValueWithNamespace uses y.j with the namespace
		/// as middle argument.
		/// </summary>
		protected internal virtual void WriteValue(string name, string value)
		{
			this.y.H(name, value);
		}
		protected internal virtual void WriteValueWithNamespace(string name, string namespaceUri, string value)
		{
			this.y.j(name, namespaceUri, value);
		}
		/// <summary>
		/// Writes nothing unless isEnabled and item.t() hold; names from item.H() and values from
		/// item.c() are paired by index as "path@name".
		/// </summary>
		protected internal void WriteAttributes(string path, XmlElementInfo item)
		{
			bool skip = !this.isEnabled || !item.t();
			if (!skip)
			{
				int count = item.H().MW();
				for (int i = 0; i < count; i++)
				{
					this.WriteValue(path + "@" + item.H().sV(i), item.c().sV(i));
				}
			}
		}
		/// <summary>
		/// Only exactly zero disables indexing; negative values mean no upper index limit.
		/// </summary>
		private bool IsRepeatLimited()
		{
			bool limited = this.maxRepeatCount != 0;
			return limited;
		}
	}
}
