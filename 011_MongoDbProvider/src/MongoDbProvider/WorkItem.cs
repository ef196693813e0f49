/*
 * A keyed unit of work that can be given an owning value holder.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface WorkItem
{
    string GetKey();

    void SetOwner(IValueHolder func);
}
