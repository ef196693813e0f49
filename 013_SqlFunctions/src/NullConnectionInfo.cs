/*
 * Declares an empty internal class whose constructor holds no state or logic.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class NullConnectionInfo
    {
        public NullConnectionInfo()
        {
        }
    }
}
