/*
 * Converts database metadata records for tables, columns, stored procedures and procedure
 * parameters to flat rows and back. Each reader subclass fixes a column layout. ToRow lays a
 * record out as a ValueList in that order, and ReadRecord rebuilds a record from an IResultSet by
 * the same indexes, using shared helpers that tolerate missing values. Extra info is stored as XML
 * text under a Root element: BuildExtraInfoXml writes it, and two XmlCacheHandler subclasses parse
 * it back into a map or into a flat name/value list. ProviderMetaData is an abstract base for
 * provider catalogs, and InitializeOptions fills in the settings it takes from the connection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// One column of a reader's row layout: a label, a zero-based position and two sizes.
	/// ReadRecord fetches a value by Index, so Index must equal the column's slot in the reader's
	/// Columns array and in ToRow's output.
	/// </summary>
	internal sealed class ColumnDefinition2
	{
		public readonly string Label;
		public readonly int Index;
		public readonly int Size;
		public readonly int MaxLength;
		/// <summary>
		/// The two-argument form sets Size to 16 and MaxLength to 2000. In every reader here, only
		/// the ExtraInfo column uses the four-argument form instead, with MaxLength 65535.
		/// </summary>
		public ColumnDefinition2(string label, int index) {
			Label = label;
			Index = index;
			Size = 16;
			MaxLength = 2000;
		}
		public ColumnDefinition2(string label, int index, int size, int maxLength) {
			Label = label;
			Index = index;
			Size = size;
			MaxLength = maxLength;
		}
	}
	/// <summary>
	/// Base for all record readers. GetColumns, ToRow and ReadRecord must agree on order: the value
	/// at position i of ToRow's list belongs to GetColumns()[i], and that column's Index is i.
	/// </summary>
	internal abstract class MetaRowReader<TRecord>
	{
		public abstract ColumnDefinition2[] GetColumns();
		public abstract ValueList ToRow(object record);
		public abstract TRecord ReadRecord(EvdeFen.Sql.IResultSet resultSet);
		/// <summary>
		/// Calls GetValue with the index and 16, then casts the result to string. A value that is
		/// neither null nor a string fails that cast with InvalidCastException.
		/// </summary>
		protected internal string ReadStringValue(EvdeFen.Sql.IResultSet resultSet, int index){
			string value=(string)resultSet.GetValue(index, 16);
			string result;
			if ((value == null))
			{
				value = null;
			}
			result=value;
			return result;
		}
		/// <summary>
		/// Turns both null and DBNull.Value into plain null, so callers test only one case. Any
		/// other value is returned unchanged.
		/// </summary>
		protected internal object ReadObjectValue(EvdeFen.Sql.IResultSet resultSet, int index){
			object value=resultSet.GetValue(index);
			object result;
			if (((value != null) && (value != System.DBNull.Value)))
			{
			}
			else
			{
				value = null;
			}
			result=value;
			return result;
		}
		/// <summary>
		/// Example: a DBNull ordinal becomes null in ReadObjectValue, so defaultValue (0 for
		/// ordinals) is returned. Any other value is cast to string and handed to StringUtil.sv
		/// together with the same default.
		/// </summary>
		protected internal int ReadIntValue(EvdeFen.Sql.IResultSet resultSet, int index, int defaultValue){
			object value=ReadObjectValue(resultSet, index);
			int result;
			if ((value == null))
			{
				result=defaultValue;
			}
			else
			{
				result=StringUtil.sv((string)value, defaultValue);
			}
			return result;
		}
		/// <summary>
		/// Same pattern as ReadIntValue: a missing value gives defaultValue, and any other value is
		/// cast to string and passed to StringUtil.su with the default.
		/// </summary>
		protected internal bool ReadBoolValue(EvdeFen.Sql.IResultSet resultSet, int index, bool defaultValue){
			object value=ReadObjectValue(resultSet, index);
			bool result;
			if ((value == null))
			{
				result=defaultValue;
			}
			else
			{
				result=StringUtil.su((string)value, defaultValue);
			}
			return result;
		}
		/// <summary>
		/// Only null is replaced by defaultValue. An empty string is returned as it is.
		/// </summary>
		protected internal string ReadStringOrDefault(EvdeFen.Sql.IResultSet resultSet, int index, string defaultValue){
			string value=ReadStringValue(resultSet, index);
			string result;
			if ((value == null))
			{
				result=defaultValue;
			}
			else
			{
				result=value;
			}
			return result;
		}
		/// <summary>
		/// Parsing happens only when StringUtil.Xh returns false for the text; otherwise the result
		/// is null. Each call builds a fresh TableRestrictionReader with "/Root/Info" registered,
		/// feeds it the text, and returns the map it collected. Because the reader is new each
		/// time, no entries carry over between records.
		/// </summary>
		protected internal ColumnCollection BuildInfoMap(string xml){
			TableRestrictionReader reader;
			ColumnCollection result;
			if ((StringUtil.Xh(xml) == false))
			{
				reader=new TableRestrictionReader();
				reader.AddExcludedPath("/Root/Info");
				reader.TryBeginCache(xml);
				result=reader.BuildResult();
			}
			else
			{
				result=null;
			}
			return result;
		}
		/// <summary>
		/// Same steps as BuildInfoMap, but a NameListRestrictionReader collects the Info entries as
		/// a flat list of names and values.
		/// </summary>
		protected internal RecordList<string> ParseInfoList(string xml){
			NameListRestrictionReader reader;
			RecordList<string> result;
			if ((StringUtil.Xh(xml) == false))
			{
				reader=new NameListRestrictionReader();
				reader.AddExcludedPath("/Root/Info");
				reader.TryBeginCache(xml);
				result=reader.BuildNameList();
			}
			else
			{
				result=null;
			}
			return result;
		}
		/// <summary>
		/// Differs from BuildInfoMap only in the registered path, "/Root/AdvancedInfo". That path
		/// matches the elements SpParameterInfoReader writes in WriteExtraInfo.
		/// </summary>
		protected internal ColumnCollection BuildAdvancedInfoMap(string xml){
			TableRestrictionReader reader;
			ColumnCollection result;
			if ((StringUtil.Xh(xml) == false))
			{
				reader=new TableRestrictionReader();
				reader.AddExcludedPath("/Root/AdvancedInfo");
				reader.TryBeginCache(xml);
				result=reader.BuildResult();
			}
			else
			{
				result=null;
			}
			return result;
		}
		/// <summary>
		/// The record is cast to IExtraInfo. A null record yields null XML, and a non-null record
		/// that does not implement the interface raises InvalidCastException. The output is a Root
		/// element holding one Info element per name, in the order ListExtraInfoNames returns them.
		/// Each name and value goes through StringUtil.Xz before being written.
		/// </summary>
		protected internal string BuildExtraInfoXml(TRecord record){
			EvdeFen.Sql.IExtraInfo extraInfo=(EvdeFen.Sql.IExtraInfo)((object)record);
			SqlTextBuilder builder;
			string[] names;
			string name;
			string value;
			string xml;
			if ((extraInfo != null))
			{
				builder=new SqlTextBuilder();
				builder.Ym("<Root>");
						names=extraInfo.ListExtraInfoNames();
						foreach(string item in names)
						{
							name=item;
							value=extraInfo.GetExtraInfo(name);
							builder.Ym((("<Info name=\"" + StringUtil.Xz(name)) + "\">"));
							builder.Ym(StringUtil.Xz(value));
							builder.Ym("</Info>");
						}
				// The hook runs after the Info elements and before the closing tag, so anything a
				// subclass writes ends up inside Root. For a parameter with one extra-info name,
				// the result holds one Info element followed by one AdvancedInfo element.
				WriteExtraInfo(record, builder);
				builder.Ym("</Root>");
				xml=builder.ToString();
			}
			else
			{
				xml=null;
			}
			return xml;
		}
		/// <summary>
		/// Writes nothing by default. SpParameterInfoReader overrides it.
		/// </summary>
		protected internal virtual void WriteExtraInfo(TRecord record, SqlTextBuilder builder){
		}
	}
	/// <summary>
	/// Row layout for table records: eight columns at indexes 0 to 7, ending with ExtraInfo.
	/// </summary>
	internal sealed class TableInfoReader : MetaRowReader<EvdeFen.Sql.TableInfo>
	{
		public static ColumnDefinition2 CatalogNameColumn=new ColumnDefinition2("CatalogName", 0);
		public static ColumnDefinition2 SchemaNameColumn=new ColumnDefinition2("SchemaName", 1);
		public static ColumnDefinition2 TableNameColumn=new ColumnDefinition2("TableName", 2);
		public static ColumnDefinition2 TableTypeColumn=new ColumnDefinition2("TableType", 3);
		public static ColumnDefinition2 PropertiesColumn=new ColumnDefinition2("Properties", 4);
		public static ColumnDefinition2 RemarkColumn=new ColumnDefinition2("Remark", 5);
		public static ColumnDefinition2 IsHiddenColumn=new ColumnDefinition2("IsHidden", 6);
		public static ColumnDefinition2 ExtraInfoColumn=new ColumnDefinition2("ExtraInfo", 7, 16, 65535);
		/// <summary>
		/// The order here must match the Add calls in ToRow and the Index of each column.
		/// </summary>
		public static ColumnDefinition2[] Columns={CatalogNameColumn,SchemaNameColumn,TableNameColumn,TableTypeColumn,PropertiesColumn,RemarkColumn,IsHiddenColumn,ExtraInfoColumn};
		public override ColumnDefinition2[] GetColumns(){
			ColumnDefinition2[] columns=Columns;
			return columns;
		}
		/// <summary>
		/// The record must be a TableInfo, or the cast throws. The last slot holds the XML string
		/// from BuildExtraInfoXml.
		/// </summary>
		public override ValueList ToRow(object record){
			EvdeFen.Sql.TableInfo table=(EvdeFen.Sql.TableInfo)record;
			ValueList row=new ValueList();
			row.Add((object)table.GetCatalogName());
			row.Add((object)table.GetSchemaName());
			row.Add((object)table.GetTableName());
			row.Add((object)table.GetTableType());
			row.Add((object)table.GetProperties());
			row.Add((object)table.GetRemark());
			row.Add((object)table.GetIsHidden());
			row.Add((object)BuildExtraInfoXml(table));
			ValueList result=row;
			return result;
		}
		/// <summary>
		/// Every string column falls back to null and IsHidden falls back to false. ExtraInfo text
		/// is parsed into a flat name/value list, which is null when no parse took place.
		/// </summary>
		public override EvdeFen.Sql.TableInfo ReadRecord(EvdeFen.Sql.IResultSet resultSet){
			string catalogName=ReadStringOrDefault(resultSet, CatalogNameColumn.Index, (string)null);
			string schemaName=ReadStringOrDefault(resultSet, SchemaNameColumn.Index, (string)null);
			string tableName=ReadStringOrDefault(resultSet, TableNameColumn.Index, (string)null);
			string tableType=ReadStringOrDefault(resultSet, TableTypeColumn.Index, (string)null);
			string properties=ReadStringOrDefault(resultSet, PropertiesColumn.Index, (string)null);
			string remark=ReadStringOrDefault(resultSet, RemarkColumn.Index, (string)null);
			bool isHidden=ReadBoolValue(resultSet, IsHiddenColumn.Index, false);
			RecordList<string> extraInfo=ParseInfoList(ReadStringOrDefault(resultSet, ExtraInfoColumn.Index, (string)null));
			EvdeFen.Sql.TableInfo table=new EvdeFen.Sql.TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, extraInfo);
			return table;
		}
	}
	/// <summary>
	/// Row layout for column records: 23 columns at indexes 0 to 22.
	/// </summary>
	internal sealed class ColumnInfoReader : MetaRowReader<EvdeFen.Sql.ColumnInfo>
	{
		public static ColumnDefinition2 OrdinalColumn=new ColumnDefinition2("Ordinal", 0);
		public static ColumnDefinition2 IdColumn=new ColumnDefinition2("Id", 1);
		public static ColumnDefinition2 CatalogNameColumn=new ColumnDefinition2("CatalogName", 2);
		public static ColumnDefinition2 SchemaNameColumn=new ColumnDefinition2("SchemaName", 3);
		public static ColumnDefinition2 TableNameColumn=new ColumnDefinition2("TableName", 4);
		public static ColumnDefinition2 TableAliasColumn=new ColumnDefinition2("TableAlias", 5);
		public static ColumnDefinition2 ColumnNameColumn=new ColumnDefinition2("ColumnName", 6);
		public static ColumnDefinition2 ColumnAliasColumn=new ColumnDefinition2("ColumnAlias", 7);
		public static ColumnDefinition2 DataTypeColumn=new ColumnDefinition2("DataType", 8);
		public static ColumnDefinition2 ColumnSizeColumn=new ColumnDefinition2("ColumnSize", 9);
		public static ColumnDefinition2 PrecisionColumn=new ColumnDefinition2("Precision", 10);
		public static ColumnDefinition2 ScaleColumn=new ColumnDefinition2("Scale", 11);
		public static ColumnDefinition2 DataTypeNameColumn=new ColumnDefinition2("DataTypeName", 12);
		public static ColumnDefinition2 IsDbGeneratedColumn=new ColumnDefinition2("IsDbGenerated", 13);
		public static ColumnDefinition2 IsOwnedByDbColumn=new ColumnDefinition2("IsOwnedByDB", 14);
		public static ColumnDefinition2 IsHiddenColumn=new ColumnDefinition2("IsHidden", 15);
		public static ColumnDefinition2 IsNullableColumn=new ColumnDefinition2("IsNullable", 16);
		public static ColumnDefinition2 IsReadonlyColumn=new ColumnDefinition2("IsReadonly", 17);
		public static ColumnDefinition2 IsKeyColumn=new ColumnDefinition2("IsKey", 18);
		public static ColumnDefinition2 IsAutoIncrementColumn=new ColumnDefinition2("IsAutoIncrement", 19);
		public static ColumnDefinition2 DescriptionColumn=new ColumnDefinition2("Description", 20);
		public static ColumnDefinition2 ReferenceColumn=new ColumnDefinition2("Reference", 21);
		public static ColumnDefinition2 ExtraInfoColumn=new ColumnDefinition2("ExtraInfo", 22, 16, 65535);
		public static ColumnDefinition2[] Columns={OrdinalColumn,IdColumn,CatalogNameColumn,SchemaNameColumn,TableNameColumn,TableAliasColumn,ColumnNameColumn,ColumnAliasColumn,DataTypeColumn,ColumnSizeColumn,PrecisionColumn,ScaleColumn,DataTypeNameColumn,IsDbGeneratedColumn,IsOwnedByDbColumn,IsHiddenColumn,IsNullableColumn,IsReadonlyColumn,IsKeyColumn,IsAutoIncrementColumn,DescriptionColumn,ReferenceColumn,ExtraInfoColumn};
		public override ColumnDefinition2[] GetColumns(){
			ColumnDefinition2[] columns=Columns;
			return columns;
		}
		/// <summary>
		/// The record must be a ColumnInfo. Values are added in exactly the order of Columns, so
		/// position i matches the column whose Index is i.
		/// </summary>
		public override ValueList ToRow(object record){
			EvdeFen.Sql.ColumnInfo column=(EvdeFen.Sql.ColumnInfo)record;
			ValueList row=new ValueList();
			row.Add((object)column.GetOrdinal());
			row.Add((object)"");
			row.Add((object)column.GetCatalogName());
			row.Add((object)column.GetSchemaName());
			row.Add((object)column.GetTableName());
			row.Add((object)column.GetTableAlias());
			row.Add((object)column.GetColumnName());
			row.Add((object)column.GetColumnAlias());
			row.Add((object)column.GetDataType());
			row.Add((object)column.GetColumnSize());
			row.Add((object)column.GetPrecision());
			row.Add((object)column.GetScale());
			row.Add((object)"");
			row.Add((object)column.GetIsDbGenerated());
			row.Add((object)column.GetIsOwnedByDB());
			row.Add((object)column.GetIsHidden());
			row.Add((object)column.GetIsNullable());
			row.Add((object)column.GetIsReadonly());
			row.Add((object)column.GetIsKey());
			row.Add((object)column.GetIsAutoIncrement());
			row.Add((object)column.GetDescription());
			row.Add((object)column.GetReference());
			row.Add((object)BuildExtraInfoXml(column));
			ValueList result=row;
			return result;
		}
		/// <summary>
		/// Missing numeric values fall back to ordinal 0, dataType 16, columnSize 255, precision
		/// 255 and scale 0. IsNullable falls back to true and every other flag to false.
		/// </summary>
		public override EvdeFen.Sql.ColumnInfo ReadRecord(EvdeFen.Sql.IResultSet resultSet){
			int ordinal=ReadIntValue(resultSet, OrdinalColumn.Index, 0);
			string id=ReadStringOrDefault(resultSet, IdColumn.Index, (string)null);
			string catalogName=ReadStringOrDefault(resultSet, CatalogNameColumn.Index, (string)null);
			string schemaName=ReadStringOrDefault(resultSet, SchemaNameColumn.Index, (string)null);
			string tableName=ReadStringOrDefault(resultSet, TableNameColumn.Index, (string)null);
			string tableAlias=ReadStringOrDefault(resultSet, TableAliasColumn.Index, (string)null);
			string columnName=ReadStringOrDefault(resultSet, ColumnNameColumn.Index, (string)null);
			string columnAlias=ReadStringOrDefault(resultSet, ColumnAliasColumn.Index, (string)null);
			int dataType=ReadIntValue(resultSet, DataTypeColumn.Index, 16);
			int columnSize=ReadIntValue(resultSet, ColumnSizeColumn.Index, 255);
			int precision=ReadIntValue(resultSet, PrecisionColumn.Index, 255);
			int scale=ReadIntValue(resultSet, ScaleColumn.Index, 0);
			string dataTypeName=ReadStringOrDefault(resultSet, DataTypeNameColumn.Index, (string)null);
			bool isDbGenerated=ReadBoolValue(resultSet, IsDbGeneratedColumn.Index, false);
			bool isOwnedByDb=ReadBoolValue(resultSet, IsOwnedByDbColumn.Index, false);
			bool isHidden=ReadBoolValue(resultSet, IsHiddenColumn.Index, false);
			bool isNullable=ReadBoolValue(resultSet, IsNullableColumn.Index, true);
			bool isReadonly=ReadBoolValue(resultSet, IsReadonlyColumn.Index, false);
			bool isKey=ReadBoolValue(resultSet, IsKeyColumn.Index, false);
			bool isAutoIncrement=ReadBoolValue(resultSet, IsAutoIncrementColumn.Index, false);
			string description=ReadStringOrDefault(resultSet, DescriptionColumn.Index, (string)null);
			string reference=ReadStringOrDefault(resultSet, ReferenceColumn.Index, (string)null);
			// Unlike the table and procedure readers, column extra info is parsed into a map keyed
			// by name. When names repeat, the first occurrence is kept.
			ColumnCollection extraInfo=BuildInfoMap(ReadStringOrDefault(resultSet, ExtraInfoColumn.Index, (string)null));
			EvdeFen.Sql.ColumnInfo column=new EvdeFen.Sql.ColumnInfo(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, (System.Collections.Hashtable)extraInfo);
			return column;
		}
	}
	/// <summary>
	/// Row layout for stored procedure records: six columns at indexes 0 to 5.
	/// </summary>
	internal sealed class SpInfoReader : MetaRowReader<EvdeFen.Sql.SpInfo>
	{
		public static ColumnDefinition2 CatalogNameColumn=new ColumnDefinition2("CatalogName", 0);
		public static ColumnDefinition2 SchemaNameColumn=new ColumnDefinition2("SchemaName", 1);
		public static ColumnDefinition2 ProcedureNameColumn=new ColumnDefinition2("ProcedureName", 2);
		public static ColumnDefinition2 ProcedureTypeColumn=new ColumnDefinition2("ProcedureType", 3);
		public static ColumnDefinition2 DescriptionColumn=new ColumnDefinition2("Description", 4);
		public static ColumnDefinition2 ExtraInfoColumn=new ColumnDefinition2("ExtraInfo", 5, 16, 65535);
		public static ColumnDefinition2[] Columns={CatalogNameColumn,SchemaNameColumn,ProcedureNameColumn,ProcedureTypeColumn,DescriptionColumn,ExtraInfoColumn};
		public override ColumnDefinition2[] GetColumns(){
			ColumnDefinition2[] columns=Columns;
			return columns;
		}
		/// <summary>
		/// The record must be an SpInfo, and values follow the Columns order.
		/// </summary>
		public override ValueList ToRow(object record){
			EvdeFen.Sql.SpInfo procedure=(EvdeFen.Sql.SpInfo)record;
			ValueList row=new ValueList();
			row.Add((object)procedure.GetCatalogName());
			row.Add((object)procedure.GetSchemaName());
			row.Add((object)procedure.GetProcedureName());
			row.Add((object)procedure.GetProcedureType());
			row.Add((object)procedure.GetDescription());
			row.Add((object)BuildExtraInfoXml(procedure));
			ValueList result=row;
			return result;
		}
		/// <summary>
		/// String columns fall back to null. ExtraInfo is parsed into a flat name/value list, or
		/// null when no parse took place.
		/// </summary>
		public override EvdeFen.Sql.SpInfo ReadRecord(EvdeFen.Sql.IResultSet resultSet){
			string catalogName=ReadStringOrDefault(resultSet, CatalogNameColumn.Index, (string)null);
			string schemaName=ReadStringOrDefault(resultSet, SchemaNameColumn.Index, (string)null);
			string procedureName=ReadStringOrDefault(resultSet, ProcedureNameColumn.Index, (string)null);
			string procedureType=ReadStringOrDefault(resultSet, ProcedureTypeColumn.Index, (string)null);
			string description=ReadStringOrDefault(resultSet, DescriptionColumn.Index, (string)null);
			RecordList<string> extraInfo=ParseInfoList(ReadStringOrDefault(resultSet, ExtraInfoColumn.Index, (string)null));
			EvdeFen.Sql.SpInfo procedure=new EvdeFen.Sql.SpInfo(catalogName, schemaName, procedureName, procedureType, description, (System.Collections.Generic.IList<string>)extraInfo);
			return procedure;
		}
	}
	/// <summary>
	/// Row layout for procedure parameter records: 15 columns at indexes 0 to 14.
	/// </summary>
	internal sealed class SpParameterInfoReader : MetaRowReader<EvdeFen.Sql.SpParameterInfo>
	{
		public static ColumnDefinition2 OrdinalColumn=new ColumnDefinition2("Ordinal", 0);
		public static ColumnDefinition2 IdColumn=new ColumnDefinition2("Id", 1);
		public static ColumnDefinition2 CatalogNameColumn=new ColumnDefinition2("CatalogName", 2);
		public static ColumnDefinition2 SchemaNameColumn=new ColumnDefinition2("SchemaName", 3);
		public static ColumnDefinition2 ProcedureNameColumn=new ColumnDefinition2("ProcedureName", 4);
		public static ColumnDefinition2 ParameterNameColumn=new ColumnDefinition2("ParameterName", 5);
		public static ColumnDefinition2 ParamTypeColumn=new ColumnDefinition2("ParamType", 6);
		public static ColumnDefinition2 DataTypeColumn=new ColumnDefinition2("DataType", 7);
		public static ColumnDefinition2 ColumnSizeColumn=new ColumnDefinition2("ColumnSize", 8);
		public static ColumnDefinition2 PrecisionColumn=new ColumnDefinition2("Precision", 9);
		public static ColumnDefinition2 ScaleColumn=new ColumnDefinition2("Scale", 10);
		public static ColumnDefinition2 IsNullableColumn=new ColumnDefinition2("IsNullable", 11);
		public static ColumnDefinition2 DataTypeNameColumn=new ColumnDefinition2("DataTypeName", 12);
		public static ColumnDefinition2 DescriptionColumn=new ColumnDefinition2("Description", 13);
		public static ColumnDefinition2 ExtraInfoColumn=new ColumnDefinition2("ExtraInfo", 14, 16, 65535);
		public static ColumnDefinition2[] Columns={OrdinalColumn,IdColumn,CatalogNameColumn,SchemaNameColumn,ProcedureNameColumn,ParameterNameColumn,ParamTypeColumn,DataTypeColumn,ColumnSizeColumn,PrecisionColumn,ScaleColumn,IsNullableColumn,DataTypeNameColumn,DescriptionColumn,ExtraInfoColumn};
		public override ColumnDefinition2[] GetColumns(){
			ColumnDefinition2[] columns=Columns;
			return columns;
		}
		/// <summary>
		/// The record must be an SpParameterInfo. Here the ExtraInfo XML also carries the
		/// AdvancedInfo element added by WriteExtraInfo.
		/// </summary>
		public override ValueList ToRow(object record){
			EvdeFen.Sql.SpParameterInfo parameter=(EvdeFen.Sql.SpParameterInfo)record;
			ValueList row=new ValueList();
			row.Add((object)parameter.GetOrdinal());
			row.Add((object)parameter.GetId());
			row.Add((object)parameter.GetCatalogName());
			row.Add((object)parameter.GetSchemaName());
			row.Add((object)parameter.GetProcedureName());
			row.Add((object)parameter.GetParameterName());
			row.Add((object)parameter.GetParamType());
			row.Add((object)parameter.GetDataType());
			row.Add((object)parameter.GetColumnSize());
			row.Add((object)parameter.GetPrecision());
			row.Add((object)parameter.GetScale());
			row.Add((object)parameter.GetIsNullable());
			row.Add((object)parameter.GetDataTypeName());
			row.Add((object)parameter.GetDescription());
			row.Add((object)BuildExtraInfoXml(parameter));
			ValueList result=row;
			return result;
		}
		/// <summary>
		/// Numeric fallbacks match ColumnInfoReader, plus paramType 0. IsNullable falls back to
		/// true.
		/// </summary>
		public override EvdeFen.Sql.SpParameterInfo ReadRecord(EvdeFen.Sql.IResultSet resultSet){
			int ordinal=ReadIntValue(resultSet, OrdinalColumn.Index, 0);
			string id=ReadStringOrDefault(resultSet, IdColumn.Index, (string)null);
			string catalogName=ReadStringOrDefault(resultSet, CatalogNameColumn.Index, (string)null);
			string schemaName=ReadStringOrDefault(resultSet, SchemaNameColumn.Index, (string)null);
			string procedureName=ReadStringOrDefault(resultSet, ProcedureNameColumn.Index, (string)null);
			string parameterName=ReadStringOrDefault(resultSet, ParameterNameColumn.Index, (string)null);
			int paramType=ReadIntValue(resultSet, ParamTypeColumn.Index, 0);
			int dataType=ReadIntValue(resultSet, DataTypeColumn.Index, 16);
			int columnSize=ReadIntValue(resultSet, ColumnSizeColumn.Index, 255);
			int precision=ReadIntValue(resultSet, PrecisionColumn.Index, 255);
			int scale=ReadIntValue(resultSet, ScaleColumn.Index, 0);
			bool isNullable=ReadBoolValue(resultSet, IsNullableColumn.Index, true);
			string dataTypeName=ReadStringOrDefault(resultSet, DataTypeNameColumn.Index, (string)null);
			string description=ReadStringOrDefault(resultSet, DescriptionColumn.Index, (string)null);
			// The extra-info text is read once and parsed twice: once for the AdvancedInfo
			// elements and once for the Info elements. Both parses are skipped when StringUtil.Xh
			// accepts the text, which leaves isRequired false and extraInfo null.
			string extraInfoXml=ReadStringOrDefault(resultSet, ExtraInfoColumn.Index, (string)null);
			ColumnCollection advancedInfo=BuildAdvancedInfoMap(extraInfoXml);
			// isRequired is true only when an advanced map was built and StringUtil.su returns
			// true for the value W gives for "IsRequired", with false as its default.
			bool isRequired=((advancedInfo != null) && StringUtil.su((string)advancedInfo.W("IsRequired"), false));
			RecordList<string> extraInfo=ParseInfoList(extraInfoXml);
			EvdeFen.Sql.SpParameterInfo parameter=new EvdeFen.Sql.SpParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, extraInfo);
			return parameter;
		}
		/// <summary>
		/// Writes one AdvancedInfo element named IsRequired whose text is the literal True or
		/// False. BuildAdvancedInfoMap reads it back in ReadRecord.
		/// </summary>
		protected internal override void WriteExtraInfo(EvdeFen.Sql.SpParameterInfo parameter, SqlTextBuilder builder){
			builder.Ym((((("<AdvancedInfo name=" + "\"") + "IsRequired") + "\"") + ">"));
			builder.Ym((parameter.GetIsRequired() ? "True" : "False"));
			builder.Ym("</AdvancedInfo>");
		}
	}
	/// <summary>
	/// Collects a name-to-text map from the XML elements captured by the XmlCacheHandler base.
	/// isCapturing, cacheQuery and contentBuffer come from that base.
	/// </summary>
	internal sealed class TableRestrictionReader : XmlCacheHandler
	{
		/// <summary>
		/// Returns the map the reader filled in during parsing.
		/// </summary>
		public ColumnCollection BuildResult(){
			ColumnCollection result=infoMap;
			return result;
		}
		/// <summary>
		/// currentName is cleared first so that an element without a qualifying entry does not
		/// reuse an earlier element's name. Only entry 0 of cacheQuery is examined: when
		/// StringUtil2.J accepts its n(0) against "name", its v(0) becomes the key.
		/// </summary>
		public override void MarkIfExcluded(string uri, string localName, string qualifiedName, bool empty){
			currentName=null;
			base.MarkIfExcluded(uri, localName, qualifiedName, empty);
			string attributeName;
			bool hasName;
			if ((isCapturing && (cacheQuery.e() > 0)))
			{
				attributeName=cacheQuery.n(0);
				hasName=(attributeName != null);
				if ((hasName && StringUtil2.J(attributeName, "name")))
				{
					currentName=cacheQuery.v(0);
				}
			}
		}
		/// <summary>
		/// This runs before base.CloseElement, so it sees isCapturing and contentBuffer as they
		/// stand for the element being closed. An entry is skipped when StringUtil.Xh accepts the
		/// name, when there is no buffer, or when the key already exists. So for two elements named
		/// a holding 1 and then 2, the map keeps a=1.
		/// </summary>
		public override void CloseElement(string uri, string localName, string qualifiedName, bool empty){
			bool skip;
			if ((isCapturing && (currentName != null)))
			{
				skip=((StringUtil.Xh(currentName) || (contentBuffer == null)) || infoMap.ContainsKey((object)currentName));
				if ((skip == false))
				{
					infoMap.o(currentName, contentBuffer.ToString());
				}
			}
			base.CloseElement(uri, localName, qualifiedName, empty);
		}
		private string currentName=null;
		/// <summary>
		/// Each reader owns its own map, and the map helpers create a new reader for every parse.
		/// </summary>
		private ColumnCollection infoMap=new ColumnCollection();
	}
	/// <summary>
	/// Same capture logic as TableRestrictionReader, but the entries go into one flat list instead
	/// of a map.
	/// </summary>
	internal sealed class NameListRestrictionReader : XmlCacheHandler
	{
		public RecordList<string> BuildNameList(){
			RecordList<string> result=names;
			return result;
		}
		/// <summary>
		/// Resets currentName and takes a key only from entry 0 of cacheQuery, exactly as
		/// TableRestrictionReader does.
		/// </summary>
		public override void MarkIfExcluded(string uri, string localName, string qualifiedName, bool empty){
			currentName=null;
			base.MarkIfExcluded(uri, localName, qualifiedName, empty);
			string attributeName;
			bool hasName;
			if ((isCapturing && (cacheQuery.e() > 0)))
			{
				attributeName=cacheQuery.n(0);
				hasName=(attributeName != null);
				if ((hasName && StringUtil2.J(attributeName, "name")))
				{
					currentName=cacheQuery.v(0);
				}
			}
		}
		public override void CloseElement(string uri, string localName, string qualifiedName, bool empty){
			bool skip;
			if ((isCapturing && (currentName != null)))
			{
				// Skipped when StringUtil.Xh accepts the name, when there is no buffer, or when
				// names already contains the name. A kept entry appends the name and then its
				// text, so elements a=1 and b=2 give [a, 1, b, 2]: names at even positions, values
				// at odd ones.
				skip=((StringUtil.Xh(currentName) || (contentBuffer == null)) || ((names.IndexOf(currentName) >= 0)));
				if ((skip == false))
				{
					names.Add(currentName);
					names.Add(contentBuffer.ToString());
				}
			}
			// The base call comes after the check, so the check reads the buffer before the base
			// handles the closing element.
			base.CloseElement(uri, localName, qualifiedName, empty);
		}
		private string currentName=null;
		private RecordList<string> names=new RecordList<string>();
	}
	/// <summary>
	/// Abstract base for provider metadata catalogs. The constructor sets the shared fields to
	/// defaults and InitializeOptions fills them from the connection. Subclasses supply the Get,
	/// Set, load and query members.
	/// </summary>
	internal abstract class ProviderMetaData : ISchemaCatalog, ISchemaListener
	{
		protected internal IDataSession Connection;
		protected internal string ProviderId;
		protected internal EvdeFen.Sql.ILogger Logger;
		protected internal string CatalogName;
		protected internal string SchemaName;
		protected internal bool SupportsCatalogs;
		protected internal bool SupportsSchemas;
		/// <summary>
		/// When true, the provider uses either catalogs or schemas but not both. ResolveCatalog and
		/// ResolveSchema then return null for the level that is not used.
		/// </summary>
		protected internal bool OnlyCatalogOrSchema;
		protected internal string[] TableTypes;
		protected internal string[] ViewTypes;
		/// <summary>
		/// Filled by InitializeOptions: table types first, then view types, each group only when
		/// the connection reports full metadata for it.
		/// </summary>
		protected internal RecordList<string> RestrictionValues;
		public abstract void ResetState();
		public abstract void LoadMetaData(string catalog, string schema, string table, string type, string filter);
		public abstract EvdeFen.Sql.CatalogInfo[] GetCatalogs();
		public abstract EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);
		public abstract EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string tableType);
		public abstract EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		public abstract EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table);
		public abstract EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		public abstract EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table);
		public abstract void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs);
		public abstract void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas);
		public abstract void SetTables(string catalog, string schema, string table, string tableType, EvdeFen.Sql.TableInfo[] tables);
		public abstract void SetProcedures(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures);
		public abstract void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns);
		public abstract void SetProcedureParameters(string catalog, string schema, string procedure, EvdeFen.Sql.SpParameterInfo[] parameters);
		public abstract void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] indexes);
		public abstract object QueryMetaObject(string catalog, string schema, string name, string property);
		public abstract object QueryMetaValue(string catalog, string schema, string name, string property);
		public abstract long GetRecordCount();
		/// <summary>
		/// session must not be null, since GetLogger is called on it. All flags start false and all
		/// names null, so until InitializeOptions runs, ResolveCatalog(null) returns null.
		/// </summary>
		protected internal ProviderMetaData(IDataSession session){
			Connection=session;
			Logger=session.GetLogger();
			CatalogName=null;
			SchemaName=null;
			SupportsCatalogs=false;
			SupportsSchemas=false;
			OnlyCatalogOrSchema=false;
			TableTypes=null;
			ViewTypes=null;
			RestrictionValues=new RecordList<string>();
		}
		/// <summary>
		/// Connection must be a DataConnection, or the cast for ProviderId throws. Each of the
		/// three support options is read with false as its default.
		/// </summary>
		public virtual void InitializeOptions(){
			ProviderId=((DataConnection)Connection).BuildOAuthLogString();
			SupportsCatalogs=Connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
			SupportsSchemas=Connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
			OnlyCatalogOrSchema=Connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false);
			EvdeFen.Sql.ITableTypeExtension extension;
			string type;
			// When the provider has only one catalog or one schema, the connection's current name
			// is stored here. The Resolve methods then substitute it for a null argument.
			if ((SupportsCatalogs == false))
			{
				CatalogName=Connection.GetCatalogName();
			}
			if ((SupportsSchemas == false))
			{
				SchemaName=Connection.GetSchemaName();
			}
			// With no ITableTypeExtension service available, the types fall back to {"TABLE"} and
			// {"VIEW"}.
			extension=(EvdeFen.Sql.ITableTypeExtension)Connection.GetServiceObject(typeof(EvdeFen.Sql.ITableTypeExtension));
			if ((extension != null))
			{
				TableTypes=extension.GetTableTypes();
				ViewTypes=extension.GetViewTypes();
			}
			else
			{
				this.TableTypes=new string[] {"TABLE"};
				this.ViewTypes=new string[] {"VIEW"};
			}
			// Table types are added before view types. Each group is added only when
			// DataConnectionHelper.HasFullMetadata returns true for "Tables" or "Views"
			// respectively.
			if (DataConnectionHelper.HasFullMetadata(Connection, "Tables"))
			{
				foreach(string item in TableTypes)
				{
					type=item;
					RestrictionValues.Add(type);
				}
			}
			if (DataConnectionHelper.HasFullMetadata(Connection, "Views"))
			{
				foreach(string item in ViewTypes)
				{
					type=item;
					RestrictionValues.Add(type);
				}
			}
		}
		/// <summary>
		/// ISchemaListener callbacks do nothing in this base class.
		/// </summary>
		public void OnTableRead(EvdeFen.Sql.TableInfo table){
		}
		public void OnColumnsRead(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns){
		}
		/// <summary>
		/// Loads root-level metadata: null catalog, schema and table, type "ROOT", filter "*".
		/// </summary>
		public void LoadRootInfo(){
			LoadMetaData(null, null, null, "ROOT", "*");
		}
		/// <summary>
		/// Loads metadata for one table, using the table's own catalog, schema and name with type
		/// "TABLE" and filter "*".
		/// </summary>
		public void LoadTableInfo(EvdeFen.Sql.SqlTable table){
			LoadMetaData(table.GetCatalog(), table.GetSchema(), table.GetName(), "TABLE", "*");
		}
		/// <summary>
		/// Returns null when the provider uses schemas only. Otherwise a null catalog on a
		/// single-catalog provider becomes CatalogName: with SupportsCatalogs false and CatalogName
		/// "main", null resolves to "main", while an explicit "x" stays "x".
		/// </summary>
		protected internal string ResolveCatalog(string catalog){
			string result;
			if ((SupportsSchemas && OnlyCatalogOrSchema))
			{
				result=null;
			}
			else
			{
				if (((catalog == null) && (SupportsCatalogs == false)))
				{
					result=CatalogName;
				}
				else
				{
					result=catalog;
				}
			}
			return result;
		}
		/// <summary>
		/// Mirror of ResolveCatalog. With SupportsCatalogs and OnlyCatalogOrSchema both true, any
		/// schema resolves to null; otherwise a null schema on a single-schema provider becomes
		/// SchemaName.
		/// </summary>
		protected internal string ResolveSchema(string schema){
			string result;
			if ((SupportsCatalogs && OnlyCatalogOrSchema))
			{
				result=null;
			}
			else
			{
				if (((schema == null) && (SupportsSchemas == false)))
				{
					result=SchemaName;
				}
				else
				{
					result=schema;
				}
			}
			return result;
		}
	};
}
