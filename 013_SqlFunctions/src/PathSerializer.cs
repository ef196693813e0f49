/*
 * Turns a stream of XML element events into table rows. StartElement and EndElement track the
 * current element in BasePath, and optionally in PrimaryPath (which receives occurrence suffixes)
 * and LeafPath (used under wildcard selectors). They match these paths against configured maps to
 * pick a column for each attribute and text value. A repeat path opens a group whose values fill
 * currentRow until that element ends. Collection paths fill bufferedRow; these rows are kept in
 * pendingRows and merged with the group row. indexMap gives each column name one position shared
 * by all rows, and FlushRows hands finished rows to NodeFactory and NodeSink.
 */
using System;
using System.Collections;

namespace SqlFunctions {
    /// <summary>
    /// Events must arrive in document order, with each EndElement matching the last open
    /// StartElement, because lengths saved per depth at start are restored by depth at end.
    /// </summary>
    internal class PathSerializer : IXmlStreamSink {
        private PropertyMap columnMap;
        /// <summary>
        /// Column names keyed by the plain BasePath, consulted for element text only after
        /// columnMap has no entry for primaryPath.
        /// </summary>
        private PropertyMap baseColumnMap;
        /// <summary>
        /// Values found outside any group, listed per column name. MergeValueLists writes every
        /// list into every result row, so document-level values repeat on each row.
        /// </summary>
        protected internal TypedHashtable<string, TypedList<string>> ValueLists;
        /// <summary>
        /// Paths (BasePath, or PrimaryPath when it is used) whose start tag opens a group; the
        /// group becomes result rows when the same element ends.
        /// </summary>
        private CountedList repeatPaths;
        /// <summary>
        /// Paths whose elements become collection rows in bufferedRow; elements at these paths also
        /// always get OccurrenceCount 0.
        /// </summary>
        private CountedList collectionPaths;
        private CountedList wildcardPaths;
        /// <summary>
        /// Keys (paths or path@attribute) whose values are joined with valueSeparator into one
        /// text; when the mapped value is null or empty, the base key names the column instead.
        /// </summary>
        private PropertyMap aggregateColumnMap;
        private string valueSeparator;
        /// <summary>
        /// Maps a BasePath or LeafPath to the column that receives that element's whole subtree,
        /// serialized as XML or JSON.
        /// </summary>
        private PropertyMap nestedColumnMap;
        /// <summary>
        /// Either NestedFormatXml (0) or NestedFormatJson (1); any other value produces no nested
        /// output at all.
        /// </summary>
        private int nestedFormat;
        /// <summary>
        /// When false, BuildColumnNames passes names through Utilities.ToKeyName, and FlushRows
        /// builds name-value items instead of handing over the raw row list.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// Lets unmapped descendants inside a group get a column name derived from their path by
        /// BuildColumnName.
        /// </summary>
        private bool autoColumns;
        /// <summary>
        /// When set, PrimaryPath is kept next to BasePath and is the path matched first against
        /// columnMap and repeatPaths.
        /// </summary>
        private bool usePrimaryPath;
        /// <summary>
        /// Replaces '/' in derived column names, and also '[' unless keepBrackets is set.
        /// </summary>
        private char pathSeparator;
        /// <summary>
        /// Prepended with ':' to every output name that does not yet contain ':'.
        /// </summary>
        private string columnPrefix;
        /// <summary>
        /// After each element value, writes an extra value under "xml:repeatElementOrder" holding
        /// the mapping value or the derived column name.
        /// </summary>
        private bool emitRepeatOrder;
        private bool emitGroupName;
        private string groupNameColumn;
        /// <summary>
        /// Applied only when enabled is true.
        /// </summary>
        private bool lowerCaseNames;
        /// <summary>
        /// A positive value makes EndElement flush once more than this many rows wait; zero or less
        /// leaves all rows for an outside flush.
        /// </summary>
        private int batchSize;
        /// <summary>
        /// Keeps '[' and ']' in derived names. Those names then end in "[n]" rather than the
        /// separator and number, so EndElement does not strip their occurrence suffix.
        /// </summary>
        private bool keepBrackets;
        /// <summary>
        /// Adds group rows that have no collection rows even when collections are on; with
        /// collections off, such rows are added anyway.
        /// </summary>
        private bool emitAllGroups;
        /// <summary>
        /// Combined with autoColumns, an element that had a child start inside it produces no text
        /// column of its own.
        /// </summary>
        private bool skipParentColumns;
        /// <summary>
        /// When set, a second value for a scalar cell is dropped instead of turning the cell into a
        /// list.
        /// </summary>
        private bool keepFirstValue;

        public static string XmlName = "xml";

        public static string JsonName = "json";

        /// <summary>
        /// Maps each column key to its position in every row list; a key not yet present gets the
        /// current count as its position.
        /// </summary>
        protected internal PropertyMap indexMap;

        /// <summary>
        /// Finished rows waiting for FlushRows, each an ObjectList indexed by indexMap positions.
        /// </summary>
        protected internal ObjectList resultRows;

        /// <summary>
        /// Collection rows of the open group; when the group ends, each one is merged with
        /// currentRow into its own result row.
        /// </summary>
        protected internal ObjectList pendingRows;

        /// <summary>
        /// Row of the group being read, written by WriteAttribute whenever no collection is open.
        /// </summary>
        protected internal ObjectList currentRow;

        /// <summary>
        /// Row of the open collection element.
        /// </summary>
        protected internal ObjectList bufferedRow;

        /// <summary>
        /// Collects the current element's text through AppendValue and AppendCharacters;
        /// StartElement and EndElement both end with valueBuffer.U(0).
        /// </summary>
        protected internal TextBuilder valueBuffer;

        /// <summary>
        /// Null flag from the last StartElement. EndElement then writes null, or the text "[null]"
        /// in aggregates, instead of the buffered text.
        /// </summary>
        protected internal bool IsNullValue;

        /// <summary>
        /// Kept only when usePrimaryPath is set; occurrence suffixes from UpdateOccurrence go here.
        /// </summary>
        protected internal TextBuilder PrimaryPath;

        /// <summary>
        /// Path of local names from the root to the current element, with any namespace prefix of
        /// the local name dropped.
        /// </summary>
        protected internal TextBuilder BasePath;

        /// <summary>
        /// Path matched under a wildcard selector; it is rebuilt from the selector when such a
        /// group opens.
        /// </summary>
        protected internal TextBuilder LeafPath;

        /// <summary>
        /// Per depth, PrimaryPath.B() taken before that depth's segment was added; EndElement
        /// passes it back to PrimaryPath.U.
        /// </summary>
        protected internal int[] PrimaryDepths;

        /// <summary>
        /// Per depth, BasePath.B() taken before the segment was added; EndElement also uses it to
        /// check the closing name.
        /// </summary>
        protected internal int[] PathLengths;

        /// <summary>
        /// Per depth, LeafPath.B() taken before the segment was added; replaced by a copy of
        /// PrimaryDepths when a wildcard group opens.
        /// </summary>
        protected internal int[] LeafDepths;

        /// <summary>
        /// Number of open elements; it is raised before the depth arrays are written at start and
        /// lowered after they are read at end.
        /// </summary>
        private int depth;

        /// <summary>
        /// Base keys that may not count as aggregate columns through the base-key fallback.
        /// </summary>
        private PropertyMap excludedAggregates;

        /// <summary>
        /// Namespace prefix taken from the qualified name when UsePrefix is set; only EndElement
        /// clears it.
        /// </summary>
        protected internal string CurrentPrefix;

        /// <summary>
        /// PrimaryPath or BasePath of the current element, used to build aggregate keys; refreshed
        /// at both start and end.
        /// </summary>
        private string aggregatePath;

        /// <summary>
        /// Path of the element that opened the current group; the group closes when an element at
        /// this path ends.
        /// </summary>
        protected internal string LastBasePath;

        /// <summary>
        /// Path of the open collection element; empty after the collection closes.
        /// </summary>
        protected internal string PendingPath;

        /// <summary>
        /// Wildcard selector that opened a group; it is never cleared when the group ends.
        /// </summary>
        protected internal string CurrentSelector;

        protected internal bool InGroup;

        protected internal bool InCollection;

        /// <summary>
        /// Aggregate texts gathered outside groups and collections; MergeValueLists writes them
        /// into every row.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> ElementBuffers;

        /// <summary>
        /// Aggregate texts gathered inside a group; they are written to currentRow and cleared when
        /// the group ends.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> PendingElementBuffers;

        /// <summary>
        /// Aggregate texts gathered inside a collection; they are written to bufferedRow when the
        /// collection ends.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> AttributeBuffers;

        private string attributeSelector;

        /// <summary>
        /// True from the start of an element mapped in nestedColumnMap until its subtree is
        /// written; meanwhile values go to the nested writer instead of row columns.
        /// </summary>
        private bool inNestedElement;

        private static int NestedFormatXml = 0;

        private static int NestedFormatJson = 1;

        /// <summary>
        /// Created on first use and reused, with ClearRoots, for later nested elements.
        /// </summary>
        private XPathXmlWriter xmlWriter;

        /// <summary>
        /// Created on first use and reused, with Reset, for later nested elements.
        /// </summary>
        private XPathColumnMapper jsonMapper;

        /// <summary>
        /// Path of the current element relative to the nested root, including prefixes and
        /// occurrence suffixes.
        /// </summary>
        private TextBuilder nestedPath;

        /// <summary>
        /// nestedPath.B() values saved at each start inside a nested subtree and restored at the
        /// matching end.
        /// </summary>
        protected internal TypedList<int> ElementIndexStack;

        /// <summary>
        /// One map per nesting level, from element name to the count of same-named siblings seen so
        /// far.
        /// </summary>
        protected internal ItemList<PropertyMap> CountsByDepth;

        /// <summary>
        /// Level used by UpdateOccurrence; raised once per start and lowered once per end while
        /// usePrimaryPath or inNestedElement holds.
        /// </summary>
        protected internal int NestingLevel;

        /// <summary>
        /// Attribute count of the current start tag, as reported by SegmentSource.
        /// </summary>
        protected internal int SegmentCount;

        /// <summary>
        /// Zero-based index of the current element among same-named siblings; it is also zero for
        /// group roots and collection elements.
        /// </summary>
        protected internal int OccurrenceCount;

        /// <summary>
        /// Makes prefixes part of occurrence keys and of derived column names.
        /// </summary>
        protected internal bool UsePrefix;

        /// <summary>
        /// Local name of the element that opened the group; written under groupNameColumn when
        /// emitGroupName is set.
        /// </summary>
        private string groupElementName;

        /// <summary>
        /// Paths that have had a child start inside them, used with skipParentColumns.
        /// </summary>
        private PropertyMap parentPaths;

        private bool useCollections;

        private bool useWildcards;

        private bool useColumnMap;

        private bool useBaseColumnMap;

        private bool useNestedColumns;

        private bool useAggregateColumns;

        private bool useAttributeSelectors;

        /// <summary>
        /// Set once MergeValueLists has run, so a second call in the same batch writes nothing
        /// twice.
        /// </summary>
        private bool valuesMerged;

        /// <summary>
        /// First row that MergeValueLists touches. After a flush that kept the last row, this is 1,
        /// because that row already holds the merged values.
        /// </summary>
        private int mergeStart;

        /// <summary>
        /// Output names mapped to row positions by BuildColumnNames. Entries are only ever added,
        /// so the first key that produces a name keeps it across flushes.
        /// </summary>
        private PropertyMap columnNames;

        protected internal ISchemaEditor NodeFactory;

        /// <summary>
        /// Supplies the current start tag's attributes by index: a name through GetParameterName
        /// and a value through GetParameterScale.
        /// </summary>
        internal ConnectionBridge SegmentSource;

        /// <summary>
        /// When null, FlushRows only calls NodeFactory.CountRows for each row.
        /// </summary>
        protected internal NodeSink NodeSink;

        /// <summary>
        /// Exception stored by a handler; once it is set, StartElement, EndElement, AppendValue and
        /// AppendCharacters return at once.
        /// </summary>
        protected internal Exception LastError;

        /// <summary>
        /// Rows built during one batched flush and passed to NodeSink.a together.
        /// </summary>
        internal ItemList<ResultRow> PendingNodes;

        /// <summary>
        /// Positions in the current row where SetRowValue stored a null; the next value at such a
        /// position turns the cell into a list that starts with null.
        /// </summary>
        internal TypedList<int> OpenIndices;

        /// <summary>
        /// True while OpenIndices has entries, so SetRowValue can skip searching it.
        /// </summary>
        internal bool HasOpenIndex;

        public bool IsEnabled() {
            return this.enabled;
        }

        /// <summary>
        /// Gives each indexMap key an output name and records it in columnNames with the key's
        /// position. The name comes from the first of columnMap, baseColumnMap, nestedColumnMap or
        /// aggregateColumnMap (each only when its use flag is set) that has the key; otherwise the
        /// key itself is used.
        /// </summary>
        private PropertyMap BuildColumnNames() {
            IObjectHolder keys = indexMap.GetKeys();
            while (keys.IsDirty()) {
                string key = (string) keys.GetObject();
                int index = (int) indexMap.GetValue((object) key);
                string name;
                if (useColumnMap && columnMap.ContainsKey((object) key)) {
                    name = (string) columnMap.GetValue((object) key);
                } else if (useBaseColumnMap && baseColumnMap.ContainsKey((object) key)) {
                    name = (string) baseColumnMap.GetValue((object) key);
                } else if (useNestedColumns && nestedColumnMap.ContainsKey((object) key)) {
                    name = (string) nestedColumnMap.GetValue((object) key);
                } else if (useAggregateColumns && aggregateColumnMap.ContainsKey((object) key)) {
                    name = (string) aggregateColumnMap.GetValue((object) key);
                } else {
                    name = key;
                }
                // When not enabled, each part between '@' signs goes through ToKeyName separately,
                // so the '@' survives; a name that starts with '@' is converted as a whole.
                if (!IsEnabled()) {
                    if (name.IndexOf('@') > 0) {
                        string[] parts = Utilities.SplitString(name, "@");
                        TextBuilder builder = new TextBuilder();
                        for (int i = 0; i < parts.Length; i++) {
                            builder.uS(Utilities.ToKeyName(parts[i]));
                            if (i < parts.Length - 1) {
                                builder.uS("@");
                            }
                        }
                        name = builder.ToString();
                    } else {
                        name = Utilities.ToKeyName(name);
                    }
                }
                // Example: prefix "ns" turns "price" into "ns:price" but leaves "a:price"
                // unchanged.
                if (!Utilities.IsNullOrEmpty(columnPrefix) && name.IndexOf(':') < 0) {
                    name = columnPrefix + ":" + name;
                }
                if (this.lowerCaseNames && IsEnabled()) {
                    name = name.ToLower();
                }
                // For a duplicate output name, the later key's position gets no name.
                if (!columnNames.ContainsKey((object) name)) {
                    columnNames.ReplaceValue(name, (object) index);
                }
            }
            return columnNames;
        }

        /// <summary>
        /// Writes document-level values into rows from mergeStart onward. Every ValueLists value
        /// goes in through SetRowValue, and with aggregate columns every ElementBuffers text does
        /// too. Because SetRowValue turns a filled cell into a list, a row that already has a value
        /// in that column ends up with both.
        /// </summary>
        private void MergeValueLists() {
            if (valuesMerged) {
                return;
            }
            for (int row = mergeStart; row < resultRows.GetCount(); row++) {
                IObjectHolder keys = ValueLists.GetKeyList();
                while (keys.IsDirty()) {
                    string key = (string) keys.GetObject();
                    foreach (string value in ValueLists.GetItem(key)) {
                        SetRowValue((ObjectList) resultRows.GetItem(row), key, value);
                    }
                }
                if (useAggregateColumns) {
                    keys = ElementBuffers.GetKeyList();
                    while (keys.IsDirty()) {
                        string key = (string) keys.GetObject();
                        SetRowValue((ObjectList) resultRows.GetItem(row), key, ElementBuffers.GetItem(key).ToString());
                    }
                }
            }
            valuesMerged = true;
        }

        /// <summary>
        /// Emits the rows in resultRows. It merges document-level values, builds output names, then
        /// creates one ResultRow per row and passes it on. With keepLast, the final row is not
        /// emitted and, when batchSize is positive, it stays as the only remaining row.
        /// </summary>
        private void FlushRows(bool keepLast) {
            // Batching needs both a sink and a positive batchSize; rows are then gathered in
            // PendingNodes and sent in one NodeSink.a call.
            bool batched = NodeSink != null && batchSize > 0;
            MergeValueLists();
            PropertyMap names = BuildColumnNames();
            if (batched) {
                PendingNodes = new ItemList<ResultRow>();
            }
            object lastRow = null;
            int count = resultRows.GetCount();
            // An empty list has no last row to hold back, so keepLast is dropped rather than
            // reading index -1.
            if (count == 0) {
                keepLast = false;
            }
            if (keepLast) {
                lastRow = resultRows.GetItem(resultRows.GetCount() - 1);
                count--;
            }
            for (int i = 0; i < count; i++) {
                ResultRow row = batched ? NodeFactory.CreateReadOnlyItem() : NodeFactory.GetInputItem();
                // When enabled, the raw row list and the name map go to the row through uu, uG and
                // uP; otherwise a separate name-value item is built and attached through ud.
                if (IsEnabled()) {
                    row.uu(true);
                    row.uG((ObjectList) resultRows.GetItem(i));
                    row.uP(names);
                } else {
                    row.uE("*");
                    ResultRow values = NodeFactory.CreateReadOnlyItem();
                    IObjectHolder keys = names.GetKeys();
                    ObjectList source = (ObjectList) resultRows.GetItem(i);
                    int size = source.GetCount();
                    while (keys.IsDirty()) {
                        string name = (string) keys.GetObject();
                        int index = (int) names.GetValue((object) name);
                        // A row can be shorter than the name map when columns appeared after it
                        // was finished, so positions past its end are skipped. List cells go
                        // through Tw and text cells through Tn.
                        if (index < size) {
                            if (source.GetItem(index) is ObjectList) {
                                values.Tw(name, (ObjectList) source.GetItem(index));
                            } else {
                                values.Tn(name, (string) source.GetItem(index));
                            }
                        }
                    }
                    row.ud(values);
                }
                // Without a sink, rows are only counted; without batching, NodeSink.I is called as
                // each row is built.
                if (NodeSink == null) {
                    NodeFactory.CountRows();
                } else if (!batched) {
                    NodeSink.I(NodeFactory);
                } else {
                    PendingNodes.Add(row);
                }
            }
            if (batched) {
                NodeSink.a(PendingNodes);
            }
            // Output names whose position is at or past indexMap's count are added to indexMap
            // under the output name.
            if (names.GetCount() > indexMap.GetCount()) {
                IObjectHolder keys = names.GetKeys();
                while (keys.IsDirty()) {
                    string name = (string) keys.GetObject();
                    if (names.GetValue((object) name) != null) {
                        int index = (int) names.GetValue((object) name);
                        if (index >= indexMap.GetCount()) {
                            indexMap.ReplaceValue(name, (object) index);
                        }
                    }
                }
            }
            // Rows are cleared only when batchSize is positive; otherwise resultRows keeps every
            // row and valuesMerged stays set.
            if (batchSize > 0) {
                resultRows.Clear();
                valuesMerged = false;
                mergeStart = keepLast ? 1 : 0;
                if (keepLast) {
                    resultRows.Add(lastRow);
                }
            }
        }

        /// <summary>
        /// Raises NestingLevel and sets OccurrenceCount for the element whose segment was just
        /// added. A map for the new level is created the first time that level is reached, and maps
        /// for deeper levels are cleared so their counts restart under a new parent. Example: three
        /// sibling item elements get counts 0, 1 and 2, and only counts of 1 or more pass a
        /// bracketed suffix to PrimaryPath and, inside a nested subtree, to nestedPath.
        /// </summary>
        private void UpdateOccurrence(string name) {
            NestingLevel++;
            int levels = CountsByDepth.CountItems();
            if (levels < NestingLevel) {
                CountsByDepth.Add(new PropertyMap());
            } else if (NestingLevel < levels) {
                for (int i = NestingLevel; i < levels; i++) {
                    CountsByDepth.GetItem(i).Clear();
                }
            }
            string path = usePrimaryPath ? PrimaryPath.ToString() : BasePath.ToString();
            // A group root, or an element at a collection path, gets count 0 and no suffix.
            if (path.Equals(LastBasePath) || collectionPaths.Contains((object) path)) {
                OccurrenceCount = 0;
            } else {
                // With prefixes, the key includes them, so a:item and b:item are counted
                // separately.
                if (UsePrefix) {
                    name = CurrentPrefix + ":" + name;
                }
                int count = 0;
                PropertyMap counts = CountsByDepth.GetItem(NestingLevel - 1);
                if (counts.ContainsKey((object) name)) {
                    count = (int) counts.GetValue((object) name);
                    count++;
                    counts.ReplaceValue(name, (object) count);
                } else {
                    counts.ReplaceValue(name, (object) count);
                }
                OccurrenceCount = count;
                if (OccurrenceCount >= 1) {
                    if (usePrimaryPath) {
                        PrimaryPath.uS("[").uS((object) OccurrenceCount).uS("]");
                    }
                    if (inNestedElement) {
                        nestedPath.uS("[").uS((object) OccurrenceCount).uS("]");
                    }
                }
            }
        }

        /// <summary>
        /// Derives a column name. Inside a collection or group, the argument is replaced by
        /// StringSlicer.W over BasePath or PrimaryPath at LastBasePath's length plus one, or at
        /// just the length when LastBasePath is "/". Otherwise the argument is used unchanged.
        /// </summary>
        private string BuildColumnName(string path) {
            if (InCollection) {
                // In a collection, the replacement happens only while PendingPath.Length is at
                // most BasePath.B(), and it always uses BasePath.
                if (PendingPath.Length <= BasePath.B()) {
                    path = StringSlicer.W(BasePath, LastBasePath.Length + 1);
                }
            } else if (InGroup) {
                int length = LastBasePath.Length;
                if (length == 1 && LastBasePath.Equals("/")) {
                    path = usePrimaryPath ? StringSlicer.W(PrimaryPath, length) : StringSlicer.W(BasePath, length);
                } else if (length < (usePrimaryPath ? PrimaryPath.B() : BasePath.B())) {
                    path = usePrimaryPath ? StringSlicer.W(PrimaryPath, length + 1) : StringSlicer.W(BasePath, length + 1);
                }
            }
            // Each '/' becomes pathSeparator and '.' is dropped; '[' becomes the separator and ']'
            // is dropped unless keepBrackets keeps both. Example with '_': "item/price[1]" gives
            // "item_price_1", or "item_price[1]" with keepBrackets. The output never exceeds the
            // input, so the array is sized to the path.
            char[] chars = new char[path.Length];
            int count = 0;
            for (int i = 0; i < path.Length; i++) {
                char ch = path[i];
                if (ch == '/' || (ch == '[' && !keepBrackets)) {
                    chars[count] = pathSeparator;
                    count++;
                } else if (ch != '.' && (ch != ']' || keepBrackets)) {
                    chars[count] = ch;
                    count++;
                }
            }
            return new string(chars, 0, count);
        }

        /// <summary>
        /// A failure while adding text is kept in LastError instead of being thrown.
        /// </summary>
        public void AppendValue(string text) {
            if (LastError != null) {
                return;
            }
            try {
                valueBuffer.uS(text);
            }
            catch (Exception ex) {
                LastError = ex;
            }
        }

        /// <summary>
        /// Handles a start tag. It extends the paths, updates occurrence counts, decides whether
        /// the element opens a group, a collection or a nested subtree, and routes each attribute
        /// value to a column, a buffer or ValueLists.
        /// </summary>
        public void StartElement(string uri, string localName, string qualifiedName, bool isNull) {
            if (LastError != null) {
                return;
            }
            IsNullValue = isNull;
            // The arrays grow before depth is raised, so slot depth + 1 exists when it is written
            // below.
            if (depth == PrimaryDepths.Length - 1) {
                this.GrowDepthArrays();
            }
            // An unprefixed child keeps the prefix set by its parent's start tag, because only
            // EndElement clears CurrentPrefix.
            if (UsePrefix) {
                int prefixEnd = qualifiedName.IndexOf(':');
                if (prefixEnd > 0) {
                    CurrentPrefix = StringSlicer.g(qualifiedName, 0, prefixEnd);
                }
            }
            // Only the part of localName after its first colon is used in paths and names.
            int localPrefixEnd = localName.IndexOf(':');
            if (localPrefixEnd > 0) {
                localName = StringSlicer.c(localName, localPrefixEnd + 1);
            }
            try {
                // The parent path is recorded before this element's segment is added, which marks
                // that parent as having children.
                if (skipParentColumns && autoColumns) {
                    string parent = usePrimaryPath ? PrimaryPath.ToString() : BasePath.ToString();
                    if (!parentPaths.Contains((object) parent)) {
                        parentPaths.ReplaceValue(parent, "");
                    }
                }
                // The selector is built from the parent path, so a match means this element is a
                // direct child of a wildcard parent.
                string wildcard = "";
                if (useWildcards) {
                    wildcard = (usePrimaryPath ? PrimaryPath.ToString() : BasePath.ToString()) + "/*";
                }
                // The values saved at the new depth are the ones EndElement restores for this
                // element.
                depth++;
                SegmentCount = SegmentSource.CountParameters();
                PathLengths[depth] = BasePath.B();
                BasePath.uS("/").uS(localName);
                if (usePrimaryPath) {
                    PrimaryDepths[depth] = PrimaryPath.B();
                    PrimaryPath.uS("/").uS(localName);
                }
                if (useWildcards) {
                    LeafDepths[depth] = LeafPath.B();
                    LeafPath.uS("/").uS(localName);
                }
                if (inNestedElement) {
                    ElementIndexStack.Add(nestedPath.B());
                    nestedPath.uS("/").uS(UsePrefix && !Utilities.IsNullOrEmpty(CurrentPrefix) ? CurrentPrefix + ":" : "").uS(localName);
                }
                if (useAggregateColumns) {
                    aggregatePath = usePrimaryPath ? PrimaryPath.ToString() : BasePath.ToString();
                }
                // Occurrence counting runs after the segment is added, so the count belongs to
                // this element among its siblings.
                if (usePrimaryPath || inNestedElement) {
                    UpdateOccurrence(localName);
                }
                string path = BasePath.ToString();
                // A group opens only when none is open, so repeat paths inside a group do not
                // start another row. A wildcard match takes precedence over a repeat path.
                if (!InGroup) {
                    // Before the wildcard group opens, LeafPath is rebuilt from the selector and
                    // LeafDepths is replaced by a copy of PrimaryDepths up to this depth.
                    if (useWildcards && wildcardPaths.Contains((object) wildcard)) {
                        this.CurrentSelector = wildcard;
                        LeafPath.U(0);
                        LeafDepths = new int[PrimaryDepths.Length];
                        for (int i = 0; i <= depth; i++) {
                            LeafDepths[i] = PrimaryDepths[i];
                        }
                        LeafPath.uS(wildcard);
                        LastBasePath = path;
                        OccurrenceCount = 0;
                        InGroup = true;
                        groupElementName = localName;
                    } else if (repeatPaths.Contains((object) path) || (usePrimaryPath && repeatPaths.Contains((object) PrimaryPath.ToString()))) {
                        InGroup = true;
                        groupElementName = localName;
                        LastBasePath = path;
                        PrimaryPath.U(0);
                        PrimaryPath.uS(path);
                        OccurrenceCount = 0;
                    }
                }
                // A collection is recognized whether or not a group is open.
                if (useCollections && collectionPaths.Contains((object) path)) {
                    InCollection = true;
                    PendingPath = path;
                    OccurrenceCount = 0;
                }
                // A nested subtree starts only inside a group and never inside another nested
                // subtree.
                if (useNestedColumns && !inNestedElement && InGroup) {
                    if (this.nestedColumnMap.ContainsKey((object) path) || this.nestedColumnMap.ContainsKey((object) LeafPath.ToString())) {
                        inNestedElement = true;
                        nestedPath.U(0);
                        ElementIndexStack.Clear();
                        ElementIndexStack.Add(nestedPath.B());
                        nestedPath.uS("/").uS(UsePrefix && !Utilities.IsNullOrEmpty(CurrentPrefix) ? CurrentPrefix + ":" : "").uS(localName);
                        // With usePrimaryPath, UpdateOccurrence already ran above. Calling it only
                        // in the other case keeps NestingLevel raised once for this element,
                        // matching the single decrement in EndElement.
                        if (!usePrimaryPath) {
                            UpdateOccurrence(localName);
                        }
                        if (nestedFormat == NestedFormatXml) {
                            if (xmlWriter == null) {
                                xmlWriter = new XPathXmlWriter();
                            } else {
                                xmlWriter.ClearRoots();
                            }
                            xmlWriter.SetWriteDeclaration(false);
                        } else if (nestedFormat == NestedFormatJson) {
                            if (jsonMapper == null) {
                                jsonMapper = new XPathColumnMapper();
                            } else {
                                jsonMapper.Reset();
                            }
                            jsonMapper.SetUseRowPrefix(true);
                        }
                    }
                }
                // Reset for every start tag, so the selector reflects the attributes of the most
                // recently started element.
                attributeSelector = null;
                for (int i = 0; i < SegmentCount; i++) {
                    string column = null;
                    string primaryKey = (usePrimaryPath ? PrimaryPath.ToString() : path) + "@" + SegmentSource.GetParameterName(i);
                    string baseKey = path + "@" + SegmentSource.GetParameterName(i);
                    string aggregateKey = useAggregateColumns ? aggregatePath + "@" + SegmentSource.GetParameterName(i) : "";
                    // Outside a group, a mapped attribute value goes to ValueLists and is repeated
                    // on every row. Inside a group, the path@name key itself becomes the column,
                    // and BuildColumnNames maps it to the output name later.
                    if (useColumnMap && columnMap.ContainsKey((object) primaryKey)) {
                        if (!InGroup) {
                            column = (string) columnMap.GetValue((object) primaryKey);
                            if (!ValueLists.ContainsKey((object) column)) {
                                ValueLists.SetItem(column, new TypedList<string>());
                            }
                            ValueLists.GetItem(column).Add((object) SegmentSource.GetParameterScale(i));
                            column = null;
                        } else {
                            column = primaryKey;
                        }
                    } else if (useColumnMap && InCollection && columnMap.ContainsKey((object) path)) {
                        column = baseKey;
                    } else if (useAggregateColumns && (this.aggregateColumnMap.ContainsKey((object) aggregateKey) || (this.aggregateColumnMap.ContainsKey((object) baseKey) && !excludedAggregates.ContainsKey((object) baseKey)))) {
                        column = aggregateKey;
                        if (Utilities.IsNullOrEmpty((string) this.aggregateColumnMap.GetValue((object) aggregateKey))) {
                            column = baseKey;
                        }
                        if (InCollection) {
                            if (AttributeBuffers.ContainsKey((object) column)) {
                                AttributeBuffers.GetItem(column).uS(valueSeparator).uS(SegmentSource.GetParameterScale(i));
                            } else {
                                AttributeBuffers.SetItem(column, new TextBuilder(SegmentSource.GetParameterScale(i)));
                            }
                        } else if (InGroup) {
                            if (PendingElementBuffers.ContainsKey((object) column)) {
                                PendingElementBuffers.GetItem(column).uS(valueSeparator).uS(SegmentSource.GetParameterScale(i));
                            } else {
                                PendingElementBuffers.SetItem(column, new TextBuilder(SegmentSource.GetParameterScale(i)));
                            }
                        } else {
                            if (ElementBuffers.ContainsKey((object) column)) {
                                ElementBuffers.GetItem(column).uS(valueSeparator).uS(SegmentSource.GetParameterScale(i));
                            } else {
                                ElementBuffers.SetItem(column, new TextBuilder(SegmentSource.GetParameterScale(i)));
                            }
                        }
                        column = null;
                    } else if ((autoColumns || inNestedElement) && InGroup) {
                        column = BuildColumnName("/") + "@" + SegmentSource.GetParameterName(i);
                        if (UsePrefix && !Utilities.IsNullOrEmpty(CurrentPrefix)) {
                            column = CurrentPrefix + ":" + column;
                        }
                    }
                    // Inside a nested subtree, attributes reach the nested writer only for XML
                    // output; JSON output receives element values only.
                    if (column != null) {
                        if (inNestedElement) {
                            if (nestedFormat == NestedFormatXml) {
                                WriteNestedValue(nestedPath.ToString() + "@" + SegmentSource.GetParameterName(i), SegmentSource.GetParameterScale(i));
                            }
                        } else {
                            this.WriteAttribute(column, SegmentSource.GetParameterScale(i));
                        }
                    }
                    // Every attribute is checked against columnMap with its selector, so when
                    // several match, the last one wins.
                    if (useAttributeSelectors) {
                        string selector = "[@" + SegmentSource.GetParameterName(i) + "=" + SegmentSource.GetParameterScale(i) + "]";
                        primaryKey = (usePrimaryPath ? PrimaryPath.ToString() : path) + selector;
                        baseKey = path + selector;
                        if (columnMap.ContainsKey((object) primaryKey) || columnMap.ContainsKey((object) baseKey)) {
                            attributeSelector = selector;
                        }
                    }
                }
            }
            catch (Exception ex) {
                LastError = ex;
            }
            // Runs even when attribute handling failed.
            valueBuffer.U(0);
        }

        /// <summary>
        /// Handles an end tag. It picks a column for the element text while the paths still include
        /// this element, writes the value, and closes a group or collection that ends here. It then
        /// unwinds the paths to the lengths saved at the matching start.
        /// </summary>
        public void EndElement(string uri, string localName, string qualifiedName, bool isNull) {
            if (LastError != null) {
                return;
            }
            // Matches the raise in UpdateOccurrence; for the nested root, inNestedElement is still
            // set here because WriteNestedValue clears it later in this call.
            if (usePrimaryPath || inNestedElement) {
                NestingLevel--;
            }
            if (localName.IndexOf(':') > 0) {
                localName = StringSlicer.c(localName, localName.IndexOf(':') + 1);
            }
            string basePath = BasePath.ToString();
            string primaryPath = usePrimaryPath ? PrimaryPath.ToString() : basePath;
            string repeatOrder = "";
            try {
                // Branches are tried in order and the first match wins: columnMap by primaryPath,
                // baseColumnMap, aggregates, columnMap by basePath in a collection, columnMap by
                // LeafPath under a wildcard selector, attribute selectors, then derived names.
                string column = null;
                if (useColumnMap && columnMap.ContainsKey((object) primaryPath)) {
                    column = ResolveMappedColumn(columnMap, primaryPath);
                    if (emitRepeatOrder) {
                        repeatOrder = (string) columnMap.GetValue((object) primaryPath);
                    }
                } else if (useBaseColumnMap && baseColumnMap.ContainsKey((object) basePath)) {
                    column = ResolveMappedColumn(baseColumnMap, basePath);
                    if (emitRepeatOrder) {
                        repeatOrder = (string) baseColumnMap.GetValue((object) basePath);
                    }
                } else if (useAggregateColumns && (this.aggregateColumnMap.ContainsKey((object) aggregatePath) || (this.aggregateColumnMap.ContainsKey((object) basePath) && !excludedAggregates.ContainsKey((object) basePath)))) {
                    column = aggregatePath;
                    if (Utilities.IsNullOrEmpty((string) this.aggregateColumnMap.GetValue((object) aggregatePath))) {
                        column = basePath;
                    }
                    if (InCollection) {
                        if (AttributeBuffers.ContainsKey((object) column)) {
                            // A null element value is joined into aggregates as the text "[null]".
                            AttributeBuffers.GetItem(column).uS(valueSeparator).uS(IsNullValue ? "[null]" : valueBuffer.ToString());
                        } else {
                            AttributeBuffers.SetItem(column, new TextBuilder(IsNullValue ? "[null]" : valueBuffer.ToString()));
                        }
                    } else if (InGroup) {
                        if (PendingElementBuffers.ContainsKey((object) column)) {
                            PendingElementBuffers.GetItem(column).uS(valueSeparator).uS(IsNullValue ? "[null]" : valueBuffer.ToString());
                        } else {
                            PendingElementBuffers.SetItem(column, new TextBuilder(IsNullValue ? "[null]" : valueBuffer.ToString()));
                        }
                    } else {
                        if (ElementBuffers.ContainsKey((object) column)) {
                            ElementBuffers.GetItem(column).uS(valueSeparator).uS(IsNullValue ? "[null]" : valueBuffer.ToString());
                        } else {
                            ElementBuffers.SetItem(column, new TextBuilder(IsNullValue ? "[null]" : valueBuffer.ToString()));
                        }
                    }
                    column = null;
                } else if (useColumnMap && InCollection && columnMap.ContainsKey((object) basePath)) {
                    column = basePath;
                    if (emitRepeatOrder) {
                        repeatOrder = (string) columnMap.GetValue((object) basePath);
                    }
                } else if (useColumnMap && InGroup && !Utilities.IsNullOrEmpty(this.CurrentSelector) && columnMap.ContainsKey((object) LeafPath.ToString())) {
                    column = LeafPath.ToString();
                    if (emitRepeatOrder) {
                        repeatOrder = (string) columnMap.GetValue((object) LeafPath.ToString());
                    }
                } else if (useAttributeSelectors && (columnMap.ContainsKey((object) (primaryPath + attributeSelector)) || columnMap.ContainsKey((object) (basePath + attributeSelector)))) {
                    if (columnMap.ContainsKey((object) (primaryPath + attributeSelector))) {
                        column = ResolveMappedColumn(columnMap, primaryPath + attributeSelector);
                        if (emitRepeatOrder) {
                            repeatOrder = (string) columnMap.GetValue((object) (primaryPath + attributeSelector));
                        }
                    } else {
                        column = ResolveMappedColumn(columnMap, basePath + attributeSelector);
                        if (emitRepeatOrder) {
                            repeatOrder = (string) columnMap.GetValue((object) (basePath + attributeSelector));
                        }
                    }
                } else if (autoColumns && InGroup) {
                    // Paths recorded as parents are skipped, so with skipParentColumns only leaf
                    // elements get derived text columns.
                    if (!(skipParentColumns && parentPaths.ContainsKey((object) primaryPath))) {
                        column = BuildColumnName("/");
                        // Removes a trailing occurrence suffix (separator and n) from leaf columns
                        // that hold text, so repeated leaves go to one column as multiple values.
                        if (valueBuffer.B() > 0) {
                            // Example with separator '_' and OccurrenceCount 2: the suffix "_2"
                            // turns "item_price_2" into "item_price".
                            string suffix = pathSeparator + Utilities.IntToString(OccurrenceCount);
                            if (OccurrenceCount > 0 && column.EndsWith(suffix)) {
                                column = StringSlicer.g(column, 0, column.Length - suffix.Length);
                            }
                        }
                        if (UsePrefix && !Utilities.IsNullOrEmpty(CurrentPrefix)) {
                            column = CurrentPrefix + ":" + column;
                        }
                        if (emitRepeatOrder) {
                            repeatOrder = column;
                        }
                    }
                }
                // Inside a nested subtree, the value goes to the nested writer and no row column
                // is written, even when one was chosen.
                if (inNestedElement) {
                    WriteNestedValue(nestedPath.ToString(), IsNullValue ? null : valueBuffer.ToString());
                } else if (column != null) {
                    this.WriteAttribute(column, IsNullValue ? null : valueBuffer.ToString());
                    if (emitRepeatOrder) {
                        this.WriteAttribute("xml:repeatElementOrder", repeatOrder);
                    }
                }
                // The group closes only when the element that opened it ends; the group's pending
                // aggregates are written into the row first.
                if (InGroup && basePath.Equals(LastBasePath)) {
                    IObjectHolder keys = PendingElementBuffers.GetKeyList();
                    while (keys.IsDirty()) {
                        string key = (string) keys.GetObject();
                        this.WriteAttribute(key, PendingElementBuffers.GetItem(key).ToString());
                    }
                    PendingElementBuffers.Clear();
                    InGroup = false;
                    // With collection rows present, each pending row becomes a result row that
                    // starts as a copy of currentRow; the group row itself is not added
                    // separately.
                    if (pendingRows.GetCount() > 0) {
                        currentRow.Truncate(indexMap.GetCount());
                        if (this.emitGroupName) {
                            this.WriteAttribute(groupNameColumn, groupElementName);
                        }
                        for (int i = 0; i < pendingRows.GetCount(); i++) {
                            ObjectList row = new ObjectList();
                            ObjectList pending = (ObjectList) pendingRows.GetItem(i);
                            row.AddAll((ICollection) currentRow);
                            int size = pending.GetCount();
                            // A pending row longer than currentRow extends the copy, so every
                            // pending position exists in it.
                            if (size > currentRow.GetCount()) {
                                row.Truncate(size);
                            }
                            for (int k = 0; k < size; k++) {
                                // Cells empty in the group row take the collection value, and
                                // cells filled in both become lists. Example: group "A" with
                                // pending "B" gives ["A","B"], and group ["A","C"] with pending
                                // "B" gives ["A","C","B"].
                                if (row.GetItem(k) == null) {
                                    row.SetItem(pending.GetItem(k), k);
                                } else if (pending.GetItem(k) != null) {
                                    object existing = row.GetItem(k);
                                    if (existing is ObjectList) {
                                        if (pending.GetItem(k) is ObjectList) {
                                            ((ObjectList) existing).AddAll((ICollection) (ObjectList) pending.GetItem(k));
                                        } else {
                                            ((ObjectList) existing).Add((object) (string) pending.GetItem(k));
                                        }
                                    } else {
                                        ObjectList values = new ObjectList();
                                        values.Add((object) (string) existing);
                                        if (pending.GetItem(k) is ObjectList) {
                                            values.AddAll((ICollection) (ObjectList) pending.GetItem(k));
                                        } else {
                                            values.Add((object) (string) pending.GetItem(k));
                                        }
                                        row.SetItem((object) values, k);
                                    }
                                }
                            }
                            resultRows.Add((object) row);
                        }
                        pendingRows = new ObjectList();
                    } else if (this.emitAllGroups || !useCollections) {
                        if (Utilities.IsNullOrEmpty(this.CurrentSelector) || !(LastBasePath + "/*").Equals(this.CurrentSelector)) {
                            currentRow.Truncate(indexMap.GetCount());
                            if (this.emitGroupName) {
                                this.WriteAttribute(groupNameColumn, groupElementName);
                            }
                            resultRows.Add((object) currentRow);
                        }
                    }
                    // Past batchSize, the rows are flushed and the last one is held back.
                    if (batchSize > 0 && resultRows.GetCount() > batchSize) {
                        FlushRows(true);
                    }
                    // A new row and empty OpenIndices start the next group.
                    currentRow = new ObjectList();
                    OpenIndices.Clear();
                    HasOpenIndex = false;
                    // CurrentSelector is never cleared, so after any later group end, LastBasePath
                    // is also taken from it.
                    if (!Utilities.IsNullOrEmpty(this.CurrentSelector)) {
                        LastBasePath = StringSlicer.g(this.CurrentSelector, 0, this.CurrentSelector.Length - 2);
                    }
                } else if (InCollection && basePath.Equals(PendingPath)) {
                    IObjectHolder keys = AttributeBuffers.GetKeyList();
                    while (keys.IsDirty()) {
                        string key = (string) keys.GetObject();
                        this.WriteAttribute(key, AttributeBuffers.GetItem(key).ToString());
                    }
                    AttributeBuffers.Clear();
                    InCollection = false;
                    PendingPath = "";
                    pendingRows.Add((object) bufferedRow);
                    bufferedRow = new ObjectList();
                    OpenIndices.Clear();
                    HasOpenIndex = false;
                }
            }
            catch (Exception ex) {
                LastError = ex;
            }
            // The segment after the saved length must equal the closing name; a mismatch is
            // recorded as an unbalanced tag, but the paths still unwind.
            if (!StringSlicer.W(BasePath, PathLengths[depth] + 1).Equals(localName)) {
                LastError = new DetailedException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + StringSlicer.W(BasePath, PathLengths[depth] + 1));
            }
            BasePath.U(PathLengths[depth]);
            if (usePrimaryPath) {
                PrimaryPath.U(PrimaryDepths[depth]);
            }
            if (useWildcards) {
                LeafPath.U(LeafDepths[depth]);
            }
            depth--;
            // The nested path returns to the position saved at the matching start.
            if (inNestedElement) {
                int last = ElementIndexStack.GetCount() - 1;
                if (last >= 0) {
                    nestedPath.U(ElementIndexStack.GetElement(last));
                    ElementIndexStack.PopAt(last);
                }
            }
            if (useAggregateColumns) {
                aggregatePath = usePrimaryPath ? PrimaryPath.ToString() : BasePath.ToString();
            }
            // Prefix, null flag and valueBuffer are reset before the next event, so a parent's
            // later text is not marked null.
            CurrentPrefix = "";
            IsNullValue = false;
            valueBuffer.U(0);
        }

        /// <summary>
        /// Adds text the same way as AppendValue but without catching failures; name is not used.
        /// </summary>
        public void AppendCharacters(string name, string text) {
            if (LastError != null) {
                return;
            }
            valueBuffer.uS(text);
        }

        /// <summary>
        /// This and the following handlers accept their events and ignore them, so comments,
        /// whitespace and entity events never reach valueBuffer through them.
        /// </summary>
        public void OnComment(string text) {
        }

        public void OnProcessingInstruction(int kind, string text) {
        }

        public void OnDocumentTypeDeclaration(string name, string[] values) {
        }

        public void OnEntityReference(string name) {
        }

        public void OnWhitespace(string text) {
        }

        public void OnSignificantWhitespace(string text) {
        }

        public void OnEntityDeclaration(string name, string value) {
        }

        public void OnUnparsedEntity(string name) {
        }

        /// <summary>
        /// Decides where a mapped element value goes. Inside a group, it returns the path, which
        /// becomes the column key in the row. Outside a group, it adds the value (null when
        /// IsNullValue) to the ValueLists entry of the mapped name and returns null, so the row
        /// gets nothing.
        /// </summary>
        private string ResolveMappedColumn(PropertyMap map, string path) {
            if (InGroup) {
                return path;
            }
            string column = (string) map.GetValue((object) path);
            if (!ValueLists.ContainsKey((object) column)) {
                ValueLists.SetItem(column, new TypedList<string>());
            }
            ValueLists.GetItem(column).Add(IsNullValue ? null : valueBuffer.ToString());
            return null;
        }

        /// <summary>
        /// Sends a value to bufferedRow while a collection is open, otherwise to currentRow; it is
        /// virtual, so a subclass can override every row write.
        /// </summary>
        protected internal virtual void WriteAttribute(string name, string value) {
            if (InCollection) {
                SetRowValue(bufferedRow, name, value);
            } else {
                SetRowValue(currentRow, name, value);
            }
        }

        /// <summary>
        /// Stores a value in a row at the position indexMap gives the name. A new name gets the
        /// next position, and the row is extended as needed. Repeated writes grow the cell into a
        /// list unless keepFirstValue applies.
        /// </summary>
        private void SetRowValue(ObjectList row, string name, string value) {
            object storedIndex = indexMap.GetValue((object) name);
            int index;
            if (storedIndex == null) {
                index = indexMap.GetCount();
                indexMap.ReplaceValue(name, (object) index);
            } else {
                index = (int) storedIndex;
            }
            if (index >= row.GetCount()) {
                row.Truncate(index + 1);
            }
            object current = row.GetItem(index);
            // A null written earlier at this position is remembered in OpenIndices, so the next
            // value becomes [null, value] and keeps the null as the first entry. Example: null
            // then "x" gives [null,"x"], while "a", "b", "c" give ["a","b","c"].
            if (current == null) {
                int openPosition = HasOpenIndex ? OpenIndices.IndexOf((object) index) : -1;
                if (openPosition >= 0) {
                    ObjectList values = new ObjectList();
                    values.Add(null);
                    values.Add(value);
                    row.SetItem((object) values, index);
                    OpenIndices.PopAt(openPosition);
                    if (OpenIndices.GetCount() == 0) {
                        HasOpenIndex = false;
                    }
                } else {
                    row.SetItem((object) value, index);
                    if (value == null) {
                        OpenIndices.Add(index);
                        HasOpenIndex = true;
                    }
                }
            } else if (current is ObjectList) {
                ((ObjectList) current).Add((object) value);
            } else if (!keepFirstValue) {
                // Lists still grow when keepFirstValue is set; only a scalar cell keeps its first
                // value.
                ObjectList values = new ObjectList();
                values.Add((object) (string) current);
                values.Add((object) value);
                row.SetItem((object) values, index);
            }
        }

        /// <summary>
        /// Passes one value to the nested XML or JSON writer. When the nested root's own element
        /// value arrives, it writes the serialized subtree into the mapped column and ends nested
        /// mode.
        /// </summary>
        private void WriteNestedValue(string path, string value) {
            // Searches start at position 1, past the leading character. When a '[' comes before
            // any later '/', the path is rebuilt via StringSlicer.g and StringSlicer.c from the
            // text before the bracket plus the text from '@' (an attribute with no slash) or from
            // the first slash.
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);
            if (bracket > 0 && (slash < 0 || bracket < slash)) {
                if (at > 0 && slash < 0) {
                    path = StringSlicer.g(path, 0, bracket) + StringSlicer.c(path, at);
                } else {
                    path = StringSlicer.g(path, 0, bracket) + (slash > 0 ? StringSlicer.c(path, slash) : "");
                }
            }
            if (nestedFormat == NestedFormatXml) {
                xmlWriter.AddPath(path, value);
            } else if (nestedFormat == NestedFormatJson) {
                jsonMapper.AddXPathValue(path, value, JsonNodeBase<JsonNode>.ValueStringKind);
            }
            string basePath = BasePath.ToString();
            string leafPath = LeafPath.ToString();
            // Attribute paths (containing '@') never close the subtree. The close happens on the
            // end tag of the element whose BasePath or LeafPath is mapped, while BasePath still
            // includes that element.
            if (InGroup && (this.nestedColumnMap.ContainsKey((object) basePath) || this.nestedColumnMap.ContainsKey((object) leafPath)) && at < 0) {
                if (nestedFormat == NestedFormatXml) {
                    if (this.nestedColumnMap.ContainsKey((object) basePath)) {
                        this.WriteAttribute((string) this.nestedColumnMap.GetValue((object) basePath), xmlWriter.ToString());
                    } else {
                        this.WriteAttribute((string) this.nestedColumnMap.GetValue((object) leafPath), xmlWriter.ToString());
                    }
                    // The writer is cleared after its text is written, so the next nested element
                    // starts empty.
                    xmlWriter.ClearRoots();
                } else if (nestedFormat == NestedFormatJson) {
                    if (this.nestedColumnMap.ContainsKey((object) basePath)) {
                        this.WriteAttribute((string) this.nestedColumnMap.GetValue((object) basePath), jsonMapper.ToString());
                    } else {
                        this.WriteAttribute((string) this.nestedColumnMap.GetValue((object) leafPath), jsonMapper.ToString());
                    }
                    jsonMapper.Reset();
                }
                inNestedElement = false;
            }
        }

        /// <summary>
        /// Doubles all three depth arrays together and copies slots 0 through depth, so the saved
        /// lengths of open elements survive; StartElement calls it when depth reaches the last
        /// slot.
        /// </summary>
        private void GrowDepthArrays() {
            int size = PrimaryDepths.Length * 2;
            int[] primary = new int[size];
            int[] lengths = new int[size];
            int[] leaves = new int[size];
            for (int i = 0; i <= depth; i++) {
                primary[i] = PrimaryDepths[i];
                lengths[i] = PathLengths[i];
                leaves[i] = LeafDepths[i];
            }
            PrimaryDepths = primary;
            PathLengths = lengths;
            LeafDepths = leaves;
        }
    }
}
