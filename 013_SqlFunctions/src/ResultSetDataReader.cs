namespace SqlFunctions {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using EvdeFen.Sql;

    /// <summary>
    /// For Data Reader.
    /// </summary>
    public abstract class ResultSetDataReader : DbDataReader {
        /// <summary>
        /// These type codes must match the values returned by the column metadata GetDataType and
        /// those passed to IResultSet.GetValue. Some numbers are skipped.
        /// </summary>
        private const int TypeBytes = 1;
        private const int TypeByte = 2;
        private const int TypeBoolean = 3;
        private const int TypeDate = 5;
        private const int TypeDateTime = 6;
        private const int TypeDecimal = 7;
        private const int TypeDouble = 8;
        private const int TypeGuid = 9;
        private const int TypeInt16 = 10;
        private const int TypeInt32 = 11;
        private const int TypeInt64 = 12;
        private const int TypeFloat = 15;
        private const int TypeString = 16;
        private const int TypeTimeSpan = 17;
        private const int TypeCustom = 1002;

        /// <summary>
        /// The result set
        /// </summary>
        private IResultSet resultSet;

        /// <summary>
        ///The command string
        ///</summary> 
        private string m_CommandString;

        /// <summary>
        /// Data types of the columns
        /// </summary>
        private int[] dataTypes;

        /// <summary>
        /// Column ordinals by lower-case alias
        /// </summary>
        private Hashtable hashtable = null;

        /// <summary>
        /// Command options
        /// </summary>
        private int commandOptions;

        /// <summary>
        /// This handler is invoked once on Close and then cleared, so a second Close does not
        /// notify again.
        /// </summary>
        internal EventHandler CloseHandler;
      
        /// <summary>
        /// Event OnFirstRowAccess.
        /// </summary>
        private EventHandler OnFirstRowAccess;
        
        /// <summary>
        /// Add EventHandler via thread safe operation.
        /// </summary>
        /// <param name="newHandler">New event handler.</param>
        internal void AddResultSetHandler(EventHandler newHandler) {
            // This is a lock-free add: the combined delegate is retried until no other thread has
            // swapped the field in between.
            EventHandler previousHandler;
            EventHandler currentHandler = OnFirstRowAccess;
            do {
                previousHandler = currentHandler;
                EventHandler newValue = (EventHandler)System.Delegate.Combine(previousHandler, newHandler);
                currentHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(
                    ref OnFirstRowAccess, newValue, previousHandler);
            } while (currentHandler != previousHandler);
        }

        /// <summary>
        /// End of rows reached.
        /// </summary>
        private bool _endOfRows = false;

        /// <summary>
        /// Records affected.
        /// </summary>
        private int _recordsAffected = 0;

        /// <summary>
        /// Rows affected count is not available.
        /// </summary>
        private bool _hasRowsAffected = false;

        /// <summary>
        /// Has rows property.
        /// </summary>
        private bool _hasRows = false;

        /// <summary>
        /// First time read.
        /// </summary>
        private bool firstTimeRead = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultSetDataReader"/> class.
        /// </summary>
        /// <param name="resultSet">The result set.</param>
        /// <param name="command">The command.</param>
        /// <param name="options">The options.</param>
        internal ResultSetDataReader(IResultSet resultSet, string command, int options) {
            this.resultSet = resultSet;
            this.m_CommandString = command;
            this.commandOptions = options;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ResultSetDataReader"/> class.
        /// </summary>
        ~ResultSetDataReader()  {
            // Close also suppresses finalization, so the finalizer runs only for readers that were
            // never closed.
            Close();
        }

        /// <summary>
        /// Closes the reader.
        /// </summary>
        public override void Close() {
            if (CloseHandler != null) {
                // The handler runs before the result set is released, so it can still see an open
                // reader.
                CloseHandler(this, EventArgs.Empty);
                CloseHandler = null;
            }
            if (this.resultSet != null) {
                this.resultSet.Close();
                this.resultSet = null;
            }
            // Close can run more than once. Every step is guarded by a null check.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Move to Next Query Result.
        /// </summary>
        /// <returns>
        /// true if there are more result sets; otherwise false.
        /// </returns>
        public override bool NextResult() {
            if (IsClosed2()) {
                throw SnowflakeErrors.CreateDbError(500, "Invalid attempt to call NextResult when reader is closed.", new object[0]);
            }
            var resultset = this.resultSet as IMultipleResultSet;
            // The reader moves on only when the result set supports multiple results. Otherwise it
            // reports no further results.
            if (resultset != null && resultset.NextResult()) {
                // LoadNextRow already advances to the first row, which Read then hands back
                // without moving again.
                LoadNextRow();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Advances the reader to the next record.
        /// </summary>
        /// <returns>true if there are more rows; otherwise false.</returns>
        public override bool Read() {
            if (this.resultSet == null) {
                throw SnowflakeErrors.CreateDbError(300, null, null);
            }
            
            // A non-negative affected-rows count marks an inner result that holds no rows, for
            // example an update. That result is skipped before reading.
            if (this.resultSet is MultiResultSet && ((MultiResultSet)this.resultSet).GetInnerResultSet().GetRowsAffected() >= 0) {
                NextResult();
            }

            // Once the end is reached, Read keeps returning false without touching the result set
            // again.
            if (_endOfRows) {
                return false;
            }
            // The first row was already fetched by LoadNextRow, so the first Read consumes it
            // instead of calling Next.
            if (this._hasRows && firstTimeRead) {
                firstTimeRead = false;
                _endOfRows = false;
            } else {
                _endOfRows = !this.resultSet.Next();
            }
            return !_endOfRows;
        } // End method Read

        /// <summary>
        /// Returns an <see cref="T:System.Collections.IEnumerator" /> that can be used to iterate through the rows in the data reader.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator" /> that can be used to iterate through the rows in the data reader.</returns>
        public override IEnumerator GetEnumerator() {
            IEnumerator enumerator = new DbEnumerator(this);
            return enumerator;
        } 

        /// <summary>
        /// Returns the Column Name based upon zero-based Column Ordinal.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <returns>Column Name.</returns>
        public override string GetName(int i) {
            // With no metadata the name is empty for every index. No bounds check is made on i.
            var value = (this.resultSet.GetMetadata() == null) ? string.Empty : this.resultSet.GetMetadata()[i].GetColumnAlias();
            return value;
        }

        /// <summary>
        /// Gets the ordinal.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>System.Int32.</returns>
        public override int GetOrdinal(string name) {
            // The lookup ignores case because the keys are lower-cased aliases from LoadNextRow.
            string lowerKey = name.ToLower();
            if (this.hashtable == null) {
                // Before any metadata is loaded, an unknown ordinal is returned as -1 rather than
                // an exception.
                return -1;
            }
            else {
                if (this.hashtable.ContainsKey(lowerKey)) {
                    return (int)this.hashtable[lowerKey];
                }
                else {
                    throw ErrorFactory.CreateException("DataException", "The column [{0}] does not exist", new object[] { name });
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.Data.DataTable" /> that describes the column metadata of the reader.
        /// </summary>
        /// <returns>A <see cref="T:System.Data.DataTable" /> that describes the column metadata.</returns>
        public override DataTable GetSchemaTable() {
            try {
                var options = CacheModeFlags.HasBitTwo(this.commandOptions) | CacheModeFlags.HasBitFour(this.commandOptions);
                var schemaTable = SchemaDefinitions.BuildColumnsSchema(this.resultSet.GetMetadata(), this.m_CommandString, options);
                return schemaTable;
            } catch (Exception ex) {
                // Any failure building the schema is rewrapped, keeping only the original message.
                throw SnowflakeErrors.CreateDbError(400, ex.Message, null);
            }
 
        }

        /// <summary>
        /// Gets the <see cref="T:System.Object" /> at the specified index.
        /// </summary>
        /// <param name="i">Integer type variable i.</param>
        /// <returns>Object.</returns>
        public override object GetValue(int i) {
            this.CheckClosed();
            object value = this.resultSet.GetValue(i);
            if (value == null) {
                // A null from the result set is exposed as DBNull, as ADO.NET callers expect.
                return DBNull.Value;
            }

            // Only dates, times and guids are converted here. Decimal, double and every other type
            // pass through unchanged.
            switch (this.dataTypes[i]) {
                case TypeDate:
                case TypeDateTime:
                    value = SchemaDefinitions.ToDateTimeValue(value);
                    break;
                case TypeTimeSpan:
                    value = SchemaDefinitions.ToTimeSpanValue(value);
                    break;
                case TypeGuid:
                    value = SchemaDefinitions.ToGuidValue(value);
                    break;
                case TypeDecimal:
                    break;
                case TypeDouble:
                    break;
            }

            // When a type extension is set and accepts the column, its conversion replaces the one
            // made above.
            if (this.dataTypeExtension != null) {
                var _column = this.resultSet.GetMetadata()[i];
                if (this.dataTypeExtension.CanConvertTo(_column, this.dataTypes[i])) {
                    return this.dataTypeExtension.ConvertTo(value, _column, this.dataTypes[i]);
                }
            }
            return value;
        }

        /// <summary>
        /// Populates an array of objects with the column values of the current record.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The number of values copied.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override int GetValues(object[] values) {
            if (values == null) {
                throw new ArgumentNullException(ErrorFactory.FormatMessage("DataReader values are null.", new object[0]));
            }
            this.CheckClosed();

            // The copy is limited by the shorter of the caller's array and the column count. For
            // example, an array of 3 with 5 columns gets 3 values.
            var length = Math.Min(values.Length, this.FieldCount);
            for (int i = 0; i < length; i++) {
                values[i] = this.GetValue(i);
            }
            return length;
        }

        /// <summary>
        /// Gets a value that indicates whether the column contains non-existent or missing values.
        /// </summary>
        /// <param name="i">Integer type variable i.</param>
        /// <returns>true if the specified column is equivalent to <see cref="!:DBNull" />; otherwise false.</returns>
        public override bool IsDBNull(int i) {
            // This fetches and converts the whole value just to test for null, and throws past the
            // last row like GetValue does.
            bool value = this.GetValue(i) is DBNull;
            return value;
        }

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        /// <param name="i">Integer type variable i</param>
        /// <returns>Type.</returns>
        public override Type GetFieldType(int i) {
            Type value = SchemaDefinitions.ToClrType(this.dataTypes[i]);
            return value;
        }

        /// <summary>
        /// Return type name.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <returns>Assembly qualified type name.</returns>
        public override string GetDataTypeName(int i) {
            Type type = GetFieldType(i);
            if (type != null) {
                return type.AssemblyQualifiedName;
            }
            return null;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <typeparam name="T">Type.</typeparam>
        /// <param name="i">The i.</param>
        /// <param name="expectedType">The expected type.</param>
        /// <returns>Value.</returns>
        private T GetFieldValue<T>(int i, int expectedType) {
            // Unlike GetValue, the typed getters ask the result set to convert to the expected
            // type. A null throws instead of returning DBNull.
            var value = this.resultSet.GetValue(i, expectedType);
            if (value == null) {
                HandleSqlNulls();
            }

            // Here the extension runs before the built-in date and time conversion, which is the
            // opposite order to GetValue.
            if (this.dataTypeExtension != null) {
                var _column = this.resultSet.GetMetadata()[i];
                if (this.dataTypeExtension.CanConvertTo(_column, expectedType)) {
                    return (T)this.dataTypeExtension.ConvertTo(value, _column, expectedType);
                }
            }

            switch (expectedType) {
                 case TypeTimeSpan:
                    value = SchemaDefinitions.ToTimeSpanValue(value);
                    break;
                 case TypeDateTime:
                    value = SchemaDefinitions.ToDateTimeValue(value);
                    break;
            }

            // The unboxing cast needs the exact type. For example, an int boxed for a long request
            // throws InvalidCastException.
            return (T)value;
        }

        /// <summary>
        /// Checks that the reader is open and positioned on a row.
        /// </summary>
        private void CheckClosed() {
            if (this.resultSet == null) {
                throw SnowflakeErrors.CreateDbError(300, null, null);
            }
            // This also fires before the first Read, since the end-of-rows flag is set only by
            // Read and LoadNextRow.
            if (_endOfRows) {
                throw SnowflakeErrors.CreateDbError(302, null, null);
            }
        }

        /// <summary>
        /// The total number of the columns.
        /// </summary>
        /// <returns>Integer Object.</returns>
        internal int GetColumnCount() {
            if (this.resultSet.GetMetadata() == null) {
                return 0;
            }
            else {
                return this.resultSet.GetMetadata().Length;
            }
        }

        /// <summary>
        /// Total number of records affected.
        /// </summary>
        /// <returns>Integer Object</returns>
        internal int GetRowsAffectedTotal() {
            int number = this._recordsAffected;
            return number;
        }

        /// <summary>
        /// Nesting depth.
        /// </summary>
        /// <returns>Integer Object</returns>
        internal int GetDepth() {
            // Nested results are not supported, so the depth is always zero.
            return 0;
        }

        /// <summary>
        /// Boolean to check whether has rows.
        /// </summary>
        /// <returns>Boolean Object</returns>
        internal bool HasCurrentRow() {
            return _hasRows;
        }

        /// <summary>
        /// Boolean to check whether the reader is closed.
        /// </summary>
        /// <returns>Boolean Object</returns>
        internal bool IsClosed2() {
            return this.resultSet == null;
        }

        /// <summary>
        /// Handles the SQL nulls.
        /// </summary>
        private void HandleSqlNulls() {
            // Always throws. Callers that seem to continue after this call never do.
            throw SnowflakeErrors.CreateDbError(401, null, null);
        }

        /// <summary>
        /// Move to Next Result.
        /// </summary>
        internal void LoadNextRow() {
            if (this.resultSet == null) {
                // A closed reader reports no rows and keeps its previous column types.
                this._hasRows = false;
                return;
            }
            else {
                // Fetching the first row here lets HasRows answer before Read is called.
                if (this.resultSet.Next()) {
                    this._hasRows = true;
                    firstTimeRead = true;
                }
                else {
                    this._hasRows = false;
                }
                bool rowsAffected = _hasRowsAffected;
                if (rowsAffected) {
                    this._recordsAffected = 0;
                }
                int rowCounts = 0;
                if (this.resultSet != null) {
                    rowCounts = this.resultSet.GetRowsAffected();
                }
                // A negative count from the result set sets the flag. A negative count replaces
                // the total only when the total is still zero or less, and non-negative counts add
                // up across results. For example, counts 3 then 2 give 5.
                this._hasRowsAffected = rowCounts < 0;
                if (this._hasRowsAffected && this._recordsAffected <= 0) {
                    this._recordsAffected = rowCounts;
                }
                else if (!this._hasRowsAffected) {
                    this._recordsAffected += rowCounts;
                }

                this._endOfRows = false;

                var metadata = resultSet.GetMetadata();
                if (metadata == null) {
                    this.dataTypes = null;
                    this.hashtable = null;
                }
                else {
                    // Columns are re-indexed for each result, since every result has its own
                    // shape.
                    this.dataTypes = new int[metadata.Length];
                    this.hashtable = new Hashtable();
                    
                    for (int i = 0; i < metadata.Length; i++) {
                        this.dataTypes[i] = metadata[i].GetDataType();
                        string bufferAlias = metadata[i].GetColumnAlias().ToLower();
                        // With duplicate aliases, the first column wins. For example, two columns
                        // named "ID" and "id" both resolve to ordinal of the first.
                        if (!this.hashtable.ContainsKey(bufferAlias)) {
                            this.hashtable.Add(bufferAlias, i);
                        }
                    }
                }

                // Notify handlers when the result set comes from a stored procedure
                if (OnFirstRowAccess != null) {
                    // Handlers fire only for stored-procedure results, and on every result loaded,
                    // not just the first.
                    if (this.resultSet is ISPResultSet) {
                        OnFirstRowAccess(this.resultSet, new EventArgs());
                    }
                }
            }
        }

        private IDataTypeExtension dataTypeExtension;
        internal void SetTypeExtension(IDataTypeExtension extension) {
            this.dataTypeExtension = extension;
        }

        #region IDataRecord Members

        /// <summary>
        /// Gets the value of the specified column as a Boolean.
        /// </summary>
        /// <param name="i">Specified i.</param>
        /// <returns>Boolean value.</returns>
        public override bool GetBoolean(int i) {
            bool value1 = this.GetFieldValue<bool>(i, TypeBoolean);
            return value1;
        }

        /// <summary>
        /// Gets the value of the specified column as a byte.
        /// </summary>
        /// <param name="i">specified i.</param>
        /// <returns>Byte.</returns>
        public override byte GetByte(int i) {
            byte value1 = this.GetFieldValue<byte>(i, TypeByte);
            return value1;
        }

        /// <summary>
        /// Gets the value of the specified column as a char.
        /// </summary>
        /// <param name="i">specified i.</param>
        /// <returns>Char.</returns>
        public override char GetChar(int i) {
            // The char getter reads the string value and returns its first character.
            char value1 = this.GetFieldValue<string>(i, TypeString)[0];
            return value1;
        }

        /// <summary>
        /// Reads a stream of bytes from the specified column offset into the buffer as an array,
        /// starting at the given buffer offset.
        /// </summary>
        /// <param name="i">Integer type variable i.</param>
        /// <param name="dataIndex">Long type variable dataOffset.</param>
        /// <param name="buffer">Byte type array buffer.</param>
        /// <param name="bufferIndex">Integer variable bufferOffset.</param>
        /// <param name="length">Integer variable length.</param>
        /// <returns>Long type value.</returns>
        /// <exception cref="System.IndexOutOfRangeException">
        /// bufferOffset
        /// or
        /// bufferOffset
        /// or
        /// dataOffset
        /// </exception>
        public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length) {
            // Do actual get bytes operation.
            var value = (byte[])this.resultSet.GetValue(i, TypeBytes);
            if (value == null) {
                HandleSqlNulls();
            }

            // If the buffer is null then return the length of the underlying byte array.
            if (buffer == null) {
                // A null buffer asks for the total length, following the ADO.NET convention for
                // reading in chunks.
                return value.Length;
            } else {
                // Incorrect offset in the buffer
                if (bufferIndex >= buffer.Length || bufferIndex < 0) {
                    throw new IndexOutOfRangeException("bufferOffset");
                }

                // There is only so much space left in the buffer; for defensive reasons avoid going past the end.
                if (buffer.Length < (bufferIndex + length)) {
                    throw new IndexOutOfRangeException("bufferOffset");
                }

                // An offset of 0 is allowed on an empty value. Then length becomes 0 and nothing
                // is copied.
                if (dataIndex < 0 || (dataIndex >= value.Length && value.Length > 0)) {
                    throw new IndexOutOfRangeException("dataOffset");
                }

                if (value.Length < (dataIndex + length)) {
                    // A request past the end is cut short. For example, a 10-byte value read from
                    // offset 8 with length 5 copies 2.
                    length = (int)(value.Length - dataIndex);
                }

                Buffer.BlockCopy(value, (int)dataIndex, buffer, bufferIndex, length);
                return length;
            }
        }

        /// <summary>
        /// Reads a stream of characters from the specified column into a buffer as 
        /// an array, starting at the given buffer position.
        /// </summary>
        /// <param name="i">Integer type variable i.</param>
        /// <param name="k">Long type variable dataOffset.</param>
        /// <param name="buff">Buffer, i.e. an array of Char type.</param>
        /// <param name="n">Integer type variable bufferOffset.</param>
        /// <param name="m">Integer type variable length.</param>
        /// <returns>Long type value.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override long GetChars(int i, long k, char[] buff, int n, int m) {
            if (buff == null) {
                throw new ArgumentNullException(ErrorFactory.FormatMessage("DataReader buffer is null.", new object[0]));
            }

            // GetString throws on SQL null, so a null column never reaches the empty check below.
            string s = GetString(i);
            if (string.IsNullOrEmpty(s)) {
                return 0;
            }

            int num1 = s.Length;
            // The count is limited by the characters left in the source, the space left in the
            // buffer, and the requested length. For example, "abcdef" from k=2 into a 3-slot
            // buffer at n=0 with m=10 copies 3.
            int num2 = Math.Min(num1 - (int)k, buff.Length - n);
            num2 = Math.Min(num2, m);
            for (int j = 0; j < num2; j++) {
                buff[j + n] = s[j + (int)k];
            }
            return num2;
        }

        /// <summary>
        /// Gets the guid.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Guid.</returns>
        public override Guid GetGuid(int i) {
            // Guids are read as strings and parsed here, not read with the guid type code.
            var columnValue = resultSet.GetValue(i, TypeString);
            if (columnValue == null) {
                HandleSqlNulls();
            }

            if (this.dataTypeExtension != null) {
                var _column = this.resultSet.GetMetadata()[i];
                if (this.dataTypeExtension.CanConvertTo(_column, TypeGuid)) {
                    return (Guid)this.dataTypeExtension.ConvertTo(columnValue, _column, TypeGuid);
                }
            }

            try {
                var valueStr = (string)columnValue;
                return new Guid(valueStr);
            } catch (Exception) {
                // A value that cannot be parsed is reported with the same error as a SQL null, and
                // the return below is never reached.
                HandleSqlNulls();
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Gets the value of the specified column as a short.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Int16.</returns>
        public override short GetInt16(int i) {
            short value = GetFieldValue<short>(i, TypeInt16);
            return value;
        }

        /// <summary>
        /// Gets the 32-bit signed integer value of the specified field.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Int32.</returns>
        public override int GetInt32(int i) {
            int value = GetFieldValue<int>(i, TypeInt32);
            return value;
        }

        /// <summary>
        /// Gets the 64-bit signed integer value of the specified field.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Int64.</returns>
        public override long GetInt64(int i) {
            long value = GetFieldValue<long>(i, TypeInt64);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a single-precision floating point number.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Single.</returns>
        public override float GetFloat(int i) {
            float value = GetFieldValue<float>(i, TypeFloat);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a double-precision floating point number.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Double.</returns>
        public override double GetDouble(int i) {
            double value = GetFieldValue<double>(i, TypeDouble);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a string.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>String.</returns>
        public override string GetString(int i) {
            string value = GetFieldValue<string>(i, TypeString);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a decimal.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>Decimal.</returns>
        public override decimal GetDecimal(int i) {
            decimal value = GetFieldValue<decimal>(i, TypeDecimal);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a DateTime.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>DateTime.</returns>
        public override DateTime GetDateTime(int i) {
            var value = GetFieldValue<DateTime>(i, TypeDateTime);
            return value;
        }

        /// <summary>
        /// Gets the value of the specified column as a numeric value.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>NumericValue.</returns>
        public NumericValue GetCustomValue(int i) {
            var value = GetFieldValue<NumericValue>(i, TypeCustom);
            return value;
        }

        /// <summary>
        /// Gets the time span.
        /// </summary>
        /// <param name="i">The zero based column number.</param>
        /// <returns>TimeSpan.</returns>
        internal TimeSpan GetTimeSpan2(int i) {
            TimeSpan value = GetFieldValue<TimeSpan>(i, TypeTimeSpan);
            return value;
        }
        #endregion
    }
}
