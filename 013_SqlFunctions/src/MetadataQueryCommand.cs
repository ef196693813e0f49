/*
 * Answers metadata requests for catalogs, schemas, tables, views, columns, imported keys and
 * primary keys. It turns the objecttype property into a SHOW or DESC TABLE statement and posts it
 * to the query endpoint. A ResultStreamReader parses the response and calls AddColumn,
 * AddRowIfAny, AddChunk and SetHeaders. Known result column names are renamed to schema-style
 * names, and each row goes to the connection's input. For column metadata, each DESC TABLE row is
 * reshaped into a fixed layout with derived type, size and key flags. Chunk URLs in the response
 * are then fetched with the collected headers, with this object serving as the callback.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class MetadataQueryCommand : RestRequestHandler, IQueryBuilder, IResultSink, ExecuteCallback
	{
		/// <summary>
		/// Chunk URLs from the response, fetched after the main request.
		/// </summary>
		private ChunkCollection chunks;

		private string sqlText;

		/// <summary>
		/// 1 catalog, 2 schema, 3 table, 4 view, 5 column, 6 imported keys, 7 primary keys; set in
		/// Build and read by every step after it.
		/// </summary>
		private int objectType;

		/// <summary>
		/// Maps each result column name, after MapColumnName, to its position in the response rows.
		/// </summary>
		private TypedHashtable<string, int> columnIndexes;

		/// <summary>
		/// Fixed layout for column metadata rows, built only when objecttype is column.
		/// </summary>
		private TypedHashtable<string, int> schemaColumns;

		private TypedHashtable<int, TransferOptions> columnsByIndex;

		/// <summary>
		/// Headers from the response, passed on to chunk requests; null when none arrived.
		/// </summary>
		private TypedHashtable<string, string> headers;

		public MetadataQueryCommand()
		{
			chunks = new ChunkCollection();
		}

		public string GetName()
		{
			string name = null;
			return name;
		}

		public void Build(ISchemaEditor editor)
		{
			// All per-request state is reset so the command can be reused. objecttype is matched
			// case-insensitively, and any other value throws before a request is sent.
			Initialize(editor);
			sqlText = "";
			chunks = new ChunkCollection();
			headers = null;
			columnIndexes = new TypedHashtable<string, int>();
			columnsByIndex = new TypedHashtable<int, TransferOptions>();
			string type = sessionProperties.uT("objecttype");
			bool flag = !Utilities.EqualsIgnoreCase(type, "catalog");
			if (!flag)
			{
				objectType = 1;
			}
			else
			{
				flag = !Utilities.EqualsIgnoreCase(type, "schema");
				if (!flag)
				{
					objectType = 2;
				}
				else
				{
					flag = !Utilities.EqualsIgnoreCase(type, "table");
					if (!flag)
					{
						objectType = 3;
					}
					else
					{
						flag = !Utilities.EqualsIgnoreCase(type, "view");
						if (!flag)
						{
							objectType = 4;
						}
						else
						{
							flag = !Utilities.EqualsIgnoreCase(type, "column");
							if (!flag)
							{
								objectType = 5;
								schemaColumns = CreateColumnSchema();
							}
							else
							{
								flag = !Utilities.EqualsIgnoreCase(type, "importedkeys");
								if (!flag)
								{
									objectType = 6;
								}
								else
								{
									flag = !Utilities.EqualsIgnoreCase(type, "primarykeys");
									if (!flag)
									{
										objectType = 7;
									}
									else
									{
										throw new DetailedException("CoreException", "Invalid input.");
									}
								}
							}
						}
					}
				}
			}
			ExecuteQuery();
			flag = lastError == null;
			if (!flag)
			{
				throw lastError;
			}
		}

		private void ExecuteQuery()
		{
			sqlText = Utilities.EscapeSingleQuotes(BuildMetadataQuery(objectType), false);
			TextBuilder builder = new TextBuilder();
			string url = sessionProperties.uT("url");
			bool flag = url[url.Length - 1] == '/';
			if (!flag)
			{
				url += "/";
			}
			builder.uS(url).uS("queries/v1/query-request").uS("?");
			builder.uS("requestId=").uS(Guid.NewGuid().ToString());
			// The body is built as name and value pairs: sqlText, parameters with query_timeout
			// set to "0", and the session's sequence id.
			CountedList request = new CountedList();
			CountedList parameters = new CountedList();
			parameters.Add("query_timeout");
			parameters.Add("0");
			request.Add("sqlText");
			request.Add(sqlText);
			request.Add("parameters");
			request.Add(parameters);
			request.Add("sequenceId");
			request.Add(sessionProperties.uT("sequenceid"));
			try
			{
				string body = RestRequestHandler.SerializeToJson(request);
				ResultStreamReader reader = new ResultStreamReader(connectionConfig, this);
				PostToSink(builder.ToString(), body, sessionProperties.uT("_sessiontoken"), reader);
				reader.Finish();
			}
			catch (FilterRule rule)
			{
				throw rule;
			}
			catch (Exception ex)
			{
				flag = !(ex is DetailedException);
				if (!flag)
				{
					throw (DetailedException)ex;
				}
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}
			// With neither headers nor chunks, the inline rows were the whole result. Otherwise
			// every chunk URL is fetched in order, using one context that holds all the headers.
			flag = headers == null && chunks.IsEmpty();
			if (flag)
			{
				return;
			}
			QueryContext context = new QueryContext();
			flag = headers == null;
			if (!flag)
			{
				IObjectHolder keys = headers.GetKeyList();
				while (keys.IsDirty())
				{
					string key = (string)keys.GetObject();
					context.SetOption(key, headers.GetItem(key));
				}
			}
			TypedList<ChunkInfo> chunkList = chunks.GetChunks();
			int index = 0;
			while (index < chunkList.GetCount())
			{
				ExecuteWithHeaders(chunkList.GetElement(index).Url, context, this);
				index++;
			}
		}

		private string BuildMetadataQuery(int type)
		{
			// Identifiers are quoted first, and empty parts are left out so no stray dots appear.
			// Example: type 6 with a catalog and schema but no table gives SHOW IMPORTED KEYS IN
			// SCHEMA followed by the quoted catalog, a dot and the quoted schema. A type outside 1
			// to 7 gives an empty statement.
			TextBuilder builder = new TextBuilder();
			string catalog = ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(sessionProperties.uT("CatalogName"));
			string schema = ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(sessionProperties.uT("SchemaName"));
			string table = ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(sessionProperties.uT("TableName"));
			string result;
			if (type == 1)
			{
				builder.uS("SHOW DATABASES IN ACCOUNT");
			}
			else if (type == 2)
			{
				// Without a catalog, no IN clause is added.
				if (Utilities.IsNullOrEmpty(catalog))
				{
					builder.uS("SHOW SCHEMAS ");
				}
				else
				{
					builder.uS("SHOW SCHEMAS IN ").uS(catalog);
				}
			}
			else if (type == 3)
			{
				builder.uS("SHOW TABLES ");
				// A schema alone is used without a catalog, and a catalog with a schema becomes
				// catalog.schema. With neither, no IN clause is added.
				if (Utilities.IsNullOrEmpty(catalog))
				{
					if (!Utilities.IsNullOrEmpty(schema))
					{
						builder.uS("IN ").uS(schema);
					}
				}
				else
				{
					builder.uS("IN ").uS(catalog);
					if (!Utilities.IsNullOrEmpty(schema))
					{
						builder.uS(".").uS(schema);
					}
				}
			}
			else if (type == 4)
			{
				builder.uS("SHOW VIEWS ");
				if (Utilities.IsNullOrEmpty(catalog))
				{
					if (!Utilities.IsNullOrEmpty(schema))
					{
						builder.uS("IN ").uS(schema);
					}
				}
				else
				{
					builder.uS("IN ").uS(catalog);
					if (!Utilities.IsNullOrEmpty(schema))
					{
						builder.uS(".").uS(schema);
					}
				}
			}
			else if (type == 6)
			{
				// The narrowest scope named is used: a table scope needs catalog, schema and
				// table, and a schema scope needs catalog and schema. Without a catalog, the whole
				// account is listed.
				if (!Utilities.IsNullOrEmpty(catalog))
				{
					if (!Utilities.IsNullOrEmpty(schema))
					{
						if (!Utilities.IsNullOrEmpty(table))
						{
							builder.uS("SHOW IMPORTED KEYS IN TABLE ").uS(catalog).uS(".")
								.uS(schema)
								.uS(".")
								.uS(table);
						}
						else
						{
							builder.uS("SHOW IMPORTED KEYS IN SCHEMA ").uS(catalog).uS(".")
								.uS(schema);
						}
					}
					else
					{
						builder.uS("SHOW IMPORTED KEYS IN DATABASE ").uS(catalog);
					}
				}
				else
				{
					builder.uS("SHOW IMPORTED KEYS IN ACCOUNT");
				}
			}
			else if (type == 7)
			{
				if (!Utilities.IsNullOrEmpty(catalog))
				{
					if (!Utilities.IsNullOrEmpty(schema))
					{
						if (!Utilities.IsNullOrEmpty(table))
						{
							builder.uS("SHOW PRIMARY KEYS IN TABLE ").uS(catalog).uS(".")
								.uS(schema)
								.uS(".")
								.uS(table);
						}
						else
						{
							builder.uS("SHOW PRIMARY KEYS IN SCHEMA ").uS(catalog).uS(".")
								.uS(schema);
						}
					}
					else
					{
						builder.uS("SHOW PRIMARY KEYS IN DATABASE ").uS(catalog);
					}
				}
				else
				{
					builder.uS("SHOW PRIMARY KEYS IN ACCOUNT");
				}
			}
			else if (type == 5)
			{
				builder.uS("DESC TABLE ");
				// The parts that are present are joined with dots in catalog, schema, table order,
				// skipping any that are empty. Example: a catalog and a table alone give
				// catalog.table.
				if (!Utilities.IsNullOrEmpty(catalog))
				{
					builder.uS(catalog);
					if (!Utilities.IsNullOrEmpty(schema))
					{
						builder.uS(".").uS(schema);
						if (!Utilities.IsNullOrEmpty(table))
						{
							builder.uS(".").uS(table);
						}
					}
					else if (!Utilities.IsNullOrEmpty(table))
					{
						builder.uS(".").uS(table);
					}
				}
				else if (!Utilities.IsNullOrEmpty(schema))
				{
					builder.uS(schema);
					if (!Utilities.IsNullOrEmpty(table))
					{
						builder.uS(".").uS(table);
					}
				}
				else if (!Utilities.IsNullOrEmpty(table))
				{
					builder.uS(table);
				}
			}
			result = builder.ToString();
			return result;
		}

		private TypedHashtable<string, int> CreateColumnSchema()
		{
			// Each name is keyed to the table's current count as it is added, so positions follow
			// insertion order.
			TypedHashtable<string, int> map = new TypedHashtable<string, int>();
			map.SetItem("BaseCatalogName", map.GetCount2());
			map.SetItem("BaseSchemaName", map.GetCount2());
			map.SetItem("TableName", map.GetCount2());
			map.SetItem("ColumnName", map.GetCount2());
			map.SetItem("ColumnSize", map.GetCount2());
			map.SetItem("IsKey", map.GetCount2());
			map.SetItem("IsReadOnly", map.GetCount2());
			map.SetItem("IsAutoIncrement", map.GetCount2());
			map.SetItem("Description", map.GetCount2());
			map.SetItem("IsNullable", map.GetCount2());
			map.SetItem("NumericScale", map.GetCount2());
			map.SetItem("DataTypeName", map.GetCount2());
			map.SetItem("IsUnique", map.GetCount2());
			map.SetItem("References", map.GetCount2());
			map.SetItem("PrimaryKeyName", map.GetCount2());
			map.SetItem("internaltype", map.GetCount2());
			TypedHashtable<string, int> result = map;
			return result;
		}

		private ObjectList BuildColumnRow(ObjectList source)
		{
			// The row is sized to the schema before values are placed by name. Catalog, schema and
			// table come from the request properties rather than the result. Source positions come
			// from columnIndexes, so the response must include name, type, null?, primary key,
			// unique key and comment columns. Flags are parsed strictly, default to false and are
			// written back through BoolToString. IsReadOnly, IsAutoIncrement, References and
			// PrimaryKeyName are not filled here.
			ObjectList row = new ObjectList();
			row.Truncate(schemaColumns.GetCount2());
			int target = schemaColumns.GetItem("BaseCatalogName");
			row.SetAt(target, sessionProperties.uT("CatalogName"));
			target = schemaColumns.GetItem("BaseSchemaName");
			row.SetAt(target, sessionProperties.uT("SchemaName"));
			target = schemaColumns.GetItem("TableName");
			row.SetAt(target, sessionProperties.uT("TableName"));
			int index = columnIndexes.GetItem("name");
			target = schemaColumns.GetItem("ColumnName");
			row.SetAt(target, source.GetItem(index));
			index = columnIndexes.GetItem("type");
			ApplyDataType(ParseTypeParts((string)source.GetItem(index)), row);
			index = columnIndexes.GetItem("null?");
			target = schemaColumns.GetItem("IsNullable");
			row.SetAt(target, Utilities.BoolToString(Utilities.ParseBoolStrict((string)source.GetItem(index), false)));
			index = columnIndexes.GetItem("primary key");
			target = schemaColumns.GetItem("IsKey");
			row.SetAt(target, Utilities.BoolToString(Utilities.ParseBoolStrict((string)source.GetItem(index), false)));
			index = columnIndexes.GetItem("unique key");
			target = schemaColumns.GetItem("IsUnique");
			row.SetAt(target, Utilities.BoolToString(Utilities.ParseBoolStrict((string)source.GetItem(index), false)));
			index = columnIndexes.GetItem("comment");
			target = schemaColumns.GetItem("Description");
			row.SetAt(target, source.GetItem(index));
			return row;
		}

		private void ApplyDataType(string[] parts, ObjectList row)
		{
			// NUMBER needs both precision and scale, or it throws. With scale 0, the narrowest
			// integer type for the precision is chosen: NUMBER(9,0) gives int and NUMBER(20,0)
			// gives decimal. An unparseable scale defaults to 1, which means decimal. internaltype
			// is the type name, except FIXED for NUMBER, TEXT for VARCHAR and REAL for FLOAT.
			string typeName = parts[0];
			string internalType = typeName;
			bool flag = !Utilities.EqualsIgnoreCase(typeName, "NUMBER");
			if (!flag)
			{
				flag = parts[1] != null && parts[2] != null;
				if (!flag)
				{
					throw new DetailedException("CoreException", "Invalid numeric type.");
				}
				string dataType = null;
				int precision = Utilities.ParseIntOrDefault(parts[1], 0);
				int scale = Utilities.ParseIntOrDefault(parts[2], 1);
				flag = !(scale == 0);
				if (!flag)
				{
					if (precision <= 3)
					{
						dataType = "tinyint";
					}
					else if (precision <= 5)
					{
						dataType = "smallint";
					}
					else if (precision <= 10)
					{
						dataType = "int";
					}
					else if (precision <= 19)
					{
						dataType = "bigint";
					}
					else
					{
						dataType = "decimal";
					}
				}
				else
				{
					dataType = "decimal";
				}
				internalType = "FIXED";
				row.SetAt(schemaColumns.GetItem("ColumnSize"), parts[1]);
				row.SetAt(schemaColumns.GetItem("NumericScale"), parts[2]);
				row.SetAt(schemaColumns.GetItem("DataTypeName"), dataType);
			}
			else
			{
				flag = !Utilities.EqualsIgnoreCase(typeName, "DATE") && !Utilities.EqualsIgnoreCase(typeName, "BOOLEAN") && !Utilities.EqualsIgnoreCase(typeName, "TIME");
				if (!flag)
				{
					row.SetAt(schemaColumns.GetItem("DataTypeName"), typeName);
				}
				else
				{
					// VARCHAR(1) is reported as char and other lengths as string. Without a
					// length, the size defaults to 16777216.
					flag = !Utilities.EqualsIgnoreCase(typeName, "VARCHAR");
					if (!flag)
					{
						internalType = "TEXT";
						flag = parts[1] == null;
						if (!flag)
						{
							int length = Utilities.ParseIntOrDefault(parts[1], 0);
							flag = !(length == 1);
							if (!flag)
							{
								row.SetAt(schemaColumns.GetItem("DataTypeName"), "char");
							}
							else
							{
								row.SetAt(schemaColumns.GetItem("DataTypeName"), "string");
							}
							row.SetAt(schemaColumns.GetItem("ColumnSize"), parts[1]);
						}
						else
						{
							row.SetAt(schemaColumns.GetItem("DataTypeName"), "string");
							row.SetAt(schemaColumns.GetItem("ColumnSize"), string.Concat(16777216));
						}
					}
					else
					{
						// Both types report size 8. FLOAT also sets internaltype to REAL, while
						// DOUBLE keeps its own name.
						flag = !Utilities.EqualsIgnoreCase(typeName, "DOUBLE") && !Utilities.EqualsIgnoreCase(typeName, "FLOAT");
						if (!flag)
						{
							flag = !Utilities.EqualsIgnoreCase(typeName, "FLOAT");
							if (!flag)
							{
								internalType = "REAL";
							}
							row.SetAt(schemaColumns.GetItem("DataTypeName"), typeName);
							row.SetAt(schemaColumns.GetItem("ColumnSize"), "8");
						}
						else
						{
							// This prefix test is case-sensitive, so upper-case TIMESTAMP variants
							// report TIMESTAMP, while lower-case names reach the string case
							// below.
							flag = !typeName.StartsWith("TIMESTAMP");
							if (!flag)
							{
								row.SetAt(schemaColumns.GetItem("DataTypeName"), "TIMESTAMP");
							}
							else
							{
								flag = !Utilities.EqualsIgnoreCase(typeName, "binary");
								if (!flag)
								{
									internalType = typeName;
									row.SetAt(schemaColumns.GetItem("DataTypeName"), "BINARY");
									flag = parts[1] == null;
									if (!flag)
									{
										row.SetAt(schemaColumns.GetItem("ColumnSize"), parts[1]);
									}
									else
									{
										row.SetAt(schemaColumns.GetItem("ColumnSize"), string.Concat(8388608));
									}
								}
								else
								{
									// Any other type is reported as string, keeping its given
									// length or defaulting to 16777216.
									row.SetAt(schemaColumns.GetItem("DataTypeName"), "string");
									flag = parts[1] == null;
									if (!flag)
									{
										row.SetAt(schemaColumns.GetItem("ColumnSize"), parts[1]);
									}
									else
									{
										row.SetAt(schemaColumns.GetItem("ColumnSize"), string.Concat(16777216));
									}
								}
							}
						}
					}
				}
			}
			row.SetAt(schemaColumns.GetItem("internaltype"), internalType);
		}

		private string[] ParseTypeParts(string typeName)
		{
			// Slot 0 holds the base name, and slots 1 and 2 hold the first and second values
			// inside the parentheses. Without parentheses, the whole text goes to slot 0. More
			// than two values leave slots 1 and 2 null, which ApplyDataType rejects for NUMBER.
			string[] parts = new string[3];
			int open = typeName.IndexOf("(");
			int close = typeName.IndexOf(")");
			if (open >= 0 && close >= 0)
			{
				parts[0] = StringSlicer.g(typeName, 0, open);
				string inner = StringSlicer.g(typeName, open + 1, close);
				string[] values = Utilities.SplitStringOptions(inner, true, ",");
				bool flag = values.Length > 2;
				if (!flag)
				{
					int index = 0;
					while (index < values.Length)
					{
						parts[index + 1] = values[index];
						index++;
					}
					return parts;
				}
				return parts;
			}
			parts[0] = typeName;
			return parts;
		}

		private void AddRow(ObjectList values)
		{
			// Column metadata rows are reshaped into the schemaColumns layout. Other rows go out
			// unchanged with the response's own column positions.
			if (objectType == 5)
			{
				ObjectList columnRow = BuildColumnRow(values);
				ResultRow item = connectionConfig.GetInputItem();
				item.uu(true);
				item.uP(schemaColumns);
				item.uG(columnRow);
				connectionConfig.CountRows();
			}
			else
			{
				ResultRow item = connectionConfig.GetInputItem();
				item.uu(true);
				item.uP(columnIndexes);
				item.uG(values);
				connectionConfig.CountRows();
			}
		}

		private string MapColumnName(string name)
		{
			// Case-insensitive renames that give result columns schema-style names for each object
			// type. Unmatched names, and every name for types 5, 6 and 7, pass through unchanged;
			// BuildColumnRow relies on this when it looks up name, type and the other columns.
			bool flag;
			if (objectType == 1)
			{
				flag = !Utilities.EqualsIgnoreCase(name, "name");
				if (!flag)
				{
					return "BaseCatalogName";
				}
			}
			else if (objectType == 2)
			{
				flag = !Utilities.EqualsIgnoreCase(name, "name");
				if (!flag)
				{
					return "BaseSchemaName";
				}
				flag = !Utilities.EqualsIgnoreCase(name, "database_name");
				if (!flag)
				{
					return "BaseCatalogName";
				}
			}
			else if (objectType == 4 || objectType == 3)
			{
				flag = !Utilities.EqualsIgnoreCase(name, "name");
				if (!flag)
				{
					return "TableName";
				}
				flag = !Utilities.EqualsIgnoreCase(name, "comment");
				if (!flag)
				{
					return "Description";
				}
				flag = !Utilities.EqualsIgnoreCase(name, "database_name");
				if (!flag)
				{
					return "BaseCatalogName";
				}
				flag = !Utilities.EqualsIgnoreCase(name, "schema_name");
				if (!flag)
				{
					return "BaseSchemaName";
				}
			}
			return name;
		}

		public void AddColumn(TransferOptions column)
		{
			// Each column takes the next position, so positions follow arrival order and match the
			// order of values in each row.
			int index = columnIndexes.GetCount2();
			columnIndexes.SetItem(MapColumnName(column.Url), index);
			columnsByIndex.SetItem(index, column);
		}

		public void AddRowIfAny(ObjectList values)
		{
			// Empty rows are dropped here, while AddRowDirect forwards rows without this check.
			bool flag = values.GetCount() <= 0;
			if (!flag)
			{
				AddRow(values);
			}
		}

		public void AddChunk(ChunkInfo chunk)
		{
			chunks.AddChunk(chunk);
		}

		public void SetHeaders(TypedHashtable<string, string> values)
		{
			headers = values;
		}

		public void OnQueryId(string queryId)
		{
		}

		public void AddRowDirect(ObjectList values)
		{
			AddRow(values);
		}
	}
}
