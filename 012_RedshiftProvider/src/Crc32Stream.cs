/*
 * Compares stored checksum values with cxp.EX() and throws ArchiveException code 127 on a
 * mismatch. VerifyCrc reads a trailer of Crc32Stream.n bytes, which the static constructor sets to
 * 8, and Finish runs its checks at most once, guarded by cxo.
 */
namespace RedshiftProvider {
    internal sealed class Crc32Stream : nKo {
        protected internal override void VerifyCrc() {
            byte[] trailer = o(Crc32Stream.n);
            // The results read at offsets 0 and 4 are masked to their low 32 bits, so -1 becomes
            // 4294967295; only the first is compared.
            long crc = i(trailer, 0, 4) & 4294967295u;
            long size = i(trailer, 4, 4) & 4294967295u;
            if (crc != cxp.EX()) {
                throw new ArchiveException(127, "The CRC-32 checksum is incorrect.");
            }
        }
        public override void Finish(){
            if (cxo){
                return;
            }
            // A zero s or a null cxp skips the comparison; otherwise s is cut to 32 bits before
            // comparing.
            if (s != 0)
            {
                if (cxp != null)
                {
                    if ((long)(uint)s != cxp.EX())
                    {
                        throw new ArchiveException(127, "The CRC checksum is incorrect.");
                    }
                }
            }
            if (cxq)
            {
                e.rI();
            }
            // Setting cxo last means a thrown mismatch leaves it false, so a later Finish call
            // repeats the checks.
            cxo = true;
        }
        static Crc32Stream()
        {
            Crc32Stream.n = 8;
        }
    }
}
