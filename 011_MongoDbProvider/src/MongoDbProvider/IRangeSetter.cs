/*
 * Sets an index-and-length range on the implementing object.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IRangeSetter
{
    void SetRange(int index, int len);
}
