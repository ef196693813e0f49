using System;

using CD = EvdeFen.Sql;

namespace SqlFunctions {
    /*
     * An in-memory table: its column definitions and its rows.
     */
    internal class CachedTable {

        private CD.SqlTable resource;

        /// <summary>
        /// Column Definition
        /// </summary>
        private ColumnInfoCollection definition;

        /// <summary>
        /// Valued object maps, key to string value.
        /// </summary>
        private ItemList<ResultRow> valueMaps;

        /// <summary>
        /// Indexes Virtualized here.
        /// </summary>
        private PropertyMap colCmp;

        private TypedHashtable<string, int> ordinalIndex;

        public CachedTable(CD.SqlTable source, ItemList<CD.ColumnInfo> infos) {

            this.resource = source;
            this.ordinalIndex = new TypedHashtable<string, int>();
            valueMaps = new ItemList<ResultRow>();


            if (infos != null) {
                using (SourceEnumerator<CD.ColumnInfo> enumerator = infos.GetTypedEnumerator()) {
                    while (enumerator.MoveNext()) {
                        AddColumn(enumerator.Current);
                    }
                }
            }
        }

        /// <summary>
        /// Zero until the first column has been added.
        /// </summary>
        public int GetBindingCount() {
            return colCmp == null ? 0 : colCmp.GetCount();
        }

        /// <summary>
        /// Checks if the given ColumnInfo is compatible for this Virtual Resource.
        /// If the column does not exist, add it to the column list.
        /// </summary>
        /// <param name="info">Column Informatino</param>
        /// <returns>false if the column already exists.</returns>
        public bool AddColumn(CD.ColumnInfo info) {

            string col = info.GetColumnName();

            // Check if Exists.
            if (ordinalIndex.ContainsKey(col)) {
                return false;
            }

            // Case Insensitive
            string colLower = col.ToLower();
            // Checks the lower-cased name too, so "ID" is refused once "id" exists.
            if (ordinalIndex.ContainsKey(colLower)) {
                return false;
            }

            // The new column's position is the current count, so positions run 0, 1, 2 in the
            // order columns are added.
            int position = definition == null ? 0 : definition.GetCount();
            ordinalIndex.SetItem(col, position); // Original
            ordinalIndex.SetItem(colLower, position); // Lower

            if (colCmp == null) {
                colCmp = new PropertyMap();
            }
            if (definition == null) {
                definition = new ColumnInfoCollection();
            }
            colCmp.ReplaceValue(colLower, position);

            definition.Append(info);
            definition.InvalidateIndex();

            return true;
        }

        /// <summary>
        /// Checks if the given SqlColumn is compatible for this Virtual Resource.
        /// If the column does not exist, add it to the column list.
        /// </summary>
        /// <param name="col">Column</param>
        /// <returns>false if the column already exists.</returns>
        public bool AddSqlColumn(CD.SqlColumn col) {
            string colName = col.GetColumnName();

            // Check if Exists.
            if (ordinalIndex.ContainsKey(colName)) {
                return false;
            }

            // Case Insensitive
            string colLower = colName.ToLower();
            if (ordinalIndex.ContainsKey(colLower)) {
                return false;
            }

            int position = definition == null ? 0 : definition.GetCount();

            ordinalIndex.SetItem(colName, position); // Original
            ordinalIndex.SetItem(colLower, position); // Lower

            if (colCmp == null) {
                colCmp = new PropertyMap();
            }

            if (definition == null) {
                definition = new ColumnInfoCollection();
            }
            colCmp.ReplaceValue(colLower, position);

            // These columns carry only a name and no type.
            definition.Append(new CD.ColumnInfo(colName, colName));
            definition.InvalidateIndex();


            return true;
        }

        public int IndexOfColumn(string name) {

            // Try Normal Mapping first, then lower
            if (ordinalIndex.ContainsKey(name)) {
                // Returns -1 when neither the exact name nor the lower-cased name is known.
                return ordinalIndex.GetItem(name);
            } else {
                string nameLower = name.ToLower();
                if (ordinalIndex.ContainsKey(nameLower)) {
                    return ordinalIndex.GetItem(nameLower);
                }
            }

            return -1;
        }

        public PropertyMap GetBindings() {
            return colCmp;
        }

        /// <summary>
        /// Adds definitions only, leaving ordinalIndex and bindings unchanged, so these columns are
        /// not found by IndexOfColumn.
        /// </summary>
        public void AddColumnNames(ItemList<string> names) {
            if (names != null) {
                if (definition == null) {
                    definition = new ColumnInfoCollection();
                }


                bool needsPopulation = false;

                for (int i = 0; i < names.CountItems(); i++) {
                    string colName = names.GetItem(i);
                    if (!definition.ContainsName(colName)) {
                        // Needs Late Binding!
                        // Simply insert a new column with the given column Name.
                        definition.Append(new CD.ColumnInfo(colName, colName));
                        needsPopulation = true;
                    }
                }

                if (needsPopulation) {
                    definition.InvalidateIndex();
                }
            }
        }

        /// <summary>
        /// Gets the source table used upon initialization.
        /// </summary>
        /// <returns>Table</returns>
        public CD.SqlTable GetTable() {
            return resource;
        }

        /// <summary>
        /// Gets Column Metadata for this virtual Resource
        /// </summary>
        /// <returns>ColumnInfo[]</returns>
        public CD.ColumnInfo[] GetColumnInfos() {
            ItemList<CD.ColumnInfo> columns = new ItemList<CD.ColumnInfo>();

            // An existing definition always wins; only tables with no definition fall back to the
            // first row's field names.
            if (definition != null) {
                return definition.IsEmpty();
            } else {
                if (valueMaps.CountItems() > 0) {
                    string[] firstColumns = valueMaps.GetItem(0).GetFieldNames();
                    foreach (string column in firstColumns) {
                        CD.ColumnInfo info = new CD.ColumnInfo(column, column);
                        columns.Add(info);
                    }
                }
            }

            return ((CD.ColumnInfo[]) columns.ToArrayOf(typeof(CD.ColumnInfo)));
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the stored rows, though
        /// the rows themselves are shared.
        /// </summary>
        public ItemList<ResultRow> GetRows() {
            ItemList<ResultRow> valueMap = new ItemList<ResultRow>();

            using (SourceEnumerator<ResultRow> enumerator = valueMaps.GetTypedEnumerator()) {
                while (enumerator.MoveNext()) {
                    valueMap.Add(enumerator.Current);
                }
            }

            return valueMap;
        }

        public void AddRow(ResultRow map) {
            valueMaps.Add(map);
        }

        public void ClearRows() {
            valueMaps.Clear();
        }
    }
}
