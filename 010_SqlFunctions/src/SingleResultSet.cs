/*
 * Presents one ADO.NET data reader as a forward-only IResultSet whose values are converted to the
 * library's type codes. The constructor picks a value converter and a list of ignored type errors
 * from the owning data access object's connection. GetMetadata builds column info once and caches
 * it, either through the owner or directly from the reader's schema table. GetValue runs through
 * ConvertColumnValue, which calls ReadColumnValue to fetch and normalise the raw value, wraps
 * dates and times, and converts to the requested code, returning null for conversion errors whose
 * code is ignored. Close releases the reader and command, after which Next returns false.
 */
namespace SqlFunctions {
	using System;
	using System.Data;
	using System.Data.Common;

	using EvdeFen.Sql;
	using SqlFunctions;

	internal class SingleResultSet : IResultSet {
        private DataAccessBase2 dataAccess;
        /// <summary>
        /// Null when constructed without a reader and again after Close; Next, GetMetadata and
        /// Close all test it before use.
        /// </summary>
        private IDataReader reader = null;
        private DataValueConverter converter;
        /// <summary>
        /// Null means no conversion error is ignored, an empty array means every one is ignored
        /// (the "*" setting), and otherwise it lists the type codes whose conversion errors are
        /// swallowed.
        /// </summary>
        private int[] ignoredTypeErrors;
        private int rowsAffected = (-1);
        /// <summary>
        /// Starts at -1 and is incremented only when Read returns a row, so after the first
        /// successful Next it is 0.
        /// </summary>
        private int rowIndex = (-1);
        private SqlStatement statement;
        /// <summary>
        /// When false, ReadColumnValue returns provider values after DBNull and boolean-marker
        /// handling, skipping column-type conversion.
        /// </summary>
        private bool convertValues = true;
        private System.Data.Common.DbCommand command;
        /// <summary>
        /// Filled by the first GetMetadata call; ReadColumnValue reads this field directly and
        /// converts by column type only once it is set.
        /// </summary>
        private ColumnInfo[] metadata = null;

		public SingleResultSet(DbCommand dbCommand, IDataReader dataReader, int affected, DataAccessBase2 owner)
            : this(dbCommand, dataReader, null, affected, owner)
        { }
		public SingleResultSet(DbCommand dbCommand, IDataReader dataReader, SqlStatement sqlStatement, int affected, DataAccessBase2 owner)
        {
            reader = dataReader;
            rowsAffected = affected;
            this.rowIndex = (-1);
            dataAccess = owner;
            ignoredTypeErrors = null;
            statement = sqlStatement;
            metadata = null;
            command = dbCommand;

            // Without an owner there is no connection to read settings from, so the shared
            // converter is used and no type errors are ignored.
            if (dataAccess != null) {
                // A ConnectionWrapper supplies its own result type map; any other connection falls
                // back to the shared DataValueConverter.Instance.
                if (dataAccess.dataConnection is ConnectionWrapper) {
                    converter = ((SqlFunctions.ConnectionWrapper) dataAccess.dataConnection).GetResultTypeMap();
                }
                else {
                    converter = DataValueConverter.Instance;
                }
                // The property is read as a comma-separated list of type names, or "*".
                string ignoreSetting = dataAccess.dataConnection.GetConnectionProperty("ignoretypeerrors");
                if (!StringUtil.IsNullOrEmpty(ignoreSetting)) {
                    string[] parts = StringUtil.Split(ignoreSetting, ',');
                    ignoredTypeErrors = new int[parts.Length];
                    for (int index = 0; index < parts.Length; index++) {
                        string part = parts[index];
                        // A "*" anywhere discards the codes collected so far and leaves an empty
                        // array, which IsIgnoredTypeError treats as matching every code; for
                        // "a,*,b" the loop stops at the second part with an empty array.
                        if (part.Equals("*")) {
                            ignoredTypeErrors = new int[0];
                            break;
                        }
                        else {
                            // Each name maps through SqlSchemaHelper.GetDataTypeCode into the same
                            // position, so a setting of two names gives a two-element array.
                            ignoredTypeErrors[index] = SqlSchemaHelper.GetDataTypeCode(part);
                        }
                    }
                }
            }
            else {
                converter = DataValueConverter.Instance;
            }
        }
		public void SetConvertValues(bool value)
        {
            convertValues = value;
        }
		/// <summary>
		/// An IDataReader is forward-only, so this logs a warning and reports no row rather than
		/// throwing, unlike Absolute.
		/// </summary>
		public bool Previous()
        {
            ErrorFactory.Warn("RealDbSingleResultSet", "Moving previous is not supported by current cursor.", new object[0]);
            bool result = false;
            return result;
        }
		public bool Next()
        {
            try
            {
                // A null reader, whether never supplied or released by Close, gives false without
                // touching the provider.
                bool hasRow = reader != null && reader.Read();
                bool result = hasRow;
                if (hasRow)
                {
                    rowIndex++;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Provider failures are rethrown as LogException with a formatted message, keeping
                // the original as the inner exception.
                throw new LogException("RealDbSingleResultSet", ExceptionFormatter.Format(ex), ex);
            }
        }
		public bool Absolute(int row)
        {
            // Always throws, because the reader cannot seek; callers must move with Next.
            throw new LogException("RealDbSingleResultSet", ErrorFactory.Format("Moving absolute is not supported by current cursor.", new object[0]));
        }
		public void Close()
        {
            try
            {
                // If reader.Close throws, the finally block still nulls the field, but the
                // exception leaves Close before the command is disposed.
                if (reader != null)
                {
                    reader.Close();
                }
            }
            finally
            {
                reader = null;
            }
            try
            {
                // Disposal errors are swallowed and the field is cleared regardless, so a second
                // Close call does nothing.
                if (command != null)
                {
                    command.Dispose();
                }
            }
            catch (Exception)
            {
            }
            command = null;
        }
		public ColumnInfo[] GetMetadata()
        {
            // Built once and cached, so later calls, including calls after Close, return the same
            // array.
            if (metadata == null)
            {
                RecordList<MetaInfo> infos = null;
                if (reader == null)
                {
                    // Without a reader the metadata is an empty array, and GetColumnCount then
                    // reports 0.
                    infos = new RecordList<MetaInfo>();
                }
                else
                {
                    // With an owner, its BuildMetaInfos decides the column info; without one,
                    // ReadMetaInfos derives it from the reader's schema table.
                    if (dataAccess == null)
                    {
                        infos = ReadMetaInfos(reader, statement);
                    }
                    else
                    {
                        infos = dataAccess.BuildMetaInfos(reader, statement);
                    }
                }
                metadata = infos.ToTypedArray(typeof(MetaInfo));
            }
            ColumnInfo[] result = metadata;
            return result;
        }
		public object GetValue(int columnIndex)
        {
            object result = GetRawValue(columnIndex);
            return result;
        }
		public object GetValue(int columnIndex, int dataType)
        {
            object result = GetTypedValue(columnIndex, dataType);
            return result;
        }
		public int GetColumnCount()
        {
            int count = 0;
            try
            {
                // Any failure while building metadata is swallowed and reported as 0 columns,
                // whereas GetMetadata lets it propagate.
                count = GetMetadata().Length;
            }
            catch (Exception)
            {
            }
            int result = count;
            return result;
        }
		public int GetRowsAffected()
        {
            int result = rowsAffected;
            return result;
        }
		public void AddNextPageWatcher(INextPageWatcher watcher)
        {}
		private object GetRawValue(int columnIndex)
        {
            // -99 makes ConvertColumnValue return the read value without converting it to a
            // requested code, so scale 0 is not used; ReadColumnValue may still convert strings by
            // column type.
            object result = ConvertColumnValue(columnIndex, (-99), 0);
            return result;
        }
		private object GetTypedValue(int columnIndex, int dataType)
        {
            int scale = 0;
            // Calling GetMetadata here also fills the cached metadata that ReadColumnValue needs
            // for column-type conversion.
            ColumnInfo[] columns = GetMetadata();
            // Scale is looked up only for a valid column index and codes 7, 8 and 15; otherwise 0
            // is passed. For example, a column with metadata scale 4 gets scale 4 when requested
            // as code 7, but 0 when requested as code 11.
            if (columnIndex > (-1) && columns != null && columnIndex < columns.Length)
            {
                switch (dataType)
                {
                    case 7:
                    case 8:
                    case 15:
                        scale = columns[columnIndex].GetScale();
                        break;
                    default:
                        break;
                }
            }
            object result = ConvertColumnValue(columnIndex, dataType, scale);
            return result;
        }
		private object ConvertColumnValue(int columnIndex, int dataType, int scale)
        {
            // Read failures arrive here as LogException from ReadColumnValue and are not subject
            // to the ignored-type-errors check below, which covers only conversion.
            object value = ReadColumnValue(columnIndex, dataType);
            // A DateTime becomes a FlexibleDateTime tagged 2 for column code 17 and 1 for column
            // code 5, and is left untagged otherwise. The tag follows the column's metadata, not
            // the requested code.
            if (value is DateTime)
            {
                FlexibleDateTime dateTime = new FlexibleDateTime((DateTime)value);
                ColumnInfo column = GetMetadata()[columnIndex];
                if (column.GetDataType() == 17)
                {
                    dateTime.SetTag(2);
                }
                else if (column.GetDataType() == 5)
                {
                    dateTime.SetTag(1);
                }
                value = dateTime;
            }
            else if (value is TimeSpan)
            {
                // A TimeSpan becomes a FlexibleDateTime built from its ticks and is always tagged
                // 2.
                FlexibleDateTime dateTime = new FlexibleDateTime(((TimeSpan)value).Ticks, false, false);
                dateTime.SetTag(2);
                value = dateTime;
            }
            // A DateTimeOffset is reduced to its UTC DateTime, so the offset itself is not kept.
            if (value is DateTimeOffset)
            {
                value = new FlexibleDateTime(((DateTimeOffset)value).UtcDateTime);
            }
            object result;
            try
            {
                // Code 16 gets the connection converter's formatted form of the value.
                if (dataType == 16)
                {
                    result = converter.FormatValue(value);
                }
                else if (dataType == 1 || dataType == 1 || dataType == 1)
                {
                    result = value;
                }
                else if (dataType == (-99))
                {
                    // As with code 1 above, the -99 raw request returns the value as read, after
                    // the date and time wrapping.
                    result = value;
                }
                else if ((dataType == 17 || dataType == 5 || dataType == 6) && value is FlexibleDateTime)
                {
                    result = value;
                }
                else if (value is System.Guid)
                {
                    result = value;
                }
                else if (dataType == 1002)
                {
                    result = value;
                }
                else
                {
                    // All other cases are formatted to text with the shared
                    // DataValueConverter.Instance, not the connection's converter. The text is
                    // then parsed back into the requested code using the scale from GetTypedValue.
                    string text = DataValueConverter.Instance.FormatValue(value);
                    result = DataValueConverter.Instance.ConvertString(text, dataType, scale);
                }
            }
            catch (Exception ex)
            {
                // A conversion error is swallowed only when its requested code is ignored, in
                // which case it is logged and null returned; otherwise the original exception is
                // rethrown with its stack. IsIgnoredTypeError can be true only when
                // ignoredTypeErrors was set, which happens only with an owner, so dataAccess is
                // not null here.
                if (IsIgnoredTypeError(dataType))
                {
                    if (dataAccess.dataConnection != null)
                    {
                        EvdeFen.Sql.ILogger logger = dataAccess.dataConnection.GetLogger();
                        if (logger != null)
                        {
                            logger.Log(0, "", ExceptionFormatter.Format(ex));
                        }
                    }
                    result = null;
                }
                else
                {
                    throw;
                }
            }
            return result;
        }
		private object ReadColumnValue(int columnIndex, int dataType)
        {
            object value = null;
            try
            {
                if (dataAccess == null)
                {
                    // Without an owner the provider value is taken directly; with one, reading is
                    // delegated to its ReadValue along with the requested code.
                    value = reader.GetValue(columnIndex);
                }
                else
                {
                    value = dataAccess.ReadValue(reader, columnIndex, dataType);
                }
                // DBNull becomes null before any conversion, so callers see null instead of
                // DBNull.Value.
                if (value == System.DBNull.Value)
                {
                    return null;
                }
                string text = value is string ? (string)value : null;
                // The marker strings "__0_false__" and "__1_true__" become booleans even when
                // convertValues is off.
                if (text != null && text.Equals("__0_false__"))
                {
                    object result = false;
                    return result;
                }
                if (text != null && text.Equals("__1_true__"))
                {
                    object result = true;
                    return result;
                }
                if (!convertValues)
                {
                    object result = value;
                    return result;
                }
                // Column-type conversion needs the cached metadata; before GetMetadata has run, a
                // non-null value is returned unchanged.
                if (value != null && metadata != null)
                {
                    ColumnInfo column = metadata[columnIndex];
                    // For a column of code 3, only the strings "true", "1" and "__1_true__" give
                    // true, so "TRUE" or "yes" give false; non-string values go through
                    // Convert.ToBoolean.
                    if (column.GetDataType() == 3)
                    {
                        if (text != null)
                        {
                            if (text == "true" || text == "1" || text == "__1_true__")
                            {
                                value = true;
                            }
                            else
                            {
                                value = false;
                            }
                        }
                        else
                        {
                            value = System.Convert.ToBoolean(value);
                        }
                    }
                    else if (value is string && dataType != 16)
                    {
                        object converted = converter.ConvertString(value as string, column.GetDataType(), column.GetScale());
                        return converted;
                    }
                }
                object finalValue = value;
                return finalValue;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the converter, surfaces as LogException.
                throw new LogException("RealDbSingleResultSet", ExceptionFormatter.Format(ex), ex);
            }
        }

        /// <summary>
        /// Returns false when no setting was read and true for the "*" case; otherwise it returns
        /// true only if dataType is listed. For the list {7, 8}, code 8 is ignored and code 5 is
        /// not.
        /// </summary>
        private bool IsIgnoredTypeError(int dataType)
        {
            if (ignoredTypeErrors == null)
            {
                bool result = false;
                return result;
            }
            else if (ignoredTypeErrors.Length == 0)
            {
                bool result = true;
                return result;
            }
            else
            {
                int[] types = ignoredTypeErrors;
                for (int i = 0; i < types.Length; i++)
                {
                    int type = types[i];
                    if (type == dataType)
                    {
                        bool result = true;
                        return result;
                    }
                }
                bool notFound = false;
                return notFound;
            }
        }
		/// <summary>
		/// Used when there is no owner: builds one MetaInfo per reader field from the schema table
		/// row at the same position.
		/// </summary>
		private static RecordList<MetaInfo> ReadMetaInfos(IDataReader dataReader, SqlStatement sqlStatement)
        {
            DataTable schemaTable = dataReader.GetSchemaTable();
            int fieldCount = dataReader.FieldCount;
            RecordList<MetaInfo> infos = new RecordList<MetaInfo>();
            for (int i = 0; i < fieldCount; i++)
            {
                int ordinal = i;
                DataRow row = schemaTable.Rows[ordinal];
                Type fieldType = (Type)row["DataType"];
                string catalogName = null;
                // DataRow throws for a column the schema table lacks, so a provider without
                // BaseCatalogName simply yields a null catalog.
                try
                {
                    catalogName = (row["BaseCatalogName"] as string);
                }
                catch (Exception)
                {
                }
                string schemaName = (row["BaseSchemaName"] as string);
                string tableName = null;
                // The table name comes from the parsed statement only when its column count equals
                // the field count, so that positions line up; otherwise BaseTableName is tried,
                // then TableName.
                if (sqlStatement != null && sqlStatement.GetColumns() != null && sqlStatement.GetColumns().Size() == fieldCount)
                {
                    SqlTable table = DataAccessBase2.GetTableForColumn(sqlStatement, i);
                    if (table != null)
                    {
                        tableName = table.GetName();
                    }
                }
                if (tableName == null)
                {
                    try
                    {
                        tableName = (row["BaseTableName"] as string);
                    }
                    catch
                    {
                        try
                        {
                            tableName = (row["TableName"] as string);
                        }
                        catch
                        {
                        }
                    }
                }
                string columnName = (row["ColumnName"] as string);
                bool isKey = false;
                // Optional schema columns are checked with IndexOf before reading and fall back to
                // defaults, such as 0 for sizes and false for flags.
                if (schemaTable.Columns.IndexOf("IsKey") > (-1))
                {
                    isKey = DataAccessBase2.ToBoolOrDefault(row["IsKey"], false);
                }
                // The type code starts from the .NET field type mapped through ToDbType, and the
                // type name from that mapping.
                int dataType = (int)DataConnectionHelper.ToDbType(fieldType);
                string typeName = DataConnectionHelper.ToTypeName((DbType)dataType);
                // An ExtendedDataReader's own type name overrides both the code and the name for
                // tinyint, integer, bigint, double and decimal, compared case-insensitively.
                ExtendedDataReader extendedReader = dataReader as ExtendedDataReader;
                if (extendedReader != null)
                {
                    string readerTypeName = extendedReader.GetDataTypeName(ordinal);
                    if (StringUtil.EqualsIgnoreCase("tinyint", readerTypeName))
                    {
                        typeName = readerTypeName;
                        dataType = 2;
                    }
                    else if (StringUtil.EqualsIgnoreCase("integer", readerTypeName))
                    {
                        typeName = readerTypeName;
                        dataType = 11;
                    }
                    else if (StringUtil.EqualsIgnoreCase("bigint", readerTypeName))
                    {
                        typeName = readerTypeName;
                        dataType = 12;
                    }
                    else if (StringUtil.EqualsIgnoreCase("double", readerTypeName))
                    {
                        typeName = readerTypeName;
                        dataType = 8;
                    }
                    else if (StringUtil.EqualsIgnoreCase("decimal", readerTypeName))
                    {
                        typeName = readerTypeName;
                        dataType = 7;
                    }
                }
                // Extra info holds a key and value pair: "SystemDataType" followed by the type
                // name chosen above.
                RecordList<string> extraInfo = new RecordList<string>();
                extraInfo.Add("SystemDataType");
                extraInfo.Add(typeName);
                // Ordinal comes from the schema when present, otherwise from the loop position.
                // IsNullable defaults to the opposite of isKey, so a key column without
                // nullability info is reported as non-nullable.
                infos.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > (-1) ? DataAccessBase2.ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, dataType, 0,
                    schemaTable.Columns.IndexOf("ColumnSize") > (-1) ? DataAccessBase2.ToInt32OrDefault(row["ColumnSize"], 0) : 0,
                    schemaTable.Columns.IndexOf("NumericPrecision") > (-1) ? DataAccessBase2.ToInt32OrDefault(row["NumericPrecision"], 0) : 0,
                    schemaTable.Columns.IndexOf("NumericScale") > (-1) ? DataAccessBase2.ToInt32OrDefault(row["NumericScale"], 0) : 0,
                    false, false, false,
                    schemaTable.Columns.IndexOf("IsNullable") > (-1) ? DataAccessBase2.ToBoolOrDefault(row["IsNullable"], !isKey) : (!isKey),
                    schemaTable.Columns.IndexOf("IsReadOnly") > (-1) ? DataAccessBase2.ToBoolOrDefault(row["IsReadOnly"], false) : false, isKey,
                    schemaTable.Columns.IndexOf("IsAutoIncrement") > (-1) ? DataAccessBase2.ToBoolOrDefault(row["IsAutoIncrement"], false) : false,
                    null, null, extraInfo));
            }
            RecordList<MetaInfo> result = infos;
            return result;
        }
	}
}
