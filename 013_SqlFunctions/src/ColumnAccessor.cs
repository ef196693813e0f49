/*
 * Turns raw text cell values into typed or formatted values per column, and decides how a select
 * query is prepared, rewritten and executed. Each ColumnAccessor holds a parsing converter and a
 * formatting converter taken from the connection, with ValueConverter.Default used when there is
 * no connection. DateTimeAccessor and TimeAccessor adjust those converters by column data type.
 * QueryResultBase resolves cacheMode in PrepareStatement. CreateResultSet then picks among an
 * empty metadata-only result, a columnless resolution, a cache-backed path that replicates tables
 * and renames columns, or ExecuteQueryCore. SelectQueryResult supplies ExecuteQueryCore and
 * RewriteQuery, which can expand asterisks, fold constant criteria and reapply date formatting.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class ColumnAccessor
	{
		/// <summary>
		/// Parser side: converts raw text into a value of a given data type through ConvertValue;
		/// assigned from the third argument of Initialize.
		/// </summary>
		protected internal ValueConverter dataReader;

		/// <summary>
		/// Formatter side: turns parsed values back into text when requested type 16 is asked for;
		/// assigned from the second argument of Initialize.
		/// </summary>
		protected internal ValueConverter valueConverter;

		protected internal EvdeFen.Sql.ColumnInfo columnInfo;

		/// <summary>
		/// Converts one raw cell text for this column. In each subclass shown, requestedType 16
		/// selects a text-output path and any other value a parse into a typed value.
		/// </summary>
		public abstract object ReadValue(string value, int requestedType, int mode);

		/// <summary>
		/// Must run before ReadValue, since all three fields it sets are read there; the formatter
		/// and parser arguments come in the reverse order of the field declarations.
		/// </summary>
		protected internal void Initialize(EvdeFen.Sql.ColumnInfo info, ValueConverter formatter, ValueConverter parser)
		{
			columnInfo = info;
			valueConverter = formatter;
			dataReader = parser;

		}

		/// <summary>
		/// Returns the connection's GetCache converter, or ValueConverter.Default when connection
		/// is null; both Create methods use it as the parser.
		/// </summary>
		protected internal static ValueConverter CreateBaseConverter(IConnectionExt connection)
		{
			ValueConverter converter;
			bool flag = connection == null;
			if (!flag)
			{
				converter = connection.GetCache();
			}
			else
			{
				converter = ValueConverter.Default;
			}

			return converter;
		}

		/// <summary>
		/// Same null fallback as CreateBaseConverter but reading GetCache2; both Create methods use
		/// it as the formatter.
		/// </summary>
		protected internal static ValueConverter CreateFallbackConverter(IConnectionExt connection)
		{
			ValueConverter converter;
			bool flag = connection == null;
			if (!flag)
			{
				converter = connection.GetCache2();
			}
			else
			{
				converter = ValueConverter.Default;
			}

			return converter;
		}

		protected ColumnAccessor()
		{
			
		}
	}

	internal class DateTimeAccessor : ColumnAccessor
	{
		/// <summary>
		/// Returned by ReadValue for null or empty text when a type other than 16 is requested;
		/// Create sets it to MinimumValue or null.
		/// </summary>
		private FlexibleDateTime defaultValue;

		/// <summary>
		/// Builds the accessor for column data types 6, 5 and 17; type 17 produces a TimeAccessor
		/// so its ReadValue override applies. Each per-type setting is applied to a clone rather
		/// than to the converter returned by the connection.
		/// </summary>
		public static DateTimeAccessor Create(IConnectionExt connection, EvdeFen.Sql.ColumnInfo info)
		{
			ValueConverter formatter = ColumnAccessor.CreateFallbackConverter(connection);
			ValueConverter parser = ColumnAccessor.CreateBaseConverter(connection);
			bool useMinimum = connection != null && connection.GetFlag("MinimumDateTime", false);
			DateTimeAccessor accessor = null;
			DateTimeAccessor result;
			int dataType = info.GetDataType();
			bool flag;
			switch (dataType)
			{
				case 6:
					accessor = new DateTimeAccessor();
					// When extra info "useIndependentTime" parses as true, the cloned parser stops
					// reporting GMT time; any other or missing value keeps the connection's parser
					// as is.
					flag = !Utilities.ParseBoolStrict(info.GetExtraInfo("useIndependentTime"), false);
					if (!flag)
					{
						parser = parser.Clone();
						parser.SetReportsGmtTime(false);
					}

					break;

				// Type 5 columns format both date-time and date values as "yyyy-MM-dd", so the
				// formatted text carries no time part.
				case 5:
					accessor = new DateTimeAccessor();
					formatter = formatter.Clone();
					formatter.SetDateTimeFormat("yyyy-MM-dd");
					formatter.SetDateFormat("yyyy-MM-dd");
					break;

				// Type 17 formats with milliseconds here; TimeAccessor.ReadValue drops them per
				// value when they are zero.
				case 17:
					accessor = new TimeAccessor();
					formatter = formatter.Clone();
					formatter.SetDateTimeFormat("HH:mm:ss.fff");
					formatter.SetTimeFormat("HH:mm:ss.fff");
					break;
			}

			accessor.Initialize(info, formatter, parser);
			// The "MinimumDateTime" connection flag forces MinimumValue for every column; without
			// it, nullable columns default to null and non-nullable ones to MinimumValue.
			flag = !useMinimum;
			if (!flag)
			{
				accessor.defaultValue = MinimumValue;
			}
			else
			{
				flag = info == null;
				if (!flag)
				{
					accessor.defaultValue = info.GetIsNullable() ? null : MinimumValue;
				}
			}

			result = accessor;
			return result;
		}

		/// <summary>
		/// For requested type 16, the text is parsed as the column's own data type and then
		/// formatted through the type-specific formatter, so a type 5 column yields only
		/// "yyyy-MM-dd" text. For other types, empty text returns defaultValue without parsing, and
		/// non-empty text is parsed with the column's data type rather than requestedType.
		/// </summary>
		public override object ReadValue(string value, int requestedType, int mode)
		{
			int dataType = columnInfo.GetDataType();
			object parsed, result;
			bool flag = !(requestedType == 16);
			if (!flag)
			{
				parsed = dataReader.ConvertValue(value, dataType, mode);
				result = valueConverter.FormatValue(parsed);
			}
			else
			{
				flag = !Utilities.IsNullOrEmpty(value);
				if (!flag)
				{
					result = defaultValue;
				}
				else
				{
					result = dataReader.ConvertValue(value, dataType, mode);
				}
			}

			return result;
		}

		public DateTimeAccessor()
		{
		}

		/// <summary>
		/// A single shared instance, handed to every accessor whose default is the minimum.
		/// </summary>
		private static FlexibleDateTime MinimumValue =
			new FlexibleDateTime(1, 1, 1, 0, 0, 0, 0);
	}

	internal sealed class TimeAccessor : DateTimeAccessor
	{
		/// <summary>
		/// For requested type 16, the parsed time is formatted with milliseconds only when they are
		/// nonzero: 250 ms selects "HH:mm:ss.fff", 0 ms the shorter "HH:mm:ss". A null parse result
		/// also takes the short pattern. Other requested types defer to DateTimeAccessor, including
		/// its empty-text default.
		/// </summary>
		public override object ReadValue(string value, int requestedType, int mode)
		{
			FlexibleDateTime time;
			string pattern;
			object result;
			bool flag = !(requestedType == 16);
			if (!flag)
			{
				time = (FlexibleDateTime) dataReader.ConvertValue(value, columnInfo.GetDataType(), mode);
				flag = time == null || !(time.Millisecond() > 0);
				if (!flag)
				{
					pattern = "HH:mm:ss.fff";
				}
				else
				{
					pattern = "HH:mm:ss";
				}

				result = valueConverter.FormatWithPattern(time, pattern);
			}
			else
			{
				result = base.ReadValue(value, requestedType, mode);
			}

			return result;
		}

		public TimeAccessor()
		{
		}
	}

	internal sealed class DefaultAccessor : ColumnAccessor
	{
		/// <summary>
		/// Pairs the connection's formatter and parser with the column unchanged, with no per-type
		/// adjustment.
		/// </summary>
		public static DefaultAccessor Create(IConnectionExt connection,
			EvdeFen.Sql.ColumnInfo info)
		{
			ValueConverter formatter = ColumnAccessor.CreateFallbackConverter(connection);
			ValueConverter parser = ColumnAccessor.CreateBaseConverter(connection);
			DefaultAccessor accessor = new DefaultAccessor();
			accessor.Initialize(info, formatter, parser);
			DefaultAccessor result = accessor;
			return result;
		}

		/// <summary>
		/// For requested type 16, column types 1 and 16 return the raw text untouched, while other
		/// column types are parsed as their own type and reformatted. For any other requested type,
		/// the text is parsed straight into requestedType, unlike DateTimeAccessor, which parses as
		/// the column type.
		/// </summary>
		public override object ReadValue(string value, int requestedType, int mode)
		{
			int dataType;
			object parsed, result;
			bool flag = !(requestedType == 16);
			if (!flag)
			{
				dataType = columnInfo.GetDataType();
				flag = !(dataType == 1);
				if (!flag)
				{
					result = value;
				}
				else
				{
					flag = !(dataType == 16);
					if (!flag)
					{
						result = value;
					}
					else
					{
						parsed = dataReader.ConvertValue(value, dataType, mode);
						result = valueConverter.FormatValue(parsed);
					}
				}
			}
			else
			{
				result = dataReader.ConvertValue(value, requestedType, mode);
			}

			return result;
		}

		public DefaultAccessor()
		{
		}
	}

	internal abstract class QueryResultBase : DataStatementBase
	{
		/// <summary>
		/// Runs the query against the provider; CreateResultSet falls back to it when no other
		/// branch applies.
		/// </summary>
		protected internal abstract IResultSet ExecuteQueryCore();

		/// <summary>
		/// A nonzero mode set here survives PrepareStatement, which picks a mode only while
		/// cacheMode is 0.
		/// </summary>
		public void SetCacheMode(int mode)
		{
			cacheMode = mode;
		}

		protected internal override void OnBeforeValidate()
		{
			// Connection checks apply only when bit value 2 of GetFetchSize() is set: a null
			// connection raises error 240 and a disconnected one error 201, checked in that order.
			bool flag = (GetFetchSize() & 2) <= 0;
			if (!flag)
			{
				flag = !(connection == null);
				if (!flag)
				{
					throw ErrorMessages3.CreateException(240);
				}

				flag = connection.IsConnected();
				if (!flag)
				{
					throw ErrorMessages3.CreateException(201);
				}
			}
		}

		/// <summary>
		/// Resolves cacheMode while it is still 0: 2 when the connection flag "autocache" is on and
		/// the query has no GetDeleted part, otherwise 1. Provider-side base preparation is skipped
		/// while the connection is offline.
		/// </summary>
		protected internal override void PrepareStatement()
		{
			bool flag = !(cacheMode == 0);
			if (!flag)
			{
				flag = this.query.GetGetDeleted() != null ||
				    !connection.GetFlag("autocache", false);
				if (!flag)
				{
					cacheMode = 2;
				}
				else
				{
					cacheMode = 1;
				}
			}

			flag = this.query.GetSelect() == null ||
			    this.query.GetSelect().GetColumns() == null;
			if (!flag)
			{
				ColumnRewriter.N(this.query.GetSelect()
					.GetColumns());
			}

			flag = connection.IsOffline();
			if (!flag)
			{
				base.PrepareStatement();
			}
		}

		/// <summary>
		/// fetches the results from the provider.
		/// </summary>
		protected internal override IResultSet
			CreateResultSet()
		{
			// Branches in order. When HasBitTwo(behavior) holds and SupportSchemaOnlyQuery is off,
			// or when isDirty is set, the result is an empty PagedResultSet carrying only column
			// metadata bound by PreEvaluate. An online select with an empty table name and
			// SupportNoTableQuery off is resolved without a table. cacheMode 2 without the bit
			// takes the cache path, and everything else goes to ExecuteQueryCore.
			bool hasFlag = CacheModeFlags.HasBitTwo(behavior);

			SqlParser parser;
			SqlCollection<SqlTable> tables;
			JsonStatement jsonStatement;
			SqlParser original;
			CacheSettings settings;
			int tableCount;
			TypedHashtable<string, string> aliases;
			oN aliasModifier;
			SqlTable table;
			ColumnInfoCollection columns;
			int columnCount;
			ColumnInfo column;
			string alias, key;
			SchemaQualifier qualifier;
			IResultSet cached;
			SqlParser
				formulaParser;
			IResultSet result;
			bool flag =
				!hasFlag || ProviderConfiguration.ConfigReader.GetConfigAsBoolean(
					DbOptions.SupportSchemaOnlyQuery, false);
			if (!flag)
			{
				parser = PreEvaluate();
				result = new PagedResultSet(new ItemList<ResultRow>(),
					parser.GetStatement(), (IConnectionExt) connection, this);
			}
			else
			{
				flag = !this.isDirty;
				if (!flag)
				{
					parser = PreEvaluate();
					result = new PagedResultSet(new ItemList<ResultRow>(),
						parser.GetStatement(), (IConnectionExt) connection, this);
				}
				else
				{
					flag = connection.IsOffline() || ProviderConfiguration.ConfigReader.GetConfigAsBoolean(
						DbOptions.SupportNoTableQuery, false) ||
					     this.query.GetSelect() == null ||
					     !this.query.GetSelect()
						     .GetTableName().Equals("");
					if (!flag)
					{
						result = new ConnectionDataAccess(connection, null).ResolveColumnlessQuery(this.query);
					}
					else
					{
						flag = hasFlag || !(cacheMode == 2);
						if (!flag)
						{
							tables =
								EvdeFen.Sql.SqlUtilities.GetSourceTables(
									this.query.GetStatement());
							// The source tables are replicated into the cache before the rewritten
							// query is run against it.
							ReplicateToCache(tables);
							jsonStatement = new JsonStatement();
							original = EvdeFen.Sql.SqlParser.Parse(
								this.query.GetOriginal());
							settings = CacheSettings.Create(
								connection.GetConnectionString(false), null,
								null);
							tableCount = tables.Size();
							// Keyed by the lower-cased "fullName[column]", so table "T" with
							// column "Id" gives "t[id]". The aliases chosen so far are passed into
							// NormalizeName for each later column.
							aliases = new TypedHashtable<string, string>();
							aliasModifier = new oN();
							for (int tableIndex = 0; tableIndex < tableCount; tableIndex++)
							{
								table = tables.Get(tableIndex);
								columns = DataHelper.ListColumnInfo(connection,
									table.GetCatalog(),
									table.GetSchema(), table.GetName());
								columnCount = columns.GetCount();
								for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
								{
									column =
										((ItemCollection<ColumnInfo>) columns).GetItem(
											columnIndex);
									// Alias length is capped by ColumnNameMaxSize; the last
									// argument is true when ColumnNameIncludeVowels is false.
									alias = ColumnNameNormalizer.NormalizeName(aliases, table,
										column.GetColumnName(),
										settings.ColumnNameMaxSize,
										false == settings.ColumnNameIncludeVowels);
									key = Utilities.ToLowerInvariant(
										table.GetFullName() +
										"[" +
										column.GetColumnName() +
										"]");
									aliases.SetItem(key, alias);
									aliasModifier.S(table.GetCatalog(),
										table.GetSchema(),
										table.GetName(),
										column.GetColumnName());
									aliasModifier.j(
										table.GetCatalog(),
										table.GetSchema(),
										table.GetName(),
										column.GetColumnName(),
										alias);
								}
							}

							// The parsed original query text is modified, not the bound statement,
							// and only after every table's columns are registered.
							aliasModifier.Modify(original);
							qualifier = new SchemaQualifier();
							qualifier.U(1);
							qualifier.Modify(original);
							// Runs the rewritten query through a JsonStatement bound to cache
							// access from the connection, using the caller's parameters. The rows
							// are then wrapped in a FormulaResultSet whose statement is bound with
							// the "FullFunction" defaults.
							jsonStatement.SetConnection(connection);
							jsonStatement.SetQuery(original);
							jsonStatement.SetCommandType(1);
							jsonStatement.RefreshTable();
							jsonStatement.SetAccess(connection.CreateCacheAccess(false));
							cached = jsonStatement.Execute(parameters);
							formulaParser = this.GetParserForQuery("FullFunction");
							result = new FormulaResultSet(cached,
								formulaParser.GetStatement(), connection);
						}
						else
						{
							result = this.ExecuteQueryCore();
						}
					}
				}
			}

			return result;
		}

		public override void NormalizeQuery(SqlParser parser)
		{
			base.NormalizeQuery(parser);
		}

		/// <summary>
		/// Builds a replicate statement for the given tables and executes it with a CacheReplicator
		/// on this connection; CacheTolerance comes from the "CacheTolerance" option, with 600 when
		/// it is absent.
		/// </summary>
		private void ReplicateToCache(SqlCollection<SqlTable> tables)
		{
			SqlBuilder builder =
				SqlBuilder.CreateBuilder();
			SqlReplicateStatement replicate =
				new SqlReplicateStatement(
					(Dialect) null);
			replicate.SetIncludedTables(tables);
			builder.SetStatement(replicate);
			CacheReplicator replicator = new CacheReplicator();
			replicator.SetConnection(connection);
			replicator.SetQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()));
			replicator.SetCommandType(1);
			replicator.RefreshTable();
			replicator.CacheTolerance = connection.GetIntOption("CacheTolerance", 600);
			// Cache provider and cache connection are filled from the driver configuration only
			// when Options exists and the value is empty, so explicit settings stay.
			bool flag = replicator.Options == null ||
			         !Utilities.IsNullOrEmpty(replicator.Options.CacheProvider);
			if (!flag)
			{
				replicator.Options.CacheProvider = connection.GetDriverConfig().e();
			}

			flag = replicator.Options == null || !Utilities.IsNullOrEmpty(replicator.Options.CacheConnection);
			if (!flag)
			{
				replicator.Options.CacheConnection = connection.GetDriverConfig().m();
			}

			replicator.Execute(new QueryParameterCollection());
		}

		/// <summary>
		/// Binds the query with no default function set.
		/// </summary>
		protected internal SqlParser PreEvaluate()
		{
			SqlParser parser = this.GetParserForQuery(null);
			return parser;
		}

		/// <summary>
		/// GetColumnMap runs first so columnMap is ready for the registry and binder. An asterisk
		/// select is expanded into a new parser, but binding happens only when the first column of
		/// the query's own statement lacks metadata. An empty column list or already-bound columns
		/// return the parser untouched, and without sourceTable an empty-named table is used.
		/// </summary>
		protected internal SqlParser GetParserForQuery(string defaultFunctions)
		{
			GetColumnMap();
			SqlParser parser = this.query;
			SqlCollection<SqlColumn>
				columns = this.query.GetStatement()
					.GetColumns();
			SqlTable table;
			FormulaRegistry registry;
			SqlQueryBinder binder;
			SqlParser result;
			bool flag = this.query.GetSelect() == null ||
			          !this.query.GetSelect()
				          .IsAsteriskQuery();
			if (!flag)
			{
				parser = SqlWildcardExpander.ExpandParserSimple(this.query, this);
			}

			flag = columns.Size() <= 0 ||
			     columns.Get(0).GetMetadata() != null;
			if (!flag)
			{
				table = sourceTable;
				flag = !(table == null);
				if (!flag)
				{
					table = new SqlTable("");
				}

				flag = table == null || table.GetName() == null;
				if (!flag)
				{
					registry = new FormulaRegistry(connection);
					registry.SetDefaultFunctions(defaultFunctions);
					registry.LoadFrom(this.query, columnMap);
					binder = new SqlQueryBinder(connection, registry, table.GetCatalog(),
						table.GetSchema(), table.GetName(),
						columnMap);
					parser.GetStatement().Accept(binder);
				}
			}

			result = parser;
			return result;
		}

		/// <summary>
		/// 0 means undecided; PrepareStatement sets 1 or 2, and 2 enables the cache path in
		/// CreateResultSet.
		/// </summary>
		protected internal int cacheMode = 0;

		protected QueryResultBase()
		{
		}
	}

	internal class SelectQueryResult : QueryResultBase
	{
		/// <summary>
		/// After base preparation, an online statement of any recognised kind gets its value types
		/// normalised and pseudo columns applied. Columns come from the first ScriptedConnection in
		/// the data-access chain, and the walk stops there; any exception, or a statement without a
		/// table, leaves them null.
		/// </summary>
		protected internal override void PrepareStatement()
		{
			base.PrepareStatement();
			EvdeFen.Sql.IDataAccess access;
			ColumnInfo[] columns;
			ScriptedConnection scripted;
			SqlTable table;
			bool flag = connection.IsOffline();
			if (!flag)
			{
				flag = this.query.GetSelect() == null &&
				    this.query.GetInsert() == null &&
				    this.query.GetUpdate() == null &&
				    this.query.GetDelete() == null &&
				    this.query.GetUpsert() == null &&
				    this.query.GetGetDeleted() == null;
				if (!flag)
				{
					new ValueTypeNormalizer(connection).Modify(this.query);
					access = connection.GetDataAccess();
					columns = null;
					while (access != null)
					{
						flag = !(access is ScriptedConnection);
						if (!flag)
						{
							try
							{
								scripted = new ScriptedConnection(connection,
									null);
								table = this.query
									.GetStatement()
									.GetTable();
								flag = table == null;
								if (!flag)
								{
									columns = scripted.GetColumns(
										table.GetCatalog(),
										table.GetSchema(),
										table.GetName());
								}
							}
							catch (Exception)
							{
							}

							break;
						}

						access = access.GetNext();
					}

					new PseudoColumnModifier(columns).Modify(this.query);
				}
			}
		}

		protected internal override IResultSet
			ProcessResults(EvdeFen.Sql.IResultSet results)
		{
			// Base processing runs first, then the processed result is registered with the
			// connection's ResultState together with sourceTable and the query.
			results = base.ProcessResults(results);
			ResultState state = connection.GetSettings();
			state.Attach(sourceTable, this.query, results);
			IResultSet result = results;
			return result;
		}

		protected internal override IResultSet
			ExecuteQueryCore()
		{
			// Reuses preparedQuery only when its original text matches the current query's;
			// otherwise a fresh SQLQuery is built from the current query and command type.
			int commandBehavior = GetBehavior();
			EvdeFen.Sql.IDataAccess access = connection.GetDataAccess();
			EvdeFen.Sql.SQLQuery sqlQuery;
			EvdeFen.Sql.IResultSet result;
			bool flag = preparedQuery == null ||
			         !(preparedQuery.GetQuery().GetOriginal() ==
			           this.query.GetOriginal());
			if (!flag)
			{
				result = access.ExecuteQuery(preparedQuery, parameters, commandBehavior);
			}
			else
			{
				sqlQuery = new EvdeFen.Sql.SQLQuery(this.query,
					GetCommandType(),
					(string) null, (string) null);
				result = access.ExecuteQuery(sqlQuery, parameters, commandBehavior);
			}

			return result;
		}

		/// <summary>
		/// Returns true when any step replaced the query or base.RewriteQuery reports a change.
		/// </summary>
		public override bool RewriteQuery()
		{
			bool changed = false;
			SqlStatement original;
			SqlParser expanded;
			SqlValue criteria;
			SqlBuilder builder;
			bool result;
			bool flag = this.query.GetSelect() == null;
			if (!flag)
			{
				EvdeFen.Sql.SqlUtilities.CheckQuerySemantic(this.query.GetSelect());
			}

			// Kept by reference so that any later replacement of the statement is detected and
			// triggers ApplyDateFormat.
			original = this.query.GetStatement();
			NormalizeQuery(this.query);
			flag = connection.IsOffline() ||
			    !connection.GetOptionFlag(DbOptions.ExpandAsteriskColumn,
				    false) || sourceTable == null ||
			    Utilities.IsNullOrEmpty(sourceTable.GetName());
			if (!flag)
			{
				expanded = SqlWildcardExpander.ExpandParserSimple(this.query, this);
				flag = expanded.Equals((object) this.query);
				if (!flag)
				{
					changed = true;
					this.SetQueryAndRefresh(expanded);
				}
			}

			// Applies when AllowEvaluateCriteria is on (default true) and the WHERE criteria can
			// be evaluated as a constant. A boolean false result sets behavior to 2 without
			// changing the query; a result equal to true drops the criteria by rebuilding the
			// select without it.
			flag = !connection.GetOptionFlag(DbOptions.AllowEvaluateCriteria,
				true) ||
			    this.query.GetSelect() == null ||
			    this.query.GetSelect().GetCriteria() == null ||
			    false ==
			    this.query.GetSelect().GetCriteria()
				    .IsEvaluatable();
			if (!flag)
			{
				criteria = this.query.GetSelect().GetCriteria()
					.Evaluate();
				flag = criteria.GetValueType() !=
				    EvdeFen.Sql.SqlValueType.BOOLEAN ||
				    criteria.GetValueAsBool(true);
				if (!flag)
				{
					behavior = 2;
				}
				else
				{
					flag = !criteria.Equals((object) true);
					if (!flag)
					{
						builder = EvdeFen.Sql.SqlBuilder
							.CreateBuilder();
						builder.SetStatement(this.query.GetSelect());
						builder.SetCriteria(null);
						this.SetQueryAndRefresh(EvdeFen.Sql.SqlParser
							.Parse(builder.Build()));
						changed = true;
					}
				}
			}

			flag = (object) original == (object) this.query.GetStatement();
			if (!flag)
			{
				changed = true;
				ApplyDateFormat();
			}

			changed |= base.RewriteQuery();
			result = changed;
			return result;
		}

		public SelectQueryResult()
		{
		}
	}
}
