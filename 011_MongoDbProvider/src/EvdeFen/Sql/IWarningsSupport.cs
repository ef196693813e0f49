/*
 * Returns the accumulated SQLWarning objects and clears them on request.
 */
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    public interface IWarningsSupport
    {
        List<SQLWarning> GetWarnings();
        void ClearWarnings();
    }
}
