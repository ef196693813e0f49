/*
 * Static helpers that connect ByteBuffer4 and ByteBuffer3 buffers to StringHelper, CipherFactory,
 * FileEntry2 and FileEngine conversions, plus character and hex-string checks. RandomGenerator
 * uses ConvertEncoding to turn its raw output into the chosen output encoding. StreamingHash uses
 * AppendEncodedBytes and AppendHexString to move a hash result between raw and encoded form. The
 * path helpers report a file's size and whether it exists, both through FileEntry2.
 */
using System.Text;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class HashUtilities
    {
        public static void WriteInt(ByteBuffer4 buffer, int count)
        {
            buffer.a(CipherFactory.qq(count));
        }

        public static long ParseLength(string path)
        {
            FileEntry2 entry = new FileEntry2(path);
            return entry.Size();
        }

        /// <summary>
        /// Returns whether FileEntry2 reports that path exists; the characters of the string are
        /// not inspected.
        /// </summary>
        public static bool IsAlphanumericString(string path)
        {
            return new FileEntry2(path).Exists();
        }

        public static void AppendEncodedBytes(byte[] data, int length, ByteBuffer4 target)
        {
            target.C(StringHelper.tS(StringHelper.C(8, data, 0, length, true)));
        }

        public static bool IsAlphanumeric(char value)
        {
            return (value >= 'a' && value <= 'z')
                || (value >= 'A' && value <= 'Z')
                || (value >= '0' && value <= '9');
        }

        /// <summary>
        /// Odd-length text appends nothing and raises no error, so a caller that cleared target
        /// beforehand is left with an empty buffer.
        /// </summary>
        public static void AppendHexString(string text, ByteBuffer4 target)
        {
            if (text.Length % 2 == 0)
            {
                target.a(StringHelper.C(8, StringHelper.ta(text)));
            }
        }

        /// <summary>
        /// An odd length fails before any character is examined; an empty string has even length
        /// and no characters, so it returns true.
        /// </summary>
        public static bool IsHexString(string text)
        {
            if (text.Length % 2 != 0)
            {
                return false;
            }

            foreach (char c in text)
            {
                bool isHex = (c >= 'a' && c <= 'f')
                    || (c >= 'A' && c <= 'F')
                    || (c >= '0' && c <= '9');
                if (!isHex)
                {
                    return false;
                }
            }

            return true;
        }

        public static void AppendByteRange(byte[] data, int offset, int length, ByteBuffer4 target)
        {
            target.a(StringHelper.b(8, data, offset, length));
        }

        /// <summary>
        /// Maps encoding 1 to format 1 and encoding 2 to format 8; any other value yields -1, which
        /// ConvertEncoding turns into error 500.
        /// </summary>
        private static int GetEncodingFormat(int encoding)
        {
            if (encoding == 1)
            {
                return 1;
            }

            if (encoding == 2)
            {
                return 8;
            }

            return -1;
        }

        /// <summary>
        /// Encoding 0 copies source's bytes and length into target unchanged; encodings 1 and 2 run
        /// the bytes through a FileEngine with the mapped format and set target to its result. For
        /// example, encoding 3 throws CryptoException 500 before any FileEngine is built.
        /// </summary>
        public static void ConvertEncoding(ByteBuffer3 source, int encoding, ByteBuffer3 target)
        {
            if (encoding == 0)
            {
                target.AppendLength(source.GetBytes(), source.GetLength());
            }
            else
            {
                int format = GetEncodingFormat(encoding);
                if (format == -1)
                {
                    throw new CryptoException(500, "Unsupported encoding format.");
                }

                FileEngine engine = new FileEngine(null, new object());
                engine.b(source.GetBytes(), 0, source.GetLength());
                engine.K(format);
                engine.M();
                target.SetContent(engine.b());
            }
        }
    }
}
