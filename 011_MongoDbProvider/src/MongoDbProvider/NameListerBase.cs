/*
 * Resolves three strings into an array of path strings.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

public interface NameListerBase
{
    string[] ResolvePaths(string str, string str2, string str3);
}
