/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
using RedshiftProvider;
namespace RedshiftProvider
{
    internal class PlaceholderState
    {
        public PlaceholderState()
        {
        }
    }
}
