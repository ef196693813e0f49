/*
 * Builds the result set handed back for a query by stacking wrappers around one held result set.
 * Each With method replaces the held set with a new layer and returns the same chain, so calls can
 * be chained, and GetResultSet returns the outermost layer. Paging and both sorting methods wrap
 * the current set and throw when none is held. WithLimit, WithRowsOf and WithSingleRow drop the
 * held set and put a MetaResultSet in its place. The two Create methods build separate in-memory
 * result sets and leave the held set unchanged.
 */
using EvdeFen.Sql;
using SqlFunctions;
using System;
using System.Linq;

namespace SqlFunctions {
    internal class ResultSetChain {
        private IDataSession session;

        private IResultSet resultSet;

        public ResultSetChain(IDataSession session, IResultSet resultSet) {
            this.session = session;
            this.resultSet = resultSet;
        }

        /// <summary>
        /// Paging works only when the held set is a BaseResultSet; any other type, or none at all,
        /// throws an internal error.
        /// </summary>
        public ResultSetChain WithPaging(IResultSet2 source, int pageSize) {
            if (this.resultSet == null) {
                throw ErrorFactory.CreateException("Internal Error. ", "Result set is not ready.");
            }

            if (this.resultSet is BaseResultSet) {
                PagedResultSet paged = new PagedResultSet(this.session, source, (BaseResultSet) this.resultSet);
                // The page cache is sized before the wrapper replaces the held set.
                paged.InitPageCache(pageSize);
                this.resultSet = paged;
                return this;
            }
            throw ErrorFactory.CreateException("Internal Error. ", "The paging is not supported for this type of ResultSet.");
        }

        /// <summary>
        /// Wraps the held set for sorting, using an alias resolver built from the held set's own
        /// metadata.
        /// </summary>
        public ResultSetChain WithStatementSorting(FormulaBuilder builder, SqlStatement statement, bool useAliases) {
            if (this.resultSet == null) {
                throw ErrorFactory.CreateException("Internal Error. ", "Result set is not ready.");
            }

            ColumnAliasResolver resolver = new ColumnAliasResolver(this.resultSet.GetMetadata());
            resolver.SetUseAliases(useAliases);
            WrapperResultSet wrapper = new WrapperResultSet(this.session, statement, this.resultSet);
            wrapper.SetColumnBuilder(builder);
            wrapper.SetMetadataResolver((ColumnResolverBase) resolver);
            wrapper.SetUseAliasNames(useAliases);
            // Initialize is called last, once the builder, resolver and alias flag are set.
            wrapper.Initialize();
            this.resultSet = wrapper;
            return this;
        }

        /// <summary>
        /// Same as WithStatementSorting, except that the caller supplies the column resolver.
        /// </summary>
        public ResultSetChain WithNodeSorting(FormulaBuilder builder, ColumnResolverBase resolver, SqlStatement statement, bool useAliases) {
            if (this.resultSet == null) {
                throw ErrorFactory.CreateException("Internal Error. ", "Result set is not ready.");
            }

            WrapperResultSet wrapper = new WrapperResultSet(this.session, statement, this.resultSet);
            wrapper.SetColumnBuilder(builder);
            wrapper.SetMetadataResolver(resolver);
            wrapper.SetUseAliasNames(useAliases);
            wrapper.Initialize();
            this.resultSet = wrapper;
            return this;
        }

        /// <summary>
        /// Does not look at or wrap the held set; a MetaResultSet built from the session and limit
        /// replaces it.
        /// </summary>
        public ResultSetChain WithLimit(int limit) {
            MetaResultSet meta = new MetaResultSet(this.session, limit);
            meta.Initialize();
            this.resultSet = meta;
            return this;
        }

        /// <summary>
        /// Replaces the held set with one that serves the given rows under the given columns.
        /// </summary>
        public ResultSetChain WithRowsOf(ColumnInfo[] columns, GrowList<ValueList> rows) {
            MetaResultSet meta = new MetaResultSet(this.session, columns, rows);
            meta.Initialize();
            this.resultSet = meta;
            return this;
        }

        /// <summary>
        /// Puts the single row in a one-item list and then does the same as WithRowsOf.
        /// </summary>
        public ResultSetChain WithSingleRow(ColumnInfo[] columns, ValueList row) {
            GrowList<ValueList> rows = new GrowList<ValueList>();
            rows.Add(row);
            MetaResultSet meta = new MetaResultSet(this.session, columns, rows);
            meta.Initialize();
            this.resultSet = meta;
            return this;
        }

        /// <summary>
        /// Builds a query from the columns, table and parsed statement. The index resolver maps
        /// that query's columns to the column infos, and the in-memory set is initialised with no
        /// table map.
        /// </summary>
        public IResultSet CreateStatementResult(SqlParser parser, ColumnInfoCollection columns, RecordList<IValueNode> records, SqlTable table) {
            SqlStatement statement = parser.GetStatement();
            SqlStatement query = ColumnAliasResolver.BuildQuery(columns.ToArray(), table, false, statement);
            MemoryResultSet memory = new MemoryResultSet(this.session, query, records);
            memory.SetResolver(new IndexedColumnResolver(query.GetColumns(), columns.ToArray()));
            memory.Initialize(null);
            IResultSet result = memory;
            return result;
        }

        /// <summary>
        /// The table map is keyed by the lower-cased table name. The same map is given to the
        /// resolver and to Initialize, so both see the same columns.
        /// </summary>
        public IResultSet CreateTableResult(ColumnInfoCollection columns, RecordList<IValueNode> records, SqlTable table) {
            TypedHashtable<string, ColumnInfoCollection> tables = new TypedHashtable<string, ColumnInfoCollection>();
            tables.Put(table.GetName().ToLower(), columns);
            SqlQueryStatement select = ColumnAliasResolver.CreateParser(columns, table.GetName(), false).GetSelect();
            ColumnResolverBase resolver = new ColumnMetadataResolver(this.session, select, tables, false);
            MemoryResultSet memory = new MemoryResultSet(this.session, select, records);
            memory.SetResolver(resolver);
            memory.Initialize(tables);
            IResultSet result = memory;
            return result;
        }

        /// <summary>
        /// Returns the outermost layer; this is null if the chain was created without a result set
        /// and no layer has been added.
        /// </summary>
        public IResultSet GetResultSet() {
            IResultSet result = this.resultSet;
            return result;
        }
    }
}
