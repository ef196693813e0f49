/*
 * Base for visitors that compute a TResult from a tree node and a connection. The constructor runs
 * Initialize once. Execute then sends a visitable to ProcessSource when it has no source and is
 * itself a TreeNodeBase, and to ProcessWrapper otherwise. GetResult exposes whatever state the
 * subclass has built.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    abstract class ConnectionDispatcher<TResult, TConnection> : DispatcherBase<TResult, TConnection>
    {
        public abstract TResult GetResult();
        protected abstract TResult ProcessWrapper(IVisitable<TConnection> visitable, TConnection connection);
        protected abstract TResult ProcessSource(TreeNodeBase<TConnection> node, TConnection connection);
        protected abstract void Initialize(TConnection connection);
        /// <summary>
        /// Initialize is called from this constructor, before any derived constructor body runs, so
        /// an override must not rely on fields the subclass constructor assigns.
        /// </summary>
        protected ConnectionDispatcher(TConnection connection)
        {
            RunInitialize(connection);
        }
        private TResult InvokeWrapper(IVisitable<TConnection> visitable, TConnection connection)
        {
            try
            {
                return ProcessWrapper(visitable, connection);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private TResult InvokeSource(TreeNodeBase<TConnection> node, TConnection connection)
        {
            try
            {
                return ProcessSource(node, connection);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// A null source means the visitable is treated as a tree node itself; the cast throws if
        /// it is not a TreeNodeBase.
        /// </summary>
        public TResult Execute(IVisitable<TConnection> visitable, TConnection connection)
        {
            TResult u;
            if (visitable.GetSource() == null)
            {
                u = InvokeSource((TreeNodeBase<TConnection>)visitable, connection);
            }
            else if (visitable != null)
            {
                u = InvokeWrapper(visitable, connection);
            }
            else
            {
                TResult a;
                a = default(TResult);
                u = a;
            }
            return u;
        }
        private void RunInitialize(TConnection connection)
        {
            this.Initialize(connection);
        }
    }
}
