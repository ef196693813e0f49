namespace SqlFunctions {
    using System;
    using System.Collections.Generic;
    using EvdeFen.Sql;
    
    /// <summary>Abstract class for various collections</summary>
    /// <typeparam name="T">items.</typeparam>
    internal abstract class NamedItemCollection<T> {
        /// <summary>List of items.</summary>
        protected internal RecordList<T> items;
        
        private TypedHashtable<string, int> nameIndex;
        
        /// <summary>Constructor.</summary>
        /// <param name="initialItems">Initial value.</param>
        protected internal NamedItemCollection(T[] initialItems) {
            this.items = new RecordList<T>();
            foreach (T item in initialItems) {
                this.items.Add(item);
            }
        }
        
        /// <summary>Returns the number of items.</summary>
        /// <returns>Number of items.</returns>
        public int Count() {
            int count = this.items.CountItems();
            return count;
        }
        
        /// <summary>Sorts items.</summary>
        public void Sort() {
            this.items.Sort(new Comparison<T>(this.CompareItems));
            this.ResetIndex();
        }
        
        /// <summary>Remove items by the parameter.</summary>
        /// <param name="filters">Info to remove.</param>
        public void RemoveByFilter(RecordList<LikePattern> filters) {
            if (((filters != null) 
                        && (filters.CountItems() > 0))) {
                RecordList<T> kept = new RecordList<T>();
                foreach (T item in this.items) {
                    bool matches = true;
                    foreach (LikePattern filter in filters) {
                        if ((this.MatchesFilter(item, filter.Kind, filter.Prefix, filter.Original) == false)) {
                            matches = false;
                            break;
                        }
                    }
                    if (matches) {
                        kept.Add(item);
                    }
                }
                if ((kept.CountItems() != this.items.CountItems())) {
                    this.items = kept;
                    this.ResetIndex();
                }
            }
        }
        
        /// <summary>Remove items by the parameter.</summary>
        /// <param name="kind">Type of criteria.</param>
        /// <param name="pattern">String to compare.</param>
        public void RemoveByColumn(int kind, string pattern) {
            this.RemoveMatchingItems(kind, pattern, null);
        }
        
        /// <summary>Remove items by the parameter.</summary>
        /// <param name="kind">Type of criteria.</param>
        /// <param name="pattern">String to compare.</param>
        /// <param name="extraInfo">Extra info.</param>
        public void RemoveMatchingItems(int kind, string pattern, string extraInfo) {
            if ((pattern == null)) {
                pattern = "";
            }
            RecordList<T> kept = new RecordList<T>();
            foreach (T item in this.items) {
                if (this.MatchesFilter(item, kind, pattern, extraInfo)) {
                    kept.Add(item);
                }
            }
            if ((kept.CountItems() != this.items.CountItems())) {
                this.items = kept;
                this.ResetIndex();
            }
        }
        
        /// <summary>Append items.</summary>
        /// <param name="source">Collection whose items are appended.</param>
        public void AppendCollection(NamedItemCollection<T> source) {
            this.AppendNamed(source, null);
        }
        
        /// <summary>Append items.</summary>
        /// <param name="source">Collection whose items are appended.</param>
        /// <param name="name">Name of the single item to append, or null for all items.</param>
        public void AppendNamed(NamedItemCollection<T> source, string name) {
            if ((name != null)) {
                if (source.ContainsName(name)) {
                    this.items.Add(source.GetByName(name));
                    this.nameIndex = null;
                }
            }
            else {
                this.items.AddRange(source.items);
                this.nameIndex = null;
            }
        }
        
        /// <summary>Append items.</summary>
        /// <param name="newItems">Items to add.</param>
        public void AddItems(T[] newItems) {
            if ((newItems != null) 
                        && (newItems.Length > 0)) {
                foreach (T item in newItems) {
                    this.items.Add(item);
                }
            }
            this.nameIndex = null;
        }
        
        /// <summary>Add an item.</summary>
        /// <param name="item">Item to add.</param>
        public void AddItem(T item) {
            this.items.Add(item);
            this.ResetIndex();
        }
        
        /// <summary>Remove an item.</summary>
        /// <param name="item">Item to remove.</param>
        public void RemoveItem(T item) {
            this.items.Remove(item);
            this.ResetIndex();
        }
        
        /// <summary>Get extra information.</summary>
        /// <param name="index">Index.</param>
        /// <param name="infoType">Type of extra info.</param>
        /// <returns>Extra info.</returns>
        public virtual string GetExtraInfo3(int index, string infoType) {
            throw ErrorFactory.o("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }

        /// <summary>Get extra information.</summary>
        /// <param name="name">Column name.</param>
        /// <param name="infoType">Type of extra info.</param>
        /// <returns>Extra info.</returns>
        public virtual string GetExtraInfo2(string name, string infoType) {
            throw ErrorFactory.o("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }
        
        /// <summary>Get extra information.</summary>
        /// <param name="index">Index.</param>
        /// <param name="infoType">Type of extra info.</param>
        /// <returns>Extra info.</returns>
        public virtual string[] GetExtraInfoList(int index, string infoType) {
            throw ErrorFactory.o("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }
        
        /// <summary>Get extra information.</summary>
        /// <param name="name">Column name.</param>
        /// <returns>Extra info.</returns>
        public virtual string[] GetExtraInfoArray(string name) {
            throw ErrorFactory.o("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
        }
        
        /// <summary>Returns whether for the specified item exists or not.</summary>
        /// <param name="name">Item to find.</param>
        /// <returns>Whether for the specified item exists or not.</returns>
        public bool ContainsName(string name) {
            try {
                this.Hashtable();
                string key = ((name == null) ? "" : name.ToUpper());
                return this.nameIndex.ContainsKey(key);
            }
            catch (Exception) {
                return false;
            }
        }
        
        /// <summary>Reset the name index so that it is initialized properly.</summary>
        public void ResetIndex() {
            this.nameIndex = null;
        }
        
        /// <summary>Returns the index of the specified item.</summary>
        /// <param name="name">Item to find.</param>
        /// <returns>Index of the item.</returns>
        public int IndexOfName(string name) {
            this.Hashtable();
            string key = ((name == null) ? "" : name.ToUpper());
            if (this.nameIndex.ContainsKey(key)) {
                return this.nameIndex.GetItem(key);
            }
            else {
                this.ThrowKeyNotFound(name);
                return -1;
            }
        }
        
        /// <summary>Whether the collection has no items.</summary>
        /// <returns>Whether the collection has no items.</returns>
        public bool IsEmpty() {
            bool empty = ((this.items == null) 
                        || (this.items.CountItems() <= 0));
            return empty;
        }
        
        /// <summary>Returns item of the specified position.</summary>
        /// <param name="index">Index.</param>
        /// <returns>Item.</returns>
        public T GetAt(int index) {
            if (((index > -1) 
                        && (index < this.items.CountItems()))) {
                return this.items.GetAt(index);
            }
            else {
                this.ThrowIndexOutOfRange(index);
                T item = default(T);
                return item;
            }
        }
        
        /// <summary>Sets the item of the specified position.</summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        public void SetAt(int index, T item) {
            if (((index > -1) 
                        && (index < this.items.CountItems()))) {
                this.items.SetAt(index, item);
                this.ResetIndex();
            }
            else {
                this.ThrowIndexOutOfRange(index);
            }
        }
        
        /// <summary>Get the index of the specified item.</summary>
        /// <param name="item">Item.</param>
        /// <returns>Index.</returns>
        public int IndexOfItem(T item) {
            int index = this.items.IndexOf(item);
            return index;
        }
        
        /// <summary>Returns items list.</summary>
        /// <returns>Items list.</returns>
        internal RecordList<T> GetInnerList() {
            RecordList<T> list = this.items;
            return list;
        }
        
        /// <summary>Abort due to overflow of an index.</summary>
        /// <param name="index">Index.</param>
        protected internal virtual void ThrowIndexOutOfRange(int index) {
            throw ErrorFactory.o("Collection", "The {0} {1} out of range", "index", index);
        }
        
        /// <summary>Abort due to a missing key.</summary>
        /// <param name="name">Name.</param>
        protected internal virtual void ThrowKeyNotFound(string name) {
            throw ErrorFactory.o("Collection", "The key [{0}] does not exist.", name);
        }
        
        /// <summary>Extract extra information.</summary>
        /// <param name="item">Item.</param>
        /// <param name="infoType">Type of info.</param>
        /// <returns>Information.</returns>
        protected internal virtual string GetColumnKey(T item, string infoType) {
            string info = null;
            return info;
        }
        
        /// <summary>Returns the item with the name.</summary>
        /// <param name="name">Name.</param>
        /// <returns>Item.</returns>
        protected internal T GetByName(string name) {
            this.Hashtable();
            string key = ((name == null) ? "" : name.ToUpper());
            if (this.nameIndex.ContainsKey(key)) {
                int index = this.nameIndex.GetItem(key);
                T item = this.items.GetAt(index);
                return item;
            }
            else {
                this.ThrowKeyNotFound(name);
                T missing = default(T);
                return missing;
            }
        }
        
        /// <summary>Compare two strings.</summary>
        /// <param name="first">Original string.</param>
        /// <param name="second">String to compare.</param>
        /// <returns>Result of the comparison.</returns>
        protected internal int CompareNames(string first, string second) {
            first = ((first == null) ? null : first.ToLower());
            second = ((second == null) ? null : second.ToLower());
            if ((first != null)) {
                if ((second == null)) {
                    return 0;
                }
                else {
                    return first.CompareTo(second);
                }
            }
            else {
                if ((second == null)) {
                    return 0;
                }
                else {
                    return -1;
                }
            }
        }
        
        /// <summary>Compare two strings.</summary>
        /// <param name="item">Item.</param>
        /// <param name="kind">Criteria of the columns.</param>
        /// <param name="pattern">String to compare.</param>
        /// <param name="extraInfo">Extra information for comparison.</param>
        /// <returns>Whether the strings are similar or not.</returns>
        protected internal virtual bool MatchesFilter(T item, int kind, string pattern, string extraInfo) {
            string key;
            if ((0 == kind)) {
                return true;
            }
            else {
                if ((1 == kind)) {
                    key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                    return ((key != null) 
                                && StringUtil2.J(key, pattern));
                }
                else {
                    if ((2 == kind)) {
                        key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                        return StringUtil.Q(key, pattern, true);
                    }
                    else {
                        if ((3 == kind)) {
                            key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                            return StringUtil.z(key, pattern, true);
                        }
                        else {
                            if ((4 == kind)) {
                                key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                                return StringUtil.oL(key, pattern, true);
                            }
                            else {
                                if ((5 == kind)) {
                                    key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                                    return StringUtil.Of(pattern, key);
                                }
                                else {
                                    if ((6 == kind)) {
                                        key = ((extraInfo == null) ? this.GetKeyName(item) : this.GetColumnKey(item, extraInfo));
                                        return ((key == null) 
                                                    || (StringUtil2.J(key, pattern) == false));
                                    }
                                    else {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>Name of an item in the list</summary>
        protected internal abstract string GetKeyName(T item);
        
        /// <summary>Compare.</summary>
        /// <param name="first">Item to compare.</param>
        /// <param name="second">Item to be compared.</param>
        /// <returns>Result of the comparison.</returns>
        public abstract int CompareItems(T first, T second);
        
        /// <summary>Initialize the name index</summary>
        private void Hashtable() {
            if ((this.nameIndex == null)) {
                this.nameIndex = new TypedHashtable<string, int>();
                int index = -1;
                foreach (T item in this.items) {
                    index = (index + 1);
                    string name = this.GetKeyName(item);
                    if ((StringUtil.Xh(name) == false)) {
                        string key = name.ToUpper();
                        this.nameIndex.Put(key, index);
                    }
                }
            }
        }
    }
    
    /// <summary>A collection of CatalogInfo.</summary>
    internal class CatalogInfoCollection : NamedItemCollection<EvdeFen.Sql.CatalogInfo> {
        /// <summary>Constructor.</summary>
        /// <param name="catalogs">Initial value.</param>
        public CatalogInfoCollection(EvdeFen.Sql.CatalogInfo[] catalogs) : 
                base(catalogs) {
        }
        
        /// <summary>Constructor.</summary>
        public CatalogInfoCollection() : 
                base(new EvdeFen.Sql.CatalogInfo[0]) {
        }
        
        /// <summary>Returns CatalogInfo of the specified index.</summary>
        /// <param name="index">Index.</param>
        /// <returns>CatalogInfo.</returns>
        public EvdeFen.Sql.CatalogInfo GetCatalog(int index) {
            EvdeFen.Sql.CatalogInfo catalog = this.GetAt(index);
            return catalog;
        }
        
        /// <summary>Returns CatalogInfo array.</summary>
        /// <returns>CatalogInfo array.</returns>
        public EvdeFen.Sql.CatalogInfo[] ToArray() {
            EvdeFen.Sql.CatalogInfo[] catalogs = this.items.ToArray();
            return catalogs;
        }
        
        /// <summary>Returns the index of the specified CatalogInfo.</summary>
        /// <param name="name">CatalogInfo name.</param>
        /// <returns>Index.</returns>
        public int IndexOfName(string name) {
            int count = this.Count();
            for (int index = 0; (index < count); index = (index + 1)) {
                try {
                    EvdeFen.Sql.CatalogInfo catalog = this.GetCatalog(index);
                    if (StringUtil.sx(name, catalog.GetCatalogName())) {
                        return index;
                    }
                }
                catch (Exception) {
                }
            }
            return -1;
        }
        
        /// <summary>Compare two CatalogInfo.</summary>
        /// <param name="first">CatalogInfo.</param>
        /// <param name="second">CatalogInfo to compare with CatalogInfo.</param>
        /// <returns>Result of the comparison.</returns>
        public override int CompareItems(EvdeFen.Sql.CatalogInfo first, EvdeFen.Sql.CatalogInfo second) {
            if (((first != null) 
                        && (second != null))) {
                return this.CompareNames(first.GetCatalogName(), second.GetCatalogName());
            }
            else {
                return 0;
            }
        }
        
        /// <summary>Returns CatalogName.</summary>
        /// <param name="catalog">CatalogInfo.</param>
        /// <returns>CatalogName.</returns>
        protected internal override string GetKeyName(EvdeFen.Sql.CatalogInfo catalog) {
            string name = catalog.GetCatalogName();
            return name;
        }
        
        /// <summary>Returns extra information.</summary>
        /// <param name="catalog">CatalogInfo.</param>
        /// <param name="infoType">Type of extra info.</param>
        /// <returns>Information.</returns>
        protected internal override string GetColumnKey(EvdeFen.Sql.CatalogInfo catalog, string infoType) {
            if (StringUtil.sx("CatalogName", infoType)) {
                return catalog.GetCatalogName();
            }
            else {
                return "";
            }
        }
    }
    
    /// <summary>Class that tests flag bits.</summary>
    internal class ConnectionModeFlags {
        /// <summary>Whether the value has the bit 2 set.</summary>
        /// <param name="value">Value.</param>
        /// <returns>Whether the bit is set.</returns>
        public static bool HasFlagTwo(int value) {
            bool result = ((value & 2) > 0);
            return result;
        }
        
        /// <summary>Whether the value has the bit 8 set.</summary>
        /// <param name="value">Value.</param>
        /// <returns>Whether the bit is set.</returns>
        public static bool HasFlagEight(int value) {
            bool result = ((value & 8) > 0);
            return result;
        }
        
        /// <summary>Whether the value has the bit 4 set.</summary>
        /// <param name="value">Value.</param>
        /// <returns>Whether the bit is set.</returns>
        public static bool HasFlagFour(int value) {
            bool result = ((value & 4) > 0);
            return result;
        }
        
        /// <summary>Whether the value has the bit 16 set.</summary>
        /// <param name="value">Value.</param>
        /// <returns>Whether the bit is set.</returns>
        public static bool HasFlagSixteen(int value) {
            bool result = ((value & 16) > 0);
            return result;
        }
    }
    
    internal class PlaceholderState {
    }
    
    /// <summary>Column entry that sorts by order, priority and name.</summary>
    internal class SortableColumnInfo : System.IComparable<SortableColumnInfo> {
        public string Name;
        
        public string DisplayName;
        
        public string Category;
        
        public string Description;
        
        public string Prefix;
        
        public string Suffix;
        
        public string Format;
        
        public bool IsHidden;
        
        public int Order;
        
        public int Priority;
        
        /// <summary>Constructor.</summary>
        public SortableColumnInfo(string name, string displayName, string category, string description, string prefix, string suffix, string format, bool isHidden, int order, int priority) {
            this.Name = name;
            this.DisplayName = displayName;
            this.Category = category;
            this.Description = description;
            this.Prefix = prefix;
            this.Suffix = suffix;
            this.Format = format;
            this.IsHidden = isHidden;
            this.Order = order;
            this.Priority = priority;
        }
        
        /// <summary>Compare.</summary>
        /// <param name="other">Item to compare.</param>
        /// <returns>Result of the comparison.</returns>
        public int CompareTo(SortableColumnInfo other) {
            int result = (this.Order - other.Order);
            if ((result == 0)) {
                result = (this.Priority - other.Priority);
                if ((result == 0)) {
                    return this.Name.CompareTo(other.Name);
                }
            }
            return result;
        }

        /// <summary>Static method for sorting.</summary>
        /// <returns>Result of the comparison.</returns>
        public static int CompareInstances(SortableColumnInfo first, SortableColumnInfo second) {
            int result = first.CompareTo(second);
            return result;
        }
    }
    
    /// <summary>Set of option flags.</summary>
    internal sealed class ParseOptions2 {
        
        public bool TrimValues;
        
        public bool AllowEmpty;
        
        public bool StrictMode;
        
        public bool IgnoreCase;

        /// <summary>Constructor.</summary>
        public ParseOptions2() {
            this.TrimValues = true;
            this.AllowEmpty = true;
            this.StrictMode = false;
            this.IgnoreCase = false;
        }
    }
    
    /// <summary>Set of option flags.</summary>
    internal sealed class ValidationOptions {
        
        public bool RequireValue;
        
        public bool CheckRange;
        
        public bool AllowNull;
        
        public bool WarnOnly;
        
        public bool SkipUnknown;

        /// <summary>Constructor.</summary>
        public ValidationOptions() {
            this.RequireValue = true;
            this.CheckRange = true;
            this.AllowNull = true;
            this.WarnOnly = false;
            this.SkipUnknown = false;
        }
    }
    
    /// <summary>Set of option flags.</summary>
    internal sealed class FormatOptions {
        
        public bool UseInvariant;
        
        public bool PadValues;
        
        public bool Uppercase;
        
        public bool Abbreviate;

        /// <summary>Constructor.</summary>
        public FormatOptions() {
            this.UseInvariant = true;
            this.PadValues = true;
            this.Uppercase = false;
            this.Abbreviate = false;
        }
    }
    
    /// <summary>Set of option flags.</summary>
    internal sealed class ExecutionOptions2 {
        
        public bool Retry;
        
        public bool Buffered;
        
        public bool LogQueries;
        
        public bool Profile;

        /// <summary>Constructor.</summary>
        public ExecutionOptions2() {
            this.Retry = true;
            this.Buffered = true;
            this.LogQueries = false;
            this.Profile = false;
        }
    }
    
    /// <summary>Set of option flags.</summary>
    internal sealed class CacheOptions2 {
        
        public bool Enabled;
        
        public bool Refresh;
        
        public bool Persist;
        
        public bool Shared;

        /// <summary>Constructor.</summary>
        public CacheOptions2() {
            this.Enabled = true;
            this.Refresh = true;
            this.Persist = false;
            this.Shared = false;
        }
    }
    
    /// <summary>Modes for reading, updating and inserting null and empty values.</summary>
    internal sealed class DataNullMode {
        
        private static TypedHashtable<string, int> nameToFlag;
        
        private static TypedHashtable<int, string> flagToName;
        
        /// <summary>Parameter bits flag.</summary>
        internal int flags;
        
        /// <summary>Default mode that treats missing values as null.</summary>
        public static DataNullMode AsNullDefault;
        
        /// <summary>Default mode that treats missing values as empty.</summary>
        public static DataNullMode AsEmptyDefault;
        
        static DataNullMode() {
            nameToFlag = new TypedHashtable<string, int>();
            flagToName = new TypedHashtable<int, string>();
            AsNullDefault = new DataNullMode(65793);
            AsEmptyDefault = new DataNullMode(131586);
            nameToFlag.Put("READASNULL", 65536);
            nameToFlag.Put("READASEMPTY", 131072);
            nameToFlag.Put("UPDATETONULL", 256);
            nameToFlag.Put("UPDATETOEMPTY", 512);
            nameToFlag.Put("IGNOREINUPDATE", 1024);
            nameToFlag.Put("INSERTASNULL", 1);
            nameToFlag.Put("INSERTASEMPTY", 2);
            nameToFlag.Put("IGNOREININSERT", 4);
            flagToName.Put(65536, "READASNULL");
            flagToName.Put(131072, "READASEMPTY");
            flagToName.Put(256, "UPDATETONULL");
            flagToName.Put(512, "UPDATETOEMPTY");
            flagToName.Put(1024, "IGNOREINUPDATE");
            flagToName.Put(1, "INSERTASNULL");
            flagToName.Put(2, "INSERTASEMPTY");
            flagToName.Put(4, "IGNOREININSERT");
        }
        
        private DataNullMode(int value) {
            this.flags = value;
        }
        
        /// <summary>Converts a string to a mode, defaulting to empty values.</summary>
        /// <param name="modes">Mode value.</param>
        /// <returns>Mode.</returns>
        public static DataNullMode ParseEmptyMode(string modes) {
            if (((modes != null) 
                        && (modes.Length > 0))) {
                string text = modes;
                return DataNullMode.BuildMode(text, new int[3] {
                                nameToFlag.GetItem("READASEMPTY"), 
                                nameToFlag.GetItem("UPDATETOEMPTY"), 
                                nameToFlag.GetItem("INSERTASEMPTY")});
            }
            else {
                return DataNullMode.AsEmptyDefault;
            }
        }
        
        /// <summary>Converts a string to a mode, defaulting to null values.</summary>
        /// <param name="modes">Mode value.</param>
        /// <returns>Mode.</returns>
        public static DataNullMode ParseNullMode(string modes) {
            if (((modes != null) 
                        && (modes.Length > 0))) {
                string text = modes;
                return DataNullMode.BuildMode(text, new int[3] {
                                nameToFlag.GetItem("READASNULL"), 
                                nameToFlag.GetItem("UPDATETONULL"), 
                                nameToFlag.GetItem("INSERTASNULL")});
            }
            else {
                return DataNullMode.AsNullDefault;
            }
        }
        
        private static DataNullMode BuildMode(string modes, int[] defaults) {
            DataNullMode mode = new DataNullMode(0);
            mode.ParseModeList(modes);
            int readBits = mode.ReadBits();
            if ((readBits == 0)) {
                mode.flags = (mode.flags | defaults[0]);
            }
            else {
                if ((DataNullMode.CountBits(readBits) > 1)) {
                    throw ErrorFactory.o("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.");
                }
            }
            int updateBits = mode.UpdateBits();
            if ((updateBits == 0)) {
                mode.flags = (mode.flags | defaults[1]);
            }
            else {
                if ((DataNullMode.CountBits(updateBits) > 1)) {
                    throw ErrorFactory.o("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
                }
            }
            int insertBits = mode.InsertBits();
            if ((insertBits == 0)) {
                mode.flags = (mode.flags | defaults[2]);
            }
            else {
                if ((DataNullMode.CountBits(insertBits) > 1)) {
                    throw ErrorFactory.o("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
                }
            }
            return mode;
        }
        
        private static int CountBits(int value) {
            int count = 0;
            while ((value != 0)) {
                count = (count + 1);
                value = (value & (value - 1));
            }
            return count;
        }
        
        /// <summary>Parses the values that are specified for the mode.</summary>
        /// <param name="modes">Comma-separated mode names.</param>
        public void ParseModeList(string modes) {
            string[] names = StringUtil.oU(modes, true, ',');
            foreach (string name in names) {
                this.AddMode(name);
            }
        }
        
        private void AddMode(string name) {
            string key = name.ToUpper();
            if ((nameToFlag.ContainsKey(key) == false)) {
                throw ErrorFactory.o("ConnectionException", "Unknown mode encountered: [{0}]", new object[] {
                            name});
            }
            this.flags = (this.flags | nameToFlag.GetItem(key));
        }
        
        private int ReadBits() {
            int bits = (((this.flags >> 16) 
                        & 255));
            return bits;
        }
        
        private int UpdateBits() {
            int bits = (((this.flags >> 8) 
                        & 255));
            return bits;
        }
        
        private int InsertBits() {
            int bits = (this.flags & 255);
            return bits;
        }
        
        /// <summary>Converts the update mode into a string.</summary>
        /// <returns>Update mode name.</returns>
        public string UpdateModeName() {
            string name = flagToName.GetItem((this.flags & 65280));
            return name;
        }
        
        /// <summary>Converts the insert mode into a string.</summary>
        /// <returns>Insert mode name.</returns>
        public string InsertModeName() {
            string name = flagToName.GetItem((this.flags & 255));
            return name;
        }
    }
}
