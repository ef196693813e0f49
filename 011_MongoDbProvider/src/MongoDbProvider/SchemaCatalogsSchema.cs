/*
 * Turns connection metadata into rows for SQL-queryable system tables: schemas, tables,
 * procedures, table columns, key columns, foreign keys and procedure parameters. Each class
 * extends SysTableBase. Its constructor fills a fixed set of column slots, with slot numbers given
 * by its index constants, and then calls InitializeColumns. Each GetRows casts dataAccess to
 * MetadataDataAccess and its connection to MongoDbConnection2. It reads filter values from the
 * statement, fetches metadata objects, and in most classes drops objects that fail client-side
 * pattern checks. It then copies each remaining object into a RowValues wrapped in ResultEnvelope
 * and ResultRow2. Fetch failures are rethrown as ResolverException in some classes and only logged
 * in others, and the logging classes return whatever rows they already have.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Backs the schema list. It has two fixed columns, no configured columns, and no client-side
    /// filtering.
    /// </summary>
    internal sealed class SchemaCatalogsSchema : SysTableBase
	{
		/// <summary>
		/// Each index constant is both the slot in columns and the slot in every row's RowValues,
		/// and it must match the index passed to the Create call for that slot.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;

		public SchemaCatalogsSchema() : base("sys_schemas")
		{
			// Count of fixed columns. Configured columns, when a class has any, take the slots
			// from this offset upward.
			columnOffset = 2;
			configColumns = new ColumnFactory[] { };

			// Width is fixed plus configured columns, here 2 + 0 = 2, so the two index constants
			// cover every slot.
			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			// Called after every fixed slot is assigned.
			InitializeColumns();
		}

        /// <summary>
        /// Passes only the CatalogName filter value to ReadSchemas and emits one row per returned
        /// SchemaInfo, without checking the rows against that filter again.
        /// </summary>
        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			SchemaInfo[] schemaInfo;
			String catalogName;
			try
			{
				// The casts on the next line are inside the try, so a dataAccess or connection of
				// another type also ends in the ResolverException below.
				catalogName = GetFilterValue(sqlStmt, "CatalogName", parameters);
				schemaInfo = ((MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection()).ReadSchemas(catalogName);
			}
			catch (Exception ex)
			{
				// Any failure, including a failed cast, is rethrown with the base's tableName and
				// the original exception as inner exception.
				throw new ResolverException(tableName, StringUtil.GetErrorMessage(ex), ex);
			}
            ItemList<ResultRow> list = new ItemList<ResultRow>();
			// A null result gives an empty list instead of an error.
			if (schemaInfo != null)
			{
				foreach (SchemaInfo schema in schemaInfo)
				{
					// SetSize makes every slot addressable before the index-based SetValue calls.
					// Slots not set here are left to SetExtraInfoValues or stay empty.
					RowValues cells = new RowValues(columns.Length);
					cells.SetSize(columns.Length);
					cells.SetValue(CatalogNameIndex, schema.GetCatalogName());
					cells.SetValue(SchemaNameIndex, schema.GetSchemaName());
					// Receives the source object after the fixed cells are filled.
					SetExtraInfoValues(cells, schema);
					// Every class in this file wraps rows the same way, using an empty string, the
					// base's columnIndex and the filled cells.
					ResultEnvelope row = new ResultEnvelope("", new RowContext(false, columnIndex, cells, null));
					ResultRow iterm = new ResultRow2(row, true);
					list.Add(iterm);
				}
			}
			return list;
		}

	}


    /// <summary>
    /// Backs the table list. Six fixed columns are followed by columns configured under
    /// DbOptions.CustomizedSysTables.
    /// </summary>
    internal sealed class TablesSchema : SysTableBase
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int TableTypeIndex = 3;
		public static readonly int DescriptionIndex = 4;
		public static readonly int IsUpdateableIndex = 5;

		public TablesSchema() : base("sys_tables")
		{
			// The six fixed slots are 0 to 5. With, say, two configured columns the row width
			// becomes 8.
			columnOffset = 6;
			configColumns = ReadConfigColumns(DbOptions.CustomizedSysTables);

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateVarcharColumn(TableNameIndex, "TableName", 512);
			columns[TableTypeIndex] = CreateVarcharColumn(TableTypeIndex, "TableType", 512);
			columns[DescriptionIndex] = CreateVarcharColumn(DescriptionIndex, "Description", 512);
			// The value for this column is built by GetIsUpdateable as the string "true" or
			// "false".
			columns[IsUpdateableIndex] = CreateColumn(IsUpdateableIndex, "IsUpdateable");
			InitializeColumns();
		}

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			// This cast sits outside the try, so a type mismatch here propagates as-is rather than
			// as a ResolverException.
			MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
			// Each FilterValues carries a Value, which is passed to the connection, and a
			// columnName. When columnName is set, it is used as the IsLike pattern in the
			// client-side check below.
			SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
			SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
			SysTableBase.FilterValues tableName = GetQueryFilter(sqlStmt, "TableName", parameters);
			// The table types go to ReadTableInfosCore as an array and are not checked again on
			// the client.
			String[] tableTypes = GetParameterValues(sqlStmt, "TableType", parameters);
			TableLookupOptions opts = new TableLookupOptions();
			// ExpandCatalogSchemas comes from a connection option and SortTables from global
			// configuration, both defaulting to true. Refresh is off.
			opts.ExpandCatalogSchemas = ci.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
			opts.Refresh = false;
			opts.SortTables = ConfigAccess.ConfigReader.GetConfigAsBoolean(DbOptions.SortTables, true);
			TableInfo[] tables;
			try
			{
				tables = ci.ReadTableInfosCore(catalogName.Value, schemaName.Value, tableName.Value, tableTypes, opts);
			}
			catch (Exception ex)
			{
				// Unlike the schema table, the ResolverException here carries an empty table name.
				throw new ResolverException("", StringUtil.GetErrorMessage(ex), ex);
			}
			if (tables == null)
			{
				return new ItemList<ResultRow>();
			}
			else
			{
				ItemList<ResultRow> list = new ItemList<ResultRow>();
				foreach (TableInfo table in tables)
				{
					// The cells are allocated before the filter check, so tables that are skipped
					// still cost an allocation.
					RowValues cells = new RowValues(columns.Length);
					cells.SetSize(columns.Length);

					// client side filtering
					if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, table.GetCatalogName()) ||
						schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, table.GetSchemaName()) ||
						tableName.columnName != null && !StringUtil.IsLike(tableName.columnName, table.GetTableName()))
					{
						// && binds tighter than ||, so a table is skipped as soon as any set
						// pattern fails IsLike against its value. For example, with only a
						// TableName pattern set, only tables whose names match it survive,
						// whatever the server returned for Value.
						continue;
					}

					cells.SetValue(CatalogNameIndex, table.GetCatalogName());
					cells.SetValue(SchemaNameIndex, table.GetSchemaName());
					cells.SetValue(TableNameIndex, table.GetTableName());
					cells.SetValue(TableTypeIndex, table.GetTableType());
					cells.SetValue(DescriptionIndex, table.GetRemark());
					// Passes the table's own type, so the empty-type fallback inside
					// GetIsUpdateable only matters when GetTableType returns empty.
					cells.SetValue(IsUpdateableIndex, GetIsUpdateable(table, table.GetTableType()));
					SetExtraInfoValues(cells, table);
					ResultEnvelope row = new ResultEnvelope("", new RowContext(false, columnIndex, cells, null));
					ResultRow iterm = new ResultRow2(row, true);
					list.Add(iterm);
				}
				return list;
			}
		}

		/// <summary>
		/// Starts from a default based on the table type, where a VIEW is not updateable and
		/// anything else is. An "IsUpdateable" extra-info value, when ToBoolean can read it,
		/// replaces that default. Example: type "VIEW" with no extra info gives "false", and type
		/// "TABLE" with extra info "false" also gives "false".
		/// </summary>
		private static String GetIsUpdateable(TableInfo table, String tableType)
		{
			bool isUpdateable;
			if (StringUtil.IsEmpty(tableType))
			{
				tableType = table.GetTableType();
			}

			// Only the exact type VIEW, as StringUtil.AreEqual compares it, turns the default off.
			if (StringUtil.AreEqual("VIEW", tableType))
			{
				isUpdateable = false;
			}
			else
			{
				isUpdateable = true;
			}
			// The result is emitted as a lowercase string rather than a bool because the cells
			// hold text.
			return StringUtil.ToBoolean(table.GetExtraInfo("IsUpdateable"), isUpdateable) ? "true" : "false";
		}

	}


    /// <summary>
    /// Backs the procedure list with five fixed columns and no configured columns.
    /// </summary>
    internal sealed class ProceduresSchema : SysTableBase
    {
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int ProcedureNameIndex = 2;
        public static readonly int DescriptionIndex = 3;
        public static readonly int ProcedureTypeIndex = 4;

        public ProceduresSchema() : base("sys_procedures")
        {
            // Five fixed slots, 0 to 4. With an empty configColumns the width is exactly 5.
            columnOffset = 5;
            configColumns = new ColumnFactory[] { };

            columns = new ColumnInfo[columnOffset + configColumns.Length];
            columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            columns[ProcedureNameIndex] = CreateVarcharColumn(ProcedureNameIndex, "ProcedureName", 255);
            columns[DescriptionIndex] = CreateVarcharColumn(DescriptionIndex, "Description", 512);
            columns[ProcedureTypeIndex] = CreateVarcharColumn(ProcedureTypeIndex, "ProcedureType", 512);
            InitializeColumns();
        }

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
        {
            // As in the table list, this cast is outside the try.
            MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
            SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
            SysTableBase.FilterValues spName = GetQueryFilter(sqlStmt, "ProcedureName", parameters);
            // ProcedureType is read as a single value. It is not sent to ReadProcedureInfos and is
            // only applied in the client-side check below, by exact equality.
            String procedureType = GetFilterValue(sqlStmt, "ProcedureType", parameters);
            ProcedureQueryOptions opts = new ProcedureQueryOptions();
            opts.Refresh = false;
            // IncludeStoredProcedures is off. Sorting follows the SortProcedures configuration,
            // defaulting to true.
            opts.IncludeStoredProcedures = false;
            opts.SortProcedures = ConfigAccess.ConfigReader.GetConfigAsBoolean(DbOptions.SortProcedures, true);
            SpInfo[] sps;
            try
            {
                sps = ci.ReadProcedureInfos(catalogName.Value, schemaName.Value, spName.Value, opts);
            }
            catch (Exception ex)
            {
                // Fetch failures are rethrown with an empty table name.
                throw new ResolverException("", StringUtil.GetErrorMessage(ex), ex);
            }
            if (sps == null)
            {
                return new ItemList<ResultRow>();
            }
            else
            {
                ItemList<ResultRow> list = new ItemList<ResultRow>();
                foreach (SpInfo sp in sps)
                {
                    RowValues cells = new RowValues(columns.Length);
                    cells.SetSize(columns.Length);
                    // client side filtering
                    if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, sp.GetCatalogName()) ||
                        schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, sp.GetSchemaName()) ||
                        spName.columnName != null && !StringUtil.IsLike(spName.columnName, sp.GetProcedureName()) ||
                        (procedureType != null && !StringUtil.AreEqual(procedureType, sp.GetProcedureType())))
                    {
                        // A procedure is skipped when any set name pattern fails IsLike. It is
                        // also skipped when a ProcedureType filter exists and differs from the
                        // procedure's type, so ProcedureType = 'X' keeps only procedures whose
                        // type equals X.
                        continue;
                    }

                    cells.SetValue(CatalogNameIndex, sp.GetCatalogName());
                    cells.SetValue(SchemaNameIndex, sp.GetSchemaName());
                    cells.SetValue(ProcedureNameIndex, sp.GetProcedureName());
                    cells.SetValue(DescriptionIndex, sp.GetDescription());
                    cells.SetValue(ProcedureTypeIndex, sp.GetProcedureType());
                    // Runs after the fixed cells, like every other class here.
                    SetExtraInfoValues(cells, sp);
                    ResultEnvelope row = new ResultEnvelope("", new RowContext(false, columnIndex, cells, null));
                    ResultRow iterm = new ResultRow2(row, true);
                    list.Add(iterm);
                }
                return list;
            }
        }
    }

    /// <summary>
    /// Backs the table-column list. Twenty fixed columns are followed by columns configured under
    /// DbOptions.CustomizedSysTableColumns.
    /// </summary>
    internal sealed class ColumnsSchema : SysTableBase
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DataTypeIndex = 4;
		public static readonly int DataTypeNameIndex = 5;
		public static readonly int LengthIndex = 6;
		public static readonly int DisplaySizeIndex = 7;
		public static readonly int NumericScaleIndex = 8;
		public static readonly int IsNullableIndex = 9;
		public static readonly int DescriptionIndex = 10;
		public static readonly int OrdinalIndex = 11;
		public static readonly int IsAutoIncrementIndex = 12;
		public static readonly int IsGeneratedIndex = 13;
		public static readonly int IsReadOnlyIndex = 14;
		public static readonly int IsKeyIndex = 15;
		public static readonly int NumericPrecisionIndex = 16;
		public static readonly int IsHiddenIndex = 17;
		public static readonly int IsArrayIndex = 18;
        public static readonly int IsPseudoColumnIndex = 19;

		public ColumnsSchema() : base("sys_tablecolumns")
		{
			// Fixed slots 0 to 19. Configured columns start at slot 20.
			columnOffset = 20;
			configColumns = ReadConfigColumns(DbOptions.CustomizedSysTableColumns);

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateVarcharColumn(TableNameIndex, "TableName", 512);
			columns[ColumnNameIndex] = CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
			columns[DataTypeIndex] = CreateIntColumn(DataTypeIndex, "DataType");
			columns[DataTypeNameIndex] = CreateVarcharColumn(DataTypeNameIndex, "DataTypeName", 32);
			columns[LengthIndex] = CreateIntColumn(LengthIndex, "Length");
			columns[DisplaySizeIndex] = CreateIntColumn(DisplaySizeIndex, "DisplaySize");
			columns[NumericScaleIndex] = CreateIntColumn(NumericScaleIndex, "NumericScale");
			columns[IsNullableIndex] = CreateColumn(IsNullableIndex, "IsNullable");
			columns[DescriptionIndex] = CreateVarcharColumn(DescriptionIndex, "Description", 1024);
			columns[OrdinalIndex] = CreateIntColumn(OrdinalIndex, "Ordinal");
			columns[IsAutoIncrementIndex] = CreateColumn(IsAutoIncrementIndex, "IsAutoIncrement");
			columns[IsGeneratedIndex] = CreateColumn(IsGeneratedIndex, "IsGeneratedColumn");
			columns[IsReadOnlyIndex] = CreateColumn(IsReadOnlyIndex, "IsReadOnly");
			columns[IsKeyIndex] = CreateColumn(IsKeyIndex, "IsKey");
			columns[NumericPrecisionIndex] = CreateIntColumn(NumericPrecisionIndex, "NumericPrecision");
			columns[IsHiddenIndex] = CreateColumn(IsHiddenIndex, "IsHidden");
			columns[IsArrayIndex] = CreateColumn(IsArrayIndex, "IsArray");
			// The IsPseudoColumn column itself is built through CreatePseudoColumn with true,
			// unlike its neighbours.
			columns[IsPseudoColumnIndex] = CreatePseudoColumn(IsPseudoColumnIndex, "IsPseudoColumn", true);
			InitializeColumns();
		}

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
			SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
			SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
			SysTableBase.FilterValues tableName = GetQueryFilter(sqlStmt, "TableName", parameters);
			SysTableBase.FilterValues columnName = GetQueryFilter(sqlStmt, "ColumnName", parameters);
			// The IsPseudoColumn and IsKey filters become bools that default to false. They switch
			// the loop below between modes and are not sent to the connection.
			bool isPseudoColumn = StringUtil.ToBoolean(GetFilterValue(sqlStmt, "IsPseudoColumn", parameters), false);
			bool isKey = StringUtil.ToBoolean(GetFilterValue(sqlStmt, "IsKey", parameters), false);
			ColumnQueryOptions opts = new ColumnQueryOptions();
			// ResolveKeys and IncludePseudoColumns are both on. The pseudo-column rules in the
			// loop decide which pseudo columns reach the result.
			opts.ResolveKeys = true;
			opts.Refresh = false;
			opts.IncludePseudoColumns = true;
			// The API-call column is added only when the connection's ShowAPICallColumn property
			// is true.
			if (ci.GetBoolProperty("ShowAPICallColumn", false))
			{
				opts.ShowApiCallColumn = true;
			}
			// This local shadows the columns field, which is why the row width below is read
			// through this.columns.
			ColumnInfo[] columns = null;
			try
			{
				columns = ci.ReadColumnInfos(catalogName.Value, schemaName.Value, tableName.Value, opts);
			}
			catch (Exception ex)
			{
				// Failures are logged rather than thrown. columns stays null, so the query returns
				// an empty result.
				ci.WriteLog(ExceptionFormatter.Format(ex), 1, "SQL ", "Transc");
			}
			if (columns == null)
			{
                return new ItemList<ResultRow>();
			}
			else
			{
                // Reads the PseudoColumns connection property and parses it for the requested
                // table's Value. Only pseudo columns found in that list are shown when no
                // IsPseudoColumn filter is set.
                String connectionProperty = ci.GetConnectionProperty("PseudoColumns");
                var list = ColumnTypeInfo.ParsePseudoColumns(connectionProperty, tableName.Value);
				ItemList<ResultRow> rows = new ItemList<ResultRow>();
				DataTypeMapper2 dtUtils = ci.GetMetadataProvider();
				foreach (ColumnInfo column in columns)
				{
					// A column counts as pseudo only when its "IsPseudoColumn" extra info reads as
					// true.
					bool isPseudo = StringUtil.ToBoolean(column.GetExtraInfo("IsPseudoColumn"), false);
					// With IsPseudoColumn = true in the query, only pseudo columns are kept.
					// Otherwise regular columns are kept, plus pseudo columns named in the
					// PseudoColumns property. Example: an unlisted pseudo column appears only when
					// the query asks for IsPseudoColumn = true.
					if (isPseudoColumn)
					{
						if (!isPseudo)
						{
							continue;
						}
					}
					else
					{
						if (isPseudo && !ColumnTypeInfo.ContainsColumn(list, column.GetColumnName()))
						{
							continue;
						}
					}
					// A column counts as a key when it is flagged as one or has a non-empty
					// reference. With IsKey = true in the query, every other column is dropped.
					// The same flag later feeds ResolveSize.
					bool isPrimaryOrForeignKey = column.GetIsKey() || !StringUtil.IsEmpty(column.GetReference());
					if (isKey && !isPrimaryOrForeignKey)
					{
						continue;
					}

					// client side filtering
					if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, column.GetCatalogName()) ||
						schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, column.GetSchemaName()) ||
						tableName.columnName != null && !StringUtil.IsLike(tableName.columnName, column.GetTableName()) ||
						(columnName.columnName != null && !StringUtil.IsLike(columnName.columnName, column.GetColumnName())) ||
						(columnName.columnName == null && columnName.Value != null && !StringUtil.AreEqual(columnName.Value, column.GetColumnName())))
					{
						// Beyond the name patterns, ColumnName has a second rule: when no pattern
						// is set but a Value is, the name must equal it exactly. So ColumnName =
						// 'name' keeps only the column whose name AreEqual matches 'name'.
						continue;
					}
					int dt = column.GetDataType();
					// The type name depends on both the column and the connection's data type
					// extension, so it is not taken straight from the column.
					String dtName = ColumnTypeNames.GetTypeName(column, ci.GetDataTypeExtension());
					int cs = column.GetColumnSize();
					int sc = column.GetScale();
					bool isArray = StringUtil.ToBoolean(column.GetExtraInfo("IsArray"), false);
					// Uses this.columns, the table layout, because the local columns here is the
					// fetched metadata array.
					RowValues cells = new RowValues(this.columns.Length);
					cells.SetSize(this.columns.Length);
					cells.SetValue(CatalogNameIndex, column.GetCatalogName());
					cells.SetValue(SchemaNameIndex, column.GetSchemaName());
					cells.SetValue(TableNameIndex, column.GetTableName());
					cells.SetValue(ColumnNameIndex, column.GetColumnName());
					cells.SetValue(DataTypeIndex, "" + dt);
					cells.SetValue(DataTypeNameIndex, dtName);
					// A size of -1 or below leaves Length and DisplaySize empty. Zero is still
					// written. DisplaySize is derived by ResolveSize from the type, the size and
					// whether the column is a key.
					if (cs > -1)
					{
						cells.SetValue(LengthIndex, "" + cs);
						cells.SetValue(DisplaySizeIndex, "" + dtUtils.ResolveSize(dt, cs, isPrimaryOrForeignKey));
					}
					// Scale follows the same rule, so a scale of -1 leaves NumericScale empty.
					if (sc > -1)
					{
						cells.SetValue(NumericScaleIndex, "" + sc);
					}
					cells.SetValue(IsNullableIndex, "" + column.GetIsNullable());
					cells.SetValue(DescriptionIndex, column.GetDescription());
					cells.SetValue(OrdinalIndex, "" + column.GetOrdinal());
					cells.SetValue(IsAutoIncrementIndex, "" + column.GetIsAutoIncrement());
					cells.SetValue(IsGeneratedIndex, "" + column.GetIsDbGenerated());
					cells.SetValue(IsReadOnlyIndex, "" + column.GetIsReadonly());
					cells.SetValue(IsKeyIndex, "" + column.GetIsKey());
					// Precision also stays empty when it is negative.
					if (column.GetPrecision() > -1)
					{
						cells.SetValue(NumericPrecisionIndex, "" + column.GetPrecision());
					}
					cells.SetValue(IsHiddenIndex, "" + column.GetIsHidden());
					// IsArray comes from the column's "IsArray" extra info and defaults to false.
					cells.SetValue(IsArrayIndex, isArray ? "true" : "false");
					cells.SetValue(IsPseudoColumnIndex, isPseudo ? "true" : "false");
					SetExtraInfoValues(cells, column);
					ResultEnvelope row = new ResultEnvelope("", new RowContext(false, columnIndex, cells, null));
					ResultRow iterm = new ResultRow2(row, true);
					rows.Add(iterm);
				}
				return rows;
			}
        }

    }

	/// <summary>
	/// Backs the key-column list. It merges primary-key columns and foreign-key columns into one
	/// result with twelve fixed columns.
	/// </summary>
	internal sealed class KeyColumnsSchema : SysTableBase
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int IsKeyIndex = 4;
		public static readonly int IsForeignKeyIndex = 5;
		public static readonly int PrimaryKeyNameIndex = 6;
		public static readonly int ForeignKeyNameIndex = 7;
		public static readonly int ReferencedCatalogNameIndex = 8;
		public static readonly int ReferencedSchemaNameIndex = 9;
		public static readonly int ReferencedTableNameIndex = 10;
		public static readonly int ReferencedColumnNameIndex = 11;

		public KeyColumnsSchema() : base("sys_keycolumns")
		{
			// Twelve fixed slots, 0 to 11, and no configured columns.
			columnOffset = 12;
			configColumns = new ColumnFactory[] { };

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateVarcharColumn(TableNameIndex, "TableName", 512);
			columns[ColumnNameIndex] = CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
			columns[IsKeyIndex] = CreateColumn(IsKeyIndex, "IsKey");
			columns[IsForeignKeyIndex] = CreateColumn(IsForeignKeyIndex, "IsForeignKey");
			columns[PrimaryKeyNameIndex] = CreateVarcharColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			columns[ForeignKeyNameIndex] = CreateVarcharColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			columns[ReferencedCatalogNameIndex] = CreateVarcharColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			columns[ReferencedSchemaNameIndex] = CreateVarcharColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			columns[ReferencedTableNameIndex] = CreateVarcharColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			columns[ReferencedColumnNameIndex] = CreateVarcharColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			InitializeColumns();
		}

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
			SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
			SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
			SysTableBase.FilterValues tableName = GetQueryFilter(sqlStmt, "TableName", parameters);
			SysTableBase.FilterValues columnName = GetQueryFilter(sqlStmt, "ColumnName", parameters);
			// Both flags are read as raw strings so the code can tell an absent filter from a
			// false one.
			String isForeignKey = GetFilterValue(sqlStmt, "IsForeignKey", parameters);
			String isKey = GetFilterValue(sqlStmt, "IsKey", parameters);
			bool bIsForeignKey;
			bool bIsKey;
			// Both filters given: each is parsed, defaulting to false. Only IsForeignKey given:
			// foreign keys follow it and primary keys are off. Only IsKey given: foreign keys are
			// off and IsKey defaults to true when unreadable. Neither given: both kinds are
			// returned. Example: WHERE IsKey = 'true' alone yields only primary-key rows.
			if (isForeignKey != null && isKey != null)
			{
				bIsForeignKey = StringUtil.ToBoolean(isForeignKey, false);
				bIsKey = StringUtil.ToBoolean(isKey, false);
			}
			else if (isForeignKey != null && isKey == null)
			{
				bIsForeignKey = StringUtil.ToBoolean(isForeignKey, false);
				bIsKey = false;
			}
			else if (isForeignKey == null && isKey != null)
			{
				bIsForeignKey = false;
				bIsKey = StringUtil.ToBoolean(isKey, true);
			}
			else
			{
				bIsForeignKey = true;
				bIsKey = true;
			}
			var list = new ItemList<ResultRow>();
			// The primary-key part keeps only columns flagged as keys, so a column with just a
			// reference does not appear here.
			if (bIsKey)
			{
				ColumnQueryOptions opts = new ColumnQueryOptions();
				opts.ResolveKeys = true;
				opts.Refresh = false;
				opts.IncludePseudoColumns = true;
				try
				{
					// The local columns shadows the field, which is why this.columns and
					// this.columnIndex are used for row layout.
					ColumnInfo[] columns = ci.ReadColumnInfos(catalogName.Value, schemaName.Value, tableName.Value, opts);
					if (columns != null)
					{
						for (int i = 0; i < columns.Length; i++)
						{
							ColumnInfo column = columns[i];
							if (!column.GetIsKey())
							{
								continue;
							}

							// client side filtering
							if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, column.GetCatalogName()) ||
								schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, column.GetSchemaName()) ||
								tableName.columnName != null && !StringUtil.IsLike(tableName.columnName, column.GetTableName()) ||
								columnName.columnName != null && !StringUtil.IsLike(columnName.columnName, column.GetColumnName()) ||
								(columnName.columnName == null && columnName.Value != null && !StringUtil.AreEqual(columnName.Value, column.GetColumnName())))
							{
								// Same pattern and exact-name rules as the table-column list,
								// applied to each key column.
								continue;
							}

							RowValues cells = new RowValues(this.columns.Length);
							cells.SetSize(this.columns.Length);
							cells.SetValue(CatalogNameIndex, column.GetCatalogName());
							cells.SetValue(SchemaNameIndex, column.GetSchemaName());
							cells.SetValue(TableNameIndex, column.GetTableName());
							cells.SetValue(ColumnNameIndex, column.GetColumnName());
							// Rows from this branch are always marked key and not foreign key. The
							// foreign-key and referenced cells are set to null explicitly.
							cells.SetValue(IsKeyIndex, "true");
							cells.SetValue(IsForeignKeyIndex, "false");
							// PrimaryKeyName is filled only when the column's "PrimaryKeyName"
							// extra info is non-empty.
							String value = column.GetExtraInfo("PrimaryKeyName");
							if (!StringUtil.IsEmpty(value))
							{
								cells.SetValue(PrimaryKeyNameIndex, value);
							}
							cells.SetValue(ForeignKeyNameIndex, null);
							cells.SetValue(ReferencedCatalogNameIndex, null);
							cells.SetValue(ReferencedSchemaNameIndex, null);
							cells.SetValue(ReferencedTableNameIndex, null);
							cells.SetValue(ReferencedColumnNameIndex, null);
							SetExtraInfoValues(cells, column);
							ResultEnvelope row = new ResultEnvelope("", new RowContext(false, this.columnIndex, cells, null));
							ResultRow iterm = new ResultRow2(row, true);
							list.Add(iterm);
						}
					}
				}
				catch (Exception ex)
				{
					// A failure is logged, and rows added before it stay in the list. The
					// foreign-key branch below still runs.
					ci.WriteLog(ExceptionFormatter.Format(ex), 1, "SQL ", "Transc");
				}
			}
			if (bIsForeignKey)
			{
				try
				{
					// Passes 1, the same value ForeignKeysSchema uses for the Import direction.
					// Foreign-key rows are not checked against the patterns or the ColumnName
					// filter.
					ForeignKeyInfo[] keys = ci.ReadForeignKeys(catalogName.Value, schemaName.Value, tableName.Value, 1);
					if (keys != null)
					{
						for (int i = 0; i < keys.Length; i++)
						{
							ForeignKeyInfo key = keys[i];

							RowValues cells = new RowValues(this.columns.Length);
							cells.SetSize(this.columns.Length);
							cells.SetValue(CatalogNameIndex, key.GetFkCatalogName());
							cells.SetValue(SchemaNameIndex, key.GetFkSchemaName());
							cells.SetValue(TableNameIndex, key.GetFkTableName());
							cells.SetValue(ColumnNameIndex, key.GetFkColumnName());
							// Rows from this branch are the mirror image of the primary-key rows:
							// not key, but foreign key.
							cells.SetValue(IsKeyIndex, "false");
							cells.SetValue(IsForeignKeyIndex, "true");
							cells.SetValue(PrimaryKeyNameIndex, key.GetPkName());
							cells.SetValue(ForeignKeyNameIndex, key.GetFkName());
							String value = key.GetPkCatalogName();
							// A null referenced catalog falls back to the connection's catalog
							// name, and the same goes for the schema two lines below. An empty
							// string is kept as-is.
							cells.SetValue(ReferencedCatalogNameIndex, value != null ? value : ci.GetCatalogName());
							value = key.GetPkSchemaName();
							cells.SetValue(ReferencedSchemaNameIndex, value != null ? value : ci.GetSchemaName());
							cells.SetValue(ReferencedTableNameIndex, key.GetPkTableName());
							cells.SetValue(ReferencedColumnNameIndex, key.GetPkColumnName());
							SetExtraInfoValues(cells, key);
							ResultEnvelope row = new ResultEnvelope("", new RowContext(false, this.columnIndex, cells, null));
							ResultRow iterm = new ResultRow2(row, true);
							list.Add(iterm);
						}
					}
				}
				catch (Exception ex)
				{
					// A failure here is logged. Primary-key rows gathered earlier are still
					// returned.
					ci.WriteLog(ExceptionFormatter.Format(ex), 1, "SQL ", "Transc");
				}
			}
			return list;
		}

	}


    /// <summary>
    /// Backs the foreign-key list. The ForeignKeyType filter chooses between the Import and Export
    /// directions.
    /// </summary>
    internal sealed class ForeignKeysSchema : SysTableBase
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int PrimaryKeyNameIndex = 4;
		public static readonly int ForeignKeyNameIndex = 5;
		public static readonly int ReferencedCatalogNameIndex = 6;
		public static readonly int ReferencedSchemaNameIndex = 7;
		public static readonly int ReferencedTableNameIndex = 8;
		public static readonly int ReferencedColumnNameIndex = 9;
		public static readonly int ForeignKeyTypeIndex = 10;

		public ForeignKeysSchema() : base("sys_foreignkeys")
		{
			// Eleven fixed slots, 0 to 10, and no configured columns.
			columnOffset = 11;
			configColumns = new ColumnFactory[] { };

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateVarcharColumn(TableNameIndex, "TableName", 512);
			columns[ColumnNameIndex] = CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
			columns[PrimaryKeyNameIndex] = CreateVarcharColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			columns[ForeignKeyNameIndex] = CreateVarcharColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			columns[ReferencedCatalogNameIndex] = CreateVarcharColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			columns[ReferencedSchemaNameIndex] = CreateVarcharColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			columns[ReferencedTableNameIndex] = CreateVarcharColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			columns[ReferencedColumnNameIndex] = CreateVarcharColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			columns[ForeignKeyTypeIndex] = CreateVarcharColumn(ForeignKeyTypeIndex, "ForeignKeyType", 20);
			InitializeColumns();
		}

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
			SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
			SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
			SysTableBase.FilterValues tableName = GetQueryFilter(sqlStmt, "TableName", parameters);
			int fkType;
			// Only the exact value EXPORT selects direction 2. Any other value, or no filter at
			// all, selects 1, which is reported as Import below.
			if (StringUtil.AreEqual("EXPORT", GetFilterValue(sqlStmt, "ForeignKeyType", parameters)))
			{
				fkType = 2;
			}
			else
			{
				fkType = 1;
			}
			ForeignKeyInfo[] foreignKeys = null;
			try
			{
				foreignKeys = ci.ReadForeignKeys(catalogName.Value, schemaName.Value, tableName.Value, fkType);
			}
			catch (Exception ex)
			{
				// Failures are logged, and the null result becomes an empty list.
				ci.WriteLog(ExceptionFormatter.Format(ex), 1, "SQL ", "Transc");
			}
			if (foreignKeys == null)
			{
                return new ItemList<ResultRow>();
			}
			else
			{
                ItemList<ResultRow> list = new ItemList<ResultRow>();
				foreach (ForeignKeyInfo foreignKey in foreignKeys)
				{
					// client side filtering
					if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, foreignKey.GetFkCatalogName()) ||
						schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, foreignKey.GetFkSchemaName()) ||
						tableName.columnName != null && !StringUtil.IsLike(tableName.columnName, fkType == 2 ? foreignKey.GetPkTableName() : foreignKey.GetFkTableName()))
					{
						// Catalog and schema patterns always test the foreign-key side. For
						// Export, the TableName pattern tests the referenced table; otherwise it
						// tests the foreign-key table. Example: an Export query with TableName =
						// 'orders' keeps keys whose referenced table matches orders.
						continue;
					}


					// Unlike most classes here, the cells are allocated only after the row passes
					// the filter.
					RowValues cells = new RowValues(columns.Length);
					cells.SetSize(columns.Length);
					cells.SetValue(CatalogNameIndex, foreignKey.GetFkCatalogName());
					cells.SetValue(SchemaNameIndex, foreignKey.GetFkSchemaName());
					cells.SetValue(TableNameIndex, foreignKey.GetFkTableName());
					cells.SetValue(ColumnNameIndex, foreignKey.GetFkColumnName());
					cells.SetValue(PrimaryKeyNameIndex, foreignKey.GetPkName());
					cells.SetValue(ForeignKeyNameIndex, foreignKey.GetFkName());
					String value = foreignKey.GetPkCatalogName();
					// A null referenced catalog or schema falls back to the connection's own
					// names.
					cells.SetValue(ReferencedCatalogNameIndex, value != null ? value : ci.GetCatalogName());
					value = foreignKey.GetPkSchemaName();
					cells.SetValue(ReferencedSchemaNameIndex, value != null ? value : ci.GetSchemaName());
					cells.SetValue(ReferencedTableNameIndex, foreignKey.GetPkTableName());
					cells.SetValue(ReferencedColumnNameIndex, foreignKey.GetPkColumnName());
					// The label mirrors the chosen direction: 2 becomes Export, anything else
					// Import.
					cells.SetValue(ForeignKeyTypeIndex, fkType == 2 ? "Export" : "Import");
					SetExtraInfoValues(cells, foreignKey);
					ResultEnvelope row = new ResultEnvelope("", new RowContext(false, columnIndex, cells, null));
					ResultRow iterm = new ResultRow2(row, true);
					list.Add(iterm);
				}
				return list;
			}
		}

	}


    /// <summary>
    /// Backs the procedure-parameter list with fifteen fixed columns and no configured columns.
    /// </summary>
    internal sealed class ProcedureParametersSchema : SysTableBase
	{
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int ProcedureNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int DirectionIndex = 4;
		public static readonly int DataTypeIndex = 5;
		public static readonly int DataTypeNameIndex = 6;
		public static readonly int NumericPrecisionIndex = 7;
		public static readonly int LengthIndex = 8;
		public static readonly int NumericScaleIndex = 9;
		public static readonly int IsNullableIndex = 10;
		public static readonly int IsRequiredIndex = 11;
		public static readonly int IsArrayIndex = 12;
		public static readonly int DescriptionIndex = 13;
		public static readonly int OrdinalIndex = 14;

		public ProcedureParametersSchema() : base("sys_procedureparameters")
		{
			// Fixed slots 0 to 14.
			columnOffset = 15;
			configColumns = new ColumnFactory[] { };

			columns = new ColumnInfo[columnOffset + configColumns.Length];
			columns[CatalogNameIndex] = CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
			columns[ProcedureNameIndex] = CreateVarcharColumn(ProcedureNameIndex, "ProcedureName", 512);
			columns[ColumnNameIndex] = CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
			columns[DirectionIndex] = CreateIntColumn(DirectionIndex, "Direction");
			columns[DataTypeIndex] = CreateIntColumn(DataTypeIndex, "DataType");
			columns[DataTypeNameIndex] = CreateVarcharColumn(DataTypeNameIndex, "DataTypeName", 32);
			columns[NumericPrecisionIndex] = CreateIntColumn(NumericPrecisionIndex, "NumericPrecision");
			columns[LengthIndex] = CreateIntColumn(LengthIndex, "Length");
			columns[NumericScaleIndex] = CreateIntColumn(NumericScaleIndex, "NumbericScale");
			columns[IsNullableIndex] = CreateColumn(IsNullableIndex, "IsNullable");
			columns[IsRequiredIndex] = CreateColumn(IsRequiredIndex, "IsRequired");
			columns[IsArrayIndex] = CreateColumn(IsArrayIndex, "IsArray");
			columns[DescriptionIndex] = CreateVarcharColumn(DescriptionIndex, "Description", 512);
			columns[OrdinalIndex] = CreateIntColumn(OrdinalIndex, "Ordinal");
			InitializeColumns();
		}

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement sqlStmt, QueryParameterCollection parameters)
		{
			MongoDbConnection2 ci = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
			SysTableBase.FilterValues catalogName = GetQueryFilter(sqlStmt, "CatalogName", parameters);
			SysTableBase.FilterValues schemaName = GetQueryFilter(sqlStmt, "SchemaName", parameters);
			SysTableBase.FilterValues spName = GetQueryFilter(sqlStmt, "ProcedureName", parameters);
			SysTableBase.FilterValues columnName = GetQueryFilter(sqlStmt, "ColumnName", parameters);
			ParameterQueryOptions opts = new ParameterQueryOptions();
			// Types are resolved, Refresh is off, and the result-set entries are left out of the
			// request.
			opts.ResolveTypes = true;
			opts.Refresh = false;
			opts.IncludeResultSet = false;
			// This local shadows the columns field, so the row width below goes through
			// this.columns.
			SpParameterInfo[] columns;
			try
			{
				columns = ci.ReadProcedureParameterInfos(catalogName.Value, schemaName.Value, spName.Value, opts);
			}
			catch (Exception ex)
			{
				// Fetch failures are rethrown with an empty table name, as in the table and
				// procedure lists.
				throw new ResolverException("", StringUtil.GetErrorMessage(ex), ex);
			}
			if (columns == null)
			{
				return new ItemList<ResultRow>();
			}
			else
			{
				ItemList<ResultRow> list = new ItemList<ResultRow>();
				foreach (SpParameterInfo column in columns)
				{
					RowValues cells = new RowValues(this.columns.Length);
					cells.SetSize(this.columns.Length);
					// client side filtering
					if (catalogName.columnName != null && !StringUtil.IsLike(catalogName.columnName, column.GetCatalogName()) ||
						schemaName.columnName != null && !StringUtil.IsLike(schemaName.columnName, column.GetSchemaName()) ||
						spName.columnName != null && !StringUtil.IsLike(spName.columnName, column.GetProcedureName()) ||
						(columnName.columnName != null && !StringUtil.IsLike(columnName.columnName, column.GetParameterName())) ||
						(columnName.columnName == null && columnName.Value != null && !StringUtil.AreEqual(columnName.Value, column.GetParameterName())))
					{
						// A parameter is skipped when a name pattern fails IsLike. The ColumnName
						// filter is compared with the parameter name: as a pattern when one is
						// set, otherwise by exact equality with its Value.
						continue;
					}

					cells.SetValue(CatalogNameIndex, column.GetCatalogName());
					cells.SetValue(SchemaNameIndex, column.GetSchemaName());
					cells.SetValue(ProcedureNameIndex, column.GetProcedureName());
					cells.SetValue(ColumnNameIndex, column.GetParameterName());
					// Direction is the parameter type written as decimal text.
					cells.SetValue(DirectionIndex, "" + column.GetParamType());
					cells.SetValue(DataTypeIndex, "" + column.GetDataType());
					cells.SetValue(DataTypeNameIndex, column.GetDataTypeName());
					// Unlike the table-column list, precision, length and scale are written
					// unconditionally, so negative values appear as text instead of leaving the
					// cell empty.
					cells.SetValue(NumericPrecisionIndex, "" + column.GetPrecision());
					cells.SetValue(LengthIndex, "" + column.GetColumnSize());
					cells.SetValue(NumericScaleIndex, "" + column.GetScale());
					cells.SetValue(IsNullableIndex, "" + column.GetIsNullable());
					cells.SetValue(IsRequiredIndex, "" + column.GetIsRequired());
					// IsArray comes from the parameter's "IsArray" extra info and defaults to
					// false.
					bool isArray = StringUtil.ToBoolean(column.GetExtraInfo("IsArray"), false);
					cells.SetValue(IsArrayIndex, isArray ? "true" : "false");
					cells.SetValue(DescriptionIndex, column.GetDescription());
					cells.SetValue(OrdinalIndex, "" + column.GetOrdinal());
					SetExtraInfoValues(cells, column);
					ResultEnvelope row = new ResultEnvelope("", new RowContext(false, this.columnIndex, cells, null));
					ResultRow iterm = new ResultRow2(row, true);
					list.Add(iterm);
				}
				return list;
			}
		}

	}
}
