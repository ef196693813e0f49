/*
 * Start and length integers with an untyped native pointer.
 */
namespace MongoDbProvider;

internal struct NativeRange
{
    public int Start;

    public int Length;

    public unsafe void* Pointer;
}
