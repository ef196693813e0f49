/*
 * Exposes database metadata as queryable system tables: table columns, key columns, foreign keys,
 * procedure parameters, indexes, connection properties and table types. Every constructor sizes
 * its columns array as fixedColumnCount plus customColumns, fills each fixed slot at the matching
 * index constant, then calls BindColumns. Most BuildRows methods read filter values from the
 * statement and query parameters, fetch metadata through the DataConnection behind
 * MetadataDataAccess2, skip entries the filters reject, and fill one ValueList per kept entry.
 * Every row is wrapped in an RssItem built over the columnMap that BindColumns prepared. Where
 * both a constructor and BuildRows use the index constants, they must agree on each column's
 * position.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using System.Xml.Schema;
using Microsoft.Win32;

namespace SqlFunctions {
	/// <summary>
	/// System table listing the columns of tables, with optional custom columns after the fixed
	/// ones and filtering by pseudo-column, key and column-name flags.
	/// </summary>
	internal sealed class TableColumnsView : SystemTable {
		/// <summary>
		/// Positions of the fixed columns, from 0 through 19; the constructor and BuildRows both
		/// address cells through these, so fixedColumnCount must stay one past the highest index.
		/// </summary>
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
		public static readonly int IsGeneratedColumnIndex = 13;
		public static readonly int IsReadOnlyIndex = 14;
		public static readonly int IsKeyIndex = 15;
		public static readonly int NumericPrecisionIndex = 16;
		public static readonly int IsHiddenIndex = 17;
		public static readonly int IsArrayIndex = 18;
		public static readonly int IsPseudoColumnIndex = 19;

		/// <summary>
		/// Builds the column layout once per instance: custom columns are counted first so the
		/// array can hold them, then each fixed slot is assigned at its index constant.
		/// </summary>
		public TableColumnsView() : base("sys_tablecolumns") {
			this.fixedColumnCount = 20;
			// Custom columns come from DbOptions.CustomizedSysTableColumns and sit after the fixed
			// ones; with three of them the array length is 23, fixed slots take 0-19 and custom
			// slots take 20-22, which this constructor does not assign itself.
			this.customColumns = LoadCustomColumns(DbOptions.CustomizedSysTableColumns);
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			this.columns[CatalogNameIndex] = CreateNameColumn(CatalogNameIndex, "CatalogName", 255);
			this.columns[SchemaNameIndex] = CreateNameColumn(SchemaNameIndex, "SchemaName", 255);
			this.columns[TableNameIndex] = CreateNameColumn(TableNameIndex, "TableName", 512);
			this.columns[ColumnNameIndex] = CreateNameColumn(ColumnNameIndex, "ColumnName", 512);
			this.columns[DataTypeIndex] = CreateDateTimeColumn(DataTypeIndex, "DataType");
			this.columns[DataTypeNameIndex] = CreateNameColumn(DataTypeNameIndex, "DataTypeName", 32);
			this.columns[LengthIndex] = CreateDateTimeColumn(LengthIndex, "Length");
			this.columns[DisplaySizeIndex] = CreateDateTimeColumn(DisplaySizeIndex, "DisplaySize");
			this.columns[NumericScaleIndex] = CreateDateTimeColumn(NumericScaleIndex, "NumericScale");
			this.columns[IsNullableIndex] = CreateTextColumn(IsNullableIndex, "IsNullable");
			this.columns[DescriptionIndex] = CreateNameColumn(DescriptionIndex, "Description", 1024);
			this.columns[OrdinalIndex] = CreateDateTimeColumn(OrdinalIndex, "Ordinal");
			this.columns[IsAutoIncrementIndex] = CreateTextColumn(IsAutoIncrementIndex, "IsAutoIncrement");
			this.columns[IsGeneratedColumnIndex] = CreateTextColumn(IsGeneratedColumnIndex, "IsGeneratedColumn");
			this.columns[IsReadOnlyIndex] = CreateTextColumn(IsReadOnlyIndex, "IsReadOnly");
			this.columns[IsKeyIndex] = CreateTextColumn(IsKeyIndex, "IsKey");
			this.columns[NumericPrecisionIndex] = CreateDateTimeColumn(NumericPrecisionIndex, "NumericPrecision");
			this.columns[IsHiddenIndex] = CreateTextColumn(IsHiddenIndex, "IsHidden");
			this.columns[IsArrayIndex] = CreateTextColumn(IsArrayIndex, "IsArray");
			this.columns[IsPseudoColumnIndex] = CreatePseudoColumn(IsPseudoColumnIndex, "IsPseudoColumn", true);
			// Runs after every fixed slot is assigned, so BindColumns sees the whole fixed layout
			// together with the custom count.
			BindColumns();
		}

		/// <summary>
		/// Queries the connection for column metadata of the filtered catalog, schema and table,
		/// then keeps each column that passes the pseudo-column, key and name filters, in that
		/// order, and emits one row for it.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			string catalog_name = GetFilterValue(sqlStatement, "CatalogName", query_params);
			string schema_name = GetFilterValue(sqlStatement, "SchemaName", query_params);
			string table_name = GetFilterValue(sqlStatement, "TableName", query_params);
			// ColumnName is kept as query parts rather than a plain value because the loop tests
			// ColumnName and Value separately.
			SystemTable.QueryParts column_name_info = CreateQueryParts(sqlStatement, "ColumnName", query_params);
			bool show_pseudo_columns = StringUtil.su(GetFilterValue(sqlStatement, "IsPseudoColumn", query_params), false);
			bool is_key = StringUtil.su(GetFilterValue(sqlStatement, "IsKey", query_params), false);
			// These options go only to QueryColumnInfos; WarnOnly is added below depending on a
			// connection property.
			ValidationOptions grid_opts = new ValidationOptions();
			grid_opts.RequireValue = true;
			grid_opts.CheckRange = false;
			grid_opts.AllowNull = true;
			grid_opts.SkipUnknown = true;
			// The variable holds the negation of ShowAPICallColumn, which defaults to false; so
			// when the property is true the variable is false and WarnOnly gets set, and when it
			// is false or absent WarnOnly stays unset.
			bool show_api_call_columns = !conn.GetBoolProperty("ShowAPICallColumn", false);
			if (!show_api_call_columns) {
				grid_opts.WarnOnly = true;
			}
			// NaturalColumnOrdinal defaults to true and decides below whether Ordinal comes from
			// the metadata or from the row's position among the rows emitted.
			bool natural_ordering = conn.GetBoolProperty("NaturalColumnOrdinal", true);
			ColumnInfo[] columns = null;
			
			// A failing metadata query is only logged; columns stays null and the method returns
			// an empty list, so the caller sees an empty table rather than an exception.
			try {
				columns = conn.QueryColumnInfos(catalog_name, schema_name, table_name, grid_opts);
			}
			catch (Exception ex) {
				conn.WriteLog(ExceptionFormatter.T(ex), 1, "SQL ", "Transc");
			}
			if (columns == null) {
				return new RecordList<IValueNode>();
			}

			// The PseudoColumns connection property, narrowed to table_name, lists the pseudo
			// columns that may still appear when the query does not ask for pseudo columns.
			string pq = conn.GetConnectionProperty("PseudoColumns");
			RecordList<MetaItem> pseudoColumns = SqlSchemaHelper.ExcludeColumnsNamed(pq, table_name);
			RecordList<IValueNode> rows = new RecordList<IValueNode>();

			DataTypeMapper type_converter = conn.GetMetadataSource();

			// Filters run in a fixed order: pseudo-column handling, then the key filter, then the
			// column-name filter; a column skipped by any of them produces no row and does not
			// advance the positional ordinal.
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo info = columns[i];
				bool is_pseudo_column = StringUtil.su(info.GetExtraInfo("IsPseudoColumn"), false);
				// When the IsPseudoColumn filter is on, only pseudo columns survive; otherwise
				// every ordinary column survives and a pseudo column survives only if its name is
				// in pseudoColumns.
				if (show_pseudo_columns) {
					if (!is_pseudo_column) continue;
				}
				else {
					if (is_pseudo_column && !SqlSchemaHelper.HasPseudoColumnNamed(pseudoColumns, info.GetColumnName())) continue;
				}

				// info_is_key is true when the column is flagged as a key or when
				// StringUtil.Xh(info.GetReference()) is false; it drives the key filter and
				// DisplaySize, while the IsKey cell below shows GetIsKey alone, so a kept row can
				// still show IsKey as False.
				bool info_is_key = (info.GetIsKey() || StringUtil.Xh(info.GetReference()) == false);
				// With the IsKey filter on, columns for which info_is_key is false are dropped;
				// with it off no column is dropped here.
				if (is_key == true) {
					if (info_is_key == false) continue;
				}

				// An explicit ColumnName part wins: it is tested with StringUtil.Of and Value is
				// ignored; only when ColumnName is null is a non-null Value tested with
				// StringUtil.sx; with both null every name passes.
				if (column_name_info.ColumnName != null) {
					if (StringUtil.Of(column_name_info.ColumnName, info.GetColumnName()) == false) continue;
				}
				else {
					if (column_name_info.Value != null) {
						if (StringUtil.sx(column_name_info.Value, info.GetColumnName()) == false) continue;
					}
				}

				int dataType = info.GetDataType();
				string dataTypeName = SchemaDefinitions.GetTypeName(info, conn.GetDataTypeExtension());
				int size = info.GetColumnSize();
				int scale = info.GetScale();
				bool is_array = StringUtil.su(info.GetExtraInfo("IsArray"), false);

				// Both calls receive this.columns.Length, which counts custom columns, so the row
				// is as wide as the full layout and WriteExtraInfo can reach slots past the fixed
				// ones.
				ValueList row = new ValueList(this.columns.Length);
				row.y(this.columns.Length);

				row.Ow(CatalogNameIndex, info.GetCatalogName());
				row.Ow(SchemaNameIndex, info.GetSchemaName());
				row.Ow(TableNameIndex, info.GetTableName());
				row.Ow(ColumnNameIndex, info.GetColumnName());
				// Appending "" turns values into strings with C# conversion; bools become "True"
				// or "False", unlike the IsArray and IsPseudoColumn cells below, which use
				// lowercase literals.
				row.Ow(DataTypeIndex, (dataType) + "");
				row.Ow(DataTypeNameIndex, dataTypeName);
				// Size, scale and precision use -1 for an absent value; for -1 the Length,
				// DisplaySize, NumericScale or NumericPrecision cell is never given a value here.
				if (size > -1) row.Ow(LengthIndex, (size) + "");
				// DisplaySize is computed by the connection's metadata source from the data type,
				// the size and info_is_key, not from GetIsKey.
				if (size > -1) row.Ow(DisplaySizeIndex, type_converter.ComputeTypeFlags(dataType, size, info_is_key) + "");
				if (scale > -1) row.Ow(NumericScaleIndex, (scale) + "");
				row.Ow(IsNullableIndex, (info.GetIsNullable()) + "");
				row.Ow(DescriptionIndex, info.GetDescription());
				// With natural ordering off, the ordinal is the number of rows already in rows:
				// three kept columns get 0, 1 and 2 even if skipped columns sat between them.
				int ordinalValue = (natural_ordering ? info.GetOrdinal() : rows.CountItems());
				row.Ow(OrdinalIndex, (ordinalValue) + "");
				row.Ow(IsAutoIncrementIndex, (info.GetIsAutoIncrement()) + "");
				row.Ow(IsGeneratedColumnIndex, (info.GetIsDbGenerated()) + "");
				row.Ow(IsReadOnlyIndex, (info.GetIsReadonly()) + "");
				row.Ow(IsKeyIndex, (info.GetIsKey()) + "");
				if (info.GetPrecision() > -1) row.Ow(NumericPrecisionIndex, (info.GetPrecision()) + "");
				row.Ow(IsHiddenIndex, (info.GetIsHidden()) + "");
				// Both flags were read earlier from extra info and are written as the literals
				// "true" or "false".
				row.Ow(IsArrayIndex, is_array ? "true" : "false");
				row.Ow(IsPseudoColumnIndex, is_pseudo_column ? "true" : "false");
				// Extra info is written after the fixed cells, so any cells it covers are filled
				// from info last.
				WriteExtraInfo(row, info);
				
				// The wrapper ties the row to columnMap, so the row's cell order must follow the
				// index constants bound in the constructor.
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				rows.Add(r1);
			}
			return rows;
		}

	}

	/// <summary>
	/// System table listing key columns and foreign-key columns of tables in one result, with IsKey
	/// and IsForeignKey marking which kind each row is.
	/// </summary>
	internal sealed class KeyColumnsView : SystemTable {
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

		/// <summary>
		/// Twelve fixed columns and no custom ones, so the array length equals fixedColumnCount.
		/// </summary>
		public KeyColumnsView() : base("sys_keycolumns") {
			this.fixedColumnCount = 12;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			columns[CatalogNameIndex] = CreateNameColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateNameColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateNameColumn(TableNameIndex, "TableName", 512);
			columns[ColumnNameIndex] = CreateNameColumn(ColumnNameIndex, "ColumnName", 512);
			columns[IsKeyIndex] = CreateTextColumn(IsKeyIndex, "IsKey");
			columns[IsForeignKeyIndex] = CreateTextColumn(IsForeignKeyIndex, "IsForeignKey");
			columns[PrimaryKeyNameIndex] = CreateNameColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			columns[ForeignKeyNameIndex] = CreateNameColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			columns[ReferencedCatalogNameIndex] = CreateNameColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			columns[ReferencedSchemaNameIndex] = CreateNameColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			columns[ReferencedTableNameIndex] = CreateNameColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			columns[ReferencedColumnNameIndex] = CreateNameColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			BindColumns();
		}

		/// <summary>
		/// Builds up to two passes of rows: key columns from the column metadata and foreign-key
		/// columns from the foreign-key metadata, each pass enabled by the IsKey and IsForeignKey
		/// filters.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			string catalog_name = GetFilterValue(sqlStatement, "CatalogName", query_params);
			string schema_name = GetFilterValue(sqlStatement, "SchemaName", query_params);
			string table_name = GetFilterValue(sqlStatement, "TableName", query_params);
			SystemTable.QueryParts column_name_info = CreateQueryParts(sqlStatement, "ColumnName", query_params);
			string is_foreign_key = GetFilterValue(sqlStatement, "IsForeignKey", query_params);
			string is_key = GetFilterValue(sqlStatement, "IsKey", query_params);

			// grid_pk comes from the IsForeignKey filter and gates the foreign-key pass; grid_fk
			// comes from the IsKey filter and gates the key-column pass.
			bool grid_pk;
			bool grid_fk;

			// Neither filter given: both passes run. Only IsForeignKey given: the key pass is off
			// and the foreign pass follows that filter. Only IsKey given: the foreign pass is off
			// and the key pass follows that filter. Both given: each pass follows its own filter.
			if (is_foreign_key != null && is_key != null) {
				grid_pk = StringUtil.su(is_foreign_key, false);
				grid_fk = StringUtil.su(is_key, false);
			} else {
				if (is_foreign_key != null && is_key == null) {
					grid_pk = StringUtil.su(is_foreign_key, false);
					grid_fk = false;
				} else {
					if (is_foreign_key == null && is_key != null) {
						grid_pk = false;
						grid_fk = StringUtil.su(is_key, true);
					} else {
						grid_pk = true;
						grid_fk = true;
					}
				}
			}

			RecordList<IValueNode> rows = new RecordList<IValueNode>();

			// Key-column pass: only columns with GetIsKey set are kept, then the ColumnName part,
			// or failing that the Value part, narrows them by name.
			if (grid_fk) {
				ValidationOptions grid_opts = new ValidationOptions();
				grid_opts.RequireValue = true;
				grid_opts.CheckRange = false;
				grid_opts.AllowNull = true;
				grid_opts.SkipUnknown = true;

				// The try spans the whole pass, so an exception logs and stops adding key rows
				// while rows already added stay and the foreign pass still runs.
				try {
					ColumnInfo[] columns = conn.QueryColumnInfos(catalog_name, schema_name, table_name, grid_opts);
					if (columns != null) {
						for (int i = 0; i < columns.Length; i++) {
							ColumnInfo info = columns[i];
							if (!info.GetIsKey()) continue;
							if (column_name_info.ColumnName != null) {
								if (StringUtil.Of(column_name_info.ColumnName, info.GetColumnName()) == false) continue;
							} else if (column_name_info.Value != null) {
								if (StringUtil.sx(column_name_info.Value, info.GetColumnName()) == false) continue;
							}

							ValueList row = new ValueList(this.columns.Length);
							row.y(this.columns.Length);
							row.Ow(CatalogNameIndex, info.GetCatalogName());
							row.Ow(SchemaNameIndex, info.GetSchemaName());
							row.Ow(TableNameIndex, info.GetTableName());
							row.Ow(ColumnNameIndex, info.GetColumnName());
							// Rows from this pass always carry IsKey "true" and IsForeignKey
							// "false"; the foreign pass writes the reverse.
							row.Ow(IsKeyIndex, "true");
							row.Ow(IsForeignKeyIndex, "false");
							// The as cast yields null when the extra info is missing or not a
							// string; the PrimaryKeyName cell is written only when
							// StringUtil.Xh(pkName) is false.
							string pkName = (info.GetExtraInfo("PrimaryKeyName") as System.String);
							if (StringUtil.Xh(pkName) == false) row.Ow(PrimaryKeyNameIndex, pkName);
							// Foreign-key and referenced cells are given null explicitly, since
							// this pass has no foreign-key data.
							row.Ow(ForeignKeyNameIndex, null);
							row.Ow(ReferencedCatalogNameIndex, null);
							row.Ow(ReferencedSchemaNameIndex, null);
							row.Ow(ReferencedTableNameIndex, null);
							row.Ow(ReferencedColumnNameIndex, null);
							WriteExtraInfo(row, info);
							
							IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
							rows.Add(r1);
						}
					}
				}
				catch (Exception ex) {
					conn.WriteLog(ExceptionFormatter.T(ex), 1, "SQL ", "Transc");
				}
			}
			// Foreign-key pass: passes the value 1, which ForeignKeysView labels
			// FOREIGNKEY_TYPE_IMPORT; the ColumnName filter is not applied here, so every returned
			// foreign key becomes a row.
			if (grid_pk) {
				try {
					ForeignKeyInfo[] foreignKeys = conn.QueryForeignKeys(catalog_name, schema_name, table_name, 1);
					if (foreignKeys != null) {
						for (int i = 0; i < foreignKeys.Length; i++) {
							var fkInfo = foreignKeys[i];
							ValueList row = new ValueList(this.columns.Length);
							row.y(this.columns.Length);
							row.Ow(CatalogNameIndex, (fkInfo.GetFkCatalogName()));
							row.Ow(SchemaNameIndex, fkInfo.GetFkSchemaName());
							row.Ow(TableNameIndex, fkInfo.GetFkTableName());
							row.Ow(ColumnNameIndex, fkInfo.GetFkColumnName());
							row.Ow(IsKeyIndex, "false");
							row.Ow(IsForeignKeyIndex, "true");
							row.Ow(PrimaryKeyNameIndex, fkInfo.GetPkName());
							row.Ow(ForeignKeyNameIndex, fkInfo.GetFkName());
							string pkCatalog = fkInfo.GetPkCatalogName();
							// A null referenced catalog or schema is replaced by the connection's
							// own catalog or schema name.
							row.Ow(ReferencedCatalogNameIndex, (pkCatalog != null) ? (pkCatalog) : (conn.GetCatalogName()));
							string pkSchema = fkInfo.GetPkSchemaName();
							row.Ow(ReferencedSchemaNameIndex, (pkSchema != null )? pkSchema : conn.GetSchemaName());
							row.Ow(ReferencedTableNameIndex, fkInfo.GetPkTableName());
							row.Ow(ReferencedColumnNameIndex, fkInfo.GetPkColumnName());
							WriteExtraInfo(row, fkInfo);
							
							IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
							rows.Add(r1);
						}

					}
				}
				catch (Exception ex) {
					conn.WriteLog(ExceptionFormatter.T(ex), 1, "SQL ", "Transc");
				}
			}
			// Key-column rows always come before foreign-key rows; a failing pass contributes only
			// the rows it added before the failure.
			return rows;
		}

	}

	/// <summary>
	/// System table of foreign keys seen from either side: imported keys of a table, or exported
	/// keys that reference it, chosen by the ForeignKeyType filter.
	/// </summary>
	internal sealed class ForeignKeysView : SystemTable {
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

		/// <summary>
		/// Eleven fixed columns, the last holding the direction label written by BuildRows.
		/// </summary>
		public ForeignKeysView() : base("sys_foreignkeys") {
			this.fixedColumnCount = 11;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			columns[CatalogNameIndex] = CreateNameColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateNameColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateNameColumn(TableNameIndex, "TableName", 512);
			columns[ColumnNameIndex] = CreateNameColumn(ColumnNameIndex, "ColumnName", 512);
			columns[PrimaryKeyNameIndex] = CreateNameColumn(PrimaryKeyNameIndex, "PrimaryKeyName", 255);
			columns[ForeignKeyNameIndex] = CreateNameColumn(ForeignKeyNameIndex, "ForeignKeyName", 255);
			columns[ReferencedCatalogNameIndex] = CreateNameColumn(ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
			columns[ReferencedSchemaNameIndex] = CreateNameColumn(ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
			columns[ReferencedTableNameIndex] = CreateNameColumn(ReferencedTableNameIndex, "ReferencedTableName", 512);
			columns[ReferencedColumnNameIndex] = CreateNameColumn(ReferencedColumnNameIndex, "ReferencedColumnName", 512);
			columns[ForeignKeyTypeIndex] = CreateNameColumn(ForeignKeyTypeIndex, "ForeignKeyType", 20);
			BindColumns();
		}

		/// <summary>
		/// Picks a direction, queries foreign keys with the matching filter values, filters the
		/// result again on name parts, and writes one row per foreign key.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			// fk_type is passed through the SqlTextBuilder and StringUtil.Os before the comparison
			// below, and the builder's text replaces it.
			string fk_type = GetFilterValue(sqlStatement, "ForeignKeyType", query_params);
			SqlTextBuilder parser = new SqlTextBuilder();
			StringUtil.Os(fk_type, parser);
			fk_type = parser.ToString();
			SystemTable.QueryParts info_catalog;
			SystemTable.QueryParts info_schema;
			SystemTable.QueryParts info_table;
			int type;
			// When fk_type matches FOREIGNKEY_TYPE_EXPORT, type 2 is used and the filters come
			// from the Referenced* columns; any other value, including no filter, gives type 1
			// with filters from the CatalogName, SchemaName and TableName columns.
			if (StringUtil.sx("FOREIGNKEY_TYPE_EXPORT", fk_type)) {
				type = 2;
				info_catalog = CreateQueryParts(sqlStatement, "ReferencedCatalogName", query_params);
				info_schema = CreateQueryParts(sqlStatement, "ReferencedSchemaName", query_params);
				info_table = CreateQueryParts(sqlStatement, "ReferencedTableName", query_params);
			} else {
				type = 1;
				info_catalog = CreateQueryParts(sqlStatement, "CatalogName", query_params);
				info_schema = CreateQueryParts(sqlStatement, "SchemaName", query_params);
				info_table = CreateQueryParts(sqlStatement, "TableName", query_params);
			}

			ForeignKeyInfo[] foreignKeys = null;
			try {
				// Only the Value parts reach the query; the ColumnName parts are applied to the
				// returned keys in the loop below.
				foreignKeys = conn.QueryForeignKeys(info_catalog.Value, info_schema.Value, info_table.Value, type);
			}
			catch (Exception ex) {
				conn.WriteLog(ExceptionFormatter.T(ex), 1, "SQL ", "Transc");
			}
			if (foreignKeys == null) {
				return new RecordList<IValueNode>();
			}
			RecordList<IValueNode> rows = new RecordList<IValueNode>();

			for (int i = 0; i < foreignKeys.Length; i++) {
				var fkInfo = foreignKeys[i];
				// Catalog and schema parts are always compared with the foreign-key side's names,
				// while the table part is compared with the referenced table for type 2 and the
				// foreign-key table for type 1.
				if (info_catalog.ColumnName != null) {
					if (StringUtil.Of(info_catalog.ColumnName, fkInfo.GetFkCatalogName()) == false) continue;
				}
				if (info_table.ColumnName != null) {
					if (StringUtil.Of(info_table.ColumnName, (type == 2) ? fkInfo.GetPkTableName() : fkInfo.GetFkTableName()) == false) continue;
				}
				// The schema test is skipped when the foreign-key schema is null, so such keys
				// pass whatever schema was asked for.
				if (info_schema.ColumnName != null && fkInfo.GetFkSchemaName() != null) {
					if (StringUtil.Of(info_schema.ColumnName, fkInfo.GetFkSchemaName()) == false) continue;
				}

				ValueList row = new ValueList(columns.Length);
				row.y(columns.Length);
				row.Ow(CatalogNameIndex, fkInfo.GetFkCatalogName());
				row.Ow(SchemaNameIndex, fkInfo.GetFkSchemaName());
				row.Ow(TableNameIndex, fkInfo.GetFkTableName());
				row.Ow(ColumnNameIndex, fkInfo.GetFkColumnName());
				row.Ow(PrimaryKeyNameIndex, fkInfo.GetPkName());
				row.Ow(ForeignKeyNameIndex, fkInfo.GetFkName());
				string pk_cat = fkInfo.GetPkCatalogName();
				// A null referenced catalog or schema falls back to the connection's catalog or
				// schema name.
				row.Ow(ReferencedCatalogNameIndex, (pk_cat != null) ? pk_cat : conn.GetCatalogName());
				string pk_schema = fkInfo.GetPkSchemaName();
				row.Ow(ReferencedSchemaNameIndex, (pk_schema != null) ? pk_schema : conn.GetSchemaName());
				row.Ow(ReferencedTableNameIndex, fkInfo.GetPkTableName());
				row.Ow(ReferencedColumnNameIndex, fkInfo.GetPkColumnName());
				// The label mirrors the direction chosen above, so rows from an export query read
				// FOREIGNKEY_TYPE_EXPORT and all others FOREIGNKEY_TYPE_IMPORT.
				row.Ow(ForeignKeyTypeIndex, (type == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
				WriteExtraInfo(row, fkInfo);
				
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				rows.Add(r1);
			}
			return rows;
		}

	}

	/// <summary>
	/// System table of stored-procedure parameters, filtered by catalog, schema, procedure name and
	/// parameter name.
	/// </summary>
	internal sealed class ProcedureParametersView : SystemTable {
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

		/// <summary>
		/// Fifteen fixed columns and no custom ones.
		/// </summary>
		public ProcedureParametersView() : base("sys_procedureparameters") {
			this.fixedColumnCount = 15;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			columns[CatalogNameIndex] = CreateNameColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateNameColumn(SchemaNameIndex, "SchemaName", 255);
			columns[ProcedureNameIndex] = CreateNameColumn(ProcedureNameIndex, "ProcedureName", 512);
			columns[ColumnNameIndex] = CreateNameColumn(ColumnNameIndex, "ColumnName", 512);
			columns[DirectionIndex] = CreateDateTimeColumn(DirectionIndex, "Direction");
			columns[DataTypeIndex] = CreateDateTimeColumn(DataTypeIndex, "DataType");
			columns[DataTypeNameIndex] = CreateNameColumn(DataTypeNameIndex, "DataTypeName", 32);
			columns[NumericPrecisionIndex] = CreateDateTimeColumn(NumericPrecisionIndex, "NumericPrecision");
			columns[LengthIndex] = CreateDateTimeColumn(LengthIndex, "Length");
			columns[NumericScaleIndex] = CreateDateTimeColumn(NumericScaleIndex, "NumbericScale");
			columns[IsNullableIndex] = CreateTextColumn(IsNullableIndex, "IsNullable");
			columns[IsRequiredIndex] = CreateTextColumn(IsRequiredIndex, "IsRequired");
			columns[IsArrayIndex] = CreateTextColumn(IsArrayIndex, "IsArray");
			columns[DescriptionIndex] = CreateNameColumn(DescriptionIndex, "Description", 512);
			columns[OrdinalIndex] = CreateDateTimeColumn(OrdinalIndex, "Ordinal");
			BindColumns();
		}

		/// <summary>
		/// Queries parameter metadata for the filtered procedure and writes one row per parameter
		/// whose name passes the ColumnName filter.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			string catalog_name = GetFilterValue(sqlStatement, "CatalogName", query_params);
			string schema_name = GetFilterValue(sqlStatement, "SchemaName", query_params);
			string procedure_name = GetFilterValue(sqlStatement, "ProcedureName", query_params);
			SystemTable.QueryParts column_name_info = CreateQueryParts(sqlStatement, "ColumnName", query_params);
			// These execution options go only to QueryProcedureParameterInfos.
			ExecutionOptions2 ae_opts = new ExecutionOptions2();
			ae_opts.Retry = true;
			ae_opts.Buffered = false;
			ae_opts.LogQueries = false;
			ae_opts.Profile = true;
			SpParameterInfo[] spParameters = null;

			// Unlike the column and foreign-key views, a failure here is rethrown as a
			// LogException carrying the original exception, so the caller sees the error instead
			// of an empty table.
			try {
				spParameters = conn.QueryProcedureParameterInfos(catalog_name, schema_name, procedure_name, ae_opts);
			}
			catch (Exception ex) {
				throw new LogException("", StringUtil.qD(ex), ex);
			}
			if (spParameters == null) {
				return new RecordList<IValueNode>();
			}

			RecordList<IValueNode> rows = new RecordList<IValueNode>();
			for (int i = 0; i < spParameters.Length; i++) {
				var p = spParameters[i];
				// The row is allocated before the name filter, so a skipped parameter simply
				// leaves its row unused.
				ValueList row = new ValueList(columns.Length);
				row.y(columns.Length);

				// ColumnName takes precedence over Value, matched against the parameter name, as
				// in the column views.
				if (column_name_info.ColumnName != null) {
					if (StringUtil.Of(column_name_info.ColumnName, p.GetParameterName()) == false) continue;
				} else if (column_name_info.Value != null) {
					if (StringUtil.sx(column_name_info.Value, p.GetParameterName()) == false) continue;
				}

				row.Ow(CatalogNameIndex, p.GetCatalogName());
				row.Ow(SchemaNameIndex, p.GetSchemaName());
				row.Ow(ProcedureNameIndex, p.GetProcedureName());
				row.Ow(ColumnNameIndex, p.GetParameterName());
				// Numeric and boolean values are formatted with string.Format so every cell
				// receives a string.
				row.Ow(DirectionIndex, string.Format("{0}", p.GetParamType()));
				row.Ow(DataTypeIndex, string.Format("{0}", p.GetDataType()));
				row.Ow(DataTypeNameIndex, p.GetDataTypeName());
				row.Ow(NumericPrecisionIndex, string.Format("{0}", p.GetPrecision()));
				row.Ow(LengthIndex, string.Format("{0}", p.GetColumnSize()));
				row.Ow(NumericScaleIndex, string.Format("{0}", p.GetScale()));
				row.Ow(IsNullableIndex, string.Format("{0}", p.GetIsNullable()));
				row.Ow(IsRequiredIndex, string.Format("{0}", p.GetIsRequired()));
				// IsArray comes from extra info and is written as a lowercase literal, while
				// IsNullable and IsRequired use string.Format.
				bool is_array = StringUtil.su(p.GetExtraInfo("IsArray"), false);
				row.Ow(IsArrayIndex, is_array ? ("true") : ("false"));
				row.Ow(DescriptionIndex, p.GetDescription());
				row.Ow(OrdinalIndex, string.Format("{0}", p.GetOrdinal()));
				WriteExtraInfo(row, p);
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				rows.Add(r1);
			}
			return rows;
		}
	}

	/// <summary>
	/// System table of index columns for the filtered catalog, schema and table.
	/// </summary>
	internal sealed class IndexesView : SystemTable {
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int IndexNameIndex = 3;
		public static readonly int ColumnNameIndex = 4;
		public static readonly int IsUniqueIndex = 5;
		public static readonly int IsPrimaryIndex = 6;
		public static readonly int TypeIndex = 7;
		public static readonly int SortOrderIndex = 8;
		public static readonly int OrdinalPositionIndex = 9;

		/// <summary>
		/// Ten fixed columns; Type and Ordinal_Position are created through CreateSmallIntColumn,
		/// the rest through the name and text helpers.
		/// </summary>
		public IndexesView() : base("sys_indexes") {
			this.fixedColumnCount = 10;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			columns[CatalogNameIndex] = CreateNameColumn(CatalogNameIndex, "CatalogName", 255);
			columns[SchemaNameIndex] = CreateNameColumn(SchemaNameIndex, "SchemaName", 255);
			columns[TableNameIndex] = CreateNameColumn(TableNameIndex, "TableName", 512);
			columns[IndexNameIndex] = CreateNameColumn(IndexNameIndex, "IndexName", 255);
			columns[ColumnNameIndex] = CreateNameColumn(ColumnNameIndex, "ColumnName", 255);
			columns[IsUniqueIndex] = CreateTextColumn(IsUniqueIndex, "IsUnique");
			columns[IsPrimaryIndex] = CreateTextColumn(IsPrimaryIndex, "IsPrimary");
			columns[TypeIndex] = CreateSmallIntColumn(TypeIndex, "Type");
			columns[SortOrderIndex] = CreateNameColumn(SortOrderIndex, "SortOrder", 255);
			columns[OrdinalPositionIndex] = CreateSmallIntColumn(OrdinalPositionIndex, "Ordinal_Position");
			BindColumns();
		}

		/// <summary>
		/// Passes the three filter values straight to QueryIndexInfos and writes one row per
		/// returned entry with no further filtering, so ColumnName or IndexName conditions do not
		/// narrow the list here.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			string catalog_name = GetFilterValue(sqlStatement, "CatalogName", query_params);
			string schema_name = GetFilterValue(sqlStatement, "SchemaName", query_params);
			string table_name = GetFilterValue(sqlStatement, "TableName", query_params);
			// These cache options go only to QueryIndexInfos.
			CacheOptions2 grid_opts = new CacheOptions2();
			grid_opts.Enabled = false;
			grid_opts.Refresh = false;
			grid_opts.Persist = true;
			grid_opts.Shared = true;

			IndexInfo[] indexInfo;
			// A failure is rethrown as a LogException, as in ProcedureParametersView.
			try {
				indexInfo = conn.QueryIndexInfos(catalog_name, schema_name, table_name, grid_opts);
			}
			catch (Exception ex) {
				throw new LogException("", StringUtil.qD(ex), ex);
			}

			if (indexInfo == null) {
				return new RecordList<IValueNode>();
			}
			RecordList<IValueNode> rows = new RecordList<IValueNode>();
			for (int i = 0; i < indexInfo.Length; i++) {
				IndexInfo info = indexInfo[i];
				ValueList row = new ValueList(columns.Length);
				row.y(columns.Length);
				row.Ow(CatalogNameIndex, (info.GetCatalogName()));
				row.Ow(SchemaNameIndex, info.GetSchemaName());
				row.Ow(TableNameIndex, info.GetTableName());
				row.Ow(IndexNameIndex, info.GetIndexName());
				row.Ow(ColumnNameIndex, info.GetColumnName());
				row.Ow(IsUniqueIndex, string.Format("{0}", info.GetIsUnique()));
				row.Ow(IsPrimaryIndex, string.Format("{0}", info.GetIsprimary()));
				row.Ow(TypeIndex, string.Format("{0}", info.GetType()));
				row.Ow(SortOrderIndex, info.GetSortOrder());
				row.Ow(OrdinalPositionIndex, string.Format("{0}", info.GetOrdinal()));
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				rows.Add(r1);
			}
			return rows;
		}
	}

	/// <summary>
	/// System table describing connection properties for a platform, either the session properties
	/// alone or the full property list with masking and visibility rules.
	/// </summary>
	internal sealed class ConnectionPropsView : SystemTable {
		public static readonly int NameIndex = 0;
		public static readonly int ShortDescriptionIndex = 1;
		public static readonly int TypeIndex = 2;
		public static readonly int ValuesIndex = 3;
		public static readonly int DefaultIndex = 4;
		public static readonly int CategoryIndex = 5;
		public static readonly int RequiredIndex = 6;
		public static readonly int ValueIndex = 7;
		public static readonly int IsSessionPropertyIndex = 8;
		public static readonly int SensitivityIndex = 9;
		public static readonly int PropertyNameIndex = 10;
		public static readonly int OrdinalIndex = 11;
		public static readonly int CatOrdinalIndex = 12;
		public static readonly int HierarchyIndex = 13;
		public static readonly int VisibleIndex = 14;
		public static readonly int EtcIndex = 15;

		/// <summary>
		/// Sixteen fixed columns; Ordinal and CatOrdinal use CreateDateTimeColumn and the rest use
		/// name or text columns.
		/// </summary>
		public ConnectionPropsView() : base("sys_connection_props") {
			this.fixedColumnCount = 16;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			columns[NameIndex] = CreateNameColumn(NameIndex, "Name", 255);
			columns[ShortDescriptionIndex] = CreateNameColumn(ShortDescriptionIndex, "ShortDescription", 2000);
			columns[TypeIndex] = CreateNameColumn(TypeIndex, "Type", 255);
			columns[ValuesIndex] = CreateNameColumn(ValuesIndex, "Values", 2000);
			columns[DefaultIndex] = CreateNameColumn(DefaultIndex, "Default", 2000);
			columns[CategoryIndex] = CreateNameColumn(CategoryIndex, "Category", 255);
			columns[RequiredIndex] = CreateTextColumn(RequiredIndex, "Required");
			columns[ValueIndex] = CreateNameColumn(ValueIndex, "Value", 255);
			columns[IsSessionPropertyIndex] = CreateNameColumn(IsSessionPropertyIndex, "IsSessionProperty", 255);
			columns[SensitivityIndex] = CreateNameColumn(SensitivityIndex, "Sensitivity", 255);
			columns[PropertyNameIndex] = CreateNameColumn(PropertyNameIndex, "PropertyName", 255);
			columns[OrdinalIndex] = CreateDateTimeColumn(OrdinalIndex, "Ordinal");
			columns[CatOrdinalIndex] = CreateDateTimeColumn(CatOrdinalIndex, "CatOrdinal");
			columns[HierarchyIndex] = CreateNameColumn(HierarchyIndex, "Hierarchy", 255);
			columns[VisibleIndex] = CreateTextColumn(VisibleIndex, "Visible");
			columns[EtcIndex] = CreateNameColumn(EtcIndex, "ETC", 2000);
			BindColumns();
		}

		/// <summary>
		/// Reads the provider's property cursor for the platform and writes one row per property
		/// that survives the session, OEM and visibility checks.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			RecordList<IValueNode> rows = new RecordList<IValueNode>();
			// platform comes from the platform filter, passed to StringUtil.sR together with
			// "ado".
			string platform = StringUtil.sR(GetFilterValue(sqlStatement, "platform", query_params), "ado");
			// The IsSessionProperty filter picks between the session-only branch and the full
			// listing.
			bool session_only = StringUtil.su(GetFilterValue(sqlStatement, "IsSessionProperty", query_params), false);
			if (session_only) {
				// In the session branch real values are read only when the connection reports a
				// valid OEM key; otherwise every value is shown as "*****".
				bool iRouteToApiServer = conn.HasValidOemKey();
				ValueCursor info = ProviderConfig.GetProvider(platform);
				// An unknown platform yields no cursor and an empty table.
				if (info == null) {
					return new RecordList<IValueNode>();
				}
				while (info.Advance()) {
					// Entries are skipped when StringUtil.su of cursor field 13 with false is
					// false; the full listing reads the same field as propMasked.
					if (StringUtil.su(info.GetValue(13), false) == false) continue;
					string propName = info.GetValue(0);
					string propValue;
					if (iRouteToApiServer) {
						propValue = conn.GetConnectionProperty(propName);
					} else {
						propValue = "*****";
					}
					ValueList row = new ValueList(columns.Length);
					row.y(columns.Length);
					row.Ow(NameIndex, propName);
					// Session rows get fixed text for description, type and required flag, and are
					// marked not visible, since the cursor supplies only the name here.
					row.Ow(ShortDescriptionIndex, "This is a session property, used to save information about this connection.");
					row.Ow(TypeIndex, "String");
					row.Ow(ValuesIndex, "");
					row.Ow(DefaultIndex, "");
					row.Ow(CategoryIndex, "");
					row.Ow(RequiredIndex, "false");
					row.Ow(ValueIndex, propValue);
					row.Ow(IsSessionPropertyIndex, "true");
					row.Ow(SensitivityIndex, null);
					row.Ow(PropertyNameIndex, propName);
					row.Ow(OrdinalIndex, null);
					row.Ow(CatOrdinalIndex, null);
					row.Ow(HierarchyIndex, null);
					row.Ow(VisibleIndex, "false");
					row.Ow(EtcIndex, null);
					

					IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					rows.Add(r1);
				}
			} else {
				// includeinvisible lets the full listing keep entries that info.ReadFlag rejects.
				bool includeinvisible = StringUtil.su(GetFilterValue(sqlStatement, "includeinvisible", query_params), false);
				ValueCursor info = ProviderConfig.GetProvider(platform);
				if (info == null) {
					return new RecordList<IValueNode>();
				}
				string[] apiOnly = null;
				// Only for the apiserver platform does the exception list hold "RTK"; for every
				// other platform apiOnly stays null and no entry is exempted.
				if (StringUtil.sx("apiserver", platform)) apiOnly = new string[] { "RTK" };
				while (info.Advance()) {
					string propName = info.GetValue(0);
					bool propMasked = StringUtil.su(info.GetValue(13), false);
					// Properties the connection treats as OEM properties are skipped unless their
					// name is in apiOnly.
					if (conn.IsOemProperty(propName)) {
						if (apiOnly == null || StringUtil.sh(apiOnly, propName) == -1) continue;
					}
					string propValue;
					// Masked and password properties show "*****" unless propMasked is set, in
					// which case the stored value is read.
					if (!propMasked && (conn.IsMaskedProperty(propName) || conn.IsPasswordProperty(propName))) {
						propValue = "*****";
					} else {
						propValue = conn.GetConnectionProperty(propName);
					}
					// The value is fetched before this check, but an entry that ReadFlag rejects
					// is still dropped unless includeinvisible is set or its name is in apiOnly.
					if (!includeinvisible && !info.ReadFlag()) {
						if (apiOnly == null || StringUtil.sh(apiOnly, propName) == -1) continue;
					}
					ValueList row = new ValueList(columns.Length);
					row.y(columns.Length);
					// Cursor fields do not follow column order: field 1 fills Name, 5
					// ShortDescription, 2 Type, 4 Values, 3 Default, and PropertyName takes field
					// 0.
					row.Ow(NameIndex, info.GetValue(1));
					row.Ow(ShortDescriptionIndex, info.GetValue(5));
					row.Ow(TypeIndex, info.GetValue(2));
					row.Ow(ValuesIndex, info.GetValue(4));
					row.Ow(DefaultIndex, info.GetValue(3));
					row.Ow(CategoryIndex, info.GetValue(7));
					row.Ow(RequiredIndex, info.GetValue(6));
					row.Ow(ValueIndex, propValue);
					row.Ow(IsSessionPropertyIndex, info.GetValue(13));
					row.Ow(SensitivityIndex, info.GetValue(9));
					row.Ow(PropertyNameIndex, propName);
					string pOrd = info.GetValue(10);
					// The ordinal cells get null when StringUtil.Xh accepts the cursor value,
					// otherwise the value as read.
					if (StringUtil.Xh(pOrd)) row.Ow(OrdinalIndex, null); else row.Ow(OrdinalIndex, pOrd);
					string pCatOrd = info.GetValue(11);
					if (StringUtil.Xh(pCatOrd)) row.Ow(CatOrdinalIndex, null); else row.Ow(CatOrdinalIndex, pCatOrd);
					row.Ow(HierarchyIndex, info.GetValue(12));
					row.Ow(VisibleIndex, info.GetValue(8));
					row.Ow(EtcIndex, info.GetValue(14));
					

					IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
					rows.Add(r1);
				}
			}
			return rows;
		}

	}

	/// <summary>
	/// System table listing the table types and view types the connection supports.
	/// </summary>
	internal sealed class TableTypesView : SystemTable {
		public static readonly int NameIndex = 0;
		public static readonly int TypeIndex = 1;

		/// <summary>
		/// Two fixed columns, built with MetaInfo directly instead of the Create helpers.
		/// </summary>
		public TableTypesView() : base("sys_tableTypes") {
			this.fixedColumnCount = 2;
			this.customColumns = new ColumnDefinition[0];
			this.columns = new ColumnInfo[fixedColumnCount + customColumns.Length];
			// Both columns share every constructor argument except the index and the name.
			columns[NameIndex] = new MetaInfo(NameIndex, "EvdeFen", "Elasticsearch", SystemName, SystemName, "Name", "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			columns[TypeIndex] = new MetaInfo(TypeIndex, "EvdeFen", "Elasticsearch", SystemName, SystemName, "Type", "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			BindColumns();
		}

		/// <summary>
		/// Asks the connection's table-type extension for its table and view type names, falling
		/// back to TABLE and VIEW, and writes one row per name.
		/// </summary>
		public override RecordList<IValueNode> BuildRows(IDataAccess accessor, SqlQueryStatement sqlStatement, QueryParameterCollection query_params) {
			DataConnection conn = (DataConnection)((MetadataDataAccess2)accessor).GetConnection();
			ITableTypeExtension te = conn.GetTableTypeExtension();

			string[] sTableType;
			string[] sViewTypes;

			// Without an extension the result has exactly two rows, TABLE and VIEW.
			if (te != null) {
				sTableType = te.GetTableTypes();
				sViewTypes = te.GetViewTypes();
			}
			else {
				sTableType = new string[] { "TABLE" };
				sViewTypes = new string[] { "VIEW" };			
			}

			RecordList<IValueNode> tableTypes = new RecordList<IValueNode>();
			// Rows are built by appending in column order, so Name must come first and Type
			// second; table types are listed first, each with Type "TABLE", then view types with
			// "VIEW". With tables {A} and views {B, C}, the rows are (A, TABLE), (B, VIEW), (C,
			// VIEW).
			for (int i = 0; i < sTableType.Length; i++) {
				ValueList row = new ValueList(columns.Length);
				row.Add(sTableType[i]);
				row.Add("TABLE");
				
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				tableTypes.Add(r1);			
			}

			for (int i = 0; i < sViewTypes.Length; i++) {
				ValueList row = new ValueList(columns.Length);
				row.Add(sViewTypes[i]);
				row.Add("VIEW");
				IValueNode r1 = new RssItem(new AttributeItem("", new ColumnSpec3(false, this.columnMap, row, null)), true);
				tableTypes.Add(r1);			
			}
			
			return tableTypes;
		}
	}
}
