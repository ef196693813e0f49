using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions {
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// represent a stream of data
    /// </summary>
    public abstract class ResultDataReader : DbDataReader {
        /// <summary>
        /// The reader-state value that makes Read and LoadResultMetadata stop.
        /// </summary>
        public const int StateCancelled = 1;
        private IResultSet resultSet;
        private bool endOfData = false;
        private string schemaCatalog;
        private int[] columnTypes;
        private Hashtable columnOrdinals;
        private int schemaFlags;
        private int rowsAffected = 0;
        private bool isQueryResult = false;
        private bool hasRows = false;
        /// <summary>
        /// LoadResultMetadata already advances to the first row to find out whether rows exist.
        /// This flag lets the first Read return that row instead of skipping it.
        /// </summary>
        private bool firstRowPending = true;
        private int readerState;
        internal EventHandler closeHandler;
        private IDataTypeExtension typeExtension;
        private EventHandler nextResultHandler;
        /// <summary>
        /// Synchronized, so handlers added from several threads are not lost.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [SpecialName]
        internal void AddNextResultHandler(EventHandler c) {
            this.nextResultHandler += c;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        internal ResultDataReader(IResultSet datareader, string CSchemaCatalog, int ServerSchemaViewType) {
            this.resultSet = datareader;
            this.schemaCatalog = CSchemaCatalog;
            this.schemaFlags = ServerSchemaViewType;
        }
        /// <summary>
        /// destructor
        /// </summary>
        ~ResultDataReader() {
            this.Close();
        }
        /// <summary>
        /// Closes the data stream
        /// </summary>
        public override void Close() {
            // The close handler is cleared after it is invoked, so calling Close again does not
            // raise the event twice.
            if ((this.closeHandler != null)) {
                this.closeHandler(this, EventArgs.Empty);
                this.closeHandler = null;
            }
            if ((this.resultSet != null)) {
                this.resultSet.Close();
                this.resultSet = null;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Move to next result set
        /// </summary>
        /// <returns> return true if has next result set else return false </returns>
        public override bool NextResult() {
            if ((this.IsClosed() == true)) {
                throw ErrorMessages6.CreateDbException(500, "Invalid attempt to call NextResult when reader is closed.");
            }
            if ((this.resultSet is IMultipleResultSet)) {
IMultipleResultSet multipleResultSet = (this.resultSet as IMultipleResultSet);
                if ((multipleResultSet.NextResult() == true)) {
                    this.LoadResultMetadata();
                    return true;
                }
                else if (((multipleResultSet is ISPResultSet) 
                            && (this.nextResultHandler != null))) {
                    this.nextResultHandler(this.resultSet, new EventArgs());
                    return false;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// Move to next data row
        /// </summary>
        /// <returns> return true if has next data row else return false </returns>
        public override bool Read() {
            if ((this.readerState == ResultDataReader.StateCancelled)) {
                throw ErrorFactory.CreateException("Cancel", "The operation is cancelled!");
            }
            if ((this.resultSet == null)) {
                throw ErrorMessages6.CreateDbException(300, null, null);
            }
            // If the current result of a wrapped multiple result set is a rows-affected count (0
            // or more), not a query, the reader moves on to the next result before reading.
            if (((this.resultSet is MultipleResultSetWrapper2) 
                        && ((this.resultSet as MultipleResultSetWrapper2).CurrentResultSet().GetRowsAffected() >= 0))) {
                this.NextResult();
            }
            if (this.endOfData) {
                return false;
            }
            else if (((this.hasRows && this.firstRowPending) 
                        == true)) {
                this.firstRowPending = false;
                this.endOfData = false;
            }
            else {
                this.endOfData = (this.resultSet.Next() == false);
            }
            return (this.endOfData == false);
        }
        /// <summary>
        /// Get enumerator instance for a collection of DbParameter instance.
        /// </summary>
        /// <returns> IEnumerator instance</returns>
        public override IEnumerator GetEnumerator() {
            return new DbEnumerator(this);
        }
        /// <summary>
        /// Gets the name at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal to get its name</param>
        /// <returns> return column name at ordinal i </returns>
        public override string GetName(int i) {
            if ((this.resultSet.GetMetadata() == null)) {
                return string.Empty;
            }
            return this.resultSet.GetMetadata()[i].GetColumnAlias();
        }
        /// <summary>
        /// Gets the ordinal based on the given name.
        /// </summary>
        /// <param name="CField"> the name to get the ordinal value</param>
        /// <returns> return the ordinal of the field specified by name, return -1 otherwise </returns>
        public override int GetOrdinal(string CField) {
// Names are looked up in lower case to match the keys built in LoadResultMetadata.
string CIndex = CField.ToLower();
            // Before any metadata is loaded, the method returns -1; an unknown name, by contrast,
            // throws.
            if ((this.columnOrdinals == null)) {
                return -1;
            }
            if (this.columnOrdinals.ContainsKey(CIndex)) {
                return ((int)(this.columnOrdinals[CIndex]));
            }
            else {
                throw ErrorFactory.CreateException("DataException", "The column [{0}] does not exist", new object[] {
                            CField});
            }
        }
        /// <summary>
        /// Returns a DataTable that describes the column metadata of the DbDataReader.
        /// </summary>
        /// <returns> the table that describes the columns </returns>
        public override DataTable GetSchemaTable() {
            try {
                // The two mode flags are combined with a non-short-circuit OR, so either flag
                // turns the option on.
                return SchemaDefinitions.BuildColumnSchemaTable(this.resultSet.GetMetadata(), this.schemaCatalog, (ConnectionModeFlags.HasFlagTwo(this.schemaFlags) 
                                | ConnectionModeFlags.HasFlagFour(this.schemaFlags)));
            }
            catch (Exception ex) {
                throw ErrorMessages6.CreateDbException(400, ex.Message, new object[] {
                            ex});
            }
        }
        /// <summary>
        /// Gets the value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the value at ordinal i. If the value is null, return DBNull.Value instead. </returns>
        public override object GetValue(int i) {
            this.CheckReadable();
object o = this.resultSet.GetValue(i);
            // Null values from the store are reported as DBNull, as ADO.NET expects.
            if ((o == null)) {
                return DBNull.Value;
            }
// The raw value is normalized by column type: date types to DateTime, the time type to TimeSpan
// and the GUID type to Guid. This happens before the optional type extension can override the
// result.
int colType = this.columnTypes[i];
            switch (colType) {
                case 5:
                case 6:
                    o = SchemaDefinitions.ToDateTime(o);
                    break;
                case 17:
                    o = SchemaDefinitions.ToTimeSpan(o);
                    break;
                case 9:
                    o = SchemaDefinitions.ToGuid(o);
                    break;
            }
            if (((this.typeExtension != null) 
                        && this.typeExtension.CanConvertTo(this.resultSet.GetMetadata()[i], colType))) {
                return this.typeExtension.ConvertTo(o, this.resultSet.GetMetadata()[i], colType);
            }
            return o;
        }
        /// <summary>
        /// Copies all attributes into the given array.
        /// </summary>
        /// <param name="o"> the array to hold attribute instances</param>
        /// <returns> return the number of attributes copied into the array o </returns>
        public override int GetValues(object[] o) {
            if ((o == null)) {
                throw new ArgumentNullException(ErrorFactory.FormatMessage("DataReader values are null."));
            }
            this.CheckReadable();
// Copies at most the smaller of the array length and the field count. For example, a 3-element
// array with 5 fields copies 3.
int num = Math.Min(o.Length, this.FieldCount);
int count = 0;
            for (; (count < num); ) {
                o[count] = this.GetValue(count);
                count += 1;
            }
            return num;
        }
        /// <summary>
        /// Indicates whether the column at specified ordinal is null or not.
        /// </summary>
        /// <param name="i"> the ordinal to check for null value</param>
        /// <returns> return true if the value is null, false else </returns>
        public override bool IsDBNull(int i) {
            // This goes through GetValue, so it also throws when no row is current.
            return (this.GetValue(i) is DBNull);
        }
        /// <summary>
        /// returns the Type that is the data type of the object.
        /// </summary>
        /// <param name="i"> the ordinal of the object to get its Type</param>
        /// <returns> return the Type that is the data type of the object. </returns>
        public override Type GetFieldType(int i) {
            return SchemaDefinitions.GetClrType(this.columnTypes[i]);
        }
        /// <summary>
        /// Gets the data type name.
        /// </summary>
        /// <param name="i"> the ordinal of the data type</param>
        /// <returns> return the data type name at ordinal i </returns>
        public override string GetDataTypeName(int i) {
Type t = this.GetFieldType(i);
            if ((t != null)) {
                return t.AssemblyQualifiedName;
            }
            return null;
        }
        /// <summary>
        /// Gets the bool value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the bool value. </returns>
        public override bool GetBoolean(int i) {
return this.GetTypedValue<System.Boolean>(i, 3);
        }
        /// <summary>
        /// Gets the byte value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the byte value. </returns>
        public override byte GetByte(int i) {
return this.GetTypedValue<System.Byte>(i, 2);
        }
        /// <summary>
        /// Gets the char value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the char value. </returns>
        public override char GetChar(int i) {
return this.GetTypedValue<System.String>(i, 16)[0];
        }
        /// <summary>
        /// Gets the DateTime value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the DateTime value. </returns>
        public override DateTime GetDateTime(int i) {
return this.GetTypedValue<System.DateTime>(i, 6);
        }
        /// <summary>
        /// Gets the decimal value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the decimal value. </returns>
        public override decimal GetDecimal(int i) {
return this.GetTypedValue<System.Decimal>(i, 7);
        }
        /// <summary>
        /// Gets the double value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the double value. </returns>
        public override double GetDouble(int i) {
return this.GetTypedValue<System.Double>(i, 8);
        }
        /// <summary>
        /// Gets the float value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the float value. </returns>
        public override float GetFloat(int i) {
return this.GetTypedValue<System.Single>(i, 15);
        }
        /// <summary>
        /// Gets the Guid value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the Guid value. </returns>
        public override System.Guid GetGuid(int i) {
            // The GUID is read as a string and then parsed. A value that cannot be parsed is
            // reported as an invalid cast, not as a format error.
            object value = this.resultSet.GetValue(i, 16);
            if ((value == null)) {
                this.ThrowInvalidCast();
            }
            if (((this.typeExtension != null) 
                        && this.typeExtension.CanConvertTo(this.resultSet.GetMetadata()[i], 9))) {
                return ((System.Guid)(this.typeExtension.ConvertTo(value, this.resultSet.GetMetadata()[i], 9)));
            }
            try {
string str = ((string)(value));
                return new System.Guid(str);
            }
            catch (Exception) {
                this.ThrowInvalidCast();
                // This line is never reached, because ThrowInvalidCast always throws; it is there
                // only to satisfy the compiler.
                return System.Guid.Empty;
            }
        }
        /// <summary>
        /// Gets the Int16 value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the Int16 value. </returns>
        public override short GetInt16(int i) {
return this.GetTypedValue<System.Int16>(i, 10);
        }
        /// <summary>
        /// Gets the Int32 value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the Int32 value. </returns>
        public override int GetInt32(int i) {
return this.GetTypedValue<System.Int32>(i, 11);
        }
        /// <summary>
        /// Gets the Int64 value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the Int64 value. </returns>
        public override long GetInt64(int i) {
return this.GetTypedValue<System.Int64>(i, 12);
        }
        /// <summary>
        /// Gets the string value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the string value. </returns>
        public override string GetString(int i) {
return this.GetTypedValue<System.String>(i, 16);
        }
        /// <summary>
        /// Copies all byte value at ordinal i into byte array b at index starting at pos, the length specified by len.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <param name="CField"> the byte position in value to start the read</param>
        /// <param name="CSchemaName"> the byte array where the value is copied</param>
        /// <param name="pos"> the byte position in the bugger at which to start copy</param>
        /// <param name="len"> the number to be copied</param>
        /// <returns> return the number of bytes copied </returns>
        public override long GetBytes(int i, long CField, byte[] CSchemaName, int pos, int len) {
            // Reads the whole value as a byte array; only the requested slice is copied.
            object o = this.resultSet.GetValue(i, 1);
            if ((o == null)) {
                this.ThrowInvalidCast();
            }
            byte[] pao = ((byte[])(o));
            // With a null buffer, the total length of the field is returned, following the usual
            // ADO.NET convention.
            if ((CSchemaName == null)) {
                return pao.Length;
            }
            if ((((pos >= CSchemaName.Length) 
                        || (pos < 0)) 
                        == true)) {
                throw new IndexOutOfRangeException("bufferOffset");
            }
            else if ((((CSchemaName.Length >= (pos + len)) 
                        == false) 
                        == true)) {
                throw new IndexOutOfRangeException("bufferOffset");
            }
            else if ((((CField >= 0) 
                        && !((CField >= pao.Length) 
                        && (pao.Length > 0))) 
                        == false)) {
                throw new IndexOutOfRangeException("dataOffset");
            }
            // The copy is cut down to the bytes that are left. For example, with 10 bytes, an
            // offset of 7 and a length of 5, 3 bytes are copied.
            if ((((pao.Length >= (CField + len)) 
                        == false) 
                        == true)) {
                len = ((int)((pao.Length - CField)));
            }
            Buffer.BlockCopy(pao, ((int)(CField)), CSchemaName, pos, len);
            return len;
        }
        /// <summary>
        /// Copies all char value at ordinal i into char array b at index starting at pos, the length specified by len.
        /// </summary>
        /// <remarks>
        /// <br /><br />
        /// GetChars returns the number of available chars in the field. In most cases this 
        /// is the exact length of the field. However, the number returned may be less than 
        /// the true length of the field if GetChars has not been called before, and there 
        /// are non-char bytes in the field  prior to the reading operation. This is a 
        /// property of the underlying data storage, and is an unavoidable limitation. 
        /// </remarks>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <param name="CField"> the byte position in value to start the read</param>
        /// <param name="CSchemaName"> the char array where the value is copied</param>
        /// <param name="pos"> the char position in the bugger at which to start copy</param>
        /// <param name="len"> the number to be copied</param>
        /// <returns> return the number of bytes copied </returns>
        public override long GetChars(int i, long CField, char[] CSchemaName, int pos, int len) {
            if ((CSchemaName == null)) {
                throw new ArgumentNullException(ErrorFactory.FormatMessage("DataReader buffer is null."));
            }
string str = this.GetString(i);
            // Null or empty strings copy nothing and return 0.
            if (string.IsNullOrEmpty(str)) {
                return 0;
            }
int strLen = str.Length;
// The count copied is the smallest of the characters left after the offset, the room left in the
// buffer and len. For example, a string of 10 characters with offset 4, a buffer of 5 from
// position 0 and len 8 gives 5.
int num2 = Math.Min(((int)((strLen - CField))), ((int)((CSchemaName.Length - pos))));
            num2 = Math.Min(num2, len);
int count = 0;
            for (; (count < num2); ) {
                CSchemaName[count + pos] = str[count + ((int)(CField))];
                count += 1;
            }
            return num2;
        }
        /// <summary>
        /// Gets the scientific number value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the scientific number value. </returns>
        public ScientificNumber GetObjectValue(int i) {
return this.GetTypedValue<ScientificNumber>(i, 1002);
        }
        /// <summary>
        /// Gets the TimeSpan value at specified ordinal.
        /// </summary>
        /// <param name="i"> the ordinal at which to get the value</param>
        /// <returns> return the TimeSpan value. </returns>
        internal System.TimeSpan GetTimeSpan(int i) {
return this.GetTypedValue<System.TimeSpan>(i, 17);
        }
        /// <summary>
        /// Here num is the type code requested from the result set. A null value throws instead of
        /// returning a default. The type extension takes priority over the built-in date and time
        /// conversions.
        /// </summary>
        private T GetTypedValue<T>(int i, int num) {
            object o = this.resultSet.GetValue(i, num);
            if ((o == null)) {
                this.ThrowInvalidCast();
            }
            if (((this.typeExtension != null) 
                        && this.typeExtension.CanConvertTo(this.resultSet.GetMetadata()[i], num))) {
                return ((T)(this.typeExtension.ConvertTo(o, this.resultSet.GetMetadata()[i], num)));
            }
            switch (num) {
                case 6:
                    o = SchemaDefinitions.ToDateTime(o);
                    break;
                case 17:
                    o = SchemaDefinitions.ToTimeSpan(o);
                    break;
            }
            // The final cast is unboxing, so any value whose type is not exactly T throws
            // InvalidCastException.
            return ((T)(o));
        }
        private void CheckReadable() {
            if ((this.resultSet == null)) {
                throw ErrorMessages6.CreateDbException(300, null, null);
            }
            if (this.endOfData) {
                throw ErrorMessages6.CreateDbException(302, null, null);
            }
        }
        /// <summary>
        /// Returns the size of the result column set.
        /// </summary>
        /// <returns> return the size of the result column set </returns>
        internal int GetMetadataColumnCount() {
            if ((this.resultSet.GetMetadata() == null)) {
                return 0;
            }
            return this.resultSet.GetMetadata().Length;
        }
        /// <summary>
        /// Returns the number of rows changed, or the number of rows returned.
        /// </summary>
        /// <returns> return the number of rows changed, or the number of rows returned </returns>
        internal int GetRowsAffected2() {
            return this.rowsAffected;
        }
        /// <summary>
        /// Returns the table depth of this data
        /// </summary>
        /// <returns> always return 0 </returns>
        internal int GetDepth() {
            return 0;
        }
        /// <summary>
        /// returns true if there are unread rows, returns false otherwise
        /// </summary>
        /// <returns> true if there are unread rows, returns false otherwise </returns>
        internal bool HasRows() {
            return this.hasRows;
        }
        /// <summary>
        /// Returns whether this data reader is cosed
        /// </summary>
        /// <returns> return true if this data reader is closed, false otherwise </returns>
        internal bool IsClosed() {
            return (this.resultSet == null);
        }
        private void ThrowInvalidCast() {
            throw ErrorMessages6.CreateDbException(401, null, null);
        }
        /// <summary>
        /// Called for each result. It advances to the first row ahead of time to set hasRows, and
        /// it rebuilds the column types and the name-to-ordinal map.
        /// </summary>
        internal void LoadResultMetadata() {
            if ((this.resultSet == null)) {
                this.hasRows = false;
                return;
            }
            else if ((this.readerState == ResultDataReader.StateCancelled)) {
                this.hasRows = false;
                return;
            }
            else if ((this.resultSet.Next() == true)) {
                this.hasRows = true;
                this.firstRowPending = true;
            }
            else {
                this.hasRows = false;
            }
// A previous query result resets the count, so query counts are not added across results.
            if (this.isQueryResult) {
                this.rowsAffected = 0;
            }
            int b = 0;
            if ((this.resultSet != null)) {
                b = this.resultSet.GetRowsAffected();
            }
            // A negative rows-affected value marks a query result. Non-query counts add up across
            // results; a query takes its count only when no positive total has built up.
            this.isQueryResult = (b < 0);
            if ((this.isQueryResult && (this.rowsAffected <= 0))) {
                this.rowsAffected = b;
            }
            else if ((this.isQueryResult == false)) {
                this.rowsAffected += b;
            }
            this.endOfData = false;
ColumnInfo[] metaData = this.resultSet.GetMetadata();
            if ((metaData == null)) {
                this.columnTypes = null;
                this.columnOrdinals = null;
                return;
            }
            this.columnTypes = new int[metaData.Length];
            this.columnOrdinals = new Hashtable();
            for (int i = 0; (i < metaData.Length); i = (i + 1)) {
                this.columnTypes[i] = metaData[i].GetDataType();
string columnName = metaData[i].GetColumnAlias().ToLower();
                // When aliases repeat, the first column with that alias wins the name lookup.
                if ((this.columnOrdinals.ContainsKey(columnName) == false)) {
                    this.columnOrdinals.Add(columnName, i);
                }
            }
        }
        internal void SetTypeExtension(IDataTypeExtension extension) {
            this.typeExtension = extension;
        }
        internal void SetReaderState(int state) {
            this.readerState = state;
        }
        public virtual System.Collections.Generic.List<SQLWarning> GetWarnings() {
            if (((this.resultSet != null) 
                        && (this.resultSet is IWarningsSupport))) {
                return ((IWarningsSupport)(this.resultSet)).GetWarnings();
            }
            return null;
        }
        public virtual void ClearWarnings() {
            if (((this.resultSet != null) 
                        && (this.resultSet is IWarningsSupport))) {
                ((IWarningsSupport)(this.resultSet)).ClearWarnings();
            }
        }
    }
}
