/*
 * Checks a stored product license and limits which callers may use certain features, and reports
 * the outcome through one shared telemetry reporter. The static constructor decrypts a table of
 * allowed-caller entries and builds the reporter from a node id and a serial number, which it gets
 * by running the full license read. A license read runs BuildLicenseMessage, then
 * ReadVersionedLicense, then ReadLicenseEntry. ReadLicenseEntry finds the entry in a
 * registry-export style file under the user's home folder or beside the assembly, or else in the
 * local-machine registry, and returns a numeric status where 0 means valid. A nonzero status
 * becomes a license exception that carries a letter code; GetLicenseStatus catches that exception
 * and turns the flags already gathered into a readable summary.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace SqlFunctions {

    /// <summary>
    /// Only static members, so every caller shares the same caller table, reporter and cached
    /// serial, all set up once when the type is first used.
    /// </summary>
    internal sealed class LicenseValidator : LicenseKeyCodec {
        /// <summary>
        /// Starts empty. ValidateLicense fills it with the stored license string the first time a
        /// check reaches the stored-license read and passes. GetSerialNumber returns it only when
        /// called with three null arrays.
        /// </summary>
        private static String serialNumber = "";
        /// <summary>
        /// Key material that DecryptEntry uses for every odd-index entry of CallerEntries.
        /// </summary>
        private static readonly byte[] EntryKey = new byte[]{0x50,0x4C,0x41,0x43,0x45,0x48,0x4F,0x4C,0x44};
        /// <summary>
        /// A flat list of pairs. Each even index is a lookup key that IsCallerAllowed matches
        /// against the hash of a caller name, and the next odd index is the encrypted,
        /// comma-separated list of type names that name allows.
        /// </summary>
        private static readonly string[] CallerEntries = new string[] {
        "7MkJ3dctlQkyxSyhmXPg/APmkqbq5Xiw913lF6MSkADBbbgQkTyhxArZbTf7mC2bNyRLs9FNwQNJdtGZATIDPA==",
        "SRgBa7509JcS8Tv8omQVeyf0eo8o8GQT4T3+SoOOEQ+yP65ZtXcbRbJ1TcHrC81i",
        "Bq5Rn4BHLArF3OxYkZVdnIFGk13G52wRpcJifbdkY2DmyD42AA4JUb0UAEGWMHIl1MtB6uqPF3dP4ITOtAvP0A==",
        "SRgBa7509JcS8Tv8omQVe90/YizGaL7wnP7ln0zDDUQhiQcoiYlnqAg2XYfEpYsv",
        "TYQLoHiAY5+JFeQLzoUNc7s7CcZzDu/z2rgkWQZK1NoOWqYhMwqZTOtyUjb7HZfsjBL2uGoj6EffKGGMutkNOg==",
        "N0Z6drrwn543hjNIOciRSNNnOnpUcAhFp/gnJErfJPA=",
        "I1mrRYa0h4F20vdNsPm8fsFGj2PcFiYYCK0X30kP79wk6zWQTbqvKjJpgZCg5dCKsuOJV5Mw0gs8kxVhFzcZgA==",
        "SIAjDiAzH/HK9q7VSqPQgRpU/qJk751J4u0Ndx4Xsyk=",
        "TEm7Aa7p84Cz4R1BWgZf/1OvTUizTNmRPr9CxaWHQrNnZyJRQdFANFlOgfGZCZIRS4CKlZZE/c3jdiyxLx3xWA==",
        "TltAtrHRhADpecAPDgeolA==",
        "cqmaB5n9XLOUEnwjmwglF5GabwyYDilkXkdskSlRBoiRyioENCvjWOjFOp9igMVWfBtea8pOsQ9Qm9IXudVwwQ==",
        "2XENBufEaKnHqW4a/oFR5gL0jfiqSHo4dYUt/gvZLX8=",
        "XtHxi3e4EEw50vAc9YcQLHsUXJmSZrsQMa26jq723QTKt8mW7oJt0oigqWJBkJz85iEwMvnhTJYwIE6joMQ/iw==",
        "OUAJEhmMFXeBAgaj9jHjUizxCUIS5D3Ac4gZtP/NuNUg/oiaW8MFzn9wlStCLAyvorSjWznqdzVxPy2PARJJnms0qmnTPWrpCmE6f2pcEaI7BBk4WVVHXvfdki4ixTGM",
        "MEunMsRffFDRLWSvRcVO+yP9tjCTfr2fSNORF4o3V5drzdIHffg6Z74WolnWzlBajRNo75maC84L4lsJM+fHlA==",
        "CNnSQwHxsfeGwtpowmumbQ==",
        "p2aAwBVeVyiWnztkp3enbBDRC6WFCdM74IqR3p6Kh9eMp0vqcvjHdQE9XQgvbzPX3Ue3lG4onYXWwlI976COtQ==",
        "6fX7n8aPFzOyxTx/orpIJDtnE2Q6bFTqtHjRgDiL/550ZtaTT55/Fk1k3FBnKMRjZ6lsH9ainCPpIGWN7d4egA==",
        "ZMDk+yoVf+4OpWJ6RRXKJlyKltP2a72CIGjpBTBHXFBNB/ZcfSrc+FRfQ7sEY2pxUkVLDWl/fd/aN4FpOeJkMQ==",
        "CtxLWynT6vBKKzEL9vuFH9hmWZLnx+0LcndBTk0vrcZ0DrVAvT/JTKIgusO2h8Koi2IJIMCtIz72hZ3QE5JFuQ==",
        "UsGmKexyxvpuKadhUsDvUX+UOW0+GOukpN3tl0pN5NP+jHMY2shuaxi/kxZrP6xvDrz2FSCRq3rBAMcf9QfL6Q==",
        "xwxMbZ9DCT3+jt9B5uAW+00R7FojZdFdtGuaD0sKlrnej0Y+uMBU1Jhkcb6eymm7d7Cut4f2441M40N2UVmTvA==",
        "UADirJUg/yhZ6G1VktMrpu4sxHnuoRIh2FAolr2RVpaxMkS0F2W1kQU7/PtOz6chadhwGwM0Z/XMUtustvtchQ==",
        "M4L/sWUPMGSaQHKQHzM1AbI/rlm1dxtFsnVNwesLzWI=",
        "sIHGhoscrXPwGBbRqOkmlMhflA5E7GugXhynlYnVLSjj96Cs+3vyc/8WNbB7EJAsD/GQfiWS7NyHAuI1DRgg0g==",
        "W5vmciHLwU8QXFOzOobocjOQBPr37DSSJWxrGahWHRhtbuCyPw083LcLtQqYLAHy95wlCYpvkfTqlZPxlxvL2zFjeF65+HP0nrDMDOttAedOZEMqp0a+l4gduK680wQj",
        "RfJ1EANppsgkxwERtrXD7P932PUds+zYJ+tAxXQxIk1PU6bXKIA0QssWqtxi8hyeekCHM4VMQC/wVCQXs8/ySg==",
        "UmhIEDKcOJa8v724Y5D9uJZCokgjSKcxoGhHHBnJ0LJrrHVmwD+z8IOtVBfH3Qsf",
        "izd5SrK64+u3o7NeVRZycDaz8KwcybKdi3jF5yYMzMrp1aFz/g4pnkMSt5meHDLF6yd22B1ZvFbsv6lL81OlSQ==",
        "4wZKWvhL8Av2Ma0ujLuljEBnEEQ+LCRcag+IH7V/H0keTbnqcF3LAL1XVTbI9mox",
        "zcTLecUd+uoPLFFlDoPh4Hp9H08UUWBXPXP1nyM8KTIEpVMps2an02cd0AcDrCMsDWWJi63QcIagyNnH+rKi2A==",
        "1VbjLFO6XPR0KYs9i/8lRKwKmzEnkNgxrNiLBlKH6HZtfGG5USG+hIm6A5F26W0wU/JdMaAbqbYoVT6AGyN9tg=="};

        /// <summary>
        /// Filled only by the static constructor. Maps each even-index entry to its decrypted
        /// partner, or to an empty string when decryption fails.
        /// </summary>
        private static System.Collections.Hashtable callers = new System.Collections.Hashtable();

        /// <summary>
        /// Built once in the static constructor and returned as is by GetLicense.
        /// </summary>
        private static TelemetryReporter reporter;

        /// <summary>
        /// Order matters here: the caller table is built first, and the license read comes
        /// afterwards because the serial number and status passed to the reporter come from it.
        /// Hashtable.Add throws on a repeated key, which would fail type initialization, so the
        /// even-index entries must stay distinct.
        /// </summary>
        static LicenseValidator() {
            // Steps by two so that each key is paired with the entry that follows it.
            for (int index = 0; index < CallerEntries.Length; index += 2) {
                callers.Add(CallerEntries[index], DecryptEntry(CallerEntries[index + 1]));
            }
            String nodeId;
            try {
                // Any failure here falls back to fixed text, so building the reporter never
                // depends on node identification succeeding.
                nodeId = LicenseKeyCodec.r();
            } catch (Exception) {
                nodeId = "UnknownNodeId";
            }
            // These are one-element arrays so that GetSerialNumber can write the beta flag, the
            // trial flag and the status back through them.
            bool[] beta = new bool[1];
            bool[] trial = new bool[1];
            // Starts at -1, so the reporter still receives -1 if ReadVersionedLicense throws
            // before BuildLicenseMessage assigns a status.
            int[] code = new int[] { -1 };
            String serial;
            try {
                // The arrays are non-null, so GetSerialNumber always does a fresh read. When the
                // license is invalid, BuildLicenseMessage writes the status into code[0] before it
                // throws, so the reporter gets the real failing status together with the fallback
                // serial.
                serial = GetSerialNumber(beta, trial, code);
            } catch (Exception) {
                serial = "UnknownSerialNumber";
            }
            // The last argument is the same tag that ends the registry path read in
            // BuildLicenseMessage.
            reporter = new TelemetryReporter(nodeId, serial, beta[0], trial[0], code[0], "EERFA");
            // IsTelemetryDisabled returns false for any serial, so the reporter keeps the enabled
            // state it was built with.
            if (IsTelemetryDisabled(serial)) {
                reporter.SetEnabled(false);
            }
        }

        /// <summary>
        /// Writes exactly sixteen fixed characters into key[0] through key[15], so the array must
        /// hold at least sixteen bytes. When scramble is nonzero, the filled bytes are then passed
        /// to C with the two constants.
        /// </summary>
        private static void FillRegistryKey(byte[] key, Int32 scramble) {
            int index = 0;
            key[index++] = (byte)('P');
            key[index++] = (byte)('L');
            key[index++] = (byte)('A');
            key[index++] = (byte)('C');
            key[index++] = (byte)('E');
            key[index++] = (byte)('H');
            key[index++] = (byte)('O');
            key[index++] = (byte)('L');
            key[index++] = (byte)('D');
            key[index++] = (byte)('E');
            key[index++] = (byte)('R');
            key[index++] = (byte)('K');
            key[index++] = (byte)('E');
            key[index++] = (byte)('Y');
            key[index++] = (byte)('0');
            key[index++] = (byte)('1');

            if (scramble != 0) {
                C(key, 82, 65);
            }
        }

        /// <summary>
        /// The one-argument form always uses a nonzero scramble.
        /// </summary>
        private static void FillRegistryKey(Byte[] key) {
            FillRegistryKey(key, 1);
        }

        /// <summary>
        /// Fills the same way as FillRegistryKey except for the last character. ComputeKeyChecksum
        /// passes a 17-byte array, which leaves one trailing zero byte; BuildLicenseMessage passes
        /// sixteen bytes.
        /// </summary>
        private static void FillCipherKey(byte[] key, Int32 scramble) {
            Int32 index = 0;
            key[index++] = (byte)('P');
            key[index++] = (byte)('L');
            key[index++] = (byte)('A');
            key[index++] = (byte)('C');
            key[index++] = (byte)('E');
            key[index++] = (byte)('H');
            key[index++] = (byte)('O');
            key[index++] = (byte)('L');
            key[index++] = (byte)('D');
            key[index++] = (byte)('E');
            key[index++] = (byte)('R');
            key[index++] = (byte)('K');
            key[index++] = (byte)('E');
            key[index++] = (byte)('Y');
            key[index++] = (byte)('0');
            key[index++] = (byte)('2');

            if (scramble != 0) {
                C(key, 82, 65);
            }
        }

        /// <summary>
        /// The one-argument form always uses a nonzero scramble.
        /// </summary>
        private static void FillCipherKey(byte[] key) {
            FillCipherKey(key, 1);
        }

        /// <summary>
        /// Returns the reporter made by the static constructor, which the constructor always
        /// assigns.
        /// </summary>
        internal static TelemetryReporter GetLicense() {
            TelemetryReporter result = reporter;
            return result;
        }

        /// <summary>
        /// Turns EntryKey into the form CryptoHelper.Decrypt takes, decrypts the entry, and
        /// converts the result with qq. Any exception along the way gives an empty string, so one
        /// bad entry does not stop the type from initializing.
        /// </summary>
        internal static string DecryptEntry(string entry) {
            try {
                return StringUtil.qq(CryptoHelper.Decrypt(StringUtil.qq(EntryKey), entry));
            } catch (Exception) { return ""; }
        }

        /// <summary>
        /// Returns true when any listed name is known in the caller table and some frame of the
        /// current call stack belongs to a type that the name allows. Names are split from keys on
        /// commas. If keys yields no names, nothing matches and the result is false.
        /// </summary>
        internal static bool IsCallerAllowed(string keys) {
            string[] names = StringUtil.q(keys, true, ",", true);
            if (names != null) {
                foreach (string name in names) {
                    String hash = "";
                    try {
                        // The lookup key is the SHA-512 hash of the name, converted with nS. If
                        // hashing throws, hash keeps its empty starting value and the lookup goes
                        // on with it.
                        hash = StringUtil.nS(SHA512.Create().ComputeHash(StringUtil.qX(name)));
                    } catch (Exception) { }
                    if (callers.ContainsKey(hash)) {
                        // A name with no underscore counts as version "v1.". Otherwise the text
                        // after the last underscore is used in lower case. For example,
                        // "Alpha_V1.4" gives "v1.4", which passes, while "Alpha_v2.0" gives
                        // "v2.0", which is rejected at the next check.
                        String version = "v1.";
                        Int32 separator = name.LastIndexOf("_");
                        if (separator > -1) {
                            version = name.Substring(separator + 1).ToLower();
                        }
                        // The decrypted partner string is split on commas into exact type names or
                        // prefixes.
                        String[] prefixes = StringUtil.q((String)callers[hash], true, ",", true);
                        if (prefixes != null && prefixes.Length > 0 && version.StartsWith("v1.")) {
                            // A trailing '*' marks an entry as a prefix match, and the '*' is
                            // removed. For example, "My.Types.*" becomes the prefix "My.Types."
                            // and matches "My.Types.Reader", while "My.Types.Reader" without '*'
                            // matches only that exact full name.
                            bool[] wildcards = new bool[prefixes.Length];
                            for (int index = 0; index < prefixes.Length; index++) {
                                wildcards[index] = (prefixes[index][prefixes[index].Length - 1] == '*');
                                if (wildcards[index]) {
                                    prefixes[index] = prefixes[index].Substring(0, prefixes[index].Length - 1);
                                }
                            }
                            // Frames start at this method and go outward, so IsCallerAllowed
                            // itself and every caller above it are compared. The first match
                            // returns true; frames are walked in order and, within each frame,
                            // every allowed entry is tried.
                            StackFrame[] frames = new StackTrace(false).GetFrames();
                            foreach (StackFrame frame in frames) {
                                for (int index = 0; index < prefixes.Length; index++) {
                                    if (wildcards[index]) {
                                        if (frame.GetMethod().ReflectedType.FullName.StartsWith(prefixes[index])) {
                                            return true;
                                        }
                                    } else if (frame.GetMethod().ReflectedType.FullName.Equals(prefixes[index])) {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a terminating NUL before converting the code with r. A null code stays null, so
        /// ValidateLicense starts from status 18.
        /// </summary>
        internal static void SetLicenseCode(Int32 version, Type type, String licenseCode, ref int daysLeft) {
            ValidateLicense(version, type, (licenseCode != null) ? LicenseKeyCodec.r(licenseCode + '\0') : null, ref daysLeft);
        }

        /// <summary>
        /// Uses the same NUL-terminated conversion as SetLicenseCode, but returns only the checksum
        /// status and does not fall back to the stored license.
        /// </summary>
        internal static Int32 ComputeCode(Int32 version, string code) {
            Int32 result = ComputeKeyChecksum(version, (code != null) ? LicenseKeyCodec.r(code + '\0') : null);
            return result;
        }

        /// <summary>
        /// Returns 18 for a null code. Otherwise the code must pass h with the cipher key and
        /// version, and then p with 'F'. The first nonzero status stops the chain, so 0 means both
        /// checks passed.
        /// </summary>
        internal static Int32 ComputeKeyChecksum(Int32 version, Byte[] code) {
            if (code == null) {
                return 18;
            }
            // Seventeen bytes: FillCipherKey fills the first sixteen, and the last stays zero.
            byte[] key = new byte[17];
            FillCipherKey(key);
            Int32 result = LicenseKeyCodec.h(code, key, version);
            if (result == 0) {
                result = LicenseKeyCodec.p(code, 'F');
            }
            return result;
        }

        /// <summary>
        /// A code that passes ComputeKeyChecksum returns at once without reading any stored
        /// license. Otherwise the stored license decides the outcome: GetLicenseMessageFull throws
        /// a license exception when that license is not valid. The checksum status is overwritten
        /// by the stored-license status through the ref argument.
        /// </summary>
        internal static void ValidateLicense(int version, Type type, byte[] code, ref int daysLeft) {
            int status = 18;
            if (code != null) {
                status = ComputeKeyChecksum(version, code);
            }
            if (status == 0) {
                return;
            }
            string license = null;
            GetLicenseMessageFull(version, type, ref status, ref license, true, ref daysLeft);
            // Only the first successful fallback read fills the cache; later ones leave it
            // unchanged.
            if ("".Equals(serialNumber)) {
                serialNumber = license;
            }
            return;
        }

        /// <summary>
        /// Uses the cached serial only when it is non-empty and all three arrays are null. Any
        /// array passed in means the caller wants flags or a status, so a full read is done. Null
        /// arrays are replaced with local ones so that the ref arguments always have somewhere to
        /// write.
        /// </summary>
        internal static String GetSerialNumber(bool[] beta, bool[] trial, int[] code) {
            string serial = serialNumber;
            if (serial == null || serial.Length == 0 || !(beta == null && trial == null && code == null)) {
                string license = null;
                Int32 daysLeft = -1;
                if (beta == null) {
                    beta = new bool[1];
                }
                if (trial == null) {
                    trial = new bool[1];
                }
                if (code == null) {
                    code = new Int32[1];
                }
                // Reads for version 16 with encrypt on. The returned message is ignored: the
                // serial is the raw license string that ReadLicenseEntry stored in license. On an
                // invalid license this call throws, after code[0] has already been set.
                BuildLicenseMessage(16, null, ref code[0], ref license, true, ref daysLeft, ref trial[0], ref beta[0]);
                serial = license;
            }
            string result = serial;
            return result;
        }

        /// <summary>
        /// Looks first in a fixed dot-folder under HOME, or under HOMEDRIVE plus HOMEPATH when HOME
        /// is unset or empty. It then looks in the folder of the running assembly, found by
        /// unescaping the local path of its CodeBase URI. Returns null when neither folder has the
        /// license file, and callers then read the registry instead.
        /// </summary>
        private static String FindLicenseFile() {
            String path = null;
            if (path == null) {
                String home = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(home)) {
                    home = Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%");
                }
                string folder = Path.Combine(home, ".cdata");
                if (File.Exists(Path.Combine(folder, "System.Data.CData.Elasticsearch.lic"))) {
                    path = Path.Combine(folder, "System.Data.CData.Elasticsearch.lic");
                } else {
                    path = null;
                }
            }
            if (path == null) {
                String codeBase = Assembly.GetExecutingAssembly().CodeBase;
                String location = Uri.UnescapeDataString(new Uri(codeBase).LocalPath);
                string folder = Path.GetDirectoryName(location);
                if (File.Exists(Path.Combine(folder, "System.Data.CData.Elasticsearch.lic"))) {
                    path = Path.Combine(folder, "System.Data.CData.Elasticsearch.lic");
                } else {
                    path = null;
                }
            }
            String result = path;
            return result;
        }

        /// <summary>
        /// Status codes here: 6 means the section or the default value is missing, or an unexpected
        /// error occurred during the registry read; 7 means the license is empty after decoding; 10
        /// means byte 5 fails M; 8 means the node entry is missing or the node checks fail.
        /// Otherwise the result is whatever l returns for the license bytes.
        /// </summary>
        private static int ReadLicenseEntry(String key, byte[] cipherKey, ref string license, ref byte[] licenseBytes) {
            byte[] nodeValue = null;
            System.Collections.Hashtable entries = null;
            // The default node key is "*" followed by a zero byte, which is the node-independent
            // form.
            byte[] nodeKey = new byte[20];
            nodeKey[0] = (byte)'*';
            nodeKey[1] = 0;
            Int32 status = 0;

            TextReader reader = null;
            String file = FindLicenseFile();
            if (file != null) {
                reader = File.OpenText(file);
            }
            if (reader != null) {
                entries = new System.Collections.Hashtable();
                try {
                    // The section header must match the whole line exactly, including case. For
                    // example, key "A\\B" looks for the line "[HKEY_LOCAL_MACHINE\A\B]".
                    key = "[HKEY_LOCAL_MACHINE\\" + key + "]";
                    String line;
                    while ((line = reader.ReadLine()) != null) {
                        if (line.Equals(key)) {
                            break;
                        }
                    }
                    if (line == null) {
                        return 6;
                    }
                    char[] quotes = new char[] { '"' };
                    // Reads name=value lines until a blank line or the end of the file, splitting
                    // each line at its first '='. Surrounding quotes are trimmed from both parts,
                    // and "@" is the name that holds the default value. A name that repeats within
                    // the section makes Hashtable.Add throw, and that exception leaves this method
                    // uncaught.
                    while ((line = reader.ReadLine()) != null) {
                        if (line.Length == 0) {
                            break;
                        } else {
                            Int32 equals = line.IndexOf("=");
                            String name = line.Substring(0, equals);
                            String value = line.Substring(equals + 1);
                            entries.Add(name.Trim(quotes), value.Trim(quotes));
                        }
                    }
                } finally {
                    // The reader is closed on every path out of the parse, including the early
                    // return with status 6.
                    reader.Close();
                }
                if (!entries.ContainsKey("@")) {
                    return 6;
                }
                license = (String)entries["@"];
                // Like the registry branch, this adds a terminating NUL before the conversion to
                // bytes.
                licenseBytes = StringBytes.S((String)entries["@"] + '\0');
            } else {
                try {
                    // The registry branch uses the unbracketed key, because the bracketed rewrite
                    // happens only in the file branch.
                    RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key);
                    if (registryKey == null) {
                        return 6;
                    }
                    object defaultValue = registryKey.GetValue("");
                    if (defaultValue == null) {
                        return 6;
                    }
                    license = (String)defaultValue;
                    licenseBytes = StringBytes.S((String)defaultValue + '\0');
                } catch (System.Security.SecurityException securityError) {
                    // A permission failure becomes a license exception with its message; any other
                    // error counts as a missing license.
                    throw ErrorFactory.o("LicenseException", "Error reading registry: {0}", new object[1] { securityError.Message });
                } catch (Exception) {
                    return 6;
                }
            }
            LicenseKeyCodec.I(licenseBytes, 0);
            if (licenseBytes[0] == 0) {
                return 7;
            }
            if (!LicenseKeyCodec.M(licenseBytes[5])) {
                return 10;
            }
            // Byte 5 decides whether the license is bound to this machine. If it is not, the "*"
            // node is used; if it is, the node key comes from r().
            if (LicenseKeyCodec.o(licenseBytes[5])) {
                nodeKey[0] = (byte)'*';
                nodeKey[1] = 0;
            } else {
                nodeKey = StringBytes.S(LicenseKeyCodec.r());
            }
            try {
                // The first eight bytes of the node key name the value to look up. Any name that
                // starts with '*' is reduced to exactly "*".
                String nodeName = LicenseKeyCodec.q(nodeKey, 0, 8);
                if (nodeName[0] == '*') {
                    nodeName = "*";
                }
                object entry = null;
                // The node value comes from the same source as the license: the parsed file
                // section, or the same registry subkey.
                if (entries != null) {
                    entry = entries[nodeName];
                } else {
                    entry = Registry.LocalMachine.OpenSubKey(key).GetValue(nodeName);
                }
                if (entry == null) {
                    return 8;
                }
                nodeValue = StringBytes.S((String)entry + '\0');
            } catch (Exception) {
                return 8;
            }
            // A null node key is passed for "*" entries.
            if (nodeKey[0] == '*') {
                status = LicenseKeyCodec.o(licenseBytes, null, nodeValue, cipherKey);
            } else {
                status = LicenseKeyCodec.o(licenseBytes, nodeKey, nodeValue, cipherKey);
            }
            // The node check and the 'F' check must both give 0; any failure is reported as 8.
            if (status == 0) {
                status = LicenseKeyCodec.o(licenseBytes, 'F');
            }
            if (status != 0) {
                return 8;
            } else {
                return LicenseKeyCodec.l(licenseBytes);
            }
        }

        /// <summary>
        /// Reads the base entry first. If byte 5 passes v, the two ASCII digits in bytes 6 and 7
        /// give a version that must match; otherwise the subkey named after the version is tried.
        /// </summary>
        private static Int32 ReadVersionedLicense(String key, Byte[] cipherKey, Int32 version, ref string license, ref byte[] licenseBytes) {
            int status = ReadLicenseEntry(key, cipherKey, ref license, ref licenseBytes);
            if (status != 0) {
                return status;
            }
            // A base entry whose byte 5 fails v is accepted without any version comparison.
            if (licenseBytes == null) {
                return status;
            }
            if (!LicenseKeyCodec.v(licenseBytes[5])) {
                return status;
            }
            // For example, bytes '2' and '0' give 10*2 + 0 = 20, so a request for version 20
            // returns 0 from the base entry.
            if (version == 10 * (licenseBytes[6] - 48) + (licenseBytes[7] - 48)) {
                return 0;
            }
            // previous is always 0 at this point, because every nonzero base status has already
            // returned.
            Int32 previous = status;
            key = key + "\\" + version;
            status = ReadLicenseEntry(key, cipherKey, ref license, ref licenseBytes);
            if (status != 0) {
                // A status of 5 from the versioned subkey returns 0 from here, while any other
                // failure is passed on.
                if (status == 5) {
                    return previous;
                }
                return status;
            }
            // An entry found under the versioned subkey must pass v (otherwise 10) and must carry
            // the requested version in its digits (otherwise 11).
            if (!LicenseKeyCodec.v(licenseBytes[5])) {
                return 10;
            }
            if (version != 10 * (licenseBytes[6] - 48) + (licenseBytes[7] - 48)) {
                return 11;
            }
            return 0;
        }

        /// <summary>
        /// Discards the license string and the days-left count and returns only the message. A
        /// license exception is thrown when the stored license is not valid.
        /// </summary>
        internal static String GetLicenseMessage(Int32 version, Type type, ref Int32 status) {
            String license = null;
            String result = GetLicenseMessageWithFlag(version, type, ref status, ref license, true);
            return result;
        }

        internal static String GetLicenseMessageWithFlag(Int32 version, Type type, ref Int32 status, ref string license, bool encrypt) {
            int daysLeft = -1;
            string result = GetLicenseMessageFull(version, type, ref status, ref license, true, ref daysLeft);
            return result;
        }

        /// <summary>
        /// The trial and beta flags go into locals and are discarded; only the message, status,
        /// license and days-left values reach the caller.
        /// </summary>
        internal static String GetLicenseMessageFull(Int32 version, Type type, ref Int32 status, ref string license, bool encrypt, ref Int32 daysLeft) {
            bool trial = false;
            bool beta = false;
            string result = BuildLicenseMessage(version, type, ref status, ref license, true, ref daysLeft, ref trial, ref beta);
            return result;
        }

        /// <summary>
        /// Throws a license exception for any nonzero status. On success it returns a message
        /// chosen by encrypt and by byte 5 of the license. The status, trial flag and days-left
        /// count are written through ref arguments before any throw, so callers that catch the
        /// exception can still read them.
        /// </summary>
        internal static String BuildLicenseMessage(Int32 version, Type type, ref Int32 status, ref string license, bool encrypt, ref Int32 daysLeft, ref bool trial, ref bool beta) {
            string message = "";
            byte[] registryKey = new byte[16];
            FillRegistryKey(registryKey);
            // Reset to -1 so that a failed read leaves days-left at -1.
            daysLeft = -1;
            byte[] licenseBytes = null;
            status = ReadVersionedLicense("SOFTWARE\\CData\\RT\\EERFA", registryKey, version, ref license, ref licenseBytes);
            // The trial flag is worked out before the status check, so it is set even on the
            // failure path.
            trial = licenseBytes != null && licenseBytes.Length > 5 && LicenseKeyCodec.h(licenseBytes[5]);
            if (status != 0) {
                // The letter code is 'A' plus the status: 6 gives 'G', 8 gives 'I', and 11 gives
                // 'L'.
                char code = (char)(65 + status);
                string nodeId = LicenseKeyCodec.r();
                string product = "CData ADO.NET Provider for Elasticsearch 2020";
                string site = "www.provider.example";
                string email = "support@provider.example";
                switch (status) {
                    case 8:
                        message = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
                        break;
                    case 9:
                        message = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
                        break;
                    default:
                        message = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
                        break;
                }
                // The message placeholders {0} to {4} are filled in order from the five-element
                // array. The same letter is also added to the error type text.
                throw ErrorFactory.o("LicenseException:" + code, message, new object[5] { product, site, email, code, nodeId });
            }
            // Only reached with status 0, so licenseBytes has been filled by ReadLicenseEntry.
            daysLeft = LicenseKeyCodec.e(licenseBytes);
            // With encrypt off, a trial license reports its remaining days and any other license
            // returns its raw string.
            if (!encrypt) {
                if (LicenseKeyCodec.h(licenseBytes[5])) {
                    message = "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
                } else {
                    message = license;
                }
            } else if (Environment.OSVersion.Platform == PlatformID.WinCE) {
                message = null;
            } else if (LicenseKeyCodec.h(licenseBytes[5])) {
                message = null;
            } else if (!LicenseKeyCodec.F(licenseBytes[5])) {
                message = null;
            } else {
                byte[] cipherKey = new byte[16];
                FillCipherKey(cipherKey);
                byte[] encrypted = new byte[129];
                // The license is padded with 43 spaces and a NUL. The output buffer is 129 bytes,
                // and its first 128 bytes are turned into the message by q.
                String padded = license + "                                           " + '\0';
                LicenseKeyCodec.v(encrypted, StringBytes.S(padded), cipherKey);
                message = LicenseKeyCodec.q(encrypted, 0, 128);
            }
            return message;
        }

        /// <summary>
        /// Builds a readable summary without throwing. For example, an expired trial makes
        /// BuildLicenseMessage throw, but trial is already true and days-left stays -1, so the
        /// result is "Limited Trial Version - EXPIRED".
        /// </summary>
        internal static String GetLicenseStatus() {
            String license = null;
            bool trial = false;
            bool beta = false;
            int status = -1;
            int daysLeft = -1;
            try {
                // Uses version 0 with encrypt off. The exception is swallowed because status,
                // trial and days-left have already been written through ref.
                BuildLicenseMessage(0, null, ref status, ref license, false, ref daysLeft, ref trial, ref beta);
            } catch (Exception) {
            }
            String result;
            if (beta) {
                if (daysLeft > 0) {
                    result = "Limited Beta Version - EXPIRING BETA [" + daysLeft + " DAYS LEFT]";
                } else {
                    result = "Limited Beta Version - EXPIRED";
                }
            } else if (trial) {
                if (daysLeft > 0) {
                    result = "Limited Trial Version - EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
                } else {
                    result = "Limited Trial Version - EXPIRED";
                }
            } else if (status == 0) {
                string description = GetLicenseDescription(license);
                if (description != null) {
                    result = description;
                } else {
                    result = "Unknown License";
                }
            } else {
                result = "No License";
            }
            return result;
        }

        /// <summary>
        /// Maps five characters of a license string to a readable edition description, or returns
        /// null when the string is null, too short or unknown. The table holds 382 strings, that is
        /// 191 pairs of code and description.
        /// </summary>
        internal static string GetLicenseDescription(string license) {
            Int32 start = 5;
            Int32 length = 5;
            string[] descriptions = new string[382] {
        "ANXRF","SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "FNXRF","SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "CNXRF","SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "AYSTD","SINGLE DEVELOPER SUBSCRIPTION - INTERNAL DISTRIBUTION",
        "APSTD","SINGLE DEVELOPER - INTERNAL DISTRIBUTION",
        "AYPRO","SINGLE DEVELOPER SUBSCRIPTION - ROYALTY FREE",
        "AYENT","CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
        "SPENT","SINGLE MACHINE - ENTERPRISE EDITION",
        "SPPRO","SINGLE MACHINE - PROFESSIONAL EDITION",
        "SPSTD","SINGLE MACHINE - STANDARD EDITION",
        "SU001","1 USER LICENSE",
        "SU005","5 USER LICENSE",
        "SU010","10 USER LICENSE",
        "SU025","25 USER LICENSE",
        "SU050","50 USER LICENSE",
        "SU100","100 USER LICENSE",
        "SU999","UNLIMITED USER LICENSE",
        "SYSTR","SINGLE MACHINE SUBSCRIPTION - STARTER EDITION",
        "SYBAS","SINGLE MACHINE SUBSCRIPTION - BASIC EDITION",
        "SYENT","SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION",
        "SYFRE","FREE SINGLE MACHINE LICENSE",
        "SYPRO","SINGLE MACHINE SUBSCRIPTION - PROFESSIONAL EDITION",
        "SYSRV","SINGLE SERVER SUBSCRIPTION",
        "AYSRV","SINGLE SERVER CLOUD SUBSCRIPTION",
        "S1SRV","SINGLE SERVER LICENSE",
        "SYSTD","SINGLE MACHINE SUBSCRIPTION - STANDARD EDITION",
        "UESUB","ENTERPRISE SUBSCRIPTION - SINGLE USER",
        "UPSUB","PROFESSIONAL SUBSCRIPTION - SINGLE USER",
        "VNXRF","ROYALTY-FREE LICENSE - PERPETUAL RUNTIME",
        "DNXRF","SINGLE DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "ARF4D","FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "DRF4D","FOUR DEVELOPER SUBSCRIPTION - ROYALTY-FREE LICENSE",
        "SYE01","SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
        "SYE02","SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
        "SYE05","SINGLE MACHINE SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
        "AYE01","CLOUD SUBSCRIPTION - ENTERPRISE EDITION (10 CONNECTIONS)",
        "AYE02","CLOUD SUBSCRIPTION - ENTERPRISE EDITION (20 CONNECTIONS)",
        "AYE05","CLOUD SUBSCRIPTION - ENTERPRISE EDITION (50 CONNECTIONS)",
        "M1SRV","CLOUD LICENSE",
        "MYAPT","FREE 1 PORT SUBSCRIPTION",
        "MYENT","CLOUD SUBSCRIPTION - ENTERPRISE EDITION",
        "MYPRO","CLOUD SUBSCRIPTION - PROFESSIONAL EDITION",
        "MYPRT","FREE 1 AS2 PORT SUBSCRIPTION",
        "SC001","1 CONNECTION LICENSE",
        "SC002","2 CONNECTION LICENSE",
        "SC005","5 CONNECTION LICENSE",
        "SC010","10 CONNECTION LICENSE",
        "SC025","25 CONNECTION LICENSE",
        "SC050","50 CONNECTION LICENSE",
        "SC100","100 CONNECTION LICENSE",
        "SC999","UNLIMITED CONNECTION LICENSE",
        "SFREE","FREE SINGLE MACHINE LICENSE",
        "SH001","1 HOST LICENSE",
        "SH002","2 HOST LICENSE",
        "SH005","5 HOST LICENSE",
        "SH010","10 HOST LICENSE",
        "SH025","25 HOST LICENSE",
        "SH050","50 HOST LICENSE",
        "SH100","100 HOST LICENSE",
        "SH999","UNLIMITED HOST LICENSE",
        "SM002","2 MACHINE LICENSE",
        "SM005","5 MACHINE LICENSE",
        "SM010","10 MACHINE LICENSE",
        "SM050","50 MACHINE LICENSE",
        "SM100","100 MACHINE LICENSE",
        "SM250","250 MACHINE LICENSE",
        "SM500","500 MACHINE LICENSE",
        "SM999","1000 MACHINE LICENSE",
        "SN001","SINGLE SERVER LICENSE - 1 CONNECTION",
        "SN005","SINGLE SERVER LICENSE - 5 CONNECTIONS",
        "SN010","SINGLE SERVER LICENSE - 10 CONNECTIONS",
        "SN025","SINGLE SERVER LICENSE - 25 CONNECTIONS",
        "SN050","SINGLE SERVER LICENSE - 50 CONNECTIONS",
        "SN100","SINGLE SERVER LICENSE - 100 CONNECTIONS",
        "SN999","SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
        "SP001","1 PORT LICENSE",
        "SP002","2 PORT LICENSE",
        "SP005","5 PORT LICENSE",
        "SP010","10 PORT LICENSE",
        "SP025","25 PORT LICENSE",
        "SP050","50 PORT LICENSE",
        "SP100","100 PORT LICENSE",
        "SP999","UNLIMITED PORT LICENSE",
        "SY001","1 CONNECTION SUBSCRIPTION",
        "SY002","2 CONNECTION SUBSCRIPTION",
        "SY005","5 CONNECTION SUBSCRIPTION",
        "SY010","10 CONNECTION SUBSCRIPTION",
        "SY025","25 CONNECTION SUBSCRIPTION",
        "SY050","50 CONNECTION SUBSCRIPTION",
        "SY100","100 CONNECTION SUBSCRIPTION",
        "SY999","UNLIMITED CONNECTION SUBSCRIPTION",
        "MYFRE","FREE SINGLE SERVER SUBSCRIPTION (CORE EDITION)",
        "MCFRE","FREE SINGLE SERVER LICENSE (CORE EDITION)",
        "MTAPT","FREE 1 PORT LICENSE (MFT EDITION)",
        "SY1SV","SINGLE SERVER SUBSCRIPTION (CORE ENTERPRISE EDITION)",
        "AY1SV","SINGLE SERVER CLOUD SUBSCRIPTION (CORE ENTERPRISE EDITION)",
        "PY4CP","4 CPU SUBSCRIPTION (CORE ENTERPRISE EDITION)",
        "SC1SV","SINGLE SERVER LICENSE (CORE ENTERPRISE EDITION)",
        "AC1SV","SINGLE SERVER CLOUD LICENSE (CORE ENTERPRISE EDITION)",
        "ST001","1 CONNECTION LICENSE (MFT EDITION)",
        "ST010","10 CONNECTION LICENSE (MFT EDITION)",
        "ST999","UNLIMITED CONNECTION LICENSE (MFT EDITION)",
        "AT001","1 CONNECTION CLOUD LICENSE (MFT EDITION)",
        "AT010","10 CONNECTION CLOUD LICENSE (MFT EDITION)",
        "AT999","UNLIMITED CONNECTION CLOUD LICENSE (MFT EDITION)",
        "SE001","1 CONNECTION LICENSE (EDI EDITION)",
        "SE010","10 CONNECTION LICENSE (EDI EDITION)",
        "SE999","UNLIMITED CONNECTION LICENSE (EDI EDITION)",
        "AE001","1 CONNECTION CLOUD LICENSE (EDI EDITION)",
        "AE010","10 CONNECTION CLOUD LICENSE (EDI EDITION)",
        "AE999","UNLIMITED CONNECTION CLOUD LICENSE (EDI EDITION)",
        "SA001","1 CONNECTION LICENSE (ENTERPRISE EDITION)",
        "SA010","10 CONNECTION LICENSE (ENTERPRISE EDITION)",
        "SA025","25 CONNECTION LICENSE (ENTERPRISE EDITION)",
        "SA100","100 CONNECTION LICENSE (ENTERPRISE EDITION)",
        "SA999","UNLIMITED CONNECTION LICENSE (ENTERPRISE EDITION)",
        "AA001","1 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
        "AA010","10 CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
        "AA999","UNLIMITED CONNECTION CLOUD LICENSE (ENTERPRISE EDITION)",
        "A1110","PREMIUM SUPPORT - SINGLE DEVELOPER",
        "A1SUB","SUBSCRIPTION LICENSE - SINGLE DEVELOPER",
        "A1TPR","SINGLE TRADING PARTNER ROYALTY-FREE LICENSE",
        "AENTP","ENTERPRISE LICENSE",
        "AINDI","INDIE LICENSE",
        "ARFSG","SINGLE GATEWAY - ROYALTY-FREE",
        "ASITE","SITE LICENSE",
        "ATEAM","TEAM LICENSE",
        "ASRRF","ROYALTY-FREE LICENSE - SERVER DEPLOYMENT",
        "AY001","1 CONNECTION CLOUD SUBSCRIPTION",
        "AY002","2 CONNECTION CLOUD SUBSCRIPTION",
        "AY005","5 CONNECTION CLOUD SUBSCRIPTION",
        "AY010","10 CONNECTION CLOUD SUBSCRIPTION",
        "AY025","25 CONNECTION CLOUD SUBSCRIPTION",
        "AY050","50 CONNECTION CLOUD SUBSCRIPTION",
        "AY100","100 CONNECTION CLOUD SUBSCRIPTION",
        "AY999","UNLIMITED CONNECTION CLOUD SUBSCRIPTION",
        "B1CPU","SINGLE CPU SERVER LICENSE (*)",
        "B2CPU","TWO CPU SERVER LICENSE (*)",
        "B4CPU","FOUR CPU SERVER LICENSE (*)",
        "B8CPU","EIGHT CPU SERVER LICENSE (*)",
        "BXCPU","SINGLE SERVER LICENSE (UNLIMITED CPUs) (*)",
        "C0000","SINGLE COMPONENT LICENSE",
        "F0000","SINGLE COMPONENT LICENSE",
        "P1CPU","SINGLE CPU SERVER LICENSE",
        "P1DEV","SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
        "P1MAC","SINGLE WORKSTATION LICENSE",
        "P1TPR","SINGLE TRADING PARTNER LICENSE",
        "P2CPU","TWO CPU SERVER LICENSE",
        "P2STD","BIZTALK STANDARD LICENSE",
        "P4CPU","FOUR CPU SERVER LICENSE",
        "P8CPU","EIGHT CPU SERVER LICENSE",
        "PSTRT","STARTER PACK LICENSE",
        "S1CPU","SINGLE CPU LICENSE",
        "S1DEV","SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
        "S1DSK","SINGLE DEVELOPER NO DEPLOYMENT - DESKTOP LICENSE",
        "S1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "S1MAC","SINGLE MACHINE LICENSE",
        "S1MER","SINGLE MERCHANT LICENSE",
        "S1PER","PERSONAL LICENSE",
        "S1SRG","SINGLE GATEWAY - SINGLE SERVER",
        "S1SUB","SINGLE SERVER LICENSE - UNLIMITED CONNECTIONS",
        "S2SRV","2 SERVER LICENSE",
        "SR001","1 USER LICENSE WITH REMOTE ACCESS",
        "SR005","5 USER LICENSE WITH REMOTE ACCESS",
        "SR010","10 USER LICENSE WITH REMOTE ACCESS",
        "SR025","25 USER LICENSE WITH REMOTE ACCESS",
        "SR050","50 USER LICENSE WITH REMOTE ACCESS",
        "SR100","100 USER LICENSE WITH REMOTE ACCESS",
        "SR999","UNLIMITED USER LICENSE WITH REMOTE ACCESS",
        "E1DEV","SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
        "E1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "E1SRV","SINGLE SERVER LICENSE",
        "E1MAC","SINGLE MACHINE LICENSE",
        "EM010","10 MACHINE LICENSE",
        "T1DEV","SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
        "T1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "T1SRV","SINGLE SERVER LICENSE",
        "T1MAC","SINGLE MACHINE LICENSE",
        "G1DEV","SINGLE DEVELOPER LICENSE - NO DEPLOYMENT",
        "G1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "G1SRV","SINGLE SERVER LICENSE",
        "G1MAC","SINGLE MACHINE LICENSE",
        "S1DWK","SINGLE DEVELOPMENT WORKSTATION",
        "E1DWK","SINGLE DEVELOPMENT WORKSTATION",
        "T0000","SINGLE PROTOCOL LICENSE",
        "G0000","SINGLE PROTOCOL LICENSE",
        "Y0000","ONE YEAR SUBSCRIPTION",
        "A1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "F1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "C1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY",
        "D1NTR","SINGLE DEVELOPER LICENSE - INTERNAL DEPLOYMENT ONLY"};

            // The license must be longer than ten characters, so that characters 5 through 9
            // exist.
            if (license != null && license.Length > start + length) {
                // When character 6 is 'S' or 'Z' and character 7 is 'U', the code is read from
                // position 11 instead of 5.
                if (license.Length > 6 && (license[6] == 'S' || license[6] == 'Z') && license[7] == 'U') {
                    start = 11;
                }

                string edition = license.Substring(start, length);
                // A linear scan over the codes at even indexes; the first code for which sx is
                // true wins. Several codes share the same description.
                for (int index = 0; index < descriptions.Length; index += 2) {
                    if (StringUtil.sx(descriptions[index], edition)) {
                        string description = descriptions[index + 1];
                        return description;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gives false for every serial in its current form.
        /// </summary>
        private static bool IsTelemetryDisabled(string serial) {
            Boolean disabled = false;

            return disabled;
        }
    }
}
