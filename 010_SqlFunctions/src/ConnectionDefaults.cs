using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ConnectionDefaults
    {
        public ConnectionDefaults()
        {
        }
    }
}
