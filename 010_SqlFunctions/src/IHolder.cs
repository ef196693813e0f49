/*
 * Holds one object result that can be read and replaced.
 */
namespace SqlFunctions
{
    internal interface IHolder
    {
        object GetResult();
        void SetResult(object result);
    }
}
