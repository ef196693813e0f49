/*
 * Holds the provider's static schema column layouts and the conversions between its integer data
 * type codes, CLR types, SQL type names and default sizes. The static constructor fills one
 * ColumnDefinition2 array per metadata collection and attaches shared formula objects to a few
 * columns; ColumnMetadataVisitor later copies a definition's Formula into column metadata.
 * BuildColumnsSchema and ToDataTable turn result-set metadata and rows into DataTable objects, and
 * both depend on ToClrType to type their columns. ResultSetDataReader uses BuildColumnsSchema,
 * ToClrType and the ToDateTimeValue, ToTimeSpanValue and ToGuidValue converters, while
 * GetColumnSizes combines the clamp helpers into one size, precision-like and scale triple.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;

namespace SqlFunctions
{
	internal class SchemaDefinitions
	{
		/// <summary>
		/// The formula instances are created once in the static constructor and shared by every
		/// definition array that references them, so they must hold no per-call state.
		/// </summary>
		private static IFormula directionFormula;

		private static IFormula tableTypeFormula;

		private static IFormula numericPrecisionFormula;

		private static IFormula numericScaleFormula;

		private static IFormula precisionFallbackFormula;

		private static IFormula decimalPrecisionFormula;

		private static IFormula altNumericScaleFormula;

		private static IFormula precisionDefaultFormula;

		private static IFormula characterLengthFormula;

		private static IFormula unicodeTypeFormula;

		internal static ColumnOrdinalComparer ProviderTypeMap;

		internal static string SchemaTableName;

		/// <summary>
		/// Column names for the DataTypes collection; the static constructor assigns them before
		/// building DataTypesColumns, which reads them, so that assignment order must stay ahead of
		/// the array.
		/// </summary>
		internal static readonly string TypeNameColumn;

		internal static readonly string ProviderDbTypeColumn;

		internal static readonly string ColumnSizeColumn;

		internal static readonly string CreateFormatColumn;

		internal static readonly string CreateParametersColumn;

		internal static readonly string DataTypeColumn;

		internal static readonly string IsAutoIncrementableColumn;

		internal static readonly string IsBestMatchColumn;

		internal static readonly string IsCaseSensitiveColumn;

		internal static readonly string IsConcurrencyTypeColumn;

		internal static readonly string IsFixedLengthColumn;

		internal static readonly string IsFixedPrecisionScaleColumn;

		internal static readonly string IsLiteralSupportedColumn;

		internal static readonly string IsLongColumn;

		internal static readonly string IsNullableColumn;

		internal static readonly string IsSearchableColumn;

		internal static readonly string IsSearchableWithLikeColumn;

		internal static readonly string IsUnsignedColumn;

		internal static readonly string LiteralPrefixColumn;

		internal static readonly string LiteralSuffixColumn;

		internal static readonly string MaximumScaleColumn;

		internal static readonly string MinimumScaleColumn;

		/// <summary>
		/// Column names of the Restrictions collection, likewise assigned before
		/// RestrictionsColumns is built from them.
		/// </summary>
		internal static readonly string CollectionNameColumn;

		internal static readonly string RestrictionNameColumn;

		internal static readonly string RestrictionDefaultColumn;

		internal static readonly string RestrictionNumberColumn;

		private static Type[] typeCache;

		/// <summary>
		/// Each array is built once and shared by every caller; the arrays and their elements are
		/// mutable, so a change made through one caller is seen by all. In most definitions the
		/// second string holds source text such as a column name, a quoted literal or a CASE
		/// expression.
		/// </summary>
		internal static ColumnDefinition2[] TablesSchemaColumns;

		internal static ColumnDefinition2[] ViewsSchemaColumns;

		internal static ColumnDefinition2[] ColumnsMetadataColumns;

		internal static ColumnDefinition2[] ColumnsSchemaColumns;

		internal static ColumnDefinition2[] ProceduresSchemaColumns;

		internal static ColumnDefinition2[] ProcedureParametersColumns;

		internal static ColumnDefinition2[] IndexesSchemaColumns;

		internal static ColumnDefinition2[] IndexColumnsSchemaColumns;

		internal static ColumnDefinition2[] ForeignKeysSchemaColumns;

		internal static ColumnDefinition2[] MetaDataCollectionsColumns;

		internal static ColumnDefinition2[] RestrictionsColumns;

		internal static ColumnDefinition2[] DataSourceInformationColumns;

		internal static ColumnDefinition2[] ReservedWordsColumns;

		internal static ColumnDefinition2[] DataTypesColumns;

		internal static ColumnDefinition2[] ColumnsWithViewColumns;

		/// <summary>
		/// Runs once before first use of the class; the formulas and column name strings are
		/// assigned first because the array initializers below read them, and a null read there
		/// would be stored silently in a definition.
		/// </summary>
		static SchemaDefinitions()
		{
			SchemaDefinitions.directionFormula = new DirectionFormula();
			SchemaDefinitions.tableTypeFormula = new TableTypeFormula();
			SchemaDefinitions.numericPrecisionFormula = new NumericPrecisionFormula();
			SchemaDefinitions.numericScaleFormula = new NumericScaleFormula();
			SchemaDefinitions.precisionFallbackFormula = new PrecisionFallbackFormula();
			SchemaDefinitions.decimalPrecisionFormula = new DecimalPrecisionFormula();
			SchemaDefinitions.altNumericScaleFormula = new AltNumericScaleFormula();
			SchemaDefinitions.precisionDefaultFormula = new PrecisionDefaultFormula();
			SchemaDefinitions.characterLengthFormula = new CharacterLengthFormula();
			SchemaDefinitions.unicodeTypeFormula = new UnicodeTypeFormula();
			SchemaDefinitions.ProviderTypeMap = new ColumnOrdinalComparer();
			SchemaDefinitions.SchemaTableName = "SchemaTable";
			SchemaDefinitions.TypeNameColumn = "TypeName";
			SchemaDefinitions.ProviderDbTypeColumn = "ProviderDbType";
			SchemaDefinitions.ColumnSizeColumn = "ColumnSize";
			SchemaDefinitions.CreateFormatColumn = "CreateFormat";
			SchemaDefinitions.CreateParametersColumn = "CreateParameters";
			SchemaDefinitions.DataTypeColumn = "DataType";
			SchemaDefinitions.IsAutoIncrementableColumn = "IsAutoIncrementable";
			SchemaDefinitions.IsBestMatchColumn = "IsBestMatch";
			SchemaDefinitions.IsCaseSensitiveColumn = "IsCaseSensitive";
			SchemaDefinitions.IsConcurrencyTypeColumn = "IsConcurrencyType";
			SchemaDefinitions.IsFixedLengthColumn = "IsFixedLength";
			SchemaDefinitions.IsFixedPrecisionScaleColumn = "IsFixedPrecisionScale";
			SchemaDefinitions.IsLiteralSupportedColumn = "IsLiteralSupported";
			SchemaDefinitions.IsLongColumn = "IsLong";
			SchemaDefinitions.IsNullableColumn = "IsNullable";
			SchemaDefinitions.IsSearchableColumn = "IsSearchable";
			SchemaDefinitions.IsSearchableWithLikeColumn = "IsSearchableWithLike";
			SchemaDefinitions.IsUnsignedColumn = "IsUnsigned";
			SchemaDefinitions.LiteralPrefixColumn = "LiteralPrefix";
			SchemaDefinitions.LiteralSuffixColumn = "LiteralSuffix";
			SchemaDefinitions.MaximumScaleColumn = "MaximumScale";
			SchemaDefinitions.MinimumScaleColumn = "MinimumScale";
			SchemaDefinitions.CollectionNameColumn = "CollectionName";
			SchemaDefinitions.RestrictionNameColumn = "RestrictionName";
			SchemaDefinitions.RestrictionDefaultColumn = "RestrictionDefault";
			SchemaDefinitions.RestrictionNumberColumn = "RestrictionNumber";
			SchemaDefinitions.typeCache = null;
			// A fifth constructor argument attaches a formula to the column, which
			// ColumnMetadataVisitor copies into metadata with EvaluateFormula set to true.
			ColumnDefinition2[] array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("TABLE_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("TABLE_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("TABLE_TYPE", "TableType", 255L, 16, SchemaDefinitions.tableTypeFormula)
			};
			SchemaDefinitions.TablesSchemaColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("TABLE_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("TABLE_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("CHECK_OPTION", "'NONE'", 255L, 16),
				new ColumnDefinition2("IS_UPDATEABLE", "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10L, 16)
			};
			SchemaDefinitions.ViewsSchemaColumns = array;
			// These names and their order define the table built by BuildColumnsSchema, which
			// writes each field by name; a name removed here but still written there makes the
			// DataRow indexer throw ArgumentException. Type code 1001 maps to System.Type in
			// ToClrType.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("Id", 255L, 16),
				new ColumnDefinition2("ColumnName", 255L, 16),
				new ColumnDefinition2("ColumnOrdinal", 255L, 11),
				new ColumnDefinition2("Ordinal", 255L, 11),
				new ColumnDefinition2("TableName", 255L, 16),
				new ColumnDefinition2("BaseServerName", 255L, 16),
				new ColumnDefinition2("BaseSchemaName", 255L, 16),
				new ColumnDefinition2("BaseCatalogName", 255L, 16),
				new ColumnDefinition2("BaseTableName", 255L, 16),
				new ColumnDefinition2("BaseColumnName", 255L, 16),
				new ColumnDefinition2("IsDBGenerated", 255L, 3),
				new ColumnDefinition2("ColumnSize", 255L, 11),
				new ColumnDefinition2("IsLong", 255L, 3),
				new ColumnDefinition2("IsKey", 255L, 3),
				new ColumnDefinition2("IsRowVersion", 255L, 3),
				new ColumnDefinition2("SystemDataType", 255L, 1001),
				new ColumnDefinition2("DataType", 255L, 1001),
				new ColumnDefinition2("IsNullable", 255L, 3),
				new ColumnDefinition2("IsExpression", 255L, 3),
				new ColumnDefinition2("IsHidden", 255L, 3),
				new ColumnDefinition2("IsReadOnly", 255L, 3),
				new ColumnDefinition2("Description", 255L, 16),
				new ColumnDefinition2("IsAutoIncrement", 255L, 3),
				new ColumnDefinition2("IsUnique", 255L, 3),
				new ColumnDefinition2("NonVersionedProviderType", 255L, 11),
				new ColumnDefinition2("AllowDBNull", 255L, 3),
				new ColumnDefinition2("ProviderType", 255L, 11),
				new ColumnDefinition2("NumericScale", 255L, 11),
				new ColumnDefinition2("NumericPrecision", 255L, 11),
				new ColumnDefinition2("CompactDataType", 255L, 16),
				new ColumnDefinition2("ORDINAL_POSITION", 255L, 11),
				new ColumnDefinition2("TABLE_NAME", 255L, 16),
				new ColumnDefinition2("COLUMN_NAME", 255L, 16)
			};
			SchemaDefinitions.ColumnsMetadataColumns = array;
			// Layout for the Columns collection; four entries carry formulas for character length,
			// numeric precision, numeric scale and the character set column. It is also the base
			// copied into ColumnsWithViewColumns at the end of this constructor.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("TABLE_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("TABLE_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("COLUMN_NAME", "ColumnName", 255L, 16),
				new ColumnDefinition2("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255L, 11),
				new ColumnDefinition2("COLUMN_DEFAULT", "''", 255L, 16),
				new ColumnDefinition2("IS_NULLABLE", "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255L, 16),
				new ColumnDefinition2("DATA_TYPE", "DataTypeName", 255L, 16),
				new ColumnDefinition2("CHARACTER_MAXIMUM_LENGTH", "Length", 255L, 11, SchemaDefinitions.characterLengthFormula),
				new ColumnDefinition2("NUMERIC_PRECISION", "NumericPrecision", 255L, 11, SchemaDefinitions.numericPrecisionFormula),
				new ColumnDefinition2("NUMERIC_SCALE", "NumericScale", 255L, 11, SchemaDefinitions.numericScaleFormula),
				new ColumnDefinition2("DATETIME_PRECISION", "0", 255L, 11, SchemaDefinitions.precisionFallbackFormula),
				new ColumnDefinition2("CHARACTER_SET_NAME", "''", 255L, 16, SchemaDefinitions.unicodeTypeFormula),
				new ColumnDefinition2("COLUMN_COMMENT", "Description", 255L, 16),
				new ColumnDefinition2("IS_KEY", "IsKey", 255L, 3),
				new ColumnDefinition2("IS_READONLY", "IsReadOnly", 255L, 3),
				new ColumnDefinition2("PROVIDER_TYPE", "DataType", 255L, 1001),
				new ColumnDefinition2("TableName", "TableName", 255L, 16),
				new ColumnDefinition2("ColumnName", "ColumnName", 255L, 16),
				new ColumnDefinition2("ColumnOrdinal", "Ordinal", 255L, 11),
				new ColumnDefinition2("BaseServerName", "BaseServerName", 255L, 16),
				new ColumnDefinition2("BaseSchemaName", "BaseSchemaName", 255L, 16),
				new ColumnDefinition2("BaseCatalogName", "BaseCatalogName", 255L, 16),
				new ColumnDefinition2("BaseTableName", "BaseTableName", 255L, 16),
				new ColumnDefinition2("BaseColumnName", "BaseColumnName", 255L, 16),
				new ColumnDefinition2("IsAutoIncrement", "CAST(IsAutoIncrement AS BOOL)", 255L, 3),
				new ColumnDefinition2("ColumnSize", "Length", 255L, 11),
				new ColumnDefinition2("IsUnique", "IsKey", 255L, 3),
				new ColumnDefinition2("IsLong", "FALSE", 255L, 3),
				new ColumnDefinition2("IsKey", "IsKey", 255L, 3),
				new ColumnDefinition2("IsRowVersion", "FALSE", 255L, 3),
				new ColumnDefinition2("DataType", "DataType", 255L, 1001),
				new ColumnDefinition2("NonVersionedProviderType", "DataType", 255L, 1001),
				new ColumnDefinition2("AllowDBNull", "CASE WHEN IsNullable = 1 THEN TRUE ELSE FALSE END", 255L, 3),
				new ColumnDefinition2("ProviderType", "DataType", 255L, 1001),
				new ColumnDefinition2("IsExpression", "FALSE", 255L, 3),
				new ColumnDefinition2("IsHidden", "IsHidden", 255L, 3),
				new ColumnDefinition2("IsReadOnly", "IsReadOnly", 255L, 3),
				new ColumnDefinition2("Description", "Description", 255L, 16),
				new ColumnDefinition2("CompactDataType", "DataType", 255L, 11),
				new ColumnDefinition2("NumericScale", "NumericScale", 255L, 11),
				new ColumnDefinition2("NumericPrecision", "NumericPrecision", 255L, 11)
			};
			SchemaDefinitions.ColumnsSchemaColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("SPECIFIC_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("SPECIFIC_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("SPECIFIC_NAME", "ProcedureName", 255L, 16),
				new ColumnDefinition2("ROUTINE_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("ROUTINE_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("ROUTINE_NAME", "ProcedureName", 255L, 16),
				new ColumnDefinition2("ROUTINE_TYPE", "ProcedureType", 255L, 16)
			};
			SchemaDefinitions.ProceduresSchemaColumns = array;
			// Procedure parameter layout; PARAMETER_MODE is produced through the direction
			// formula, and the numeric columns use the decimal precision and alternate scale
			// formulas rather than the ones used for table columns.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("SPECIFIC_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("SPECIFIC_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("SPECIFIC_NAME", "ProcedureName", 255L, 16),
				new ColumnDefinition2("ORDINAL_POSITION", "Ordinal", 255L, 16),
				new ColumnDefinition2("PARAMETER_MODE", "Direction", 255L, 16, SchemaDefinitions.directionFormula),
				new ColumnDefinition2("PARAMETER_NAME", "ColumnName", 255L, 16),
				new ColumnDefinition2("DATA_TYPE", "DataTypeName", 255L, 16),
				new ColumnDefinition2("CHARACTER_MAXIMUM_LENGTH", "Length", 255L, 11),
				new ColumnDefinition2("CHARACTER_SET_NAME", "''", 255L, 16, SchemaDefinitions.unicodeTypeFormula),
				new ColumnDefinition2("NUMERIC_PRECISION", "NumericPrecision", 255L, 11, SchemaDefinitions.decimalPrecisionFormula),
				new ColumnDefinition2("NUMERIC_SCALE", "NumbericScale", 255L, 11, SchemaDefinitions.altNumericScaleFormula),
				new ColumnDefinition2("DATETIME_PRECISION", "''", 255L, 11, SchemaDefinitions.precisionDefaultFormula),
				new ColumnDefinition2("PROCEDURE_DESCRIPTION", "Description", 255L, 16),
				new ColumnDefinition2("PROVIDER_TYPE", "DataType", 255L, 1001)
			};
			SchemaDefinitions.ProcedureParametersColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("INDEX_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("INDEX_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("INDEX_NAME", "IndexName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("UNIQUE", "IsUnique", 255L, 3),
				new ColumnDefinition2("PRIMARY", "IsPrimary", 255L, 3),
				new ColumnDefinition2("TYPE", "Type", 255L, 10),
				new ColumnDefinition2("COMMENT", "", 255L, 16)
			};
			SchemaDefinitions.IndexesSchemaColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("INDEX_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("INDEX_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("INDEX_NAME", "IndexName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("COLUMN_NAME", "ColumnName", 255L, 16),
				new ColumnDefinition2("ORDINAL_POSITION", "CAST(EXPR(Ordinal_Position + 1) AS INT)", 255L, 11),
				new ColumnDefinition2("SORT_ORDER", "SortOrder", 255L, 16)
			};
			SchemaDefinitions.IndexColumnsSchemaColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("CONSTRAINT_CATALOG", "''", 255L, 16),
				new ColumnDefinition2("CONSTRAINT_SCHEMA", "''", 255L, 16),
				new ColumnDefinition2("CONSTRAINT_NAME", "ForeignKeyName", 255L, 16),
				new ColumnDefinition2("TABLE_CATALOG", "CatalogName", 255L, 16),
				new ColumnDefinition2("TABLE_SCHEMA", "SchemaName", 255L, 16),
				new ColumnDefinition2("TABLE_NAME", "TableName", 255L, 16),
				new ColumnDefinition2("CONSTRAINT_TYPE", "'FOREIGN KEY'", 255L, 16),
				new ColumnDefinition2("IS_DEFERRABLE", "'NO'", 255L, 16),
				new ColumnDefinition2("INITIALLY_DEFERRED", "'NO'", 255L, 16),
				new ColumnDefinition2("ColumnName", "ColumnName", 255L, 16),
				new ColumnDefinition2("ReferencedTableCatalog", "ReferencedCatalogName", 255L, 16),
				new ColumnDefinition2("ReferencedTableSchema", "ReferencedSchemaName", 255L, 16),
				new ColumnDefinition2("ReferencedTableName", "ReferencedTableName", 255L, 16),
				new ColumnDefinition2("ReferencedColumn", "ReferencedColumnName", 255L, 16)
			};
			SchemaDefinitions.ForeignKeysSchemaColumns = array;
			// Only names, sizes and type codes are given here, with no source text, matching the
			// other purely descriptive collections such as ReservedWords.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("CollectionName", 255L, 16),
				new ColumnDefinition2("NumberOfRestrictions", 255L, 11),
				new ColumnDefinition2("NumberOfIdentifierParts", 255L, 11)
			};
			SchemaDefinitions.MetaDataCollectionsColumns = array;
			// Built from the shared name fields, so renaming one of those fields also renames the
			// column here.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2(SchemaDefinitions.CollectionNameColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.RestrictionNameColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.RestrictionDefaultColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.RestrictionNumberColumn, 255L, 11)
			};
			SchemaDefinitions.RestrictionsColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("Name", "Name", 255L, 16),
				new ColumnDefinition2("ShortDescription", "ShortDescription", 255L, 16),
				new ColumnDefinition2("Type", "Type", 255L, 16),
				new ColumnDefinition2("Values", "Values", 255L, 16),
				new ColumnDefinition2("Default", "Default", 255L, 16),
				new ColumnDefinition2("Category", "Category", 255L, 16),
				new ColumnDefinition2("Required", "Required", 255L, 16),
				new ColumnDefinition2("Value", "Value", 255L, 16),
				new ColumnDefinition2("Visible", "Visible", 255L, 16),
				new ColumnDefinition2("Sensitive", "Sensitive", 255L, 16),
				new ColumnDefinition2("Password", "Password", 255L, 16),
				new ColumnDefinition2("Etc", "Etc", 255L, 16)
			};
			SchemaDefinitions.DataSourceInformationColumns = array;
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2("ReservedWord", 255L, 16)
			};
			SchemaDefinitions.ReservedWordsColumns = array;
			// The twenty-two DataTypes columns reuse the name fields assigned at the top of this
			// constructor; codes 16, 11 and 3 give string, int and bool columns through ToClrType.
			array = new ColumnDefinition2[]
			{
				new ColumnDefinition2(SchemaDefinitions.TypeNameColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.ProviderDbTypeColumn, 255L, 11),
				new ColumnDefinition2(SchemaDefinitions.ColumnSizeColumn, 255L, 11),
				new ColumnDefinition2(SchemaDefinitions.CreateFormatColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.CreateParametersColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.DataTypeColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.IsAutoIncrementableColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsBestMatchColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsCaseSensitiveColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsConcurrencyTypeColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsFixedLengthColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsFixedPrecisionScaleColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsLiteralSupportedColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsLongColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsNullableColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsSearchableColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsSearchableWithLikeColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.IsUnsignedColumn, 255L, 3),
				new ColumnDefinition2(SchemaDefinitions.LiteralPrefixColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.LiteralSuffixColumn, 255L, 16),
				new ColumnDefinition2(SchemaDefinitions.MaximumScaleColumn, 255L, 11),
				new ColumnDefinition2(SchemaDefinitions.MinimumScaleColumn, 255L, 11)
			};
			SchemaDefinitions.DataTypesColumns = array;
			// Copying into a new list leaves ColumnsSchemaColumns unchanged; the view variant is
			// that layout plus one trailing VIEW_NAME column read from TableName.
			List<ColumnDefinition2> list = new List<ColumnDefinition2>(SchemaDefinitions.ColumnsSchemaColumns);
			list.Add(new ColumnDefinition2("VIEW_NAME", "TableName", 255L, 16));
			SchemaDefinitions.ColumnsWithViewColumns = list.ToArray();
		}

		/// <summary>
		/// Returns the value of the named column in the current row, or null when the source is not
		/// an IResultSet or the name is not found. The index argument is passed as the second
		/// GetValue argument, the slot ResultSetDataReader fills with an expected type code.
		/// </summary>
		internal static object GetResultValue(object source, string columnName, int index)
		{
			object result;
			if (source is IResultSet)
			{
				// A new collection is built from the metadata on every call, so repeated lookups
				// in a loop repeat this work.
				ColumnInfoCollection columns = new ColumnInfoCollection(((IResultSet)source).GetMetadata());
				int num = columns.FindOrdinal(columnName, null);
				if (num > -1)
				{
					result = ((IResultSet)source).GetValue(num, index);
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Copies every remaining row of the result set into a new DataTable named tableName, one
		/// column per metadata entry named by its alias. The result set is read to its end by the
		/// Next loop, so its rows cannot be read again through it afterwards.
		/// </summary>
		internal static DataTable ToDataTable(IResultSet resultSet, string tableName)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = tableName;
			ColumnInfo[] metadata = resultSet.GetMetadata();
			int[] array = new int[metadata.Length];
			// Type codes are kept in a parallel array so the row loop can pick a conversion
			// without rereading metadata; a code unknown to ToClrType throws here before any row
			// is read, and duplicate aliases make Columns.Add throw DuplicateNameException.
			for (int i = 0; i < metadata.Length; i++)
			{
				string columnAlias = metadata[i].GetColumnAlias();
				int dataType = metadata[i].GetDataType();
				array[i] = dataType;
				dataTable.Columns.Add(columnAlias, SchemaDefinitions.ToClrType(dataType));
			}
			int count = dataTable.Columns.Count;
			object[] array2 = null;
			object value;
			// A fresh object array is made per row because Rows.Add copies the values into the new
			// row; the count comes from the table columns, which equals the metadata length.
			while (resultSet.Next())
			{
				array2 = new object[count];
				for (int j = 0; j < count; j++)
				{
					value = resultSet.GetValue(j);
					if (value == null)
					{
						array2[j] = null;
					}
					else
					{
						// Codes 5 and 6 become DateTime and 17 becomes TimeSpan through the
						// converters below, matching ResultSetDataReader.GetValue; every other
						// non-null value, including Guid-coded ones, is stored as returned.
						switch (array[j])
						{
						case 5:
						case 6:
							array2[j] = SchemaDefinitions.ToDateTimeValue(value);
							break;
						case 17:
							array2[j] = SchemaDefinitions.ToTimeSpanValue(value);
							break;
						default:
							array2[j] = value;
							break;
						}
					}
				}
				dataTable.Rows.Add(array2);
			}
			return dataTable;
		}

		/// <summary>
		/// Builds a schema table with one row per result column; ResultSetDataReader.GetSchemaTable
		/// passes the command text as tableName and sets includeKeys from two command option bits.
		/// </summary>
		internal static DataTable BuildColumnsSchema(ColumnInfo[] columns, string tableName, bool includeKeys)
		{
			DataTable dataTable = new DataTable();
			dataTable.TableName = tableName;
			DataTable result;
			// With null metadata the table is returned with its name but no columns at all, not
			// even the layout columns.
			if (columns == null)
			{
				result = dataTable;
			}
			else
			{
				// The column types come from ColumnsMetadataColumns: the two type-describing
				// columns are declared as System.Type, and every other column uses the
				// definition's Size value as a type code for ToClrType.
				for (int i = 0; i < SchemaDefinitions.ColumnsMetadataColumns.Length; i++)
				{
					ColumnDefinition2 definition = SchemaDefinitions.ColumnsMetadataColumns[i];
					string name = definition.Name;
					if (name.Equals("SystemDataType", StringComparison.InvariantCultureIgnoreCase) || name.Equals("DataType", StringComparison.InvariantCultureIgnoreCase))
					{
						dataTable.Columns.Add(name, typeof(Type));
					}
					else
					{
						dataTable.Columns.Add(definition.Name, SchemaDefinitions.ToClrType(definition.Size));
					}
				}
				// Id, the qualified column name, is the primary key, so two result columns with
				// the same qualified name make Rows.Add throw ConstraintException.
				dataTable.PrimaryKey = new DataColumn[]
				{
					dataTable.Columns["Id"]
				};
				for (int j = 0; j < columns.Length; j++)
				{
					DataRow dataRow = dataTable.NewRow();
					ColumnInfo columnInfo = columns[j];
					dataRow["Id"] = SqlMetadataHelper.GetQualifiedName(columnInfo);
					dataRow["ColumnName"] = columnInfo.GetColumnAlias();
					dataRow["ColumnOrdinal"] = columnInfo.GetOrdinal();
					dataRow["Ordinal"] = columnInfo.GetOrdinal();
					dataRow["TableName"] = columnInfo.GetTableAlias();
					dataRow["BaseServerName"] = "";
					dataRow["BaseSchemaName"] = columnInfo.GetSchemaName();
					dataRow["BaseCatalogName"] = columnInfo.GetCatalogName();
					dataRow["BaseTableName"] = columnInfo.GetTableName();
					dataRow["BaseColumnName"] = columnInfo.GetColumnName();
					dataRow["IsDBGenerated"] = columnInfo.GetIsDbGenerated();
					dataRow["ColumnSize"] = columnInfo.GetColumnSize();
					dataRow["IsLong"] = "FALSE";
					// Key information is written only when the caller asks for it; otherwise IsKey
					// is DBNull and IsUnique is false.
					if (includeKeys)
					{
						dataRow["IsKey"] = columnInfo.GetIsKey();
					}
					else
					{
						dataRow["IsKey"] = DBNull.Value;
					}
					dataRow["IsRowVersion"] = "FALSE";
					dataRow["SystemDataType"] = SchemaDefinitions.ToClrType(columnInfo.GetDataType());
					dataRow["DataType"] = SchemaDefinitions.ToClrType(columnInfo.GetDataType());
					dataRow["IsNullable"] = columnInfo.GetIsNullable();
					dataRow["IsExpression"] = "FALSE";
					dataRow["IsHidden"] = columnInfo.GetIsHidden();
					dataRow["IsReadOnly"] = columnInfo.GetIsReadonly();
					dataRow["Description"] = columnInfo.GetDescription();
					dataRow["IsAutoIncrement"] = columnInfo.GetIsAutoIncrement();
					if (includeKeys)
					{
						dataRow["IsUnique"] = columnInfo.GetIsKey();
					}
					else
					{
						dataRow["IsUnique"] = false;
					}
					dataRow["NonVersionedProviderType"] = columnInfo.GetDataType();
					dataRow["AllowDBNull"] = columnInfo.GetIsNullable();
					// An extra ProviderType entry wins when it parses as an integer; otherwise the
					// column's own data type code is used.
					int providerType = Utilities.ParseIntOrDefault(columnInfo.GetExtraInfo("ProviderType"), columnInfo.GetDataType());
					dataRow["ProviderType"] = providerType;
					dataRow["NumericScale"] = columnInfo.GetScale();
					dataRow["NumericPrecision"] = columnInfo.GetPrecision();
					dataRow["CompactDataType"] = columnInfo.GetDataType();
					dataRow["CompactDataType"] = columnInfo.GetDataType();
					// Ordinals are zero-based in the metadata and one-based here, so ordinal 0
					// gives ORDINAL_POSITION 1.
					dataRow["ORDINAL_POSITION"] = columnInfo.GetOrdinal() + 1;
					dataRow["TABLE_NAME"] = columnInfo.GetTableAlias();
					dataRow["COLUMN_NAME"] = columnInfo.GetColumnAlias();
					dataTable.Rows.Add(dataRow);
				}
				result = dataTable;
			}
			return result;
		}

		/// <summary>
		/// Maps an integer type code to its CLR type, e.g. 16 to string, 11 to int, 3 to bool and
		/// 1001 to System.Type; codes not listed, such as 4, 13 or 14, fall through to the
		/// exception.
		/// </summary>
		public static Type ToClrType(int dataType)
		{
			Type result;
			switch (dataType)
			{
			case -99:
				result = typeof(object);
				return result;
			case 1:
				result = typeof(byte[]);
				return result;
			case 2:
				result = typeof(byte);
				return result;
			case 3:
				result = typeof(bool);
				return result;
			case 5:
			case 6:
				result = typeof(DateTime);
				return result;
			case 7:
				result = typeof(decimal);
				return result;
			case 8:
				result = typeof(double);
				return result;
			case 9:
				result = typeof(Guid);
				return result;
			case 10:
				result = typeof(short);
				return result;
			case 11:
				result = typeof(int);
				return result;
			case 12:
				result = typeof(long);
				return result;
			case 15:
				result = typeof(float);
				return result;
			case 16:
				result = typeof(string);
				return result;
			case 17:
				result = typeof(TimeSpan);
				return result;
			case 1001:
				result = typeof(Type);
				return result;
			}
			// Callers such as ToDataTable and GetFieldType get this exception for any code absent
			// from the switch.
			throw new SystemException(ErrorFactory.Q("Invalid data type", new object[0]));
		}

		/// <summary>
		/// Returns three values for a type code: a size, a second value derived from it, and a
		/// scale capped by that second value. With no length and no scale for code 11: DefaultSize
		/// gives 11, ClampScale(11, 11) decrements to 10, DefaultScale gives 0, so the result is
		/// [11, 10, 0]. Code 7 gives [30, 28, 6] and code 16 gives [2000, 2000, 0].
		/// </summary>
		public static int[] GetColumnSizes(int dataType, string length, string scale)
		{
			int[] result;
			int num;
			int num2;
			// Null or empty text selects the defaults; otherwise the parsed length is used, and
			// codes 10, 11 and 12 lose one, so a parsed 10 with code 11 gives a second value of 9.
			if (length == null || length.Length <= 0)
			{
				num = SchemaDefinitions.DefaultSize(dataType);
				num2 = SchemaDefinitions.GetScale(dataType, num);
			}
			else
			{
				num = DataHelper.ParseInteger(length);
				num2 = SchemaDefinitions.AdjustLengthForType(dataType, num);
			}
			int num3;
			if (scale == null || scale.Length <= 0)
			{
				num3 = SchemaDefinitions.DefaultScale(dataType);
			}
			else
			{
				num3 = DataHelper.ParseInteger(scale);
			}
			// The scale never exceeds the second value, e.g. code 6 with no inputs gives [25, 25,
			// 3] and a parsed scale of 40 with a second value of 25 becomes 25.
			num3 = Math.Min(num2, num3);
			result = new int[]
			{
				num,
				num2,
				num3
			};
			return result;
		}

		/// <summary>
		/// Returns size unchanged when it lies inside the per-code range, else that code's default
		/// width. A size of zero or below always counts as unset; DefaultSize passes -1 to obtain
		/// the default directly.
		/// </summary>
		public static int ClampSize(int dataType, int size, int scale)
		{
			int num;
			switch (dataType)
			{
			case 2:
				if (size <= 0 || size > 4)
				{
					num = 4;
				}
				else
				{
					num = size;
				}
				break;
			case 3:
				if (size <= 0 || size > 5)
				{
					num = 1;
				}
				else
				{
					num = size;
				}
				break;
			case 5:
				if (size <= 0 || size > 10)
				{
					num = 10;
				}
				else
				{
					num = size;
				}
				break;
			// For code 6 the default width grows with scale: 25 alone, or 25 + scale + 1 when
			// scale is positive, so scale 3 gives 29; code 17 follows the same rule from 8, so
			// scale 3 gives 12.
			case 6:
				if (size <= 0 || size > 33)
				{
					int num2 = 25;
					if (scale > 0)
					{
						num2 += scale + 1;
					}
					num = num2;
				}
				else
				{
					num = size;
				}
				break;
			case 7:
				if (size <= 0 || size > 30)
				{
					num = 30;
				}
				else
				{
					num = size;
				}
				break;
			case 8:
				if (size <= 0 || size > 22)
				{
					num = 22;
				}
				else
				{
					num = size;
				}
				break;
			case 10:
				if (size <= 0 || size > 6)
				{
					num = 6;
				}
				else
				{
					num = size;
				}
				break;
			case 11:
				if (size <= 0 || size > 11)
				{
					num = 11;
				}
				else
				{
					num = size;
				}
				break;
			case 12:
				if (size <= 0 || size > 20)
				{
					num = 20;
				}
				else
				{
					num = size;
				}
				break;
			case 15:
				if (size <= 0 || size > 13)
				{
					num = 13;
				}
				else
				{
					num = size;
				}
				break;
			// Code 16 has only a lower bound, so any positive size, however large, is kept.
			case 16:
				if (size <= 0)
				{
					num = 2000;
				}
				else
				{
					num = size;
				}
				break;
			case 17:
				if (size <= 0 || size > 16)
				{
					int num2 = 8;
					if (scale > 0)
					{
						num2 += scale + 1;
					}
					num = num2;
				}
				else
				{
					num = size;
				}
				break;
			// Codes without a case keep any size of zero or more, so zero stays zero here, unlike
			// the listed codes; a negative size becomes 2000.
			default:
				if (size >= 0)
				{
					num = size;
				}
				else
				{
					num = 2000;
				}
				break;
			}
			return num;
		}

		/// <summary>
		/// GetScale calls this with a size, so value is the size to derive the second
		/// GetColumnSizes value from; out-of-range input yields the code's fixed default.
		/// </summary>
		public static int ClampScale(int dataType, int value)
		{
			int result;
			switch (dataType)
			{
			case 2:
				if (value <= 0 || value > 3)
				{
					result = 3;
				}
				else
				{
					result = value;
				}
				break;
			case 3:
				if (value <= 0 || value > 5)
				{
					result = 1;
				}
				else
				{
					result = value;
				}
				break;
			case 5:
				if (value <= 0 || value > 10)
				{
					result = 10;
				}
				else
				{
					result = value;
				}
				break;
			case 6:
				if (value <= 0 || value > 33)
				{
					result = 33;
				}
				else
				{
					result = value;
				}
				break;
			// Code 7 subtracts two when the result stays between 1 and 30, else keeps value as
			// given: 30 gives 28, 1 gives 1 and 40 gives 40.
			case 7:
				int reduced = value - 2;
				if (reduced <= 0 || reduced > 30)
				{
					result = value;
				}
				else
				{
					result = reduced;
				}
				break;
			case 8:
				if (value <= 0 || value > 15)
				{
					result = 15;
				}
				else
				{
					result = value;
				}
				break;
			// For codes 10, 11 and 12 the value is decremented before the range test and that
			// decremented value is returned, e.g. code 10 with 6 gives 5, with 1 gives the default
			// 5, and code 12 with 20 gives 19.
			case 10:
				if (--value <= 0 || value > 5)
				{
					result = 5;
				}
				else
				{
					result = value;
				}
				break;
			case 11:
				if (--value <= 0 || value > 10)
				{
					result = 10;
				}
				else
				{
					result = value;
				}
				break;
			case 12:
				if (--value <= 0 || value > 19)
				{
					result = 19;
				}
				else
				{
					result = value;
				}
				break;
			case 15:
				if (value <= 0 || value > 7)
				{
					result = 7;
				}
				else
				{
					result = value;
				}
				break;
			// Code 16 has no upper bound; only zero or below falls back to 255.
			case 16:
				if (value <= 0)
				{
					result = 255;
				}
				else
				{
					result = value;
				}
				break;
			case 17:
				if (value <= 0 || value > 16)
				{
					result = 16;
				}
				else
				{
					result = value;
				}
				break;
			default:
				if (value >= 0)
				{
					result = value;
				}
				else
				{
					result = 255;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Chooses a scale per type code: 2, 3, 5, 10, 11 and 12 always get 0 whatever is passed,
		/// and unlisted codes keep any non-negative scale and map negatives to 0.
		/// </summary>
		public static int ClampScaleToType(int dataType, int scale)
		{
			int result;
			switch (dataType)
			{
			case 2:
			case 3:
			case 5:
			case 10:
			case 11:
			case 12:
				result = 0;
				break;
			// Codes 6 and 17 keep 1 to 7 and turn everything else into 3, including 0; code 7
			// keeps 0 to 30 and otherwise gives 6.
			case 6:
			case 17:
				if (scale > 0 && scale <= 7)
				{
					result = scale;
				}
				else
				{
					result = 3;
				}
				break;
			case 7:
				if (scale >= 0 && scale <= 30)
				{
					result = scale;
				}
				else
				{
					result = 6;
				}
				break;
			default:
				if (scale >= 0)
				{
					result = scale;
				}
				else
				{
					result = 0;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Passing -1 for both size and scale forces the fallback branch of ClampSize, e.g. 11 for
		/// code 11, 30 for code 7, 25 for code 6 and 2000 for code 16.
		/// </summary>
		public static int DefaultSize(int dataType)
		{
			int result = SchemaDefinitions.ClampSize(dataType, -1, -1);
			return result;
		}

		public static int GetScale(int dataType, int size)
		{
			int result = SchemaDefinitions.ClampScale(dataType, size);
			return result;
		}

		/// <summary>
		/// Codes 10, 11 and 12 subtract one, matching the decrement ClampScale applies to the same
		/// codes, so a given length and a defaulted one yield a second value by the same rule.
		/// </summary>
		public static int AdjustLengthForType(int dataType, int length)
		{
			int result;
			switch (dataType)
			{
			case 10:
			case 11:
			case 12:
				result = length - 1;
				break;
			default:
				result = length;
				break;
			}
			return result;
		}

		/// <summary>
		/// Passing -1 forces the fallback of ClampScaleToType, e.g. 6 for code 7 and 3 for codes 6
		/// and 17.
		/// </summary>
		public static int DefaultScale(int dataType)
		{
			int result = SchemaDefinitions.ClampScaleToType(dataType, -1);
			return result;
		}

		/// <summary>
		/// The comparison is exact and case-sensitive, so "INT" or " int" reach the exception;
		/// "real" gives double while "float" gives float.
		/// </summary>
		public static Type ParseSqlType(string typeName)
		{
			Type type = null;
			if ("bigint".Equals(typeName))
			{
				type = typeof(long);
			}
			else if ("binary".Equals(typeName))
			{
				type = typeof(byte[]);
			}
			else if ("bool".Equals(typeName))
			{
				type = typeof(bool);
			}
			else if ("tinyint".Equals(typeName))
			{
				type = typeof(sbyte);
			}
			else if ("date".Equals(typeName))
			{
				type = typeof(DateTime);
			}
			else if ("decimal".Equals(typeName))
			{
				type = typeof(decimal);
			}
			else if ("real".Equals(typeName))
			{
				type = typeof(double);
			}
			else if ("int".Equals(typeName))
			{
				type = typeof(int);
			}
			else if ("float".Equals(typeName))
			{
				type = typeof(float);
			}
			else if ("smallint".Equals(typeName))
			{
				type = typeof(short);
			}
			else if ("time".Equals(typeName))
			{
				type = typeof(TimeSpan);
			}
			else if ("datetime".Equals(typeName))
			{
				type = typeof(DateTime);
			}
			else if ("varchar".Equals(typeName))
			{
				type = typeof(string);
			}
			else
			{
				if (!"uuid".Equals(typeName))
				{
					throw new SystemException(ErrorFactory.Q("Invalid data type", new object[0]));
				}
				type = typeof(Guid);
			}
			return type;
		}

		/// <summary>
		/// Lists the fourteen names ParseSqlType accepts, in the order it tests them, so every
		/// returned name parses without throwing.
		/// </summary>
		public static string[] GetSqlTypeNames()
		{
			string[] array = new string[]
			{
				"bigint",
				"binary",
				"bool",
				"tinyint",
				"date",
				"decimal",
				"real",
				"int",
				"float",
				"smallint",
				"time",
				"datetime",
				"varchar",
				"uuid"
			};
			return array;
		}

		/// <summary>
		/// Gives the name for a type code; unlike ToClrType it never throws, returning "unknown"
		/// for any other code, including -99 and 1001, and "unknown" itself is not accepted by
		/// ParseSqlType.
		/// </summary>
		public static string GetSqlTypeName(int dataType)
		{
			string result;
			switch (dataType)
			{
			case 1:
				result = "binary";
				return result;
			case 2:
				result = "tinyint";
				return result;
			case 3:
				result = "bool";
				return result;
			case 5:
				result = "date";
				return result;
			case 6:
				result = "datetime";
				return result;
			case 7:
				result = "decimal";
				return result;
			case 8:
				result = "real";
				return result;
			case 9:
				result = "uuid";
				return result;
			case 10:
				result = "smallint";
				return result;
			case 11:
				result = "int";
				return result;
			case 12:
				result = "bigint";
				return result;
			case 15:
				result = "float";
				return result;
			case 16:
				result = "varchar";
				return result;
			case 17:
				result = "time";
				return result;
			}
			result = "unknown";
			return result;
		}

		/// <summary>
		/// Accepts a FlexibleDateTime or a DateTime; any other input, including null, yields a
		/// DateTime of zero ticks rather than an error.
		/// </summary>
		public static DateTime ToDateTimeValue(object value)
		{
			DateTime result;
			if (value is FlexibleDateTime)
			{
				DateTime dateTime = ((FlexibleDateTime)value).GetDateTime();
				// SpecifyKind relabels the value as local time without changing its ticks, so the
				// clock reading stays as stored.
				if (dateTime.Kind == DateTimeKind.Unspecified)
				{
					dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
				}
				result = dateTime;
			}
			else if (value is DateTime)
			{
				result = (DateTime)value;
			}
			else
			{
				result = new DateTime(0L);
			}
			return result;
		}

		/// <summary>
		/// Accepts a FlexibleDateTime, TimeSpan or DateTime; anything else, null included, yields
		/// TimeSpan.Zero.
		/// </summary>
		public static TimeSpan ToTimeSpanValue(object value)
		{
			TimeSpan result;
			if (value is FlexibleDateTime)
			{
				FlexibleDateTime flexibleDateTime = (FlexibleDateTime)value;
				// The span is the FlexibleDateTime's ticks minus a fixed tick offset, so the
				// result depends on the whole date and not only on the time of day.
				result = new TimeSpan(flexibleDateTime.GetDateTime().Ticks - 621355968000000000L);
			}
			else if (value is TimeSpan)
			{
				result = (TimeSpan)value;
			}
			else if (value is DateTime)
			{
				// A plain DateTime keeps only its time of day; the date part is dropped.
				result = ((DateTime)value).TimeOfDay;
			}
			else
			{
				result = TimeSpan.Zero;
			}
			return result;
		}

		/// <summary>
		/// Handles a 16-byte array or a string; any other input, including null or an array of
		/// another length, yields the all-zero Guid.
		/// </summary>
		public static Guid ToGuidValue(object value)
		{
			Guid result;
			if (value is byte[] && ((byte[])value).Length == 16)
			{
				byte[] bytes = (byte[])value;
				// The first three Guid fields are assembled from bytes 0 to 3, 4 to 5 and 6 to 7
				// with the first byte of each group as the most significant, while the last eight
				// bytes are copied unchanged.
				int num = (int)(4278190080L & (long)bytes[0] << 24) | 16711680 & bytes[1] << 16 | 65280 & bytes[2] << 8 | (255 & bytes[3]);
				int num2 = 65280 & bytes[4] << 8 | (255 & bytes[5]);
				int num3 = 65280 & bytes[6] << 8 | (255 & bytes[7]);
				byte[] array = new byte[8];
				Array.Copy(bytes, 8, array, 0, 8);
				Guid guid = new Guid(num, (short)num2, (short)num3, array);
				result = guid;
			}
			else if (value is string)
			{
				// The Guid string constructor throws FormatException for text it cannot parse; no
				// handling is done here.
				Guid guid2 = new Guid((string)value);
				result = guid2;
			}
			else
			{
				result = default(Guid);
			}
			return result;
		}
	}
}
