/*
 * Builds a chain of join stages from the first table group of a join plan when dispatched with a
 * resolver. It makes one stage per table, in order, and links each to the next. Each stage takes
 * its join type from the preceding table's join. It also records the leading tables in the plan
 * context, applies limit, offset and page size to the first stage, and calls Ag on that root.
 * DispatchBase returns null, so only resolver visitors build a tree.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class JoinTreeDispatcher : DispatcherBase<IJoinStage, IDataSession>
    {
        private IJoinPlan joinPlan;
        private IJoinStage root;
        private ExecutionContext context;
        /// <summary>
        /// Page size passed to the first stage on every build.
        /// </summary>
        static int defaultPageSize = 10;

        public override IJoinStage GetResult()
        {
            IJoinStage ret = root;
            return ret;
        }
        
        internal JoinTreeDispatcher(IDataSession s, ExecutionContext executionContext, IJoinPlan plan) : base(s)
        {
            this.context = executionContext;
            joinPlan = plan;
        }

        private IJoinStage Build(BaseResolver<IDataSession> resolver, IDataSession s)
        {
            try
            {
                root = BuildJoinTree(resolver, s);
                root.Ag(joinPlan, 0, null);

                return root;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ApplyPaging(IJoinStage stage, BaseResolver<IDataSession> resolver)
        {
            // When flag eight is set on the context's HL value, the limit is forced to 1;
            // otherwise it comes from the statement.
            int limit = ConnectionModeFlags.HasFlagEight(joinPlan.GetContext().HL()) ? 1 : GetLimit(resolver);
            int offset = this.GetOffset(resolver);
            int pageSize = defaultPageSize;
            int extra = joinPlan.GetContext().Hu().F();
            stage.AO(limit, offset, pageSize, extra);
        }

        protected virtual IJoinStage BuildJoinTree(BaseResolver<IDataSession> resolver, IDataSession s)
        {
            // Group 0 must hold at least one table for tables[0] to exist.
            IList<SqlTable> tables = joinPlan.GetTableGroup(0);
            SqlTable left = tables[0];
            // join always holds the link between the current left table and the next one; it moves
            // on from each right table at the end of the loop.
            SqlJoin join = left.GetJoin();
            IJoinStage first = CreateStage(resolver.v(), left, JoinType.NONE);

            HashSet <SqlTable> leadingTables = new HashSet<SqlTable>();
            bool hasLeft = false;
            bool hasFull = false;

            IJoinStage previous = first;

            for (int i = 1; i < tables.Count; i++)
            {
                // Tables count as leading until a LEFT or FULL join is seen. A RIGHT join clears
                // the set so that only later tables count, and a FULL join clears it and stops
                // collecting. Example: A JOIN B RIGHT JOIN C leaves {C}, while A LEFT JOIN B JOIN
                // C leaves {A}.
                if (!hasLeft && !hasFull)
                {
                    leadingTables.Add(left);
                }

                JoinType jt = join.GetJoinType();
                if (jt == JoinType.RIGHT)
                {
                    leadingTables.Clear();
                }
                else if (jt == JoinType.FULL)
                {
                    hasFull = true;
                    leadingTables.Clear();
                }
                else if (jt == JoinType.LEFT)
                {
                    hasLeft = true;
                }

                SqlTable right = tables[i];
                IJoinStage rightStage = CreateStage(resolver.v(), right, jt);

                // kk attaches each new stage to the previous one, giving a straight chain that
                // starts at first.
                previous.kk(rightStage);
                previous = rightStage;
                join = right.GetJoin();
                left = right;
            }

            if (!hasLeft && !hasFull)
            {
                leadingTables.Add(left);
            }

            joinPlan.GetContext().uH(leadingTables);
            ApplyPaging(first, resolver);

            IJoinStage ret = first;

            return ret;
        }

        /// <summary>
        /// GetLimit and GetOffset cast resolver.v() to SqlSelectStatement, so any other statement
        /// type throws InvalidCastException.
        /// </summary>
        virtual protected int GetLimit(BaseResolver<IDataSession> resolver)
        {
            SqlSelectStatement statement = (SqlSelectStatement)resolver.v();
            int limit = statement.GetLimit();
            return limit;
        }

        virtual protected int GetOffset(BaseResolver<IDataSession> resolver)
        {
            SqlSelectStatement statement = (SqlSelectStatement)resolver.v();
            int offset = statement.GetOffset();
            return offset;
        }

        private IJoinStage CreateStage(SqlStatement s, SqlTable table, JoinType jt)
        {
            IJoinStage stage = this.context.AX(s, table, jt);
            return stage;
        }

        protected override IJoinStage DispatchDerived(BaseResolver<IDataSession> resolver, IDataSession s)
        {
            IJoinStage ret = Build(resolver, s);
            return ret;
        }

        protected override IJoinStage DispatchBase(IVisitor<IDataSession> visitor, IDataSession s)
        {
            IJoinStage ret = null;
            return ret;
        }

        protected override void Initialize(IDataSession s)
        {
        }
    }
}
