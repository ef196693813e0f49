/*
 * Kind, size and handle fields, with a pointer to UTF-16 text.
 */
namespace MongoDbProvider;

using nsoftware.Sys.Internal.Public;

internal struct NativeStringInfo
{
    public int Kind;

    public uint Size;

    public uint Handle;

    public unsafe char* Text;
}
