/*
 * Tests single bits of an integer mode mask. Each method is true when its bit (2, 4, 8 or 16) is
 * set, so mode 10 passes only HasBitTwo and HasBitEight.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal class CacheModeFlags
    {
        public static bool HasBitTwo(int mode)
        {
            bool result = (mode & 2) > 0;
            return result;
        }
        public static bool HasBitEight(int mode)
        {
            bool result = (mode & 8) > 0;
            return result;
        }
        public static bool HasBitFour(int mode)
        {
            bool result = (mode & 4) > 0;
            return result;
        }
        public static bool HasBitSixteen(int mode)
        {
            bool result = (mode & 16) > 0;
            return result;
        }
    }
}
