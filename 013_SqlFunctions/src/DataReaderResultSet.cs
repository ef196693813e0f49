/*
 * Presents one result of a forward-only data reader as a row cursor, reading and converting values
 * column by column. FetchValue reads the field, through the data access wrapper when one is given,
 * and handles nulls, marker strings and column-type conversion. ReadValue then wraps dates and
 * converts the value to the type the caller asked for. GetMetadata builds column metadata once,
 * either through the wrapper or with BuildMetaInfos from the reader's schema table, and caches it
 * for later calls. The connection's ignoretypeerrors property decides which requested types turn a
 * conversion failure into a logged null.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class DataReaderResultSet : IResultSet
    {
        private DataAccessBase3 dataAccess;
        /// <summary>
        /// This is the connection's own converter when the connection is a
        /// ConnectionPropertyWrapper, and ValueConverter.Default otherwise; it is used for type 16
        /// formatting and for column-type conversion.
        /// </summary>
        private ValueConverter converter;
        private System.Data.IDataReader reader = null;
        private int rowsAffected = -1;
        private int rowIndex = -1;
        /// <summary>
        /// When false, FetchValue returns the read value without column-type conversion, after it
        /// has handled nulls and the marker strings.
        /// </summary>
        private bool convertValues = true;
        private ColumnInfo[] metadata = null;
        /// <summary>
        /// Null means no conversion errors are ignored, an empty array means every type is ignored,
        /// and otherwise the array lists the type codes whose errors are ignored.
        /// </summary>
        private int[] ignoredTypes = null;
        private SqlStatement statement = null;
        private DbCommand command = null;

        public DataReaderResultSet(System.Data.Common.DbCommand command, IDataReader dataReader, int affectedRows, DataAccessBase3 wrapper) : this(command, dataReader, null, affectedRows, wrapper)
        {
        }

        public DataReaderResultSet(System.Data.Common.DbCommand command, System.Data.IDataReader dataReader, EvdeFen.Sql.SqlStatement sqlStatement, int affectedRows, DataAccessBase3 wrapper)
        {
            reader = dataReader;
            rowsAffected = affectedRows;
            rowIndex = -1;
            dataAccess = wrapper;
            ignoredTypes = null;
            statement = sqlStatement;
            metadata = null;
            this.command = command;
            if (dataAccess != null)
            {
                if (dataAccess.DataConnection is ConnectionPropertyWrapper)
                {
                    converter = (dataAccess.DataConnection as ConnectionPropertyWrapper).GetDataConfig();
                }
                else
                {
                    converter = ValueConverter.Default;
                }

                string str = dataAccess.DataConnection.GetConnectionProperty("ignoretypeerrors");
                if (!Utilities.IsNullOrEmpty(str))
                {
                    // The property is a comma list of type names mapped to codes, so a two-name
                    // list becomes a two-element array. A '*' entry anywhere replaces the array
                    // with an empty one, meaning all types, and ends the constructor early;
                    // converter is already set at that point.
                    var arrayOfString = Utilities.SplitChar(str, ',');
                    ignoredTypes = new int[arrayOfString.Length];
                    int i = 0;
                    while (i < arrayOfString.Length)
                    {
                        var text = arrayOfString[i];
                        if ("*".Equals(text))
                        {
                            ignoredTypes = new int[0];
                            return;
                        }

                        ignoredTypes[i] = SqlMetadataHelper.MapSqlTypeToCode(text);
                        i++;
                    }
                }
            }
            else
            {
                converter = ValueConverter.Default;
            }
        }

        public void SetConvertValues(bool a)
        {
            convertValues = a;
        }

        public bool Previous()
        {
            // Readers here are forward-only, so moving back is reported as unsupported and false
            // is returned.
            ErrorFactory.O("RealDbSingleResultSet", "Moving previous is not supported by current cursor.", new object[0]);
            bool result = false;
            return result;
        }

        public bool Next()
        {
            bool flag;
            try
            {
                // rowIndex counts the rows read, starting at -1 before the first row, and only
                // advances when Read finds a row.
                bool flag2 = reader.Read();
                if (flag2)
                {
                    rowIndex++;
                }

                flag = flag2;
            }
            catch (Exception ex)
            {
                throw new DetailedException("RealDbSingleResultSet", ExceptionFormatter.L(ex), ex);
            }

            return flag;
        }

        public bool Absolute(int position)
        {
            // Always throws, because a data reader cannot jump to a given row.
            throw new DetailedException("RealDbSingleResultSet",
                ErrorFactory.Q("Moving absolute is not supported by current cursor.", new object[0]));
        }

        /// <summary>
        /// The reader field is cleared in a finally block, so it is dropped even if closing throws.
        /// Errors from disposing the command are ignored and that field is cleared the same way.
        /// When the command is null, as for wrappers built by CommandResultSet, only the reader is
        /// closed.
        /// </summary>
        public void Close()
        {
            try
            {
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
                if (command != null)
                {
                    command.Dispose();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                command = null;
            }
        }

        public ColumnInfo[] GetMetadata()
        {
            // Metadata is built on the first call and cached, so later calls return the same
            // array; the wrapper's ReadMetaInfos is used when a wrapper exists, and BuildMetaInfos
            // is used without one.
            if (metadata == null)
            {
                ItemList<MetaInfo> infos;
                if (dataAccess == null)
                {
                    infos = DataReaderResultSet.BuildMetaInfos(reader, statement);
                }
                else
                {
                    infos = dataAccess.ReadMetaInfos(reader, statement);
                }

                metadata = infos.ToArrayOf(typeof(MetaInfo));
            }

            return metadata;
        }

        public object GetValue(int column)
        {
            object value = this.GetRawValue(column);
            return value;
        }

        public object GetValue(int column, int type)
        {
            object value = this.GetTypedValue(column, type);
            return value;
        }

        public int GetColumnCount()
        {
            int len = 0;
            try
            {
                // Any failure while building metadata is swallowed and reported as zero columns.
                len = GetMetadata().Length;
            }
            catch (Exception)
            {
            }

            return len;
        }

        public int GetRowsAffected()
        {
            int affected = this.rowsAffected;
            return affected;
        }

        public void AddNextPageWatcher(INextPageWatcher a)
        {
        }

        private object GetRawValue(int column)
        {
            // Passing -99 makes ReadValue return the fetched value without conversion; dates are
            // still wrapped.
            return this.ReadValue(column, -99, 0);
        }

        private object GetTypedValue(int column, int type)
        {
            int scale = 0;
            ColumnInfo[] columns = GetMetadata();
            if (column > -1 && columns != null && column < columns.Length)
            {
                // Only these requested type codes take the column's scale; for other types, or for
                // a column index outside the metadata, the scale stays 0.
                if (type == 7 || type == 8 || type == 15)
                {
                    scale = columns[column].GetScale();
                }
            }

            return this.ReadValue(column, type, scale);
        }

        private object ReadValue(int column, int type, int scale)
        {
            object obj = this.FetchValue(column, type);
            // DateTime values are wrapped in FlexibleDateTime and tagged from the column's data
            // type: 17 sets tag 2, 5 sets tag 1, and other types set no tag here. This calls
            // GetMetadata, so it also loads the metadata that FetchValue uses on later reads.
            if (obj is DateTime)
            {
                var dateTime = new FlexibleDateTime((DateTime)obj);
                var columnInfo = GetMetadata()[column];
                if (columnInfo.GetDataType() == 17)
                {
                    dateTime.SetTag(2);
                }
                else if (columnInfo.GetDataType() == 5)
                {
                    dateTime.SetTag(1);
                }

                obj = dateTime;
            }
            else if (obj is DateTimeOffset)
            {
                // The offset is dropped by converting to UTC before wrapping, and no tag is set.
                obj = new FlexibleDateTime((obj as DateTimeOffset?).Value.UtcDateTime);
            }

            object obj2;
            try
            {
                // Type 16 is formatted with the connection's converter. Types 1, -99 and 1002, and
                // any Guid, are returned as they are. Every other type is formatted and then
                // converted with ValueConverter.Default; for example, a value requested as type 7
                // on a column of scale 2 becomes text and is then converted with scale 2.
                if (type == 16)
                {
                    obj2 = converter.FormatValue(obj);
                }
                else if (type == 1)
                {
                    obj2 = obj;
                }
                else if (type == -99)
                {
                    obj2 = obj;
                }
                else if (obj is Guid)
                {
                    obj2 = obj;
                }
                else if (type == 1002)
                {
                    obj2 = obj;
                }
                else
                {
                    var text = ValueConverter.Default.FormatValue(obj);
                    obj2 = ValueConverter.Default.ConvertValue(text, type, scale);
                }
            }
            catch (Exception ex)
            {
                // A failed conversion becomes null only if the requested type is ignored, and it
                // is logged at level 0 with the formatted exception when the connection has a
                // logger. ignoredTypes is only filled when a wrapper was given, so dataAccess is
                // non-null whenever this branch runs; otherwise the original exception is rethrown
                // unchanged.
                if (IsIgnoredType(type))
                {
                    if (dataAccess.DataConnection != null)
                    {
                        var logger = dataAccess.DataConnection.GetLogger();
                        if (logger != null)
                        {
                            logger.Log(0, "", ExceptionFormatter.L(ex));
                        }
                    }

                    obj2 = null;
                }
                else
                {
                    throw;
                }
            }

            return obj2;
        }

        private object FetchValue(int column, int type)
        {
            object text;
            try
            {
                if (dataAccess == null)
                {
                    // Without a wrapper the reader's own GetValue is used, and the requested type
                    // is not consulted.
                    text = reader.GetValue(column);
                }
                else
                {
                    text = dataAccess.ReadFieldValue(reader, column, type);
                }

                // Database nulls become null, so callers never receive DBNull.
                if (text == (object)DBNull.Value)
                {
                    return null;
                }

                string text2 = text is String ? (text as String) : null;
                // These marker strings stand for booleans and become false and true before any
                // conversion, even when convertValues is false.
                if (text2 != null && text2 == "__0_false__")
                {
                    return false;
                }

                if (text2 != null && text2 == "__1_true__")
                {
                    return true;
                }

                if (!convertValues)
                {
                    return text;
                }

                // The metadata field is read directly rather than through GetMetadata, so
                // column-type conversion only happens after an earlier call has loaded metadata,
                // such as GetMetadata, GetColumnCount, a typed read or a date read.
                if (text != null && metadata != null)
                {
                    ColumnInfo columnInfo = metadata[column];
                    // For columns of data type 3, a string becomes true only for "true", "1" or
                    // the true marker, so "True" or "yes" become false; values that are not
                    // strings go through Convert.ToBoolean.
                    if (columnInfo.GetDataType() == 3)
                    {
                        if (text2 != null)
                        {
                            if (text2 == "true" || text2 == "1" || text2 == "__1_true__")
                            {
                                text = true;
                            }
                            else
                            {
                                text = false;
                            }
                        }
                        else
                        {
                            text = Convert.ToBoolean(text);
                        }
                    }
                    else if (text is String && type != 16)
                    {
                        // Other strings are converted to the column's data type and scale with the
                        // connection's converter, unless the caller asked for type 16, in which
                        // case the string is kept.
                        return converter.ConvertValue(text as string, columnInfo.GetDataType(), columnInfo.GetScale());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or conversion failure is wrapped in DetailedException, with the
                // original exception kept as the inner exception.
                throw new DetailedException("RealDbSingleResultSet", ExceptionFormatter.L(ex), ex);
            }

            return text;
        }

        /// <summary>
        /// Scans ignoredTypes in order and stops at the first match, so a duplicate entry changes
        /// nothing.
        /// </summary>
        private bool IsIgnoredType(int c)
        {
            bool result;
            if (ignoredTypes == null)
            {
                result = false;
            }
            else if (ignoredTypes.Length == 0)
            {
                result = true;
            }
            else
            {
                int[] w = ignoredTypes;
                int i = 0;
                while (i < w.Length)
                {
                    var num = w[i];
                    if (num == c)
                    {
                        result = true;
                        return result;
                    }

                    i++;
                }

                result = false;
            }

            return result;
        }
        
        /// <summary>
        /// Used when no wrapper is available; it builds one MetaInfo per field, in field order,
        /// from the reader's schema table.
        /// </summary>
        private static ItemList<MetaInfo> BuildMetaInfos(IDataReader a, SqlStatement b)
        {
            DataTable schemaTable = a.GetSchemaTable();
            int fieldCount = a.FieldCount;
            ItemList<MetaInfo> infos = new ItemList<MetaInfo>();
            for (int i = 0; i < fieldCount; i++)
            {
                Int32 ordinal = i;
                DataRow dataRow = schemaTable.Rows[ordinal];
                Type type = (Type)dataRow["DataType"];
                string catalogName = null;
                // Reading a schema column that the provider does not return throws, so optional
                // columns are either tried inside a try block or checked first with
                // Columns.IndexOf. DataType, BaseSchemaName and ColumnName are read without such a
                // check.
                try
                {
                    catalogName = dataRow["BaseCatalogName"] as string;
                }
                catch (Exception)
                {
                }

                string schemaName = dataRow["BaseSchemaName"] as string;
                string tableName = null;
                // The table name comes from the statement's resolved table only when the statement
                // lists exactly as many columns as the reader has fields, so that the indexes line
                // up. Otherwise, or when no table is resolved, BaseTableName is tried and then
                // TableName.
                if (b != null && b.GetColumns() != null && b.GetColumns().Size() == fieldCount)
                {
                    var sqlTable = DataAccessBase3.GetResolvedTable(b, i);
                    if (sqlTable != null)
                    {
                        tableName = sqlTable.GetName();
                    }
                }

                if (tableName == null)
                {
                    try
                    {
                        tableName = dataRow["BaseTableName"] as string;
                    }
                    catch
                    {
                        try
                        {
                            tableName = dataRow["TableName"] as string;
                        }
                        catch
                        {
                        }
                    }
                }

                string columnName = dataRow["ColumnName"] as string;
                bool flag = false;
                if (schemaTable.Columns.IndexOf("IsKey") > -1)
                {
                    // IsKey defaults to false and also sets the default for IsNullable below, so a
                    // key column with no IsNullable entry is reported as not nullable.
                    flag = DataAccessBase3.ToBoolOrDefault(dataRow["IsKey"], false);
                }

                // The type code and name come from the field's .NET type by way of DbType. For an
                // ExtendedDataReader, the provider type names tinyint, integer, bigint, double and
                // decimal override both, compared without regard to case.
                int num = (int)DataHelper.ToDbType(type);
                string text = DataHelper.DbTypeToName((DbType)num);
                if (a is ExtendedDataReader)
                {
                    var extendedReader = (ExtendedDataReader)a;
                    string dataTypeName = extendedReader.GetDataTypeName(ordinal);
                    if (Utilities.EqualsIgnoreCase("tinyint", dataTypeName))
                    {
                        text = dataTypeName;
                        num = 2;
                    }
                    else if (Utilities.EqualsIgnoreCase("integer", dataTypeName))
                    {
                        text = dataTypeName;
                        num = 11;
                    }
                    else if (Utilities.EqualsIgnoreCase("bigint", dataTypeName))
                    {
                        text = dataTypeName;
                        num = 12;
                    }
                    else if (Utilities.EqualsIgnoreCase("double", dataTypeName))
                    {
                        text = dataTypeName;
                        num = 8;
                    }
                    else if (Utilities.EqualsIgnoreCase("decimal", dataTypeName))
                    {
                        text = dataTypeName;
                        num = 7;
                    }
                }

                // Holds the pair SystemDataType and the type name, passed to MetaInfo along with
                // the other properties.
                var aa = new ItemList<String>();
                aa.Add("SystemDataType");
                aa.Add(text);
                // Ordinal falls back to the field index, and ColumnSize, NumericPrecision and
                // NumericScale fall back to 0, when the schema lacks them; the same defaults are
                // handed to the conversion helpers. The table and column names are each passed
                // twice.
                infos.Add(new MetaInfo(schemaTable.Columns.IndexOf("Ordinal") > -1
                        ? DataAccessBase3.ToIntOrDefault(dataRow["Ordinal"], ordinal)
                        : ordinal,
                    catalogName,
                    schemaName,
                    tableName,
                    tableName,
                    columnName,
                    columnName,
                    num,
                    0,
                    schemaTable.Columns.IndexOf("ColumnSize") > -1
                        ? DataAccessBase3.ToIntOrDefault(dataRow["ColumnSize"], 0)
                        : 0,
                    schemaTable.Columns.IndexOf("NumericPrecision") > -1
                        ? DataAccessBase3.ToIntOrDefault(dataRow["NumericPrecision"], 0)
                        : 0,
                    schemaTable.Columns.IndexOf("NumericScale") > -1
                        ? DataAccessBase3.ToIntOrDefault(dataRow["NumericScale"], 0)
                        : 0,
                    false,
                    false,
                    false,
                    schemaTable.Columns.IndexOf("IsNullable") > -1 ? DataAccessBase3.ToBoolOrDefault(dataRow["IsNullable"], !flag) : !flag,
                    schemaTable.Columns.IndexOf("IsReadOnly") > -1 ? DataAccessBase3.ToBoolOrDefault(dataRow["IsReadOnly"], false) : false,
                    flag,
                    schemaTable.Columns.IndexOf("IsAutoIncrement") > -1
                        ? DataAccessBase3.ToBoolOrDefault(dataRow["IsAutoIncrement"], false)
                        : false,
                    null,
                    null,
                    aa));
            }

            return infos;
        }
    }
}
