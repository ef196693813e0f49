/*
 * Registers, finds and removes ICleanable items by name, and starts them all.
 */
namespace SqlFunctions
{
    internal interface IScopeRegistry
    {
        void Register(string name, ICleanable item);
        ICleanable Find(string name);
        void Remove(string name);
        void StartAll();
    }
}
