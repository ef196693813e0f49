/*
 * Two native-sized integers whose width matches the platform pointer size.
 */
namespace MongoDbProvider;

internal struct NativePointerPair
{
    public nint First;

    public nint Second;
}
