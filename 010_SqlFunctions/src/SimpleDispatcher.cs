/*
 * Dispatches by handing one SelectQueryBuilder, created in Initialize and flagged false, to the
 * visitor as an IJoinPlan. A BaseResolver reaching DispatchBase gets it through v, and one
 * reaching DispatchDerived gets it through S. Both paths return that same builder.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class SimpleDispatcher : DispatcherBase<IJoinPlan, IDataSession>
    {
        /// <summary>
        /// Set in Initialize, which the base constructor calls, so it exists before this
        /// constructor's body runs.
        /// </summary>
        private SelectQueryBuilder builder;

        internal SimpleDispatcher(IDataSession s) : base(s)
        {
        }

        protected override void Initialize(IDataSession s)
        {
            builder = new SelectQueryBuilder();
            this.SetFlag(false);
        }

        public override IJoinPlan GetResult()
        {
            IJoinPlan ret = builder;
            return ret;
        }

        private void SetFlag(bool withrows)
        {
            this.GetResult().SetFlagged(withrows);
        }

        protected override IJoinPlan DispatchBase(IVisitor<IDataSession> visitor, IDataSession s)
        {
            IJoinPlan ret;

            if (visitor is BaseResolver<IDataSession>)
            {
                ((BaseResolver<IDataSession>)visitor).v(this.GetResult());
            }
            ret = this.GetResult();

            return ret;
        }

        protected override IJoinPlan DispatchDerived(BaseResolver<IDataSession> resolver, IDataSession s)
        {
            resolver.S(this.GetResult());
            IJoinPlan ret = this.GetResult();

            return ret;
        }
    }
}
