/*
 * Keeps named string values in one of two stores, an AttributeBag or an IndexedAttributes, chosen
 * by the isHash flag, and sends most operations to whichever store is active. When the flag l is
 * true, a read that finds nothing locally falls through to the ordered child items, depth first,
 * until one yields a value. A resolving flag on each item stops a lookup from re-entering an item
 * already on the current path. Duplicate, CloneShallow and ReplaceWith copy items to different
 * depths, and virtual members let subclasses such as SpecialItem replace storage with computed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal class MirorelItem
	{
		/// <summary>
		/// True when attributes live in bag, false when they live in indexed. IsVector returns this
		/// value and IsHashtable its negation, and the index-based members throw unless it is
		/// false.
		/// </summary>
		private bool isHash = true;

		private AttributeBag bag = null;

		private IndexedAttributes indexed = null;

		/// <summary>
		/// Set while this item is inside FindValues, FindRawValue or CollectAttributes, so a child
		/// chain that loops back to this item returns nothing instead of recursing without end.
		/// </summary>
		private bool resolving = false;

		/// <summary>
		/// Child items consulted by inherited reads. The list is created lazily and can be shared
		/// by reference with other items after CloneShallow, ReplaceWith, SetChildren or
		/// AssignChildren.
		/// </summary>
		private ObjectList children = null;

		public string Name = null;

		private PropertyMap extraAttrs = null;

		public MirorelItem() : this("anonymous", false, true)
		{
		}

		public MirorelItem(string d) : this(d, false, true)
		{
		}

		/// <summary>
		/// l is handed to the new store as its case-sensitivity flag, and n picks the store: true
		/// builds an AttributeBag, false an IndexedAttributes.
		/// </summary>
		public MirorelItem(string d, bool l, bool n)
		{
			this.Name = d;
			this.isHash = n;
			bool o = !n;
			if (!o)
			{
				this.bag = new AttributeBag(l);
			}
			else
			{
				this.indexed = new IndexedAttributes(l);
			}
		}

		public MirorelItem(string d, AttributeBag l)
		{
			this.Name = d;
			this.isHash = true;
			this.bag = l;
		}

		public MirorelItem(string d, IndexedAttributes l)
		{
			this.Name = d;
			this.isHash = false;
			this.indexed = l;
		}

		/// <summary>
		/// Copies the store through CloneBag or DeepCopy. When l is true the child list is rebuilt,
		/// but its entries are the same child objects. Extra attributes are re-added through
		/// AddExtraAttr and pass its filtering, and the value order is copied last.
		/// </summary>
		public static MirorelItem Duplicate(MirorelItem d, bool l)
		{
			MirorelItem n = null;
			bool o = !d.IsVector();
			if (!o)
			{
				n = new MirorelItem(d.Name, AttributeBag.CloneBag(d.bag));
			}
			else
			{
				n = new MirorelItem(d.Name, IndexedAttributes.DeepCopy(d.indexed));
			}
			o = !l || d.children == null;
			if (!o)
			{
				n.children = new ObjectList();
				int i = 0;
				while (i < d.children.GetCount())
				{
					MirorelItem q = (MirorelItem)d.children.GetAt(i);
					n.children.Add(q);
					i++;
				}
			}
			o = d.extraAttrs == null;
			if (!o)
			{
				IObjectHolder s = MelmeTroUtils.GetDefaultCollection(d.extraAttrs);
				while (s.IsDirty())
				{
					string u = (string)s.GetObject();
					n.AddExtraAttr(u, (string)d.extraAttrs.GetValue(u));
				}
			}
			n.SetValues(d.GetValues());
			return n;
		}

		/// <summary>
		/// Unlike Duplicate, rebuilds a bag from the source's attribute hash and swallows a
		/// DetailedException from SetAttributes. When l is true it shares the very same children
		/// list object. The indexed branch takes a shallow copy and does not copy the value order.
		/// </summary>
		public static MirorelItem CloneShallow(MirorelItem d, bool l)
		{
			string n = d.Name;
			bool o = d.IsVector();
			MirorelItem q = null;
			bool s = !o;
			if (!s)
			{
				AttributeBag u = new AttributeBag(d.GetFlag());
				try
				{
					u.SetAttributes(d.GetAttributeHash());
				}
				catch (DetailedException)
				{
				}
				q = new MirorelItem(n, u);
				q.SetValues(d.GetValues());
			}
			else
			{
				IndexedAttributes v = IndexedAttributes.ShallowCopy(d.indexed);
				q = new MirorelItem(n, v);
			}
			s = !l;
			if (!s)
			{
				q.children = d.children;
			}
			MirorelItem w = q;
			return w;
		}

		/// <summary>
		/// Overwrites this item in place using CloneShallow's copying rules, but sets the value
		/// order in both storage modes. Current children stay when l is false, and extraAttrs is
		/// never touched.
		/// </summary>
		public void ReplaceWith(MirorelItem d, bool l)
		{
			this.Name = d.Name;
			bool n = !d.IsVector();
			if (!n)
			{
				AttributeBag q = new AttributeBag(d.GetFlag());
				try
				{
					q.SetAttributes(d.GetAttributeHash());
				}
				catch (DetailedException)
				{
				}
				this.isHash = true;
				this.bag = q;
			}
			else
			{
				IndexedAttributes s = IndexedAttributes.ShallowCopy(d.indexed);
				this.Name = d.Name;
				this.isHash = false;
				this.indexed = s;
			}
			n = !l;
			if (!n)
			{
				this.children = d.children;
			}
			this.SetValues(d.GetValues());
		}

		/// <summary>
		/// Builds a detached item with the same storage kind and case flag, holding only the names
		/// that match d. Bag-mode views get each name's full value list, while indexed-mode views
		/// get only the single value from ResolveAttr. With l true, matching attributes inherited
		/// from children are copied into the view.
		/// </summary>
		public virtual MirorelItem CreateView(string d, bool l)
		{
			bool n = false;
			bool o = !this.isHash;
			if (!o)
			{
				n = this.bag.IsCaseSensitive();
			}
			else
			{
				n = this.indexed.IsCaseSensitive();
			}
			MirorelItem q = new MirorelItem(this.Name, n, this.isHash);
			ObjectList s = this.ResolveAllValues(d, l);
			int i = 0;
			while (i < s.GetCount())
			{
				string u = (string)s.GetAt(i);
				o = !this.isHash;
				if (!o)
				{
					q.SetAttributeValues(u, new ObjectList(this.FindValues(u, l)));
				}
				else
				{
					q.SetAttr(u, this.ResolveAttr(u, l));
				}
				i++;
			}
			MirorelItem v = q;
			return v;
		}

		public bool GetFlag()
		{
			bool d = false;
			bool l = !this.isHash;
			if (!l)
			{
				d = this.bag.IsCaseSensitive();
			}
			else
			{
				d = this.indexed.IsCaseSensitive();
			}
			return d;
		}

		public void SetFlag(bool d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				this.bag.SetCaseSensitive(d);
			}
			else
			{
				this.indexed.SetCaseSensitive(d);
			}
		}

		/// <summary>
		/// Adds d only if that same object is not already a child, checked by reference over the
		/// whole list.
		/// </summary>
		public virtual void AddChild(MirorelItem d)
		{
			bool l = this.children == null;
			if (l)
			{
				this.children = new ObjectList();
			}
			int i = 0;
			while (i < this.children.GetCount())
			{
				MirorelItem n = (MirorelItem)this.children.GetItem(i);
				l = n == d;
				if (l)
				{
					break;
				}
				i++;
			}
			l = i >= this.children.GetCount();
			if (l)
			{
				this.children.Add(d);
			}
		}

		public virtual ObjectList GetChildren()
		{
			bool l = this.children == null;
			if (l)
			{
				this.children = new ObjectList();
			}
			return this.children;
		}

		public virtual void SetChildren(ObjectList d)
		{
			this.children = d;
		}

		public virtual void ClearChildren()
		{
			bool d = this.children != null;
			if (d)
			{
				this.children.Clear();
			}
		}

		public virtual void AppendAttr(string d, string l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				this.bag.AppendAttribute(d, l);
			}
			else
			{
				this.indexed.AddValue(d, l);
			}
		}

		/// <summary>
		/// null, "*" and "*:*" skip name resolution and pass a null list to the store. Any other
		/// pattern is resolved against this item alone, without children, so inherited attributes
		/// are not removed.
		/// </summary>
		public virtual void ClearAttr(string d)
		{
			ObjectList l = null;
			bool n = d == null || d.Equals("*") || d.Equals("*:*");
			if (!n)
			{
				l = this.ResolveAllValues(d, false);
			}
			n = !this.isHash;
			if (!n)
			{
				this.bag.RemoveAttributes(l);
			}
			else
			{
				this.indexed.RemoveValues(l);
			}
		}

		/// <summary>
		/// Only bag-mode items have an attribute hash; indexed-mode items throw.
		/// </summary>
		public PropertyMap GetAttributeHash()
		{
			bool l = !this.isHash;
			PropertyMap result;
			if (!l)
			{
				result = this.bag.GetAttributes();
			}
			else
			{
				throw new DetailedException("mirorelVectorItem", "The attribute hash is not available for the Vector items.");
			}
			return result;
		}

		public ObjectList GetValues()
		{
			bool l = !this.isHash;
			ObjectList result;
			if (!l)
			{
				result = this.bag.GetValueOrder();
			}
			else
			{
				result = this.indexed.GetPrefixes();
			}
			return result;
		}

		/// <summary>
		/// Appends to whatever list GetValues returns; this changes the item only if the store
		/// hands out its own list.
		/// </summary>
		public void AddValue(string d)
		{
			ObjectList l = this.GetValues();
			l.Add(d);
		}

		public void SetValues(ObjectList d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				this.bag.SetValueOrder(d);
			}
			else
			{
				this.indexed.SetPrefixes(d);
			}
		}

		/// <summary>
		/// Reads only the store of d that matches this item's storage kind. When l is true it
		/// appends all of d's children without skipping ones already present, unlike AddChild.
		/// </summary>
		public virtual void CopyFrom(MirorelItem d, bool l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				this.bag.MergeFrom(d.bag);
			}
			else
			{
				this.indexed.CopyFrom(d.indexed);
			}
			n = (!l || d.children == null);
			if (!n)
			{
				n = (this.children == null);
				if (n)
				{
					this.children = new ObjectList();
				}
				int i = 0;
				while (i < d.children.GetCount())
				{
					MirorelItem q = (MirorelItem)d.children.GetAt(i);
					this.children.Add(q);
					i++;
				}
			}
		}

		public int IndexOf(string d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				throw new DetailedException("mirorelHashItem", "Using a key index is not applicable for a hashtable based item.");
			}
			int result = this.indexed.GetAttributeIndex(d);
			return result;
		}

		public string GetAttribute(string d)
		{
			return this.ResolveAttr(d, true);
		}

		/// <summary>
		/// In bag mode the name is parsed with the bag's case flag, so suffixed forms such as
		/// attrname#1 are handled by ResolveAttrName, and an unparseable name gives null. Indexed
		/// mode passes the raw name with index -1.
		/// </summary>
		public virtual string ResolveAttr(string d, bool l)
		{
			bool n = !this.isHash;
			string result;
			if (!n)
			{
				FieldInfo2 o = MelmeTroUtils.ParseItemNameWithCase(d, this.bag.IsCaseSensitive());
				n = (o == null);
				if (n)
				{
					result = null;
				}
				else
				{
					result = this.ResolveAttrName(o, l);
				}
			}
			else
			{
				result = (string)this.FindRawValue(d, l, -1);
			}
			return result;
		}

		/// <summary>
		/// With j set, returns the number of matching attributes as a string. With R set, a q of -1
		/// returns the value count, and q from 1 up returns that 1-based value: values [a, b] give
		/// "b" for q 2 and null for q 3. A plain name returns its only value, null when there is
		/// none, and throws when there are several.
		/// </summary>
		public virtual string ResolveAttrName(FieldInfo2 d, bool l)
		{
			string n = null;
			bool o = d.j;
			if (o)
			{
				PropertyMap q = new PropertyMap();
				this.CollectAttributes(d, q, l);
				n = string.Concat(q.GetCount());
			}
			else
			{
				ObjectList s = this.FindValues(d.H, l);
				o = (s != null);
				if (o)
				{
					o = d.R;
					if (o)
					{
						o = (d.q == -1);
						if (o)
						{
							n = string.Concat(s.GetCount());
						}
						else
						{
							o = (s.GetCount() >= d.q);
							if (o)
							{
								n = (string)s.GetAt(d.q - 1);
							}
						}
					}
					else
					{
						o = (s.GetCount() > 1);
						if (o)
						{
							throw new DetailedException("mirorel:item", "More than one value is available for the attribute '" + d.N + "'. Please be explicit by using a name of the form attrname#1.");
						}
						o = (s.GetCount() == 1);
						if (o)
						{
							n = (string)s.GetAt(0);
						}
					}
				}
			}
			return n;
		}

		public string GetAttrIndexed(string d, int l)
		{
			return this.GetIndexedAttr(d, true, l);
		}

		/// <summary>
		/// n is 1-based: 0 throws, and other values are decremented first, so n 1 reads position 0.
		/// In bag mode the name must parse as a plain name, not the R or j form.
		/// </summary>
		public virtual string GetIndexedAttr(string d, bool l, int n)
		{
			bool o = n != 0;
			if (!o)
			{
				throw new DetailedException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
			}
			n--;
			string text = null;
			bool flag = this.isHash;
			if (flag)
			{
				FieldInfo2 q = MelmeTroUtils.ParseItemNameWithCase(d, this.bag.IsCaseSensitive());
				flag = (q != null && !q.R && !q.j);
				if (!flag)
				{
					throw new DetailedException("mirorel:item", "Invalid attribute name: '" + d + "'.");
				}
				text = (string)this.FindRawValue(q.H, l, n);
			}
			else
			{
				text = (string)this.FindRawValue(d, l, n);
			}
			return text;
		}

		/// <summary>
		/// Indexed mode only. An out-of-range index gives null and a null slot gives null. A slot
		/// holding a list throws because one string is expected, and any other non-string type also
		/// throws.
		/// </summary>
		public virtual string GetValueByIndex(int d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				throw new DetailedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			l = (d < 0 || d >= this.indexed.GetValues().GetCount());
			string result;
			if (l)
			{
				result = null;
			}
			else
			{
				l = (this.indexed.GetValueByIndex(d) is ObjectList);
				if (l)
				{
					throw new DetailedException("mirorel:item", "More than one value is available for the attribute at index '" + d + "'. Please be explicit by using the getAttr(index, arrayIndex) method.");
				}
				l = (this.indexed.GetValueByIndex(d) is string);
				if (l)
				{
					result = (string)this.indexed.GetValueByIndex(d);
				}
				else
				{
					l = (this.indexed.GetValueByIndex(d) == null);
					if (l)
					{
						result = null;
					}
					else
					{
						throw new DetailedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + this.indexed.GetValueByIndex(d).GetType().Name);
					}
				}
			}
			return result;
		}

		public virtual string GetValueAt(int d, int l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				throw new DetailedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			string result = this.indexed.GetStringValue(d, l);
			return result;
		}

		public int CountAttr(string d)
		{
			return this.CountValues(d, true);
		}

		/// <summary>
		/// In bag mode the name must parse and must not be the j form. For the R form the result is
		/// 1 once at least q values exist and otherwise the full count: q 2 with 3 values gives 1,
		/// and q 4 with 3 values gives 3. A missing attribute counts 0.
		/// </summary>
		public virtual int CountValues(string d, bool l)
		{
			int n = 0;
			ObjectList o = null;
			bool q;
			if (this.isHash)
			{
				q = this.bag.IsCaseSensitive();
			}
			else
			{
				q = this.indexed.IsCaseSensitive();
			}
			bool s = !this.isHash;
			if (!s)
			{
				FieldInfo2 u = MelmeTroUtils.ParseItemNameWithCase(d, q);
				s = (u != null && !u.j);
				if (!s)
				{
					throw new DetailedException("mirorel:item", "Invalid attribute name: '" + d + "'.");
				}
				o = this.FindValues(u.H, l);
				s = (o != null);
				if (s)
				{
					s = (u.R && o.GetCount() >= u.q);
					if (s)
					{
						n = 1;
					}
					else
					{
						n = o.GetCount();
					}
				}
			}
			else
			{
				o = this.FindValues(d, l);
				s = (o != null);
				if (s)
				{
					n = o.GetCount();
				}
			}
			return n;
		}

		/// <summary>
		/// Indexed mode only. The slot at d counts its list size if it holds a list, 1 for a
		/// string, and 0 for null or an out-of-range d; any other type throws.
		/// </summary>
		public virtual int GetValueCount(int d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				throw new DetailedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			l = (d < 0 || d >= this.indexed.GetValues().GetCount());
			int result;
			if (l)
			{
				result = 0;
			}
			else
			{
				l = (this.indexed.GetValueByIndex(d) is ObjectList);
				if (l)
				{
					result = ((ObjectList)this.indexed.GetValueByIndex(d)).GetCount();
				}
				else
				{
					l = (this.indexed.GetValueByIndex(d) is string);
					if (l)
					{
						result = 1;
					}
					else
					{
						l = (this.indexed.GetValueByIndex(d) == null);
						if (l)
						{
							result = 0;
						}
						else
						{
							throw new DetailedException("rsbgetAttrCount", "Object type returned by getValue is not supported:" + this.indexed.GetValueByIndex(d).GetType().Name);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the raw value at index 0 and returns null instead of passing on a
		/// DetailedException.
		/// </summary>
		public virtual string TryGetAttr(string d, bool l)
		{
			string result;
			try
			{
				result = (string)this.FindRawValue(d, l, 0);
			}
			catch (DetailedException)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Looks in the item's own store first. Only if that finds nothing and l is true are
		/// children tried in order, and the first non-null list wins. A re-entrant call on this
		/// item meanwhile returns null, which cuts cycles in the child graph.
		/// </summary>
		public virtual ObjectList FindValues(string d, bool l)
		{
			ObjectList n = null;
			bool o = !this.resolving;
			if (o)
			{
				this.resolving = true;
				try
				{
					o = !this.isHash;
					if (!o)
					{
						n = this.bag.FindValues(d);
					}
					else
					{
						n = this.indexed.GetValueList(d);
					}
					o = !(n != null || !l || this.children == null);
					if (o)
					{
						int i = 0;
						while (i < this.children.GetCount())
						{
							MirorelItem q = (MirorelItem)this.children.GetAt(i);
							n = q.FindValues(d, l);
							o = n != null;
							if (o)
							{
								break;
							}
							i++;
						}
					}
				}
				finally
				{
					// Cleared in finally so that a throwing store does not leave the item
					// returning null forever.
					this.resolving = false;
				}
			}
			return n;
		}

		/// <summary>
		/// Same search order and re-entry guard as FindValues, but for the value at position n.
		/// ResolveAttr passes -1 and TryGetAttr passes 0.
		/// </summary>
		public virtual object FindRawValue(string d, bool l, int n)
		{
			object o = null;
			bool q = !this.resolving;
			object result;
			if (q)
			{
				this.resolving = true;
				try
				{
					q = !this.isHash;
					if (!q)
					{
						o = this.bag.GetValue(d, n);
					}
					else
					{
						o = this.indexed.GetValueAtIndex(d, n);
					}
					q = !(o != null || !l || this.children == null);
					if (q)
					{
						int i = 0;
						while (i < this.children.GetCount())
						{
							MirorelItem s = (MirorelItem)this.children.GetAt(i);
							o = s.FindRawValue(d, l, n);
							q = o != null;
							if (q)
							{
								break;
							}
							i++;
						}
					}
				}
				finally
				{
					this.resolving = false;
				}
			}
			result = o;
			return result;
		}

		public virtual ObjectList EnsureChildren()
		{
			bool l = this.children == null;
			if (l)
			{
				this.children = new ObjectList();
			}
			return this.children;
		}

		public ObjectList ResolveValues(string d)
		{
			return this.ResolveAllValues(d, true);
		}

		/// <summary>
		/// Unlike FindValues this does not stop at the first match: when n is true, every child
		/// adds its matching attributes to the same map. An item that is re-entered adds nothing.
		/// </summary>
		private void CollectAttributes(FieldInfo2 d, PropertyMap l, bool n)
		{
			bool o = !this.resolving;
			if (o)
			{
				this.resolving = true;
				try
				{
					o = !this.isHash;
					if (!o)
					{
						this.bag.ExportAttributes(d, l, n);
					}
					else
					{
						this.indexed.CopyAttributes(d, l, n);
					}
					o = n && this.children != null;
					if (o)
					{
						int i = 0;
						while (i < this.children.GetCount())
						{
							MirorelItem q = (MirorelItem)this.children.GetAt(i);
							q.CollectAttributes(d, l, n);
							i++;
						}
					}
				}
				finally
				{
					this.resolving = false;
				}
			}
		}

		/// <summary>
		/// A null pattern becomes "*:*", and an unparseable pattern gives an empty list. Otherwise,
		/// matching attributes from this item, and from its children when l is true, are gathered
		/// into one map, and the map's keys become the returned name list.
		/// </summary>
		public virtual ObjectList ResolveAllValues(string d, bool l)
		{
			bool n = d == null;
			if (n)
			{
				d = "*:*";
			}
			PropertyMap o = new PropertyMap();
			bool q;
			if (this.isHash)
			{
				q = this.bag.IsCaseSensitive();
			}
			else
			{
				q = this.indexed.IsCaseSensitive();
			}
			FieldInfo2 s = MelmeTroUtils.ParseItemNameWithCase(d, q);
			n = (s == null);
			ObjectList result;
			if (n)
			{
				result = new ObjectList();
			}
			else
			{
				this.CollectAttributes(s, o, l);
				ObjectList u = new ObjectList();
				IObjectHolder v = MelmeTroUtils.GetDefaultCollection(o);
				while (v.IsDirty())
				{
					u.Add(v.GetObject());
				}
				result = u;
			}
			return result;
		}

		/// <summary>
		/// Calls StoreAttr with its last flag true and turns a DetailedException into false.
		/// </summary>
		public virtual bool TrySetAttr(string d, string l)
		{
			bool result;
			try
			{
				result = this.StoreAttr(d, l, -1, true);
			}
			catch (DetailedException)
			{
				result = false;
			}
			return result;
		}

		public virtual void SetAttr(string d, string l)
		{
			this.StoreAttr(d, l, -1, false);
		}

		public virtual void SetAttrAt(string d, string l, int n)
		{
			this.StoreAttr(d, l, n, false);
		}

		/// <summary>
		/// Bag mode rejects the R and j name forms and stores under the parsed O field; indexed
		/// mode uses the raw name.
		/// </summary>
		public void SetAttrValues(string d, ObjectList l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				FieldInfo2 o = MelmeTroUtils.ParseItemNameWithCase(d, this.bag.IsCaseSensitive());
				n = (o != null && !o.R && !o.j);
				if (!n)
				{
					throw new DetailedException("mirorel:item", "Invalid attribute name: '" + d + "'.");
				}
				this.SetAttributeValues(o.O, l);
			}
			else
			{
				this.SetAttributeValues(d, l);
			}
		}

		/// <summary>
		/// The index n reaches only TryAddValue. Bag mode drops it, so SetAttrAt acts like SetAttr
		/// there.
		/// </summary>
		private bool StoreAttr(string d, string l, int n, bool o)
		{
			bool q = !this.isHash;
			bool result;
			if (!q)
			{
				result = this.bag.SetAttribute(d, l, o);
			}
			else
			{
				result = this.indexed.TryAddValue(d, l, n, o);
			}
			return result;
		}

		/// <summary>
		/// Indexed mode only, and it refuses to overwrite a slot that holds several values. The
		/// store call takes the value first and the index second.
		/// </summary>
		public virtual void SetValueAt(int d, string l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				throw new DetailedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			n = (this.indexed.GetValueByIndex(d) is ObjectList);
			if (n)
			{
				throw new DetailedException("mirorel:item", "More than one value is available for the attribute at index '" + d + "'. Please be explicit by using the getAttr(index, arrayIndex, aval) method.");
			}
			this.indexed.SetValueAt(l, d);
		}

		public virtual void InsertValueAt(int d, string l, int n)
		{
			bool o = !this.isHash;
			if (!o)
			{
				throw new DetailedException("mirorelHashItem", "Using an index is not applicable for a hashtable based item.");
			}
			this.indexed.AddIndexedValue(l, d, n);
		}

		public virtual void AssignChildren(ObjectList d)
		{
			this.children = d;
		}

		public virtual void SetAttribute(string d, string l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				this.bag.SetSingleValue(d, l);
			}
			else
			{
				this.indexed.SetValueAtPosition(d, l, -1);
			}
		}

		public virtual void SetHashAttribute(string d, string l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				this.bag.SetSingleValue(d, l);
			}
		}

		public virtual void SetAttributeValues(string d, ObjectList l)
		{
			bool n = !this.isHash;
			if (!n)
			{
				this.bag.SetValueList(d, l);
			}
			else
			{
				this.indexed.SetObjectValue(d, l);
			}
		}

		public void SetHashAttributes(PropertyMap d)
		{
			bool l = !this.isHash;
			if (!l)
			{
				this.bag.SetAttributes(d);
			}
			else
			{
				throw new DetailedException("mirorelVectorItem", "Hashes are not supported in vector based items.");
			}
		}

		public override string ToString()
		{
			bool l = !this.isHash;
			string result;
			if (!l)
			{
				result = this.bag.ToString();
			}
			else
			{
				result = this.indexed.ToString();
			}
			return result;
		}

		/// <summary>
		/// d true selects indexed storage and false selects bag storage, and nothing happens if the
		/// kind already matches. A switch discards every stored attribute and the value order for
		/// an empty store with case flag false. Children and extra attributes are kept.
		/// </summary>
		public void SwitchStorage(bool d)
		{
			bool l = this.isHash == !d;
			if (!l)
			{
				this.isHash = !d;
				l = !this.isHash;
				if (!l)
				{
					this.bag = new AttributeBag(false);
					this.indexed = null;
				}
				else
				{
					this.bag = null;
					this.indexed = new IndexedAttributes(false);
				}
			}
		}

		public PropertyMap GetKeys()
		{
			bool l = !this.isHash;
			PropertyMap result;
			if (l)
			{
				result = this.indexed.GetAttributeTable();
			}
			else
			{
				throw new DetailedException("mirorelHashItem", "Getting key index is not applicable for a hashtable based item.");
			}
			return result;
		}

		public void SetKeys(PropertyMap d)
		{
			bool l = !this.isHash;
			if (l)
			{
				this.indexed.SetAttributeTable(d);
			}
			else
			{
				throw new DetailedException("mirorelHashItem", "Setting key index is not applicable for a hashtable based item.");
			}
		}

		public bool IsHashtable()
		{
			return !this.isHash;
		}

		public ObjectList GetVectorValues()
		{
			bool l = !this.isHash;
			ObjectList result;
			if (l)
			{
				result = this.indexed.GetValues();
			}
			else
			{
				throw new DetailedException("mirorelHashItem", "Getting values is not applicable for a hashtable based item.");
			}
			return result;
		}

		public void SetVectorValues(ObjectList d)
		{
			bool l = !this.isHash;
			if (l)
			{
				this.indexed.SetValues(d);
			}
			else
			{
				throw new DetailedException("mirorelHashItem", "Setting values is not applicable for a hashtable based item.");
			}
		}

		public bool IsVector()
		{
			return this.isHash;
		}

		/// <summary>
		/// The name is normalized through ToSafeIdentifier. A name that normalizes to null, or an
		/// item with no extra attributes yet, gives null.
		/// </summary>
		public virtual string GetExtraAttr(string d)
		{
			string text = MelmeTroUtils.ToSafeIdentifier(d);
			bool flag = text == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (this.extraAttrs == null);
				if (flag)
				{
					result = null;
				}
				else
				{
					result = (string)this.extraAttrs.GetValue(text);
				}
			}
			return result;
		}

		public virtual PropertyMap EnsureExtraAttrs()
		{
			bool l = this.extraAttrs == null;
			if (l)
			{
				this.extraAttrs = new PropertyMap();
			}
			return this.extraAttrs;
		}

		/// <summary>
		/// Ignores an empty name or value and names that do not normalize. An existing value under
		/// the same normalized key is replaced.
		/// </summary>
		public virtual void AddExtraAttr(string d, string l)
		{
			bool n = MelmeTroUtils.IsEmpty(d) || MelmeTroUtils.IsEmpty(l) || MelmeTroUtils.ToSafeIdentifier(d) == null;
			if (!n)
			{
				n = (this.extraAttrs == null);
				if (n)
				{
					this.extraAttrs = new PropertyMap();
				}
				this.extraAttrs.ReplaceValue(MelmeTroUtils.ToSafeIdentifier(d), l);
			}
		}

		/// <summary>
		/// Removes the entry only when its stored value equals l exactly.
		/// </summary>
		public virtual void RemoveExtraAttr(string d, string l)
		{
			bool flag = this.extraAttrs != null && !MelmeTroUtils.IsEmpty(d) && !MelmeTroUtils.IsEmpty(l) && MelmeTroUtils.ToSafeIdentifier(d) != null;
			if (flag)
			{
				string text = (string)this.extraAttrs.GetValue(MelmeTroUtils.ToSafeIdentifier(d));
				flag = (text != null && text.Equals(l));
				if (flag)
				{
					this.extraAttrs.Remove(MelmeTroUtils.ToSafeIdentifier(d));
				}
			}
		}
	}
}
