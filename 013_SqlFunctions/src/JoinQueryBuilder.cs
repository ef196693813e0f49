/*
 * Builds a chain of per-table join plans for a select and sets its row limits and cache sizes.
 * ProcessSource compiles one plan per table the executor reports and links them with SetChild in
 * table order. It then applies limit, offset and cache settings to the head plan and initializes
 * the head with the executor. The head is kept in plan for GetResult. ProcessWrapper yields null
 * and Initialize does nothing, so only tree nodes without a source produce a plan.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    class JoinQueryBuilder : ConnectionDispatcher<IJoinPlan, IDataConnection>
    {
        public override IJoinPlan GetResult()
        {
            IJoinPlan result = plan;
            return result;
        }
        private IQueryExecutor executor;
        private IJoinPlan plan;
        private IDataSession session;
        internal JoinQueryBuilder(IDataConnection connection,
                        IDataSession dataSession,
                        IQueryExecutor queryExecutor)
            : base(connection)
        {
            session = dataSession;
            executor = queryExecutor;
        }

        /// <summary>
        /// Limits are applied inside BuildJoinChain, before plan.Initialize receives the executor.
        /// </summary>
        private IJoinPlan BuildPlan(TreeNodeBase<IDataConnection> node, IDataConnection connection)
        {
            try
            {
                plan = BuildJoinChain(node, connection);
                plan.Initialize(executor, 0, null);
                return plan;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The limit is 1 when HasBitEight holds for the resolver's result index, and the
        /// statement's LIMIT otherwise. The max cache size comes from SQLEngineCacheSize and is
        /// counted in thousands. If the property is absent the result is 150 * 1000 = 150000, and
        /// "20" gives 20000. "0" or "-5" is raised to 1, giving 1000. Unparsable text is logged
        /// when logging is on and falls back to 150000. Block size is always 10.
        /// </summary>
        private void ApplyLimits(IJoinPlan joinPlan, TreeNodeBase<IDataConnection> node, IDataConnection connection)
        {
            int b = CacheModeFlags.HasBitEight(executor.GetResolver().GetResultIndex()) ? 1 : GetLimit(node);
            int bf = GetOffset(node);
            int engineCacheBlockSize = DefaultCacheBlockSize;
            int engineCacheMaxSize = DefaultCacheMaxSize;
            string inString = connection.GetConnectionProperty("SQLEngineCacheSize");
            if (inString != null)
            {
                try
                {
                    engineCacheMaxSize = Int32.Parse(inString);
                }
                catch (Exception ex)
                {
                    if (QueryExecutionContext.IsLoggingEnabled())
                        QueryExecutionContext.WriteLog("Wrong connection property value: " + inString + "[" + ex.Message + "]",
                        2);
                }
            }
            if (engineCacheMaxSize < 1)
                engineCacheMaxSize = 1;
            engineCacheMaxSize = engineCacheMaxSize * 1000;

            joinPlan.SetLimits(b, bf, engineCacheBlockSize, engineCacheMaxSize);
        }
        /// <summary>
        /// Needs at least one table. The first table is compiled with JoinType.NONE, and each later
        /// table uses the join type stored on the table before it. So when more tables follow,
        /// every table but the last must carry a join. Example: A join B join C gives A(NONE), then
        /// B with A's join type, then C with B's join type.
        /// </summary>
        protected virtual IJoinPlan BuildJoinChain(TreeNodeBase<IDataConnection> node, IDataConnection connection)
        {
            System.Collections.Generic.IList<SqlTable> tables = executor.GetTables(0);
            SqlTable firstTable = tables[0];
            SqlJoin tableJoin = firstTable.GetJoin();
            IJoinPlan current = CompilePlan(node.GetStatement(), firstTable,
                JoinType.NONE);
            IJoinPlan top = current;
            for (int i = 1; i < tables.Count; i++)
            {
                SqlTable table = tables[i];
                IJoinPlan tablePlan = CompilePlan(node.GetStatement(), table, tableJoin.GetJoinType());
                current.SetChild(tablePlan);
                current = tablePlan;
                tableJoin = table.GetJoin();
            }
            ApplyLimits(top, node, connection);
            return top;
        }
        /// <summary>
        /// Assumes the node's statement is a select; any other statement type makes the cast throw,
        /// here and in GetOffset.
        /// </summary>
        protected virtual int GetLimit(TreeNodeBase<IDataConnection> node)
        {
            SqlSelectStatement statement = (SqlSelectStatement)node.GetStatement();
            int limit = statement.GetLimit();
            return limit;
        }
        protected virtual int GetOffset(TreeNodeBase<IDataConnection> node)
        {
            SqlSelectStatement statement = (SqlSelectStatement)node.GetStatement();
            int offset = statement.GetOffset();
            return offset;
        }
        private IJoinPlan CompilePlan(SqlStatement statement, SqlTable lt,
            JoinType je)
        {
            IJoinPlan compiled = session.Compile(statement,
                lt, je);
            return compiled;
        }

        private static int DefaultCacheBlockSize = 10;
        private static int DefaultCacheMaxSize = 150;

        protected override IJoinPlan ProcessSource(TreeNodeBase<IDataConnection> node, IDataConnection connection)
        {
            IJoinPlan q = BuildPlan(node, connection);
            return q;
        }
        protected override IJoinPlan ProcessWrapper(IVisitable<IDataConnection> visitable, IDataConnection connection)
        {
            IJoinPlan mub = null;
            return mub;
        }
        protected override void Initialize(IDataConnection connection)
        {
        }
    }
}
