/*
 * Gathers column metadata for MongoDB collections from parsed document trees. CollectField and
 * CollectArray walk each element tree and, for each field path, count the BSON types seen and the
 * longest serialized length into a ByteFrequencyModel kept in a NamedItemList. BuildColumnInfoList
 * and BuildColumnInfos then turn those models into ColumnInfo records through ColumnInfoFactory,
 * which takes the SQL type from the model's chosen BSON type unless type detection is disabled.
 * Static tables translate between BSON type codes, their names and SQL type codes. GetSchemas
 * lists databases by reading a command result as rows. Subclasses supply per-table column
 * discovery.
 */
namespace MongoDbProvider
{
    using EvdeFen.Sql;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using System.Data;

    abstract class MetadataProviderBase
    {
        protected internal readonly ServerConnection Client;
        protected internal readonly MongoConnectionSettings Settings;
        protected internal readonly string DatabaseName;
        /// <summary>
        /// Built from the FlattenObjects and FlattenArrays settings; CollectArray asks it for a
        /// mapping by the array's own name.
        /// </summary>
        private readonly FlattenArraysSettings flattenSettings;
        protected internal IQueryProvider ResultSink;
        /// <summary>
        /// One writer is shared by every size measurement, so each Serialize call is followed at
        /// once by GetResult.
        /// </summary>
        protected internal readonly ExtendedJsonWriter Serializer;
        /// <summary>
        /// Two reserved field names, filled once by the static constructor.
        /// </summary>
        protected internal static ItemList<string> InternalFields;

        static MetadataProviderBase()
        {
            InternalFields = new ItemList<string>();
            InternalFields.Add("____INTERNAL_TYPE");
            InternalFields.Add("____SOURCE_VIEW");    
        }

        /// <summary>
        /// The connection settings fix the flatten options and the serializer's strict-mode and
        /// Unix-timestamp date options for this instance's lifetime.
        /// </summary>
        protected internal MetadataProviderBase(ServerConnection dataConnection, string catalogName) {
			Client = dataConnection;
			Settings = dataConnection.GetSettings();
			DatabaseName = catalogName;
			this.flattenSettings = new FlattenArraysSettings(dataConnection.GetSettings().FlattenObjects, dataConnection.GetSettings().FlattenArrays);
			Serializer = new ExtendedJsonWriter(this.Settings.StrictMode, this.Settings.SerializeDateTimeAsUnixTs);
		}

        #region Abstract
        protected internal abstract ColumnInfo[] GetColumnsForTable(string schemaName, string tableName);

        protected internal abstract ColumnInfo[] GetColumnsByValue(string tableName, object value);
        #endregion

        /// <summary>
        /// Returns no tables unless a subclass overrides it.
        /// </summary>
        protected internal virtual TableInfo[] GetTables(string schemaName) {
			return new TableInfo[0];
		}
		
		/// <summary>
		/// A SchemaReader for the configured data model is scoped to this database and the given
		/// collection, and gets the connection before GetTables runs.
		/// </summary>
		internal TableInfo[] FindTables(string collectionName) {
			SchemaReader reader = SchemaReader.Create(this.Settings.DataModel);
			reader.SetSchemaName(this.DatabaseName);
			reader.SetCollectionName(collectionName);
			reader.SetContext(this.Client);
			return reader.GetTables();
		}
		
		internal SchemaInfo[] GetSchemas() {
			// The database-list command goes to the admin database's command collection, with
			// MaxRows set to -1.
			ReadRequest request = new ReadRequest(MessageBuilder.AdminDatabase, MessageBuilder.CommandCollection, Settings.SlaveOk);
			
			request.MaxRows = -1;
			request.HeaderBytes = MessageBuilder.BuildListDatabasesCommand();
			// This fixed SELECT over the pseudo-table $cmd.databases is parsed only to build the
			// field mapping that makes the reader expose the name field as field 0.
			SqlParser parser = SqlParser.Parse("SELECT name FROM [$cmd.databases]");
			TableReference tableReference = TableReference.ParseTableName(new SqlTable("$cmd.databases"));
			
			SqlStatement statement = parser.GetStatement();
			FieldMapping mapping = FieldMapping.BuildMapping(statement);
			ReaderFactory readerFactory = new MultiRootReaderFactory(Settings, tableReference.NamespacePath, mapping.OwnColumns, mapping.JoinedColumns);
			ChunkedReader reader;
			
			try {
				reader = new ChunkedReader(Client, request, readerFactory);

				List<SchemaInfo> result = new List<SchemaInfo>();
				
				while (reader.Advance()) {
					string db_name = (string) reader.GetFieldValue(0);
					
					// Null and empty names are skipped; each kept name becomes a schema under this
					// catalog with no extra properties.
					if (db_name != null && db_name.Length > 0) {
						result.Add(new SchemaInfo(this.DatabaseName, db_name, (Hashtable) null));
					}
				}
				
				reader.ReleaseAll();
				return result.ToArray();
			} catch (Exception e) {
                this.Client.Log(StringUtil.GetMessage(e), 0);
			}
			return new SchemaInfo[0];
		}

		internal void SetResultSink(IQueryProvider sink) {
			ResultSink = sink;
		}

		internal SpInfo[] GetProcedures(string schemaName) {
			return new SpInfo[0];
		}

		internal SpParameterInfo[] GetProcedureParameters(string schemaName, string procedureName) {
			return new SpParameterInfo[0];
		}
		
		/// <summary>
		/// The field is turned into text with string.Concat, so null becomes an empty string, then
		/// parsed as an integer; only a parsed value of exactly 1, such as 1 or "1", gives true,
		/// while 0 or 2 give false.
		/// </summary>
		protected internal static bool HasValueOne(IRecordCursor cursor, int index) {
			int num = StringUtil.ParseInt(string.Concat(cursor.GetFieldValue(index)), 0, SqlHelpers.Culture);
			bool bolean;

			if (num == 1) {
				bolean = true;
			} else {
				bolean = false;
			}

			return bolean;
		}
		
		/// <summary>
		/// True only for names that carry the "bson:" prefix, such as "bson:ObjectId" from
		/// GetTypeName; null, "string" and "integer" give false.
		/// </summary>
		public static bool IsPlainType(string value) {
			bool flag;

			if (value != null && value.StartsWith("bson:")) {
				flag = true;
			} else {
				flag = false;
			}
			return flag;
		}

        /// <summary>
        /// Maps a BSON type code to the name stored as SystemDataType and __SOURCE_BSON_TYPE_NAME,
        /// which GetBsonTypeCode reads back. Unknown codes give "bson:Undefined", and 65535 gives
        /// "string".
        /// </summary>
        protected internal static string GetTypeName(int typeCode) {
			switch (typeCode) {
			case 1:
				return "double";
			case 2:
				return "string";
			case 3:
				return "bson:Document";
			case 4:
				return "bson:Array";
			case 5:
				return "VARBINARY";
			case 6:
				return "bson:Undefined";
			case 7:
				return "bson:ObjectId";
			case 8:
				return "boolean";
			case 9:
				return "datetime";
			case 10:
				return "bson:Null";
			case 11:
				return "bson:Regex";
			case 12:
				return "bson:DbPointer";
			case 13:
				return "bson:JSCode";
			case 14:
				return "bson:Symbol";
			case 15:
				return "bson:CodeWScope";
			case 16:
				return "integer";
			case 17:
				return "bson:Timestamp";
			case 18:
				return "long";
			case 19:
				return "decimal";
			case 127:
				return "bson:MaxKey";
			case 131:
				return "bson:LUUID";
			case 132:
				return "UUID";
			case 255:
				return "bson:MinKey";

			case 65535: {
					return "string";
				}
			}
			return "bson:Undefined";
		}

        /// <summary>
        /// Maps a BSON type code to the SQL type code used for ColumnInfo; most codes, unknown ones
        /// included, give 16, while both 131 and 132 give 9.
        /// </summary>
        protected internal static int GetSqlTypeCode(int typeCode) {
			switch (typeCode) {
			case 1:
				return 8;
			case 2:
				return 16;
			case 3:
				return 16;
			case 4:
				return 16;
			case 5:
				return 1;
			case 6:
				return 16;
			case 7:
				return 16;
			case 8:
				return 3;
			case 9:
				return 6;
			case 10:
				return 16;
			case 11:
				return 16;
			case 12:
				return 16;
			case 13:
				return 16;
			case 14:
				return 16;
			case 15:
				return 16;
			case 16:
				return 11;
			case 17:
				return 6;
			case 18:
				return 12;
			case 19:
				return 7;
			case 127:
				return 16;
			case 131:
			case 132:
				return 9;
			case 255:
				return 16;
			default:
				return 16;
			}
		}
		
		/// <summary>
		/// Works the other way round from GetSqlTypeCode for the SQL codes it produces: 12 gives
		/// 18, and GetSqlTypeCode(18) gives 12 again; likewise 11 gives 16 and 16 gives 2. Any
		/// unlisted code gives 2, the "string" code.
		/// </summary>
		protected internal static int MapToSqlType(int sqlType) {
			switch (sqlType) {
			case 12:
				return 18;
			case 1:
                return 5;
			case 3:
				return 8;
			case 5:
			case 6:
			case 17:
				return 9;
			case 7:
				return 19;
			case 8:
			case 15:
				return 1;
			case 2:
			case 10:
			case 11:
				return 16;
			case 16:
				return 2;
			}
			return 2;
		}
		
		/// <summary>
		/// Matches a type name case-insensitively and also takes SQL-style aliases such as float,
		/// BIT, bigint and int64. Plain TIMESTAMP gives 9 like datetime, while bson:Timestamp gives
		/// 17. Names that aren't recognized give 2.
		/// </summary>
		protected internal static int GetBsonTypeCode(string str) {
			if (StringUtil.EqualsIgnoreCase("double", str) || StringUtil.EqualsIgnoreCase("float", str) || StringUtil.EqualsIgnoreCase("real", str)) {
				return 1;
			}

			if (StringUtil.EqualsIgnoreCase("decimal", str)) {
				return 19;
			}

			if (StringUtil.EqualsIgnoreCase("string", str)) {
				return 2;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Document", str)) {
				return 3;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Array", str)) {
				return 4;
			}

			if (StringUtil.EqualsIgnoreCase("VARBINARY", str)) {
				return 5;
			}

			if (StringUtil.EqualsIgnoreCase("bson:ObjectId", str)) {
				return 7;
			}

			if (StringUtil.EqualsIgnoreCase("boolean", str) || StringUtil.EqualsIgnoreCase("BIT", str)) {
				return 8;
			}

			if (StringUtil.EqualsIgnoreCase("datetime", str)) {
				return 9;
			}

			if (StringUtil.EqualsIgnoreCase("TIMESTAMP", str)) {
				return 9;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Null", str)) {
			    return 10;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Regex", str)) {
				return 11;
			}

			if (StringUtil.EqualsIgnoreCase("bson:DbPointer", str)) {
				return 12;
			}

			if (StringUtil.EqualsIgnoreCase("bson:JSCode", str)) {
				return 13;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Symbol", str)) {
				return 14;
			}

			if (StringUtil.EqualsIgnoreCase("bson:CodeWScope", str)) {
				return 15;
			}

			if (StringUtil.EqualsIgnoreCase("int", str) || StringUtil.EqualsIgnoreCase("integer", str)) {
				return 16;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Timestamp", str)) {
				return 17;
			}

			if (StringUtil.EqualsIgnoreCase("long", str) || StringUtil.EqualsIgnoreCase("bigint", str) || StringUtil.EqualsIgnoreCase("int64", str)) {
				return 18;
			}

			if (StringUtil.EqualsIgnoreCase("bson:MinKey", str)) {
				return 255;
			}

			if (StringUtil.EqualsIgnoreCase("bson:MaxKey", str)) {
				return 127;
			}

			if (StringUtil.EqualsIgnoreCase("bson:Undefined", str)) {
				return 6;
			}

			if (StringUtil.EqualsIgnoreCase("UUID", str)) {
				return 132;
			}

			if (StringUtil.EqualsIgnoreCase("bson:LUUID", str)) {
			    return 131;
			}

			return 2;
		}
		
		/// <summary>
		/// Recognizes a document shaped like {$binary: string, $type: string} by its first two
		/// children in that order; further children after them are allowed.
		/// </summary>
		protected internal bool IsBinarySubtype(ElementNode node) {
			bool flag;
			
			if (node.GetChildCount() < 2 || !node.GetChild(0).Name.Equals("$binary") || node.GetChild(0).Type != 2 || !node.GetChild(1).Name.Equals("$type") || node.GetChild(1).Type != 2) {
				flag = false;
			} else {
				flag = true;
			}

			return flag;
		}
		
		/// <summary>
		/// Records one element into statistics, keyed by its escaped path. When general is true, a
		/// document that isn't binary-shaped is not recorded itself but recursed into, so only its
		/// leaves become fields. With general false, or for a binary-shaped document, the document
		/// is one field.
		/// </summary>
		protected internal void CollectField(NamedItemList statistics, ElementNode node, bool general) {
			if (3 == node.Type) {
				if (this.IsBinarySubtype(node) == false && general) {
					for (int i = 0; i < node.GetChildCount(); i++) {
						this.CollectField(statistics, node.GetChild(i), general);
					}
					return;
				}
			} else if (4 == node.Type) {
				// Arrays follow their own path, governed by the per-array flatten mapping.
				CollectArray(statistics, node);
				return;
			}
			
			string text = BuildFieldPath(node, this.Settings.PeriodsSeparator);
			ByteFrequencyModel statistic = statistics.FindByName(text);

            if (statistic == null) {
				// A new model is flagged when the element's own name is _id. It is added once and
				// reused for later elements with the same path.
				statistic = new ByteFrequencyModel(text, "_id".Equals(node.Name));
				statistics.Items.Add(statistic);
			}

			// Binary values of subtype 4 and 3 are counted under 132 and 131, the UUID and
			// bson:LUUID codes of GetTypeName, not under the generic binary type 5.
			if (node.Type == 5 && (node.Subtype == 4 || node.Subtype == 3)) {
				if (node.Subtype == 4) {
					statistic.Histogram[132]++;
				} else {
					statistic.Histogram[131]++;
				}

			} else if (IsBinarySubtype(node)) {
				// A $binary/$type document is counted in Weights, not Histogram; CreateFromField
				// later turns any such count into a VARBINARY column.
				statistic.Weights[5]++;
			} else {
				// The type is masked to its low byte before it indexes the histogram.
				statistic.Histogram[node.Type & 255]++;
			}
			
			// Total keeps the longest serialized text seen for this path: lengths 4, then 10, then
			// 7 leave 10. CreateFromField uses it as the column size for type 16 columns.
			if (this.Settings.ColumnSizeDetect) {
				Serializer.Serialize(node);
				Object query = Serializer.GetResult();
				statistic.Total = System.Math.Max(statistic.Total, query.ToString().Length);
			}
		}
		
		/// <summary>
		/// Does nothing for non-arrays. Without a flatten mapping for the array's name, or with
		/// Depth 0, the whole array becomes one field counted as type 4. Otherwise its first Depth
		/// elements, or all of them when Depth is -1, each become fields of their own.
		/// </summary>
		protected internal void CollectArray(NamedItemList statistics, ElementNode node) {
			string text;
			ByteFrequencyModel statistic;
			ElementNode child;
			int index;

			if (node.Type != 4) {
				return;
			}
			
			ArrayMapping option = this.flattenSettings.FindMapping(node.Name);

			if (option == null || option.Depth == 0) {
				string tex = BuildFieldPath(node, Settings.PeriodsSeparator);
				statistic = statistics.FindByName(tex);

                if (statistic == null) {
					statistic = new ByteFrequencyModel(tex, false);
					statistics.Items.Add(statistic);
				}

				statistic.Histogram[node.Type & 255]++;
				
				if (this.Settings.ColumnSizeDetect) {
					Serializer.Serialize(node);
					text = Serializer.GetResult().ToString();
					statistic.Total = System.Math.Max(statistic.Total, text.Length);
					return;
				}
			} else {
				index = 0;

				while (index < node.GetChildCount()) {
					// Example: Depth 2 on a five-element array visits indexes 0 and 1 and then
					// stops.
					if (option.Depth != -1) {
						if (index >= option.Depth) {
							break;
						}
					}
					
					child = node.GetChild(index);
					// Document elements are flattened only when the FlattenObjects setting is on;
					// other elements are recorded under their own path like leaves.
					if (child.Type == 3) {
						this.CollectField(statistics, child, this.Settings.FlattenObjects);
					} else {
					
						string path = BuildFieldPath(child, Settings.PeriodsSeparator);
						statistic = statistics.FindByName(path);

                        if (statistic == null) {
							statistic = new ByteFrequencyModel(path, false);
							statistics.Items.Add(statistic);
						}
						
						statistic.Histogram[child.Type & 255]++;
						
						if (this.Settings.ColumnSizeDetect) {
						
							Serializer.Serialize(child);
							text = Serializer.GetResult().ToString();
							statistic.Total = System.Math.Max(statistic.Total, text.Length);
						}
					}
					index++;
				}
			}
		}
		
		/// <summary>
		/// Walks up through Parent until a null node or a node with no name, then joins the names
		/// from outermost to innermost with the separator. Each name is escaped so that a separator
		/// inside a name is not taken as a level break. With separator ".", b under a gives a.b,
		/// and a name x.y becomes x\.y.
		/// </summary>
		protected internal static string BuildFieldPath(ElementNode node, string separator) {
			StringBuilder stringBuilder = new StringBuilder();
			List<string> vector = new List<string>();
			
			for(ElementNode current = node; current != null && current.Name != null; current = current.Parent){
				vector.Add(current.Name);
			}

			for (int i = vector.Count - 1; i >= 0; i--) {
				if (stringBuilder.Length > 0) {
					stringBuilder.Append(separator);
				}
				
				string str1 = EscapeString(vector[i], separator);
				stringBuilder.Append(str1);
			}
				
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Only the first character of chr is used. Each backslash is doubled and each separator
		/// character gets a backslash before it, so a.b\c with "." gives a\.b\\c. An empty str
		/// comes back unchanged.
		/// </summary>
		public static string EscapeString(string str, string chr) {
			if (StringUtil.IsEmpty(str)) {
				return str;
			}
			
			char ch = chr[0];
			TextBuffer stringBuilder = new TextBuffer();
			
			for (int i = 0; i < str.Length; i++) {
				char ch2 = str[i];
				
				if (ch2 == '\\') {
					stringBuilder.Append('\\');
				} else if (ch2 == ch) {
					stringBuilder.Append('\\');
				}
				
				stringBuilder.Append(ch2);
			}
			
			return stringBuilder.ToString();
		}
		
        /// <summary>
        /// Builds one ColumnInfo per selected SQL column, in select order, with the column's
        /// position as its index. Formula columns are looked up by alias, others by column name.
        /// </summary>
        protected internal static ItemList<ColumnInfo> BuildColumnInfos(string catalogName, string schemaName, SqlCollection<SqlColumn> columns, SqlTable table, NamedItemList statistics, ServerConnection connection) {
			ItemList<ColumnInfo> column = new ItemList<ColumnInfo>();
			
			for (int i = 0; i < columns.Size(); i++) {
				SqlColumn sqlColumn = columns.Get(i);
				string alias = sqlColumn.GetAlias();
			
				ByteFrequencyModel statistic;
	
				if (sqlColumn is SqlFormulaColumn) {
					statistic = statistics.FindByName(alias);
				} else {
					statistic = statistics.FindByName(sqlColumn.GetColumnName());
				}

                // A column with no collected statistics gets a fresh model counted once as type 2
                // ("string"). This model is not added to statistics.
                if (statistic == null) {
					statistic = new ByteFrequencyModel(sqlColumn.GetColumnName(), false);
					statistic.Histogram[2]++;
				}
				
				column.Add(MetadataProviderBase.ColumnInfoFactory.CreateFromColumn(i, catalogName, schemaName, sqlColumn, table, statistic, connection));
			}
		
			return column;
		}
		
        /// <summary>
        /// Builds one ColumnInfo per collected model, in list order, with statistics.Name as the
        /// table name.
        /// </summary>
        protected internal static ItemList<ColumnInfo> BuildColumnInfoList(NamedItemList statistics, string catalogName, string schemaName, ServerConnection connection) {
			ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
			
			for (int i = 0; i < statistics.Items.GetCount(); i++) {
				ByteFrequencyModel jsondocumentStatistics = statistics.Items.GetAt(i);
				list.Add(MetadataProviderBase.ColumnInfoFactory.CreateFromField(i, catalogName, schemaName, statistics.Name, jsondocumentStatistics, connection));
			}
			
			return list;
		}

        internal static class ColumnInfoFactory
        {
            public static ColumnInfo CreateFromField(int index, string catalogName, string schemaName, string tableName, ByteFrequencyModel statistics, ServerConnection connection)
            {
                // When type detection is disabled, SQL type 16 and a SystemDataType of "string"
                // are forced, while __SOURCE_BSON_TYPE_NAME still records the detected BSON type.
                int dataType = connection.GetSettings().TypeDetection.IsDisabled() ? 16 : MetadataProviderBase.GetSqlTypeCode(statistics.GetChoice());

                DataTypeMapper2 typeMapper = null;

                // The type mapper comes from the live MongoDbConnection2 when there is one, else
                // from a fresh ColumnTypeMapper. A mapping failure surfaces as SystemException.
                if (connection.GetDataConnection() is MongoDbConnection2)
                {
                    typeMapper = ((MongoDbConnection2)connection.GetDataConnection()).GetMetadataProvider();
                }
                else
                {
                    typeMapper = new ColumnTypeMapper(null);
                }

                ResultDataType resultType = null;

                try
                {
                    resultType = typeMapper.ResolveDataType(dataType, -1, -1, -1);
                }
                catch (Exception e)
                {
                    throw new SystemException(StringUtil.GetMessage(e), e);
                }

                int columnSize = resultType.ColumnSize;

                // For type 16 columns with size detection on, the longest serialized length
                // replaces the mapper's size, so a Total of 37 gives a column size of 37.
                if (dataType == 16 && connection.GetSettings().ColumnSizeDetect)
                {
                    columnSize = statistics.Total;
                }

                int precision = resultType.Precision;
                int scale = resultType.Scale;
                bool isEnabled = statistics.IsEnabled;
                // A column counts as selectable only when its model is not enabled.
                bool supportsSqlSelect = !isEnabled;
                bool otherFlag = false;
                ParameterMap hashtable = new ParameterMap();

                int typeCode = statistics.GetChoice();

                if (connection.GetSettings().TypeDetection.IsDisabled())
                {
                    hashtable.Put("SystemDataType", GetTypeName(2));
                }
                else
                {
                    hashtable.Put("SystemDataType", GetTypeName(typeCode));
                }

                hashtable.Put("__SOURCE_BSON_TYPE_NAME", GetTypeName(typeCode));

                // Any binary-shaped sample turns the column into GetSqlTypeCode(5), which is 1,
                // named VARBINARY, whatever type was chosen, and records the path to its $binary
                // part. Column size, precision and scale stay as already worked out for the
                // earlier type.
                if (statistics.Weights[5] > 0)
                {
                    dataType = MetadataProviderBase.GetSqlTypeCode(5);
                    if (connection.GetSettings().TypeDetection.IsDisabled())
                    {
                        hashtable.Put("SystemDataType", GetTypeName(2));
                    }
                    else
                    {
                        hashtable.Put("SystemDataType", GetTypeName(5));
                    }

                    hashtable.Put("__SOURCE_BSON_TYPE_NAME", GetTypeName(5));
                    hashtable.Put("other:bsonpath", statistics.Label + ".$binary");
                }

                ColumnInfo columnInfo = new ColumnInfo(index, catalogName, schemaName, tableName, statistics.Label, dataType, columnSize, precision, scale, false, false, false, supportsSqlSelect, otherFlag, isEnabled, false, null, null, hashtable);
                return columnInfo;

            }

            /// <summary>
            /// Works like CreateFromField, but the column size comes from the SQL column's own
            /// metadata when present and is passed as text to CreateResultDataType. The result is a
            /// MetaInfo that carries the table name and alias.
            /// </summary>
            public static ColumnInfo CreateFromColumn(int index, string catalogName, string schemaName, SqlColumn column, SqlTable sqlTable, ByteFrequencyModel statistics, ServerConnection connection)
            {
                int typeCode = statistics.GetChoice();
                int dataType = connection.GetSettings().TypeDetection.IsDisabled() ? 16 : MetadataProviderBase.GetSqlTypeCode(typeCode);

                string columnSizeText;
                if (column.GetMetadata() != null && column.GetMetadata().GetInfo() != null)
                {
                    columnSizeText = Convert.ToString(column.GetMetadata().GetInfo().GetColumnSize());
                }
                else
                {
                    columnSizeText = null;
                }

                DataTypeMapper2 typeMapper = null;

                if (connection.GetDataConnection() is MongoDbConnection2)
                {
                    typeMapper = ((MongoDbConnection2)connection.GetDataConnection()).GetMetadataProvider();
                }
                else
                {
                    typeMapper = new ColumnTypeMapper(null);
                }

                ResultDataType resultType = null;

                try
                {
                    resultType = typeMapper.CreateResultDataType(dataType, columnSizeText, -1, -1);
                }
                catch (Exception e)
                {
                    throw new SystemException(StringUtil.GetMessage(e), e);
                }

                int columnSize = resultType.ColumnSize;
                int precision = resultType.Precision;
                int scale = resultType.Scale;
                bool isEnabled = statistics.IsEnabled;
                bool supportsSqlSelect = !isEnabled;
                bool otherFlag = false;
                SqlTable table = column.GetTable();
                ParameterMap hashtable = new ParameterMap();

                if (connection.GetSettings().TypeDetection.IsDisabled())
                {
                    hashtable.Put("SystemDataType", GetTypeName(2));
                }
                else
                {
                    hashtable.Put("SystemDataType", GetTypeName(statistics.GetChoice()));
                }
                hashtable.Put("__SOURCE_BSON_TYPE_NAME", GetTypeName(statistics.GetChoice()));

                // A column with no table of its own takes the statement's table.
                if (table == null)
                {
                    table = sqlTable;
                }

                // The long, integer, double and decimal BSON types are marked as signed.
                if (typeCode == 18 || typeCode == 16 || typeCode == 1 || typeCode == 19)
                {
                    hashtable.Put("IsUnsigned", "false");
                }

                MetaInfo metaInfo = new MetaInfo(index, catalogName, schemaName, table.GetName(), table.GetAlias(), statistics.Label, column.GetAlias(), dataType, 0, columnSize, precision, scale, false, false, false, supportsSqlSelect, otherFlag, isEnabled, false, null, null, EvdeFen.Sql.InfoUtilities.CreateExtraInfo(null, hashtable));

                return metaInfo;
            }
        }
    }
}
