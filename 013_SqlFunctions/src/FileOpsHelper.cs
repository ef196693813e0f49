/*
 * Shared static helpers for the file operations: error text, a formatted timestamp,
 * DetailedException raising, and encode-then-decode string normalisation.
 */
namespace SqlFunctions
{
    using SqlFunctions;
    
    internal sealed class FileOpsHelper
    {
        public static string GetErrorMessage(System.Exception a)
        {
            string b = a.Message;
            return (b);
        }
        public static string GetTimestamp()
        {
            string a = FlexibleDateTime.Now().Format("s");
            return (a);
        }
        public static void ThrowError(string a)
        {
            throw new DetailedException(((string)(null)), a);
        }
        /// <summary>
        /// A DetailedException is rethrown as-is, which keeps its code. Any other exception is
        /// dropped in favour of a new one carrying only b.
        /// </summary>
        public static void ThrowError(System.Exception a, string b)
        {
            bool c = !(a is DetailedException);
            if (!c)
            {
                throw (DetailedException)(a);
            }
            throw new DetailedException(((string)(null)), b);
        }
        /// <summary>
        /// Encodes a and decodes it again with the same encoding, so characters that encoding
        /// cannot represent come back as its replacement output. An unknown encoding name throws
        /// from GetEncoding.
        /// </summary>
        public static string RoundTripEncoding(string a, string b)
        {
            System.Text.Encoding c = System.Text.Encoding.GetEncoding(b);
            byte[] d = c.GetBytes(a);
            string e = DecodeBytes(d, b);
            return (e);
        }
        public static string DecodeBytes(byte[] a, string b)
        {
            System.Text.Encoding c = System.Text.Encoding.GetEncoding(b);
            string d = c.GetString(a);
            return (d);
        }
        public FileOpsHelper()
        {
            
        }
    }
}
