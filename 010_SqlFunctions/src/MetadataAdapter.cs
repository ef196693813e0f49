/*
 * Wraps a MetadataEngine behind IPathOperations, exposing its table, column and index lists by
 * position and passing its callbacks on to an optional IFileOperations listener. The constructor
 * creates the engine with this adapter as its callback target, turns on three flags and clears the
 * data source, swallowing any CryptoException. Setters and name operations forward to the engine
 * and turn a CryptoException into a ClientException; getters read straight from the engine. To
 * read a list, a caller takes its count method first and then asks for items 0 to count minus one.
 */
using System;
using System.Data.CData.Elasticsearch;

namespace SqlFunctions {
    // Adapter for MetadataEngine
    internal class MetadataAdapter : IPathOperations, IDisposable {

        public MetadataAdapter() : this(null) { }

        public MetadataAdapter(IFileOperations listener) : this(listener, null) { }

        private MetadataEngine peer = null;
        private IFileOperations listener = null;
        public MetadataAdapter (IFileOperations listener, object owner) {
            this.listener = listener;
            try {
                // Owner falls back to this adapter when none is given.
                this.peer = new MetadataEngine(this, owner == null ? (object)(this) : owner);
                // SetSchemaMode and SetCaseSensitive later change the first and third of these
                // flags. A CryptoException here skips the remaining settings.
                this.peer.SetTimestampAsDate(true);
                this.peer.SetUnknownAsOther(true);
                this.peer.SetExtendedProperties(true);
                this.peer.SetDataSource("");
            } catch (CryptoException) {
                // Ignore.
            }
        }

        // IDisposable.
        public void Dispose() {
            if (this.peer != null) {
                this.peer.Dispose ();
                this.peer = null;
            }
        }

        /// <summary>
        /// Forwards to the engine's TimestampAsDate flag.
        /// </summary>
        public void SetSchemaMode (bool value) {
            try {
                this.peer.SetTimestampAsDate(value);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Gives the bound for GetTableName and GetTableType.
        /// </summary>
        public int GetTableCount() {
            int count = this.peer.GetTables().Count;
            return count;
        }

        public string GetTableName(int index) {
            // Fetches the table list on every call and reads the element through IEntryValue: the
            // name comes from GetName and the type from GetKind.
            string name = ((IEntryValue)(this.peer.GetTables() [index])).GetName();
            return name;
        }

        public string GetTableType(int index) {
            string type = ((IEntryValue)(this.peer.GetTables() [index])).GetKind();
            return type;
        }

        /// <summary>
        /// Forwards to the engine's ExtendedProperties flag.
        /// </summary>
        public void SetCaseSensitive(bool value) {
            try {
                this.peer.SetExtendedProperties(value);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Gives the bound for the four column accessors below, each of which reads the element
        /// through IEntryInfo.
        /// </summary>
        public int GetColumnCount() {
            int count = this.peer.GetColumns().Count;
            return count;
        }

        public string GetColumnLabelAt(int index) {
            string name = ((IEntryInfo)(this.peer.GetColumns() [index])).GetName();
            return name;
        }

        public string GetColumnType(int index) {
            // The type here comes from GetTypeId, while GetColumnTypeName reads GetDataType from
            // the same entry.
            string type = ((IEntryInfo)(this.peer.GetColumns() [index])).GetTypeId();
            return type;
        }

        public string GetColumnDescription(int index) {
            string desc = ((IEntryInfo)(this.peer.GetColumns() [index])).GetDescription();
            return desc;
        }

        public string GetColumnTypeName(int index) {
            string type = ((IEntryInfo)(this.peer.GetColumns() [index])).GetDataType();
            return type;
        }

        /// <summary>
        /// Gives the bound for the four index accessors, which read each element through
        /// IColumnInfo.
        /// </summary>
        public int GetIndexCount() {
            int count = this.peer.GetIndexes().Count;
            return count;
        }

        public string GetIndexNameAt(int index) {
            string name = ((IColumnInfo)(this.peer.GetIndexes() [index])).GetName();
            return name;
        }

        public string GetIndexColumn(int index) {
            string column = ((IColumnInfo)(this.peer.GetIndexes() [index])).GetColumn();
            return column;
        }

        public string GetIndexFilter(int index) {
            string filter = ((IColumnInfo)(this.peer.GetIndexes() [index])).GetFilter();
            return filter;
        }

        public string GetIndexSort(int index) {
            string sort = ((IColumnInfo)(this.peer.GetIndexes() [index])).GetSort();
            return sort;
        }

        public string GetCatalogName() {
            string name = this.peer.GetCatalogName();
            return name;
        }

        public string GetSchemaName() {
            string name = this.peer.GetSchemaName();
            return name;
        }

        public string GetTableNamePattern() {
            string pattern = this.peer.GetTableNamePattern();
            return pattern;
        }

        public string GetColumnPattern() {
            string pattern = this.peer.GetColumnPattern();
            return pattern;
        }

        /// <summary>
        /// Sets the engine's DataSource, not the values returned by GetTableNamePattern or
        /// GetColumnPattern.
        /// </summary>
        public void SetPattern(string value) {
            try {
                this.peer.SetDataSource(value);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public string GetKeyword() {
            string keyword = this.peer.GetKeyword();
            return keyword;
        }

        public string GetRemarks() {
            string remarks = this.peer.GetRemarks();
            return remarks;
        }

        public string GetIdentifierQuote() {
            string quote = this.peer.GetIdentifierQuote();
            return quote;
        }

        /// <summary>
        /// Passes buffer, offset and count to the engine unchanged.
        /// </summary>
        public void WriteChars(char[] buffer, int offset, int count) {
            try {
                this.peer.WriteChars(buffer, offset, count);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// ResolveName, ResolveAlias, HasEntry and RemoveEntry each hand the name to the engine
        /// method of the same name.
        /// </summary>
        public string ResolveName(string name) {
            try {
                return this.peer.ResolveName(name);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public string ResolveAlias(string name) {
            try {
                return this.peer.ResolveAlias(name);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public bool HasEntry(string name) {
            try {
                return this.peer.HasEntry(name);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public void RemoveEntry(string name) {
            try {
                this.peer.RemoveEntry(name);
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        public void Reset() {
            try {
                this.peer.Reset();
            } catch (CryptoException e) {
                throw new ClientException(e);
            }
        }

        /// <summary>
        /// Each callback forwards to one listener method by the fixed pairing in this code, such as
        /// OnTableStart to WriteText and OnTableEnd to OnComment. Without a listener, it does
        /// nothing.
        /// </summary>
        public virtual void OnTableStart(string value) {
            if (this.listener != null) {
                this.listener.WriteText(value);
            }
        }
        public virtual void OnTableEnd(string value) {
            if (this.listener != null) {
                this.listener.OnComment(value);
            }
        }
        public virtual void OnTableInfo(string first, string second, string third, bool flag) {
            if (this.listener != null) {
                this.listener.CloseElement(first, second, third, flag);
            }
        }
        public virtual void OnColumnStart(string value) {
            if (this.listener != null) {
                this.listener.OnCdata(value);
            }
        }
        public virtual void OnColumnIndex(int index, string value) {
            if (this.listener != null) {
                this.listener.OnWhitespace(index, value);
            }
        }
        public virtual void OnColumnList(string name, string[] values) {
            if (this.listener != null) {
                this.listener.OnEntityList(name, values);
            }
        }
        public virtual void OnIndexStart(string value) {
            if (this.listener != null) {
                this.listener.OnProcessingInstruction(value);
            }
        }
        public virtual void OnIndexEnd(string value) {
            if (this.listener != null) {
                this.listener.OnDeclaration(value);
            }
        }
        public virtual void OnKeyStart(string value) {
            if (this.listener != null) {
                this.listener.OnEntity(value);
            }
        }
        public virtual void OnKeyPair(string name, string value) {
            if (this.listener != null) {
                this.listener.WriteAttributeValue(name, value);
            }
        }
        /// <summary>
        /// Passes the three strings and the flag to MarkIfExcluded in the same order.
        /// </summary>
        public virtual void OnKeyInfo(string first, string second, string third, bool flag) {
            if (this.listener != null) {
                this.listener.MarkIfExcluded(first, second, third, flag);
            }
        }
        public virtual void OnKeyName(string name, string value) {
            if (this.listener != null) {
                this.listener.OnAttribute(name, value);
            }
        }
    }

}
