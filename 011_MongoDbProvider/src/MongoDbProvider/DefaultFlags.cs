/*
 * AlwaysFalse returns default(bool), which is false, on every call.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal static class DefaultFlags
{
    public static bool AlwaysFalse()
    {
        bool b = default;
        return b;
    }
}
