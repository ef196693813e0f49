/*
 * Holds one item's named attributes in one of two interchangeable backends, a VectorStorage or a
 * ColumnSpec3, chosen by useVectorStorage. Nearly every public method branches on that flag and
 * forwards to the active backend, and the index-only or hash-only members throw LogException on
 * the wrong kind. Items can hold child items in a StringSet. FindValues, FindAttrValue and
 * CollectMatches fall back to or walk those children, guarded by a shared resolving flag so that a
 * cycle back to an item already on the call path yields nothing. In vector mode, names are parsed
 * with TextUtil2.md before indexed reads, and a separate string property collection is kept beside
 * the attributes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
namespace SqlFunctions
{
	internal class AttributeItem
	{
		public AttributeItem() : this("anonymous", false, true)
		{
		}
		public AttributeItem(string name) : this(name, false, true)
		{
		}
		/// <summary>
		/// Selects the backend for every branching method; only the constructors, Assign and
		/// SwitchStorage change it. The unselected storage field may be null or left over from
		/// earlier, so code must read the storage that matches this flag.
		/// </summary>
		private bool useVectorStorage = true;
		private VectorStorage vectorStorage = null;
		private ColumnSpec3 columnStorage = null;
		/// <summary>
		/// Re-entry guard shared by FindValues, FindAttrValue and CollectMatches: while any of them
		/// runs on this item, a nested call of any of the three on the same item returns null or
		/// adds nothing. It is set only for the duration of the call, so it breaks cycles in the
		/// child graph but does not stop an item being visited once per separate branch.
		/// </summary>
		private bool resolving = false;
		/// <summary>
		/// Child items are stored as objects and cast back to AttributeItem on lookup; the set is
		/// created lazily, so null means no children.
		/// </summary>
		private StringSet children = null;
		public string Name = null;
		/// <summary>
		/// String properties kept apart from the attributes and created lazily; keys are stored in
		/// the form TextUtil2.GO returns for the given name.
		/// </summary>
		private ColumnCollection properties = null;
		/// <summary>
		/// flag is handed to the new backend's constructor and later read back by HasAttributes;
		/// vector chooses which of the two backends is created.
		/// </summary>
		public AttributeItem(string name, bool flag, bool vector)
		{
			this.Name = name;
			useVectorStorage = vector;
			if (vector)
			{
				vectorStorage = new VectorStorage(flag);
			}
			else
			{
				this.columnStorage = new ColumnSpec3(flag);
			}
		}
		public AttributeItem(string name, VectorStorage storage)
		{
			this.Name = name;
			useVectorStorage = true;
			vectorStorage = storage;
		}
		public AttributeItem(string name, ColumnSpec3 storage)
		{
			this.Name = name;
			useVectorStorage = false;
			this.columnStorage = storage;
		}
		/// <summary>
		/// Builds a separate item: the storage comes from the backend's static copy helper, the
		/// copy gets its own StringSet filled from the source's children when withChildren is set,
		/// every property is re-added, and the value list is applied last.
		/// </summary>
		public static AttributeItem Clone(AttributeItem source, bool withChildren)
		{
			AttributeItem copy;
			if (source.IsVectorBased())
			{
				copy = new AttributeItem(source.Name, VectorStorage.C(source.vectorStorage));
			}
			else
			{
				copy = new AttributeItem(source.Name, ColumnSpec3.h(source.columnStorage));
			}
			if (withChildren && source.children != null)
			{
				copy.children = new StringSet();
				copy.children.F((System.Collections.ICollection)source.children);
			}
			if (source.properties != null)
			{
				IValueSource keys = TextUtil2.Gr(source.properties);
				while (keys.YO())
				{
					string key = (string)keys.Yi();
					// Going through SetProperty means the copy applies the same name and value
					// checks as any other insertion.
					copy.SetProperty(key, (string)source.properties.W(key));
				}
			}
			copy.ReplaceValues(source.GetValueList());
			return copy;
		}
		/// <summary>
		/// Unlike Clone, this copies no properties. With shareChildren, the copy and the source
		/// hold one StringSet instance, so AddChild or ClearChildren on either affects both;
		/// without it, the copy has no children.
		/// </summary>
		public static AttributeItem CloneWithStorage(AttributeItem source, bool shareChildren)
		{
			string name = source.Name;
			AttributeItem copy;
			if (source.IsVectorBased())
			{
				VectorStorage storage = new VectorStorage(source.HasAttributes());
				try
				{
					// A LogException while loading the source's attribute hash is swallowed, so
					// the copy is still created and still receives the value list.
					storage.S(source.GetAttributeHash());
				}
				catch (LogException)
				{
				}
				copy = new AttributeItem(name, storage);
				copy.ReplaceValues(source.GetValueList());
			}
			else
			{
				// The column path takes only ColumnSpec3.C's result and, unlike the vector path,
				// does not call ReplaceValues.
				copy = new AttributeItem(name, ColumnSpec3.C(source.columnStorage));
			}
			if (shareChildren)
			{
				copy.children = source.children;
			}
			return copy;
		}
		/// <summary>
		/// Overwrites this item in place, following CloneWithStorage but calling ReplaceValues on
		/// both paths. Properties are left untouched, and children are replaced only when
		/// shareChildren is set, in which case both items share one set.
		/// </summary>
		public void Assign(AttributeItem source, bool shareChildren)
		{
			this.Name = source.Name;
			if (source.IsVectorBased())
			{
				VectorStorage storage = new VectorStorage(source.HasAttributes());
				try
				{
					storage.S(source.GetAttributeHash());
				}
				catch (LogException)
				{
				}
				useVectorStorage = true;
				vectorStorage = storage;
			}
			else
			{
				// Switching to column mode here does not clear vectorStorage; useVectorStorage
				// alone decides which backend is consulted.
				useVectorStorage = false;
				this.columnStorage = ColumnSpec3.C(source.columnStorage);
			}
			if (shareChildren)
			{
				children = source.children;
			}
			ReplaceValues(source.GetValueList());
		}
		/// <summary>
		/// Produces a new item with the same storage kind and flag, holding only the attributes
		/// whose names MatchValues returns for pattern. Values may be found in children when
		/// includeChildren is set, but they are written into the copy's own storage, and the copy
		/// gets no children. Vector mode copies whole value lists; column mode copies what ReadAttr
		/// returns for each name.
		/// </summary>
		public virtual AttributeItem CloneSelected(string pattern, bool includeChildren)
		{
			bool flag;
			if (useVectorStorage)
			{
				flag = vectorStorage.h();
			}
			else
			{
				flag = this.columnStorage.K();
			}
			AttributeItem result = new AttributeItem(this.Name, flag, useVectorStorage);
			ValueList names = this.MatchValues(pattern, includeChildren);
			for (int index = 0; index < names.T(); index++)
			{
				string attrName = (string)names.J(index);
				if (useVectorStorage)
				{
					result.PutAttrValues(attrName, new ValueList((System.Collections.ICollection)this.FindValues(attrName, includeChildren)));
				}
				else
				{
					result.SetAttr(attrName, this.ReadAttr(attrName, includeChildren));
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the backend's flag, the same value the constructors take as flag and that
		/// TextUtil2.md receives when names are parsed.
		/// </summary>
		public bool HasAttributes()
		{
			if (useVectorStorage)
			{
				return vectorStorage.h();
			}
			return this.columnStorage.K();
		}
		public void SetFlag(bool flag)
		{
			if (useVectorStorage)
			{
				vectorStorage.G(flag);
			}
			else
			{
				this.columnStorage.x(flag);
			}
		}
		/// <summary>
		/// Duplicates, as judged by StringSet.Contains, are ignored. The check is skipped only when
		/// the set is first created, because it is then empty.
		/// </summary>
		public virtual void AddChild(AttributeItem child)
		{
			if (children == null)
			{
				children = new StringSet();
			}
			else if (children.Contains((object)child))
			{
				return;
			}
			children.Add((object)child);
		}
		/// <summary>
		/// Creates the set on demand, so callers always get a live, non-null set they can add to
		/// directly.
		/// </summary>
		public virtual StringSet GetChildren()
		{
			if (children == null)
			{
				children = new StringSet();
			}
			return children;
		}
		/// <summary>
		/// Adopts the given set as it is, null included, so the caller and this item share it.
		/// </summary>
		public virtual void SetChildren(StringSet items)
		{
			children = items;
		}
		public virtual void ClearChildren()
		{
			if (children != null)
			{
				children.Clear();
			}
		}
		public virtual void AppendAttr(string name, string value)
		{
			if (useVectorStorage)
			{
				vectorStorage.K(name, value);
			}
			else
			{
				this.columnStorage.a(name, value);
			}
		}
		/// <summary>
		/// A null, "*" or "*:*" pattern passes null to the backend's clear call. Any other pattern
		/// is first resolved to the matching names on this item only (children excluded), and that
		/// list is passed instead.
		/// </summary>
		public virtual void ClearAttr(string pattern)
		{
			ValueList names = null;
			if (!(pattern == null || pattern.Equals("*") || pattern.Equals("*:*")))
			{
				names = this.MatchValues(pattern, false);
			}
			if (useVectorStorage)
			{
				vectorStorage.r(names);
			}
			else
			{
				this.columnStorage.st(names);
			}
		}
		/// <summary>
		/// Available only in vector mode; column-based items throw LogException.
		/// </summary>
		public ColumnCollection GetAttributeHash()
		{
			if (!useVectorStorage)
			{
				throw new LogException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			}
			return vectorStorage.e();
		}
		public ValueList GetValueList()
		{
			if (useVectorStorage)
			{
				return vectorStorage.C();
			}
			return this.columnStorage.I();
		}
		public void AddValue(string value)
		{
			ValueList values = GetValueList();
			values.Add((object)value);
		}
		public void ReplaceValues(ValueList values)
		{
			if (useVectorStorage)
			{
				vectorStorage.y(values);
			}
			else
			{
				this.columnStorage.o(values);
			}
		}
		/// <summary>
		/// Reads the source's storage of the kind this item uses, so the source is expected to use
		/// the same storage kind. Children are merged into this item's set, which is created if
		/// needed, only when withChildren is set; properties are not copied.
		/// </summary>
		public virtual void CopyFrom(AttributeItem source, bool withChildren)
		{
			if (useVectorStorage)
			{
				vectorStorage.o(source.vectorStorage);
			}
			else
			{
				this.columnStorage.J(source.columnStorage);
			}
			if (withChildren && source.children != null)
			{
				if (children == null)
				{
					children = new StringSet();
				}
				children.F((System.Collections.ICollection)source.children);
			}
		}
		public int GetKeyIndex(string name)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			}
			return this.columnStorage.q(name);
		}
		/// <summary>
		/// Convenience read that always includes children.
		/// </summary>
		public string GetAttr(string name)
		{
			return this.ReadAttr(name, true);
		}
		/// <summary>
		/// In vector mode the name is parsed with TextUtil2.md first, and an unparsable name yields
		/// null; column mode looks the raw name up with index -1.
		/// </summary>
		public virtual string ReadAttr(string name, bool includeChildren)
		{
			if (useVectorStorage)
			{
				AttributeInfo info = TextUtil2.md(name, vectorStorage.h());
				if (info == null)
				{
					return null;
				}
				return this.ReadIndexedAttr(info, includeChildren);
			}
			return (string)FindAttrValue(name, includeChildren, -1);
		}
		/// <summary>
		/// Chooses by the parsed info. When n is set, matches from this item (and its children if
		/// asked) are collected, and the text of matches.e() is returned. When bqq is set, S
		/// selects the answer. Otherwise the single value is returned, null when there is none, and
		/// more than one value is an error.
		/// </summary>
		public virtual string ReadIndexedAttr(AttributeInfo info, bool includeChildren)
		{
			string result = null;
			if (info.n)
			{
				ColumnCollection matches = new ColumnCollection();
				CollectMatches(info, matches, includeChildren);
				result = string.Concat((object)matches.e());
			}
			else
			{
				ValueList values = this.FindValues(info.D, includeChildren);
				if (values != null)
				{
					if (info.bqq)
					{
						// An S of -1 returns the count as text, e.g. three stored values give "3".
						// Otherwise S is used as a 1-based position: with values a, b, c, S = 2
						// returns b and S = 4 returns null.
						if (info.S == -1)
						{
							result = string.Concat((object)values.T());
						}
						else if (values.T() >= info.S)
						{
							result = (string)values.J(info.S - 1);
						}
					}
					else
					{
						if (values.T() > 1)
						{
							throw new LogException(@"mirorel:item", "More than one value is available for the attribute '" + info.v + "'. Please be explicit by using a name of the form attrname#1.");
						}
						if (values.T() == 1)
						{
							result = (string)values.J(0);
						}
					}
				}
			}
			return result;
		}
		public string GetAttrAt(string name, int index)
		{
			return ReadAttrValueAt(name, true, index);
		}
		/// <summary>
		/// index is 1-based for callers and 0 is rejected; it is decremented before reaching
		/// FindAttrValue, so index 1 reads position 0. In vector mode, names that fail to parse or
		/// that carry bqq or n are rejected.
		/// </summary>
		public virtual string ReadAttrValueAt(string name, bool includeChildren, int index)
		{
			if (index == 0)
			{
				throw new LogException(@"mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			}
			index--;
			if (useVectorStorage)
			{
				AttributeInfo info = TextUtil2.md(name, vectorStorage.h());
				if (info == null || info.bqq || info.n)
				{
					throw new LogException(@"mirorel:item", "Invalid attribute name: '" + name + @"'.");
				}
				return (string)FindAttrValue(info.D, includeChildren, index);
			}
			return (string)FindAttrValue(name, includeChildren, index);
		}
		/// <summary>
		/// Column mode only. An index outside the backend's J() list returns null rather than
		/// throwing. An entry holding a ValueList throws because several values exist, a string is
		/// returned, and any other object type throws.
		/// </summary>
		public virtual string GetValueAt(int index)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			if (index < 0 || index >= this.columnStorage.J().T())
			{
				return null;
			}
			object value = this.columnStorage.b(index);
			if (value is ValueList)
			{
				throw new LogException(@"mirorel:item", string.Concat((object)"More than one value is available for the attribute at index '", (object)index, (object)"'. Please be explicit by using the getAttr(index, arrayIndex) method."));
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value == null)
			{
				return null;
			}
			throw new LogException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + value.GetType().Name);
		}
		public virtual string ReadAttrAt(int index, int position)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			return this.columnStorage.K(index, position);
		}
		public int GetValueCount(string name)
		{
			return this.CountValues(name, true);
		}
		/// <summary>
		/// In vector mode the name must parse and must not carry n. When bqq is set and the stored
		/// list has at least S entries the result is 1; otherwise it is the list length, e.g. three
		/// values with S = 2 give 1. A name with no values gives 0.
		/// </summary>
		public virtual int CountValues(string name, bool includeChildren)
		{
			int count = 0;
			bool flag = useVectorStorage ? vectorStorage.h() : this.columnStorage.K();
			if (useVectorStorage)
			{
				AttributeInfo info = TextUtil2.md(name, flag);
				if (info == null || info.n)
				{
					throw new LogException(@"mirorel:item", "Invalid attribute name: '" + name + @"'.");
				}
				ValueList values = this.FindValues(info.D, includeChildren);
				if (values != null)
				{
					if (info.bqq && values.T() >= info.S)
					{
						count = 1;
					}
					else
					{
						count = values.T();
					}
				}
			}
			else
			{
				ValueList values = this.FindValues(name, includeChildren);
				if (values != null)
				{
					count = values.T();
				}
			}
			return count;
		}
		/// <summary>
		/// The cases follow GetValueAt: an out-of-range index or a null entry gives 0, a string
		/// gives 1, a ValueList gives its length, and other types throw.
		/// </summary>
		public virtual int CountValueAt(int index)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			if (index < 0 || index >= this.columnStorage.J().T())
			{
				return 0;
			}
			object value = this.columnStorage.b(index);
			if (value is ValueList)
			{
				return ((ValueList)value).T();
			}
			if (value is string)
			{
				return 1;
			}
			if (value == null)
			{
				return 0;
			}
			throw new LogException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + value.GetType().Name);
		}
		/// <summary>
		/// Reads the raw name at index 0 without parsing it, even in vector mode, and turns a
		/// LogException into null.
		/// </summary>
		public virtual string TryGetAttr(string name, bool includeChildren)
		{
			try
			{
				return (string)FindAttrValue(name, includeChildren, 0);
			}
			catch (LogException)
			{
				return null;
			}
		}
		/// <summary>
		/// Looks in this item's own storage first, then asks each child in order and stops at the
		/// first non-null list, so earlier children win depth-first. For example, if this item and
		/// child 0 lack the name but child 1 has it, child 1's list is returned. Null means nothing
		/// was found or this item was already resolving.
		/// </summary>
		public virtual ValueList FindValues(string name, bool includeChildren)
		{
			ValueList result = null;
			if (!resolving)
			{
				resolving = true;
				try
				{
					if (useVectorStorage)
					{
						result = vectorStorage.h(name);
					}
					else
					{
						result = this.columnStorage.e(name);
					}
					if (result == null && includeChildren && children != null)
					{
						for (int index = 0; index < children.F(); index++)
						{
							AttributeItem child = (AttributeItem)children.b(index);
							result = child.FindValues(name, includeChildren);
							if (result != null)
							{
								break;
							}
						}
					}
				}
				finally
				{
					resolving = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Performs the same own-then-children, first-non-null search as FindValues, passing index
		/// unchanged to the backend and to each child.
		/// </summary>
		public virtual object FindAttrValue(string name, bool includeChildren, int index)
		{
			object result = null;
			if (!resolving)
			{
				resolving = true;
				try
				{
					if (useVectorStorage)
					{
						result = vectorStorage.e(name, index);
					}
					else
					{
						result = this.columnStorage.F(name, index);
					}
					if (result == null && includeChildren && children != null)
					{
						for (int position = 0; position < children.F(); position++)
						{
							AttributeItem child = (AttributeItem)children.b(position);
							result = child.FindAttrValue(name, includeChildren, index);
							if (result != null)
							{
								break;
							}
						}
					}
				}
				finally
				{
					resolving = false;
				}
			}
			return result;
		}
		public virtual StringSet EnsureChildren()
		{
			if (children == null)
			{
				children = new StringSet();
			}
			return children;
		}
		public ValueList ResolveValues(string pattern)
		{
			return this.MatchValues(pattern, true);
		}
		/// <summary>
		/// Unlike the lookups above, this does not stop at a hit: it adds this item's matches and
		/// then every child's into the shared matches collection, passing includeChildren to the
		/// backend as well.
		/// </summary>
		private void CollectMatches(AttributeInfo info, ColumnCollection matches, bool includeChildren)
		{
			if (!resolving)
			{
				resolving = true;
				try
				{
					if (useVectorStorage)
					{
						vectorStorage.d(info, matches, includeChildren);
					}
					else
					{
						this.columnStorage.G(info, matches, includeChildren);
					}
					if (includeChildren && children != null)
					{
						for (int index = 0; index < children.F(); index++)
						{
							AttributeItem child = (AttributeItem)children.b(index);
							child.CollectMatches(info, matches, includeChildren);
						}
					}
				}
				finally
				{
					resolving = false;
				}
			}
		}
		/// <summary>
		/// A null pattern means "*:*". The pattern is parsed with the backend's flag, and an
		/// unparsable pattern gives an empty list rather than null. Otherwise, matches from this
		/// item (and its children when asked) are gathered, and each entry the TextUtil2.Gr source
		/// yields is copied into a new list.
		/// </summary>
		public virtual ValueList MatchValues(string pattern, bool includeChildren)
		{
			if (pattern == null)
			{
				pattern = "*:*";
			}
			ColumnCollection matches = new ColumnCollection();
			bool flag = useVectorStorage ? vectorStorage.h() : this.columnStorage.K();
			AttributeInfo info = TextUtil2.md(pattern, flag);
			if (info == null)
			{
				return new ValueList();
			}
			CollectMatches(info, matches, includeChildren);
			ValueList result = new ValueList();
			IValueSource keys = TextUtil2.Gr(matches);
			while (keys.YO())
			{
				result.Add(keys.Yi());
			}
			return result;
		}
		/// <summary>
		/// Passes tryOnly = true to the backend and also turns a LogException into false.
		/// </summary>
		public virtual bool TrySetAttr(string name, string value)
		{
			try
			{
				return this.StoreAttr(name, value, -1, true);
			}
			catch (LogException)
			{
				return false;
			}
		}
		public virtual void SetAttr(string name, string value)
		{
			this.StoreAttr(name, value, -1, false);
		}
		public virtual void SetAttrAt(string name, string value, int index)
		{
			this.StoreAttr(name, value, index, false);
		}
		/// <summary>
		/// Vector mode parses the name and stores under info.M, whereas reads look up info.D; names
		/// carrying bqq or n are rejected. Column mode uses the raw name.
		/// </summary>
		public void SetAttrValues(string name, ValueList values)
		{
			if (useVectorStorage)
			{
				AttributeInfo info = TextUtil2.md(name, vectorStorage.h());
				if (info == null || info.bqq || info.n)
				{
					throw new LogException(@"mirorel:item", "Invalid attribute name: '" + name + @"'.");
				}
				this.PutAttrValues(info.M, values);
			}
			else
			{
				this.PutAttrValues(name, values);
			}
		}
		/// <summary>
		/// SetAttr and TrySetAttr pass index -1. Only the column backend receives index, so in
		/// vector mode the index given to SetAttrAt has no effect.
		/// </summary>
		private bool StoreAttr(string name, string value, int index, bool tryOnly)
		{
			if (useVectorStorage)
			{
				return vectorStorage.M(name, value, tryOnly);
			}
			return this.columnStorage.a(name, value, index, tryOnly);
		}
		/// <summary>
		/// Column mode only. It refuses to overwrite an entry that holds several values, so such a
		/// slot must be written through SetValueAt with a position.
		/// </summary>
		public virtual void SetValueAtIndex(int index, string value)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			if (this.columnStorage.b(index) is ValueList)
			{
				throw new LogException(@"mirorel:item", string.Concat((object)"More than one value is available for the attribute at index '", (object)index, (object)"'. Please be explicit by using the getAttr(index, arrayIndex, aval) method."));
			}
			this.columnStorage.e(value, index);
		}
		public virtual void SetValueAt(int index, string value, int position)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			this.columnStorage.r(value, index, position);
		}
		public virtual void ReplaceChildren(StringSet items)
		{
			children = items;
		}
		public virtual void PutAttr(string name, string value)
		{
			if (useVectorStorage)
			{
				vectorStorage.iR(name, value);
			}
			else
			{
				this.columnStorage.q(name, value, -1);
			}
		}
		/// <summary>
		/// Does nothing in column mode.
		/// </summary>
		public virtual void AddAttrEntry(string name, string value)
		{
			if (useVectorStorage)
			{
				vectorStorage.iR(name, value);
			}
		}
		public virtual void PutAttrValues(string name, ValueList values)
		{
			if (useVectorStorage)
			{
				vectorStorage.iR(name, values);
			}
			else
			{
				this.columnStorage.W(name, values);
			}
		}
		public void SetHash(ColumnCollection hash)
		{
			if (!useVectorStorage)
			{
				throw new LogException("mirorelVectorItem", "Hashes are not supported in vector based items.");
			}
			vectorStorage.S(hash);
		}
		public override string ToString()
		{
			if (useVectorStorage)
			{
				return vectorStorage.ToString();
			}
			return this.columnStorage.ToString();
		}
		/// <summary>
		/// Acts only when the item is not already in the requested mode: a vector item given
		/// useColumns = true flips to column mode, while useColumns = false leaves it alone. A
		/// switch discards all stored attributes and values for a fresh backend whose flag is
		/// false; children and properties stay.
		/// </summary>
		public void SwitchStorage(bool useColumns)
		{
			if (useVectorStorage == useColumns)
			{
				useVectorStorage = !useColumns;
				if (useVectorStorage)
				{
					vectorStorage = new VectorStorage(false);
					this.columnStorage = null;
				}
				else
				{
					vectorStorage = null;
					this.columnStorage = new ColumnSpec3(false);
				}
			}
		}
		public ColumnCollection GetKeys()
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			return this.columnStorage.v();
		}
		public void SetKeys(ColumnCollection keys)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
			this.columnStorage.K(keys);
		}
		/// <summary>
		/// True for column-based items, the negation of IsVectorBased.
		/// </summary>
		public bool IsHashBased()
		{
			return !useVectorStorage;
		}
		public ValueList GetValues()
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			}
			return this.columnStorage.J();
		}
		public void SetValues(ValueList values)
		{
			if (useVectorStorage)
			{
				throw new LogException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			}
			this.columnStorage.v(values);
		}
		public bool IsVectorBased()
		{
			return useVectorStorage;
		}
		/// <summary>
		/// The lookup key is TextUtil2.GO's result for name, the same form SetProperty stores
		/// under. A null key or no property collection gives null.
		/// </summary>
		public virtual string GetProperty(string name)
		{
			string key = TextUtil2.GO(name);
			if (key == null || properties == null)
			{
				return null;
			}
			return (string)properties.W(key);
		}
		/// <summary>
		/// Returns the live collection, creating it if needed, so changes made through it affect
		/// this item.
		/// </summary>
		public virtual ColumnCollection GetProperties()
		{
			if (properties == null)
			{
				properties = new ColumnCollection();
			}
			return properties;
		}
		/// <summary>
		/// Returns without storing when TextUtil2.l holds for name or for value, or when GO gives
		/// null for name; otherwise it stores value under the GO form of name.
		/// </summary>
		public virtual void SetProperty(string name, string value)
		{
			if (TextUtil2.l(name) || TextUtil2.l(value) || (name = TextUtil2.GO(name)) == null)
			{
				return;
			}
			if (properties == null)
			{
				properties = new ColumnCollection();
			}
			properties.o(name, value);
		}
		/// <summary>
		/// Removes the entry only when its current value equals value; a different or missing value
		/// leaves the collection unchanged.
		/// </summary>
		public virtual void RemoveProperty(string name, string value)
		{
			if (properties == null || TextUtil2.l(name) || TextUtil2.l(value) || (name = TextUtil2.GO(name)) == null)
			{
				return;
			}
			string current = (string)properties.W(name);
			if (current != null && current.Equals(value))
			{
				properties.Remove(name);
			}
		}
	}
}
