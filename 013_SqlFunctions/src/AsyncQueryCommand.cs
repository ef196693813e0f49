/*
 * Runs a query through a REST endpoint that may answer asynchronously, and turns the streamed JSON
 * into schema rows and data rows on the connection's input. Build posts the request, and a
 * ResultStreamReader parses each response. The reader calls back into AddColumn, AddRowIfAny,
 * AddChunk, SetHeaders and SetAsyncQueryId, which fill the shared column list, converter tables,
 * chunk collection and query context. When a response carries a result URL, ExecuteAsyncQuery
 * polls it until no further URL comes back or the configured timeout passes. Any chunks left at
 * the end are published to the connection's state store, together with the column map and the
 * converters.
 */
using System;
using System.Data;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class AsyncQueryCommand : RestRequestHandler, IQueryBuilder, IRowVisitor, IResultSink
	{
		/// <summary>
		/// Maps each lower-cased column name to its position. It is built once from columns on the
		/// first data row and is then shared by every later row and by BuildConverterMap.
		/// </summary>
		private PropertyMap columnMap = null;

		/// <summary>
		/// Layout of schema rows, created when the first column arrives.
		/// </summary>
		private PropertyMap schemaMap = null;

		/// <summary>
		/// Columns in arrival order; their positions define columnMap.
		/// </summary>
		private TypedList<TransferOptions> columns = new TypedList<TransferOptions>();

		/// <summary>
		/// Converter for each row position of a temporal column. It is derived from
		/// convertersByName on first use and then cached, so converters registered afterwards are
		/// not picked up.
		/// </summary>
		private TypedHashtable<int, ColumnEntry> convertersByIndex = null;

		/// <summary>
		/// Temporal converters keyed by lower-cased column name, filled by BuildSchemaRow; this
		/// stays null when no column is temporal.
		/// </summary>
		private TypedHashtable<string, ColumnEntry> convertersByName = null;

		/// <summary>
		/// Result URL from the latest response. It is cleared before each poll, so only a fresh URL
		/// keeps the polling loop going.
		/// </summary>
		private string queryId;

		private ChunkCollection chunks = new ChunkCollection();

		private QueryContext queryContext = new QueryContext();

		public string GetName()
		{
			string name = null;
			return name;
		}

		/// <summary>
		/// Initialize must run first because ExecuteAsyncQuery reads the session properties it
		/// prepares. An error recorded in lastError during the run is rethrown once execution
		/// returns.
		/// </summary>
		public void Build(ISchemaEditor editor)
		{
			Initialize(editor);
			ExecuteAsyncQuery();
			bool flag = lastError == null;
			if (!flag)
			{
				throw lastError;
			}
		}

		/// <summary>
		/// The column map is built lazily on the first row from the columns seen so far, so every
		/// column must be added before rows start arriving.
		/// </summary>
		public void Visit(ResultRow row)
		{
			bool flag = columnMap == null;
			if (!flag)
			{
				ResultRow item = connectionConfig.GetInputItem();
				item.uu(true);
				item.uP(columnMap);
				item.uG(row.uM());
				connectionConfig.CountRows();
				return;
			}
			columnMap = CreateColumnMap();
			ResultRow newItem = connectionConfig.GetInputItem();
			newItem.uu(true);
			newItem.uP(columnMap);
			newItem.uG(row.uM());
			connectionConfig.CountRows();
		}

		/// <summary>
		/// Temporal values are converted in place before the row is handed on. columnMap has to
		/// exist first, because the converter table is keyed by its positions.
		/// </summary>
		private void AddDataRow(ObjectList values)
		{
			bool flag = columnMap == null;
			if (!flag)
			{
				ConvertTemporalValues(values);
				ResultRow item = connectionConfig.GetInputItem();
				item.uu(true);
				item.uP(columnMap);
				item.uG(values);
				connectionConfig.CountRows();
				return;
			}
			columnMap = CreateColumnMap();
			ConvertTemporalValues(values);
			ResultRow newItem = connectionConfig.GetInputItem();
			newItem.uu(true);
			newItem.uP(columnMap);
			newItem.uG(values);
			connectionConfig.CountRows();
		}

		private void AddSchemaRow(TransferOptions column)
		{
			ResultRow item = connectionConfig.GetInputItem();
			item.uu(true);
			item.uP(schemaMap);
			item.uG(BuildSchemaRow(column));
			connectionConfig.CountRows();
		}

		private void ExecuteAsyncQuery()
		{
			// The base URL gets a trailing slash if it lacks one; the request path and a fresh
			// request id are then appended to it.
			TextBuilder builder = new TextBuilder();
			string url = sessionProperties.uT("url");
			bool flag = url[url.Length - 1] == '/';
			if (!flag)
			{
				url += "/";
			}
			string requestId = Guid.NewGuid().ToString();
			builder.uS(url).uS("queries/v1/query-request").uS("?");
			builder.uS("requestId=").uS(requestId);
			ResultStreamReader reader = new ResultStreamReader(connectionConfig, this);
			// Poll interval in milliseconds, 3000 when the property is unset or unparseable.
			int interval = Utilities.ParseIntOrDefault(sessionProperties.uT("asyncqueryinterval"), 3000);
			try
			{
				long deadline = 0L;
				long start = SystemUtil.GetUnixTimeMilliseconds();
				// The timeout is given in seconds. Zero or a negative value leaves deadline at 0,
				// which means no limit. Example: a setting of 60 gives a deadline 60000 ms after
				// start.
				int timeout = Utilities.ParseIntOrDefault(sessionProperties.uT("asyncquerytimeout"), 0) * 1000;
				flag = timeout <= 0;
				if (!flag)
				{
					deadline = start + timeout;
				}
				CountedList body = BuildQueryBody(sessionProperties);
				string json = RestRequestHandler.SerializeToJson(body);
				PostToSink(builder.ToString(), json, sessionProperties.uT("_sessiontoken"), reader);
				// Finish hands any result URL to SetAsyncQueryId, so a non-empty queryId here
				// means the server answered asynchronously.
				reader.Finish();
				flag = Utilities.IsNullOrEmpty(queryId);
				if (!flag)
				{
					bool expired = false;
					bool pending;
					do
					{
						pending = false;
						// Each pass waits first, then renews the session if the token expired,
						// then checks the deadline, and only then fetches the result URL. When a
						// deadline is set, the final wait can therefore run up to one interval
						// past it.
						Thread.Sleep(interval);
						flag = !IsTokenExpired();
						if (!flag)
						{
							ResultRow[] login = ((OperationCall)connectionConfig).Query((IQueryBuilder)new LoginRequest(), sessionProperties);
							// On a successful login, the new tokens and validity times replace
							// those in the session so the next request uses them. A failed or
							// empty login leaves them unchanged.
							flag = login.Length <= 0 || !Utilities.ParseBoolStrict(login[0].uT("success"), false);
							if (!flag)
							{
								ConnectionBase connection = (ConnectionBase)connectionConfig.GetContextObject("connection");
								long loginTime = SystemUtil.GetUnixTimeMilliseconds();
								RestRequestHandler.SaveSession(sessionProperties.uT("user"), connection, login[0], loginTime);
								sessionProperties.Tn("_sessionlogintime", string.Concat(loginTime));
								sessionProperties.Tn("_sessiontoken", login[0].uT("data.sessionToken"));
								sessionProperties.Tn("_validityinseconds", login[0].uT("data.validityInSecondsST"));
								sessionProperties.Tn("_mastertoken", login[0].uT("data.masterToken"));
								sessionProperties.Tn("_mastervalidityinseconds", login[0].uT("data.validityInSecondsMT"));
								connection.GetLogger().Log(3, Utilities.FormatWithArgs("[Connection: {0}]", new string[] { connection.GetConnectionId() }), Utilities.FormatWithArgs(" AsyncQuery re-new token success. Validate session time '{0}' seconds.", new string[] { login[0].uT("data.validityInSecondsST") }));
							}
						}
						flag = deadline <= 0L || !(SystemUtil.GetUnixTimeMilliseconds() > deadline);
						if (!flag)
						{
							expired = true;
							break;
						}
						// The trailing slash is dropped from the base URL because queryId is
						// appended to it directly.
						TextBuilder resultUrl = new TextBuilder();
						resultUrl.uS(sessionProperties.uT("url"));
						flag = !(resultUrl.B(resultUrl.B() - 1) == '/');
						if (!flag)
						{
							resultUrl.t(resultUrl.B() - 1, resultUrl.B());
						}
						// A new reader is created for each poll so that parse state from the
						// previous response is not reused.
						reader = new ResultStreamReader(connectionConfig, this);
						resultUrl.uS(queryId).uS("?").uS("requestId=")
							.uS(Guid.NewGuid().ToString());
						// Cleared before the request so that only a result URL in this response
						// sets pending and repeats the loop.
						queryId = null;
						GetToSink(resultUrl.ToString(), sessionProperties.uT("_sessiontoken"), reader);
						reader.Finish();
						flag = Utilities.IsNullOrEmpty(queryId);
						if (!flag)
						{
							pending = true;
						}
						flag = pending;
					}
					while (flag);
					if (expired)
					{
						// The server request is cancelled by its original request id before the
						// timeout error is raised.
						AbortRequest(requestId, sessionProperties.uT("sqltext"));
						throw new DetailedException("CoreException", Utilities.FormatWithArgs("The asynchronous query '{0}' has expired. You can increase the timeout by setting the AsyncQueryTimeout connection property to a higher value.", new string[] { sessionProperties.uT("sqltext") }));
					}
				}
				// Chunk state is published only when chunks exist. The column map is built here if
				// no inline row created it, and the converter table is rebuilt from the current
				// names.
				flag = chunks.IsEmpty();
				if (!flag)
				{
					flag = columnMap == null;
					if (flag)
					{
						columnMap = CreateColumnMap();
					}
					queryContext.SetSession(columnMap);
					queryContext.SetCaches(BuildConverterMap(), convertersByName);
					ConnectionRegistry registry = (ConnectionRegistry)connectionConfig.GetContextObject("statestore");
					// An entry already present in the state store is left untouched; only a
					// missing one is set.
					flag = registry.GetSession("trunkinfo") == null;
					if (flag)
					{
						registry.SetSession("trunkinfo", queryContext);
					}
					flag = registry.GetSession("chunknodes") == null;
					if (flag)
					{
						registry.SetSession("chunknodes", chunks);
					}
				}
			}
			catch (FilterRule rule)
			{
				// FilterRule exceptions pass straight through, so the general handler below does
				// not wrap them.
				throw rule;
			}
			catch (Exception ex)
			{
				// A DetailedException is rethrown as it is; any other exception becomes a
				// CoreException carrying its message.
				flag = !(ex is DetailedException);
				if (!flag)
				{
					throw (DetailedException)ex;
				}
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ex));
			}
		}

		private PropertyMap CreateSchemaMap()
		{
			// Each name is keyed to the map's current count as it is added, so positions follow
			// insertion order. That order must match the order in which BuildSchemaRow adds its
			// values.
			PropertyMap map = new PropertyMap();
			map.ReplaceValue("BaseCatalogName".ToLower(), map.GetCount());
			map.ReplaceValue("BaseSchemaName".ToLower(), map.GetCount());
			map.ReplaceValue("TableName".ToLower(), map.GetCount());
			map.ReplaceValue("ColumnName".ToLower(), map.GetCount());
			map.ReplaceValue("DataTypeName".ToLower(), map.GetCount());
			map.ReplaceValue("NumericScale".ToLower(), map.GetCount());
			map.ReplaceValue("ColumnSize".ToLower(), map.GetCount());
			map.ReplaceValue("@isschema".ToLower(), map.GetCount());
			map.ReplaceValue("IsKey".ToLower(), map.GetCount());
			map.ReplaceValue("internaltype".ToLower(), map.GetCount());
			PropertyMap result = map;
			return result;
		}

		private PropertyMap CreateColumnMap()
		{
			// Positions follow the order of columns and are keyed by the lower-cased column name.
			PropertyMap map = new PropertyMap();
			int index = 0;
			while (index < columns.GetCount())
			{
				TransferOptions column = columns.GetElement(index);
				string name = column.Url;
				map.ReplaceValue(name.ToLower(), map.GetCount());
				index++;
			}
			PropertyMap result;
			result = map;
			return result;
		}

		private ObjectList BuildSchemaRow(TransferOptions column)
		{
			// Besides returning the row, this registers a converter for a temporal column under
			// its lower-cased name. Later conversion resolves that name to a position through
			// columnMap.
			string[] typeInfo = GetTypeInfo(column);
			ObjectList row = new ObjectList();
			row.Add(column.Query);
			row.Add(column.Format);
			row.Add(column.Separator);
			row.Add(column.Url);
			row.Add(typeInfo[0]);
			row.Add(typeInfo[1]);
			row.Add(typeInfo[2]);
			row.Add("True");
			row.Add(null);
			row.Add(column.Path);
			bool flag = !IsTemporalType(column.Path);
			if (!flag)
			{
				flag = convertersByName == null;
				if (flag)
				{
					convertersByName = new TypedHashtable<string, ColumnEntry>();
				}
				ColumnEntry entry = new ColumnEntry(column.Path, typeInfo[0], typeInfo[1]);
				entry.Schema = TemporalValueConverter.Create(column.Path);
				convertersByName.SetItem(column.Url.ToLower(), entry);
			}
			return row;
		}

		private string[] GetTypeInfo(TransferOptions column)
		{
			// The entries are the type name, then the values placed in the NumericScale and
			// ColumnSize slots; entries not set stay null. For "fixed" with a ChunkSize of 0, the
			// narrowest integer type whose bound is at least Timeout is chosen. Example: Timeout 7
			// fails the tests against 3 and 5 and passes the one against 10, giving int, 0, 10. A
			// Timeout above 19 falls back to decimal, 0, 38.
			string[] info = new string[3];
			bool flag = !Utilities.EqualsIgnoreCase(column.Path, "fixed");
			if (!flag)
			{
				flag = column.ChunkSize == 0;
				if (!flag)
				{
					info[0] = "decimal";
					info[1] = string.Concat(column.ChunkSize);
					info[2] = string.Concat(column.Timeout);
				}
				else
				{
					flag = column.Timeout > 3;
					if (!flag)
					{
						info[0] = "tinyint";
						info[1] = "0";
						info[2] = "3";
					}
					else
					{
						flag = column.Timeout > 5;
						if (!flag)
						{
							info[0] = "smallint";
							info[1] = "0";
							info[2] = "5";
						}
						else
						{
							flag = column.Timeout > 10;
							if (!flag)
							{
								info[0] = "int";
								info[1] = "0";
								info[2] = "10";
							}
							else
							{
								flag = column.Timeout > 19;
								if (!flag)
								{
									info[0] = "bigint";
									info[1] = "0";
									info[2] = "19";
								}
								else
								{
									info[0] = "decimal";
									info[1] = "0";
									info[2] = "38";
								}
							}
						}
					}
				}
			}
			else
			{
				flag = !Utilities.EqualsIgnoreCase(column.Path, "real");
				if (!flag)
				{
					info[0] = "real";
					info[2] = "8";
				}
				else
				{
					flag = !Utilities.EqualsIgnoreCase(column.Path, "boolean") && !Utilities.EqualsIgnoreCase(column.Path, "date") && !Utilities.EqualsIgnoreCase(column.Path, "time");
					if (!flag)
					{
						info[0] = column.Path;
					}
					else
					{
						flag = !Utilities.EqualsIgnoreCase(column.Path, "text");
						if (!flag)
						{
							info[0] = "string";
							info[2] = string.Concat(column.ChunkIndex);
						}
						else
						{
							// Matched case-insensitively as a prefix, so every timestamp variant
							// maps to timestamp; all remaining names become string.
							flag = !column.Path.ToLower().StartsWith("timestamp");
							if (!flag)
							{
								info[0] = "timestamp";
							}
							else
							{
								info[0] = "string";
							}
						}
					}
				}
			}
			return info;
		}

		private void ConvertTemporalValues(ObjectList values)
		{
			// Returns unchanged when no temporal converters exist. Positions beyond the row's
			// length are skipped, and each value is cast to string before conversion.
			if (convertersByIndex == null)
			{
				if (convertersByName == null)
				{
					return;
				}
				convertersByIndex = BuildConverterMap();
			}
			IObjectHolder keys = convertersByIndex.GetKeyList();
			while (keys.IsDirty())
			{
				int index = (int)keys.GetObject();
				ColumnEntry entry = convertersByIndex.GetItem(index);
				if (index < values.GetCount())
				{
					values.SetAt(index, entry.Schema.Convert((string)values.GetItem(index), entry));
				}
			}
		}

		private TypedHashtable<int, ColumnEntry> BuildConverterMap()
		{
			// Returns null when there are no converters. Names without a converter, or absent from
			// columnMap, are skipped. columnMap must be non-null before this is called.
			TypedHashtable<int, ColumnEntry> map = null;
			bool flag = convertersByName != null && convertersByName.GetCount2() > 0;
			if (flag)
			{
				map = new TypedHashtable<int, ColumnEntry>();
				IObjectHolder keys = convertersByName.GetKeyList();
				while (keys.IsDirty())
				{
					string name = (string)keys.GetObject();
					ColumnEntry entry = convertersByName.GetItem(name);
					flag = entry.Schema == null || !columnMap.ContainsKey(name);
					if (!flag)
					{
						int index = (int)columnMap.GetValue(name);
						map.SetItem(index, entry);
					}
				}
			}
			return map;
		}

		public void AddColumn(TransferOptions column)
		{
			// The schema layout is created on the first call, and the schema row is emitted before
			// the column joins columns.
			if (schemaMap == null)
			{
				schemaMap = CreateSchemaMap();
			}
			AddSchemaRow(column);
			columns.Add(column);
		}

		public void AddRowIfAny(ObjectList values)
		{
			AddDataRow(values);
		}

		public void AddChunk(ChunkInfo chunk)
		{
			chunks.AddChunk(chunk);
		}

		public void SetHeaders(TypedHashtable<string, string> headers)
		{
			// Each header becomes an option on the shared query context, which ExecuteAsyncQuery
			// later stores in the state store.
			IObjectHolder keys = headers.GetKeyList();
			while (keys.IsDirty())
			{
				string key = (string)keys.GetObject();
				queryContext.SetOption(key, headers.GetItem(key));
			}
		}

		public void SetAsyncQueryId(string id)
		{
			queryId = id;
		}
	}
}
