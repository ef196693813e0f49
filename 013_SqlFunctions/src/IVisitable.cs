/*
 * Forwards to a DispatcherBase that shares the same T, and returns a source visitable.
 */
namespace SqlFunctions {
    internal interface IVisitable<T> {
        void Forward<TValue>(DispatcherBase<TValue, T> p);
        IVisitable<T> GetSource();
    }
}
