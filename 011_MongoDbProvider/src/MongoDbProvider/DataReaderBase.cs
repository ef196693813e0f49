/*
 * Reads the rows of a prepared statement forward-only, one row at a time. The constructor captures
 * the statement's column map, row list, row count and column names once. Read then moves a cursor
 * that starts at -1, and the accessors read the current row. The accessors treat the
 * NullMarker.ddb instance as SQL null. Close drops the map and the row list but keeps the cached
 * count and names.
 */
using System;
using System.IO;

namespace MongoDbProvider {
    internal abstract class DataReaderBase {
        
        public abstract bool Read();
        
        public abstract string[] GetColumnNames();
        
        public abstract int GetOrdinal(string name);
        
        public abstract int GetRowCount();
        
        public abstract bool IsNull(int index);
        
        public abstract string GetString(int index);
        
        public abstract int GetBytes(int index, byte[] buffer, int offset, int count);
        
        public abstract void Close();
        
        protected DataReaderBase() {
        }
    }
    
    internal sealed class ResultSetReader : DataReaderBase
    {
        
        private ItemList<ResultRow> rows;
        
        private ParameterMap columnMap;
        
        /// <summary>
        /// Zero-based index of the current row. It starts at -1 so that the first Read moves to row
        /// 0.
        /// </summary>
        private int position;
        
        private ResultRow current;
        
        /// <summary>
        /// Cached at construction. It stays 0 when no statement is given, so Read then returns
        /// false from the first call.
        /// </summary>
        private int rowCount;
        
        private string[] columnNames;
        
        /// <summary>
        /// A null statement leaves columnMap, rows and columnNames null. GetOrdinal then returns -1
        /// and GetColumnNames returns null.
        /// </summary>
        public ResultSetReader(PreparedStatement statement) {
            this.position = -1;
            this.rowCount = 0;
            if ((statement != null)) {
                this.columnMap = statement.p();
                this.rows = statement.i();
                this.rowCount = this.rows.MW();
                EvdeFen.Sql.ColumnInfo[] columns = statement.m();
                int count = columns.Length;
                this.columnNames = new string[count];
                for (
                int i = 0; 
                (i < count); 
                i++) {
                    this.columnNames[i] = columns[i].GetColumnName();
                }
            }
        }
        
        /// <summary>
        /// Tries the name exactly as given, then its lower-cased form, so "Name" still matches a
        /// "name" key on the second lookup. A missing map or an unmatched name gives -1.
        /// </summary>
        public override int GetOrdinal(string name) {
            if ((this.columnMap == null)) {
                return -1;
            }
            if ((this.columnMap.ContainsKey(name) == true)) {
                return ((int)(this.columnMap.k(name)));
            }
            name = name.ToLower();
            if ((this.columnMap.ContainsKey(name) == true)) {
                return ((int)(this.columnMap.k(name)));
            }
            return -1;
        }
        
        /// <summary>
        /// The cursor moves before the bounds check, so calls past the end keep returning false
        /// while position keeps growing. current keeps the last row read.
        /// </summary>
        public override bool Read() {
            this.position++;
            if ((this.position < this.rowCount)) {
                this.current = this.rows.sV(this.position);
                return true;
            }
            return false;
        }
        
        public override string[] GetColumnNames() {
            string[] result = this.columnNames;
            return result;
        }
        
        public override int GetRowCount() {
            int result = this.rowCount;
            return result;
        }
        
        /// <summary>
        /// Returns true for a genuine null reference and for the NullMarker.ddb sentinel; any other
        /// string returns false. Before the first Read everything reports true.
        /// </summary>
        public override bool IsNull(int index) {
            if ((this.current != null)) {
                string value = this.current.lC(index);
                if (object.ReferenceEquals(NullMarker.ddb, value)) {
                    return true;
                }
                else if ((value == null)) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return true;
            }
        }
        
        /// <summary>
        /// The sentinel is matched by reference identity, so an equal string that is a different
        /// instance is returned as ordinary text.
        /// </summary>
        public override string GetString(int index) {
            if ((this.current != null)) {
                string value = this.current.lC(index);
                if (object.ReferenceEquals(NullMarker.ddb, value)) {
                    return null;
                }
                else {
                    return value;
                }
            }
            else {
                return null;
            }
        }
        
        /// <summary>
        /// When a column map exists, the value comes through the ResultRow2 path rather than lC.
        /// The method returns -1 for the sentinel, for a non-binary value or when there is no
        /// current row; otherwise it returns the count from Wb. An IOException is rewrapped as
        /// ProviderException with the original as the inner exception.
        /// </summary>
        public override int GetBytes(int index, byte[] buffer, int offset, int count) {
            if ((this.current != null)) {
                object value;
                if ((this.columnMap != null)) {
                    value = ((ResultRow2)(this.current)).m().i().S(index);
                }
                else {
                    value = this.current.lC(index);
                }
                if (object.ReferenceEquals(NullMarker.ddb, value)) {
                    return -1;
                }
                else if ((value is BinaryValue)) {
                    int read;
                    try {
                        read = ((BinaryValue)(value)).Wb(buffer, offset, count);
                    }
                    catch (System.IO.IOException ex) {
                        throw new ProviderException("", StringUtil.Pd(ex), ex);
                    }
                    return read;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Only the map and the rows are released, so GetRowCount and GetColumnNames still return
        /// their cached values afterwards.
        /// </summary>
        public override void Close() {
            this.columnMap = null;
            this.rows = null;
        }
    }
}
