/*
 * Dispatches a result envelope for a given request state.
 */
namespace MongoDbProvider;

using EvdeFen.Sql;
using System.Data.CData.MongoDB;

internal interface ReadyCallback
{
    void Dispatch(RequestState id, ResultEnvelope datax);
}
