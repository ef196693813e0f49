/*
 * Its static constructor assigns 0, 1 and 2 to three static members on first use.
 */
namespace RedshiftProvider {
    internal sealed class ChecksumFlags : ReaderBase {
        static ChecksumFlags()
        {
            ChecksumFlags.f = 0;
            ChecksumFlags.U = 1;
            ChecksumFlags.n = 2;
        }
    }
}
