/*
 * Extends XmlStreamFlatten2 so that element events can be grouped under aggregate paths and
 * written to Writer as joined text fragments. StartAggregate and AggregateObject configure the
 * run, and BeginObject seeds the set of keys still waiting for a value. On each element open,
 * MarkIfExcluded pushes matching aggregate paths onto elementStack and, in aggregate mode, calls
 * FlushStaleEntry and TrackElement. CloseElement moves finished stack entries and currentEntry
 * into pendingFragments. Each key's fragments are joined in insertion order and handed to Writer.M
 * by FlushFragments (from Close, FlushPending or a close at the Writer.C() path) or by
 * FlushStaleEntry. Exceptions are stored in LastError rather than thrown, and once it is set every
 * event handler returns at once.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class IndexedXmlStream : XmlStreamFlatten2
	{
		/// <summary>
		/// Set only by StartAggregate. When true, element opens also run FlushStaleEntry and
		/// TrackElement, and Initialize keeps the key-tracking state.
		/// </summary>
		private bool aggregateMode;
		private bool entryOption;

		/// <summary>
		/// True when AggregateObject produced a column set whose e() is above zero. It gates the
		/// element-stack matching in MarkIfExcluded and the flush in Close.
		/// </summary>
		private bool hasAggregates;

		private ColumnCollection aggregateColumns;
		/// <summary>
		/// Set when an aggregate path has '[' after its first character. Nothing in this class
		/// clears it again.
		/// </summary>
		protected internal bool HasIndexed;

		/// <summary>
		/// Set from an aggregate path such as "a[0]/b", where IndexOf("[0]") gives 1 and 1 &lt; 6 -
		/// 3. For "a/b[0]" the check 3 &lt; 3 fails, so that path does not set it.
		/// </summary>
		protected internal bool HasZeroIndex;

		/// <summary>
		/// Set when an aggregate path, with any '@' part removed, ends in ']'. It enables the
		/// bracketed lookups in MarkIfExcluded.
		/// </summary>
		protected internal bool HasArraySuffix;

		/// <summary>
		/// Aggregate paths that are open now; a path is pushed only if the stack does not already
		/// contain that name.
		/// </summary>
		private XmlElementStack elementStack = new XmlElementStack();


		/// <summary>
		/// Fragment texts per path, kept in arrival order, until FlushFragments or FlushStaleEntry
		/// writes them and removes them.
		/// </summary>
		private TypedHashtable<string, GrowList<string>> pendingFragments = new TypedHashtable<string, GrowList<string>>();

		/// <summary>
		/// Keys of ConvertedValues that have had no value yet. It is null when not tracking, once
		/// every key has been seen, or after TrackElement pushes an entry.
		/// </summary>
		private ColumnCollection pendingKeys;

		private bool trackingKeys;

		/// <summary>
		/// Maps each indexed path that was registered as an aggregate root to the Writer.C() value
		/// at that moment. WriteValue sends values of these paths to EmitValue.
		/// </summary>
		private TypedHashtable<string, string> aggregateRoots = new TypedHashtable<string, string>();
		/// <summary>
		/// The XmlStackEntry for the aggregate root element being read now. CloseElement folds it
		/// into pendingFragments.
		/// </summary>
		private XmlStackEntry currentEntry;

		/// <summary>
		/// attributeNames and attributeValues are parallel lists, where index i in one pairs with
		/// index i in the other. They hold the parser attributes of the last tracked element and
		/// are copied onto entries that TrackElement pushes later.
		/// </summary>
		private GrowList<string> attributeNames = new GrowList<string>();

		private GrowList<string> attributeValues = new GrowList<string>();
		/// <summary>
		/// Outside aggregate mode, key tracking is reset after the base initialization, so keys
		/// left over from an earlier object are not carried into the next one.
		/// </summary>
		public override void Initialize(RecordList<string> elements)
		{
			base.Initialize(elements);
			if (!aggregateMode)
			{
				trackingKeys = false;
				if (pendingKeys != null)
				{
					pendingKeys.Clear();
				}
				pendingKeys = null;
			}
		}

		public override void Close()
		{
			// Fragments still pending are written before base.Close runs.
			if (hasAggregates)
			{
				FlushFragments();
			}
			base.Close();
		}


		public override void StartAggregate(bool enabled)
		{
			aggregateMode = enabled;
		}

		/// <summary>
		/// When HasValues, every key of ConvertedValues is copied into pendingKeys with an empty
		/// value and tracking is switched on; otherwise tracking is off.
		/// </summary>
		public override void BeginObject(ColumnCollection columns)
		{
			base.BeginObject(columns);
			if (HasValues)
			{
				pendingKeys = new ColumnCollection(ConvertedValues.e());
				IValueSource keys = ConvertedValues.G();
				while (keys.YO())
				{
					pendingKeys.o((string)keys.Yi(), "");
				}
				trackingKeys = true;
			}
			else
			{
				trackingKeys = false;
			}
		}

		/// <summary>
		/// Scans each aggregate column path to set the HasIndexed, HasZeroIndex and HasArraySuffix
		/// flags and to fill ReplacementMap. The attribute part is kept apart so that it can be
		/// appended to both the key and the value of the map entry.
		/// </summary>
		public override void AggregateObject(ColumnCollection columns)
		{
			aggregateColumns = ConvertProperties(columns, PreserveNames, false);
			hasAggregates = aggregateColumns != null && aggregateColumns.e() > 0;
			if (hasAggregates)
			{
				IValueSource keys = aggregateColumns.G();
				while (keys.YO())
				{
					string path = (string)keys.Yi();
					string attribute = "";
					int at = path.IndexOf('@');
					// The split happens only when '@' comes after the first character. Path and
					// attribute parts come from StringUtil2.U and StringUtil2.d at that index.
					if (at > 0)
					{
						attribute = StringUtil2.d(path, at);
						path = StringUtil2.U(path, 0, at);
					}
					if (!HasArraySuffix && path.EndsWith("]"))
					{
						HasArraySuffix = true;
					}
					if (path.IndexOf('[') > 0)
					{
						HasIndexed = true;
						if (path.IndexOf("[0]") < path.Length - 3)
						{
							HasZeroIndex = true;
							string stripped = StringUtil.os(path, "[0]", "");
							// A trailing "[0]" is cut from the mapped value, so "a[0]/b[0]" maps
							// to "a[0]/b" plus the attribute.
							if (path.EndsWith("[0]"))
							{
								path = StringUtil2.U(path, 0, path.Length - 3);
							}
							ReplacementMap.Put(stripped + attribute, path + attribute);
						}
					}
				}
			}
		}

		/// <summary>
		/// Element-open handler. The index path is read before base.MarkIfExcluded runs, and
		/// TrackElement is given that earlier value.
		/// </summary>
		public override void MarkIfExcluded(string uri, string name, string qName, bool flag)
		{
			if (LastError != null)
			{
				return;
			}
			string indexPath = CurrentIndexPath.ToString();
			try
			{
				// An older currentEntry is flushed before the base handler runs, because the new
				// element's path is compared against that entry's name.
				if (aggregateMode)
				{
					FlushStaleEntry(uri, name, qName, flag);
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
				return;
			}
			base.MarkIfExcluded(uri, name, qName, flag);
			// Stack matching and tracking happen only while Writer.K() is true.
			if (!Writer.K())
			{
				return;
			}
			try
			{
				if (hasAggregates)
				{
					string path = CurrentPath.ToString();
					if (aggregateColumns.ContainsKey(path))
					{
						if (elementStack.IsEmpty() || !elementStack.ContainsName(path))
						{
							elementStack.Push(path);
						}
					}
					if (HasIndexed)
					{
						string indexed = CurrentIndexPath.ToString();
						// The index path is passed through ReplacementMap first, so that it can
						// match an aggregate column stored in its mapped form.
						if (HasZeroIndex && ReplacementMap.ContainsKey(indexed))
						{
							indexed = ReplacementMap.GetItem(indexed);
						}
						if (aggregateColumns.ContainsKey(indexed))
						{
							if (elementStack.IsEmpty() || !elementStack.ContainsName(indexed))
							{
								elementStack.Push(indexed);
							}
						}
						if (HasArraySuffix)
						{
							// With indexed "a/b" and PathNames.C(PathNames.X() - 2) returning 3,
							// the candidate is "a/b[3]".
							string bracketed = indexed + "[" + base.PathNames.C(base.PathNames.X() - 2) + "]";
							if (aggregateColumns.ContainsKey(bracketed))
							{
								if (elementStack.IsEmpty() || !elementStack.ContainsName(bracketed))
								{
									elementStack.Push(bracketed);
								}
							}
						}
					}
					if (!elementStack.IsEmpty())
					{
						// Every open stack entry takes this element's name and, with DeferEmit,
						// all of its parser attributes.
						elementStack.SetAllNames(name);
						if (DeferEmit)
						{
							int count = base.Parser.e();
							for (int index = 0; index < count; index++)
							{
								elementStack.AddAttributeToAll(base.Parser.n(index), base.Parser.v(index));
							}
						}
					}
				}
				if (aggregateMode)
				{
					TrackElement(indexPath, uri, name, qName, flag);
				}
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		/// <summary>
		/// Element-close handler. The closing element's text is added to every open stack entry.
		/// Entries are then popped from the top while IsTopFlagged holds, and each popped entry
		/// becomes a fragment under its own name.
		/// </summary>
		public override void CloseElement(string uri, string name, string qName, bool flag)
		{
			if (LastError != null)
			{
				return;
			}
			try
			{
				if (!elementStack.IsEmpty())
				{
					elementStack.AddTextToAll(CurrentText.ToString());
					elementStack.ResetAllFlags();
					while (elementStack.IsTopFlagged())
					{
						AddFragment(elementStack.GetTopName(), elementStack.GetTopText());
						elementStack.Pop();
					}
				}
				// The current entry's text is appended to an existing list for its name, or starts
				// a new list when that name is an aggregate root; in any other case it is not
				// stored.
				if (currentEntry != null)
				{
					currentEntry.SetText(CurrentText.ToString());
					currentEntry.PopElement();
					if (pendingFragments.ContainsKey(currentEntry.GetName()))
					{
						pendingFragments.GetItem(currentEntry.GetName()).Add(currentEntry.ToString());
					}
					else if (aggregateRoots.ContainsKey(currentEntry.GetName()))
					{
						GrowList<string> fragments = new GrowList<string>();
						fragments.Add(currentEntry.ToString());
						pendingFragments.Put(currentEntry.GetName(), fragments);
					}
				}
				// Closing the element whose path equals Writer.C() writes every pending fragment,
				// and this happens before base.CloseElement runs.
				if (Writer.K() && pendingFragments.GetCount() > 0 && CurrentPath.ToString().Equals(Writer.C()))
				{
					FlushFragments();
				}
				base.CloseElement(uri, name, qName, flag);
			}
			catch (System.Exception ex)
			{
				LastError = ex;
			}
		}

		protected internal override void FlushPending()
		{
			// Pending fragments go out only while Writer.K() is true, and always before the base
			// flush.
			if (Writer.K() && pendingFragments.GetCount() > 0)
			{
				FlushFragments();
			}
			base.FlushPending();
		}

		protected internal override void WriteValue(string value)
		{
			// The key is marked as seen before the value is routed, so pendingKeys shrinks even
			// when the value goes to EmitValue.
			MarkValueSeen();
			if (trackingKeys)
			{
				string indexed = CurrentIndexPath.ToString();
				if (ReplacementMap.ContainsKey(indexed))
				{
					indexed = ReplacementMap.GetItem(indexed);
				}
				// Values under an aggregate root go to EmitValue(value, true) and skip
				// base.WriteValue.
				if (aggregateRoots.ContainsKey(indexed))
				{
					base.EmitValue(value, true);
					return;
				}
			}
			base.WriteValue(value);
		}

		/// <summary>
		/// Adds a fragment to the list of its path, starting the list for a path not seen yet.
		/// </summary>
		private void AddFragment(string name, string text)
		{
			if (pendingFragments.ContainsKey(name))
			{
				pendingFragments.GetItem(name).Add(text);
			}
			else
			{
				GrowList<string> fragments = new GrowList<string>();
				fragments.Add(text);
				pendingFragments.Put(name, fragments);
			}
		}

		/// <summary>
		/// For each key, the fragments are joined in insertion order through Ym and written with
		/// Writer.M, using ConvertedValues.W(key) as the second argument. The table is cleared only
		/// after every key has been written.
		/// </summary>
		private void FlushFragments()
		{
			IValueSource keys = pendingFragments.GetKeyList();
			while (keys.YO())
			{
				string key = (string)keys.Yi();
				GrowList<string> fragments = pendingFragments.GetItem(key);
				SqlTextBuilder text = new SqlTextBuilder();
				foreach (string fragment in fragments)
				{
					text.Ym(fragment);
				}
				Writer.M(key, (string)ConvertedValues.W(key), text.ToString());
			}
			pendingFragments.Clear();
		}


		/// <summary>
		/// Removes the current plain, bracketed and indexed paths from pendingKeys. When
		/// pendingKeys.e() reaches 0, the set is dropped and tracking stops.
		/// </summary>
		private void MarkValueSeen()
		{
			if (!trackingKeys || pendingKeys == null)
			{
				return;
			}
			string path = CurrentPath.ToString();
			if (pendingKeys.ContainsKey(path))
			{
				pendingKeys.Remove(path);
			}
			string indexed = CurrentIndexPath.ToString();
			if (HasStrippedIndex && ReplacementMap.ContainsKey(indexed))
			{
				indexed = ReplacementMap.GetItem(indexed);
			}
			if (HasBracketPaths)
			{
				string bracketed = indexed + "[" + base.PathNames.C() + "]";
				if (pendingKeys.ContainsKey(bracketed))
				{
					pendingKeys.Remove(bracketed);
				}
			}
			if (HasIndexedPaths && pendingKeys.ContainsKey(indexed))
			{
				pendingKeys.Remove(indexed);
			}
			if (pendingKeys.e() == 0)
			{
				pendingKeys = null;
				trackingKeys = false;
			}
		}

		/// <summary>
		/// Writes currentEntry's fragments early when the element now opening is not that entry.
		/// With index path "a/b", PathNames.C() at 2 and name "c", the compared path is "a/b[2]/c";
		/// when C() is 0 it is "a/b/c".
		/// </summary>
		private void FlushStaleEntry(string uri, string name, string qName, bool flag)
		{
			if (!trackingKeys)
			{
				return;
			}
			if (aggregateRoots.GetCount() <= 0 || currentEntry == null || !pendingFragments.ContainsKey(currentEntry.GetName()))
			{
				return;
			}
			string path;
			if (CurrentIndexPath.U() > 0)
			{
				path = CurrentIndexPath.ToString() + (base.PathNames.C() > 0 ? "[" + base.PathNames.C() + "]" : "") + "/" + name;
			}
			else
			{
				path = CurrentPath.ToString() + "/" + name;
			}
			if (!currentEntry.GetName().Equals(path) && pendingFragments.ContainsKey(currentEntry.GetName()))
			{
				GrowList<string> fragments = pendingFragments.GetItem(currentEntry.GetName());
				SqlTextBuilder text = new SqlTextBuilder();
				foreach (string fragment in fragments)
				{
					text.Ym(fragment);
				}
				Writer.M(currentEntry.GetName(), (string)ConvertedValues.W(currentEntry.GetName()), text.ToString());
				pendingFragments.Remove(currentEntry.GetName());
				currentEntry.ClearElement();
				currentEntry = null;
			}
		}


		/// <summary>
		/// Called on element open in aggregate mode while keys are tracked. It tries up to three
		/// candidate paths (CurrentElement, the mapped index path and its bracketed form) for the
		/// stack. Each candidate it pushes takes its name from StringUtil2.d of CurrentElement past
		/// the last '/', and the saved attributes of the previous element. A push drops pendingKeys
		/// and resets currentEntry.
		/// </summary>
		private void TrackElement(string indexPath, string uri, string name, string qName, bool flag)
		{
			if (!trackingKeys)
			{
				return;
			}
			bool pushed = false;
			// Candidates are considered only when CurrentElement is longer than Writer.C().
			if (CurrentElement.Length > Writer.C().Length)
			{
				if (SeenPaths.ContainsKey(CurrentElement))
				{
					if (ConvertedValues.ContainsKey(CurrentElement))
					{
						if (elementStack.IsEmpty() || !elementStack.ContainsName(CurrentElement))
						{
							elementStack.Push(CurrentElement);
							elementStack.SetNameAt(StringUtil2.d(CurrentElement, CurrentElement.LastIndexOf('/') + 1), elementStack.GetCount() - 1);
							for (int index = 0; index < attributeNames.I(); index++)
							{
								elementStack.AddAttributeAt(attributeNames.W(index), attributeValues.W(index), elementStack.GetCount() - 1);
							}
							pendingKeys = null;
							pushed = true;
						}
					}
					if (HasIndexedPaths)
					{
						if (HasStrippedIndex && ReplacementMap.ContainsKey(indexPath))
						{
							indexPath = ReplacementMap.GetItem(indexPath);
						}
						if (ConvertedValues.ContainsKey(indexPath))
						{
							if (elementStack.IsEmpty() || !elementStack.ContainsName(indexPath))
							{
								elementStack.Push(indexPath);
								elementStack.SetNameAt(StringUtil2.d(CurrentElement, CurrentElement.LastIndexOf('/') + 1), elementStack.GetCount() - 1);
								for (int index = 0; index < attributeNames.I(); index++)
								{
									elementStack.AddAttributeAt(attributeNames.W(index), attributeValues.W(index), elementStack.GetCount() - 1);
								}
								pendingKeys = null;
								pushed = true;
							}
						}
						if (HasBracketPaths)
						{
							string bracketed = indexPath + "[" + base.PathNames.C(base.PathNames.X() - 2) + "]";
							if (ConvertedValues.ContainsKey(bracketed))
							{
								if (elementStack.IsEmpty() || !elementStack.ContainsName(bracketed))
								{
									elementStack.Push(bracketed);
									elementStack.SetNameAt(StringUtil2.d(CurrentElement, CurrentElement.LastIndexOf('/') + 1), elementStack.GetCount() - 1);
									for (int index = 0; index < attributeNames.I(); index++)
									{
										elementStack.AddAttributeAt(attributeNames.W(index), attributeValues.W(index), elementStack.GetCount() - 1);
									}
									pendingKeys = null;
									pushed = true;
								}
							}
						}
					}
				}
				// The saved attributes are replaced only after the pushes above, so pushed entries
				// get the attributes saved on the previous call.
				if (DeferEmit)
				{
					attributeNames.Clear();
					attributeValues.Clear();
					int count = base.Parser.e();
					for (int index = 0; index < count; index++)
					{
						attributeNames.Add(base.Parser.n(index));
						attributeValues.Add(base.Parser.v(index));
					}
				}
				if (pushed && currentEntry != null)
				{
					currentEntry.ResetTree();
					currentEntry = null;
				}
			}
			// When nothing was pushed, the mapped index path can start a new currentEntry. It is
			// registered as an aggregate root (stored with Writer.C(), then Writer.AH is called)
			// only when PathNames.C() is above 0 and the path is not yet a root, and any older
			// currentEntry is saved as a fragment first.
			if (!pushed)
			{
				string indexed = CurrentIndexPath.ToString();
				if (ReplacementMap.ContainsKey(indexed))
				{
					indexed = ReplacementMap.GetItem(indexed);
				}
				if (ConvertedValues.ContainsKey(indexed) && !SeenPaths.ContainsKey(CurrentPath.ToString()))
				{
					if (base.PathNames.C() > 0 && !aggregateRoots.ContainsKey(indexed))
					{
						aggregateRoots.Put(indexed, Writer.C());
						Writer.AH(indexed);
						if (currentEntry != null)
						{
							AddFragment(currentEntry.GetName(), currentEntry.ToString());
							currentEntry.ResetTree();
						}
						pendingKeys = null;
					}
					currentEntry = new XmlStackEntry(indexed, entryOption);
					currentEntry.AddChildElement(name);
					if (DeferEmit)
					{
						attributeNames.Clear();
						attributeValues.Clear();
						int count = base.Parser.e();
						for (int index = 0; index < count; index++)
						{
							currentEntry.SetAttribute(base.Parser.n(index), base.Parser.v(index));
							attributeNames.Add(base.Parser.n(index));
							attributeValues.Add(base.Parser.v(index));
						}
					}
				}
				else if (ConvertedValues.ContainsKey(CurrentPath.ToString()))
				{
					if (DeferEmit)
					{
						attributeNames.Clear();
						attributeValues.Clear();
						int count = base.Parser.e();
						for (int index = 0; index < count; index++)
						{
							attributeNames.Add(base.Parser.n(index));
							attributeValues.Add(base.Parser.v(index));
						}
					}
				}
			}
			if (!elementStack.IsEmpty())
			{
				elementStack.SetAllNames(name);
				if (DeferEmit)
				{
					int count = base.Parser.e();
					for (int index = 0; index < count; index++)
					{
						elementStack.AddAttributeToAll(base.Parser.n(index), base.Parser.v(index));
					}
				}
			}
		}
		internal IndexedXmlStream()
			: base()
		{
		}
	}
}
