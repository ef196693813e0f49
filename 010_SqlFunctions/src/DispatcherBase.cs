/*
 * Dispatches a visitor to one of two handlers that subclasses supply, along with GetResult. The
 * constructor runs the subclass's Initialize. Process sends the visitor to DispatchDerived, cast
 * to BaseResolver, when its ui() returns null, and to DispatchBase otherwise.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal abstract class DispatcherBase<TResult, TState>
    : VisitorNode<TResult, TState>
    {
        public abstract TResult GetResult();
        protected abstract TResult DispatchBase(IVisitor<TState> visitor, TState s);
        protected abstract TResult DispatchDerived(BaseResolver<TState> resolver, TState s);
        protected abstract void Initialize(TState s);

        /// <summary>
        /// Initialize runs here, before any subclass constructor body, so it cannot rely on fields
        /// assigned in those bodies.
        /// </summary>
        protected DispatcherBase(TState s)
        {
            Setup(s);
        }

        /// <summary>
        /// Both invoke helpers rethrow any exception unchanged, which keeps its original stack
        /// trace.
        /// </summary>
        private TResult InvokeBase(IVisitor<TState> visitor, TState s)
        {
            try
            {
                return DispatchBase(visitor, s);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private TResult InvokeDerived(BaseResolver<TState> resolver, TState s)
        {
            try
            {
                return DispatchDerived(resolver, s);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public TResult Process(IVisitor<TState> visitor, TState s)
        {
            TResult ret;

            if (visitor.ui() == null)
            {
                ret = this.InvokeDerived((BaseResolver<TState>)visitor, s);
            }
            else if (visitor != null)
            {
                ret = InvokeBase(visitor, s);
            }
            else
            {
                ret = default(TResult);
            }

            return ret;
        }

        private void Setup(TState s)
        {
            Initialize(s);
        }
    }
}
