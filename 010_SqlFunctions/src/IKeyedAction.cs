/*
 * Applies state selected by a string key.
 */
namespace SqlFunctions
{
    internal interface IKeyedAction
    {
        void ApplyState(string key);
    }
}
