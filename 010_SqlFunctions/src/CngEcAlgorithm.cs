/*
 * Holds one elliptic-curve key and signs, verifies and derives shared secrets with it, choosing
 * per call between Windows CNG through ncrypt.dll and in-process arithmetic. The held EcKeyPair is
 * filled by ImportKeyParameters, by ImportPrivateBlob, or on first use by ExportKeyParameters, and
 * the setters for CNG use, signature format and curve id take effect on the next call. SignData
 * and VerifyData send Edwards keys to the EdDSA helpers and hash other data before SignHash or
 * VerifyHash, which then pick the CNG or software ECDSA routine. The CNG path rebuilds a native
 * key from the stored values on every call and frees its handles in finally blocks.
 * DeriveSharedSecret is static and works only from its arguments.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
    internal sealed class CngEcAlgorithm : AsymmetricAlgorithm
    {
        /// <summary>
        /// When true, SignHash, VerifyHash and key generation in ExportKeyParameters go through
        /// ncrypt.dll, and the EdDSA methods throw instead of signing. The constructor leaves it
        /// false.
        /// </summary>
        private bool useCng;

        /// <summary>
        /// Each native import returns the CNG status as a uint where 0 means success. Callers here
        /// pass nonzero results to CheckStatus, except FreeObject, whose result is ignored, and
        /// VerifySignatureNative, whose nonzero result counts as a failed check.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
        private extern static uint OpenStorageProvider(out IntPtr provider, string providerName, int flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptCreatePersistedKey", CharSet = CharSet.Unicode)]
        private extern static uint CreatePersistedKey(IntPtr provider, out IntPtr keyHandle, string algorithmId, string keyName, int legacyKeySpec, int flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptSetProperty", CharSet = CharSet.Unicode)]
        private extern static uint SetProperty(IntPtr handle, string propertyName, byte[] value, int valueLength, uint flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFinalizeKey", CharSet = CharSet.Unicode)]
        private extern static uint FinalizeKey(IntPtr keyHandle, int flags);

        /// <summary>
        /// CreateKeyWithCng calls this twice: first with a null buffer so resultLength receives the
        /// needed size, then with a buffer of that size.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptExportKey", CharSet = CharSet.Unicode)]
        private extern static uint ExportKey(IntPtr keyHandle, IntPtr exportKeyHandle, string blobType, IntPtr parameterList, byte[] output, int outputLength, out int resultLength, int flags);

        /// <summary>
        /// Used with the same two-call pattern as ExportKey: a null buffer to learn the signature
        /// size, then a buffer of that size.
        /// </summary>
        [DllImport("ncrypt.dll", EntryPoint = "NCryptSignHash", CharSet = CharSet.Unicode)]
        private extern static uint SignHashNative(IntPtr keyHandle, IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, out int resultLength, int flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptVerifySignature", CharSet = CharSet.Unicode)]
        private extern static uint VerifySignatureNative(IntPtr keyHandle, IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, int flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
        private extern static uint ImportKey(IntPtr provider, IntPtr importKeyHandle, string blobType, IntPtr parameterList, out IntPtr keyHandle, byte[] data, int dataLength, int flags);

        [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.Unicode)]
        private extern static uint FreeObject(IntPtr handle);

        /// <summary>
        /// The single key this instance works on. ImportKeyParameters and ImportPrivateBlob write
        /// into this object, GenerateKeyPair in ExportKeyParameters replaces it, and exports hand
        /// out a separate EcKeyPair.
        /// </summary>
        private EcKeyPair key = new EcKeyPair();
        /// <summary>
        /// 0 makes SignHashSoftware return r followed by s; 1 makes SignHashWithCng repack its
        /// output with ConvertRawSignature. Any other value acts like 1 in software signing, since
        /// only 0 is tested there, and like 0 in CNG signing, since only 1 is tested there.
        /// </summary>
        private int signatureFormat = 0;
        /// <summary>
        /// Passed to EcKeyPair.ValidateKey by ImportKeyParameters and ValidateCurveAndKey.
        /// </summary>
        private bool validateFully = false;
        /// <summary>
        /// Picks the hash-to-number treatment in the software routines: the reducing one in
        /// SignHashSoftware only with signatureFormat 1, and in VerifyHashSoftware only when
        /// CipherFactory.xM does not decode the signature. In every other case FieldElement.b gets
        /// the excess bit count.
        /// </summary>
        private bool reduceHashModOrder = false;
        /// <summary>
        /// Passed as contextData to every EdDSA helper. An empty array sends Ed25519 to the plain
        /// variant instead of the Ctx one, while the Ed448 helpers hash it in either case.
        /// </summary>
        private byte[] context = EmptyContext;
        /// <summary>
        /// When true, SignHash and VerifyHash accept Edwards keys, and the EdDSA methods use the Ph
        /// helpers. Those helpers receive isPrehashed true, so the input must then be exactly 64
        /// bytes.
        /// </summary>
        private bool preHashed = false;

        public CngEcAlgorithm()
        {
            useCng = false;
        }

        /// <summary>
        /// Only the flag changes; the held key stays as it is and is used by the next sign, verify
        /// or export.
        /// </summary>
        public void SetUseCng(bool value)
        {
            useCng = value;
        }

        public void SetSignatureFormat(int format)
        {
            signatureFormat = format;
        }

        /// <summary>
        /// Only key.curveId is written, and any coordinates already held are left in place.
        /// ExportKeyParameters reads this value when it has to generate a key, so it should be set
        /// before that first export.
        /// </summary>
        public void SetCurveId(int curveId)
        {
            key.curveId = curveId;
        }

        /// <summary>
        /// SignHash, VerifyHash and the Ed448 branch of VerifyEdDsa read the flag through this
        /// method; the other EdDSA branches read the field directly.
        /// </summary>
        public bool IsPreHashed()
        {
            return preHashed;
        }

        public override void FromXmlString(string xmlString)
        {
        }

        public override string ToXmlString(bool includePrivateParameters)
        {
            return "";
        }

        /// <summary>
        /// Generates a key on first use. When the held key has no public part and useCng is set, a
        /// Weierstrass curve goes through CreateKeyWithCng and any other curve throws. Without CNG,
        /// EcKeyPair.GenerateKeyPair replaces the key for the current curveId. Later calls reuse
        /// that key. includePrivate is passed to CopyFrom on a new EcKeyPair, so the caller
        /// receives that object and not the held one.
        /// </summary>
        public EcKeyPair ExportKeyParameters(bool includePrivate)
        {
            if (!key.HasPublicKey())
            {
                if (useCng)
                {
                    if (key.IsWeierstrass())
                        CreateKeyWithCng();
                    else
                        throw new CryptoException("Cannot create key with CNG.");
                }
                else
                    key = EcKeyPair.GenerateKeyPair(key.curveId);
            }
            EcKeyPair result = new EcKeyPair();
            result.CopyFrom(key, includePrivate);
            return result;
        }

        /// <summary>
        /// Validation runs before anything is copied, so a rejected parameter set leaves the held
        /// key unchanged. CopyFrom always receives true here, whatever the caller later does with
        /// the key.
        /// </summary>
        public void ImportKeyParameters(EcKeyPair parameters)
        {
            if (!parameters.ValidateKey(validateFully))
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            key.CopyFrom(parameters, true);
        }

        /// <summary>
        /// Edwards keys sign the data as given, because the EdDSA helpers hash the message
        /// themselves. Other keys are hashed with a new SecureHashAlgorithm and passed to SignHash,
        /// which does the null and key checks.
        /// </summary>
        public byte[] SignData(byte[] data)
        {
            if (key.IsEdwards())
            {
                return SignEdDsa(data);
            }
            HashAlgorithm hash = new SecureHashAlgorithm();
            return SignHash(hash.ComputeHash(data));
        }

        /// <summary>
        /// Must hash the same way SignData does, otherwise a signature made by one will not check
        /// in the other.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature)
        {
            if (key.IsEdwards())
            {
                return VerifyEdDsa(data, signature);
            }
            HashAlgorithm hash = new SecureHashAlgorithm();
            return VerifyHash(hash.ComputeHash(data), signature);
        }

        /// <summary>
        /// The checks run in a fixed order, and each one throws before any signing starts. An
        /// Edwards key is allowed only in preHashed mode, where the hash goes to SignEdDsa
        /// unchanged and must be 64 bytes. Then come a null hash, missing public coordinates and a
        /// missing private scalar. Only after all of these does useCng choose between the native
        /// and software routines.
        /// </summary>
        public byte[] SignHash(byte[] hash)
        {
            if (key.IsEdwards())
            {
                if (IsPreHashed())
                {
                    return SignEdDsa(hash);
                }
                throw new CryptoException("PureEdDSA is not supported by signHash.");
            }
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (key.publicX == null || key.publicY == null)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            if (key.privateScalar == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            if (useCng)
            {
                return SignHashWithCng(hash);
            }
            return SignHashSoftware(hash);
        }

        /// <summary>
        /// Uses the same check order as SignHash, adds a null-signature check and does not need the
        /// private scalar. Bad arguments throw; a signature that does not match returns false from
        /// either routine.
        /// </summary>
        public bool VerifyHash(byte[] hash, byte[] signature)
        {
            if (key.IsEdwards())
            {
                if (IsPreHashed())
                {
                    return VerifyEdDsa(hash, signature);
                }
                throw new CryptoException("PureEdDSA is not supported by signHash.");
            }
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (key.publicX == null || key.publicY == null)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            if (useCng)
            {
                return VerifyHashWithCng(hash, signature);
            }
            return VerifyHashSoftware(hash, signature);
        }

        /// <summary>
        /// Reads a key blob as an 8-byte header followed by equal-length X, Y and, for a private
        /// blob, D fields; an even byte 3 marks the blob as private. The field length is the size
        /// after the header divided by the field count, and that length alone fixes curveId.
        /// Example: a 104-byte private blob gives (104 - 8) / 3 = 32, so curveId 0, while a
        /// 104-byte public blob gives 96 / 2 = 48, so curveId 1.
        /// </summary>
        public void ImportPrivateBlob(byte[] blob)
        {
            bool isPrivate = (blob[3] % 2) == 0;
            int parts = isPrivate ? 3 : 2;
            int length = (blob.Length - 8) / parts;
            // Only 32, 48 and 66 are accepted, which makes curveId 0, 1 or 2; any other length
            // throws before the key is touched. Integer division drops a trailing byte: a 105-byte
            // private blob still gives 32.
            if (length == 32)
                key.curveId = 0;
            else if (length == 48)
                key.curveId = 1;
            else if (length == 66)
                key.curveId = 2;
            else
                throw new CryptoException("Invalid CNGKey");
            // New arrays are allocated, so the X and Y arrays the key held before are replaced
            // rather than overwritten in place.
            key.publicX = new byte[length];
            key.publicY = new byte[length];
            int offset = 8;
            Array.Copy(blob, offset, key.publicX, 0, key.publicX.Length);
            offset += length;
            Array.Copy(blob, offset, key.publicY, 0, key.publicY.Length);
            if (isPrivate)
            {
                key.privateScalar = new byte[length];
                offset += length;
                Array.Copy(blob, offset, key.privateScalar, 0, key.privateScalar.Length);
            }
        }

        /// <summary>
        /// Builds the blob that ImportCngKey hands to NCryptImportKey. Parts go to builder.Rk in a
        /// fixed order: the text EC, K for key exchange or S for signing, a digit chosen by curveId
        /// and privacy, StringHelper.Ca of the key length with 4, then X and Y. D follows only for
        /// private blobs. Sizes come from key.KeyLengthBytes() and key.curveId, not from the
        /// lengths of the arrays passed in.
        /// </summary>
        private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] d, bool isPrivate, bool isKeyExchange)
        {
            TextBuilder builder = new TextBuilder();
            builder.Rk("EC");
            builder.Rk(isKeyExchange ? 'K' : 'S');
            int keyLength = key.KeyLengthBytes();
            // Example: curveId 1 adds 4 for a private blob and 3 for a public one. Any curveId
            // other than 0, 1 or 2 throws with code 702 after EC and the K or S letter have
            // already been added to the discarded builder.
            if (key.curveId == 0)
                builder.Rk(isPrivate ? "2" : "1");
            else if (key.curveId == 1)
                builder.Rk(isPrivate ? "4" : "3");
            else if (key.curveId == 2)
                builder.Rk(isPrivate ? "6" : "5");
            else
                throw new CryptoException(702, "Not supported curve.");
            builder.Rk(StringHelper.Ca(keyLength, 4));
            // X and Y pass through StringHelper.d before EcKeyPair.PadOrTrim, while D below is
            // padded as given. Each part ends up at keyLength bytes.
            builder.Rk(EcKeyPair.PadOrTrim(StringHelper.d(x), keyLength));
            builder.Rk(EcKeyPair.PadOrTrim(StringHelper.d(y), keyLength));
            if (isPrivate)
            {
                builder.Rk(EcKeyPair.PadOrTrim(d, keyLength));
            }
            return builder.x();
        }

        /// <summary>
        /// Maps curveId 0, 1 and 2 to the three CNG algorithm names declared at the end of the
        /// class. Any other id yields the empty string, which CreatePersistedKey receives
        /// unchanged.
        /// </summary>
        private string GetCngAlgorithmName()
        {
            string name;
            if (key.curveId == 0)
                name = CurveP256Name;
            else if (key.curveId == 1)
                name = CurveP384Name;
            else if (key.curveId == 2)
                name = CurveP521Name;
            else
                name = "";
            return name;
        }

        /// <summary>
        /// The provider is opened only while the handle is still IntPtr.Zero, so a handle the
        /// caller already opened is reused and not replaced. The caller owns the handle and
        /// releases it with FreeHandle.
        /// </summary>
        private void OpenProvider(ref IntPtr provider)
        {
            uint status = 0;
            if (provider.Equals(IntPtr.Zero))
            {
                status = OpenStorageProvider(out provider, KeyStorageProviderName, 0);
                if (status != 0)
                    CheckStatus(status);
            }
        }

        /// <summary>
        /// Turns a nonzero status into a CryptoException. Four status values get fixed text, two of
        /// them sharing the buffer-size message, and any other value is reported in hexadecimal;
        /// for example, status 5 gives "Inner Error: 0x5". A status of 0 returns at once, so the
        /// status != 0 guards at the call sites only skip a call.
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (status == 0)
                return;
            if (status == 2148073510u)
                throw new CryptoException("Inner Error: The supplied handle is invalid.");
            if (status == 2148073512u || status == 2148073513u)
                throw new CryptoException("Inner Error: The buffer supplied to a function was too small.");
            if (status == 2148073511u)
                throw new CryptoException("Inner Error: The parameter is incorrect.");
            throw new CryptoException("Inner Error: 0x" + Convert.ToString((long)status, 16));
        }

        /// <summary>
        /// Imports the held coordinates and private scalar as a private signing blob, then calls
        /// the native signer twice: with a null buffer so size receives the needed length, then
        /// with a buffer of that length. With signatureFormat 1 the result is split in half and
        /// repacked by ConvertRawSignature; otherwise it is returned as the native call wrote it.
        /// </summary>
        private byte[] SignHashWithCng(byte[] hash)
        {
            byte[] signature = null;
            IntPtr provider = IntPtr.Zero;
            IntPtr keyHandle = IntPtr.Zero;
            ImportCngKey(key.publicX, key.publicY, key.privateScalar, true, false, ref keyHandle, ref provider);
            uint status = 0;
            int size = 0;
            try
            {
                status = SignHashNative(keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out size, 0);
                if (status != 0)
                    CheckStatus(status);
                signature = new byte[size];
                status = SignHashNative(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out size, 0);
                if (status != 0)
                    CheckStatus(status);
                if (signatureFormat == 1)
                    signature = ConvertRawSignature(signature);
            }
            finally
            {
                // Both handles are freed whether signing succeeds or throws. FreeHandle skips a
                // handle that is still zero.
                FreeHandle(ref provider);
                FreeHandle(ref keyHandle);
            }
            return signature;
        }

        /// <summary>
        /// PadSignature first turns a signature that CipherFactory.xM can decode into fixed-width r
        /// and s joined together; other signatures pass through unchanged. Only the public blob is
        /// imported, so no private scalar is needed. Any nonzero status from the native check,
        /// whether a mismatch or an error, comes back as false, while a failed import still throws
        /// through CheckStatus.
        /// </summary>
        private bool VerifyHashWithCng(byte[] hash, byte[] signature)
        {
            signature = PadSignature(signature, key.curveId);
            IntPtr provider = IntPtr.Zero;
            IntPtr keyHandle = IntPtr.Zero;
            try
            {
                ImportCngKey(key.publicX, key.publicY, key.privateScalar, false, false, ref keyHandle, ref provider);
                uint status = VerifySignatureNative(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
                return status == 0;
            }
            finally
            {
                FreeHandle(ref provider);
                FreeHandle(ref keyHandle);
            }
        }

        /// <summary>
        /// Generates a key inside the storage provider and reads it back. The steps are: create,
        /// set the export policy, finalize, export the private blob with the size-then-data call
        /// pair, and hand the blob to ImportPrivateBlob. That last step fills the coordinates, the
        /// scalar and curveId. Properties of a persisted key can only be set before
        /// NCryptFinalizeKey, so the policy step has to stay between creation and finalization.
        /// </summary>
        private void CreateKeyWithCng()
        {
            uint status = 0;
            IntPtr provider = IntPtr.Zero;
            IntPtr keyHandle = IntPtr.Zero;
            try
            {
                OpenProvider(ref provider);
                // A null key name is passed, and the algorithm name comes from the current curveId
                // through GetCngAlgorithmName.
                status = CreatePersistedKey(provider, out keyHandle, GetCngAlgorithmName(), null, 0, 0);
                if (status != 0)
                    CheckStatus(status);
                // BitConverter.GetBytes on an int yields four bytes, and that array length is what
                // SetProperty receives.
                byte[] policy = BitConverter.GetBytes(ExportPolicyValue);
                status = SetProperty(keyHandle, "Export Policy", policy, policy.Length, 2147483648u);
                if (status != 0)
                    CheckStatus(status);
                status = FinalizeKey(keyHandle, 0);
                if (status != 0)
                {
                    CheckStatus(status);
                }
                int size = 0;
                status = ExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, null, 0, out size, 0);
                if (status != 0)
                    CheckStatus(status);
                byte[] blob = new byte[size];
                status = ExportKey(keyHandle, IntPtr.Zero, "ECCPRIVATEBLOB", IntPtr.Zero, blob, blob.Length, out size, 0);
                if (status != 0)
                    CheckStatus(status);
                // The curve is taken from the exported blob's size and may overwrite the curveId
                // that was set before.
                ImportPrivateBlob(blob);
            }
            finally
            {
                FreeHandle(ref provider);
                FreeHandle(ref keyHandle);
            }
        }

        /// <summary>
        /// Both handles are taken by ref so the caller's finally block can free whatever was opened
        /// here. Any key handle the caller still holds is freed before ImportKey overwrites it, and
        /// the provider is opened only if it is not open yet.
        /// </summary>
        private void ImportCngKey(byte[] x, byte[] y, byte[] d, bool isPrivate, bool isKeyExchange, ref IntPtr keyHandle, ref IntPtr provider)
        {
            byte[] blob = BuildKeyBlob(x, y, d, isPrivate, isKeyExchange);
            OpenProvider(ref provider);
            FreeHandle(ref keyHandle);
            // The blob type follows isPrivate, the same flag BuildKeyBlob used to decide whether D
            // was included. A mismatch between the two would make the import fail.
            uint status = ImportKey(provider, IntPtr.Zero, isPrivate ? "ECCPRIVATEBLOB" : "ECCPUBLICBLOB", IntPtr.Zero, out keyHandle, blob, blob.Length, 0);
            if (status != 0)
                CheckStatus(status);
        }

        /// <summary>
        /// Zeroing the handle after FreeObject turns a second call into a no-op. The finally blocks
        /// rely on this when a handle was never opened or was already released by ImportCngKey.
        /// </summary>
        private void FreeHandle(ref IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                FreeObject(handle);
                handle = IntPtr.Zero;
            }
        }

        public override string SignatureAlgorithm
        {
            get
            {
                return "ECDsa";
            }
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
                return null;
            }
        }

        ~CngEcAlgorithm()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Both software ECDSA routines call this. The curve parameters must exist and pass their J
        /// check before the key itself is checked with validateFully; either failure throws.
        /// </summary>
        private void ValidateCurveAndKey()
        {
            if (!(key.GetCurveParameters() != null && key.GetCurveParameters().J()))
            {
                throw new CryptographicException("Invalid curve parameters");
            }
            if (!key.ValidateKey(validateFully))
            {
                throw new CryptographicException("The key is invalid");
            }
        }

        /// <summary>
        /// Software ECDSA signing with the held key. Missing or empty curve and key arrays are
        /// rejected before curve and key validation. The prime and order are loaded with
        /// FieldElement.l, while the generator and coefficients go through CurveParameters.T
        /// against the prime. The hash then becomes a number, and nonce generation plus point
        /// multiplication repeat until r is acceptable. Finally s is formed and the pair is encoded
        /// by signatureFormat.
        /// </summary>
        private byte[] SignHashSoftware(byte[] hash)
        {
            CurveParameters curve = key.GetCurveParameters();
            byte[] orderBytes = curve.Q, primeBytes = curve.f, secretBytes = key.privateScalar, aBytes = curve.j, bBytes = curve.L, gxBytes = curve.cov, gyBytes = curve.cow;
            int fieldParameter = curve.w, fieldType = curve.coz;
            // A null or zero-length array among the order, prime, secret, coefficients and
            // generator coordinates stops signing here with Bad key material, before any
            // validation.
            bool valid = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && secretBytes != null && secretBytes.Length != 0 && aBytes != null && aBytes.Length != 0 && bBytes != null && bBytes.Length != 0 && gxBytes != null && gxBytes.Length != 0 && gyBytes != null && gyBytes.Length != 0;
            if (!valid)
            {
                throw new CryptographicException("Bad key material.");
            }
            ValidateCurveAndKey();
            FieldElement hashNumber = new FieldElement(), gx = new FieldElement(), gy = new FieldElement(), curveA = new FieldElement(), curveB = new FieldElement(), orderNumber = new FieldElement(), prime = new FieldElement(), secret = new FieldElement(), r = new FieldElement(), s = new FieldElement(), pointX = new FieldElement(), pointY = new FieldElement(), nonce = new FieldElement(), nonceInverse = new FieldElement(), temp = new FieldElement();
            FieldElement.l(primeBytes, 0, primeBytes.Length, prime);
            FieldElement.l(orderBytes, 0, orderBytes.Length, orderNumber);
            CurveParameters.T(gxBytes, prime, ref gx);
            CurveParameters.T(gyBytes, prime, ref gy);
            CurveParameters.T(aBytes, prime, ref curveA);
            CurveParameters.T(bBytes, prime, ref curveB);
            // (bits + 7) >> 3 rounds a bit count up to whole bytes: a value of 256 from
            // FieldElement.U gives 32 and 521 gives 66. This length fixes the width of r and s in
            // the output and sizes the nonce below.
            int orderLength = FieldElement.U(orderNumber) + 7 >> 3;
            FieldElement.l(hash, 0, hash.Length, hashNumber);
            FieldElement.l(secretBytes, 0, secretBytes.Length, secret);
            // With format 1 and reduceHashModOrder set, the hash number is replaced by its
            // FieldElement.oL result against the order, but only when FieldElement.o(hash, order)
            // holds.
            if (signatureFormat == 1 && reduceHashModOrder)
            {
                if (FieldElement.o(hashNumber, orderNumber))
                {
                    FieldElement.oL(hashNumber, orderNumber, ref temp);
                    FieldElement.S(ref hashNumber, temp);
                }
            }
            else
            {
                // The excess is the hash size in bits minus the order's FieldElement.U value.
                // Example: a 64-byte hash gives 512 - 256 = 256 and is passed to FieldElement.b,
                // while a 32-byte hash against 384 gives a negative excess and stays as it is.
                int excessBits = (hash.Length << 3) - FieldElement.U(orderNumber);
                if (excessBits > 0)
                {
                    FieldElement.b(hashNumber, excessBits);
                }
            }
            // Each pass draws a fresh nonce whose size is (orderLength + 3) >> 2, for example 8
            // for 32 bytes and 17 for 66. The nonce is reduced against the order with
            // FieldElement.oL. The loop repeats while r, the reduced x of the nonce times the
            // generator, satisfies FieldElement.e, so every pass uses a new nonce.
            do
            {
                FieldElement.n(nonce, orderLength + 3 >> 2);
                FieldElement.oL(nonce, orderNumber, ref temp);
                // When the reduced nonce satisfies FieldElement.e, FieldElement.p writes temp plus
                // 1 into nonce; otherwise the reduced value itself becomes the nonce.
                if (FieldElement.e(temp))
                {
                    FieldElement.p(temp, 1u, nonce);
                }
                else
                    FieldElement.S(ref nonce, temp);
                // Only two field type codes are handled, sending the multiplication to
                // FieldOperations.O or FieldOperations.i. Only i takes the b coefficient, and the
                // argument orders differ. Any other code throws from inside the loop.
                if (fieldType == 24577)
                {
                    FieldOperations.O(gx, gy, prime, curveA, nonce, fieldParameter, ref pointX, ref pointY);
                }
                else if (fieldType == 24578)
                {
                    FieldOperations.i(gx, gy, curveA, curveB, prime, nonce, fieldParameter, ref pointX, ref pointY);
                }
                else
                    throw new CryptographicException("Unsupported field");
                FieldElement.oL(pointX, orderNumber, ref r);
            }
            while (FieldElement.e(r));
            // s comes from this chain: the nonce's FieldElement.F result against the order, secret
            // times r, adding the hash number, multiplying by that inverse, and a final reduction
            // by the order. pointX and pointY are reused as scratch, so they no longer hold the
            // point afterwards.
            FieldElement.F(nonce, orderNumber, ref temp, ref nonceInverse);
            FieldElement.z(secret, r, ref pointY);
            FieldElement.U(pointY, hashNumber, pointX);
            FieldElement.z(pointX, nonceInverse, ref pointY);
            FieldElement.oL(pointY, orderNumber, ref s);
            // Both values are written at orderLength bytes. Format 0 joins them, for example 32 +
            // 32 = 64 bytes, and any other format passes both to CipherFactory.xa.
            byte[] rBytes = FieldOperations.TW(r, orderLength);
            byte[] sBytes = FieldOperations.TW(s, orderLength);
            byte[] signature;
            if (signatureFormat == 0)
            {
                signature = new byte[rBytes.Length + sBytes.Length];
                Array.Copy(rBytes, 0, signature, 0, rBytes.Length);
                Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
            }
            else
                signature = CipherFactory.xa(rBytes, sBytes);
            return signature;
        }

        /// <summary>
        /// Software ECDSA check. After key checks, r and s must pass range tests, and u1 and u2 are
        /// formed from the inverse of s with the hash and with r. The generator times u1 and the
        /// public point times u2 are combined, and the combined x reduced by the order must equal
        /// r. Malformed signatures return false, while missing curve data throws.
        /// </summary>
        private bool VerifyHashSoftware(byte[] hash, byte[] signature)
        {
            CurveParameters curve = key.GetCurveParameters();
            // Curve and key validation runs before the signature is parsed, so a bad key throws
            // even when the signature is malformed.
            ValidateCurveAndKey();
            DecodedSignatureParts parts = new DecodedSignatureParts();
            // parts is filled by CipherFactory.xM when it accepts the signature; otherwise the
            // input is taken as r followed by s, split at the key length.
            bool isDer = CipherFactory.xM(signature, parts);
            if (!isDer)
            {
                // Example: with KeyLengthBytes 32, a 64-byte signature splits into 32 and 32
                // bytes, and a 32-byte one leaves rest 0 and returns false. A signature shorter
                // than the key length makes the first Array.Copy throw ArgumentException.
                int half = key.KeyLengthBytes();
                parts.i = new byte[half];
                Array.Copy(signature, 0, parts.i, 0, half);
                int rest = signature.Length - half;
                if (rest <= 0)
                    return false;
                parts.o = new byte[rest];
                Array.Copy(signature, half, parts.o, 0, rest);
            }
            byte[] orderBytes = curve.Q, primeBytes = curve.f, aBytes = curve.j, bBytes = curve.L, gxBytes = curve.cov, gyBytes = curve.cow, qxBytes = key.publicX, qyBytes = key.publicY;
            int fieldParameter = curve.w, fieldType = curve.coz;
            // Same material check as signing, except the public coordinates are required instead
            // of the private scalar.
            bool valid = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && aBytes != null && aBytes.Length != 0 && bBytes != null && bBytes.Length != 0 && gxBytes != null && gxBytes.Length != 0 && gyBytes != null && gyBytes.Length != 0 && qxBytes != null && qxBytes.Length != 0 && qyBytes != null && qyBytes.Length != 0;
            if (!valid)
            {
                throw new CryptographicException("Bad key material.");
            }
            FieldElement hashNumber = new FieldElement(), gx = new FieldElement(), gy = new FieldElement(), curveA = new FieldElement(), curveB = new FieldElement(), orderNumber = new FieldElement(), prime = new FieldElement(), qx = new FieldElement(), qy = new FieldElement(), r = new FieldElement(), s = new FieldElement(), sInverse = new FieldElement(), firstX = new FieldElement(), firstY = new FieldElement(), secondX = new FieldElement(), secondY = new FieldElement(), u1 = new FieldElement(), u2 = new FieldElement(), temp = new FieldElement();
            FieldElement.l(primeBytes, 0, primeBytes.Length, prime);
            FieldElement.l(orderBytes, 0, orderBytes.Length, orderNumber);
            CurveParameters.T(gxBytes, prime, ref gx);
            CurveParameters.T(gyBytes, prime, ref gy);
            CurveParameters.T(aBytes, prime, ref curveA);
            CurveParameters.T(bBytes, prime, ref curveB);
            // Coordinate width in bytes from the prime, rounded up in the same way as in signing.
            // Example: 521 gives 66, so a 67-byte public X or Y returns false here instead of
            // being loaded.
            int coordinateLength = FieldElement.U(prime) + 7 >> 3;
            if (qxBytes.Length > coordinateLength || qyBytes.Length > coordinateLength)
            {
                return false;
            }
            CurveParameters.T(qxBytes, prime, ref qx);
            CurveParameters.T(qyBytes, prime, ref qy);
            FieldElement.l(hash, 0, hash.Length, hashNumber);
            FieldElement.l(parts.i, 0, parts.i.Length, r);
            FieldElement.l(parts.o, 0, parts.o.Length, s);
            // The reducing hash treatment applies only when reduceHashModOrder is set and xM did
            // not decode the signature. Otherwise the excess-bit treatment runs, for example a
            // 48-byte hash against a 256 order value gives 128 excess bits.
            if (!isDer && reduceHashModOrder)
            {
                if (FieldElement.o(hashNumber, orderNumber))
                {
                    FieldElement.oL(hashNumber, orderNumber, ref temp);
                    FieldElement.S(ref hashNumber, temp);
                }
            }
            else
            {
                int excessBits = (hash.Length << 3) - FieldElement.U(orderNumber);
                if (excessBits > 0)
                {
                    FieldElement.b(hashNumber, excessBits);
                }
            }
            // r and s are rejected before any point arithmetic if either passes the FieldElement.o
            // test against the order or satisfies FieldElement.e. This returns false rather than
            // throwing.
            if (FieldElement.o(r, orderNumber) || FieldElement.o(s, orderNumber) || FieldElement.e(r) || FieldElement.e(s))
            {
                return false;
            }
            // u1 is the inverse of s times the hash, and u2 is the inverse times r, each reduced
            // by the order through FieldElement.oL.
            FieldElement.F(s, orderNumber, ref temp, ref sInverse);
            FieldElement.z(sInverse, hashNumber, ref temp);
            FieldElement.oL(temp, orderNumber, ref u1);
            FieldElement.z(sInverse, r, ref temp);
            FieldElement.oL(temp, orderNumber, ref u2);
            // The two products are combined by FieldOperations.e or FieldOperations.M into gx and
            // gy. The generator is overwritten, and gx then holds the combined x.
            if (fieldType == 24577)
            {
                FieldOperations.O(gx, gy, prime, curveA, u1, fieldParameter, ref firstX, ref firstY);
                FieldOperations.O(qx, qy, prime, curveA, u2, fieldParameter, ref secondX, ref secondY);
                FieldOperations.e(firstX, firstY, secondX, secondY, prime, curveA, fieldParameter, ref gx, ref gy);
            }
            else if (fieldType == 24578)
            {
                FieldOperations.i(gx, gy, curveA, curveB, prime, u1, fieldParameter, ref firstX, ref firstY);
                FieldOperations.i(qx, qy, curveA, curveB, prime, u2, fieldParameter, ref secondX, ref secondY);
                FieldOperations.M(firstX, firstY, secondX, secondY, curveA, prime, fieldParameter, ref gx, ref gy);
            }
            else
                throw new CryptographicException("Unsupported field");
            // A combined result whose gx.cqw is 0 ends verification with false before the final
            // comparison.
            if (gx.cqw == 0)
            {
                return false;
            }
            // Acceptance needs the combined x, reduced by FieldElement.oL against the order, to
            // match r under FieldElement.K.
            FieldElement.oL(gx, orderNumber, ref temp);
            return FieldElement.K(temp, r);
        }

        /// <summary>
        /// Static, so it ignores useCng and any instance key. X25519 and X448 public keys produce
        /// 32- and 56-byte outputs from CurveOperations.J and XE. Other curves load the public
        /// point, scalar and curve values with FieldElement.l and scale the scalar by the cofactor
        /// when asked. They then multiply with the routine chosen by the field type and return the
        /// x coordinate sized to the field.
        /// </summary>
        public static byte[] DeriveSharedSecret(byte[] privateKey, EcKeyPair publicKey, bool useCofactor)
        {
            if (publicKey.IsX25519())
            {
                byte[] secret25519 = new byte[32];
                // The private key bytes go straight to CurveOperations.J with the public key's
                // edwardsPublicKey; neither length is checked here.
                CurveOperations.J(privateKey, publicKey.edwardsPublicKey, secret25519);
                return secret25519;
            }
            if (publicKey.IsX448())
            {
                byte[] secret448 = new byte[56];
                CurveOperations.XE(privateKey, publicKey.edwardsPublicKey, secret448);
                return secret448;
            }
            CurveParameters curve = publicKey.GetCurveParameters();
            byte[] qxBytes = publicKey.publicX, qyBytes = publicKey.publicY, scalarBytes = privateKey, primeBytes = curve.f, aBytes = curve.j, bBytes = curve.L;
            int fieldParameter = curve.w, fieldType = curve.coz;
            FieldElement qx = new FieldElement(), qy = new FieldElement(), curveA = new FieldElement(), curveB = new FieldElement(), prime = new FieldElement(), scalar = new FieldElement(), resultX = new FieldElement(), resultY = new FieldElement();
            FieldElement.l(qxBytes, 0, qxBytes.Length, qx);
            FieldElement.l(qyBytes, 0, qyBytes.Length, qy);
            FieldElement.l(scalarBytes, 0, scalarBytes.Length, scalar);
            FieldElement.l(primeBytes, 0, primeBytes.Length, prime);
            FieldElement.l(aBytes, 0, aBytes.Length, curveA);
            FieldElement.l(bBytes, 0, bBytes.Length, curveB);
            // With useCofactor set, the base scalar is added to the scalar curve.o - 1 more
            // times. Example: curve.o = 4 runs the loop three times. A cofactor of 1 skips this
            // entirely.
            if (useCofactor && curve.o > 1)
            {
                FieldElement baseScalar = new FieldElement();
                FieldElement.S(ref baseScalar, scalar);
                for (int index = 1; index < curve.o; index++)
                {
                    FieldElement.U(scalar, baseScalar, scalar);
                }
            }
            // Handles the same two field type codes as signing; any other code throws before a
            // result exists.
            if (fieldType == 24577)
            {
                FieldOperations.O(qx, qy, prime, curveA, scalar, fieldParameter, ref resultX, ref resultY);
            }
            else if (fieldType == 24578)
            {
                FieldOperations.i(qx, qy, curveA, curveB, prime, scalar, fieldParameter, ref resultX, ref resultY);
            }
            else
            {
                throw new CryptographicException("Unsupported field");
            }
            // The x bytes come out at resultX.cqw * 4 bytes and are cut to the field width from
            // curve.h() rounded up to bytes, keeping the trailing bytes. Example: a 68-byte result
            // for a 521-bit field, which rounds to 66 bytes, loses its first 2 bytes. A shorter
            // result is returned without padding.
            int length = resultX.cqw * 4;
            byte[] sharedX = FieldOperations.TW(resultX, length);
            int fieldLength = curve.h();
            fieldLength = fieldLength + 7 >> 3;
            if (sharedX.Length > fieldLength)
            {
                byte[] trimmed = new byte[fieldLength];
                Array.Copy(sharedX, sharedX.Length - fieldLength, trimmed, 0, fieldLength);
                return trimmed;
            }
            return sharedX;
        }

        /// <summary>
        /// Picks the EdDSA variant from the key type and the preHashed and context fields, and
        /// throws in CNG mode or when the Edwards key arrays are missing or differ in length.
        /// Ed25519 uses Ph when preHashed, Ctx when the context is non-empty and the plain variant
        /// otherwise, into a 64-byte signature. Ed448 uses Ph when preHashed and the context-taking
        /// variant otherwise, into 114 bytes. The Ph helpers receive isPrehashed true, so data must
        /// then be exactly 64 bytes.
        /// </summary>
        public byte[] SignEdDsa(byte[] data)
        {
            if (useCng)
            {
                throw new CryptographicException("EdDSA is not available in CNG.");
            }
            if (!(key.edwardsPrivateKey != null && key.edwardsPublicKey != null && key.edwardsPrivateKey.Length == key.edwardsPublicKey.Length))
            {
                throw new CryptographicException("Bad key material.");
            }
            byte[] signature;
            if (key.IsEd25519())
            {
                signature = new byte[64];
                if (preHashed)
                {
                    SignEd25519Ph(data, 0, data.Length, true, context, key.edwardsPublicKey, key.edwardsPrivateKey, signature);
                }
                else if (context != null && context.Length != 0)
                {
                    SignEd25519Ctx(data, 0, data.Length, context, key.edwardsPublicKey, key.edwardsPrivateKey, signature);
                }
                else
                    SignEd25519(data, 0, data.Length, key.edwardsPublicKey, key.edwardsPrivateKey, signature);
            }
            else if (key.IsEd448())
            {
                signature = new byte[114];
                if (preHashed)
                {
                    SignEd448Ph(data, 0, data.Length, true, context, key.edwardsPublicKey, key.edwardsPrivateKey, signature);
                }
                else
                    SignEd448(data, 0, data.Length, context, key.edwardsPublicKey, key.edwardsPrivateKey, signature);
            }
            else
                throw new CryptographicException("Bad key material.");
            return signature;
        }

        /// <summary>
        /// Length problems visible up front return false: a public key whose length differs from
        /// KeyLengthBytes, a signature not 64 bytes for Ed25519 or 114 for Ed448, and keys of
        /// neither type. Problems found inside the helpers, such as a bad context length or a
        /// prehash that is not 64 bytes, throw instead. The variant choice mirrors SignEdDsa, so a
        /// signature checks only under the same preHashed and context settings.
        /// </summary>
        public bool VerifyEdDsa(byte[] data, byte[] signature)
        {
            if (useCng)
            {
                throw new CryptographicException("EdDSA is not available in CNG.");
            }
            if (!(key.edwardsPublicKey != null && key.edwardsPublicKey.Length == key.KeyLengthBytes()))
            {
                return false;
            }
            if (key.IsEd25519())
            {
                if (signature.Length != 64)
                {
                    return false;
                }
                if (preHashed)
                {
                    return VerifyEd25519Ph(data, 0, data.Length, true, context, key.edwardsPublicKey, signature);
                }
                if (context != null && context.Length != 0)
                {
                    return VerifyEd25519Ctx(data, 0, data.Length, context, key.edwardsPublicKey, signature);
                }
                return VerifyEd25519(data, 0, data.Length, key.edwardsPublicKey, signature);
            }
            if (key.IsEd448())
            {
                if (signature.Length != 114)
                {
                    return false;
                }
                if (IsPreHashed())
                {
                    return VerifyEd448Ph(data, 0, data.Length, true, context, key.edwardsPublicKey, signature);
                }
                return VerifyEd448(data, 0, data.Length, context, key.edwardsPublicKey, signature);
            }
            return false;
        }

        /// <summary>
        /// Used before CNG verification. If CipherFactory.xM decodes the signature, each part is
        /// padded or trimmed to the curve's key length by EcKeyPair.PadOrTrim and the two are
        /// joined, for example 32 + 32 = 64 bytes. A signature xM does not decode is returned
        /// unchanged for the native check to judge.
        /// </summary>
        protected static byte[] PadSignature(byte[] signature, int curveId)
        {
            DecodedSignatureParts parts = new DecodedSignatureParts();
            if (!CipherFactory.xM(signature, parts))
            {
                return signature;
            }
            int length = EcKeyPair.KeyLengthForCurve(curveId);
            parts.i = EcKeyPair.PadOrTrim(parts.i, length);
            parts.o = EcKeyPair.PadOrTrim(parts.o, length);
            byte[] raw = new byte[parts.i.Length + parts.o.Length];
            Array.Copy(parts.i, 0, raw, 0, parts.i.Length);
            Array.Copy(parts.o, 0, raw, parts.i.Length, parts.o.Length);
            return raw;
        }

        /// <summary>
        /// Splits the input into equal halves, r first, and passes them to CipherFactory.xa. With
        /// an odd length the last byte is dropped, so 65 bytes give two 32-byte halves.
        /// </summary>
        protected static byte[] ConvertRawSignature(byte[] signature)
        {
            byte[] r = new byte[signature.Length / 2];
            byte[] s = new byte[r.Length];
            Array.Copy(signature, 0, r, 0, r.Length);
            Array.Copy(signature, r.Length, s, 0, s.Length);
            return CipherFactory.xa(r, s);
        }

        /// <summary>
        /// Signs without a context. The 32-byte private key is hashed with the object from
        /// CipherFactory.C("SHA512"), and the digest's first half is clamped. The second half is
        /// hashed with the message to give the nonce, which passes through CurveOperations.M, Bq
        /// and BW before the first 32 signature bytes are hashed with the public key and the
        /// message into the challenge. CurveOperations.I then writes from offset 32 using the
        /// challenge, the clamped digest and the nonce.
        /// </summary>
        private static void SignEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            if (!(privateKey.Length == 32 && publicKey.Length == 32))
            {
                throw new CryptographicException(BadKeyLengthMessage);
            }
            if (!(signature.Length >= 64))
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey25519 point = new ExpandedKey25519();
            HashAlgorithm sha = CipherFactory.C("SHA512");
            byte[] expanded = sha.ComputeHash(privateKey, 0, privateKey.Length);
            // In byte 0 the low three bits are cleared. In byte 31 the top two bits are cleared
            // and bit 6 is set. Example: 0xFF becomes 0xF8 in byte 0 and 0x7F in byte 31.
            expanded[0] = (byte)(expanded[0] & 248);
            expanded[31] = (byte)(expanded[31] & 63 | 64);
            sha.Initialize();
            // Only digest bytes 32 to 63 enter the nonce hash, followed by the message. Initialize
            // above resets the object after the key hash so the two digests do not mix.
            sha.TransformBlock(expanded, 32, 32, expanded, 32);
            sha.TransformFinalBlock(message, offset, count);
            byte[] nonce = CipherFactory.e(sha);
            CurveOperations.M(nonce);
            CurveOperations.Bq(ref point, nonce);
            CurveOperations.BW(signature, point);
            sha.Initialize();
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(message, offset, count);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.I(signature, 32, challenge, expanded, nonce);
        }

        /// <summary>
        /// Follows SignEd25519 step for step, but both hashes start with Ed25519ContextPrefix, then
        /// StringHelper.G of the context length, then the context bytes. The context must be 1 to
        /// 255 bytes: 0 and 256 both throw. This is why SignEdDsa sends empty contexts to the plain
        /// variant.
        /// </summary>
        private static void SignEd25519Ctx(byte[] message, int offset, int count, byte[] contextData, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            if (!(privateKey.Length == 32 && publicKey.Length == 32))
            {
                throw new CryptographicException(BadKeyLengthMessage);
            }
            if (!(contextData.Length != 0 && !(contextData.Length > 255)))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            if (!(signature.Length >= 64))
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey25519 point = new ExpandedKey25519();
            HashAlgorithm sha = CipherFactory.C("SHA512");
            byte[] expanded = sha.ComputeHash(privateKey);
            expanded[0] = (byte)(expanded[0] & 248);
            expanded[31] = (byte)(expanded[31] & 63 | 64);
            sha.Initialize();
            sha.TransformBlock(Ed25519ContextPrefix, 0, Ed25519ContextPrefix.Length, Ed25519ContextPrefix, 0);
            // The same length bytes are hashed again ahead of the challenge, so the nonce hash and
            // the challenge hash share an identical prefix.
            byte[] contextLength = StringHelper.G(contextData.Length);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(expanded, 32, 32, expanded, 32);
            sha.TransformFinalBlock(message, offset, count);
            byte[] nonce = CipherFactory.e(sha);
            CurveOperations.M(nonce);
            CurveOperations.Bq(ref point, nonce);
            CurveOperations.BW(signature, point);
            sha.Initialize();
            sha.TransformBlock(Ed25519ContextPrefix, 0, Ed25519ContextPrefix.Length, Ed25519ContextPrefix, 0);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(message, offset, count);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.I(signature, 32, challenge, expanded, nonce);
        }

        /// <summary>
        /// Works like the Ctx variant but uses Ed25519PhPrefix, allows an empty context (0 to 255
        /// bytes) and hashes a 64-byte prehash instead of the message. With isPrehashed the input
        /// must already be 64 bytes and is copied. Otherwise the message is hashed with the same
        /// object, which is reset before the key expansion reuses it.
        /// </summary>
        private static void SignEd25519Ph(byte[] message, int offset, int count, bool isPrehashed, byte[] contextData, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            if (!(privateKey.Length == 32 && publicKey.Length == 32))
            {
                throw new CryptographicException(BadKeyLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            if (!(signature.Length >= 64))
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey25519 point = new ExpandedKey25519();
            HashAlgorithm sha = CipherFactory.C("SHA512");
            byte[] prehash;
            if (isPrehashed)
            {
                if (count != 64)
                {
                    throw new CryptographicException(BadHashLengthMessage);
                }
                prehash = new byte[count];
                Array.Copy(message, offset, prehash, 0, count);
            }
            else
            {
                prehash = sha.ComputeHash(message, offset, count);
                sha.Initialize();
            }
            byte[] expanded = sha.ComputeHash(privateKey, 0, privateKey.Length);
            expanded[0] = (byte)(expanded[0] & 248);
            expanded[31] = (byte)(expanded[31] & 63 | 64);
            sha.Initialize();
            sha.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
            byte[] contextLength = StringHelper.G(contextData.Length);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(expanded, 32, 32, expanded, 32);
            sha.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] nonce = CipherFactory.e(sha);
            CurveOperations.M(nonce);
            CurveOperations.Bq(ref point, nonce);
            CurveOperations.BW(signature, point);
            sha.Initialize();
            sha.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.I(signature, 32, challenge, expanded, nonce);
        }

        /// <summary>
        /// Checks a context-free signature. Wrong key or signature lengths throw. A signature whose
        /// last byte has any of its top three bits set, or a public key that CurveOperations.BU
        /// cannot decode, returns false. The challenge is rebuilt from R, the public key and the
        /// message as in signing, and W and z turn it with the public point and s into 32 bytes
        /// that must equal the signature's first 32.
        /// </summary>
        private static bool VerifyEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] signature)
        {
            if (publicKey.Length != 32)
            {
                throw new CryptographicException(BadPublicKeyLengthMessage);
            }
            if (signature.Length != 64)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey25519 publicPoint = new ExpandedKey25519();
            Ed25519Point resultPoint = new Ed25519Point();
            HashAlgorithm sha = CipherFactory.C("SHA512");
            // 224 masks the top three bits of byte 63. For example 0x1F passes and 0x20 fails
            // before any hashing.
            if (!((signature[63] & 224) == 0 && CurveOperations.BU(ref publicPoint, publicKey)))
                return false;
            byte[] sBytes = new byte[32];
            Array.Copy(signature, 32, sBytes, 0, 32);
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(message, offset, count);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.W(ref resultPoint, challenge, publicPoint, sBytes);
            byte[] encoded = new byte[32];
            CurveOperations.z(encoded, resultPoint);
            // Compares byte by byte and returns false at the first difference.
            for (int index = 0; index < 32; index++)
            {
                if (encoded[index] != signature[index])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as VerifyEd25519, with the context prefix, length and bytes hashed ahead of
        /// R, which matches what SignEd25519Ctx hashes for the same context. The context must again
        /// be 1 to 255 bytes, otherwise the method throws.
        /// </summary>
        private static bool VerifyEd25519Ctx(byte[] message, int offset, int count, byte[] contextData, byte[] publicKey, byte[] signature)
        {
            if (publicKey.Length != 32)
            {
                throw new CryptographicException(BadPublicKeyLengthMessage);
            }
            if (signature.Length != 64)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            if (!(contextData.Length != 0 && !(contextData.Length > 255)))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            ExpandedKey25519 publicPoint = new ExpandedKey25519();
            Ed25519Point resultPoint = new Ed25519Point();
            HashAlgorithm sha = CipherFactory.C("SHA512");
            if (!((signature[63] & 224) == 0 && CurveOperations.BU(ref publicPoint, publicKey)))
                return false;
            byte[] sBytes = new byte[32];
            Array.Copy(signature, 32, sBytes, 0, 32);
            byte[] contextLength = StringHelper.G(contextData.Length);
            sha.TransformBlock(Ed25519ContextPrefix, 0, Ed25519ContextPrefix.Length, Ed25519ContextPrefix, 0);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(message, offset, count);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.W(ref resultPoint, challenge, publicPoint, sBytes);
            byte[] encoded = new byte[32];
            CurveOperations.z(encoded, resultPoint);
            for (int index = 0; index < 32; index++)
            {
                if (encoded[index] != signature[index])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors SignEd25519Ph. The signature bits and the public key are checked before the hash
        /// object is created. The 64-byte prehash is then copied or computed, and the challenge is
        /// built with Ed25519PhPrefix and the context.
        /// </summary>
        private static bool VerifyEd25519Ph(byte[] message, int offset, int count, bool isPrehashed, byte[] contextData, byte[] publicKey, byte[] signature)
        {
            if (publicKey.Length != 32)
            {
                throw new CryptographicException(BadPublicKeyLengthMessage);
            }
            if (signature.Length != 64)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            ExpandedKey25519 publicPoint = new ExpandedKey25519();
            Ed25519Point resultPoint = new Ed25519Point();
            if (!((signature[63] & 224) == 0 && CurveOperations.BU(ref publicPoint, publicKey)))
                return false;
            HashAlgorithm sha = CipherFactory.C("SHA512");
            byte[] prehash;
            if (isPrehashed)
            {
                if (count != 64)
                {
                    throw new CryptographicException(BadHashLengthMessage);
                }
                prehash = new byte[count];
                Array.Copy(message, offset, prehash, 0, count);
            }
            else
            {
                prehash = sha.ComputeHash(message, offset, count);
                sha.Initialize();
            }
            byte[] sBytes = new byte[32];
            Array.Copy(signature, 32, sBytes, 0, 32);
            byte[] contextLength = StringHelper.G(contextData.Length);
            sha.TransformBlock(Ed25519PhPrefix, 0, Ed25519PhPrefix.Length, Ed25519PhPrefix, 0);
            sha.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            sha.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            sha.TransformBlock(signature, 0, 32, signature, 0);
            sha.TransformBlock(publicKey, 0, 32, publicKey, 0);
            sha.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] challenge = CipherFactory.e(sha);
            CurveOperations.M(challenge);
            CurveOperations.W(ref resultPoint, challenge, publicPoint, sBytes);
            byte[] encoded = new byte[32];
            CurveOperations.z(encoded, resultPoint);
            for (int index = 0; index < 32; index++)
            {
                if (encoded[index] != signature[index])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Ed448 counterpart of SignEd25519, built on Shake256 with K(912) applied after
        /// construction and after every Initialize. The 57-byte private key expands into a digest
        /// whose clamped start becomes secretScalar through Wm, and digest bytes 57 onward seed the
        /// nonce hash. The context prefix, length and context are always hashed, even when the
        /// context is empty. Signature bytes 0 to 56 come from HT and bytes 57 to 112 hold s from
        /// XT.
        /// </summary>
        private static void SignEd448(byte[] message, int offset, int count, byte[] contextData, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            if (!(privateKey.Length == 57 && publicKey.Length == 57))
            {
                throw new CryptographicException(BadKeyLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            if (signature.Length != 114)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey448 point = new ExpandedKey448();
            Shake256 shake = new Shake256();
            shake.K(912);
            byte[] expanded = shake.ComputeHash(privateKey, 0, 57);
            // Clears the low two bits of byte 0 and sets the top bit of byte 55. Example: 0xFF
            // becomes 0xFC and 0x00 becomes 0x80.
            expanded[0] = (byte)(expanded[0] & 252);
            expanded[55] = (byte)(expanded[55] | 128);
            uint[] secretScalar = new uint[14];
            CurveOperations.Wm(ref secretScalar, expanded);
            shake.Initialize();
            shake.K(912);
            shake.TransformBlock(Ed448ContextPrefix, 0, Ed448ContextPrefix.Length, Ed448ContextPrefix, 0);
            byte[] contextLength = StringHelper.G(contextData.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            // The nonce hash takes 57 digest bytes starting at offset 57, not the bytes that fed
            // secretScalar.
            shake.TransformBlock(expanded, 57, 57, expanded, 57);
            shake.TransformFinalBlock(message, offset, count);
            byte[] nonceHash = CipherFactory.e(shake);
            uint[] nonce = new uint[14];
            CurveOperations.XA(ref nonce, nonceHash, nonceHash.Length);
            CurveOperations.WW(point, nonce);
            CurveOperations.HT(signature, point);
            shake.Initialize();
            shake.K(912);
            shake.TransformBlock(Ed448ContextPrefix, 0, Ed448ContextPrefix.Length, Ed448ContextPrefix, 0);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(message, offset, count);
            byte[] challengeHash = CipherFactory.e(shake);
            uint[] challenge = new uint[14];
            CurveOperations.XA(ref challenge, challengeHash, challengeHash.Length);
            // CurveOperations.u combines nonce, challenge and secretScalar, all 14-element arrays,
            // and writes back into nonce, which XT then encodes as the 56-byte s.
            CurveOperations.u(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] sBytes = new byte[56];
            CurveOperations.XT(ref sBytes, nonce, 56);
            Array.Copy(sBytes, 0, signature, 57, 56);
            // Byte 113 is forced to 0, the value VerifyEd448 and VerifyEd448Ph require.
            signature[113] = 0;
        }

        /// <summary>
        /// Same as SignEd448, but with Ed448PhPrefix and a 64-byte prehash in place of the message.
        /// Without isPrehashed the message is hashed with K(512) set, and Initialize plus K(912)
        /// then reconfigure the same Shake256 for key expansion.
        /// </summary>
        private static void SignEd448Ph(byte[] message, int offset, int count, bool isPrehashed, byte[] contextData, byte[] publicKey, byte[] privateKey, byte[] signature)
        {
            if (!(privateKey.Length == 57 && publicKey.Length == 57))
            {
                throw new CryptographicException(BadKeyLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            if (signature.Length != 114)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            ExpandedKey448 point = new ExpandedKey448();
            Shake256 shake = new Shake256();
            byte[] prehash;
            if (isPrehashed)
            {
                if (count != 64)
                {
                    throw new CryptographicException(BadHashLengthMessage);
                }
                prehash = new byte[count];
                Array.Copy(message, offset, prehash, 0, count);
            }
            else
            {
                shake.K(512);
                prehash = shake.ComputeHash(message, offset, count);
            }
            shake.Initialize();
            shake.K(912);
            byte[] expanded = shake.ComputeHash(privateKey, 0, 57);
            expanded[0] = (byte)(expanded[0] & 252);
            expanded[55] = (byte)(expanded[55] | 128);
            uint[] secretScalar = new uint[14];
            CurveOperations.Wm(ref secretScalar, expanded);
            shake.Initialize();
            shake.K(912);
            shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
            byte[] contextLength = StringHelper.G(contextData.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            shake.TransformBlock(expanded, 57, 57, expanded, 57);
            shake.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] nonceHash = CipherFactory.e(shake);
            uint[] nonce = new uint[14];
            CurveOperations.XA(ref nonce, nonceHash, nonceHash.Length);
            CurveOperations.WW(point, nonce);
            CurveOperations.HT(signature, point);
            shake.Initialize();
            shake.K(912);
            shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] challengeHash = CipherFactory.e(shake);
            uint[] challenge = new uint[14];
            CurveOperations.XA(ref challenge, challengeHash, challengeHash.Length);
            CurveOperations.u(ref nonce, 14, challenge, 14, secretScalar, 14, -1);
            byte[] sBytes = new byte[56];
            CurveOperations.XT(ref sBytes, nonce, 56);
            Array.Copy(sBytes, 0, signature, 57, 56);
            signature[113] = 0;
        }

        /// <summary>
        /// Wrong key, signature or context lengths throw. A nonzero byte 113, a public key or R
        /// that Hp cannot decode, or an s for which Wm returns 0 give false. The challenge is
        /// rebuilt from the context, R, public key and message as in SignEd448. expected comes from
        /// s through Xu, while left starts from the public point and is combined with the challenge
        /// by Wl and with the point HY derives from R. Both go through sJ before Hz compares them.
        /// </summary>
        private static bool VerifyEd448(byte[] message, int offset, int count, byte[] contextData, byte[] publicKey, byte[] signature)
        {
            if (publicKey.Length != 57)
            {
                throw new CryptographicException(BadPublicKeyLengthMessage);
            }
            if (signature.Length != 114)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            Ed448FieldElement left = new Ed448FieldElement(), right = new Ed448FieldElement(), expected = new Ed448FieldElement();
            Ed448Point point = new Ed448Point();
            ExpandedKey448 publicPoint = new ExpandedKey448(), rPoint = new ExpandedKey448();
            if (!(signature[113] == 0 && CurveOperations.Hp(ref publicPoint, publicKey) && CurveOperations.Hp(ref rPoint, signature)))
                return false;
            byte[] sBytes = new byte[57];
            uint[] s = new uint[14];
            Array.Copy(signature, 57, sBytes, 0, 57);
            // s is read from the 57 bytes after R. A Wm result of 0 rejects it before any hashing
            // takes place.
            if (CurveOperations.Wm(ref s, sBytes) == 0)
                return false;
            Shake256 shake = new Shake256();
            shake.K(912);
            shake.TransformBlock(Ed448ContextPrefix, 0, Ed448ContextPrefix.Length, Ed448ContextPrefix, 0);
            byte[] contextLength = StringHelper.G(contextData.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(message, offset, count);
            byte[] challengeHash = CipherFactory.e(shake);
            uint[] challenge = new uint[14];
            CurveOperations.XA(ref challenge, challengeHash, challengeHash.Length);
            CurveOperations.Xu(ref expected, s, 448);
            CurveOperations.HJ(ref left, publicPoint);
            CurveOperations.Wl(ref left, challenge);
            CurveOperations.HJ(ref right, rPoint);
            CurveOperations.HY(ref point, right);
            CurveOperations.HK(ref left, point);
            CurveOperations.sJ(expected);
            CurveOperations.sJ(left);
            return CurveOperations.Hz(left, expected);
        }

        /// <summary>
        /// Uses the same checks and the same final comparison as VerifyEd448. Only the hashed input
        /// differs: Ed448PhPrefix and a 64-byte prehash, either given or computed with K(512)
        /// before the object is reset and set to K(912).
        /// </summary>
        private static bool VerifyEd448Ph(byte[] message, int offset, int count, bool isPrehashed, byte[] contextData, byte[] publicKey, byte[] signature)
        {
            if (publicKey.Length != 57)
            {
                throw new CryptographicException(BadPublicKeyLengthMessage);
            }
            if (signature.Length != 114)
            {
                throw new CryptographicException(BadSignatureLengthMessage);
            }
            if (!(contextData.Length <= 255))
            {
                throw new CryptographicException(BadContextLengthMessage);
            }
            Ed448FieldElement left = new Ed448FieldElement(), right = new Ed448FieldElement(), expected = new Ed448FieldElement();
            Ed448Point point = new Ed448Point();
            ExpandedKey448 publicPoint = new ExpandedKey448(), rPoint = new ExpandedKey448();
            if (!(signature[113] == 0 && CurveOperations.Hp(ref publicPoint, publicKey) && CurveOperations.Hp(ref rPoint, signature)))
                return false;
            byte[] sBytes = new byte[57];
            uint[] s = new uint[14];
            Array.Copy(signature, 57, sBytes, 0, 57);
            if (CurveOperations.Wm(ref s, sBytes) == 0)
                return false;
            Shake256 shake = new Shake256();
            byte[] prehash;
            if (isPrehashed)
            {
                if (count != 64)
                {
                    throw new CryptographicException(BadHashLengthMessage);
                }
                prehash = new byte[count];
                Array.Copy(message, offset, prehash, 0, count);
            }
            else
            {
                shake.K(512);
                prehash = shake.ComputeHash(message, offset, count);
            }
            shake.Initialize();
            shake.K(912);
            shake.TransformBlock(Ed448PhPrefix, 0, Ed448PhPrefix.Length, Ed448PhPrefix, 0);
            byte[] contextLength = StringHelper.G(contextData.Length);
            shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
            shake.TransformBlock(contextData, 0, contextData.Length, contextData, 0);
            shake.TransformBlock(signature, 0, 57, signature, 0);
            shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
            shake.TransformFinalBlock(prehash, 0, prehash.Length);
            byte[] challengeHash = CipherFactory.e(shake);
            uint[] challenge = new uint[14];
            CurveOperations.XA(ref challenge, challengeHash, challengeHash.Length);
            CurveOperations.Xu(ref expected, s, 448);
            CurveOperations.HJ(ref left, publicPoint);
            CurveOperations.Wl(ref left, challenge);
            CurveOperations.HJ(ref right, rPoint);
            CurveOperations.HY(ref point, right);
            CurveOperations.HK(ref left, point);
            CurveOperations.sJ(expected);
            CurveOperations.sJ(left);
            return CurveOperations.Hz(left, expected);
        }

        public static string EcPublicKeyOid = "1.2.840.10045.2.1";
        public static string HashKdfName = "HASH";
        public static string HmacKdfName = "HMAC";
        public static string TlsPrfKdfName = "TLS_PRF";
        public static string ConcatKdfName = "SP800_56A_CONCAT";
        /// <summary>
        /// Indexes 0 to 2 match the curveId values handled by ImportPrivateBlob, BuildKeyBlob and
        /// GetCngAlgorithmName.
        /// </summary>
        public static int CurveIndexP256 = 0;
        public static int CurveIndexP384 = 1;
        public static int CurveIndexP521 = 2;
        public static int CurveIndexEd25519 = 3;
        public static int CurveIndexEd448 = 4;
        public static int CurveIndexX25519 = 5;
        public static int KeyIdSlotEight = 8;
        public static int KeyIdSlotNine = 9;
        public static int KeyIdSlotTen = 10;
        public static int KeyIdSlotEleven = 11;
        public static int KeyIdSlotTwelve = 12;
        /// <summary>
        /// These names reach CreatePersistedKey through GetCngAlgorithmName.
        /// </summary>
        private static string CurveP256Name = "ECDSA_P256";
        private static string CurveP384Name = "ECDSA_P384";
        private static string CurveP521Name = "ECDSA_P521";
        /// <summary>
        /// OpenProvider opens this provider for every CNG operation.
        /// </summary>
        private static string KeyStorageProviderName = "Microsoft Software Key Storage Provider";
        /// <summary>
        /// CreateKeyWithCng writes this value as four bytes into the Export Policy property.
        /// </summary>
        private static int ExportPolicyValue = 2;
        /// <summary>
        /// Initial value of the context field. Its zero length selects plain Ed25519 signing.
        /// </summary>
        private static byte[] EmptyContext = new byte[0];
        private static string BadKeyLengthMessage = "Bad key parameter length";
        private static string BadPublicKeyLengthMessage = "Bad public key parameter length";
        private static string BadSignatureLengthMessage = "Bad signature parameter length";
        private static string BadHashLengthMessage = "Bad message hash length";
        private static string BadContextLengthMessage = "Bad context parameter length";
        /// <summary>
        /// The two Ed25519 prefixes differ only in their last byte, 0 for the Ctx helpers and 1 for
        /// the Ph helpers. SignEd25519 and VerifyEd25519 hash no prefix at all.
        /// </summary>
        private static byte[] Ed25519ContextPrefix = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 0 };
        private static byte[] Ed25519PhPrefix = new byte[] { 83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115, 1 };
        /// <summary>
        /// The Ed448 prefixes also differ only in their last byte. The first is used by SignEd448
        /// and VerifyEd448, the second by the Ph helpers.
        /// </summary>
        private static byte[] Ed448ContextPrefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 0 };
        private static byte[] Ed448PhPrefix = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 1 };
    }
}
