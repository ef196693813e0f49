/*
 * Two attribute stores keyed by name. AttributeBag maps each name to an ObjectList of values;
 * SetAttribute and AppendAttribute parse names with MelmeTroUtils.ParseItemNameWithCase to decide
 * whether a write replaces the list, fills one numbered slot or is refused, and reads fall back to
 * "prefix:name" keys from its value-order list. IndexedAttributes maps each name to an integer
 * column whose slot in a parallel list holds null, a string or an ObjectList; lookups go through
 * FindIndexOrAlias with the same prefix fallback. Both classes can write empty entries for
 * matching names into a caller's PropertyMap.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
    /// <summary>
    /// Keeps every attribute's values as an ObjectList, so a single-valued attribute is a
    /// one-element list and the readers in this class cast each map value to ObjectList.
    /// </summary>
    internal sealed class AttributeBag
    {
        /// <summary>
        /// Name-to-values map; an attribute whose list is emptied through SetAttribute is removed
        /// rather than kept as an empty list.
        /// </summary>
        private PropertyMap _attributesMap_ = new PropertyMap();
        /// <summary>
        /// Prefixes tried, in list order, by FindValues for names without a colon; it stays null
        /// until GetValueOrder or SetValueOrder is called, and while it is null no prefix fallback
        /// happens.
        /// </summary>
        private ObjectList _metaValues_ = null;
        /// <summary>
        /// Passed to ParseItemNameWithCase in SetAttribute and AppendAttribute and compared between
        /// bags in MergeFrom; IsCaseSensitive returns this field unchanged.
        /// </summary>
        private bool _caseInsensitive_ = false;

        public AttributeBag(bool caseInsensitive)
        {
            this._caseInsensitive_ = caseInsensitive;
        }

        /// <summary>
        /// Builds a new bag with the same flag and, for each key, stores a new ObjectList
        /// constructed from the source's values through SetValueList; the value-order list is not
        /// carried over. A null source gives null.
        /// </summary>
        public static AttributeBag CloneBag(AttributeBag from)
        {
            AttributeBag to;

            if (from == null)
            {
                to = null;
            }
            else
            {
                to = new AttributeBag(from.IsCaseSensitive());

                // The holder is walked as a key iterator: IsDirty is tested before each GetObject,
                // and each object is used as a string key into the source map.
                IObjectHolder key_itr = MelmeTroUtils.GetDefaultCollection(from._attributesMap_);
                while (key_itr.IsDirty())
                {
                    string k = (string)key_itr.GetObject();

                    ObjectList vals = new ObjectList((ICollection)from._attributesMap_.GetValue(k));
                    to.SetValueList(k, vals);
                }
            }

            return to;
        }

        /// <summary>
        /// Copies every key of from into this bag. With equal flags each source list is stored
        /// under its key, replacing any existing list. With different flags the values are re-added
        /// one by one under numbered names so this bag's own name parsing applies; for example key
        /// "tag" holding ["a","b"] becomes SetAttribute("tag#1","a") and SetAttribute("tag#2","b").
        /// A null source is ignored.
        /// </summary>
        public void MergeFrom(AttributeBag from)
        {
            if (from == null)
            {
                return;
            }

            IObjectHolder key_itr = MelmeTroUtils.GetDefaultCollection(from._attributesMap_);
            while (key_itr.IsDirty())
            {
                string k = (string)key_itr.GetObject();
                ObjectList vals = new ObjectList((ICollection)from._attributesMap_.GetValue(k));

                if (from.IsCaseSensitive() == this.IsCaseSensitive())
                {
                    this.SetValueList(k, vals);
                }
                else
                {
                    int i;

                    for (i = 0; i < vals.GetCount(); i++)
                    {
                        // overwrite is true, so a name this bag cannot parse makes SetAttribute
                        // return false instead of throwing, and that value is skipped.
                        this.SetAttribute(k + "#" + (i + 1), (string)vals.GetAt(i), true);
                    }
                }
            }
        }

        public bool IsCaseSensitive()
        {
            bool ret = _caseInsensitive_;
            return ret;
        }

        /// <summary>
        /// Passing false throws once the map holds any entry; passing true is accepted at any time.
        /// </summary>
        public void SetCaseSensitive(bool caseInsensitive)
        {
            if (!caseInsensitive && _attributesMap_.GetCount() > 0)
            {
                throw new DetailedException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }

            this._caseInsensitive_ = caseInsensitive;
        }

        public PropertyMap GetAttributes()
        {
            PropertyMap ret = this._attributesMap_;
            return ret;
        }

        /// <summary>
        /// Replaces the whole map by reference, so later writes go into the map the caller passed.
        /// </summary>
        public void SetAttributes(PropertyMap attributesMap)
        {
            this._attributesMap_ = attributesMap;
        }

        /// <summary>
        /// Creates the prefix list on first call, which turns on the prefix fallback in FindValues
        /// (with no prefixes until the caller adds some to the returned list).
        /// </summary>
        public ObjectList GetValueOrder()
        {
            if (this._metaValues_ == null)
            {
                this._metaValues_ = new ObjectList();
            }

            ObjectList ret = this._metaValues_;
            return ret;
        }

        public void SetValueOrder(ObjectList aMetaValues)
        {
            this._metaValues_ = aMetaValues;
        }

        /// <summary>
        /// For each stored key that passes both the prefix test and the name test against
        /// metaAttribute, writes empty-string entries into attributesMap; the bag's own values are
        /// only read to count them.
        /// </summary>
        public void ExportAttributes(FieldInfo2 metaAttribute, PropertyMap attributesMap, bool isClearValues)
        {
            IObjectHolder attr_quest_name_nc_itr = MelmeTroUtils.GetDefaultCollection(this._attributesMap_);
            while (attr_quest_name_nc_itr.IsDirty())
            {
                int index = 0;
                bool proper_local = false;
                bool is_proper_column_name = false;
                string attr_question_name_nc = (string)(attr_quest_name_nc_itr.GetObject());
                string db_name_nc = "";
                string nm_nc = "";
                // A colon divides the key into db_name_nc and nm_nc only when no '@' appears
                // before it: "db:col" divides at index 2, while in "x@y:z" the '@' at 1 precedes
                // the colon at 3, so index becomes -1 and the whole key is taken as the name.
                index = attr_question_name_nc.IndexOf(':');

                if (index != -1)
                {
                    int at_part = attr_question_name_nc.IndexOf('@');

                    if (at_part >= 0 && index > at_part)
                    {
                        index = -1;
                    }
                }

                if (index != -1)
                {
                    db_name_nc = StringSlicer.g(attr_question_name_nc, 0, index);
                    nm_nc = StringSlicer.c(attr_question_name_nc, index + 1);
                }
                else
                {
                    nm_nc = attr_question_name_nc;
                }

                // Prefix test: with f set, db_name_nc must match f as a wildcard pattern; without
                // it, only keys with no prefix pass, unless feature 5 is enabled and N is "*",
                // which admits every prefix.
                if (metaAttribute.f != null)
                {
                    if (WildcardMatcher.IsMatch(db_name_nc, metaAttribute.f))
                    {
                        proper_local = true;
                    }
                }
                else
                {
                    if (db_name_nc.Equals(""))
                    {
                        proper_local = true;
                    }
                    if (FeatureSupport.IsFeatureEnabled(5) && metaAttribute.N.Equals("*"))
                    {
                        proper_local = true;
                    }
                }

                // Name test: when j is set, N is used as a wildcard pattern against nm_nc,
                // otherwise it must equal nm_nc exactly; a null N fails every key.
                if (metaAttribute.N != null)
                {
                    if (metaAttribute.j)
                    {
                        if (WildcardMatcher.IsMatch(nm_nc, metaAttribute.N))
                        {
                            is_proper_column_name = true;
                        }
                    }
                    else
                    {
                        if (metaAttribute.N.Equals(nm_nc))
                        {
                            is_proper_column_name = true;
                        }
                    }
                }

                if ((proper_local) && (is_proper_column_name))
                {
                    ObjectList vals = (ObjectList)this._attributesMap_.GetValue(attr_question_name_nc);

                    // With R set and q equal to -1, one entry per stored value is written under
                    // numbered names, e.g. "col" holding three values yields "col#1", "col#2" and
                    // "col#3"; otherwise the key itself gets a single entry.
                    if (metaAttribute.R && metaAttribute.q == -1)
                    {
                        int i;
                        for (i = 0; i < vals.GetCount(); i++)
                        {
                            attributesMap.ReplaceValue(attr_question_name_nc + "#" + (i + 1), "");
                        }
                    }
                    else
                    {
                        attributesMap.ReplaceValue(attr_question_name_nc, "");
                    }
                }
            }
        }

        /// <summary>
        /// Looks the name up exactly; if it is absent and has no colon, tries each prefix from the
        /// value-order list as "prefix:name" and returns the first hit. With prefixes ["db","app"]
        /// and name "id", "db:id" is tried before "app:id". Returns null when nothing matches.
        /// </summary>
        public ObjectList FindValues(string k)
        {
            ObjectList v = (ObjectList)this._attributesMap_.GetValue(k);

            if (v == null && this._metaValues_ != null)
            {
                if (k.IndexOf(':') == -1)
                {
                    int index = 0;

                    for (index = 0; index < _metaValues_.GetCount(); index++)
                    {
                        string attrib_name_colon_attrib_name = (string)(_metaValues_.GetAt(index));

                        v = (ObjectList)(this._attributesMap_.GetValue(attrib_name_colon_attrib_name + ":" + k));

                        if (v != null)
                        {
                            break;
                        }
                    }
                }
            }

            ObjectList ret = v;
            return ret;
        }

        /// <summary>
        /// Returns the zero-based i-th value of k as found by FindValues. A negative i asks for the
        /// only value: it throws when several exist and otherwise reads index 0. An index past the
        /// end, or an unknown name, gives null.
        /// </summary>
        public object GetValue(string k, int i)
        {
            ObjectList vals = this.FindValues(k);
            object ret;

            if (vals == null)
            {
                ret = null;
            }
            else
            {
                if (vals.GetCount() > 1 && i < 0)
                {
                    throw new DetailedException("mirorel:item", "More than one value is available for the attribute '" + k + "'. Please be explicit by using a name of the form attrname#1.");
                }

                if (i < 0)
                {
                    i = 0;
                }

                ret = (i < vals.GetCount() ? vals.GetItem(i) : null);
            }

            return ret;
        }

        /// <summary>
        /// Parses k with the bag's case flag and writes v under the parsed H. Names that fail to
        /// parse, and parsed names with j set, are refused: with overwrite they return false,
        /// otherwise they throw. With R set the value is appended or written into a numbered slot;
        /// otherwise the attribute becomes the single value v, or is removed when v is null.
        /// </summary>
        public bool SetAttribute(string k, string v, bool overwrite)
        {
            FieldInfo2 attribute_info = MelmeTroUtils.ParseItemNameWithCase(k, this._caseInsensitive_);
            bool ret;

            if (attribute_info == null)
            {
                if (overwrite)
                {
                    ret = false;
                }
                else
                {
                    throw new DetailedException("mirorel:item", "Invalid attribute name: '" + k + "'.");
                }
            }
            else
            {
                if (attribute_info.j)
                {
                    if (overwrite)
                    {
                        ret = false;
                    }
                    else
                    {
                        throw new DetailedException("mirorel:item", "Attribute '" + k + "' is a meta attribute used to find the number of values available. It cannot be set.");
                    }
                }
                else
                {
                    // From here on the map key is H from the parse result, not the text that was
                    // passed in.
                    k = attribute_info.H;

                    if (attribute_info.R)
                    {
                        ObjectList values = (ObjectList)this._attributesMap_.GetValue(k);

                        // Removing a value from an attribute that does not exist returns false
                        // without touching the map; a list is created only when there is a value
                        // to put in it.
                        if (values == null)
                        {
                            if (v != null)
                            {
                                values = new ObjectList();
                            }
                            else
                            {
                                return false;
                            }
                        }

                        if (v != null)
                        {
                            // q of -1 appends. Otherwise the list is padded with empty strings up
                            // to q entries and v is written at zero-based q-1: for q=3 and a list
                            // ["a"], padding gives ["a","",""] and v lands at index 2. A q above
                            // 32768 is refused before any padding.
                            if (attribute_info.q == -1)
                            {
                                values.Add(v);
                            }
                            else
                            {
                                if (attribute_info.q > 32768)
                                {
                                    if (overwrite)
                                    {
                                        return false;
                                    }

                                    throw new DetailedException("mirorel:item", "An attribute cannot hold more than 32768 values.");
                                }

                                int i;

                                for (i = values.GetCount(); i < attribute_info.q; i++)
                                {
                                    values.InsertItem("", values.GetCount());
                                }

                                values.SetItem(v, attribute_info.q - 1);
                            }

                            // Storing the list back also adds it to the map when it was newly
                            // created above.
                            _attributesMap_.ReplaceValue(k, values);
                        }
                        else
                        {
                            // A null v with q above 0 removes the entry at q-1 if the list is long
                            // enough, shifting later entries down, and the key is dropped once the
                            // list is empty; other null writes change nothing but still return
                            // true.
                            if (values.GetCount() >= attribute_info.q && attribute_info.q > 0)
                            {
                                values.RemoveAtIndex(attribute_info.q - 1);

                                if (values.GetCount() == 0)
                                {
                                    _attributesMap_.Remove(k);
                                }
                            }
                        }
                    }
                    else
                    {
                        this.SetSingleValue(k, v);
                    }

                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Stores v as a fresh one-element list, replacing any earlier list; null removes the
        /// attribute.
        /// </summary>
        public void SetSingleValue(string k, string v)
        {
            ObjectList val_array;

            if (v != null)
            {
                val_array = new ObjectList();
                val_array.InsertItem(v, 0);
                this._attributesMap_.ReplaceValue(k, val_array);
            }
            else
            {
                this._attributesMap_.Remove(k);
            }
        }

        /// <summary>
        /// Stores the given list under k as it is, without name parsing; null removes k.
        /// </summary>
        public void SetValueList(string k, ObjectList values)
        {
            if (values != null)
            {
                this._attributesMap_.ReplaceValue(k, values);
            }
            else
            {
                this._attributesMap_.Remove(k);
            }
        }

        /// <summary>
        /// Appends v to the list of the parsed H, creating the list when needed. Unlike
        /// SetAttribute there is no overwrite flag: names that fail to parse, or that have j or R
        /// set, always throw. A null v returns before any parsing, so an invalid name raises
        /// nothing in that case.
        /// </summary>
        public void AppendAttribute(string k, string v)
        {
            if (v != null)
            {
                FieldInfo2 metaAttribute = MelmeTroUtils.ParseItemNameWithCase(k, this._caseInsensitive_);
                ObjectList val_array;

                if (metaAttribute == null)
                {
                    throw new DetailedException("mirorel:item", "Invalid attribute name: '" + k + "'.");
                }
                else if (metaAttribute.j || metaAttribute.R)
                {
                    throw new DetailedException("mirorel:item", "Attribute '" + k + "' is a meta attribute used to find the number of values available. It cannot be set.");
                }
                else
                {
                    k = metaAttribute.H;
                    val_array = (ObjectList)this._attributesMap_.GetValue(k);

                    if (val_array == null)
                    {
                        val_array = new ObjectList();
                    }
                    val_array.Add(v);

                    this._attributesMap_.ReplaceValue(k, val_array);
                }
            }
        }

        /// <summary>
        /// Appends v under k exactly as given, with no name parsing or checks; a null v is ignored.
        /// </summary>
        public void AddValue(string k, string v)
        {
            if (v != null)
            {
                ObjectList val_array = (ObjectList)this._attributesMap_.GetValue(k);

                if (val_array == null)
                {
                    val_array = new ObjectList();
                }

                val_array.Add(v);
                this._attributesMap_.ReplaceValue(k, val_array);
            }
        }

        /// <summary>
        /// A null list clears every attribute by replacing the map; otherwise only the listed keys
        /// are removed.
        /// </summary>
        public void RemoveAttributes(ObjectList a)
        {
            int i;

            if (a == null)
            {
                _attributesMap_ = new PropertyMap();
            }
            else
            {
                for (i = 0; i < a.GetCount(); i++)
                {
                    _attributesMap_.Remove(a.GetAt(i));
                }
            }
        }

        /// <summary>
        /// Renders one line per key as "name=v1, v2 \r\n", reading the values through FindValues
        /// and casting each to string.
        /// </summary>
        public override string ToString()
        {
            TextBuilder buf = new TextBuilder();
            IObjectHolder it = MelmeTroUtils.GetDefaultCollection(this._attributesMap_);

            while (it.IsDirty())
            {
                string name = (string)(it.GetObject());

                buf.uS(name).uS("=");
                ObjectList vals = this.FindValues(name);

                for (int i = 0; i < vals.GetCount(); i++)
                {
                    string val = (string)(vals.GetItem(i));

                    buf.uS(val);

                    if (i != (vals.GetCount() - 1))
                    {
                        buf.uS(", ");
                    }
                }

                buf.uS(" \r\n");
            }

            string ret = buf.ToString();
            return ret;
        }
    }

    /// <summary>
    /// Stores attributes as columns: _columnValues_ maps a name to an integer slot in
    /// _itemAttributes_, and each slot holds null, a string (one value) or an ObjectList (several
    /// values). New columns take the current map count as their index, so indices stay 0..n-1 as
    /// long as names are only added through this class. indexSet and indexDirty let AddValue
    /// remember columns whose first value was null.
    /// </summary>
    internal sealed class IndexedAttributes
    {
        /// <summary>
        /// Name to column index; the values are boxed ints read back with (int) casts.
        /// </summary>
        private PropertyMap _columnValues_;
        /// <summary>
        /// Slot list indexed by column number; it may be shorter than the number of columns, and
        /// readers treat missing slots as null.
        /// </summary>
        private ObjectList _itemAttributes_;
        /// <summary>
        /// Prefixes tried, in order, as "prefix:name" when a name without a colon is not found
        /// directly.
        /// </summary>
        private ObjectList _metaValues_;

        private bool _caseInsensitive_;

        /// <summary>
        /// Creates an instance that shares the map, slot list and prefix list with from, so writes
        /// through either are seen by both.
        /// </summary>
        public static IndexedAttributes ShallowCopy(IndexedAttributes from)
        {
            IndexedAttributes to = new IndexedAttributes(from.IsCaseSensitive(), from._columnValues_, from._itemAttributes_, from.GetPrefixes());
            return to;
        }

        /// <summary>
        /// Builds a separate instance with the same flag: each name/index pair is put into the new
        /// map, and the new slot list is sized to the source's count and filled slot by slot. The
        /// prefix list stays the empty one the constructor creates. Returns null for a null source.
        /// </summary>
        public static IndexedAttributes DeepCopy(IndexedAttributes from)
        {
            IndexedAttributes to;

            if (from == null)
            {
                to = null;
            }
            else
            {
                to = new IndexedAttributes(from.IsCaseSensitive());

                PropertyMap to_columnMap = to.GetAttributeTable();
                IObjectHolder key_itr = MelmeTroUtils.GetDefaultCollection(from._columnValues_);

                while (key_itr.IsDirty())
                {
                    string k = (string)(key_itr.GetObject());

                    int num = (int)(from._columnValues_.GetValue(k));

                    to_columnMap.ReplaceValue(k, num);
                }

                ObjectList to_values = to.GetValues();
                // Truncate sizes the new list to the source count (SetValueObject uses it to grow
                // the list too), so every SetItem below targets a valid index.
                to_values.Truncate(from._itemAttributes_.GetCount());

                int i;

                for (i = 0; i < from._itemAttributes_.GetCount(); i++)
                {
                    to_values.SetItem(from._itemAttributes_.GetAt(i), i);
                }
            }

            return to;
        }

        /// <summary>
        /// Brings in another instance's values. If from is null or has no columns nothing happens.
        /// If this instance has no columns yet, its map, slot list and prefix list are filled with
        /// the source's entries, keeping the source indices. Otherwise values are merged by name
        /// through SetObjectValue, so each lands at this instance's column for that name, created
        /// at the end when missing.
        /// </summary>
        public void CopyFrom(IndexedAttributes from)
        {
            if (from == null)
            {
                return;
            }

            if (!(from._columnValues_ != null && from._columnValues_.GetCount() > 0))
            {
                return;
            }

            if (!(this._columnValues_ != null && this._columnValues_.GetCount() > 0))
            {
                // Copy column values.
                if (this._columnValues_ == null)
                {
                    this._columnValues_ = new PropertyMap();
                }
                else
                {
                    this._columnValues_.Clear();
                }

                IObjectHolder val_itr = MelmeTroUtils.GetDefaultCollection(from._columnValues_);

                while (val_itr.IsDirty())
                {
                    object key = val_itr.GetObject();
                    object val = from._columnValues_.GetValue(key);

                    this._columnValues_.ReplaceValue(key, val);
                }

                if (from._itemAttributes_ != null)
                {
                    if (_itemAttributes_ == null)
                    {
                        _itemAttributes_ = new ObjectList();
                    }
                    else
                    {
                        _itemAttributes_.Clear();
                    }

                    IEnumerator it = from._itemAttributes_.GetEnumerator();
                    while (it.MoveNext())
                    {
                        object val = (object)it.Current;
                        _itemAttributes_.Add(val);
                    }
                }

                if (from._metaValues_ != null)
                {
                    if (_metaValues_ == null)
                    {
                        _metaValues_ = new ObjectList();
                    }
                    else
                    {
                        _metaValues_.Clear();
                    }

                    IEnumerator it = from._metaValues_.GetEnumerator();
                    while (it.MoveNext())
                    {
                        object val = (object)it.Current;
                        _metaValues_.Add(val);
                    }
                }
            }
            else
            {
                // column_count covers both the source map and a possibly longer source slot list,
                // so every valid source index fits the lookup array built below.
                int column_count = from._columnValues_.GetCount();

                if (from._itemAttributes_ != null && from._itemAttributes_.GetCount() > column_count)
                {
                    column_count = from._itemAttributes_.GetCount();
                }

                ObjectList not_present_in_meta = null;
                // Index-to-name table for the source; if two names share an index, the one
                // iterated last wins. Names whose index is not below column_count cannot be placed
                // and are collected in not_present_in_meta.
                string[] meta_value_to_column_name_index = new string[column_count];

                IObjectHolder from_meta_key_iterator = MelmeTroUtils.GetDefaultCollection(from._columnValues_);

                while (from_meta_key_iterator.IsDirty())
                {
                    string key_from = (string)(from_meta_key_iterator.GetObject());

                    if (key_from == null)
                    {
                        continue;
                    }

                    int to_index = (int)(from._columnValues_.GetValue(key_from));

                    if (to_index < column_count)
                    {
                        meta_value_to_column_name_index[to_index] = key_from;
                    }
                    else
                    {
                        if (not_present_in_meta == null)
                        {
                            not_present_in_meta = new ObjectList();
                        }

                        not_present_in_meta.Add(key_from);
                    }
                }

                int from_meta_value_size = from._itemAttributes_ == null ? 0 : from._itemAttributes_.GetCount();

                // Walking by index copies columns in source order. Example: source {"a":0,"b":1}
                // with slots ["x","y"] merged into this {"b":0}: b's slot 0 becomes "y", and a is
                // created as column 1 holding "x". A source index beyond the source slot list is
                // copied as null.
                for (int to_index = 0; to_index < column_count; to_index++)
                {
                    string key_from = meta_value_to_column_name_index[to_index];

                    if (key_from != null)
                    {
                        SetObjectValue(key_from, to_index < from_meta_value_size ? from._itemAttributes_.GetAt(to_index) : null);
                    }
                }

                // Names that had no usable source index still get a column here, holding null.
                if (not_present_in_meta != null)
                {
                    for (int to_index = 0; to_index < not_present_in_meta.GetCount(); to_index++)
                    {
                        SetObjectValue((string)not_present_in_meta.GetItem(to_index), null);
                    }
                }
            }
        }

        /// <summary>
        /// Columns whose value AddValue set to null; a later AddValue to one of them stores [null,
        /// v] so the earlier null stays as the first value.
        /// </summary>
        internal TypedList<int> indexSet = null;
        /// <summary>
        /// True while indexSet may hold entries; AddValue searches indexSet only when this is set
        /// and clears it once the set is empty.
        /// </summary>
        internal bool indexDirty = false;

        // default ctor
        public IndexedAttributes()
        {
            _caseInsensitive_ = false;
            _metaValues_ = new ObjectList();
            _columnValues_ = new PropertyMap();
            _itemAttributes_ = new ObjectList();
        }

        public IndexedAttributes(bool caseInsensitive)
        {
            _caseInsensitive_ = caseInsensitive;
            _metaValues_ = new ObjectList();
            _columnValues_ = new PropertyMap();
            _itemAttributes_ = new ObjectList();
        }

        /// <summary>
        /// Uses the given objects directly rather than creating new ones; ShallowCopy relies on
        /// this to share state.
        /// </summary>
        public IndexedAttributes(bool caseInsensitive, PropertyMap map, ObjectList v, ObjectList meta)
        {
            _caseInsensitive_ = caseInsensitive;
            _metaValues_ = meta;
            _columnValues_ = map;
            _itemAttributes_ = v;
        }

        public bool IsCaseSensitive()
        {
            bool ret = _caseInsensitive_;
            return ret;
        }

        /// <summary>
        /// Passing false throws once any column exists; passing true is accepted at any time.
        /// </summary>
        public void SetCaseSensitive(bool caseInsensitive)
        {
            if (!caseInsensitive && this._columnValues_.GetCount() > 0)
            {
                throw new DetailedException("MIRORELItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
            }

            this._caseInsensitive_ = caseInsensitive;
        }

        public PropertyMap GetAttributeTable()
        {
            PropertyMap ret = this._columnValues_;
            return ret;
        }

        public void SetAttributeTable(PropertyMap aNameMap)
        {
            this._columnValues_ = aNameMap;
        }

        /// <summary>
        /// Exact lookup only, with no prefix fallback and no normalization, unlike FindIndex;
        /// returns -1 when the name is absent.
        /// </summary>
        public int GetAttributeIndex(string k)
        {
            int ret;

            if (this._columnValues_.ContainsKey(k))
            {
                ret = (int)this._columnValues_.GetValue(k);
            }
            else
            {
                ret = -1;
            }

            return ret;
        }

        public ObjectList GetValues()
        {
            ObjectList ret = _itemAttributes_;
            return ret;
        }

        /// <summary>
        /// Stores the string k itself as the content of slot i. Indices outside 0..4096 throw here,
        /// whereas SetValueObject silently ignores them.
        /// </summary>
        public void SetValueAt(string k, int i)
        {
            if (i < 0 || i > 4096)
            {
                throw new DetailedException("mirorel:item", "Invalid index " + i);
            }

            this.SetValueObject(k, i);
        }

        /// <summary>
        /// Adds name k to the content of slot i. A string slot becomes k itself when expandTo is 0;
        /// otherwise it becomes [old, expandTo-1 nulls, k], so with expandTo 3 k sits at index 3. A
        /// list slot is padded with nulls to expandTo entries and k is appended, e.g. two entries
        /// and expandTo 4 put k at index 4. Any other content, null included, throws.
        /// </summary>
        public void AddIndexedValue(string k, int i, int expandTo)
        {
            if (i < 0 || i > 4096)
            {
                throw new DetailedException("mirorel:item", "Invalid index " + i);
            }

            object v = _itemAttributes_.GetItem(i);

            if (v is string)
            {
                if (expandTo == 0)
                {
                    this.SetValueObject(k, i);
                }
                else
                {
                    ObjectList a = new ObjectList();

                    a.Add(((string)v));
                    for (int n = 1; n < expandTo; n++)
                    {
                        a.Add(null);
                    }

                    a.Add(k);

                    this.SetValueObject(a, i);
                }
            }
            else if (v is ObjectList)
            {
                ObjectList a = (ObjectList)(v);

                for (int n = a.GetCount(); n < expandTo; n++)
                {
                    a.Add(null);
                }

                a.Add(k);

                this.SetValueObject(a, i);
            }
            else
            {
                throw new DetailedException("mirorel:item", "Unknown data type at index: " + i);
            }
        }

        /// <summary>
        /// Writes k into slot i, first growing the list to i+1 entries when it is shorter. Indices
        /// outside 0..4096 are dropped without any error, so callers that need one check first.
        /// </summary>
        public void SetValueObject(object k, int i)
        {
            if (i < 0 || i > 4096)
            {
                return;
            }

            if (_itemAttributes_.GetCount() < i + 1)
            {
                // Expand column size.
                _itemAttributes_.Truncate(i + 1);
            }

            _itemAttributes_.SetItem(k, i);
        }

        /// <summary>
        /// Resolves k with FindIndex and returns that slot's content; an unknown name (-1) or a
        /// slot beyond the list yields null.
        /// </summary>
        public object GetValueByName(string k)
        {
            int c = this.FindIndex(k);
            object ret = GetValueByIndex(c);

            return ret;
        }

        public object GetValueByIndex(int c)
        {
            object ret;

            if (c < 0 || (c + 1) > _itemAttributes_.GetCount())
            {
                ret = null;
            }
            else
            {
                ret = _itemAttributes_.GetItem(c);
            }

            return ret;
        }

        /// <summary>
        /// Returns value i of column c as a string: a string slot answers only i=0, a list slot
        /// answers any i below its count, and anything else, including a missing column, gives
        /// null.
        /// </summary>
        public string GetStringValue(int c, int i)
        {
            string ret = null;

            if (c < 0 || (c + 1) > _itemAttributes_.GetCount())
            {
                ret = null;
            }
            else
            {
                object c_raw = _itemAttributes_.GetItem(c);

                if (c_raw is string && i == 0)
                {
                    ret = (string)c_raw;
                }
                else if (c_raw is ObjectList)
                {
                    if (((ObjectList)c_raw).GetCount() > i)
                    {
                        ret = (string)(((ObjectList)c_raw).GetItem(i));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A string slot is wrapped in a new one-element list; a list slot is returned as the
        /// stored object, so adding to the result changes the column. Null and other content give
        /// null.
        /// </summary>
        public ObjectList GetValueList(string k)
        {
            ObjectList ret = null;
            object raw = this.GetValueByName(k);

            if (raw is string)
            {
                ret = new ObjectList();
                ret.Add(raw);
            }
            else if (raw is ObjectList)
            {
                ret = (ObjectList)raw;
            }

            return ret;
        }

        /// <summary>
        /// For a list slot, a negative i is accepted only when at most one value exists and then
        /// means index 0; more values throw, and an index past the end gives null. A non-list slot
        /// is returned for i of 0 or below and null for any larger i.
        /// </summary>
        public object GetValueAtIndex(string k, int i)
        {
            object raw = this.GetValueByName(k);
            object ret;

            if (raw is ObjectList)
            {
                ObjectList vals = (ObjectList)raw;

                if (vals.GetCount() > 1 && i < 0)
                {
                    throw new DetailedException("mirorel:item", "More than one value is available for the attribute '" + k + "'. Please be explicit by using a name of the form attrname#1.");
                }

                if (i < 0)
                {
                    i = 0;
                }

                raw = (i < vals.GetCount() ? vals.GetItem(i) : null);
            }
            else
            {
                if (i > 0)
                {
                    raw = null;
                }
            }

            ret = raw;
            return ret;
        }

        public void SetValues(ObjectList values)
        {
            _itemAttributes_ = values;
        }

        public ObjectList GetPrefixes()
        {
            ObjectList ret = _metaValues_;
            return ret;
        }

        public void SetPrefixes(ObjectList aMetaValues)
        {
            _metaValues_ = aMetaValues;
        }

        /// <summary>
        /// Same prefix and name tests as AttributeBag.ExportAttributes, applied to column names,
        /// but each match writes only its own name as one empty entry, and nothing is written when
        /// R is set.
        /// </summary>
        public void CopyAttributes(FieldInfo2 metaAttribute, PropertyMap attributesMap, bool isClearValues)
        {
            IObjectHolder name_nc_itr = MelmeTroUtils.GetDefaultCollection(this._columnValues_);

            while (name_nc_itr.IsDirty())
            {
                int index = 0;
                bool proper_local = false;
                bool is_proper_column_name = false;
                string attr_question_name_nc = (string)(name_nc_itr.GetObject());
                string db_name_nc = "";
                string nm_nc = "";

                // The '@' check keeps a colon that follows an '@' from dividing the name, as in
                // "x@y:z".
                index = attr_question_name_nc.IndexOf(':');

                if (index != -1)
                {
                    int at_part = attr_question_name_nc.IndexOf('@');

                    if (at_part >= 0 && index > at_part)
                    {
                        index = -1;
                    }
                }

                if (index != -1)
                {
                    db_name_nc = StringSlicer.g(attr_question_name_nc, 0, index);
                    nm_nc = StringSlicer.c(attr_question_name_nc, index + 1);
                }
                else
                {
                    nm_nc = attr_question_name_nc;
                }

                if (metaAttribute.f != null)
                {
                    if (WildcardMatcher.IsMatch(db_name_nc, metaAttribute.f))
                    {
                        proper_local = true;
                    }
                }
                else
                {
                    if (db_name_nc.Equals(""))
                    {
                        proper_local = true;
                    }

                    if (FeatureSupport.IsFeatureEnabled(5) && metaAttribute.N.Equals("*"))
                    {
                        proper_local = true;
                    }
                }

                if (metaAttribute.N != null)
                {
                    if (metaAttribute.j)
                    {
                        if (WildcardMatcher.IsMatch(nm_nc, metaAttribute.N))
                        {
                            is_proper_column_name = true;
                        }
                    }
                    else
                    {
                        if (metaAttribute.N.Equals(nm_nc))
                        {
                            is_proper_column_name = true;
                        }
                    }
                }

                if ((proper_local) && (is_proper_column_name) && !metaAttribute.R)
                {
                    attributesMap.ReplaceValue(attr_question_name_nc, "");
                }
            }
        }

        /// <summary>
        /// Lookup with prefix fallback and with the normalized retry allowed.
        /// </summary>
        public int FindIndex(string k)
        {
            int ret = FindIndexOrAlias(k, false);
            return ret;
        }

        /// <summary>
        /// Returns -1 at once for an empty map or a null or empty name. Otherwise tries k directly
        /// and with each prefix; if that fails while the case flag and errorIfNonExistent are both
        /// false, it retries with MelmeTroUtils.NormalizeToken(k) when that differs from k.
        /// errorIfNonExistent only suppresses this retry; no exception is raised here.
        /// </summary>
        public int FindIndexOrAlias(string k, bool errorIfNonExistent)
        {
            int column_index = -1;

            if (!(this._columnValues_.GetCount() > 0 && k != null && k.Length > 0))
            {
                return column_index;
            }

            column_index = this._private_addColumn_NoKeywordLookup_Index(k);

            if (!(column_index != -1 || this._caseInsensitive_ || errorIfNonExistent))
            {
                string normalizedName = MelmeTroUtils.NormalizeToken(k);

                if (!k.Equals(normalizedName))
                {
                    column_index = this._private_addColumn_NoKeywordLookup_Index(normalizedName);
                }
            }

            return column_index;
        }

        /// <summary>
        /// Exact lookup, then, for names without a colon, each prefix as "prefix:name" in list
        /// order, with the first hit winning; returns -1 when nothing matches.
        /// </summary>
        private int _private_addColumn_NoKeywordLookup_Index(string k)
        {
            object a = this._columnValues_.GetValue(k);
            int index;

            if (a == null)
            {
                if (k.IndexOf(':') == -1 && _metaValues_ != null)
                {
                    for (index = 0; index < _metaValues_.GetCount(); index++)
                    {
                        string key = (string)(_metaValues_.GetAt(index));
                        a = this._columnValues_.GetValue(key + ":" + k);

                        if (a != null)
                            break;
                    }
                }
            }

            if (a == null)
            {
                return -1;
            }
            else
            {
                return (int)(a);
            }
        }

        /// <summary>
        /// Delegates to SetValueAtPosition and returns true.
        /// </summary>
        public bool TryAddValue(string k, string v, int index, bool overwrite)
        {
            this.SetValueAtPosition(k, v, index);
            return true;
        }

        /// <summary>
        /// Adds one value to column k, creating the column at the next index when k is unknown. A
        /// string slot turns into a two-element list, a list slot grows in place, and an empty slot
        /// takes v. With the case flag false the name is normalized first, which is why the lookup
        /// below is told to skip its own normalized retry.
        /// </summary>
        public void AddValue(string k, string v)
        {
            int col_index;

            if (this.indexSet == null)
            {
                this.indexSet = new TypedList<int>();
            }

            if (!this._caseInsensitive_)
            {
                k = MelmeTroUtils.NormalizeToken(k);
            }

            col_index = FindIndexOrAlias(k, !this._caseInsensitive_);

            if (col_index == -1)
            {
                col_index = (this._columnValues_.GetCount());
                // New column.
                this._columnValues_.ReplaceValue(k, col_index);

                this.SetValueObject(v, col_index);

                // Recording a null first value lets the next AddValue keep it as the list's first
                // element instead of overwriting it.
                if (v == null)
                {
                    this.indexSet.Add(col_index);
                    indexDirty = true;
                }
            }
            else
            {
                object existing = null;

                if (this._itemAttributes_.GetCount() > col_index)
                {
                    existing = this._itemAttributes_.GetItem(col_index);
                }

                if (existing == null)
                {
                    // Empty column.
                    int num = indexDirty ? this.indexSet.IndexOf(col_index) : -1;

                    // Example: AddValue("x", null) then AddValue("x", "a") gives [null, "a"]; a
                    // slot emptied by RemoveValues is not in indexSet, so the same second call
                    // just stores "a".
                    if (num >= 0)
                    {
                        ObjectList n = new ObjectList();

                        n.Add(null);
                        n.Add(v);

                        SetValueObject(n, col_index);

                        indexSet.PopAt(num);

                        if (this.indexSet.GetCount() == 0)
                        {
                            indexDirty = false;
                        }
                    }
                    else
                    {
                        SetValueObject(v, col_index);

                        if (v == null)
                        {
                            indexSet.Add(col_index);
                            indexDirty = true;
                        }
                    }
                }
                else if (existing is string)
                {
                    // Convert to a two-value array to join all values.
                    ObjectList vals = new ObjectList();
                    vals.Add(existing);
                    vals.Add(v);

                    SetValueObject(vals, col_index);
                }
                else if (existing is ObjectList)
                {
                    // Just push the value.
                    ((ObjectList)existing).Add(v);
                }
            }
        }

        /// <summary>
        /// Writes v as value number index of column k. index -1 replaces the whole slot. For an
        /// index above 0, a single value becomes a list padded with nulls so v lands at that index:
        /// "a" with index 3 gives ["a", null, null, v]. A list slot is padded to index+1 entries
        /// and its entry at index is replaced. Index 0 on a non-list slot replaces it.
        /// </summary>
        public void SetValueAtPosition(string k, string v, int index)
        {
            if (index == -1)
            {
                SetObjectValue(k, v);
                return;
            }

            object existing = null;
            int col_index = this.FindIndex(k);

            if (col_index == -1 && index == 0)
            {
                SetObjectValue(k, v);
            }
            else if (col_index != -1 && _itemAttributes_.GetCount() > col_index)
            {
                existing = _itemAttributes_.GetItem(col_index);
            }

            if (existing is ObjectList || index > 0)
            {
                ObjectList vals;

                if (!(existing is ObjectList))
                {
                    vals = new ObjectList();
                    vals.Add(existing);

                    while (vals.GetCount() < index)
                    {
                        vals.Add(null);
                    }

                    vals.Add(v);
                    SetObjectValue(k, vals);
                }
                else
                {
                    vals = (ObjectList)existing;

                    while (vals.GetCount() <= index)
                    {
                        vals.Add(null);
                    }

                    vals.SetAt(index, v);
                }
            }
            else
            {
                SetObjectValue(k, v);
            }
        }

        /// <summary>
        /// Stores v as the whole slot of column k, normalizing the name first when the case flag is
        /// false and creating the column at an index equal to the current map count when it is
        /// missing.
        /// </summary>
        public void SetObjectValue(string k, object v)
        {
            int col_index;

            if (!_caseInsensitive_)
            {
                k = MelmeTroUtils.NormalizeToken(k);
            }

            col_index = this.FindIndex(k);

            if (col_index == -1)
            {
                col_index = this._columnValues_.GetCount();
                this._columnValues_.ReplaceValue(k, col_index);
            }

            this.SetValueObject(v, col_index);
        }

        /// <summary>
        /// Clears slots by name while keeping the name-to-index map, so a later write to the same
        /// name reuses its column. A null list replaces the slot list with an empty one, which
        /// empties every column's value but keeps all names mapped.
        /// </summary>
        public void RemoveValues(ObjectList names)
        {
            int i;

            if (names == null)
            {
                _itemAttributes_ = new ObjectList();
            }
            else
            {
                for (i = 0; i < names.GetCount(); i++)
                {
                    string name = !_caseInsensitive_ ? MelmeTroUtils.NormalizeToken((string)names.GetAt(i)) : (string)names.GetAt(i);
                    int col_index = this.FindIndexOrAlias(name, !_caseInsensitive_);

                    if (col_index != -1 && _itemAttributes_.GetCount() > col_index)
                    {
                        _itemAttributes_.SetItem(null, col_index);
                    }
                }
            }
        }

        /// <summary>
        /// Renders each slot as "[i]=value\r\n" in index order, casting each slot to string.
        /// </summary>
        public override string ToString()
        {
            TextBuilder buf = new TextBuilder();

            for (int i = 0; i < _itemAttributes_.GetCount(); i++)
            {
                string val = (string)_itemAttributes_.GetAt(i);

                buf.uS("[").uS((object)i).uS("]").uS("=");
                buf.uS(val);
                buf.uS("\r\n");
            }

            string ret = buf.ToString();
            return ret;
        }
    }
}
