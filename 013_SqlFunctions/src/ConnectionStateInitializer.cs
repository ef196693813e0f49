/*
 * Produces a QueryPlanner as the query executor: Initialize creates it with batching turned off.
 * Both processing paths feed the visited node into that same planner and return it through
 * GetResult.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    class ConnectionStateInitializer : ConnectionDispatcher<IQueryExecutor, IDataConnection>
    {
        QueryPlanner planner;
        internal ConnectionStateInitializer(IDataConnection connection) : base(connection) {}

        protected override void Initialize(IDataConnection connection)
        {
            planner = new QueryPlanner();
            ApplyBatching(false);
        }
        public override IQueryExecutor GetResult()
        {
            IQueryExecutor executor = planner;
            return executor;
        }
        private void ApplyBatching(bool batching)
        {
            GetResult().SetBatching(batching);
        }
        /// <summary>
        /// Only visitables that are also tree nodes contribute, by writing their table list into
        /// the planner; the planner is returned either way.
        /// </summary>
        protected override IQueryExecutor ProcessWrapper(IVisitable<IDataConnection> visitable, IDataConnection connection)
        {
            IQueryExecutor lk;
            if (visitable is TreeNodeBase<IDataConnection>)
            {
                ((TreeNodeBase<IDataConnection>)visitable).WriteTableList(GetResult());
            }
            lk = GetResult();
            return lk;
        }
        /// <summary>
        /// Renders the node into the planner, then returns the planner itself.
        /// </summary>
        protected override IQueryExecutor ProcessSource(TreeNodeBase<IDataConnection> node, IDataConnection connection)
        {
            node.Render(GetResult());
            IQueryExecutor lk = GetResult();
            return lk;
        }
    }
}
