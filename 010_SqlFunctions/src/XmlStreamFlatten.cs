/*
 * Flattens parsed XML into path and value pairs for Writer. It first builds a PathTreeNode tree
 * while elements open and close, then walks it at commit time. Element events add child nodes at
 * the record level (paths as long as Writer.C()) and paths and values below it. CommitElements
 * runs from FlushPending when enough records have gathered, or when Close forces it. ProcessNode
 * writes each record between Writer.Ak and Writer.P, and ProcessRecordTree decides per path
 * whether to write one value, join repeated values or number their occurrences. The per-element
 * write hooks of the base class are empty overrides here.
 */
using System;

namespace SqlFunctions
{
	internal class XmlStreamFlatten : XmlStream
	{
		protected internal int MaxOccurrences;
		private int maxDepth;

		protected internal bool Aggregate;

		protected internal int MinItemCount;

		protected internal bool TrackPrefixes;
		private bool separateValues;

		protected internal PathTreeNode CurrentNode;


		private TypedHashtable<string, string> repeatedPaths;

		private bool allowOmit;

		private TypedHashtable<string, string> pathMap;

		protected internal int ProcessedCount;
		public override void Close()
		{
			// With HasRootOnly and Writer.K(), the walk starts one node up so that the synthetic
			// root added in MarkIfExcluded is committed too.
			if (HasRootOnly && Writer.K() && CurrentNode.GetParent() != null)
			{
				CurrentNode = CurrentNode.GetParent();
			}
			CommitElements(true);
			CurrentNode.Clear();
			base.Close();
		}

		public override TypedHashtable<string, string> FlattenToDictionary()
		{
			TypedHashtable<string, string> values = Writer.I();
			return values;
		}

		public override TypedHashtable<string, string> GetFlatValues()
		{
			TypedHashtable<string, string> values = repeatedPaths;
			return values;
		}

		public override TypedHashtable<string, string> GetFlatMap()
		{
			TypedHashtable<string, string> values = pathMap;
			return values;
		}

		public override void BeginObject(ColumnCollection columns)
		{
			throw new LogException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
		}

		public override void MarkIfExcluded(string uri, string name, string qName, bool flag)
		{
			if (LastError != null)
			{
				return;
			}
			// In root-only mode, an element at path length zero gets a "/" child node before any
			// other handling.
			if (HasRootOnly && !Writer.K() && base.CurrentPath.U() == 0)
			{
				CurrentNode = CurrentNode.AddChild("/", "");
			}
			string path = null;
			string mapped = null;
			// The parent path is captured before the base call. If "a" has no entry, the mapped
			// parent is "a", so ElementName "x" with name "p:x" records "a/x" mapped to "a/p:x".
			if (TrackPrefixes)
			{
				path = base.CurrentPath.ToString();
				mapped = pathMap.ContainsKey(path) ? pathMap.GetItem(path) : path;
			}
			base.MarkIfExcluded(uri, name, qName, flag);
			if (TrackPrefixes)
			{
				pathMap.Put(path + "/" + ElementName, mapped + "/" + name);
			}
			if (!Writer.K())
			{
				return;
			}
			try
			{
				// A path whose length equals Writer.C() opens a new record child. A deeper path is
				// added to the current node unless flag is set and StringUtil.Xh(SavedPath) is
				// false.
				if (base.CurrentPath.U() == Writer.C().Length)
				{
					CurrentNode = CurrentNode.AddChild(base.CurrentPath.ToString(), ElementName);
				}
				else if (!flag || StringUtil.Xh(SavedPath))
				{
					CurrentNode.AddPath(base.CurrentPath.ToString(), ElementName);
				}
				if (DeferEmit)
				{
					int count = Parser.e();
					for (int index = 0; index < count; index++)
					{
						CurrentNode.AddValueToPath(Parser.n(index), Parser.v(index));
					}
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		public override void CloseElement(string uri, string name, string qName, bool flag)
		{
			if (LastError != null)
			{
				return;
			}
			try
			{
				if (Writer.K())
				{
					if (CurrentText.U() > 0 && base.CurrentPath.U() == Writer.C().Length)
					{
						// A record-level element with text is also added as a path. A name with
						// ':' after its first character is passed through StringUtil2.d past the
						// colon.
						CurrentNode.AddPath(base.CurrentPath.ToString(), name.IndexOf(':') > 0 ? StringUtil2.d(name, name.IndexOf(':') + 1) : name);
					}
					if (!flag || StringUtil.Xh(SavedPath))
					{
						// The value is stored as null when allowOmit and OmitValue are both true.
						CurrentNode.AppendValue(base.CurrentPath.ToString(), allowOmit && OmitValue ? null : CurrentText.ToString());
					}
					// Steps back to the parent, pairing with the AddChild made when this record
					// element opened.
					if (base.CurrentPath.U() == Writer.C().Length)
					{
						CurrentNode = CurrentNode.GetParent();
					}
				}
				base.CloseElement(uri, name, qName, flag);
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		/// <summary>
		/// Runs a commit that is not forced, so it writes only when CommitElements' own size check
		/// passes.
		/// </summary>
		protected internal override void FlushPending()
		{
			CommitElements(false);
		}

		protected internal virtual void CommitElements(bool force)
		{
			// An unforced commit needs CurrentNode to be the root with at least MinItemCount
			// children, as counted by I().
			if (force || (CurrentNode.GetParent() == null && CurrentNode.HasChildren() && CurrentNode.GetChildren().I() >= this.MinItemCount))
			{
				ProcessedCount = 0;
				if (CurrentNode.HasChildren())
				{
					GrowList<PathTreeNode> children = CurrentNode.GetChildren();
					for (int index = 0; index < children.I(); index++)
					{
						ProcessNode(children.W(index));
					}
				}
				// The tree is reset after the walk, so each commit writes only the records
				// gathered since the previous one.
				CurrentNode.Reset();
			}
		}

		/// <summary>
		/// Writes one record and then its child records depth-first. Counters and joined texts
		/// start fresh for each node, so occurrence numbers restart at 0 in every record. It ends
		/// with base.FlushPending rather than this class's override, which would start a new
		/// CommitElements.
		/// </summary>
		protected internal virtual void ProcessNode(PathTreeNode node)
		{
			Writer.Ak(node.GetName());
			TypedHashtable<string, int> states = node.GetIndexMap();
			TypedHashtable<string, int> counters = new TypedHashtable<string, int>();
			TypedHashtable<string, SqlTextBuilder> texts = new TypedHashtable<string, SqlTextBuilder>();
			WriteNodeAttributes(node.GetName(), node.GetPathNode());
			for (int index = 0; index < node.GetPathCount(); index++)
			{
				ProcessPathNode(node.GetPathNodeAt(index), states, counters, texts, 0);
			}
			// Joined texts for repeated paths are written under their unnumbered path after all
			// path nodes have been processed.
			if (texts.GetCount() > 0)
			{
				IValueSource keys = texts.GetKeyList();
				while (keys.YO())
				{
					string key = (string)keys.Yi();
					this.AddValue(key, texts.GetItem(key).ToString());
				}
			}
			if (node.HasChildren())
			{
				GrowList<PathTreeNode> children = node.GetChildren();
				for (int index = 0; index < children.I(); index++)
				{
					ProcessNode(children.W(index));
				}
			}
			if (Writer.q())
			{
				ProcessedCount++;
			}
			Writer.P();
			base.FlushPending();
		}

		private void ProcessPathNode(PathNode node, TypedHashtable<string, int> states, TypedHashtable<string, int> counters, TypedHashtable<string, SqlTextBuilder> texts, int depth)
		{
			ProcessRecordTree(node.GetName(), node, states, counters, texts, depth);
		}

		/// <summary>
		/// Selects the output for one path from the node's state; a name missing from states gives
		/// -1.
		/// </summary>
		protected internal virtual void ProcessRecordTree(string path, PathNode node, TypedHashtable<string, int> states, TypedHashtable<string, int> counters, TypedHashtable<string, SqlTextBuilder> texts, int depth)
		{
			int state = states.ContainsKey(node.GetName()) ? states.GetItem(node.GetName()) : -1;
			if (state == PathTreeNode.StateNone)
			{
				// At record level, where the path is as long as Writer.C(), the node's value goes
				// out as a name through AddNamedValue.
				if (Writer.K() && Writer.C().Length == path.Length)
				{
					AddNamedValue(path, node.GetValue(), node.GetCurrentValue());
				}
				else
				{
					this.AddValue(path, node.GetCurrentValue());
				}
				WriteNodeAttributes(path, node);
			}
			else if (state == PathTreeNode.StateRepeated)
			{
				// With Aggregate, a repeated node writes no value of its own and recurses into its
				// children at the same depth.
				if (Aggregate)
				{
					WriteNodeAttributes(path, node);
					if (node.HasChildren())
					{
						foreach (PathNode child in node.GetChildren())
						{
							ProcessRecordTree(path + "/" + child.GetValue(), child, states, counters, texts, depth);
						}
					}
				}
				else
				{
					repeatedPaths.Put(path, "");
					this.AddValue(path, node.GetCurrentValue());
				}
			}
			else if (state == PathTreeNode.StateNew)
			{
				// Each value of a new or repeating path is appended to one text per path, with
				// "\r\n" between values when separateValues is set.
				repeatedPaths.Put(path, "");
				if (!texts.ContainsKey(path))
				{
					texts.Put(path, new SqlTextBuilder());
				}
				SqlTextBuilder text = texts.GetItem(path);
				if (separateValues && text.U() > 0)
				{
					text.Ym("\r\n");
				}
				text.Ym(node.GetCurrentValue());
				// Numbering happens only when MaxOccurrences is not 0 and depth is below maxDepth.
				if (this.IsRepeatLimited() && depth < maxDepth)
				{
					int occurrence = 0;
					if (!counters.ContainsKey(path))
					{
						counters.Put(path, occurrence);
					}
					else
					{
						occurrence = counters.GetItem(path) + 1;
						counters.Put(path, occurrence);
					}
					// With MaxOccurrences 2, occurrences 0 and 1 become "p[0]" and "p[1]", and the
					// third is not written under a numbered path; a negative limit numbers every
					// occurrence.
					if (MaxOccurrences < 0 || occurrence < MaxOccurrences)
					{
						path = path + "[" + occurrence + "]";
						if (!node.HasChildren())
						{
							// A numbered leaf writes the first of its values rather than the
							// current one.
							this.AddValue(path, node.GetValues().GetAt(0));
							WriteNodeAttributes(path, node);
						}
						else if (!Aggregate)
						{
							repeatedPaths.Put(path, "");
							this.AddValue(path, node.GetCurrentValue());
						}
						else
						{
							WriteNodeAttributes(path, node);
							foreach (PathNode child in node.GetChildren())
							{
								ProcessRecordTree(path + "/" + child.GetValue(), child, states, counters, texts, depth + 1);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// WriteAttributes, WriteValue, EmitKeyValue and WriteRawValue do nothing here, so values
		/// reach Writer only through AddValue and AddNamedValue during the commit walk.
		/// </summary>
		protected internal override void WriteAttributes()
		{
		}

		protected internal override void WriteValue(string value)
		{
		}

		protected internal override void EmitKeyValue(string path, string key, string value, bool flag)
		{
		}

		protected internal virtual void WriteRawValue(string path, string value)
		{
		}

		protected internal virtual void AddValue(string path, string value)
		{
			Writer.y(path, value);
		}

		protected internal virtual void AddNamedValue(string path, string name, string value)
		{
			Writer.M(path, name, value);
		}

		/// <summary>
		/// Attributes are written only with DeferEmit. For example, path "a/b" with attribute "id"
		/// is written under "a/b@id".
		/// </summary>
		protected internal void WriteNodeAttributes(string path, PathNode node)
		{
			if (DeferEmit && node.HasAttributes())
			{
				int count = node.GetAttributeNames().CountItems();
				for (int index = 0; index < count; index++)
				{
					this.AddValue(path + "@" + node.GetAttributeNames().GetAt(index), node.GetAttributeValues().GetAt(index));
				}
			}
		}

		/// <summary>
		/// True for any MaxOccurrences other than 0, negative values included.
		/// </summary>
		private bool IsRepeatLimited()
		{
			bool limited = MaxOccurrences != 0;
			return limited;
		}

		internal XmlStreamFlatten()
			: base()
		{
		}
	}
}
