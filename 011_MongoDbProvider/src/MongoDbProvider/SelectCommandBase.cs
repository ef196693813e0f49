/*
 * Chooses how a SELECT command produces its result set. OpenResultSet can build metadata without
 * running a query, or return an empty list result, or hand table-less selects to ConnectingAccess.
 * It can also run the query directly through the subclass's ExecuteUnderlying. In cache mode 2 it
 * instead replicates the source tables into a cache store, rewrites a fresh parse of the query to
 * unique cache column names, runs it there, and maps the result metadata back to the user's column
 * names. InitializeStatement resolves cacheMode unless SetCacheMode set it earlier, and
 * OpenResultSet reads it.
 */
using System;

using EvdeFen.Sql;
using EvdeFen;

namespace MongoDbProvider
{
	abstract class SelectCommandBase : QueryExecutor2
	{
        /// <summary>
        /// Runs the statement against the source data access. OpenResultSet calls it whenever the
        /// cache path is not taken.
        /// </summary>
        protected internal abstract EvdeFen.Sql.IResultSet ExecuteUnderlying();

        public void SetCacheMode(int flag)
        {
            cacheMode = flag;
        }
		
		protected internal override void  OnApplyPrepare()
		{
            // The context checks apply only when the bit with value 2 is set in GetTimeout.
            if ((GetTimeout() & 2) > 0)
            {
                if (Context == null)
                {
                    throw ErrorFactory.u(240);
                }
                if (!Context.IsOpen())
                {
                    throw ErrorFactory.u(201);
                }
            }
		}

       
		
		protected internal override void  OnBeginPrepare()
		{
			VerifyNames();
		}
		
		
		protected internal override void  InitializeStatement()
        {
            // A value of 0 means undecided. Commands with a GetDeleted statement, or contexts
            // without autocache, get mode 1, and every other context gets mode 2, the cache path.
            // A nonzero value set earlier through SetCacheMode is kept.
            if (cacheMode == 0)
            {
                if ((Parser.GetGetDeleted() != null) ||
                    !Context.GetBoolProperty("autocache", false))
                {
                    cacheMode = 1;
                }
                else
                {
                    cacheMode = 2;
                }
            }
            if (Parser.GetSelect() != null && Parser.GetSelect().GetColumns() != null)
            {
                ColumnBinder.n(Parser.GetSelect().GetColumns());
            }
            
				
			if (!Context.IsPassthroughEnabled())
			{
				base.InitializeStatement();
			}
		}


        protected internal override EvdeFen.Sql.IResultSet OpenResultSet()
        {
            bool schemaOnly = PagingRules.D(Mode);
            // When the provider cannot run schema-only queries, column metadata is built by
            // visiting each select column with StatementAnalyzer, and no query is sent.
            if (schemaOnly && !Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false))
            {
                EvdeFen.Sql.SqlParser parser = GetQuery2();
                ColumnCollector collector = new ColumnCollector();
                EvdeFen.Sql.SqlCollection<SqlColumn> columns = parser.GetStatement().GetColumns();
                StatementAnalyzer analyzer = new StatementAnalyzer((EvdeFen.Sql.IDataConnection)this.Context, parser.GetStatement());
                for (int i = 0; i < columns.Size(); i++)
                 {
                     analyzer.VisitColumn(columns.Get(i), collector);
                 }
                return new ResultSetBuilder(this.Context, null).B(collector.F(), null, ResolvedTable);               
            }

            // FlagSet yields an empty ListResultSet shaped by FieldMap, still built through
            // ResultSetBuilder with a FormulaBuilder.
            if (FlagSet)
            {
                EvdeFen.Sql.SqlParser parser = GetQuery2();
                ListResultSet listResult = new ListResultSet(Context, parser.GetStatement(), new ItemList<ResultRow>());
                listResult.Initialize(FieldMap);
                return new ResultSetBuilder(Context, listResult).k(new FormulaBuilder(), parser.GetStatement(), true).k();
            }

            // usesTables is false only when passthrough and SupportNoTableQuery are both off and
            // the statement is a SELECT with an empty table name. Such selects go to
            // ConnectingAccess.
            bool usesTables = Context.IsPassthroughEnabled() || Context.GetBoolOptionOrDefault(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false) || Parser.GetSelect() == null || !Parser.GetSelect().GetTableName().Equals("");
            if (!usesTables)
            {
                return new ConnectingAccess(Context, null).u(Parser);
            }
            
            // Schema-only requests and every cache mode other than 2 run directly against the
            // source.
            if (schemaOnly || cacheMode != 2) 
            {
                return ExecuteUnderlying();
            }

            // The source tables are replicated into the cache first. The original SQL text is then
            // parsed afresh, so the rewrites below leave Parser untouched.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(Parser.GetStatement());
            this.CacheSourceTables(tables);

            SelectStatementExecutor coordinator = new SelectStatementExecutor();
            EvdeFen.Sql.SqlParser tstmt = EvdeFen.Sql.SqlParser.Parse(Parser.GetOriginal());
            CacheConfig cacheConfig = CacheConfig.Y(Context.GetLogConnectionString(), null, null);
            int t_cnt = tables.Size();
            TypedHashtable<string, string> fmapping = new TypedHashtable<string, string>();
            TypedHashtable<string, EvdeFen.Sql.ColumnInfo> tcinfo = new TypedHashtable<string, EvdeFen.Sql.ColumnInfo>();
            SourceColumnRegistry columnRegistry = new SourceColumnRegistry();
            // For every column of every source table this loop makes a unique cache name and
            // records it three ways. fmapping maps a qualified key, the full table name followed
            // by the column name in brackets, to that name. tcinfo maps the name back to the
            // source ColumnInfo, and the registry entries drive the rewrite of tstmt.
            for (int tidx = 0; tidx < t_cnt; tidx++)
            {
                EvdeFen.Sql.SqlTable t = tables.Get(tidx);
                TableMetadata tmd = DataTypeMapper.T((EvdeFen.Sql.IDataConnection)Context, t.GetCatalog(),
                    t.GetSchema(), t.GetName());
                int c_cnt = tmd.R();
                for (int cidx = 0; cidx < c_cnt; cidx++)
                {
                    EvdeFen.Sql.ColumnInfo c = ((ArrayBackedCollection<EvdeFen.Sql.ColumnInfo>)tmd).S(cidx);
                    string mcname = ColumnNameModifier.MakeUniqueName(fmapping, t, c.GetColumnName(),
                        cacheConfig.b, !cacheConfig.G);
                    string qcname =
StringUtil.cs(t.GetFullName() + "[" + c.GetColumnName() + "]");
                    fmapping.Replace(qcname, mcname);
                    tcinfo.Replace(mcname, c);
                    columnRegistry.B(t.GetCatalog(), t.GetSchema(),
                        t.GetName(), c.GetColumnName());
                    columnRegistry.U(t.GetCatalog(), t.GetSchema(), 
                       t.GetName(), c.GetColumnName(), mcname);
                }
            }
            // Both rewrites change tstmt in place before it is executed against the cache store.
            columnRegistry.Modify(tstmt);
            ColumnAliasRewriter columnVisitor = new ColumnAliasRewriter();
            columnVisitor.B(1);
            columnVisitor.Modify(tstmt);

            coordinator.SetContext(Context);
            coordinator.SetParser(tstmt);
            coordinator.SetVariant(1);
            coordinator.AssignTable();
            // The rewritten query runs with variant 1 on the store returned by
            // OpenCacheStore(false), not on the source.
            coordinator.UseDataAccess(Context.OpenCacheStore(false));
            EvdeFen.Sql.IResultSet rs = coordinator.Execute(Parameters);
            EvdeFen.Sql.ColumnInfo[] cis = rs.GetMetadata();
            EvdeFen.Sql.ColumnInfo[] mdAdjusted = new EvdeFen.Sql.ColumnInfo[cis.Length];
            EvdeFen.Sql.SqlParser usrstmt = this.Parser;
            if (this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery())
            {
                usrstmt = SelectExpander.n(this.Parser, this);
            }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cwFind = usrstmt.GetStatement().GetColumns();
            // Result columns are paired by position with the user's select list, which is expanded
            // first when it uses an asterisk.
            for (int i = 0; i < cis.Length; i++)
            {
                EvdeFen.Sql.SqlColumn nameby = cwFind.Get(i);
                EvdeFen.Sql.ColumnInfo sqlAnalyzed = cis[i];
                EvdeFen.Sql.ColumnInfo virtAnalyzed = tcinfo.Get(sqlAnalyzed.GetColumnName());
                // When the result column name is a unique cache name found in tcinfo, the metadata
                // comes from the source column. It carries the user's alias or column name, and
                // the user's table alias or else the source table name. Other columns keep the
                // analysed info with no table.
                if (null != virtAnalyzed)
                {
                    string theAlias = nameby.HasAlias() ? nameby.GetAlias() : 
nameby.GetColumnName();
                    string theTabAlias = nameby.GetTable() == null ? 
virtAnalyzed.GetTableName() : nameby.GetTable().GetAlias();
                    mdAdjusted[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, 
virtAnalyzed.GetTableName(), theTabAlias,
                        nameby.GetColumnName(), theAlias, virtAnalyzed);
                }
                else
                {
                    string theAlias = nameby.HasAlias() ? nameby.GetAlias() : 
nameby.GetColumnName();
                    mdAdjusted[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i, null,
null, nameby.GetColumnName(),
                        theAlias, sqlAnalyzed);
                }
            }
            // Rows come from rs, with mdAdjusted passed alongside as the metadata.
            return new MetadataResultSet(Context, rs, mdAdjusted);
        }

        public override void NormalizeParser(EvdeFen.Sql.SqlParser parser)
        {
            base.NormalizeParser(parser);
        }

        /// <summary>
        /// Builds a replicate statement covering the given tables and executes it through
        /// CacheQuery. CacheTolerance defaults to 600 when the context lacks it. Empty bgb.bkh and
        /// bgb.c are filled from the location store before execution.
        /// </summary>
        private void CacheSourceTables(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables)
        {
            EvdeFen.Sql.SqlBuilder b = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            EvdeFen.Sql.SqlReplicateStatement replicateStatement = new 
EvdeFen.Sql.SqlReplicateStatement((EvdeFen.Sql.Dialect)null);
            replicateStatement.SetIncludedTables(tables);
            b.SetStatement(replicateStatement);
            
            CacheQuery readerMaker = new CacheQuery(false);
            readerMaker.SetContext(this.Context);
            readerMaker.SetParser(EvdeFen.Sql.SqlParser.Parse(b.Build()));
            readerMaker.SetVariant(1);
            readerMaker.AssignTable();
            readerMaker.bgc = this.Context.GetIntProperty("CacheTolerance", 600);
            if (readerMaker.bgb != null && StringUtil.IsEmpty(readerMaker.bgb.bkh))
            {
                readerMaker.bgb.bkh = this.Context.GetLocationStore().p();
            }
            if (readerMaker.bgb != null && StringUtil.IsEmpty(readerMaker.bgb.c))
            {
                readerMaker.bgb.c = this.Context.GetLocationStore().c();
            }
            readerMaker.Execute(new EvdeFen.Sql.QueryParameterCollection());
        }

        protected internal EvdeFen.Sql.SqlParser GetQuery2()
        {
            return GetParserFor(null);
        }

        /// <summary>
        /// Calls GetFieldMap first. It then returns an asterisk-expanded copy of Parser for SELECT
        /// * queries, and Parser itself otherwise.
        /// </summary>
        protected internal EvdeFen.Sql.SqlParser GetParserFor(string fmtQuery)
        {
            GetFieldMap();
            EvdeFen.Sql.SqlParser parser = this.Parser;
            if (this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery())
            {
                parser = SelectExpander.n(this.Parser, this);
            }
            return parser;
        }
		
		/// <summary>
		/// Stays 0 until InitializeStatement or SetCacheMode decides. Only the value 2 selects the
		/// cache path in OpenResultSet.
		/// </summary>
		protected internal int cacheMode = 0;
	}	
}
