/*
 * Holds three boolean options with their defaults and a static shared byte buffer that starts out
 * null.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class BinaryOptions
    {
        public bool Compress = true;


        public bool Encrypt = true;


        public bool Verbose = false;
        internal static byte[] SharedBuffer;
    }
}
