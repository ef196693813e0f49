/*
 * Initializes a scope from a named parameter; Release ends the scope.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IConnectionScope
{
    void Initialize(string paramName);

    void Release();
}
