/*
 * A string collection with add, insert, remove and clear operations.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IStringList
{
    void Add(string _val);

    void Clear();

    void Insert(string _val);

    void Remove(string _val);
}
