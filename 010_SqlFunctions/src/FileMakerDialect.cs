/*
 * Specializes OdbcDialect for a source whose field catalog is the FileMaker_Fields table.
 * GetColumns queries that table and aliases its columns to the names CreateColumnInfo looks up,
 * and DATA_TYPE text goes through the inherited GetTypeCodeFromName. BuildMetaInfos describes
 * query results from the data reader's own field types and takes table names from the reference
 * statement. ReadValue reads type code 1 in 4096-byte chunks and hands other cases to the base
 * class.
 */
using System;
using System.Data;
using System.IO;
using EvdeFen.Sql;
using System.Data.Common;

namespace SqlFunctions
{
    /// <summary>
    /// Does not override BuildSqlText, so SELECT paging uses the OFFSET/FETCH text that OdbcDialect
    /// appends.
    /// </summary>
    internal class FileMakerDialect : OdbcDialect
    {
        public FileMakerDialect(IDataConnection driverConnection)
            : base(driverConnection)
        {
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // ROWID becomes the column ordinal, and ISREADONLY is 1 for Summary or Calculated
            // fields and 0 for any other field class.
            string cmdText = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
            // A null table leaves the query unfiltered, so fields of every table are returned.
            if (table != null)
            {
                // Single quotes are doubled before the name is embedded, so a table named Q'1
                // gives WHERE TableName = 'Q''1'.
                cmdText = cmdText + " WHERE TableName = '" + table.Replace("'", "''") + "'";
            }
            ResultReader reader = this.ExecuteDataReader(cmdText, new QueryParameterCollection());
            return this.GetColumnsFromReader(reader, new RecordList<string>(), catalog, schema, table);
        }

        /// <summary>
        /// Catalog and schema are passed as null, and the extended properties form a flat
        /// name/value list that pairs SystemDataType with the raw DATA_TYPE text and isSearchable
        /// with the literal "true".
        /// </summary>
        protected internal override ColumnInfo CreateColumnInfo(ResultReader reader, RecordList<string> refCols, string catalog, string schema, string table)
        {
            string tableName = reader.o("TABLE_NAME", table);
            string columnName = reader.W("COLUMN_NAME");
            string dataType = reader.W("DATA_TYPE");
            // Uses OdbcDialect's mapping, where the container branch gives code 1.
            int typeCode = this.GetTypeCodeFromName(dataType);
            int size = reader.C("COLUMN_SIZE", 2000);
            RecordList<string> extendedProperties = new RecordList<string>();
            extendedProperties.Add("SystemDataType");
            extendedProperties.Add(dataType);
            extendedProperties.Add("isSearchable");
            extendedProperties.Add("true");
            // Code 3 is the code GetTypeCodeFromName gives in its bit branch, and such columns get
            // size 1 whatever size was read.
            if (typeCode == 3)
            {
                size = 1;
            }
            return new ColumnInfo(reader.G("ROWID"), null, null, tableName, columnName, typeCode, 0, size, SchemaDefinitions.AdjustPrecision(typeCode, size), reader.G("NUM_PREC_RADIX"), false, true, false, StringUtil.su(reader.W("IS_NULLABLE"), false), reader.e("ISREADONLY"), refCols.Contains(columnName), false, null, null, extendedProperties);
        }

        protected internal override RecordList<MetaInfo> BuildMetaInfos(IDataReader reader, SqlStatement refStmt)
        {
            int fieldCount = reader.FieldCount;
            RecordList<MetaInfo> metaInfos = new RecordList<MetaInfo>();
            for (int i = 0; i < fieldCount; i++)
            {
                int ordinal = i;
                string catalogName = null;
                string schemaName = null;
                string tableName = null;
                string baseTableName = null;
                // Table names come from the reference statement only when it has as many columns
                // as the reader, so position i lines up with column i; otherwise they stay null.
                if (refStmt != null && refStmt.GetColumns() != null && refStmt.GetColumns().Size() == fieldCount)
                {
                    SqlTable sqlTable = DataAccessBase2.GetTableForColumn(refStmt, i);
                    if (sqlTable != null)
                    {
                        catalogName = sqlTable.GetCatalog();
                        schemaName = sqlTable.GetSchema();
                        tableName = sqlTable.GetName();
                        baseTableName = tableName;
                    }
                }
                string name = reader.GetName(ordinal);
                int typeCode;
                // If the field type cannot be obtained or converted, code 1 is used, the code
                // ReadValue reads in binary chunks.
                try
                {
                    Type fieldType = reader.GetFieldType(ordinal);
                    typeCode = (int)DataConnectionHelper.ToDbType(fieldType);
                }
                catch (Exception)
                {
                    typeCode = 1;
                }
                metaInfos.Add(new MetaInfo(-1, "", "", tableName, baseTableName, name, name, typeCode, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
            }
            return metaInfos;
        }

        public static bool GetParamDirectionCode(string providerName)
        {
            // The Xh test short-circuits, so st is not called when it is true.
            bool result = !StringUtil.Xh(providerName) && (StringUtil.st(providerName, "System.Data.Odbc:FileMaker") || StringUtil.st(providerName, "FileMaker"));
            return result;
        }

        protected internal override string GetProviderName()
        {
            string result = "FileMaker";
            return result;
        }

        /// <summary>
        /// For code 1 the field is copied with IDataReader.GetBytes, advancing the offset by each
        /// count until a read returns 0; a 10000-byte value takes reads of 4096, 4096 and 1808
        /// before the empty one.
        /// </summary>
        protected internal override object ReadValue(IDataReader reader, int ordinal, int typeCode)
        {
            object result;
            if (typeCode == 1)
            {
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    long offset = 0L;
                    long read = 0L;
                    read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                    while (read > 0L)
                    {
                        memoryStream.Write(buffer, 0, (int)read);
                        offset += read;
                        read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
                    }
                    result = memoryStream.ToArray();
                    return result;
                }
                catch (Exception)
                {
                    // If the chunked read throws, a database null yields null; any other failure
                    // falls through to base.ReadValue.
                    if (reader.IsDBNull(ordinal))
                    {
                        result = null;
                        return result;
                    }
                }
            }
            result = base.ReadValue(reader, ordinal, typeCode);
            return result;
        }

        protected internal override DialectSupport CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> pm)
        {
            DialectSupport result = new OdbcStandardTypeMapVariant();
            return result;
        }

        protected internal override RebuildOptions CreateRebuildOptions()
        {
            RebuildOptions rebuildOptions = base.CreateRebuildOptions();
            rebuildOptions.SetParaNamePattern("?");
            rebuildOptions.SetUseLimit(false);
            rebuildOptions.SetUseOffset(false);
            RebuildOptions result = rebuildOptions;
            return result;
        }
    }
}
