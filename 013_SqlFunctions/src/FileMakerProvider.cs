/*
 * Adapts the shared data-access base to a source reached through an ODBC query processor, whose
 * field catalog is the FileMaker_Fields table. Catalog and schema lists are empty, so column
 * metadata is read straight from that catalog table by table name. Select statements are rendered
 * by the dialect's SqlBuilder, and paging is then appended as OFFSET/FETCH text, while
 * CreateRebuildOptions switches the builder's own limit and offset use off and sets '?' as the
 * parameter marker. Fields with type code 1 are read in 4096-byte chunks. Other reads go to the
 * base, and parameter values pass through unchanged.
 */
using System;
using System.Data.Common;
using System.Text;
namespace SqlFunctions
{
  internal class FileMakerProvider : DataAccessBase3
  {

    override public ConnectionSettings GetProcessorOptions()
    {
      ProcessorOptions = base.GetProcessorOptions();
      // The base options are kept in the ProcessorOptions field as well as returned, with Database
      // and Server listed as excluded properties.
      ProcessorOptions.ExcludedProperties = new System.String[] { "Database", "Server" };

      return ProcessorOptions;
    }

    override public System.String[] GetCatalogs()
    {
      // An empty array, not null, so callers iterating catalogs simply get zero entries.
      System.String[] retVal = new System.String[] { };
      return retVal;
    }

    override public EvdeFen.Sql.SchemaInfo[] GetSchemas(System.String CatalogName)
    {
      // Likewise empty, whatever CatalogName is passed.
      EvdeFen.Sql.SchemaInfo[] retVal = new EvdeFen.Sql.SchemaInfo[] { };
      return retVal;
    }

    override public EvdeFen.Sql.ColumnInfo[] GetColumns(System.String CatalogName, System.String SchemaName, System.String TableName)
    {
      // ISREADONLY is 1 for the Summary and Calculated field classes and 0 for every other class.
      System.String sqlQueryString = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";

      // A null TableName leaves out the WHERE clause, so fields of every table come back. An empty
      // string still filters, on TableName = ''. Each single quote is doubled, so O'Hara is
      // embedded as 'O''Hara'.
      if (TableName != null)
        sqlQueryString += " WHERE TableName = '" + TableName.Replace("'", "''") + "'";

      // The collection stays empty because the table name is already inlined in the query text.
      EvdeFen.Sql.QueryParameterCollection queryParams = new EvdeFen.Sql.QueryParameterCollection();
      // An empty key-name list is passed, and the caller's catalog, schema and table values are
      // handed on unchanged.
      EvdeFen.Sql.ColumnInfo[] columns = ReadColumns(ExecuteMetaQuery(sqlQueryString, queryParams), new ItemList<System.String>(), CatalogName, SchemaName, TableName);

      return columns;
    }

    /// <summary>
    /// Only select statements that carry a limit or an offset get custom text. Every other case is
    /// delegated to the base. The builder is configured from the dialect and BuildOptions before
    /// Build is called.
    /// </summary>
    override public System.String BuildSqlText(EvdeFen.Sql.SqlStatement query)
    {
      System.String queryStmt;
      if (query is EvdeFen.Sql.SqlSelectStatement)
      {
        EvdeFen.Sql.SqlSelectStatement q = (EvdeFen.Sql.SqlSelectStatement)query;
        EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(QueryProcessor.GetDialect());
        builder.SetBuildOptions(BuildOptions);
        builder.SetStatement(q);
        System.String sql = builder.Build();
        // With limit 10 and offset 20 the result is "<sql> OFFSET 20 ROWS FETCH FIRST 10 ROWS
        // ONLY". A limit alone gives "<sql> FETCH FIRST 10 ROWS ONLY", and an offset alone gives
        // "<sql> OFFSET 20 ROWS".
        if ((q.GetLimitExpr() != null) && (q.GetOffsetExpr() != null))
        {
          queryStmt = (Utilities.FormatWithArgs("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", new System.String[] { sql, q.GetOffset().ToString(), q.GetLimit().ToString() }));
        }
        else if (q.GetLimitExpr() != null)
        {
          queryStmt = Utilities.FormatWithArgs("{0} FETCH FIRST {1} ROWS ONLY", new System.String[] { sql, q.GetLimit().ToString() });
        }
        else if (q.GetOffsetExpr() != null)
        {
          queryStmt = Utilities.FormatWithArgs("{0} OFFSET {1} ROWS", new System.String[] { sql, q.GetOffset().ToString() });
        }
        else
        {
          // With neither limit nor offset, the base renders the statement and the builder output
          // above is discarded.
          queryStmt = base.BuildSqlText(query);
        }
      }
      else
      {
        queryStmt = base.BuildSqlText(query);
      }
      return queryStmt;
    }

    override public ResultAccumulator TransferData(EvdeFen.Sql.IResultSet schemaTable, EvdeFen.Sql.SqlTable table, ParseOptions p)
    {
      // Working on a clone keeps the caller's options unchanged.
      ParseOptions param = p.Clone();

      // Only when mode flag 1 and option flag 32 are both set is bit 32 cleared on the clone, with
      // a warning logged, before the base transfer runs.
      if (param.HasModeFlag(1))
      {
        if (param.HasOptionFlag(32))
        {
          param.OptionFlags &= ~32;
          WriteLog(WarningLogLevel, "", "The column data type alteration is disabled.", null);
        }
      }

      return base.TransferData(schemaTable, table, param);
    }

    override protected internal ItemList<EvdeFen.Sql.MetaInfo> ReadMetaInfos(System.Data.IDataReader reader, EvdeFen.Sql.SqlStatement stmt)
    {
      int count = reader.FieldCount;
      ItemList<EvdeFen.Sql.MetaInfo> retVal = new ItemList<EvdeFen.Sql.MetaInfo>();

      for (int i = 0; i < count; i++)
      {
        int ordinal = i;

        System.String catalog = null;
        System.String schema = null;
        System.String tableName = null;
        System.String name = null;
        // Table details are taken only when the statement's column count equals the reader's
        // FieldCount, so that index i in GetResolvedTable lines up with reader column i. Otherwise
        // catalog, schema and table stay null.
        if (stmt != null && stmt.GetColumns() != null && stmt.GetColumns().Size() == count)
        {
          EvdeFen.Sql.SqlTable colTable = GetResolvedTable(stmt, i);
          if (colTable != null)
          {
            catalog = colTable.GetCatalog();
            schema = colTable.GetSchema();
            tableName = colTable.GetName();
            name = tableName;
          }
        }

        System.String columnName = reader.GetName(ordinal);

        System.Int32 dataType;
        // If GetFieldType or the DbType conversion throws, code 1 is used. That is the same code
        // GetTypeCodeFromName gives to binary and container names.
        try
        {
          System.Type type1 = reader.GetFieldType(ordinal);
          dataType = (System.Int32)DataHelper.ToDbType(type1);
        }
        catch (System.Exception)
        {
          dataType = 1;
        }

        // Every column reports the same fixed size of 2000, whatever its real width.
        System.Int32 columnSize = 2000;

        EvdeFen.Sql.MetaInfo newInfo = new EvdeFen.Sql.MetaInfo(-1, "", "", tableName, name, columnName, columnName, dataType, 0, columnSize, 0, 0, false, false, false, true, true, false, false, null, null, null);
        retVal.Add(newInfo);
      }
      return retVal;
    }

    override protected internal System.Int32 GetTypeCodeFromName(System.String f)
    {
      System.Int32 retVal;

      // Varchar is matched with ContainsOption and the other names with case-insensitive equality.
      // Any unmatched name falls back to 16, the same code as varchar, so "Date" gives 5 while
      // "number" gives 16.
      if (Utilities.ContainsOption(f, "varchar", true))
      {
        retVal = 16;
      }
      else if (Utilities.EqualsIgnoreCase("decimal", f))
      {
        retVal = 8;
      }
      else if (Utilities.EqualsIgnoreCase("date", f))
      {
        retVal = 5;
      }
      else if (Utilities.EqualsIgnoreCase("time", f))
      {
        retVal = 17;
      }
      else if (Utilities.EqualsIgnoreCase("timestamp", f))
      {
        retVal = 6;
      }
      else if (Utilities.EqualsIgnoreCase("binary", f) || Utilities.EqualsIgnoreCase("container", f))
      {
        retVal = 1;
      }
      else
      {
        retVal = 16;
      }

      return retVal;
    }

    override protected internal System.String ProviderName()
    {
      System.String retVal = "FileMaker";
      return retVal;
    }

    override protected internal DataProviderBase CreateQueryProcessor(System.String s, System.String catalogName, TypedHashtable<System.String, System.String> additionalRestrictions)
    {
      // All three arguments are ignored, and the processor is always created from
      // OdbcProviderName.
      DataProviderBase retVal = DataProviderBase.CreateProvider(OdbcProviderName);

      return retVal;
    }

    override protected internal CommandBuilder CreateSqlModifier()
    {
      CommandBuilder retVal = new CommandBuilder(this, false, false);

      return retVal;
    }

    override protected internal System.Object ReadFieldValue(System.Data.IDataReader dataReader, System.Int32 ordinal, System.Int32 type)
    {
      System.Object retVal;
      // Code 1 is the code GetTypeCodeFromName gives to binary and container names. Those values
      // are copied out byte by byte instead of being read through the base.
      if (type == 1)
      {
        System.Int64 count = 0;
        try
        {
          System.IO.Stream bytes = new System.IO.MemoryStream();
          System.Byte[] chunk = new System.Byte[4096];
          System.Int64 offset = 0;
          // Each call fills up to 4096 bytes starting at offset, and the loop stops when a call
          // returns 0. A 10000-byte value is read as 4096, 4096 and 1808 bytes, then a final 0.
          count = dataReader.GetBytes(ordinal, offset, chunk, 0, 4096);

          while (count > 0)
          {
            bytes.Write(chunk, 0, (System.Int32)count);
            offset += count;
            count = dataReader.GetBytes(ordinal, offset, chunk, 0, 4096);
          }

          // A zero-length value yields an empty array, not null.
          retVal = ((System.IO.MemoryStream)bytes).ToArray();
        }
        catch (System.Exception)
        {
          // When GetBytes throws, a DBNull field becomes null. Any other failing field is retried
          // through the base read.
          if (dataReader.IsDBNull(ordinal))
          {
            retVal = null;
          }
          else
          {
            retVal = base.ReadFieldValue(dataReader, ordinal, type);
          }
        }
      }
      else
      {
        retVal = base.ReadFieldValue(dataReader, ordinal, type);
      }

      return retVal;
    }

    override protected internal System.String BuildConnectionString(TypedHashtable<System.String, System.String> p)
    {
      // Always null, and nothing from p is used.
      System.String connectionString = null;
      return connectionString;
    }

    override protected internal System.Object ConvertParameterValue(System.Object obj, System.Int32 t, System.Int32 targetType)
    {
      // Values pass through unchanged, whatever the source and target type codes.
      System.Object retVal = obj;
      return retVal;
    }

    override protected internal EvdeFen.Sql.RebuildOptions CreateRebuildOptions()
    {
      EvdeFen.Sql.RebuildOptions retVal = base.CreateRebuildOptions();

      // Parameters use the '?' marker, and the builder's limit and offset use is off, while
      // BuildSqlText appends the paging clauses as text.
      retVal.SetParaNamePattern("?");
      retVal.SetUseLimit(false);
      retVal.SetUseOffset(false);

      return retVal;
    }
  }
}
