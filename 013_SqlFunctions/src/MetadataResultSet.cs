/*
 * Wraps another result set and passes every row movement, value read and count straight through;
 * only the reported column metadata changes. GetMetadata builds that metadata once and caches it.
 * First it applies per-column overrides: a column definition matched by name can change the key
 * flag, data type, size and scale, while a matching column info can change only the key flag.
 * Then, if a positive maxStringLength was given, it widens wide non-key columns of data type 16 to
 * int.MaxValue. Columns with nothing to change keep their original ColumnInfo objects.
 */
using System;
using System.Linq;

using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class MetadataResultSet : IResultSet
    {
        /// <summary>
        /// Optional overrides: columnInfos can change only a column's key flag, while
        /// columnDefinitions can also change type, size and scale. Either may be null.
        /// </summary>
        private ColumnInfoCollection columnInfos;
        private SqlCollection<SqlColumnDefinition> columnDefinitions;
        /// <summary>
        /// Cached result of GetMetadata. It is null until the first call and reused afterwards, so
        /// later changes in the inner metadata are not seen.
        /// </summary>
        private ColumnInfo[] metadata;
        private IResultSet inner;
        /// <summary>
        /// Zero or less disables the widening pass in GetMetadata.
        /// </summary>
        private int maxStringLength = 0;
        public MetadataResultSet(IResultSet inner, ColumnInfoCollection columnInfos, SqlCollection<SqlColumnDefinition> columnDefinitions, int maxStringLength)
        {
            this.inner = inner;
            this.columnInfos = columnInfos;
            this.columnDefinitions = columnDefinitions;
            this.metadata = null;
            this.maxStringLength = maxStringLength;
        }
        public bool Previous()
        {
            bool result = this.inner.Previous();
            return result;
        }
        public bool Next()
        {
            bool result = this.inner.Next();
            return result;
        }
        public bool Absolute(int row)
        {
            bool result = this.inner.Absolute(row);
            return result;
        }
        public void Close()
        {
            this.inner.Close();
        }

        public ColumnInfo[] GetMetadata()
        {
            if (this.metadata == null)
            {
                // With no overrides at all, the inner array is used as it is.
                if (this.columnInfos != null || this.columnDefinitions != null)
                {
                    ItemList<ColumnInfo> mkW = new ItemList<ColumnInfo>();
                    ColumnInfo[] array = this.inner.GetMetadata();
                    int i = 0;
                    while (i < array.Length)
                    {
                        ColumnInfo columnInfo = array[i];
                        SqlColumnDefinition sqlColumnDefinition = this.FindColumnDefinition(columnInfo.GetColumnName());
                        ColumnInfo columnInfo2 = null;
                        if (this.columnInfos != null)
                        {
                            columnInfo2 = (this.columnInfos.ContainsName(columnInfo.GetColumnName()) ? this.columnInfos.GetByName(columnInfo.GetColumnName()) : null);
                        }
                        // A column is rebuilt only when a definition names it or when the column
                        // info disagrees on the key flag; otherwise the original object is kept.
                        // Example: inner column Id is not a key, the column info says key, and
                        // there is no definition, so Id is rebuilt with the key flag set and
                        // everything else copied.
                        if (sqlColumnDefinition != null || (columnInfo2 != null && columnInfo.GetIsKey() != columnInfo2.GetIsKey()))
                        {
                            // A matching definition decides the key flag even when a column info
                            // also matches.
                            bool flag5 = columnInfo.GetIsKey();
                            if (sqlColumnDefinition != null)
                            {
                                flag5 = sqlColumnDefinition.IsKey;
                            }
                            else
                            {
                                if (columnInfo2 != null)
                                {
                                    flag5 = columnInfo2.GetIsKey();
                                }
                            }
                            // Each property keeps the inner value unless the definition supplies
                            // nonempty text. Text that fails to parse falls back to 255 for size
                            // and 0 for scale.
                            int num = columnInfo.GetDataType();
                            if (sqlColumnDefinition != null && !Utilities.IsNullOrEmpty(sqlColumnDefinition.DataType))
                            {
                                num = SqlMetadataHelper.MapSqlTypeToCode(sqlColumnDefinition.DataType);
                            }
                            int num2 = columnInfo.GetColumnSize();
                            if (sqlColumnDefinition != null && !Utilities.IsNullOrEmpty(sqlColumnDefinition.ColumnSize))
                            {
                                num2 = Utilities.ParseIntOrDefault(sqlColumnDefinition.ColumnSize, 255);
                            }
                            int num3 = columnInfo.GetScale();
                            if (sqlColumnDefinition != null && !Utilities.IsNullOrEmpty(sqlColumnDefinition.Scale))
                            {
                                num3 = Utilities.ParseIntOrDefault(sqlColumnDefinition.Scale, 0);
                            }
                            // Every other property, including precision and the cloned extra info,
                            // is copied from the inner column.
                            mkW.Add(new MetaInfo(columnInfo.GetOrdinal(), columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), num, columnInfo.GetBinaryDataType(), num2, columnInfo.GetPrecision(), num3, columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), flag5, columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), InfoUtilities.CloneExtraInfo(columnInfo)));
                        }
                        else
                        {
                            mkW.Add(columnInfo);
                        }
                        i++;
                    }
                    this.metadata = mkW.ToArray();
                }
                else
                {
                    this.metadata = this.inner.GetMetadata();
                }
                // Runs on the output of the first pass, so a size taken from a definition can also
                // be widened.
                if (this.maxStringLength > 0) {
                    ItemList<ColumnInfo> mkW = new ItemList<ColumnInfo>();
                    ColumnInfo[] array = this.metadata;
                    int i = 0;
                    while (i < array.Length)
                    {
                        ColumnInfo columnInfo = array[i];
                        // Only non-key columns of data type 16 whose size exceeds the limit
                        // change, and only their size changes. With maxStringLength 4000, a size
                        // of 8000 becomes int.MaxValue, while a size of 4000 or a key column stays
                        // as it is.
                        if (columnInfo.GetDataType() == 16 && !columnInfo.GetIsKey() && columnInfo.GetColumnSize() > this.maxStringLength)
                        {
                            mkW.Add(new MetaInfo(columnInfo.GetOrdinal(), columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), int.MaxValue, columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), InfoUtilities.CloneExtraInfo(columnInfo)));
                        }
                        else
                        {
                            mkW.Add(columnInfo);
                        }
                        i++;
                    }
                    this.metadata = mkW.ToArray();
                    
                }
            }
            return this.metadata;
        }
        public object GetValue(int column)
        {
            object value = this.inner.GetValue(column);
            return value;
        }
        public object GetValue(int column, int dataType)
        {
            object value = this.inner.GetValue(column, dataType);
            return value;
        }

        public int GetColumnCount()
        {
            int columnCount = this.inner.GetColumnCount();
            return columnCount;
        }

        public int GetRowsAffected()
        {
            int rowsAffected = this.inner.GetRowsAffected();
            return rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            this.inner.AddNextPageWatcher(watcher);
        }
        /// <summary>
        /// Returns the first definition whose ColumnName equals the given name ignoring case.
        /// Returns null when none matches or there are no definitions.
        /// </summary>
        private SqlColumnDefinition FindColumnDefinition(string columnName)
        {
            if (this.columnDefinitions != null)
            {
                SqlCollectionEnum<SqlColumnDefinition> enumerator = this.columnDefinitions.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SqlColumnDefinition current = enumerator.Current;
                        if (Utilities.EqualsIgnoreCase(columnName, current.ColumnName))
                        {
                            SqlColumnDefinition result = current;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            SqlColumnDefinition result2 = null;
            return result2;
        }
    }
}
