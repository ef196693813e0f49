/*
 * Decides how a parsed statement becomes a result set. PrepareQuery chooses a cache mode when none
 * is set and rewrites escape functions in the select columns. BuildResultSet then picks a branch
 * in a fixed order. A schema-only or metadata query gets an empty result that carries only the
 * columns. A select with no table is evaluated locally. Cache mode 2 replicates the source tables
 * and runs the query against the cache. Anything else goes to the subclass's OpenResultSet.
 * ParseStatement is shared by these branches and supplies the statement whose column metadata
 * describes the result.
 */
using System;


using EvdeFen.Sql;


namespace RedshiftProvider
{
	internal abstract class CommandBase : StatementBase
	{
		/// <summary>The cache mode of the command.</summary>
		protected internal int cacheMode = 0;

		/// <summary>
		/// Subclasses run the query against the data source here. BuildResultSet uses it only when
		/// none of its other branches applies.
		/// </summary>
		protected internal abstract IResultSet OpenResultSet();
		/// <summary>
		/// A nonzero value set before PrepareQuery is kept. With 0, PrepareQuery picks 1 or 2, and
		/// only 2 sends BuildResultSet down the cache path.
		/// </summary>
		public void SetCacheMode(int i) { cacheMode = i; }

		/// <summary>
		/// The connection is checked only when bit 2 of the flags is set. A missing connection
		/// raises error 240, and one that is not open raises error 201.
		/// </summary>
		protected internal override void ValidateAccess()
		{
			if ((GetFlags() & 2) > 0)
			{
				if (Connection == null)
					throw ErrorFactory2.Create(240);
				if (Connection.IsOpen() != true)
					throw ErrorFactory2.Create(201);
			}
		}

		protected internal override void PrepareQuery()
		{
			if (cacheMode == 0)
			{
				// Mode 2 (auto cache) needs both a statement that is not a GetDeleted query and
				// the connection option autocache set to true; every other case gets mode 1.
				if ((Parser.GetGetDeleted() == null) && (Connection.GetConnectionBool("autocache", false) == true))
					cacheMode = 2;
				else
					cacheMode = 1;
			}
			if ((Parser.GetSelect() != null) && (Parser.GetSelect().GetColumns() != null))
			{
				//replace any escaping {fn NOW()} function with its string equivalent
				EscapeFunctionReplacer.ReplaceAll(Parser.GetSelect().GetColumns());
			}
			// In passthrough mode the base preparation is skipped, so only the cache-mode choice
			// and the escape-function replacement apply.
			if (Connection.IsQueryPassthrough() == false)
			{
				base.PrepareQuery();
			}
		}

		protected internal override IResultSet BuildResultSet()
		{
			// Unless the configuration says schema-only queries are supported, they return no
			// rows. Metadata queries get the same result either way. An empty row list with no
			// pager makes the first Next return false.
			bool schemaOnly = PageSizing.IsSchemaOnly(QueryMode);

			if ((schemaOnly == true)
				&& !(bool)(ConfigSource.Instance.GetConfigAsBoolean(DbOptions.SupportSchemaOnlyQuery, false)))
			{
				SqlParser temp = ParseQuery();
				return new PagedResultSet(new ObjectList2<IValueTable>(), temp.GetStatement(), Connection, this);
			}
			else if (this.IsMetadataQuery)
			{
				SqlParser temp = ParseQuery();
				return new PagedResultSet(new ObjectList2<IValueTable>(), temp.GetStatement(), Connection, this);
			}
			else if ((Connection.IsQueryPassthrough() == false)
					&& !(bool)(ConfigSource.Instance.GetConfigAsBoolean(DbOptions.SupportNoTableQuery, false))
					&& (Parser.GetSelect() != null) && (Parser.GetSelect().GetTableName().Equals("") == true))
			{
				// This applies to a select whose table name is empty. It is evaluated by Result
				// instead of the source, unless passthrough is on or the configuration supports
				// no-table queries.
				return (new Result(Connection, null).Execute(Parser));
			}
			else if (schemaOnly == false && cacheMode == 2)
			{
				// The source tables are replicated first, so the cache already holds them when the
				// rewritten query runs against it below.
				SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(Parser.GetStatement());
				//cache table in global manager
				ReplicateTables(tables);

				CacheQueryCommand rew = new CacheQueryCommand();
				
				// Parsing the original text again gives a separate statement to rewrite for the
				// cache. Parser itself is left for the ParseStatement call at the end.
				SqlParser asw = SqlParser.Parse(Parser.GetOriginal());
				ConnectionStringParser sp = ConnectionStringParser.Parse(Connection.GetConnectionString(false), null, null);
				
				int tableCount = tables.Size();
				AliasDictionary<string, string> nameMapping = new AliasDictionary<string, string>();
				ColumnCache col_cache = new ColumnCache();
				
				for (int t = 0; t < tableCount; t++)
				{
					SqlTable table = tables.Get(t);
					ColumnSet td = SettingsParser.GetColumnSet(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
					int colCount = ((ListBase<ColumnInfo>)td).Count();
					
					for (int c = 0; c < colCount; c++)
					{
						ColumnInfo col = ((ListBase<ColumnInfo>)td).Get(c);
						// Each column gets a name that is unique within nameMapping and limited by
						// the connection string's MaxNameLength, with !PreserveCase passed as the
						// last flag. The key joins the table's full name and the column name in
						// brackets, so table T and column c give T[c] before ToKey.
						string name = ColumnNameMapper.GetUniqueName(nameMapping, table, col.GetColumnName(), sp.MaxNameLength, !sp.PreserveCase);
						string key = StringHelper.ToKey(String.Concat(table.GetFullName(), "[", col.GetColumnName(), "]"));
						nameMapping.Put(key, name);
						col_cache.AddColumn(table.GetCatalog(), table.GetSchema(), table.GetName(), col.GetColumnName());
						col_cache.SetAlias(table.GetCatalog(), table.GetSchema(), table.GetName(), col.GetColumnName(), name);
					}
				}
				
				// col_cache swaps the query's column references for the names chosen above.
				// AggregateEscapeFunction in mode 1 then rewrites aggregate escape functions
				// before the cache command is prepared.
				col_cache.Modify(asw);
				
				AggregateEscapeFunction aef = new AggregateEscapeFunction();
				aef.SetMode(1);
				aef.Modify(asw);
				
				rew.SetConnection(Connection);
				
				rew.SetParser(asw);
				rew.SetMode(1);
				rew.Prepare();
				// Data access is switched to the cache after Prepare, so execution reads the
				// replicated tables. The rows are wrapped with a statement parsed under the
				// FullFunction prefix.
				rew.SetDataAccess(Connection.CreateCacheDataAccess(false));
				IResultSet rs = rew.ExecuteQuery(Parameters);
				SqlParser bw = ParseStatement("FullFunction");
				return new CachedResultSet(rs, bw.GetStatement(), Connection);
			}
			else
				return OpenResultSet();
		}

		public override void BindStatement(SqlParser query)
		{
			base.BindStatement(query);
		}

		/// <summary>
		/// Builds a replicate statement for the given tables and runs it with CacheTolerance
		/// (default 600). The cache connection and provider are filled in from the connection's
		/// cache info only where the options leave them empty.
		/// </summary>
		private void ReplicateTables(SqlCollection<SqlTable> sourceTables)
		{
			SqlBuilder sb = SqlBuilder.CreateBuilder();
			SqlReplicateStatement srs = new SqlReplicateStatement(null);
			srs.SetIncludedTables(sourceTables);
			sb.SetStatement(srs);
			
			ReplicateOperation qld = new ReplicateOperation();
			qld.SetConnection(Connection);
			qld.SetParser(SqlParser.Parse(sb.Build()));
			qld.SetMode(1);
			
			qld.Prepare();
			qld.Tolerance = Connection.GetConnectionInt("CacheTolerance", 600);
			if (qld.Options != null && StringHelper.IsNullOrEmpty(qld.Options.CacheConnection))
				qld.Options.CacheConnection = Connection.GetCacheInfo().GetCacheConnection();
			if (qld.Options != null && StringHelper.IsNullOrEmpty(qld.Options.CacheProvider))
				qld.Options.CacheProvider = Connection.GetCacheInfo().GetCacheProvider();

			qld.ExecuteQuery(new QueryParameterCollection());
		}

		/// <summary>
		/// Same as ParseStatement with no column prefix.
		/// </summary>
		protected internal SqlParser ParseQuery()
		{
			SqlParser pi = ParseStatement(null);
			return pi;
		}

		protected internal SqlParser ParseStatement(String pColumnNamePrefix)
		{
			ParseIfNeeded();
			SqlParser q = Parser;

			SqlCollection<SqlColumn> cols = Parser.GetStatement().GetColumns();
			if ((Parser.GetSelect() != null) && Parser.GetSelect().IsAsteriskQuery())
			{
				q = AsteriskExpander.Expand(Parser, this);
			}
			// The metadata check reads Parser's own columns, taken before any asterisk expansion.
			// The visitor then rewrites q, which may be the expanded copy.
			if ((cols.Size() > 0) &&
							(cols.Get(0).GetMetadata() == null))
			{
				SqlTable tIC = Table;
				// With no Table, an empty-named table is used so that column resolution still
				// runs.
				if (tIC == null) {
					tIC = new SqlTable("");
				}
				if (tIC != null && tIC.GetName() != null)
				{
					ColumnResolver ct = new ColumnResolver(Connection);
					ct.SetPrefix(pColumnNamePrefix);
					ct.Collect(Parser, Aliases);

					SqlTreeVisitor ep = new SqlTreeVisitor(Connection, ct,
													tIC.GetCatalog(),
													tIC.GetSchema(),
													tIC.GetName(), Aliases);
					//replace table specific column names using the ids
					q.GetStatement().Accept(ep);
				}
			}
			return q;
		}

	}
}
