/*
 * Holds shared line-ending, separator and empty-array constants, plus values read from the
 * runtime: the platform newline, its encoded bytes and a version tag. All members are static;
 * field initializers run in declaration order before the static constructor body.
 */
namespace SqlFunctions
{
    using System;

    internal class LineTerminators
    {
        public static byte[] ZeroLengthBytes = new byte[0];
        public static char[] ZeroLengthChars = new char[0];
        public static string CarriageReturnText = "\r";
        public static string LineFeedText = "\n";
        public static string ColonText = ":";
        /// <summary>
        /// Both parts are already assigned because static initializers run in textual order; moving
        /// this line above them would change its value.
        /// </summary>
        public static string CrLfText = CarriageReturnText + LineFeedText;

        public static byte[] CrByte      = new byte[]{0x0d};
        public static byte[] LfByte      = new byte[]{0x0a};

        public static byte[] SpaceByte   = new byte[]{0x20};
        public static byte[] TabByte     = new byte[]{0x09};
        public static byte[] CrLfPair    = new byte[]{0x0d, 0x0a};
        public static byte[] DoubleCrLfSequence = new byte[]{0x0d, 0x0a, 0x0d, 0x0a};

        public static string PlatformNewLine = GetNewLine();
        public static byte[] PlatformNewLineBytes = Utf8Encoder.xM(PlatformNewLine);
        public static string VersionTag = GetVersionTag();

        public static string GetNewLine()
        {
            string uZ = System.Environment.NewLine;
            return uZ;
        }
        public static string GetVersionTag()
        {
            // Example: a runtime whose Version is 4.0.30319 yields "DN4".
            string uZ = "DN" + System.Environment.Version.Major;
            return uZ;
        }
        public static int GetOsMajorVersion()
        {
            int uZ = System.Environment.OSVersion.Version.Major;
            return uZ;
        }

        static LineTerminators()
        {
            // Any exception from reading configuration is swallowed, so a failure there cannot
            // make the type initializer throw.
            try
            {
                System.Configuration.ConfigurationSettings.GetConfig("");
            }
            catch(System.Exception)
            {}
        }
    }
}
