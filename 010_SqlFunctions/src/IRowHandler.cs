/*
 * Registers one value-node row.
 */
namespace SqlFunctions
{
    internal interface IRowHandler
    {
        void Register(IValueNode row);
    }
}
