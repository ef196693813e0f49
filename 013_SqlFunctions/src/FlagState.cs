/*
 * Holds a single mutable boolean, IsSet, which starts out false.
 */
namespace SqlFunctions
{
    internal sealed class FlagState
    {
        
        public bool IsSet = false;
        
        public FlagState()
        {
        }
    }
}
