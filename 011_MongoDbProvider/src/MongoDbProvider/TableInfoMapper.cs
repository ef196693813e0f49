/*
 * Maps provider catalog objects (tables, columns, procedures and procedure parameters) to and from
 * positional rows, and runs metadata queries against them. Each mapper's BuildRow writes values in
 * the same order as its AllFields array, and ReadRecord reads them back by each descriptor's
 * Ordinal, so the three must stay in step. The two XML readers collect name/value pairs from
 * elements that carry a "name" attribute. MetadataQueryBase and ProviderMetadataQuery prepare a
 * SELECT: they resolve the table, build a per-table column map, rewrite the parser, and open a
 * result set through a lazily created data access. ProviderMetadataQuery.MetadataSession forwards
 * almost every call to the connection, and it also adds two SQL functions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>
	/// Converts TableInfo objects to eight-slot rows and back. Slot positions are fixed by the
	/// static descriptors below.
	/// </summary>
	internal sealed class TableInfoMapper : RecordMapper<TableInfo> {
		public override FieldDescriptor[] FieldDescriptors() {
			return TableInfoMapper.AllFields;
		}

		/// <summary>
		/// The value must be a TableInfo, or the cast throws InvalidCastException. Values are added
		/// in ordinal order 0 through 7, so each Add call must stay at the position of its
		/// descriptor in AllFields.
		/// </summary>
		public override RowValues BuildRow(object value) {
			TableInfo tableInfo = (TableInfo)value;
			RowValues row = new RowValues();
			row.Add(tableInfo.GetCatalogName());
			row.Add(tableInfo.GetSchemaName());
			row.Add(tableInfo.GetTableName());
			row.Add(tableInfo.GetTableType());
			row.Add(tableInfo.GetProperties());
			row.Add(tableInfo.GetRemark());
			row.Add(tableInfo.GetIsHidden());
			// The ExtraInfo slot, ordinal 7, takes c(tableInfo).
			row.Add(c(tableInfo));
			return row;
		}

		/// <summary>
		/// Each string field is read at its descriptor's Ordinal with null as the fallback
		/// argument, and IsHidden with false. Reordering the descriptors changes which stored slot
		/// each field comes from.
		/// </summary>
		public override TableInfo ReadRecord(IResultSet resultSet) {
			string catalogName = this.n(resultSet, TableInfoMapper.CatalogName.Ordinal, null);
			string schemaName = this.n(resultSet, TableInfoMapper.SchemaName.Ordinal, null);
			string tableName = this.n(resultSet, TableInfoMapper.TableName.Ordinal, null);
			string tableType = this.n(resultSet, TableInfoMapper.TableType.Ordinal, null);
			string properties = this.n(resultSet, TableInfoMapper.Properties.Ordinal, null);
			string remark = this.n(resultSet, TableInfoMapper.Remark.Ordinal, null);
			bool isHidden = this.k(resultSet, TableInfoMapper.IsHidden.Ordinal, false);
			// The ExtraInfo text read at ordinal 7 is passed through a second n overload, which
			// yields the ItemList<string> given to the TableInfo constructor.
			ItemList<string> extraInfo = this.n(this.n(resultSet, TableInfoMapper.ExtraInfo.Ordinal, null));
			return new TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, extraInfo);
		}

		/// <summary>
		/// The name and position of this column in the row. The position must equal the index in
		/// AllFields and the order of the matching Add call in BuildRow.
		/// </summary>
		public static FieldDescriptor CatalogName = new FieldDescriptor("CatalogName", 0);

		public static FieldDescriptor SchemaName = new FieldDescriptor("SchemaName", 1);

		public static FieldDescriptor TableName = new FieldDescriptor("TableName", 2);

		public static FieldDescriptor TableType = new FieldDescriptor("TableType", 3);

		public static FieldDescriptor Properties = new FieldDescriptor("Properties", 4);

		public static FieldDescriptor Remark = new FieldDescriptor("Remark", 5);

		public static FieldDescriptor IsHidden = new FieldDescriptor("IsHidden", 6);

		/// <summary>
		/// Unlike the other descriptors, which get the two-argument defaults of Length 16 and
		/// Precision 2000, ExtraInfo uses the four-argument constructor with Length 16 and
		/// Precision 65535.
		/// </summary>
		public static FieldDescriptor ExtraInfo = new FieldDescriptor("ExtraInfo", 7, 16, 65535);

		/// <summary>
		/// A shared static array that FieldDescriptors returns on every call, so any change to its
		/// contents is seen by all callers.
		/// </summary>
		public static FieldDescriptor[] AllFields = new FieldDescriptor[]
		{
			TableInfoMapper.CatalogName,
			TableInfoMapper.SchemaName,
			TableInfoMapper.TableName,
			TableInfoMapper.TableType,
			TableInfoMapper.Properties,
			TableInfoMapper.Remark,
			TableInfoMapper.IsHidden,
			TableInfoMapper.ExtraInfo
		};
	}

	/// <summary>
	/// Converts ColumnInfo objects to 23-slot rows and back. BuildRow and ReadRecord both follow
	/// the ordinals of AllFields.
	/// </summary>
	internal sealed class ColumnInfoMapper : RecordMapper<ColumnInfo> {
		public override FieldDescriptor[] FieldDescriptors() {
			return ColumnInfoMapper.AllFields;
		}

		/// <summary>
		/// Slots 1 (Id) and 12 (DataTypeName) get empty strings, so every later value still sits at
		/// its descriptor's ordinal. For example, GetDataType lands at 8 and GetIsDbGenerated at
		/// 13.
		/// </summary>
		public override RowValues BuildRow(object value) {
			ColumnInfo columnInfo = (ColumnInfo)value;
			RowValues row = new RowValues();
			row.Add(columnInfo.GetOrdinal());
			row.Add("");
			row.Add(columnInfo.GetCatalogName());
			row.Add(columnInfo.GetSchemaName());
			row.Add(columnInfo.GetTableName());
			row.Add(columnInfo.GetTableAlias());
			row.Add(columnInfo.GetColumnName());
			row.Add(columnInfo.GetColumnAlias());
			row.Add(columnInfo.GetDataType());
			row.Add(columnInfo.GetColumnSize());
			row.Add(columnInfo.GetPrecision());
			row.Add(columnInfo.GetScale());
			row.Add("");
			row.Add(columnInfo.GetIsDbGenerated());
			row.Add(columnInfo.GetIsOwnedByDB());
			row.Add(columnInfo.GetIsHidden());
			row.Add(columnInfo.GetIsNullable());
			row.Add(columnInfo.GetIsReadonly());
			row.Add(columnInfo.GetIsKey());
			row.Add(columnInfo.GetIsAutoIncrement());
			row.Add(columnInfo.GetDescription());
			row.Add(columnInfo.GetReference());
			row.Add(c(columnInfo));
			return row;
		}

		/// <summary>
		/// Fallback arguments differ by field. DataType passes 16, ColumnSize and Precision pass
		/// 255, Ordinal and Scale pass 0, IsNullable passes true, and the other flags pass false.
		/// </summary>
		public override ColumnInfo ReadRecord(IResultSet resultSet) {
			int ordinal = w(resultSet, ColumnInfoMapper.Ordinal.Ordinal, 0);
			// Id and DataTypeName are read here but are not among the arguments of the ColumnInfo
			// constructor below.
			string id = this.n(resultSet, ColumnInfoMapper.Id.Ordinal, null);
			string catalogName = this.n(resultSet, ColumnInfoMapper.CatalogName.Ordinal, null);
			string schemaName = this.n(resultSet, ColumnInfoMapper.SchemaName.Ordinal, null);
			string tableName = this.n(resultSet, ColumnInfoMapper.TableName.Ordinal, null);
			string tableAlias = this.n(resultSet, ColumnInfoMapper.TableAlias.Ordinal, null);
			string columnName = this.n(resultSet, ColumnInfoMapper.ColumnName.Ordinal, null);
			string columnAlias = this.n(resultSet, ColumnInfoMapper.ColumnAlias.Ordinal, null);
			int dataType = w(resultSet, ColumnInfoMapper.DataType.Ordinal, 16);
			int columnSize = w(resultSet, ColumnInfoMapper.ColumnSize.Ordinal, 255);
			int precision = w(resultSet, ColumnInfoMapper.Precision.Ordinal, 255);
			int scale = w(resultSet, ColumnInfoMapper.Scale.Ordinal, 0);
			string dataTypeName = this.n(resultSet, ColumnInfoMapper.DataTypeName.Ordinal, null);
			bool isDbGenerated = this.k(resultSet, ColumnInfoMapper.IsDbGenerated.Ordinal, false);
			bool isOwnedByDb = this.k(resultSet, ColumnInfoMapper.IsOwnedByDb.Ordinal, false);
			bool isHidden = this.k(resultSet, ColumnInfoMapper.IsHidden.Ordinal, false);
			bool isNullable = this.k(resultSet, ColumnInfoMapper.IsNullable.Ordinal, true);
			bool isReadonly = this.k(resultSet, ColumnInfoMapper.IsReadonly.Ordinal, false);
			bool isKey = this.k(resultSet, ColumnInfoMapper.IsKey.Ordinal, false);
			bool isAutoIncrement = this.k(resultSet, ColumnInfoMapper.IsAutoIncrement.Ordinal, false);
			string description = this.n(resultSet, ColumnInfoMapper.Description.Ordinal, null);
			string reference = this.n(resultSet, ColumnInfoMapper.Reference.Ordinal, null);
			// The ExtraInfo text at ordinal 22 goes through R and is cast to Hashtable. Unlike the
			// TableInfo and SpInfo mappers, this one does not use an ItemList. If R returns
			// anything other than a Hashtable or null, the cast throws InvalidCastException.
			return new ColumnInfo(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, (Hashtable)R(this.n(resultSet, ColumnInfoMapper.ExtraInfo.Ordinal, null)));
		}

		public static FieldDescriptor Ordinal = new FieldDescriptor("Ordinal", 0);

		public static FieldDescriptor Id = new FieldDescriptor("Id", 1);

		public static FieldDescriptor CatalogName = new FieldDescriptor("CatalogName", 2);

		public static FieldDescriptor SchemaName = new FieldDescriptor("SchemaName", 3);

		public static FieldDescriptor TableName = new FieldDescriptor("TableName", 4);

		public static FieldDescriptor TableAlias = new FieldDescriptor("TableAlias", 5);

		public static FieldDescriptor ColumnName = new FieldDescriptor("ColumnName", 6);

		public static FieldDescriptor ColumnAlias = new FieldDescriptor("ColumnAlias", 7);

		public static FieldDescriptor DataType = new FieldDescriptor("DataType", 8);

		public static FieldDescriptor ColumnSize = new FieldDescriptor("ColumnSize", 9);

		public static FieldDescriptor Precision = new FieldDescriptor("Precision", 10);

		public static FieldDescriptor Scale = new FieldDescriptor("Scale", 11);

		public static FieldDescriptor DataTypeName = new FieldDescriptor("DataTypeName", 12);

		public static FieldDescriptor IsDbGenerated = new FieldDescriptor("IsDbGenerated", 13);

		/// <summary>
		/// The column name string is "IsOwnedByDB", with an uppercase DB, while the field is
		/// IsOwnedByDb. Anything that looks up this column by name has to use the string form.
		/// </summary>
		public static FieldDescriptor IsOwnedByDb = new FieldDescriptor("IsOwnedByDB", 14);

		public static FieldDescriptor IsHidden = new FieldDescriptor("IsHidden", 15);

		public static FieldDescriptor IsNullable = new FieldDescriptor("IsNullable", 16);

		public static FieldDescriptor IsReadonly = new FieldDescriptor("IsReadonly", 17);

		public static FieldDescriptor IsKey = new FieldDescriptor("IsKey", 18);

		public static FieldDescriptor IsAutoIncrement = new FieldDescriptor("IsAutoIncrement", 19);

		public static FieldDescriptor Description = new FieldDescriptor("Description", 20);

		public static FieldDescriptor Reference = new FieldDescriptor("Reference", 21);

		public static FieldDescriptor ExtraInfo = new FieldDescriptor("ExtraInfo", 22, 16, 65535);

		/// <summary>
		/// Holds 23 descriptors, ordinals 0 to 22, in the same order as the Add calls in BuildRow.
		/// </summary>
		public static FieldDescriptor[] AllFields = new FieldDescriptor[]
		{
			ColumnInfoMapper.Ordinal,
			ColumnInfoMapper.Id,
			ColumnInfoMapper.CatalogName,
			ColumnInfoMapper.SchemaName,
			ColumnInfoMapper.TableName,
			ColumnInfoMapper.TableAlias,
			ColumnInfoMapper.ColumnName,
			ColumnInfoMapper.ColumnAlias,
			ColumnInfoMapper.DataType,
			ColumnInfoMapper.ColumnSize,
			ColumnInfoMapper.Precision,
			ColumnInfoMapper.Scale,
			ColumnInfoMapper.DataTypeName,
			ColumnInfoMapper.IsDbGenerated,
			ColumnInfoMapper.IsOwnedByDb,
			ColumnInfoMapper.IsHidden,
			ColumnInfoMapper.IsNullable,
			ColumnInfoMapper.IsReadonly,
			ColumnInfoMapper.IsKey,
			ColumnInfoMapper.IsAutoIncrement,
			ColumnInfoMapper.Description,
			ColumnInfoMapper.Reference,
			ColumnInfoMapper.ExtraInfo
		};
	}

	/// <summary>
	/// Converts SpInfo objects to six-slot rows and back, with ExtraInfo last at ordinal 5.
	/// </summary>
	internal sealed class SpInfoMapper : RecordMapper<SpInfo> {
		public override FieldDescriptor[] FieldDescriptors() {
			return SpInfoMapper.AllFields;
		}

		public override RowValues BuildRow(object value) {
			SpInfo spInfo = (SpInfo)value;
			RowValues row = new RowValues();
			row.Add(spInfo.GetCatalogName());
			row.Add(spInfo.GetSchemaName());
			row.Add(spInfo.GetProcedureName());
			row.Add(spInfo.GetProcedureType());
			row.Add(spInfo.GetDescription());
			row.Add(c(spInfo));
			return row;
		}

		public override SpInfo ReadRecord(IResultSet resultSet) {
			string catalogName = this.n(resultSet, SpInfoMapper.CatalogName.Ordinal, null);
			string schemaName = this.n(resultSet, SpInfoMapper.SchemaName.Ordinal, null);
			string procedureName = this.n(resultSet, SpInfoMapper.ProcedureName.Ordinal, null);
			string procedureType = this.n(resultSet, SpInfoMapper.ProcedureType.Ordinal, null);
			string description = this.n(resultSet, SpInfoMapper.Description.Ordinal, null);
			// As in TableInfoMapper, the ExtraInfo text is passed through the second n overload.
			// The resulting ItemList is then cast to IList<string> for the SpInfo constructor.
			ItemList<string> extraInfo = this.n(this.n(resultSet, SpInfoMapper.ExtraInfo.Ordinal, null));
			return new SpInfo(catalogName, schemaName, procedureName, procedureType, description, (IList<string>)extraInfo);
		}

		public static FieldDescriptor CatalogName = new FieldDescriptor("CatalogName", 0);

		public static FieldDescriptor SchemaName = new FieldDescriptor("SchemaName", 1);

		public static FieldDescriptor ProcedureName = new FieldDescriptor("ProcedureName", 2);

		public static FieldDescriptor ProcedureType = new FieldDescriptor("ProcedureType", 3);

		public static FieldDescriptor Description = new FieldDescriptor("Description", 4);

		public static FieldDescriptor ExtraInfo = new FieldDescriptor("ExtraInfo", 5, 16, 65535);

		public static FieldDescriptor[] AllFields = new FieldDescriptor[]
		{
			SpInfoMapper.CatalogName,
			SpInfoMapper.SchemaName,
			SpInfoMapper.ProcedureName,
			SpInfoMapper.ProcedureType,
			SpInfoMapper.Description,
			SpInfoMapper.ExtraInfo
		};
	}

	/// <summary>
	/// Converts SpParameterInfo objects to 15-slot rows and back. It also writes the IsRequired
	/// flag as an AdvancedInfo element, because the row has no column of its own for it.
	/// </summary>
	internal sealed class SpParameterInfoMapper : RecordMapper<SpParameterInfo> {
		public override FieldDescriptor[] FieldDescriptors() {
			return SpParameterInfoMapper.AllFields;
		}

		/// <summary>
		/// Unlike ColumnInfoMapper, this row fills the Id slot (1) and the DataTypeName slot (12)
		/// with real values.
		/// </summary>
		public override RowValues BuildRow(object value) {
			SpParameterInfo spParameterInfo = (SpParameterInfo)value;
			RowValues row = new RowValues();
			row.Add(spParameterInfo.GetOrdinal());
			row.Add(spParameterInfo.GetId());
			row.Add(spParameterInfo.GetCatalogName());
			row.Add(spParameterInfo.GetSchemaName());
			row.Add(spParameterInfo.GetProcedureName());
			row.Add(spParameterInfo.GetParameterName());
			row.Add(spParameterInfo.GetParamType());
			row.Add(spParameterInfo.GetDataType());
			row.Add(spParameterInfo.GetColumnSize());
			row.Add(spParameterInfo.GetPrecision());
			row.Add(spParameterInfo.GetScale());
			row.Add(spParameterInfo.GetIsNullable());
			row.Add(spParameterInfo.GetDataTypeName());
			row.Add(spParameterInfo.GetDescription());
			row.Add(c(spParameterInfo));
			return row;
		}

		/// <summary>
		/// Fallback arguments follow ColumnInfoMapper: 16 for DataType, 255 for ColumnSize and
		/// Precision, 0 for Ordinal, ParamType and Scale, and true for IsNullable.
		/// </summary>
		public override SpParameterInfo ReadRecord(IResultSet resultSet) {
			int ordinal = w(resultSet, SpParameterInfoMapper.Ordinal.Ordinal, 0);
			string id = this.n(resultSet, SpParameterInfoMapper.Id.Ordinal, null);
			string catalogName = this.n(resultSet, SpParameterInfoMapper.CatalogName.Ordinal, null);
			string schemaName = this.n(resultSet, SpParameterInfoMapper.SchemaName.Ordinal, null);
			string procedureName = this.n(resultSet, SpParameterInfoMapper.ProcedureName.Ordinal, null);
			string parameterName = this.n(resultSet, SpParameterInfoMapper.ParameterName.Ordinal, null);
			int paramType = w(resultSet, SpParameterInfoMapper.ParamType.Ordinal, 0);
			int dataType = w(resultSet, SpParameterInfoMapper.DataType.Ordinal, 16);
			int columnSize = w(resultSet, SpParameterInfoMapper.ColumnSize.Ordinal, 255);
			int precision = w(resultSet, SpParameterInfoMapper.Precision.Ordinal, 255);
			int scale = w(resultSet, SpParameterInfoMapper.Scale.Ordinal, 0);
			bool isNullable = this.k(resultSet, SpParameterInfoMapper.IsNullable.Ordinal, true);
			string dataTypeName = this.n(resultSet, SpParameterInfoMapper.DataTypeName.Ordinal, null);
			string description = this.n(resultSet, SpParameterInfoMapper.Description.Ordinal, null);
			// The ExtraInfo text is read once and used twice: for the IsRequired lookup and for
			// the extraInfo list.
			string extraInfoText = this.n(resultSet, SpParameterInfoMapper.ExtraInfo.Ordinal, null);
			ParameterMap advancedInfo = p(extraInfoText);
			// IsRequired is not a row column. It is the value found under the "IsRequired" key of
			// p(extraInfoText), passed to StringUtil.ev with false as the default. The cast to
			// string throws InvalidCastException if that key holds any other type.
			bool isRequired = StringUtil.ev((string)advancedInfo.k("IsRequired"), false);
			ItemList<string> extraInfo = this.n(extraInfoText);
			return new SpParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, extraInfo);
		}

		/// <summary>
		/// Writes &lt;AdvancedInfo name="IsRequired"&gt;True&lt;/AdvancedInfo&gt;, or False in
		/// place of True. The name key matches the one ReadRecord looks up, so the flag can be read
		/// back.
		/// </summary>
		protected internal override void WriteAdvancedInfo(SpParameterInfo parameterInfo, TextBuffer buffer) {
			buffer.lz("<AdvancedInfo").lz(" name=\"" + "IsRequired" + "\"").lz(">");
			buffer.lz(parameterInfo.GetIsRequired() ? "True" : "False");
			buffer.lz("</AdvancedInfo>");
		}

		public static FieldDescriptor Ordinal = new FieldDescriptor("Ordinal", 0);

		public static FieldDescriptor Id = new FieldDescriptor("Id", 1);

		public static FieldDescriptor CatalogName = new FieldDescriptor("CatalogName", 2);

		public static FieldDescriptor SchemaName = new FieldDescriptor("SchemaName", 3);

		public static FieldDescriptor ProcedureName = new FieldDescriptor("ProcedureName", 4);

		public static FieldDescriptor ParameterName = new FieldDescriptor("ParameterName", 5);

		public static FieldDescriptor ParamType = new FieldDescriptor("ParamType", 6);

		public static FieldDescriptor DataType = new FieldDescriptor("DataType", 7);

		public static FieldDescriptor ColumnSize = new FieldDescriptor("ColumnSize", 8);

		public static FieldDescriptor Precision = new FieldDescriptor("Precision", 9);

		public static FieldDescriptor Scale = new FieldDescriptor("Scale", 10);

		public static FieldDescriptor IsNullable = new FieldDescriptor("IsNullable", 11);

		public static FieldDescriptor DataTypeName = new FieldDescriptor("DataTypeName", 12);

		public static FieldDescriptor Description = new FieldDescriptor("Description", 13);

		public static FieldDescriptor ExtraInfo = new FieldDescriptor("ExtraInfo", 14, 16, 65535);

		public static FieldDescriptor[] AllFields = new FieldDescriptor[]
		{
			SpParameterInfoMapper.Ordinal,
			SpParameterInfoMapper.Id,
			SpParameterInfoMapper.CatalogName,
			SpParameterInfoMapper.SchemaName,
			SpParameterInfoMapper.ProcedureName,
			SpParameterInfoMapper.ParameterName,
			SpParameterInfoMapper.ParamType,
			SpParameterInfoMapper.DataType,
			SpParameterInfoMapper.ColumnSize,
			SpParameterInfoMapper.Precision,
			SpParameterInfoMapper.Scale,
			SpParameterInfoMapper.IsNullable,
			SpParameterInfoMapper.DataTypeName,
			SpParameterInfoMapper.Description,
			SpParameterInfoMapper.ExtraInfo
		};
	}

	/// <summary>
	/// An immutable name, ordinal, length and precision for one row column. The mappers share these
	/// as static fields.
	/// </summary>
	internal sealed class FieldDescriptor {
		/// <summary>
		/// The two-argument form uses Length 16 and Precision 2000 by default.
		/// </summary>
		public FieldDescriptor(string name, int ordinal) {
			this.Name = name;
			this.Ordinal = ordinal;
			this.Length = 16;
			this.Precision = 2000;
		}

		public FieldDescriptor(string name, int ordinal, int length, int precision) {
			this.Name = name;
			this.Ordinal = ordinal;
			this.Length = length;
			this.Precision = precision;
		}

		public readonly string Name;

		public readonly int Ordinal;

		public readonly int Length;

		public readonly int Precision;
	}

	/// <summary>
	/// Collects the text of elements whose name attribute is set into a ParameterMap, keyed by that
	/// attribute's value.
	/// </summary>
	internal sealed class NamedElementReader : XmlElementReader {
		public ParameterMap GetAttributes() {
			return this.attributes;
		}

		/// <summary>
		/// currentName is reset before the base call, so an element without a matching attribute
		/// never inherits the previous element's name. It is then taken from this.A.T(0), but only
		/// when this.a holds, this.A.H() is positive, and this.A.k(0) is non-null and equal to
		/// "name" under NameEquality.c.
		/// </summary>
		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			this.currentName = null;
			base.OnStartElement(namespaceUri, localName, qualifiedName, isEmpty);
			bool flag = this.a && this.A.H() > 0;
			if (flag) {
				string attributeName = this.A.k(0);
				flag = (attributeName != null && NameEquality.c(attributeName, "name"));
				if (flag) {
					this.currentName = this.A.T(0);
				}
			}
		}

		/// <summary>
		/// The value is stored before base.OnEndElement runs, so it is read from this.aps as it
		/// stands at that point.
		/// </summary>
		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			bool flag = this.a && this.currentName != null;
			if (flag) {
				// Nothing is stored when the name is empty, when aps is null, or when the key
				// already exists. With duplicate names, the first element's text wins.
				flag = (StringUtil.IsEmpty(this.currentName) || this.aps == null || this.attributes.ContainsKey(this.currentName));
				if (!flag) {
					this.attributes.c(this.currentName, this.aps.ToString());
				}
			}
			base.OnEndElement(namespaceUri, localName, qualifiedName, isEmpty);
		}

		private string currentName = null;

		private ParameterMap attributes = new ParameterMap();
	}

	/// <summary>
	/// Works like NamedElementReader but stores pairs in a flat ItemList, with each name followed
	/// directly by its text. For example, two elements give [name1, text1, name2, text2].
	/// </summary>
	internal sealed class NamedListReader : XmlElementReader {
		public ItemList<string> GetItems() {
			return this.items;
		}

		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			this.currentName = null;
			base.OnStartElement(namespaceUri, localName, qualifiedName, isEmpty);
			bool flag = this.a && this.A.H() > 0;
			if (flag) {
				string attributeName = this.A.k(0);
				flag = (attributeName != null && NameEquality.c(attributeName, "name"));
				if (flag) {
					this.currentName = this.A.T(0);
				}
			}
		}

		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			bool flag = this.a && this.currentName != null;
			if (flag) {
				// IndexOf searches the whole list, names and values alike. So a name is skipped if
				// it equals any earlier stored name or any earlier stored value.
				flag = (StringUtil.IsEmpty(this.currentName) || this.aps == null || this.items.IndexOf(this.currentName) >= 0);
				if (!flag) {
					this.items.Add(this.currentName);
					this.items.Add(this.aps.ToString());
				}
			}
			base.OnEndElement(namespaceUri, localName, qualifiedName, isEmpty);
		}

		private string currentName = null;

		private ItemList<string> items = new ItemList<string>();
	}

	/// <summary>
	/// The base metadata query. It resolves the target table, builds a column map for it, and
	/// returns a result set that carries the parsed select over no source columns.
	/// </summary>
	internal class MetadataQueryBase : QueryExecutor2 {
		public MetadataQueryBase() {
		}

		/// <summary>
		/// Order matters here. The table must be resolved before BuildTableMap can be given its
		/// name, and the parser is rewritten only after FieldMap is set.
		/// </summary>
		protected internal override void InitializeStatement() {
			base.InitializeStatement();
			this.table = this.ResolveTable();
			this.FieldMap = this.BuildTableMap("", "", this.table.GetName(), null);
			// The parser is replaced with SelectExpander.n output only when the table has a
			// non-empty name and the statement is a select.
			bool flag = StringUtil.IsEmpty(this.table.GetName()) || this.Parser.GetSelect() == null;
			if (!flag) {
				this.ReplaceParser(SelectExpander.n(this.Parser, this));
			}
		}

		/// <summary>
		/// Builds a source from ResultSetBuilder with an empty ColumnInfo array and one empty
		/// RowValues, then wraps it in a WrapperResultSet for the select. The column resolver is
		/// built from that source's metadata. Evaluation has SourceResolvesFunctions set to
		/// "Disable" and aliases turned off, and Initialize must run last, after all setters.
		/// </summary>
		protected internal override IResultSet OpenResultSet() {
			SqlQueryStatement select = this.Parser.GetSelect();
			IResultSet rs = new ResultSetBuilder(this.Context, null).a(new ColumnInfo[0], new RowValues()).k();
			ColumnEvaluationContext evaluationContext = new ColumnEvaluationContext(this.Context, null, null, new ColumnInfo[0]);
			evaluationContext.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
			WrapperResultSet resultSet = new WrapperResultSet(this.Context, select, rs);
			resultSet.SetMetadataProvider(new ColumnResolver(rs.GetMetadata()));
			resultSet.SetExecutionContext(evaluationContext);
			resultSet.SetUseAliases(false);
			resultSet.Initialize();
			return resultSet;
		}

		/// <summary>
		/// In this base version, only a table named DUAL (matched by NameEquality.c) gets an entry,
		/// keyed by its lowercased name. Any other name yields an empty map.
		/// </summary>
		protected internal virtual TypedHashtable<string, TableMetadata> BuildTableMap(string catalog, string schema, string tableName, ItemList<SqlJoin> joins) {
			TypedHashtable<string, TableMetadata> tableMap = new TypedHashtable<string, TableMetadata>();
			bool flag = !NameEquality.c(tableName, "DUAL");
			if (!flag) {
				tableMap.Replace(tableName.ToLower(), this.GetDualTableMetadata(catalog, schema, tableName.ToLower()));
			}
			return tableMap;
		}

		/// <summary>
		/// Builds the one-column DUAL list once, under syncRoot. Monitor.Enter with ref flag lets
		/// the finally block release the lock only if it was taken. The single DUMMY column keeps
		/// the catalog, schema and table name from the first call. Later calls reuse it whatever
		/// arguments they pass.
		/// </summary>
		private TableMetadata GetDualTableMetadata(string catalog, string schema, string tableName) {
			bool flag = false;
			TableMetadata result;
			try {
				Monitor.Enter(MetadataQueryBase.syncRoot, ref flag);
				bool isMissing = MetadataQueryBase.dualColumns == null;
				if (isMissing) {
					MetadataQueryBase.dualColumns = new ItemList<ColumnInfo>();
					int ordinal = 0;
					MetadataQueryBase.dualColumns.Add(ColumnTypeInfo.H(catalog, schema, tableName, "DUMMY", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally {
				bool lockTaken = flag;
				if (lockTaken) {
					Monitor.Exit(MetadataQueryBase.syncRoot);
				}
			}
			// A new TableMetadata is created on each call from the shared list, converted through
			// H with typeof(ColumnInfo).
			result = new TableMetadata(MetadataQueryBase.dualColumns.H(typeof(ColumnInfo)));
			return result;
		}

		/// <summary>
		/// A static lock shared by every instance and subclass, because dualColumns is static.
		/// </summary>
		protected internal static object syncRoot = new object();

		private static ItemList<ColumnInfo> dualColumns;

		/// <summary>
		/// Set by InitializeStatement through ResolveTable. Later steps read the table name from
		/// it.
		/// </summary>
		protected internal SqlTable table;
	}

	/// <summary>
	/// Runs metadata queries through a provider data access. It starts on a connecting access chain
	/// and falls back to a direct MetadataDataAccess, switching for simple "SELECT * FROM table"
	/// statements or when created with false.
	/// </summary>
	internal sealed class ProviderMetadataQuery : MetadataQueryBase {
		public ProviderMetadataQuery(bool useConnectingAccess) {
			this.useConnectingAccess = useConnectingAccess;
		}

		/// <summary>
		/// The parameterless constructor starts in connecting mode.
		/// </summary>
		public ProviderMetadataQuery() : this(true) {
		}

		/// <summary>
		/// IsCreatingStatement stays true only while the prepare steps run, and the finally block
		/// resets it even if one throws. The steps run in order: begin prepare, apply prepare,
		/// initialize the statement, then create a DataStatement over the rewritten parser. That
		/// statement is stored in Statement.
		/// </summary>
		public override IDataStatement PrepareStatement() {
			this.IsCreatingStatement = true;
			IDataStatement result;
			try {
				this.OnBeginPrepare();
				this.OnApplyPrepare();
				this.InitializeStatement();
				this.Statement = new DataStatement(this.Context, new SQLQuery(this.Parser, 1));
				result = null;
			}
			finally {
				this.IsCreatingStatement = false;
			}
			return result;
		}

		/// <summary>
		/// In connecting mode, the table is resolved and the parser is always expanded. A plain
		/// wildcard select then turns connecting mode off, so later GetMetadataAccess calls use the
		/// direct access. Any other select is also normalized by SqlParser.Normalize. Once
		/// connecting mode is off, the base path runs, which calls the overridden BuildTableMap.
		/// </summary>
		protected internal override void InitializeStatement() {
			bool flag = this.useConnectingAccess;
			if (flag) {
				this.table = this.ResolveTable();
				flag = ProviderMetadataQuery.IsPlainWildcardSelect(this.Parser.GetSelect());
				if (flag) {
					this.ReplaceParser(SelectExpander.n(this.Parser, this));
					this.useConnectingAccess = false;
				}
				else {
					this.ReplaceParser(SelectExpander.n(this.Parser, this));
					SqlParser.Normalize(this.Parser, this.Context);
				}
			}
			else {
				base.InitializeStatement();
			}
		}

		/// <summary>
		/// Scans every source table of the statement for sys_connection_properties or
		/// sys_connection_props, compared with StringUtil.eq. The statement is refused with an
		/// exception only when AllowReuse is true, the context lacks ProviderCapabilities.e, and
		/// one of those tables is present.
		/// </summary>
		protected internal override void OnBeginPrepare() {
			base.OnBeginPrepare();
			SqlCollection<SqlTable> sourceTables = SqlUtilities.GetSourceTables(this.Parser.GetStatement());
			bool flag = false;
			SqlCollectionEnum<SqlTable> enumerator = sourceTables.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					SqlTable sqlTable = enumerator.Current;
					flag = (flag || StringUtil.eq("sys_connection_properties", sqlTable.GetName()) || StringUtil.eq("sys_connection_props", sqlTable.GetName()));
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			bool isDenied = this.AllowReuse && !this.Context.IsPermitted(ProviderCapabilities.e) && flag;
			if (isDenied) {
				string source = "MetadataQueryStatement";
				string message = "The provider does not allow the \"{0}\" operation.";
				object[] array = new object[1];
				array[0] = "SELECT SYS_CONNECTIONPROPS";
				throw MessageFormatter.n(source, message, array);
			}
		}

		/// <summary>
		/// Select statements get a fixed timeout chosen from the table name. sys_sqlinfo and
		/// sys_information get 0, sys_connection_properties and sys_connection_props get 1, and any
		/// other table gets 6. All other statement kinds use the base timeout.
		/// </summary>
		public override int GetTimeout() {
			bool flag = this.Parser.GetStatement() is SqlSelectStatement;
			int result;
			if (flag) {
				int timeout = 0;
				flag = (!StringUtil.eq("sys_sqlinfo", this.Parser.GetSelect().GetTableName()) && !StringUtil.eq("sys_information", this.Parser.GetSelect().GetTableName()));
				if (!flag) {
					result = timeout;
				}
				else {
					flag = (!StringUtil.eq("sys_connection_properties", this.Parser.GetSelect().GetTableName()) && !StringUtil.eq("sys_connection_props", this.Parser.GetSelect().GetTableName()));
					if (flag) {
						timeout = 6;
					}
					else {
						timeout = 1;
					}
				}
				result = timeout;
			}
			else {
				result = base.GetTimeout();
			}
			return result;
		}

		/// <summary>
		/// Unlike the base version, this asks the current metadata access for the columns of any
		/// table, not only DUAL. The lookup runs even when the name is empty, but an empty name
		/// adds no entry, so the map is empty.
		/// </summary>
		protected internal override TypedHashtable<string, TableMetadata> BuildTableMap(string catalog, string schema, string tableName, ItemList<SqlJoin> joins) {
			ColumnInfo[] columns = this.GetMetadataAccess().GetColumns(catalog, schema, tableName);
			TypedHashtable<string, TableMetadata> tableMap = new TypedHashtable<string, TableMetadata>();
			if (!StringUtil.IsEmpty(tableName)) {
				tableMap.Replace(tableName.ToLower(), new TableMetadata(columns));
			}
			return tableMap;
		}

		/// <summary>
		/// Replaces Statement with a new DataStatement built with Variant. It executes through
		/// whichever access matches the current mode, so a switch made in InitializeStatement
		/// affects this call.
		/// </summary>
		protected internal override IResultSet OpenResultSet() {
			SQLQuery query = new SQLQuery(this.Parser, this.Variant, null, null);
			this.Statement = new DataStatement(this.Context, query);
			return this.GetMetadataAccess().ExecuteQuery(this.Statement, this.Parameters, this.Mode);
		}

		/// <summary>
		/// Each instance creates at most one connecting and one direct access, on first use. Both
		/// are kept for the instance's lifetime.
		/// </summary>
		private IDataAccess GetMetadataAccess() {
			bool flag = this.useConnectingAccess;
			IDataAccess result;
			if (flag) {
				flag = (this.connectingAccess == null);
				if (flag) {
					this.connectingAccess = this.CreateMetadataAccess(true);
				}
				result = this.connectingAccess;
			}
			else {
				flag = (this.directAccess == null);
				if (flag) {
					this.directAccess = this.CreateMetadataAccess(false);
				}
				result = this.directAccess;
			}
			return result;
		}

		/// <summary>
		/// In connecting mode the chain is ConnectingAccess over Diagnostics2 over
		/// MetadataDataAccess. Any exception from Connect is caught, and the unconnected chain is
		/// still returned. Direct mode is a bare MetadataDataAccess. Either way the session is
		/// given the outermost access, so its GetDataAccess returns that access instead of the
		/// connection's.
		/// </summary>
		private IDataAccess CreateMetadataAccess(bool connect) {
			ProviderMetadataQuery.MetadataSession session = new ProviderMetadataQuery.MetadataSession(this.Context);
			IDataAccess dataAccess;
			if (connect) {
				dataAccess = new Diagnostics2(session, new MetadataDataAccess(this.Context));
				dataAccess = new ConnectingAccess(session, dataAccess);
				try {
					dataAccess.Connect();
				}
				catch (Exception) {
				}
			}
			else {
				dataAccess = new MetadataDataAccess(this.Context);
			}
			session.SetDataAccess(dataAccess);
			return dataAccess;
		}

		/// <summary>
		/// True only for a select with a single wildcard column, a table that resolves to itself,
		/// no WHERE criteria, no join, no limit, and an ORDER BY and GROUP BY that are null or
		/// empty. For example, "SELECT * FROM t" qualifies, while "SELECT a FROM t" and "SELECT *
		/// FROM t WHERE x=1" do not.
		/// </summary>
		private static bool IsPlainWildcardSelect(SqlQueryStatement statement) {
			return statement.GetCriteria() == null && !statement.IsJoinQuery() && (statement.GetOrderBy() == null || statement.GetOrderBy().Size() == 0) && (statement.GetGroupBy() == null || statement.GetGroupBy().Size() == 0) && statement.GetTable() != null && statement.GetTable().Resolve() == statement.GetTable() && statement.GetLimitExpr() == null && statement.GetColumns().Size() == 1 && statement.GetColumns().Get(0) is SqlWildcardColumn;
		}

		private IDataAccess directAccess;

		private IDataAccess connectingAccess;

		private bool useConnectingAccess;

		/// <summary>
		/// A session that forwards to the connection, with these exceptions: GetDataAccess prefers
		/// the access set by SetDataAccess, SourceResolvesFunctions always reads as "Disable", an
		/// empty property name reads as "false", and function lookup goes through a resolver
		/// holding two added functions.
		/// </summary>
		private sealed class MetadataSession : IDbSession, IDataConnection {
			public MetadataSession(MongoDbConnection2 connection) {
				this.connection = connection;
				// The connection's resolver is wrapped, and the two functions are registered on
				// the wrapper. Any exception from registration is caught, which leaves the session
				// usable without them.
				this.functionResolver = new SqlFunctionResolver(this, this.connection.CreateFunctionResolver());
				try {
					this.functionResolver.Register(new ProviderMetadataQuery.DataTypeFunction());
					this.functionResolver.Register(new ProviderMetadataQuery.GetScaleFunction());
				}
				catch (Exception) {
				}
			}

			/// <summary>
			/// Until SetDataAccess is called, this falls back to the connection's data access.
			/// </summary>
			public IDataAccess GetDataAccess() {
				IDataAccess result;
				if (this.dataAccess != null) {
					result = this.dataAccess;
				}
				else {
					result = this.connection.GetDataAccess();
				}
				return result;
			}

			public QueryContext OpenCacheStore(bool value) {
				return this.connection.OpenCacheStore(value);
			}

			public string GetCatalogName() {
				return this.connection.GetCatalogName();
			}

			public string GetSchemaName() {
				return this.connection.GetSchemaName();
			}

			public ItemList<string> ListConnectionPropertyNames() {
				return this.connection.ListConnectionPropertyNames();
			}

			public string GetConnectionProperty(string name) {
				string result;
				if (StringUtil.eq("", name)) {
					result = "false";
				}
				else {
					result = this.connection.GetConnectionProperty(name);
				}
				return result;
			}

			/// <summary>
			/// A ResolverException raised while reading the property gives defaultValue instead of
			/// propagating.
			/// </summary>
			public bool GetBoolProperty(string name, bool defaultValue) {
				bool result;
				try {
					result = StringUtil.ev(this.GetConnectionProperty(name), defaultValue);
				}
				catch (ResolverException) {
					result = defaultValue;
				}
				return result;
			}

			/// <summary>
			/// A string option is returned as is. A string array is passed to StringUtil.kJ with a
			/// "," separator. Any other type, including null, gives defaultValue.
			/// </summary>
			public string GetStringOptionOrDefault(DbOptions option, string defaultValue) {
				object dbOption = this.GetDbOption(option);
				string result;
				bool flag = dbOption is string;
				if (flag) {
					result = (string)dbOption;
				}
				else {
					flag = (dbOption is string[]);
					if (flag) {
						result = StringUtil.kJ(",", (string[])dbOption, true);
					}
					else {
						result = defaultValue;
					}
				}
				return result;
			}

			/// <summary>
			/// Only a value of type string[] is returned. A plain string, or any other type, gives
			/// defaultValue. The int and bool getters below follow the same exact-type rule.
			/// </summary>
			public string[] GetStringArrayOptionOrDefault(DbOptions option, string[] defaultValue) {
				object dbOption = this.GetDbOption(option);
				string[] result;
				if (dbOption is string[]) {
					result = (string[])dbOption;
				}
				else {
					result = defaultValue;
				}
				return result;
			}

			public bool GetBoolOptionOrDefault(DbOptions option, bool defaultValue) {
				object dbOption = this.GetDbOption(option);
				bool result;
				if (dbOption is bool) {
					result = (bool)dbOption;
				}
				else {
					result = defaultValue;
				}
				return result;
			}

			public int GetIntOptionOrDefault(DbOptions option, int defaultValue) {
				object dbOption = this.GetDbOption(option);
				int result;
				if (dbOption is int) {
					result = (int)dbOption;
				}
				else {
					result = defaultValue;
				}
				return result;
			}

			public ValueProvider GetPrimaryFormatter() {
				return this.connection.GetPrimaryFormatter();
			}

			public ValueProvider GetSecondaryFormatter() {
				return this.connection.GetSecondaryFormatter();
			}

			public void SetConnectionProperty(string name, string value) {
				this.connection.SetConnectionProperty(name, value);
			}

			public TableInfo[] GetTables(string catalog, string schema, string table) {
				return this.connection.GetTables(catalog, schema, table);
			}

			public TableInfo[] GetViews(string catalog, string schema, string view) {
				return this.connection.GetViews(catalog, schema, view);
			}

			public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
				return this.connection.GetColumns(catalog, schema, table);
			}

			public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
				return this.connection.GetProcedures(catalog, schema, procedure);
			}

			public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
				return this.connection.GetProcedureParameters(catalog, schema, procedure);
			}

			/// <summary>
			/// SourceResolvesFunctions is pinned to "Disable" here, which matches the option
			/// MetadataQueryBase.OpenResultSet sets on its evaluation context.
			/// </summary>
			public object GetDbOption(DbOptions option) {
				bool flag = option == DbOptions.SourceResolvesFunctions;
				object result;
				if (flag) {
					result = "Disable";
				}
				else {
					result = this.connection.GetDbOption(option);
				}
				return result;
			}

			public FormulaEvaluationContext GetFormulaContext() {
				return this.connection.GetFormulaContext();
			}

			public IFormulaBuilder GetFormulaBuilder() {
				return this.connection.GetFormulaBuilder();
			}

			public void RegisterFunction(IFunction function) {
				this.connection.RegisterFunction(function);
			}

			/// <summary>
			/// A null statement gets the shared resolver. Otherwise the resolver's WithStatement
			/// result is returned for that statement.
			/// </summary>
			public IFunctionResolver GetFunctionResolver(SqlStatement statement) {
				IFunctionResolver result;
				if (statement == null) {
					result = this.functionResolver;
				}
				else {
					result = this.functionResolver.WithStatement(statement);
				}
				return result;
			}

			public IQueryEvaluation CreateQueryEvaluation() {
				return this.connection.CreateQueryEvaluation();
			}

			public ResultSetState GetStateTracker() {
				return this.connection.GetStateTracker();
			}

			public ILogger GetLogger() {
				return this.connection.GetLogger();
			}

			public object GetExtension(Type type) {
				return this.connection.GetExtension(type);
			}

			public void ReleaseDataAccessChain() {
				this.connection.ReleaseDataAccessChain();
			}

			public void ClearMetadataCache(string catalog, string schema, string table) {
				this.connection.ClearMetadataCache(catalog, schema, table);
			}

			internal void SetDataAccess(IDataAccess dataAccess) {
				this.dataAccess = dataAccess;
			}

			private MongoDbConnection2 connection;

			private SqlFunctionResolver functionResolver;

			private IDataAccess dataAccess;
		}

		/// <summary>
		/// The SQL function _EF_DATA_TYPE_, which turns a numeric type code into a type name
		/// string.
		/// </summary>
		public sealed class DataTypeFunction : SqlFunctionBase {
			public DataTypeFunction() : base("_EF_DATA_TYPE_", 16, 1, 1) {
			}

			/// <summary>
			/// When this.T(args[0]) holds, the result is "varchar". Otherwise args[0] is read as an
			/// int with 16 as the fallback argument and mapped through the switch. For example, 11
			/// gives "int" and 12 gives "bigint". Codes 4, 13, 14 and any unlisted value fall to
			/// the default, "varchar".
			/// </summary>
			public override object Evaluate(FunctionEvaluationContext context, object[] args) {
				u(args);
				bool flag = this.T(args[0]);
				object result;
				if (flag) {
					result = "varchar";
				}
				else {
					int valueAsInt = SqlFunctionBase.r.GetValueAsInt(args[0], 16);
					switch (valueAsInt) {
						case 1:
							result = "binary";
							break;
						case 2:
							result = "tinyint";
							break;
						case 3:
							result = "bool";
							break;
						case 5:
							result = "date";
							break;
						case 6:
							result = "datetime";
							break;
						case 7:
							result = "decimal";
							break;
						case 8:
							result = "real";
							break;
						case 9:
							result = "uuid";
							break;
						case 10:
							result = "smallint";
							break;
						case 11:
							result = "int";
							break;
						case 12:
							result = "bigint";
							break;
						case 15:
							result = "float";
							break;
						case 16:
							result = "varchar";
							break;
						case 17:
							result = "time";
							break;
						default:
							result = "varchar";
							break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The SQL function _EF_GET_SCALE_, which derives a scale from its single argument.
		/// </summary>
		public sealed class GetScaleFunction : SqlFunctionBase {
			public GetScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1) {
			}

			/// <summary>
			/// When this.T(args[0]) holds, the result is 0. Otherwise args[0] is read as an int
			/// with 0 as the fallback argument, and ColumnTypeInfo.m of that int is returned.
			/// </summary>
			public override object Evaluate(FunctionEvaluationContext context, object[] args) {
				u(args);
				bool flag = this.T(args[0]);
				object result;
				if (flag) {
					result = 0;
				}
				else {
					result = ColumnTypeInfo.m(SqlFunctionBase.r.GetValueAsInt(args[0], 0));
				}
				return result;
			}
		}
	}
}
