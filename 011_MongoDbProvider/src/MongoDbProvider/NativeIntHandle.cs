/*
 * Wraps a single native-sized integer handle for interop.
 */
namespace MongoDbProvider;

internal struct NativeIntHandle
{
    public nint Handle;
}
