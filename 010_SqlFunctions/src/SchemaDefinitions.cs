/*
 * Describes the column layouts of schema collections (tables, views, columns, routines,
 * parameters, indexes, index columns, foreign keys, metadata collections, restrictions, reserved
 * words and data types) as static ColumnDefinition4 arrays, and turns engine result sets and
 * column metadata into System.Data.DataTable objects. ReadResultSet copies every row of an
 * IResultSet into a table built from the result set's metadata, converting date and time values
 * through ToDateTime and ToTimeSpan. BuildColumnSchemaTable turns a ColumnInfo array into one row
 * per column, laid out by ColumnInfoSchema. Both depend on GetClrType to map integer type codes
 * (DbType values plus -99 and 1001) to CLR types, and it throws for any other code. The remaining
 * static helpers derive default lengths, precisions and scales per type code, map between type
 * codes, SQL type names and CLR types, and coerce raw values to DateTime, TimeSpan and Guid.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.CodeDom;
using EvdeFen.Sql;

using SqlFunctions;

namespace SqlFunctions {
	internal class SchemaDefinitions {

	/// <summary>
	/// Formula instances shared by the column definitions below; each is created once, and the same
	/// object goes to every definition that uses it, e.g. unicodeTypeNameFormula serves
	/// CHARACTER_SET_NAME in both ColumnsSchema and ParametersSchema. Static field initializers run
	/// in textual order, so these fields must stay above the arrays that reference them, or those
	/// arrays would receive null.
	/// </summary>
	static EvdeFen.Sql.IFormula parameterDirectionFormula = new SqlFunctions.ParameterDirectionFormula();

	static EvdeFen.Sql.IFormula tableTypeFormula = new SqlFunctions.TableTypeFormula();

	static EvdeFen.Sql.IFormula numericPrecisionFormula = new SqlFunctions.NumericPrecisionFormula();

	static EvdeFen.Sql.IFormula numericScaleFormula = new SqlFunctions.NumericScaleFormula();

	static EvdeFen.Sql.IFormula numericPrecisionDefaultFormula = new SqlFunctions.NumericPrecisionDefaultFormula();

	static EvdeFen.Sql.IFormula precisionFormula = new SqlFunctions.PrecisionFormula();

	static EvdeFen.Sql.IFormula numericScaleAltFormula = new SqlFunctions.NumericScaleAltFormula();

	static EvdeFen.Sql.IFormula numericPrecisionFallbackFormula = new SqlFunctions.NumericPrecisionFallbackFormula();

	static EvdeFen.Sql.IFormula characterMaxLengthFormula = new SqlFunctions.CharacterMaxLengthFormula();

	static EvdeFen.Sql.IFormula unicodeTypeNameFormula = new SqlFunctions.UnicodeTypeNameFormula();
	/// <summary>
	/// One ColumnOrdinalComparer, created when the class is initialized and shared through this
	/// static field.
	/// </summary>
	internal static SqlFunctions.ColumnOrdinalComparer Cache = new SqlFunctions.ColumnOrdinalComparer();
	internal static string SchemaTableName = "SchemaTable";
	/// <summary>
	/// Column names of the data types collection; DataTypesSchema is built from these same
	/// constants, so changing a value renames the matching column there and in any code that reads
	/// rows by the constant.
	/// </summary>
	internal static readonly string TypeNameKey = "TypeName";
	internal static readonly string ProviderDbTypeKey = "ProviderDbType";
	internal static readonly string ColumnSizeKey = "ColumnSize";
	internal static readonly string CreateFormatKey = "CreateFormat";
	internal static readonly string CreateParametersKey = "CreateParameters";
	internal static readonly string DataTypeKey = "DataType";
	internal static readonly string IsAutoIncrementableKey = "IsAutoIncrementable";
	internal static readonly string IsBestMatchKey = "IsBestMatch";
	internal static readonly string IsCaseSensitiveKey = "IsCaseSensitive";
	internal static readonly string IsConcurrencyTypeKey = "IsConcurrencyType";
	internal static readonly string IsFixedLengthKey = "IsFixedLength";
	internal static readonly string IsFixedPrecisionScaleKey = "IsFixedPrecisionScale";
	internal static readonly string IsLiteralSupportedKey = "IsLiteralSupported";
	internal static readonly string IsLongKey = "IsLong";
	internal static readonly string IsNullableKey = "IsNullable";
	internal static readonly string IsSearchableKey = "IsSearchable";
	internal static readonly string IsSearchableWithLikeKey = "IsSearchableWithLike";
	internal static readonly string IsUnsignedKey = "IsUnsigned";
	internal static readonly string LiteralPrefixKey = "LiteralPrefix";
	internal static readonly string LiteralSuffixKey = "LiteralSuffix";
	internal static readonly string MaximumScaleKey = "MaximumScale";
	internal static readonly string MinimumScaleKey = "MinimumScale";
	/// <summary>
	/// Column names of the restrictions collection, reused by RestrictionsSchema; textual order
	/// ensures they are set before that array is built.
	/// </summary>
	internal static readonly string CollectionNameKey = "CollectionName";
	internal static readonly string RestrictionNameKey = "RestrictionName";
	internal static readonly string RestrictionDefaultKey = "RestrictionDefault";
	internal static readonly string RestrictionNumberKey = "RestrictionNumber";
	/// <summary>
	/// Each entry gives an output column name, a source text (a field name such as CatalogName, a
	/// quoted literal or an expression), the value 255 and a DbType code. The optional last two
	/// arguments attach a formula object and its name, and TABLE_TYPE is the only column here that
	/// has one.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] TablesSchemaColumns = new SqlFunctions.ColumnDefinition4[4] {
	new SqlFunctions.ColumnDefinition4("TABLE_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_TYPE","TableType",255,(int)DbType.String,tableTypeFormula,"TableTypeFormula")
	};
	/// <summary>
	/// CHECK_OPTION is the fixed literal 'NONE', and IS_UPDATEABLE uses a CASE text to turn the
	/// IsUpdateable flag into 'YES' or 'NO'; its third argument is 10 rather than the 255 used
	/// elsewhere.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ViewsSchemaColumns = new SqlFunctions.ColumnDefinition4[5] {
	new SqlFunctions.ColumnDefinition4("TABLE_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CHECK_OPTION","'NONE'",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IS_UPDATEABLE","CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END",10,(int)DbType.String)
	};
	/// <summary>
	/// Layout used by BuildColumnSchemaTable: each name becomes a DataTable column, typed from the
	/// entry's code, and SystemDataType and DataType carry code 1001, which maps to System.Type.
	/// The 33 names must match the keys BuildColumnSchemaTable writes; removing one here would make
	/// the row indexer throw there.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ColumnInfoSchema = new SqlFunctions.ColumnDefinition4[33] {
	new SqlFunctions.ColumnDefinition4("Id",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ColumnOrdinal",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("Ordinal",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseServerName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseSchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseCatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseTableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IsDBGenerated",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("ColumnSize",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("IsLong",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsKey",255,(int)DbType.Boolean),		
	new SqlFunctions.ColumnDefinition4("IsRowVersion",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("SystemDataType",255,1001),
	new SqlFunctions.ColumnDefinition4("DataType",255,1001),
	new SqlFunctions.ColumnDefinition4("IsNullable",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsExpression",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsHidden",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsReadOnly",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("Description",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IsAutoIncrement",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsUnique",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("NonVersionedProviderType",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("AllowDBNull",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("ProviderType",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("NumericScale",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("NumericPrecision",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("CompactDataType",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ORDINAL_POSITION",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("COLUMN_NAME",255,(int)DbType.String)
	};
	/// <summary>
	/// Forty-two entries: the first 17 use upper-case names with source texts, and the rest reuse
	/// names from ColumnInfoSchema. ORDINAL_POSITION adds 1 to the zero-based Ordinal, so Ordinal 0
	/// yields 1, while ColumnOrdinal keeps the raw Ordinal. The five entries from
	/// CHARACTER_MAXIMUM_LENGTH through CHARACTER_SET_NAME each attach a formula.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ColumnsSchema = new SqlFunctions.ColumnDefinition4[42] {
	new SqlFunctions.ColumnDefinition4("TABLE_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("COLUMN_NAME","ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ORDINAL_POSITION","CAST(EXPR(Ordinal + 1) AS INT)",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("COLUMN_DEFAULT","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IS_NULLABLE","CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("DATA_TYPE","DataTypeName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CHARACTER_MAXIMUM_LENGTH","Length",255,(int)DbType.Int32,characterMaxLengthFormula,"MetaDataCharacterMaximumLength"),
	new SqlFunctions.ColumnDefinition4("NUMERIC_PRECISION","NumericPrecision",255,(int)DbType.Int32,numericPrecisionFormula,"MetaDataColumnNumericPrecision"),
	new SqlFunctions.ColumnDefinition4("NUMERIC_SCALE","NumericScale",255,(int)DbType.Int32,numericScaleFormula,"MetaDataColumnNumericScale"),
	new SqlFunctions.ColumnDefinition4("DATETIME_PRECISION","0",255,(int)DbType.Int32,numericPrecisionDefaultFormula,"MetaDataProcedureParameterDateTimePrecision"),
	new SqlFunctions.ColumnDefinition4("CHARACTER_SET_NAME","''",255,(int)DbType.String,unicodeTypeNameFormula,"MetaDataCharacterSetName"),
	new SqlFunctions.ColumnDefinition4("COLUMN_COMMENT","Description",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IS_KEY","IsKey",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IS_READONLY","IsReadOnly",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("PROVIDER_TYPE","DataType",255,1001),
	new SqlFunctions.ColumnDefinition4("TableName","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ColumnName","ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ColumnOrdinal","Ordinal",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("BaseServerName","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseSchemaName","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseCatalogName","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseTableName","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("BaseColumnName","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IsAutoIncrement","CAST(IsAutoIncrement AS BOOL)",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("ColumnSize","Length",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("IsUnique","IsKey",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsLong","FALSE",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsKey","IsKey",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsRowVersion","FALSE",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("DataType","DataType",255,1001),
	new SqlFunctions.ColumnDefinition4("NonVersionedProviderType","DataType",255,1001),
	new SqlFunctions.ColumnDefinition4("AllowDBNull","IsNullable",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("ProviderType","DataType",255,1001),
	new SqlFunctions.ColumnDefinition4("IsExpression","FALSE",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsHidden","IsHidden",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("IsReadOnly","IsReadOnly",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("Description","Description",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CompactDataType","DataType",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("NumericScale","NumericScale",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("NumericPrecision","NumericPrecision",255,(int)DbType.Int32)
	};
	/// <summary>
	/// The SPECIFIC_* and ROUTINE_* triples draw on the same CatalogName, SchemaName and
	/// ProcedureName sources.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] RoutinesSchema = new SqlFunctions.ColumnDefinition4[7] {
	new SqlFunctions.ColumnDefinition4("SPECIFIC_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("SPECIFIC_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("SPECIFIC_NAME","ProcedureName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ROUTINE_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ROUTINE_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ROUTINE_NAME","ProcedureName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ROUTINE_TYPE","ProcedureType",255,(int)DbType.String)
	};
	/// <summary>
	/// Fourteen entries: PARAMETER_MODE attaches parameterDirectionFormula to the Direction source.
	/// The precision, scale and datetime-precision columns use formula instances distinct from
	/// those in ColumnsSchema, while CHARACTER_SET_NAME shares unicodeTypeNameFormula with it.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ParametersSchema = new SqlFunctions.ColumnDefinition4[14] {
	new SqlFunctions.ColumnDefinition4("SPECIFIC_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("SPECIFIC_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("SPECIFIC_NAME","ProcedureName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ORDINAL_POSITION","Ordinal",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("PARAMETER_MODE","Direction",255,(int)DbType.String,parameterDirectionFormula,"ModeFormula"),
	new SqlFunctions.ColumnDefinition4("PARAMETER_NAME","ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("DATA_TYPE","DataTypeName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CHARACTER_MAXIMUM_LENGTH","Length",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("CHARACTER_SET_NAME","''",255,(int)DbType.String,unicodeTypeNameFormula,"MetaDataCharacterSetName"),
	new SqlFunctions.ColumnDefinition4("NUMERIC_PRECISION","NumericPrecision",255,(int)DbType.Int32,precisionFormula,"MetaDataProcedureParameterNumericPrecision"),
	new SqlFunctions.ColumnDefinition4("NUMERIC_SCALE","NumbericScale",255,(int)DbType.Int32,numericScaleAltFormula,"MetaDataProcedureParameterNumericScale"),
	new SqlFunctions.ColumnDefinition4("DATETIME_PRECISION","''",255,(int)DbType.Int32,numericPrecisionFallbackFormula,"MetaDataProcedureParameterDateTimePrecision"),
	new SqlFunctions.ColumnDefinition4("PROCEDURE_DESCRIPTION","Description",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("PROVIDER_TYPE","DataType",255,1001)
	};
	/// <summary>
	/// TYPE is the only Int16 column in these layouts, and COMMENT's source text is NULL.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] IndexesSchema = new SqlFunctions.ColumnDefinition4[8] {
	new SqlFunctions.ColumnDefinition4("INDEX_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("INDEX_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("INDEX_NAME","IndexName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("UNIQUE","IsUnique",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("PRIMARY","IsPrimary",255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4("TYPE","Type",255,(int)DbType.Int16),
	new SqlFunctions.ColumnDefinition4("COMMENT","NULL",255,(int)DbType.String)
	};
	/// <summary>
	/// ORDINAL_POSITION adds 1 to Ordinal_Position, so a source value of 0 appears as 1.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] IndexColumnsSchema = new SqlFunctions.ColumnDefinition4[7] {
	new SqlFunctions.ColumnDefinition4("INDEX_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("INDEX_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("INDEX_NAME","IndexName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("COLUMN_NAME","ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ORDINAL_POSITION","CAST(EXPR(Ordinal_Position + 1) AS INT)",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("SORT_ORDER","SortOrder",255,(int)DbType.String)
	};
	/// <summary>
	/// Constraint catalog and schema are empty literals, and CONSTRAINT_TYPE, IS_DEFERRABLE and
	/// INITIALLY_DEFERRED are fixed literals. The last five entries carry the local column and the
	/// referenced catalog, schema, table and column.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ForeignKeysSchema = new SqlFunctions.ColumnDefinition4[14] {
	new SqlFunctions.ColumnDefinition4("CONSTRAINT_CATALOG","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CONSTRAINT_SCHEMA","''",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CONSTRAINT_NAME","ForeignKeyName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_CATALOG","CatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_SCHEMA","SchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("TABLE_NAME","TableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("CONSTRAINT_TYPE","'FOREIGN KEY'",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("IS_DEFERRABLE","'NO'",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("INITIALLY_DEFERRED","'NO'",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ColumnName","ColumnName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ReferencedTableCatalog","ReferencedCatalogName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ReferencedTableSchema","ReferencedSchemaName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ReferencedTableName","ReferencedTableName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("ReferencedColumn","ReferencedColumnName",255,(int)DbType.String)
	};
	/// <summary>
	/// A collection name plus two Int32 counts per row.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] MetaDataCollectionsSchema = new SqlFunctions.ColumnDefinition4[3] {
	new SqlFunctions.ColumnDefinition4("CollectionName",255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4("NumberOfRestrictions",255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4("NumberOfIdentifierParts",255,(int)DbType.Int32)
	};
	/// <summary>
	/// Four columns named through the restriction key constants; RestrictionNumber is the only
	/// Int32 one.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] RestrictionsSchema = new SqlFunctions.ColumnDefinition4[4] {
	new SqlFunctions.ColumnDefinition4(CollectionNameKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(RestrictionNameKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(RestrictionDefaultKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(RestrictionNumberKey,255,(int)DbType.Int32)
	};
	/// <summary>
	/// A single string column.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ReservedWordsSchema = new SqlFunctions.ColumnDefinition4[1] {
	new SqlFunctions.ColumnDefinition4("ReservedWord",255,(int)DbType.String)
	};
	/// <summary>
	/// Twenty-two entries, one per key constant from TypeNameKey to MinimumScaleKey, in the same
	/// order as those constants.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] DataTypesSchema = new SqlFunctions.ColumnDefinition4[22] {
	new SqlFunctions.ColumnDefinition4(TypeNameKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(ProviderDbTypeKey,255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4(ColumnSizeKey,255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4(CreateFormatKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(CreateParametersKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(DataTypeKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(IsAutoIncrementableKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsBestMatchKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsCaseSensitiveKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsConcurrencyTypeKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsFixedLengthKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsFixedPrecisionScaleKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsLiteralSupportedKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsLongKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsNullableKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsSearchableKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsSearchableWithLikeKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(IsUnsignedKey,255,(int)DbType.Boolean),
	new SqlFunctions.ColumnDefinition4(LiteralPrefixKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(LiteralSuffixKey,255,(int)DbType.String),
	new SqlFunctions.ColumnDefinition4(MaximumScaleKey,255,(int)DbType.Int32),
	new SqlFunctions.ColumnDefinition4(MinimumScaleKey,255,(int)DbType.Int32)
	};
	/// <summary>
	/// Copies ColumnsSchema into a list and appends VIEW_NAME, giving 43 entries; VIEW_NAME shares
	/// the TableName source with TABLE_NAME, and ColumnsSchema itself stays unchanged.
	/// ColumnsSchema is declared earlier, so it is already built when this initializer runs; placed
	/// above it, the List constructor would get null and type initialization would fail.
	/// </summary>
	internal static readonly SqlFunctions.ColumnDefinition4[] ViewColumnsSchema = new List<SqlFunctions.ColumnDefinition4>(SqlFunctions.SchemaDefinitions.ColumnsSchema) {
	new SqlFunctions.ColumnDefinition4("VIEW_NAME","TableName",255,(int)DbType.String)
	}.ToArray();

	/// <summary>
	/// Reads a whole result set into a new DataTable named tableName. Columns take each metadata
	/// entry's alias and CLR type, and the type codes are kept in a parallel array so each value
	/// can be converted by its column's code. GetClrType throws for an unmapped code before any row
	/// is read, and two entries with the same alias make Columns.Add throw. Rows are read forward
	/// until Next returns false.
	/// </summary>
	internal static System.Data.DataTable ReadResultSet(EvdeFen.Sql.IResultSet resultSet, string tableName) {
    System.Data.DataTable table = new System.Data.DataTable();
    table.TableName = tableName;
    EvdeFen.Sql.ColumnInfo[] columns = resultSet.GetMetadata();
    string columnAlias;
    int dataType;
    int[] dataTypes = new int[columns.Length];
    for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
      columnAlias = columns[columnIndex].GetColumnAlias();
      dataType = columns[columnIndex].GetDataType();
      dataTypes[columnIndex] = dataType;
      table.Columns.Add(columnAlias, GetClrType(dataType));
    }
    // Once the loop above has finished without throwing, this count equals columns.Length.
    int columnCount = table.Columns.Count;
    object[] rowValues = null;
    object value = null;
    while (resultSet.Next()) {
      // GetValue is read by position, so value i lands in the column built from metadata entry i.
      rowValues = new object[columnCount];
      for (int valueIndex = 0; valueIndex < columnCount; valueIndex++) {
        value = resultSet.GetValue(valueIndex);
        // A null from GetValue is stored as is, so ToDateTime and ToTimeSpan never receive null
        // from here.
        if (value == null) {
          rowValues[valueIndex] = null;
        } else {
          // Only date and time codes are converted: Date and DateTime go through ToDateTime, and
          // Time through ToTimeSpan. This matches the DateTime or TimeSpan column type that
          // GetClrType chose; every other value is stored as returned.
          switch (dataTypes[valueIndex]) {
            case (int)DbType.Date:
            case (int)DbType.DateTime: {
                rowValues[valueIndex] = ToDateTime(value);
                break;
              }
            case (int)DbType.Time: {
                rowValues[valueIndex] = ToTimeSpan(value);
                break;
              }
            default: {
                rowValues[valueIndex] = value;
                break;
              }
          }
        }
      }
      table.Rows.Add(rowValues);
    }
    return table;
  }

  /// <summary>
  /// Builds one row per column, laid out by ColumnInfoSchema and keyed on Id. A null array gives an
  /// empty table with no columns at all, while an empty array gives the full column layout with no
  /// rows. includeKeys decides whether IsKey and IsUnique come from the column or are left as
  /// DBNull and false.
  /// </summary>
  internal static System.Data.DataTable BuildColumnSchemaTable(EvdeFen.Sql.ColumnInfo[] columns, string tableName, bool includeKeys) {
    System.Data.DataTable table = new System.Data.DataTable();
    table.TableName = tableName;
    if (columns == null) {
      return table;
    }
    SqlFunctions.ColumnDefinition4 definition;
    string definitionName;
    for (int index = 0; index < ColumnInfoSchema.Length; index++) {
      definition = ColumnInfoSchema[index];
      definitionName = definition.Name;
      // SystemDataType and DataType hold Type objects, so they are typed System.Type, matched by
      // name without regard to case. Every other column gets the CLR type of the code stored in
      // the definition's Scale, e.g. (int)DbType.Int32 gives System.Int32.
      if (definitionName.Equals("SystemDataType", System.StringComparison.InvariantCultureIgnoreCase) || definitionName.Equals("DataType", System.StringComparison.InvariantCultureIgnoreCase)) {
        table.Columns.Add(definitionName, typeof(System.Type));
      } else {
        table.Columns.Add(definition.Name, GetClrType(definition.Scale));
      }
    }
    // Id is the primary key, so two columns with equal FormatColumnReference results make Rows.Add
    // throw.
    table.PrimaryKey = new System.Data.DataColumn[] { table.Columns["Id"] };
    System.Data.DataRow row;
    EvdeFen.Sql.ColumnInfo column;
    int providerType;
    for (int index = 0; index < columns.Length; index++) {
      row = table.NewRow();
      column = columns[index];
      row["Id"] = SqlFunctions.SqlSchemaHelper.FormatColumnReference(column);
      row["ColumnName"] = column.GetColumnAlias();
      row["ColumnOrdinal"] = column.GetOrdinal();
      row["Ordinal"] = column.GetOrdinal();
      row["TableName"] = column.GetTableAlias();
      row["BaseServerName"] = "";
      row["BaseSchemaName"] = column.GetSchemaName();
      row["BaseCatalogName"] = column.GetCatalogName();
      row["BaseTableName"] = column.GetTableName();
      row["BaseColumnName"] = column.GetColumnName();
      row["IsDBGenerated"] = column.GetIsDbGenerated();
      row["ColumnSize"] = column.GetColumnSize();
      // IsLong, IsRowVersion and IsExpression always receive the text FALSE, which the Boolean
      // column converts when the value is stored.
      row["IsLong"] = "FALSE";
      // Without includeKeys, IsKey is left DBNull, whereas IsUnique below is set to false.
      if (includeKeys) {
        row["IsKey"] = column.GetIsKey();
      } else {
        row["IsKey"] = System.DBNull.Value;
      }
      row["IsRowVersion"] = "FALSE";
      // Both type columns receive the CLR Type for the column's code, so an unmapped code makes
      // GetClrType throw and stops the whole table.
      row["SystemDataType"] = GetClrType(column.GetDataType());
      row["DataType"] = GetClrType(column.GetDataType());
      row["IsNullable"] = column.GetIsNullable();
      row["IsExpression"] = "FALSE";
      row["IsHidden"] = column.GetIsHidden();
      row["IsReadOnly"] = column.GetIsReadonly();
      row["Description"] = column.GetDescription();
      row["IsAutoIncrement"] = column.GetIsAutoIncrement();
      if (includeKeys) {
        row["IsUnique"] = column.GetIsKey();
      } else {
        row["IsUnique"] = false;
      }
      // NonVersionedProviderType and CompactDataType keep the raw integer code, while ProviderType
      // comes from StringUtil.sv, given the column's ProviderType extra info and the raw code.
      row["NonVersionedProviderType"] = column.GetDataType();
      row["AllowDBNull"] = column.GetIsNullable();
      providerType = SqlFunctions.StringUtil.sv(column.GetExtraInfo("ProviderType"), column.GetDataType());
      row["ProviderType"] = providerType;
      row["NumericScale"] = column.GetScale();
      row["NumericPrecision"] = column.GetPrecision();
      row["CompactDataType"] = column.GetDataType();
      row["CompactDataType"] = column.GetDataType();
      // One-based position: ordinal 2 is written as 3. TABLE_NAME and COLUMN_NAME repeat the table
      // and column aliases.
      row["ORDINAL_POSITION"] = (column.GetOrdinal() + 1);
      row["TABLE_NAME"] = column.GetTableAlias();
      row["COLUMN_NAME"] = column.GetColumnAlias();
      table.Rows.Add(row);
    }
    return table;
  }

/// <summary>
/// Maps an integer type code to the CLR type used for DataTable columns. Besides DbType codes it
/// accepts -99, giving System.Object, and 1001, giving System.Type. Decimal and VarNumeric both
/// give Decimal, and Date and DateTime both give DateTime. Any other code, such as DbType.SByte,
/// throws a SystemException whose message comes from ErrorFactory.W.
/// </summary>
public static System.Type GetClrType(int dataType) {
	switch(dataType)
	{
		case -99:
			return typeof(System.Object);
		case (int)DbType.Guid:
			return typeof(System.Guid);
		case (int)DbType.Time:
			return typeof(System.TimeSpan);
		case (int)DbType.Boolean:
			return typeof(System.Boolean);
		case (int)DbType.Int16:
			return typeof(System.Int16);
		case (int)DbType.Int32:
			return typeof(System.Int32);
		case (int)DbType.Int64:
			return typeof(System.Int64);
		case (int)DbType.Single:
			return typeof(System.Single);
		case (int)DbType.Double:
			return typeof(System.Double);
		case (int)DbType.Byte:
			return typeof(System.Byte);
		case (int)DbType.Decimal:
			return typeof(System.Decimal);
		case (int)DbType.VarNumeric:
			return typeof(System.Decimal);
		case (int)DbType.DateTime:
			return typeof(System.DateTime);
		case (int)DbType.String:
			return typeof(System.String);
		case (int)DbType.Binary:
			return typeof(System.Byte[]);
		case (int)DbType.Date:
			return typeof(System.DateTime);
		case 1001:
			return typeof(System.Type);
	}

	throw new SystemException(SqlFunctions.ErrorFactory.W("Invalid data type", new object[0]));
}

/// <summary>
/// Returns {size, precision, scale} for a type code from optional text values, treating null and
/// empty text alike. With no length, size is the type's default length and precision comes from
/// ClampDefaultSize; with a length, the text is parsed and precision comes from AdjustPrecision.
/// Example with no texts: Int32 gives 11, 10, 0; Decimal gives 30, 30, 6; DateTime gives 25, 25, 3.
/// Int32 with length "5" gives 5, 4, 0.
/// </summary>
public static int[] GetDataLengths(int dataType, string length, string scale) {
	int size,precision,scaleValue;
	if (length == null || length.Length <= 0) {
		size = SqlFunctions.SchemaDefinitions.GetDefaultLength(dataType);
		precision = SqlFunctions.SchemaDefinitions.GetSizeFor(dataType, size);
	} else {
		size = SqlFunctions.DataConnectionHelper.ParseIntOrThrow(length);
		precision = SqlFunctions.SchemaDefinitions.AdjustPrecision(dataType, size);
	}

	if (scale == null || scale.Length <= 0) {
		scaleValue = SqlFunctions.SchemaDefinitions.GetDefaultPrecision(dataType);
	} else {
		scaleValue = SqlFunctions.DataConnectionHelper.ParseIntOrThrow(scale);
	}

	// Caps scale at precision: Decimal with length "4" and scale "6" gets precision 4, so scale
	// also becomes 4.
	scaleValue = System.Math.Min(precision, scaleValue);

	int[] result = {size, precision, scaleValue};
	return result;
}

/// <summary>
/// Returns a length for a type code: a positive length up to the type's cap is kept, and anything
/// else falls back to the cap. Boolean is the exception: it accepts up to 5 but falls back to 1.
/// For Time and DateTime the fallback is 8 or 25, plus scale + 1 when scale is positive, so
/// DateTime with scale 3 gives 29. String keeps any positive length and other codes any
/// non-negative one, with 2000 as the fallback.
/// </summary>
public static int ClampLength(int dataType, int length, int scale) {
	int size;
	int result;
	switch (dataType) {
	case (int)DbType.Byte:
		if (length > 0 && length <= 4) result = length; else result = 4;
		break;
	case (int)DbType.Int32:
		if (length > 0 && length <= 11) result = length; else result = 11;
		break;
	case (int)DbType.Int16:
		if (length > 0 && length <= 6) result = length; else result = 6;
		break;
	case (int)DbType.Int64:
		if (length > 0 && length <= 20) result = length; else result = 20;
		break;
	case (int)DbType.Single:
		if (length > 0 && length <= 13) result = length; else result = 13;
		break;
	case (int)DbType.Double:
		if (length > 0 && length <= 22) result = length; else result = 22;
		break;
	case (int)DbType.Decimal:
		if (length > 0 && length <= 30) result = length; else result = 30;
		break;
	case (int)DbType.Boolean:
		if (length > 0 && length <= 5) result = length; else result = 1;
		break;
	case (int)DbType.Date:
		if (length > 0 && length <= 10) result = length; else result = 10;
		break;
	case (int)DbType.Time:
		if (length > 0 && length <= 16) result = length; else {
			size = 8;
			if (scale > 0) size += scale + 1;
			result = size;
		}
		break;
	case (int)DbType.DateTime:
		if (length > 0 && length <= 33) result = length; else {
			size = 25;
			if (scale > 0) size += scale + 1;
			result = size;
		}
		break;
	case (int)DbType.String:
		if (length > 0) result = length; else result = 2000;
		break;
	default:
		if (length >= 0) result = length; else result = 2000;
		break;
	}
	return result;
}

/// <summary>
/// Turns a length into the precision GetDataLengths uses. Int16, Int32 and Int64 first subtract
/// one, so their default lengths 6, 11 and 20 become 5, 10 and 19; Byte, Single and Double cap at
/// 3, 7 and 15. Decimal returns the input unchanged in every case, since its fallback is the
/// original length. String falls back to 255 for non-positive input, and other codes keep
/// non-negative values.
/// </summary>
public static int ClampDefaultSize(int dataType, int length) {
	int size = length;
	int result;
	switch (dataType) {
	case (int)DbType.Byte:
		if (size > 0 && size <= 3) result = size; else result = 3;
		break;
	case (int)DbType.Int32:
		// The decrement comes before the range test, so an Int32 length of 1 becomes 0 and falls
		// back to 10.
		size --;
		if (size > 0 && size <= 10) result = size; else result = 10;
		break;
	case (int)DbType.Int16:
		size --;
		if (size > 0 && size <= 5) result = size; else result = 5;
		break;
	case (int)DbType.Int64:
		size --;
		if (size > 0 && size <= 19) result = size; else result = 19;
		break;
	case (int)DbType.Single:
		if (size > 0 && size <= 7) result = size; else result = 7;
		break;
	case (int)DbType.Double:
		if (size > 0 && size <= 15) result = size; else result = 15;
		break;
	case (int)DbType.Decimal:
		if (size > 0 && size <= 30) result = size; else result = length;
		break;
	case (int)DbType.Boolean:
		if (size > 0 && size <= 5) result = size; else result = 1;
		break;
	case (int)DbType.Date:
		if (size > 0 && size <= 10) result = size; else result = 10;
		break;
	case (int)DbType.Time:
		if (size > 0 && size <= 16) result = size; else result = 16;
		break;
	case (int)DbType.DateTime:
		if (size > 0 && size <= 33) result = size; else result = 33;
		break;
	case (int)DbType.String:
		if (size > 0) result = size; else result = 255;
		break;
	default:
		if (size >= 0) result = size; else result = 255;
		break;
	}
	return result;
}

/// <summary>
/// Picks a scale: byte, boolean, date and integer codes always get 0. Decimal keeps 0 to 30 and
/// otherwise uses 6. DateTime and Time keep 1 to 7 and otherwise use 3, so an explicit 0 also
/// becomes 3. Other codes keep non-negative values and map negatives to 0.
/// </summary>
public static int GetDefaultScale(int dataType, int scale) {
	int result;
	switch (dataType) {
		case (int)DbType.Byte:
		case (int)DbType.Boolean:
		case (int)DbType.Date:
		case (int)DbType.Int16:
		case (int)DbType.Int32:
		case (int)DbType.Int64:
			result = 0;
			break;
		case (int)DbType.Decimal:
			if (scale < 0 || scale > 30) {
				result = 6;
			} else {
				result = scale;
			}

			break;
		case (int)DbType.DateTime:
		case (int)DbType.Time:
			if (scale <= 0 || scale > 7) {
				result = 3;
			} else {
				result = scale;
			}

			break;
		default:
			if (scale >= 0) {
				result = scale;
			} else {
				result = 0;
			}

			break;
	}
	return result;
}

/// <summary>
/// Passing -1 for length forces ClampLength's fallback, and passing -1 for scale keeps the Time and
/// DateTime results at a plain 8 and 25.
/// </summary>
public static int GetDefaultLength(int dataType) {
	int length = SqlFunctions.SchemaDefinitions.ClampLength(dataType, -1, -1);
	return length;
}

/// <summary>
/// Lets GetDataLengths derive its default precision from the default length through
/// ClampDefaultSize.
/// </summary>
public static int GetSizeFor(int dataType, int length) {
	int size = SqlFunctions.SchemaDefinitions.ClampDefaultSize(dataType, length);
	return size;
}

/// <summary>
/// Precision from an explicit length: the three integer types drop one position, so Int64 length 20
/// gives 19, the same as ClampDefaultSize for those types; every other type keeps the length.
/// </summary>
public static int AdjustPrecision(int dataType, int length) {
	int precision;
	switch (dataType) {
		case (int)DbType.Int16:
		case (int)DbType.Int32:
		case (int)DbType.Int64:
			precision = length - 1;
			break;
		default:
			precision = length;
			break;
	}
	return precision;
}

/// <summary>
/// Returns GetDefaultScale's fallback for the type, e.g. 6 for Decimal, 3 for DateTime and 0 for
/// Int32; GetDataLengths uses it as the scale.
/// </summary>
public static int GetDefaultPrecision(int dataType) {
	int scale = SqlFunctions.SchemaDefinitions.GetDefaultScale(dataType, -1);
	return scale;
}

/// <summary>
/// Parses a lower-case SQL type name with case-sensitive ordinal comparisons, so "INT" or a null
/// name throws the same SystemException as GetClrType. It accepts exactly the names listed by
/// GetTypeNames, so "numeric" and "unknown", which GetSqlTypeName can return, also throw here.
/// </summary>
public static System.Type ParseSqlType(string typeName) {
	System.Type type = null;

	if ("bigint".Equals(typeName)) {
		type = typeof(System.Int64);
	} else if ("binary".Equals(typeName)) {
		type = typeof(System.Byte[]);
	} else if ("bool".Equals(typeName)) {
		type = typeof(System.Boolean);
	} else if ("tinyint".Equals(typeName)) {
		type = typeof(System.SByte);
	} else if ("date".Equals(typeName)) {
		type = typeof(System.DateTime);
	} else if ("decimal".Equals(typeName)) {
		type = typeof(System.Decimal);
	} else if ("real".Equals(typeName)) {
		type = typeof(System.Double);
	} else if ("int".Equals(typeName)) {
		type = typeof(System.Int32);
	} else if ("float".Equals(typeName)) {
		type = typeof(System.Single);
	} else if ("smallint".Equals(typeName)) {
		type = typeof(System.Int16);
	} else if ("time".Equals(typeName)) {
		type = typeof(System.TimeSpan);
	} else if ("datetime".Equals(typeName)) {
		type = typeof(System.DateTime);
	} else if ("varchar".Equals(typeName)) {
		type = typeof(System.String);
	} else if ("uuid".Equals(typeName)) {
		type = typeof(System.Guid);
	} else {
		throw new SystemException(SqlFunctions.ErrorFactory.W("Invalid data type", new object[0]));
	}

	return type;
}

/// <summary>
/// Lists the 14 names that ParseSqlType accepts, in the order it checks them. The initializer
/// builds a new array on each call, so a caller changing the result affects no one else.
/// </summary>
public static string[] GetTypeNames() {
	string[] names = {"bigint", "binary", "bool", "tinyint", "date", "decimal", "real", "int", "float", "smallint", "time", "datetime", "varchar", "uuid"};
	string[] result = names;
	return result;
}

/// <summary>
/// typeName stays null when there is no extension. Whenever StringUtil.Xh returns true for the
/// current name, the name is instead derived from the column's type code through GetSqlTypeName.
/// </summary>
public static string GetTypeName(EvdeFen.Sql.ColumnInfo column, EvdeFen.Sql.IDataTypeExtension extension) {
	string typeName = null;

	if (extension != null) {
		typeName = extension.GetDataTypeName(column);
	}

	if (SqlFunctions.StringUtil.Xh(typeName)) {
		typeName = SqlFunctions.SchemaDefinitions.GetSqlTypeName(column.GetDataType());
	}

	string result = typeName;
	return result;
}

/// <summary>
/// Maps a type code to an SQL type name. The names match those of GetTypeNames, plus "numeric" for
/// VarNumeric and "unknown" for any unlisted code; unlike GetClrType, this method never throws.
/// </summary>
public static string GetSqlTypeName(int dataType) {
	string typeName;

	switch (dataType) {
	case (int)DbType.Int64:
		typeName = "bigint";
		break;
	case (int)DbType.Binary:
		typeName = "binary";
		break;
	case (int)DbType.Boolean:
		typeName = "bool";
		break;
	case (int)DbType.Byte:
		typeName = "tinyint";
		break;
	case (int)DbType.Date:
		typeName = "date";
		break;
	case (int)DbType.Decimal:
		typeName = "decimal";
		break;
	case (int)DbType.VarNumeric:
		typeName = "numeric";
		break;
	case (int)DbType.Double:
		typeName = "real";
		break;
	case (int)DbType.Int32:
		typeName = "int";
		break;
	case (int)DbType.Single:
		typeName = "float";
		break;
	case (int)DbType.Int16:
		typeName = "smallint";
		break;
	case (int)DbType.Time:
		typeName = "time";
		break;
	case (int)DbType.DateTime:
		typeName = "datetime";
		break;
	case (int)DbType.String:
		typeName = "varchar";
		break;
	case (int)DbType.Guid:
		typeName = "uuid";
		break;
	default:
		typeName = "unknown";
		break;
	}
	return typeName;
}

/// <summary>
/// Normalizes a date value. A FlexibleDateTime is converted and, if its Kind is Unspecified,
/// relabeled Local without changing its ticks. A DateTime is returned as is. Anything else,
/// including null, gives the zero-tick DateTime, which equals DateTime.MinValue.
/// </summary>
public static System.DateTime ToDateTime(object value) {
	System.DateTime result;

	if (value is SqlFunctions.FlexibleDateTime) {
		result = ((SqlFunctions.FlexibleDateTime)value).ToDateTime();
		if (result.Kind == DateTimeKind.Unspecified) {
			result = DateTime.SpecifyKind(result, DateTimeKind.Local);
		}
	} else if (value is DateTime) {
		result = ((DateTime)value);
	} else {
		result = new DateTime(0);
	}

	return result;
}

/// <summary>
/// Normalizes a time value. A FlexibleDateTime becomes the span from a fixed tick constant to its
/// converted ticks. A DateTime keeps only its TimeOfDay, dropping the date part. A TimeSpan passes
/// through, and anything else, including null, gives TimeSpan.Zero.
/// </summary>
public static System.TimeSpan ToTimeSpan(object value) {
	System.TimeSpan result;
	if (value is SqlFunctions.FlexibleDateTime) {
		SqlFunctions.FlexibleDateTime dateTime = ((SqlFunctions.FlexibleDateTime)value);
		result = new System.TimeSpan(dateTime.ToDateTime().Ticks - 621355968000000000L);
	} else if (value is DateTime) {
		result = ((DateTime)value).TimeOfDay;
	} else if (value is System.TimeSpan) {
		result = ((System.TimeSpan)value);
	} else {
		result = System.TimeSpan.Zero;
	}

	return result;
}

/// <summary>
/// Coerces a value to Guid. In a 16-byte array, the first four bytes are read as a big-endian int
/// and the next two pairs as big-endian shorts, and the last eight bytes are copied in order, so
/// the Guid's text form shows the bytes in array order; bytes 00 01 02 03 give a first field of
/// 0x00010203. A string goes to the Guid string constructor, which throws on a malformed string.
/// Null, other types and arrays of any other length give default(Guid).
/// </summary>
public static System.Guid ToGuid(object value) {
	System.Guid result;

	if (value is System.Guid) {
		result = (System.Guid)value;
	} else if (value is byte[] && ((byte[])value).Length == 16) {
		// Each mask keeps one shifted byte in its slot. The long mask on the first byte keeps bit
		// 31 intact through the cast back to int, so a first byte of 0x80 or more gives a negative
		// int with the same 32 bits.
		int first = (int)(0xFF000000L & ((byte[])value)[0] << 24 | 0x00FF0000 & ((byte[])value)[1] << 16 | 0x0000FF00 & ((byte[])value)[2] << 8 | 0x000000FF & ((byte[])value)[3]);
		int second = 0x0000FF00 & ((byte[])value)[4] << 8 | 0x000000FF & ((byte[])value)[5];
		int third = 0x0000FF00 & ((byte[])value)[6] << 8 | 0x000000FF & ((byte[])value)[7];
		byte[] rest = new byte[8];
		Array.Copy((byte[])value, 8, rest, 0, 8);
		result = new System.Guid(first, (short)second, (short)third, rest);
	} else if (value is string) {
		result = new System.Guid((string)value);
	} else {
		result = default(System.Guid);
	}

	return result;
}

/// <summary>
/// Reads one value by column name. The result is null when the result set or its metadata is null,
/// or when FindOrdinal returns -1 or less; otherwise the found ordinal and index go to the
/// two-argument GetValue. The metadata is fetched twice, once for the null check and once to build
/// the ColumnInfoCollection.
/// </summary>
public static object GetValueByName(EvdeFen.Sql.IResultSet resultSet, string columnName, int index) {
	if (resultSet == null) {
		return null;
	}

	EvdeFen.Sql.ColumnInfo[] columns = resultSet.GetMetadata();
	if (columns == null) {
		return null;
	}

	SqlFunctions.ColumnInfoCollection collection = new SqlFunctions.ColumnInfoCollection(resultSet.GetMetadata());
	int ordinal = collection.FindOrdinal(columnName, null);
	object value;
	if (ordinal > -1) {
		value = resultSet.GetValue(ordinal, index);
	} else {
		value = null;
	}

	return value;
}

/// <summary>
/// Builds a ResultDataType for a type code from the array SqlSchemaHelper.GetColumnSizes returns
/// for the context's connection, passing its first three entries in order. GetColumnSizes must
/// return at least three entries, or the indexing throws IndexOutOfRangeException.
/// </summary>
public static EvdeFen.Sql.ResultDataType CreateResultType(EvdeFen.Sql.FormulaEvaluationContext context, int dataType) {
	int[] sizes = SqlFunctions.SqlSchemaHelper.GetColumnSizes(context.GetConnection(), dataType, null, null, null, false);
	EvdeFen.Sql.ResultDataType result = new EvdeFen.Sql.ResultDataType(dataType, sizes[0], sizes[1], sizes[2]);
	return result;
}

};

}
