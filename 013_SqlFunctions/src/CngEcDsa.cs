/*
 * Implements ECDSA key handling, signing and verification for three curves numbered 0, 1 and 2.
 * The work is done either through the Windows CNG key storage provider in ncrypt.dll or through
 * managed big-number arithmetic, and the useCng flag picks between them. Key material lives in
 * privateKey, publicX, publicY and curveId. ExportParameters generates a pair on first use while
 * publicX is null, and ImportParameters or ImportCngKeyBlob fill the fields from outside. Signing
 * and verifying through CNG rebuild a key blob from those fields, import it into a newly opened
 * provider and free both handles before returning. Static helpers translate between curve objects,
 * ids, OIDs, CNG algorithm names and coordinate sizes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Sealed EcDsaBase implementation whose whole state is the key and option fields below. No
    /// native handle survives between calls, because each CNG method opens and frees its own
    /// handles.
    /// </summary>
    internal sealed class CngEcDsa : EcDsaBase
    {
        /// <summary>
        /// Each ncrypt binding returns a status where 0 means success. Every caller passes a
        /// nonzero status to CheckStatus, which throws, except for two cases: VerifyHashCng treats
        /// a nonzero status from NCryptVerifySignature as a failed check, and FreeHandle ignores
        /// what NCryptFreeObject returns.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
        static extern uint NCryptOpenStorageProvider(out IntPtr p0, string p1, int p2);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptCreatePersistedKey(IntPtr p0, out IntPtr p1, string p2, string p3, int p4, int p5);
        
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
        static extern uint NCryptSetProperty(IntPtr p0, string p1, byte[] p2, int p3, uint p4);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptFinalizeKey(IntPtr p0, int p1);

        /// <summary>
        /// GenerateKeyCng calls this twice: first with a null buffer so that only the size comes
        /// back in the out parameter, then with a buffer of exactly that size.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptExportKey(IntPtr p0, IntPtr p1, string p2, IntPtr p3, byte[] p4, int p5, out int p6, int p7);

        /// <summary>
        /// Used with the same two-call pattern as NCryptExportKey: the first call only reports the
        /// signature length, and the second fills a buffer of that length.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
        static extern uint NCryptSignHash(IntPtr p0, IntPtr p1, byte[] p2, int p3, byte[] p4, int p5, out int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
        static extern uint NCryptVerifySignature(IntPtr p0, IntPtr p1, byte[] p2, int p3, byte[] p4, int p5, int p6);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
        static extern uint NCryptImportKey(IntPtr p0, IntPtr p1, string p2, IntPtr p3, out IntPtr p4, byte[] p5, int p6, int p7);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.Unicode)]
        static extern uint NCryptFreeObject(IntPtr p0);

        /// <summary>
        /// Compares six byte arrays of the given curve with the same six arrays of each of the
        /// static curves d, buc and bud, in that order. The first curve that matches on all six
        /// gives 0, 1 or 2, and a curve that matches none gives -1. These ids are the same ones
        /// read by CurveFromId, OidFromCurveId, KeySizeBits and CngAlgorithmName.
        /// </summary>
        public static int CurveIdOf(EccCurve curve)
        {
            if (BytesEqual(curve.bue, EccCurve.d.bue) && BytesEqual(curve.J, EccCurve.d.J) && BytesEqual(curve.buf, EccCurve.d.buf)
                && BytesEqual(curve.bug, EccCurve.d.bug) && BytesEqual(curve.buh, EccCurve.d.buh) && BytesEqual(curve.t, EccCurve.d.t))
            {
                return 0;
            }

            if (BytesEqual(curve.bue, EccCurve.buc.bue) && BytesEqual(curve.J, EccCurve.buc.J) && BytesEqual(curve.buf, EccCurve.buc.buf)
                && BytesEqual(curve.bug, EccCurve.buc.bug) && BytesEqual(curve.buh, EccCurve.buc.buh) && BytesEqual(curve.t, EccCurve.buc.t))
            {
                return 1;
            }

            if (BytesEqual(curve.bue, EccCurve.bud.bue) && BytesEqual(curve.J, EccCurve.bud.J) && BytesEqual(curve.buf, EccCurve.bud.buf)
                && BytesEqual(curve.bug, EccCurve.bud.bug) && BytesEqual(curve.buh, EccCurve.bud.buh) && BytesEqual(curve.t, EccCurve.bud.t))
            {
                return 2;
            }

            return -1;
        }

        /// <summary>
        /// 比较
        /// </summary> 
        private static bool BytesEqual(byte[] left, byte[] right)
        {
            // The same reference, including both arguments being null, counts as equal without
            // looking at any content.
            if (left == right)
                return true;
            if (left == null || right == null)
                return false;

            // Both arrays are non-null at this point, and the comparison of their contents is
            // handed to the ByteBuffer and CryptoHelper helpers.
            return ByteBuffer.x(CryptoHelper.s(left), CryptoHelper.s(right));
        }

        /// <summary>
        /// Inverse of CurveIdOf for ids 0 to 2. Any other id gives null, so callers must check for
        /// null before using the curve.
        /// </summary>
        public static EccCurve CurveFromId(int id)
        {
            if (id == 0)
                return EccCurve.d;
            if (id == 1)
                return EccCurve.buc;
            if (id == 2)
                return EccCurve.bud;
            return null;
        }

        /// <summary>
        /// Maps an OID string to the curve id used throughout this class, comparing through
        /// Utf8Encoder.FW. OidFromCurveId gives the reverse mapping with the same three strings,
        /// and an unrecognised OID gives -1.
        /// </summary>
        public static int CurveIdFromOid(string oid)
        {
            if (Utf8Encoder.FW(oid, "1.2.840.10045.3.1.7"))
                return 0;
            if (Utf8Encoder.FW(oid, "1.3.132.0.34"))
                return 1;
            if (Utf8Encoder.FW(oid, "1.3.132.0.35"))
                return 2;
            return -1;
        }

        /// <summary>
        /// Reverse of CurveIdFromOid. An id outside 0 to 2 gives an empty string rather than null.
        /// </summary>
        public static string OidFromCurveId(int id)
        {
            if (id == 0)
                return "1.2.840.10045.3.1.7";
            if (id == 1)
                return "1.3.132.0.34";
            if (id == 2)
                return "1.3.132.0.35";
            return "";
        }

        /// <summary>
        /// BuildKeyBlob uses the result as nLength, the number of bytes each of X, Y and d takes in
        /// a CNG key blob. The values 32, 48 and 66 match the field sizes listed in BuildKeyBlob's
        /// structure comment, and -1 comes back for an unknown id.
        /// </summary>
        public static int KeySizeBits(int id)
        {
            if (id == 0)
                return 32;
            if (id == 1)
                return 48;
            if (id == 2)
                return 66;
            return -1;
        }

        /// <summary>
        /// Splits a point encoding into X and Y, allowing one extra leading zero byte before the
        /// 0x04 marker. x and y must already be allocated with at least half bytes each, because
        /// the method copies into them and does not resize them. Any byte other than 0x04 at the
        /// marker position throws.
        /// </summary>
        public static void DecodeUncompressedPoint(byte[] encoded, ref byte[] x, ref byte[] y)
        {
            int offset = 0;
            if (encoded[0] == 0)
            {
                offset++;
            }

            if (encoded[offset] != 0x04)
            {
                throw new ExceptionFormatter("Unsupported compressed point.");
            }
            else
            {
                // half always comes from the full array length minus one. A 65-byte input that
                // starts with 0x04 gives half 32, so X is copied from bytes 1 to 32 and Y from
                // bytes 33 to 64.
                int half = (encoded.Length - 1) / 2;
                SystemUtil.CopyArray(encoded, offset + 1, x, 0, half);
                SystemUtil.CopyArray(encoded, offset + 1 + half, y, 0, half);
            }
        }

        public static string KdfHashName = "HASH";
        public static string KdfHmacName = "HMAC";
        public static string KdfTlsPrfName = "TLS_PRF";
        public static string KdfConcatName = "SP800_56A_CONCAT";
        public static int ReservedMode0 = 0;
        public static int ReservedMode1 = 1;
        public static int ReservedMode2 = 2;
        public static int ReservedMode3 = 3;
        public static int ReservedMode4 = 4;
        public static int ReservedMode5 = 5;
        public static int ReservedMode8 = 8;
        public static int ReservedMode9 = 9;
        public static int ReservedMode10 = 10;
        public static int ReservedMode11 = 11;
        public static int ReservedMode12 = 12;
        /// <summary>
        /// CngAlgorithmName returns these CNG algorithm names for curve ids 0, 1 and 2, and
        /// GenerateKeyCng passes the result to NCryptCreatePersistedKey.
        /// </summary>
        static string P256AlgorithmName = "ECDSA_P256";
        static string P384AlgorithmName = "ECDSA_P384";
        static string P521AlgorithmName = "ECDSA_P521";
        /// <summary>
        /// OpenProvider opens this named storage provider for every CNG operation.
        /// </summary>
        static string ProviderName = "Microsoft Software Key Storage Provider";
        /// <summary>
        /// GenerateKeyCng writes this as a four-byte value, through BitConverter, into the key's
        /// Export Policy property before finalizing the key. That setting is what lets the later
        /// ECCPRIVATEBLOB export return the private scalar.
        /// </summary>
        static int AllowPlaintextExport = 2;

        /// <summary>
        /// Key material held as byte arrays. A null publicX means no key yet: ExportParameters
        /// generates one in that case, and SignHash and VerifyHash refuse to run without both
        /// coordinates.
        /// </summary>
        private byte[] privateKey = null;
        private byte[] publicX = null;
        private byte[] publicY = null;
        /// <summary>
        /// Only the managed path reads this field. CNG key generation leaves it untouched, and
        /// EnsureCurve creates or adjusts it from curveId before managed signing or verifying.
        /// </summary>
        private EccCurve curve = null;
        /// <summary>
        /// Defaults to true. In SignHashManaged it selects both the digest handling and the r||s
        /// output form, and in VerifyHashManaged it takes part, together with the detected DER
        /// form, in choosing the digest handling.
        /// </summary>
        private bool rawSignature = true;
        /// <summary>
        /// When true, ValidateCurve also runs ValidateKeyPoints on the stored key before managed
        /// signing or verifying. It defaults to false.
        /// </summary>
        private bool validateKey = false;
        /// <summary>
        /// Curve index 0, 1 or 2, shared by every helper that maps ids. It picks the CNG algorithm
        /// name, the blob magic digit and coordinate size, and the curve that EnsureCurve loads.
        /// </summary>
        private int curveId;
        /// <summary>
        /// Chooses CNG or managed arithmetic in ExportParameters, SignHash and VerifyHash.
        /// </summary>
        private bool useCng;

        /// <summary>
        /// A new instance starts on curve 0 with the CNG path. Until a key is imported, its first
        /// ExportParameters call therefore creates an ECDSA_P256 key in the provider.
        /// </summary>
        public CngEcDsa()
        {
            curveId = 0;
            this.useCng = true;
        }

        /// <summary>
        /// Returns the current key as a Mod, generating a key first only when publicX is null. The
        /// returned Mod carries the instance's arrays themselves, not copies, and carries the
        /// private scalar only when includePrivate is set.
        /// </summary>
        public override Mod ExportParameters(bool includePrivate)
        {
            Mod result;

            if (publicX == null)
            {
                // The CNG generation path fills privateKey, publicX and publicY from an exported
                // blob but does not set curve.
                if (useCng)
                {
                    GenerateKeyCng();
                }
                else
                {
                    // The managed path lets GenerateKeyPair fill a Mod seeded with curveId, then
                    // takes from it the two coordinates, the scalar and the curve object that
                    // GenerateKeyPair may have created.
                    Mod generated = new Mod();
                    generated.e = curveId;
                    GenerateKeyPair(generated);

                    publicX = generated.s;
                    publicY = generated.V;
                    privateKey = generated.G;
                    curve = generated.E;
                }
            }

            Mod parameters = new Mod();
            parameters.e = curveId;
            parameters.s = publicX;
            parameters.V = publicY;

            // With includePrivate false, G is left unset on the new Mod, so the private scalar
            // does not leave the instance.
            if (includePrivate)
            {
                parameters.G = privateKey;
            }

            result = parameters;

            return result;
        }

        /// <summary>
        /// Replaces the key with copies of the caller's arrays, so later changes to the caller's
        /// Mod do not reach this instance. curveId and curve are taken from the Mod as given.
        /// </summary>
        public override void ImportParameters(Mod parameters)
        {
            // A missing X or Y is rejected, and so is one for which z() on its unsigned BigInteger
            // form yields 0, before any field is overwritten.
            if (parameters.s == null || new BigInteger(1, parameters.s).z() == 0 || (parameters.V == null || new BigInteger(1, parameters.V).z() == 0))
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }

            publicX = new byte[parameters.s.Length];
            SystemUtil.CopyArray(parameters.s, 0, publicX, 0, publicX.Length);

            publicY = new byte[parameters.V.Length];
            SystemUtil.CopyArray(parameters.V, 0, publicY, 0, publicY.Length);

            // The private scalar is optional. When G is null, no new scalar is copied and any
            // earlier privateKey stays in place.
            if (parameters.G != null)
            {
                privateKey = new byte[parameters.G.Length];
                SystemUtil.CopyArray(parameters.G, 0, privateKey, 0, privateKey.Length);
            }

            // curve may be null or may belong to another id here. EnsureCurve builds or reloads it
            // from curveId before managed use.
            curveId = parameters.e;
            curve = parameters.E;
        }

        /// <summary>
        /// Hashes data with the algorithm resolved by GetHashAlgorithm and signs that digest
        /// through SignHash, so the argument checks of both methods apply.
        /// </summary>
        public byte[] SignData(byte[] data, object hashAlgorithm)
        {
            var halg = GetHashAlgorithm(hashAlgorithm);
            var signature = this.SignHash(halg.ComputeHash(data));

            return signature;
        }

        /// <summary>
        /// Checks run in a fixed order: the digest, then both public coordinates, then the private
        /// scalar. Only after all three pass is the digest handed to the CNG or managed signer
        /// selected by useCng.
        /// </summary>
        public byte[] SignHash(byte[] hash)
        {
            byte[] result;

            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }

            if (publicX == null || publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }

            if (privateKey == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }

            if (this.useCng)
            {
                result = SignHashCng(hash);
            }
            else
            {
                result = SignHashManaged(hash);
            }

            return result;
        }

        /// <summary>
        /// Verification needs only the public coordinates. Null inputs throw, and a missing key
        /// throws instead of returning false.
        /// </summary>
        public bool VerifyHash(byte[] hash, byte[] signature)
        {
            bool result;

            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }

            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }

            if (publicX == null || publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }

            if (this.useCng)
            {
                result = this.VerifyHashCng(hash, signature);
            }
            else
            {
                result = this.VerifyHashManaged(hash, signature);
            }

            return result;
        }

        /// <summary>
        /// Reads a CNG ECC blob laid out as an 8-byte header followed by X, Y and, for a private
        /// blob, d. All three parts have the same size, derived from the blob length. The results
        /// overwrite publicX and publicY, and also privateKey when the blob is private. curveId is
        /// left as it is.
        /// </summary>
        public void ImportCngKeyBlob(byte[] blob)
        {
            // In BuildKeyBlob the magic digit at index 3 is odd for public blobs and even for
            // private ones, so an even byte here means d is present.
            bool hasPrivate = ((blob[3] % 2) == 0);
            int numBlocks = (hasPrivate ? 3 : 2);
            // A private P-256 blob is 8 + 3*32 = 104 bytes, which gives nSize (104-8)/3 = 32. A
            // private P-521 blob is 8 + 3*66 = 206 bytes, which gives 66.
            int nSize = (blob.Length - 8) / numBlocks;

            // Blobs whose parts would be shorter than 32 bytes, the smallest coordinate size in
            // KeySizeBits, are rejected before anything is allocated.
            if (nSize < 32)
                throw new ExceptionFormatter("Invalid CNGKey");

            publicX = new byte[nSize];
            publicY = new byte[nSize];

            int offset = 8; // Skip magic / count
            SystemUtil.CopyArray(blob, offset, publicX, 0, publicX.Length);
            offset += nSize;

            SystemUtil.CopyArray(blob, offset, publicY, 0, publicY.Length);
            // d follows Y directly, one more nSize step in from the start of Y.
            if (hasPrivate)
            {
                privateKey = new byte[nSize];
                offset += nSize;
                SystemUtil.CopyArray(blob, offset, privateKey, 0, privateKey.Length);
            }
        }

        /// <returns>An ECC key blob</returns>
        private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] d, bool isPrivate, bool isEcdh)
        {
            /*
            typedef struct _BCRYPT_ECCKEY_BLOB{
                ULONG   dwMagic;
                ULONG   cbKey;
                UCHAR   X[cbKey];
                UCHAR   Y[cbKey];
                // For Private keys only
                UCHAR   d[cbKey];
            } BCRYPT_ECCKEY_BLOB;

            For clarity, "d" is the secret, and Q = (X,Y) = d*P is the public key.
            X and Y must be zero-extended to the byte-size of the curve's underlying field:
            - 32 for NIST P-256
            - 48 for NIST P-384
            - 66 for NIST P-521
            */

            // Header
            TextBuilder ms = new TextBuilder();
            // The four magic bytes are written as "EC", then 'S' for signing or 'K' for key
            // exchange, then a digit that depends on the curve and on whether d is included.
            ms.uS("EC");
            ms.uS(isEcdh ? 'K' : 'S');

            // KeySizeBits gives the byte width of each coordinate for curveId. Every part below is
            // forced to that width by ToFixedLength.
            int nLength = KeySizeBits(curveId);

            // Each curve takes one pair of digits: 1/2, 3/4 or 5/6, public first and private
            // second. ImportCngKeyBlob relies on this parity.
            if (curveId == 0)
            {
                ms.uS(isPrivate ? "2" : "1");
            }
            else if (curveId == 1)
            {
                ms.uS(isPrivate ? "4" : "3");
            }
            else if (curveId == 2)
            {
                ms.uS(isPrivate ? "6" : "5");
            }
            else
            {
                // An id outside 0 to 2 throws here, before any key bytes are written.
                throw new ExceptionFormatter(702, "Not supported curve.");
            }

            // The cbKey header field is produced from nLength by Utf8Encoder.Fk. X and Y then
            // follow, each resized to nLength bytes.
            ms.uS(Utf8Encoder.Fk(nLength, 4));
            ms.uS(ToFixedLength(x, nLength)); // X
            ms.uS(ToFixedLength(y, nLength)); // Y

            // d is written only when isPrivate is set. VerifyHashCng passes privateKey with
            // isPrivate false, so a verification blob never contains it.
            if (isPrivate)
            {
                ms.uS(ToFixedLength(d, nLength)); // d
            }

            byte[] result = ms.t();

            return result;
        }

        /// <summary>
        /// Makes sure the byte[] is the appropriate size for MS's CNG Blobs.
        /// </summary>
        public static byte[] ToFixedLength(byte[] value, int length)
        {
            // A null value, or a value already at the requested length, comes back as the same
            // array instance.
            if (value == null || value.Length == length)
                return value;

            // Shorter values are padded with zeros on the left, so their numeric value does not
            // change. For example, a 31-byte X with length 32 gets one 0x00 prepended and becomes
            // 32 bytes.
            if (value.Length < length)
            {
                int numPaddingBytes = length - value.Length;

                ByteBuffer ms = new ByteBuffer();
                while (numPaddingBytes-- > 0)
                {
                    ms.f(0x00);
                }

                ms.D(value);

                return ms.x();
            }
            else
            {
                // Strip out any leading 0x00 bytes -> ie, handle mutli byte representation of negative numbers in DER/ASN1
                while (value.Length > length && value[0] == 0x00)
                {
                    // The loop ends as soon as the length is reached or the first byte is not
                    // 0x00. A longer value that starts with a nonzero byte is therefore returned
                    // longer than requested.
                    value = CryptoHelper.s(value);
                }

                return value;
            }
        }

        /// <summary>
        /// Maps curveId to the CNG algorithm name used for key creation, and returns an empty
        /// string for an unknown id.
        /// </summary>
        private string CngAlgorithmName()
        {
            if (curveId == 0)
                return P256AlgorithmName;

            if (curveId == 1)
                return P384AlgorithmName;

            if (curveId == 2)
                return P521AlgorithmName;

            return "";
        }

        /// <summary>
        /// Opens the provider only when the handle is still zero. Callers can therefore pass a
        /// handle that is already open, and it will be kept.
        /// </summary>
        private void OpenProvider(ref IntPtr provider)
        {
            if (provider.Equals(IntPtr.Zero))
            {
                uint status = NCryptOpenStorageProvider(out provider, ProviderName, 0);
                if (status != 0)
                {
                    this.CheckStatus(status);
                }
            }
        }

        /// <summary>
        /// Turns a nonzero ncrypt status into an exception. Known codes get a fixed message, and
        /// any other code is shown in hexadecimal. A status of 0 returns without effect.
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (status == 0)
            {
                return;
            }
            
            if (status == 0x80090026)
            {
                throw new ExceptionFormatter("Inner Error: The supplied handle is invalid.");
            }
            else if (status == 0x80090028 || status == 0x80090029)
            {
                throw new ExceptionFormatter("Inner Error: The buffer supplied to a function was too small.");
            }
            else if (status == 0x80090027)
            {
                throw new ExceptionFormatter("Inner Error: The parameter is incorrect.");
            }
            else
            {
                // Convert.ToString with base 16 writes lowercase digits. Status 0x8009000B, for
                // example, becomes "Inner Error: 0x8009000b".
                throw new ExceptionFormatter("Inner Error: 0x" + Convert.ToString((long)status, 16));
            }
        }

        /// <summary>
        /// Signs through CNG by importing the stored key as a private signing blob and letting
        /// NCryptSignHash produce the signature bytes. Both handles are freed whether or not
        /// signing succeeds.
        /// </summary>
        private byte[] SignHashCng(byte[] hash)
        {
            byte[] result = null;

            IntPtr hProvider = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            // The import runs before the try block. If it throws, control leaves this method
            // before the finally block is reached.
            this.ImportCngKey(publicX, publicY, privateKey, true, false, ref hKey, ref hProvider);

            uint ntStatus = 0;
            int cbSignature = 0;
            try
            {
                // The first call passes a null output buffer, so only cbSignature is filled. The
                // second call writes into an array of exactly that size.
                ntStatus = NCryptSignHash(hKey, IntPtr.Zero, hash, hash.Length, null, 0, out cbSignature, 0);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }

                result = new byte[cbSignature];
                ntStatus = NCryptSignHash(hKey, IntPtr.Zero, hash, hash.Length, result, result.Length, out cbSignature, 0);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }
            }
            finally
            {
                // FreeHandle skips zero handles. The finally block can therefore run after a
                // partial failure without freeing anything twice.
                FreeHandle(ref hProvider);
                FreeHandle(ref hKey);
            }

            return result;
        }

        /// <summary>
        /// Verifies through CNG by importing only the public part. A signature that
        /// NCryptVerifySignature rejects gives false, but a failing key import still throws through
        /// CheckStatus.
        /// </summary>
        private bool VerifyHashCng(byte[] hash, byte[] signature)
        {
            IntPtr hProvider = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            try
            {
                this.ImportCngKey(publicX, publicY, privateKey, false, false, ref hKey, ref hProvider);
                uint ntStatus = NCryptVerifySignature(hKey, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);

                // Any nonzero status counts as a failed check, whatever the reason.
                return ntStatus == 0;
            }
            finally
            {
                FreeHandle(ref hProvider);
                FreeHandle(ref hKey);
            }
        }

        /// <summary>
        /// Creates an ephemeral key for the curve given by curveId, exports it as a private blob
        /// and loads that blob into the instance fields. The steps must run in this order: create,
        /// set the export policy, finalize, export.
        /// </summary>
        private void GenerateKeyCng()
        {
            uint ntStatus = 0;
            IntPtr hProvider = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            try
            {
                OpenProvider(ref hProvider);
                // A null key name asks the provider for a key that is not stored under any name.
                ntStatus = NCryptCreatePersistedKey(hProvider, out hKey, CngAlgorithmName(), null, 0, 0);

                byte[] policy;
                int cbKey;
                byte[] blob;
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }

                policy = BitConverter.GetBytes((int)AllowPlaintextExport);
                // The export policy can be set only before NCryptFinalizeKey. Without it, the
                // ECCPRIVATEBLOB export below would be refused.
                ntStatus = NCryptSetProperty(hKey, "Export Policy", policy, policy.Length, 0x80000000);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }

                ntStatus = NCryptFinalizeKey(hKey, 0);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                    return;
                }

                cbKey = 0;
                // This first export call passes a null buffer and only reports the blob size in
                // cbKey.
                ntStatus = NCryptExportKey(hKey, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out cbKey, 0);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }

                blob = new byte[cbKey];
                ntStatus = NCryptExportKey(hKey, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out cbKey, 0);
                if(ntStatus != 0)
                {
                    this.CheckStatus(ntStatus);
                }

                // The exported blob is private, so ImportCngKeyBlob fills privateKey, publicX and
                // publicY from it.
                ImportCngKeyBlob(blob);
            }finally
            {
                FreeHandle(ref hProvider);
                FreeHandle(ref hKey);
            }
        }

        /// <summary>
        /// Builds a CNG blob from the given parts and imports it, opening the provider first if the
        /// handle is zero. The provider and key handles go back to the caller, which must free
        /// them.
        /// </summary>
        private void ImportCngKey(byte[] x, byte[] y, byte[] d, bool isPrivate, bool isEcdh, ref IntPtr hKey, ref IntPtr hProvider)
        {
            byte[] rgbKey = BuildKeyBlob(x, y, d, isPrivate, isEcdh);
            OpenProvider(ref hProvider);

            // Any key handle passed in is freed before NCryptImportKey overwrites the variable.
            FreeHandle(ref hKey);
            // The blob type must agree with the magic digit that BuildKeyBlob chose from the same
            // isPrivate flag.
            uint ntStatus = NCryptImportKey(hProvider, IntPtr.Zero, isPrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out hKey, rgbKey, rgbKey.Length, 0);
            if(ntStatus != 0)
            {
                this.CheckStatus(ntStatus);
            }
        }

        /// <summary>
        /// Frees a non-zero handle and resets the variable to zero. A second call on the same
        /// variable then does nothing.
        /// </summary>
        private void FreeHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                NCryptFreeObject(handle);
                handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The body is empty, so the XML string is accepted but no instance state changes.
        /// </summary>
        public override void FromXmlString(string xmlString)
        {

        }

        /// <summary>
        /// Returns an empty string for both values of includePrivateParameters.
        /// </summary>
        public override string ToXmlString(bool includePrivateParameters)
        {
            string xml = "";

            return xml;
        }

        /// <summary>
        /// Always reports "ECDsa" as the signature algorithm name.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                return "ECDsa";
            }
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public override string KeyExchangeAlgorithm
        {
            get
            {
                string algorithm = null;

                return algorithm;
            }
        }

        /// <summary>
        /// The finalizer has nothing to release, because no field holds a native handle.
        /// </summary>
        ~CngEcDsa()
        {

        }

        /// <summary>
        /// No field holds a disposable or native resource, so there is nothing to release here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Accepts either an algorithm name, resolved through CryptoHelper.p, or a HashAlgorithm
        /// instance, which is used as given. Null throws ArgumentNullException, and any other type
        /// throws ArgumentException.
        /// </summary>
        private static HashAlgorithm GetHashAlgorithm(object hashAlgorithm)
        {
            HashAlgorithm result;

            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("halg");
            }

            if (hashAlgorithm is string)
            {
                result = CryptoHelper.p((string)hashAlgorithm);
            }
            else if (hashAlgorithm is HashAlgorithm)
            {
                result = (HashAlgorithm)hashAlgorithm;
            }
            else
            {
                throw new ArgumentException("EC requires a hash.");
            }

            return result;
        }

        /// <summary>
        /// Makes curve follow curveId. A curve object is created when none exists, and K(curveId)
        /// is applied whenever y() differs from curveId. ImportParameters may leave curve null or
        /// stale, which is why this runs before every managed operation.
        /// </summary>
        private void EnsureCurve()
        {
            if (curve == null)
            {
                curve = new EccCurve();
            }

            if (curve.y() != curveId)
            {
                curve.K(curveId);
            }
        }

        /// <summary>
        /// Throws when there is no curve or when its parameterless K() returns false. When
        /// validateKey is set, it then requires ValidateKeyPoints to accept the stored key.
        /// </summary>
        private void ValidateCurve()
        {
            if (curve == null || !curve.K())
            {
                throw new CryptographicException("Invalid curve parameters");
            }

            if (validateKey)
            {
                if (!ValidateKeyPoints(curve, privateKey, publicX, publicY))
                {
                    throw new CryptographicException("The key is invalid");
                }
            }
        }

        /// <summary>
        /// Managed key generation into a Mod: it ensures parameters.E exists and matches
        /// parameters.e, draws a scalar, derives the public point from it and stores the scalar and
        /// coordinates in G, s and V.
        /// </summary>
        private static void GenerateKeyPair(Mod parameters)
        {
            EccCurve curve = parameters.E;
            // A newly created curve is stored back into parameters.E, so ExportParameters can keep
            // it as the instance curve.
            if (curve == null)
            {
                curve = parameters.E = new EccCurve();
            }

            if (curve.y() != parameters.e)
            {
                curve.K(parameters.e);
            }

            BigNumber gx = new BigNumber();
            BigNumber gy = new BigNumber();
            BigNumber a = new BigNumber();
            BigNumber b = new BigNumber();
            BigNumber order = new BigNumber();
            BigNumber prime = new BigNumber();
            BigNumber d = new BigNumber();
            BigNumber qx = new BigNumber();
            BigNumber qy = new BigNumber();
            BigNumber random = new BigNumber();

            // 将大端字节数组转换为 BigNumber 格式
            BigNumber.A(curve.bue, 0, curve.bue.Length, prime);

            // 将大端字节数组转换为 BigNumber 格式
            BigNumber.A(curve.t, 0, curve.t.Length, order);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(curve.bug, prime, ref gx);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(curve.buh, prime, ref gy);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(curve.J, prime, ref a);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(curve.buf, prime, ref b);

            // Generate the private key in range [1, n-1]
            do
            {
                // Draws random with a size taken from order.buy and derives d from it and the
                // order. The loop repeats for as long as BigNumber.L reports true for d.
                BigNumber.p(random, order.buy);
                BigNumber.I(random, order, ref d);
            } while (BigNumber.L(d));

            // The field type stored in curve.k picks the point routine. Only 0x6001 and 0x6002 are
            // handled, and any other value throws before any output is written.
            if (curve.k == 0x6001)
            {
                EcPointMath.Q(gx, gy, prime, a, d, curve.bul, ref qx, ref qy);
            }
            else if (curve.k == 0x6002)
            {
                EcPointMath.u(gx, gy, a, b, prime, d, curve.bul, ref qx, ref qy);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }

            // All three results are written as byte arrays through EcPointMath.U: the scalar into
            // G and the derived coordinates into s and V.
            parameters.G = EcPointMath.U(d);
            parameters.s = EcPointMath.U(qx);
            parameters.V = EcPointMath.U(qy);
        }

        /// <summary>
        /// Managed ECDSA signing with the stored private scalar. It loads the curve numbers, turns
        /// the digest into an integer, draws nonces until a usable r comes out, combines them into
        /// s and encodes (r, s) as r||s or as DER.
        /// </summary>
        private byte[] SignHashManaged(byte[] hash)
        {
            this.EnsureCurve();

            byte[] orderBytes = curve.t;
            byte[] primeBytes = curve.bue;
            byte[] dBytes = privateKey;
            byte[] aBytes = curve.J;
            byte[] bBytes = curve.buf;
            byte[] gxBytes = curve.bug;
            byte[] gyBytes = curve.buh;
            int fieldSize = curve.bul;
            int fieldType = curve.k;

            // Every curve array and the private scalar must be present and non-empty before any of
            // them is converted.
            if (orderBytes == null || orderBytes.Length == 0 || primeBytes == null || primeBytes.Length == 0 || dBytes == null || dBytes.Length == 0
                || aBytes == null || aBytes.Length == 0 || bBytes == null || bBytes.Length == 0 || gxBytes == null || gxBytes.Length == 0
                || gyBytes == null || gyBytes.Length == 0)
            {
                throw new CryptographicException("Bad key material.");
            }

            ValidateCurve();

            BigNumber e = new BigNumber();
            BigNumber gx = new BigNumber();
            BigNumber gy = new BigNumber();
            BigNumber a = new BigNumber();
            BigNumber b = new BigNumber();
            BigNumber order = new BigNumber();
            BigNumber prime = new BigNumber();
            BigNumber d = new BigNumber();
            BigNumber r = new BigNumber();
            BigNumber s = new BigNumber();
            BigNumber x1 = new BigNumber();
            BigNumber y1 = new BigNumber();
            BigNumber k = new BigNumber();
            BigNumber kInv = new BigNumber();
            BigNumber tmp = new BigNumber();

            // 将大端字节数组转换为 BigNumber 格式
            BigNumber.A(primeBytes, 0, primeBytes.Length, prime);

            // 将大端字节数组转换为 BigNumber 格式
            BigNumber.A(orderBytes, 0, orderBytes.Length, order);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(gxBytes, prime, ref gx);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(gyBytes, prime, ref gy);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(aBytes, prime, ref a);

            // 将大端字节数组转换为 BigNumber 格式
            EccCurve.W(bBytes, prime, ref b);

            // Calculate the byte length of the curve order
            int orderLength = (BigNumber.r(order) + 7) >> 3;

            // The digest and d are read as unsigned integers from their big-endian bytes, as the
            // comments above the curve conversions describe.
            BigNumber.A(hash, 0, hash.Length, e);
            BigNumber.A(dBytes, 0, dBytes.Length, d);

            if (!rawSignature)
            {
                /*
                            * An FE digest value will be interpreted as an integer e
                            * (s. ch. 4.1.3 of SEC 1). However depending on the relative
                            * lengths of the underlying field order and the supplied
                            * digest the resulting integer may require truncation to fit
                            * the order magnitude, e.g. for P-192 using a SHA-512 digest.
                            *
                            * As per ch. 3.14 Appendix Section 2.2. Note b on page 10.  of
                            * NIST FIPS 186-3 the digest e need neither be larger than r
                            * nor the byte size of n, since it's going to be the input of
                            * a modular inverse function.
                            *
                            */
                if (BigNumber.g(order, e))
                {
                    BigNumber.I(e, order, ref tmp);
                    BigNumber.e(ref e, tmp);
                }
            }
            else
            {
                /*
                * FE digests that are bitwise rotated from their original value
                * will produce a failing signature verification. Thus the digest
                * must be of the same size as the curve, and the integer value
                * unmodified.
                *
                * This mode of operation is explicitly not supported by FIPS 186-3
                * since FEs in P-192 could only be 48 bits long when using SHA-384.
                * It's however supported in X9.62/X9.42/X9.31 which is why we support it.
                */
                int shift = (hash.Length << 3) - BigNumber.r(order);
                // For example, a 64-byte digest with a 256-bit order gives 512 - 256 = 256, so e
                // is passed to BigNumber.c with 256. A 32-byte digest gives 0 and a 20-byte one
                // gives a negative value, and in both cases e is left unchanged.
                if (shift > 0)
                {
                    BigNumber.c(e, shift);
                }
            }

            // The nonce size is (orderLength + 3) >> 2, which is 8 for a 32-byte order and 17 for
            // a 66-byte one. When L reports the reduced value, k is instead taken from BigNumber.p
            // with 1u.
            do
            {
                BigNumber.p(k, (orderLength + 3) >> 2);
                BigNumber.I(k, order, ref tmp);
                if (BigNumber.L(tmp))
                {
                    BigNumber.p(tmp, 1u, k);
                }
                else
                {
                    BigNumber.e(ref k, tmp);
                }

                // This is the same field-type dispatch as in GenerateKeyPair. Only the x
                // coordinate of the resulting point is used, to derive r.
                if (fieldType == 0x6001)
                {
                    EcPointMath.Q(gx, gy, prime, a, k, fieldSize, ref x1, ref y1);
                }
                else if (fieldType == 0x6002)
                {
                    EcPointMath.u(gx, gy, a, b, prime, k, fieldSize, ref x1, ref y1);
                }
                else
                {
                    throw new CryptographicException("Unsupported field");
                }

                // The loop draws a new nonce for as long as BigNumber.L reports true for r.
                BigNumber.I(x1, order, ref r);
            } while (BigNumber.L(r));

            // The four steps combine kInv, d, r and e into s. x1 and y1 are reused as scratch
            // values here, after their use as the nonce point is finished.
            BigNumber.f(k, order, ref tmp, ref kInv);
            BigNumber.W(d, r, ref y1);
            BigNumber.D(y1, e, x1);
            BigNumber.W(x1, kInv, ref y1);
            BigNumber.I(y1, order, ref s);

            byte[] rb = EcPointMath.U(r);
            byte[] sb = EcPointMath.U(s);
            byte[] signature;

            if (rawSignature)
            {
                // Raw form is r||s with each half left-padded to the byte length of the order, so
                // both halves have the same length.
                rb = ToFixedLength(rb, orderLength);
                sb = ToFixedLength(sb, orderLength);
                // With a 32-byte order, for example, both halves are 32 bytes and the signature is
                // 64 bytes, which is the layout VerifyHashManaged splits in half.
                signature = new byte[rb.Length + sb.Length];
                SystemUtil.CopyArray(rb, 0, signature, 0, rb.Length);
                SystemUtil.CopyArray(sb, 0, signature, rb.Length, sb.Length);
            }
            else
            {
                // The DER form is 0x30, total length, 0x02, r length, r, 0x02, s length, s, and
                // every length is written as a single byte. For example, a 32-byte r and a 33-byte
                // s give 71 bytes, with 69 in the second byte.
                signature = new byte[rb.Length + sb.Length + 6];
                int offset = 0;
                signature[offset++] = 0x30;
                signature[offset++] = (byte)((rb.Length + sb.Length + 4) & 0xff);
                signature[offset++] = 0x02;
                signature[offset++] = (byte)(rb.Length & 0xff);
                SystemUtil.CopyArray(rb, 0, signature, offset, rb.Length);
                offset += rb.Length;
                signature[offset++] = 0x02;
                signature[offset++] = (byte)(sb.Length & 0xff);
                SystemUtil.CopyArray(sb, 0, signature, offset, sb.Length);
            }

            return signature;
        }

        /// <summary>
        /// Managed ECDSA verification against the stored public point. It parses r and s, rejects
        /// out-of-range values, computes u1 and u2 from the inverse of s, combines u1*G and u2*Q,
        /// and compares the result with r. Malformed signatures give false, but missing curve data
        /// throws.
        /// </summary>
        private bool VerifyHashManaged(byte[] hash, byte[] signature)
        {
            this.EnsureCurve();
            ValidateCurve();

            byte[] rBytes;
            byte[] sBytes;
            // The signature format is detected from its bytes. The digest is reduced mod n, as
            // SignHashManaged does, only for a DER signature while this instance signs in DER form;
            // otherwise its leftmost bits are kept, as raw signing and standard signers do.
            bool isDer = CryptoHelper.gW(signature);

            if (isDer)
            {
                // SEQUENCE { INTEGER r, INTEGER s }
                if (signature.Length < 4)
                {
                    return false;
                }

                // Only the single-byte length form is read: byte 1 is the sequence length, byte 2
                // is the INTEGER tag, which is skipped, and byte 3 is the length of r.
                int sequenceLength = signature[1];
                int offset = 3;
                int rLength = signature[offset++];
                // After r, at least two bytes must remain, for the second INTEGER tag and the
                // length of s.
                if (rLength > signature.Length - offset - 2)
                {
                    return false;
                }

                rBytes = new byte[rLength];
                SystemUtil.CopyArray(signature, offset, rBytes, 0, rBytes.Length);
                // The extra 1 skips the tag byte that comes before the length of s.
                offset += rBytes.Length + 1;

                int sLength = signature[offset++];
                if (sLength <= 0 || sLength > signature.Length - offset)
                {
                    return false;
                }

                sBytes = new byte[sLength];
                SystemUtil.CopyArray(signature, offset, sBytes, 0, sBytes.Length);

                // The sequence length must equal both integers plus their four tag and length
                // bytes. For a 32-byte r and a 33-byte s, that is 69.
                if (sequenceLength != sBytes.Length + rBytes.Length + 4)
                {
                    return false;
                }
            }
            else
            {
                // In raw form, r is taken to be the first half of the signature and s is
                // everything after it, since both halves are padded to the same size.
                int rLength = signature.Length / 2;
                // A 64-byte signature splits into 32 and 32. An odd length such as 65 gives r 32
                // bytes and s 33 bytes, and a 1-byte signature fails because r would be empty.
                if (rLength <= 0)
                {
                    return false;
                }

                rBytes = new byte[rLength];
                SystemUtil.CopyArray(signature, 0, rBytes, 0, rLength);

                int sLength = signature.Length - rLength;
                if (sLength <= 0)
                {
                    return false;
                }

                sBytes = new byte[sLength];
                SystemUtil.CopyArray(signature, rLength, sBytes, 0, sLength);
            }

            // The curve data read here is the one EnsureCurve has just aligned with curveId.
            byte[] orderBytes = curve.t;
            byte[] primeBytes = curve.bue;
            byte[] aBytes = curve.J;
            byte[] bBytes = curve.buf;
            byte[] gxBytes = curve.bug;
            byte[] gyBytes = curve.buh;
            byte[] qxBytes = publicX;
            byte[] qyBytes = publicY;
            int fieldSize = curve.bul;
            int fieldType = curve.k;

            // Every curve array and both public coordinates must be present and non-empty before
            // any arithmetic.
            if (orderBytes == null || orderBytes.Length == 0 || primeBytes == null || primeBytes.Length == 0 || aBytes == null || aBytes.Length == 0
                || bBytes == null || bBytes.Length == 0 || gxBytes == null || gxBytes.Length == 0 || gyBytes == null || gyBytes.Length == 0
                || qxBytes == null || qxBytes.Length == 0 || qyBytes == null || qyBytes.Length == 0)
            {
                throw new CryptographicException("Bad key material.");
            }

            BigNumber e = new BigNumber();
            BigNumber gx = new BigNumber();
            BigNumber gy = new BigNumber();
            BigNumber a = new BigNumber();
            BigNumber b = new BigNumber();
            BigNumber order = new BigNumber();
            BigNumber prime = new BigNumber();
            BigNumber qx = new BigNumber();
            BigNumber qy = new BigNumber();
            BigNumber r = new BigNumber();
            BigNumber s = new BigNumber();
            BigNumber sInv = new BigNumber();
            BigNumber x1 = new BigNumber();
            BigNumber y1 = new BigNumber();
            BigNumber x2 = new BigNumber();
            BigNumber y2 = new BigNumber();
            BigNumber u1 = new BigNumber();
            BigNumber u2 = new BigNumber();
            BigNumber tmp = new BigNumber();

            // Convert from big-endian byte array to BigNumber format
            BigNumber.A(primeBytes, 0, primeBytes.Length, prime);

            // Convert from big-endian byte array to BigNumber format
            BigNumber.A(orderBytes, 0, orderBytes.Length, order);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(gxBytes, prime, ref gx);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(gyBytes, prime, ref gy);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(aBytes, prime, ref a);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(bBytes, prime, ref b);

            // Calculate the byte length of the field
            int primeLength = (BigNumber.r(prime) + 7) >> 3;

            // Coordinates wider than the field are rejected before conversion. With a 256-bit
            // prime, primeLength is 32, so a 33-byte X returns false.
            if (qxBytes.Length > primeLength || qyBytes.Length > primeLength)
            {
                return false;
            }

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(qxBytes, prime, ref qx);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(qyBytes, prime, ref qy);

            BigNumber.A(hash, 0, hash.Length, e);
            BigNumber.A(rBytes, 0, rBytes.Length, r);
            BigNumber.A(sBytes, 0, sBytes.Length, s);

            // The digest is treated differently only for a DER signature while rawSignature is
            // false. Every other combination uses the same shift as raw signing.
            if (isDer && !rawSignature)
            {
                if (BigNumber.g(order, e))
                {
                    BigNumber.I(e, order, ref tmp);
                    BigNumber.e(ref e, tmp);
                }
            }
            else
            {
                int shift = (hash.Length << 3) - BigNumber.r(order);
                if (shift > 0)
                {
                    BigNumber.c(e, shift);
                }
            }

            // r and s outside the range accepted by BigNumber.g and BigNumber.L make the check
            // fail before any inversion is attempted.
            if (BigNumber.g(r, order) || BigNumber.g(s, order) || BigNumber.L(r) || BigNumber.L(s))
            {
                return false;
            }

            // u1 is computed from the inverse of s and e, and u2 from the inverse of s and r, each
            // through BigNumber.I with the order.
            BigNumber.f(s, order, ref tmp, ref sInv);
            BigNumber.W(sInv, e, ref tmp);
            BigNumber.I(tmp, order, ref u1);

            BigNumber.W(sInv, r, ref tmp);
            BigNumber.I(tmp, order, ref u2);

            // Both scalar products use the same field-type dispatch as signing, followed by the
            // matching point combination. gx and gy are overwritten with the sum, so the base
            // point values are not available after this.
            if (fieldType == 0x6001)
            {
                EcPointMath.Q(gx, gy, prime, a, u1, fieldSize, ref x1, ref y1);
                EcPointMath.Q(qx, qy, prime, a, u2, fieldSize, ref x2, ref y2);
                EcPointMath.A(x1, y1, x2, y2, prime, a, fieldSize, ref gx, ref gy);
            }
            else if (fieldType == 0x6002)
            {
                EcPointMath.u(gx, gy, a, b, prime, u1, fieldSize, ref x1, ref y1);
                EcPointMath.u(qx, qy, a, b, prime, u2, fieldSize, ref x2, ref y2);
                EcPointMath.q(x1, y1, x2, y2, a, prime, fieldSize, ref gx, ref gy);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }

            // A sum whose x has a buy value of 0 is rejected before the final comparison.
            if (gx.buy == 0)
            {
                return false;
            }

            // The check passes when the x coordinate of the sum, after reduction by the order,
            // compares equal to r under BigNumber.D.
            BigNumber.I(gx, order, ref tmp);

            return BigNumber.D(tmp, r);
        }

        /// <summary>
        /// Checks whatever key parts are present: the range and curve tests for both coordinates,
        /// the order test for d, and, when all three are present, that deriving the point from d
        /// gives Q again.
        /// </summary>
        public static bool ValidateKeyPoints(EccCurve curve, byte[] privateKey, byte[] x, byte[] y)
        {
            int xLength = x == null ? 0 : x.Length, yLength = y == null ? 0 : y.Length, dLength = privateKey == null ? 0 : privateKey.Length;

            // Without d, both coordinates are required. An X with no Y and no d therefore returns
            // false at once.
            if (dLength == 0 && (xLength == 0 || yLength == 0))
            {
                return false;
            }

            BigNumber a = new BigNumber();
            BigNumber b = new BigNumber();
            BigNumber prime = new BigNumber();
            BigNumber gx = new BigNumber();
            BigNumber gy = new BigNumber();
            BigNumber px = new BigNumber();
            BigNumber py = new BigNumber();
            BigNumber order = new BigNumber();
            BigNumber d = new BigNumber();
            BigNumber qx = new BigNumber();
            BigNumber qy = new BigNumber();

            // Convert from big-endian byte array to BigNumber format
            BigNumber.A(curve.bue, 0, curve.bue.Length, prime);

            // Convert from big-endian byte array to BigNumber format
            BigNumber.A(curve.t, 0, curve.t.Length, order);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(curve.J, prime, ref a);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(curve.buf, prime, ref b);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(curve.bug, prime, ref gx);

            // Convert from big-endian byte array to BigNumber format
            EccCurve.W(curve.buh, prime, ref gy);

            // Each part is converted only when present, so an absent part stays as a freshly
            // created BigNumber.
            if (xLength > 0)
            {
                // Convert from big-endian byte array to BigNumber format
                EccCurve.W(x, prime, ref qx);
            }

            if (yLength > 0)
            {
                // Convert from big-endian byte array to BigNumber format
                EccCurve.W(y, prime, ref qy);
            }

            if (dLength > 0)
            {
                // Convert from big-endian byte array to BigNumber format
                BigNumber.A(privateKey, 0, privateKey.Length, d);
            }

            bool result = false;

            // Both coordinate tests run only when X and Y are both present. The first test
            // requires -1 from comparing each coordinate with the prime, using s or K depending on
            // curve.k.
            if (xLength > 0 && yLength > 0)
            {
                if (curve.k == 0x6001)
                {
                    result = (EcPointMath.s(qx, prime, prime) == -1) && (EcPointMath.s(qy, prime, prime) == -1);
                }
                else
                {
                    result = (EcPointMath.K(qx, prime, prime) == -1) && (EcPointMath.K(qy, prime, prime) == -1);
                }

                if (!result)
                {
                    return false;
                }

                // The second test passes qx and qy with a, b, the prime and curve.bul to the
                // checker for the field type, and any failure returns false.
                if (curve.k == 0x6001)
                {
                    result = EcPointMath.g(qx, qy, a, b, prime, curve.bul);
                }
                else
                {
                    result = EcPointMath.A(qx, qy, a, b, prime, curve.bul);
                }

                if (!result)
                {
                    return false;
                }
            }

            // The scalar must pass BigNumber.g against the order. When only d and a single
            // coordinate are given, this test alone decides the result.
            if (dLength > 0)
            {
                result = BigNumber.g(order, d);

	            if (!result)
	            {
		            return false;
	            }

                // The public point is derived again from d with the routine GenerateKeyPair uses,
                // and both stored coordinates must compare as 0 against the derived ones.
                if (xLength > 0 && yLength > 0)
                {
                    if (curve.k == 0x6001)
                    {
                        EcPointMath.Q(gx, gy, prime, a, d, curve.bul, ref px, ref py);
                        result = EcPointMath.s(qx, px, prime) == 0 && EcPointMath.s(qy, py, prime) == 0;
                    }
                    else
                    {
                        EcPointMath.u(gx, gy, a, b, prime, d, curve.bul, ref px, ref py);
                        result = EcPointMath.K(qx, px, prime) == 0 && EcPointMath.K(qy, py, prime) == 0;
                    }
                }
            }

            // The result is that of the last test that ran: the scalar-and-point comparison, the
            // order test or the coordinate tests.
            return result;
        }
    }
}
