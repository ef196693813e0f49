/*
 * Its static constructor assigns 0, 1 and 2 to three static members when the class is first used.
 */
namespace RedshiftProvider {
    internal sealed class CompressionFlags : SocketClientBase {
        static CompressionFlags()
        {
            CompressionFlags.v = 0;
            CompressionFlags.w = 1;
            CompressionFlags.k = 2;
        }
    }
}
