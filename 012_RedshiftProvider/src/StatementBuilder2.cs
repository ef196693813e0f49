/*
 * Abstract base for builders that turn a PushdownAnalysis into a rewritten query. CreateForRank
 * picks the concrete builder from the analysis's smallest unsupported rank, and GetQuery builds
 * that query once through the subclass's BuildQuery and caches it. Static helpers also cover
 * queries with no table and a single column, and hand out unique aliases.
 */
namespace RedshiftProvider
{
    internal abstract class StatementBuilder2
    {
        private PushdownAnalysis _analysis;
        /// <summary>
        /// Cached result of BuildQuery; null until GetQuery is first called.
        /// </summary>
        private EvdeFen.Sql.SqlQueryStatement _query;
        public StatementBuilder2(PushdownAnalysis analysis)
        {
            _analysis = analysis;
        }
        public static EvdeFen.Sql.IResultSet TryGetSimpleResult(EvdeFen.Sql.SqlParser parser)
        {
            EvdeFen.Sql.SqlQueryStatement query = parser.GetSelect();
            // Only a query without a table and with exactly one column is handled here; anything
            // else returns null so the caller takes its normal path.
            if (query == null || query.GetTable() != null)
                return null;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = query.GetColumns();
            if (columns.Size() != 1)
                return null;
            return JoinBuilder.Q(columns.Get(0));
        }
        public EvdeFen.Sql.SqlQueryStatement GetQuery()
        {
            if (_query == null)
            {
                // Built lazily so BuildQuery runs at most once per builder.
                _query = this.CreateQuery();
            }
            return _query;
        }
        private EvdeFen.Sql.SqlQueryStatement CreateQuery()
        {
            return BuildQuery(_analysis);
        }
        public static StatementBuilder2 CreateForRank(PushdownAnalysis analysis)
        {
            StatementBuilder2 c;
            // Each listed rank maps to one builder class; ranks not listed, such as None, get
            // DefaultBuilder.
            switch (analysis.GetHighestRank())
            {
                case EvdeFen.Sql.OperationRank.Where:
                    c = new WhereBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Join:
                    c = new JoinBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Grouping:
                    c = new GroupingBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Having:
                    c = new HavingBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.OrderBy:
                    c = new OrderByBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Offset:
                    c = new OffsetBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Limit:
                    c = new LimitBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.SubSelect:
                    c = new SubSelectBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Union:
                    c = new UnionBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.SelectListItem:
                    c = new SelectListBuilder(analysis);
                    break;
                case EvdeFen.Sql.OperationRank.Full:
                    c = new FullBuilder(analysis);
                    break;
                default:
                    c = new DefaultBuilder(analysis);
                    break;
            }
            return c;
        }
        /// <summary>
        /// Appends the next value of a process-wide counter, so NextAlias("t") gives "t1000" and
        /// the following call gives "t1001", keeping aliases distinct across all builders.
        /// </summary>
        public static string NextAlias(string prefix)
        {
            string c = prefix + _aliasCounter++;
            return c;
        }
        private static int _aliasCounter = 1000;
        /// <summary>
        /// Associates an expression with a collection of columns, keyed by the expression object.
        /// </summary>
        public sealed class ColumnMapping
        {
            public void Add(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
            {
                _columns.R(expression, columns);
            }
            private AliasDictionary<EvdeFen.Sql.SqlExpression, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> _columns = new AliasDictionary<EvdeFen.Sql.SqlExpression, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
        }
        /// <summary>
        /// Subclasses build the rewritten statement and the expression-to-column mapping from the
        /// same analysis.
        /// </summary>
        protected abstract EvdeFen.Sql.SqlQueryStatement BuildQuery(PushdownAnalysis analysis);
        protected abstract ColumnMapping BuildColumnMapping(PushdownAnalysis analysis);
    }
}
