/*
 * Packs a decimal into two 64-bit words for BsonWriter: the 96-bit integer fills low and the lower
 * 32 bits of high, the negated scale plus 6176 goes from bit 49 up, and a negative sign sets the
 * top bit.
 */
namespace MongoDbProvider {
#pragma warning disable 109, 162, 219, 414

    #region Declaration
    internal sealed class DecimalBitsConverter {
        private static long SignBit = -9223372036854775808L;
        public static long[] ToBits(decimal value){
            long high = 0L;
            long low = 0L;
            long exponent = 0L;
            int[] bits = decimal.GetBits(value);
            low = ((long)((uint)(bits[0])));
            low |= ((long)(bits[1])) << 32;
            high = ((long)((uint)(bits[2])));
            exponent = -(bits[3] >> 16 & 255);
            // Example: 1.5m has integer 15 and scale 1, so low is 15 and high is (6176 - 1) << 49,
            // with no sign bit.
            long biased = exponent + 6176L;
            high |= biased << 49;
            bool negative = false;
            negative = bits[3] < 0;
            bool setSign = negative;
            if(setSign){
                high |= SignBit;
            }
            long[] result = new long[]{
                low,
                high
            };
            return result;
        }
    }
    #endregion
}
