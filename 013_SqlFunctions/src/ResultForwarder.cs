/*
 * Holds an IVisitable source and hands dispatchers to the subclass's ForwardTo. Forward ignores a
 * null dispatcher and rethrows any exception from ForwardTo.
 */
using System;

namespace SqlFunctions
{
    internal abstract class ResultForwarder<T>
    :
    IVisitable<T>
    {
        private IVisitable<T> source;

        protected abstract void ForwardTo<TResult>(DispatcherBase<TResult, T> dispatcher);

        public ResultForwarder(IVisitable<T> source)
        {
            this.source = source;
        }

        public void Forward<TResult>(DispatcherBase<TResult, T> dispatcher) {
            try {
				// A null dispatcher is skipped without error.
				if (dispatcher != null)
				{
					this.ForwardTo<TResult>(dispatcher);
				}
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        public IVisitable<T> GetSource() {
            IVisitable<T> result = this.source;
            return result;
        }
    }
}
