using System;
using System.Collections;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    /// <summary>
    /// Holds the result of Load: the certificates taken from the signed-data content, the raw blob,
    /// and a holder for the first certificate in sorted order. Load never resets Certificates
    /// before adding to it, so a second Load on the same instance sorts the old and new
    /// certificates together.
    /// </summary>
    internal sealed class Pkcs7Parser
    {
        /// <summary>
        /// Steps run in a fixed order: collect the certificates, sort them, keep the blob, then
        /// build Certificate from index 0. Building the holder before sorting would wrap whichever
        /// certificate came first in the blob instead.
        /// </summary>
        public void Load(byte[] blob)
        {
            Pkcs7SignedData signedData = new Pkcs7SignedData();
            signedData.H(blob);
            bool check = signedData.L.K is ContentInfo;
            if (!check)
            {
                throw new CryptoException(271, "Blob is not a correct PKCS7 structure.");
            }
            ContentInfo content = (ContentInfo)signedData.L.K;
            for (int index = 0; index < content.u.H(); index++)
            {
                Certificates.Add(content.u.g(index));
            }
            // SortChain reorders the same list object in place, which is why nothing is assigned
            // back here.
            SortChain(Certificates);
            // Only the array reference is stored, so later writes by the caller into that array
            // show through Data.
            Data = blob;
            // When Certificates.g() is 0 no holder is built and Certificate stays null, so callers
            // must check it before use.
            Certificate = Certificates.g() == 0 ? null : new CertificateHolder((Certificate)Certificates.H(0));
        }
        /// <summary>
        /// Orders the list from issuer to subject by matching issuer names against subject names.
        /// The first loop starts from the first certificate in the bundle and climbs to the top
        /// issuer. The second loop starts from the first certificate, now the last entry, and
        /// descends to the lowest subject.
        /// Lists of zero or one certificate are left as they are.
        /// </summary>
        private void SortChain(CertificateList chain)
        {
            CertificateList ordered;
            Certificate current, issuer, subject;
            int index;
            bool check = chain.g() > 1;
            if (!check)
            {
                return;
            }
            // Example: with a bundle [leaf, inter] where leaf's issuer string equals inter's
            // subject string and no entry matches inter's issuer, the upward loop puts inter in
            // front, giving [inter, leaf]. The downward loop from leaf then finds no entry issued
            // by leaf's subject and stops. Seeding with [inter, leaf] gives the same result:
            // nothing above inter, then leaf is found below it.
            ordered = new CertificateList();
            current = (Certificate)chain.H(0);
            chain.g(0);
            ordered.Add(current);
            // The loop only exits when FindLinked returns null; each pass moves current to the
            // match just found.
            while (true)
            {
                issuer = FindLinked(current, chain, true);
                check = issuer == null;
                if (!check)
                {
                    current = issuer;
                    // Issuers are inserted at index 0 so the list grows upward, and each found
                    // issuer becomes the certificate whose issuer is sought next.
                    ordered.D(current, 0);
                }
                else
                {
                    break;
                }
            }
            // The downward walk continues from the seed, the last entry, so subjects hanging below
            // the seed can be reached too.
            current = (Certificate)ordered.H(ordered.g() - 1);
            while (true)
            {
                subject = FindLinked(current, chain, false);
                check = subject == null;
                if (!check)
                {
                    current = subject;
                    // Subjects are appended at the end, which keeps every issuer ahead of the
                    // certificates below it.
                    ordered.Add(current);
                }
                else
                {
                    break;
                }
            }
            // The caller's list is emptied and refilled rather than replaced, so Load's
            // Certificates field sees the new order. A certificate that no name link connects to
            // the seed is not copied back.
            chain.Clear();
            for (index = 0; index < ordered.g(); index++)
            {
                chain.Add(ordered.H(index));
            }
        }
        /// <summary>
        /// Links certificates by comparing strings that KeyParser.w builds from name fields. With
        /// findIssuer true it returns the first pool entry whose subject string equals cert's
        /// issuerName; otherwise it returns the first entry whose issuer string equals cert's
        /// subjectName. string.Equals is ordinal and case-sensitive, so names that differ only in
        /// case do not link. When several entries match, the lowest index wins, and null means no
        /// link.
        /// </summary>
        private Certificate FindLinked(Certificate cert, CertificateList pool, bool findIssuer)
        {
            // Both strings are built on every call, although each branch reads only one of them.
            string subjectName = KeyParser.w(cert.F.e.W.y);
            string issuerName = KeyParser.w(cert.F.e.k.y);
            bool check = !findIssuer;
            if (!check)
            {
                for (int index = 0; index < pool.g(); index++)
                {
                    Certificate candidate = (Certificate)pool.H(index);
                    string candidateSubject = KeyParser.w(candidate.F.e.W.y);
                    check = !issuerName.Equals(candidateSubject);
                    if (!check)
                    {
                        pool.g(index);
                        return candidate;
                    }
                }
            }
            else
            {
                for (int index = 0; index < pool.g(); index++)
                {
                    Certificate candidate = (Certificate)pool.H(index);
                    string candidateIssuer = KeyParser.w(candidate.F.e.k.y);
                    check = !subjectName.Equals(candidateIssuer);
                    if (!check)
                    {
                        pool.g(index);
                        return candidate;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Filled by Load and reordered in place by SortChain.
        /// </summary>
        public CertificateList Certificates = new CertificateList();
        /// <summary>
        /// Starts as DisposableBase.y and holds the blob from the most recent Load.
        /// </summary>
        public byte[] Data = DisposableBase.y;
        /// <summary>
        /// Null before any Load, and also after a Load that leaves the list empty.
        /// </summary>
        public CertificateHolder Certificate = null;
    }
    /// <summary>
    /// Pairs a certificate with its own KeyMaterialStore. Both constructors create the store fresh
    /// and pass it, with the value at Cert.F.e.G, to KeyParser.fy, so two holders never share a
    /// store.
    /// </summary>
    internal sealed class CertificateHolder
    {
        public Certificate Cert = null;
        public KeyMaterialStore KeyStore = null;
        public CertificateHolder(Certificate certificate)
        {
            Cert = certificate;
            KeyStore = new KeyMaterialStore();
            KeyParser.fy(KeyStore, Cert.F.e.G);
        }
        public CertificateHolder(byte[] encoded)
        {
            Cert = new Certificate();
            KeyStore = new KeyMaterialStore();
            // Cert.H(encoded) must run before the next line reads Cert.F.e.G from the same
            // certificate.
            Cert.H(encoded);
            KeyParser.fy(KeyStore, Cert.F.e.G);
        }
        public byte[] GetEncoded()
        {
            // If the public Cert field has been set to null, this returns DisposableBase.y instead
            // of calling Cert.H().
            byte[] encoded = Cert == null ? DisposableBase.y : Cert.H();
            return encoded;
        }
    }
    /// <summary>
    /// Reads and writes a text store. Its first line is the Cryptoki library path and the rest is
    /// an armored SECURITY KEY block of token and key fields. ParseStore copies those fields into
    /// Attributes under PKCS11_* keys and builds a key store, and Serialize writes them back from
    /// Attributes in the same order.
    /// </summary>
    internal sealed class Pkcs11CertificateStore
    {
        public void ParseStore(string storeText, string password)
        {
            // Every failure inside this block, including the two code-202 exceptions thrown in it,
            // is caught below. Each is rethrown as a new code-202 exception whose message begins
            // "Failed to parse PKCS11 certificate".
            try
            {
                // Both "\r\n" and a lone "\r" become "\n" before the single IndexOf below. For
                // example, "lib\r\nrest" becomes "lib\nrest" and splits at index 3 in either form.
                storeText = storeText.Replace("\r\n", "\n").Replace("\r", "\n");
                int lineEnd = storeText.IndexOf("\n");
                bool check = lineEnd >= 0;
                if (!check)
                {
                    throw new CryptoException(202, "Invalid PKCS#11 certificate store: PKCS#11 Cryptoki library missed.");
                }
                // The library path is everything before the first "\n", and the key block is
                // everything after it. This matches the layout Serialize produces.
                string libraryPath = ByteUtilities.R(storeText, 0, lineEnd);
                string keyBlock = ByteUtilities.R(storeText, lineEnd + 1, storeText.Length);
                // The label passed here matches the BEGIN and END markers that Serialize writes.
                byte[] keyData = KeyParser.fg(keyBlock, "SECURITY KEY");
                Asn1Reader reader = new Asn1Reader(keyData);
                reader.ec();
                // A value other than 14 rejects the text before any attribute is written.
                check = reader.eq() == 14;
                if (!check)
                {
                    throw new CryptoException(202, "Invalid PKCS#11 certificate store");
                }
                // Attributes written from here on are not rolled back if a later field fails, so a
                // failed parse can leave the table partly filled.
                DictionaryHelper.c(Attributes, "PKCS11_DLL_PATH", libraryPath);
                DictionaryHelper.c(Attributes, "PKCS11_SLOT_ID", reader.bD(0).oS());
                DictionaryHelper.c(Attributes, "PKCS11_SLOT_DESC", reader.bD(1).on());
                DictionaryHelper.c(Attributes, "PKCS11_MANUFACTURER_ID", reader.bD(2).on());
                DictionaryHelper.c(Attributes, "PKCS11_HARDWARE_VERSION", reader.bD(3).on());
                DictionaryHelper.c(Attributes, "PKCS11_FIRMWARE_VERSION", reader.bD(4).on());
                DictionaryHelper.c(Attributes, "PKCS11_TOKEN_LABEL", reader.bD(5).on());
                DictionaryHelper.c(Attributes, "PKCS11_TOKEN_MANUFACTURER_ID", reader.bD(6).on());
                DictionaryHelper.c(Attributes, "PKCS11_TOKEN_MODEL", reader.bD(7).on());
                DictionaryHelper.c(Attributes, "PKCS11_SERIAL_NUMBER", reader.bD(8).on());
                string publicKeyPem = ByteUtilities.nh(reader.bD(9).on());
                DictionaryHelper.c(Attributes, "PKCS11_PUBLIC_KEY_PEM", publicKeyPem);
                DictionaryHelper.c(Attributes, "PKCS11_KEY_ID", reader.bD(10).on());
                DictionaryHelper.c(Attributes, "PKCS11_CERT_NAME", ByteUtilities.nm(reader.bD(11).on()));
                // Key handles are stored boxed as ulong. Serialize unboxes them with (ulong), and
                // unboxing requires the exact boxed type, so these casts and Serialize's must
                // change together.
                DictionaryHelper.c(Attributes, "PKCS11_PRIVATE_KEY_HANDLE", (ulong)ByteUtilities.nf(ByteUtilities.nh(reader.bD(12).on())));
                DictionaryHelper.c(Attributes, "PKCS11_PUBLIC_KEY_HANDLE", (ulong)ByteUtilities.nf(ByteUtilities.nh(reader.bD(13).on())));
                // A public-key field that starts with a certificate PEM header becomes a
                // CertificateHolder, and KeyStore is that holder's own store. Any other text is
                // imported as a PEM key into a fresh store.
                check = !publicKeyPem.StartsWith("-----BEGIN CERTIFICATE-----");
                if (!check)
                {
                    Certificate = new CertificateHolder(ByteUtilities.S(ByteUtilities.no(publicKeyPem), "CERTIFICATE"));
                    KeyStore = Certificate.KeyStore;
                }
                else
                {
                    KeyStore = new KeyMaterialStore();
                    KeyParser.ImportPemKey(KeyStore, publicKeyPem);
                }
                // The store receives a reference to this same Hashtable, not a copy. Edits through
                // either object are seen by both, and KeyMaterialStore.Reset on that store empties
                // this table too.
                KeyStore.Attributes = Attributes;
            }
            catch (Exception error)
            {
                throw new CryptoException(202, "Failed to parse PKCS11 certificate: " + CryptoException.n(error));
            }
        }
        /// <summary>
        /// Writes the fields in the order ParseStore reads them, indexes 0 through 13, so
        /// ParseStore can read them back at the same positions. Each cast expects the type
        /// ParseStore stored, and a value of another type in Attributes makes the cast throw
        /// InvalidCastException. The password argument is not read.
        /// </summary>
        public string Serialize(string password)
        {
            string libraryPath = (string)DictionaryHelper.c(Attributes, "PKCS11_DLL_PATH");
            Asn1Reader writer = new Asn1Reader();
            writer.St();
            writer.bk((int)DictionaryHelper.c(Attributes, "PKCS11_SLOT_ID"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_SLOT_DESC"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_MANUFACTURER_ID"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_HARDWARE_VERSION"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_FIRMWARE_VERSION"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_TOKEN_LABEL"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_TOKEN_MANUFACTURER_ID"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_TOKEN_MODEL"));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_SERIAL_NUMBER"));
            writer.Z(ByteUtilities.nC((string)DictionaryHelper.c(Attributes, "PKCS11_PUBLIC_KEY_PEM")));
            writer.Z((byte[])DictionaryHelper.c(Attributes, "PKCS11_KEY_ID"));
            writer.Z(ByteUtilities.nC((string)DictionaryHelper.c(Attributes, "PKCS11_CERT_NAME")));
            writer.Z(ByteUtilities.nC(((ulong)DictionaryHelper.c(Attributes, "PKCS11_PRIVATE_KEY_HANDLE")).ToString()));
            writer.Z(ByteUtilities.nC(((ulong)DictionaryHelper.c(Attributes, "PKCS11_PUBLIC_KEY_HANDLE")).ToString()));
            writer.So();
            // Produces the layout ParseStore expects: the library path, one "\n", then the armored
            // block with no trailing newline.
            string result = libraryPath + "\n-----BEGIN SECURITY KEY-----\n" + ByteUtilities.p(writer.eH()) + "\n-----END SECURITY KEY-----";
            return result;
        }
        /// <summary>
        /// Set by ParseStore only when the stored public-key field is a certificate; otherwise it
        /// stays null.
        /// </summary>
        public CertificateHolder Certificate = null;
        /// <summary>
        /// Either the certificate holder's own store or a fresh one built from a PEM key. After
        /// ParseStore its Attributes refers to this instance's table.
        /// </summary>
        public KeyMaterialStore KeyStore = null;
        /// <summary>
        /// Keys are the PKCS11_* names, and the values keep the types ParseStore stored, which
        /// Serialize's casts rely on.
        /// </summary>
        public System.Collections.Hashtable Attributes = new System.Collections.Hashtable();
    }
    /// <summary>
    /// Base for the key classes below. Each subclass checks its fields in Initialize, then sets
    /// KeyHandle when private material is present and ParamsHandle when public material is present,
    /// leaving a handle null when its half is absent. KeyType uses the same ids as
    /// KeyMaterialStore: 1 RSA, 2 DSA, 3 EC, 4 EdDSA.
    /// </summary>
    internal abstract class AsymmetricKeyBase
    {
        public abstract int GetKeySize();
        public IPrivateKeyParams GetKeyHandle()
        {
            IPrivateKeyParams handle = KeyHandle;
            return handle;
        }
        public IKeyHandle GetParamsHandle()
        {
            IKeyHandle handle = ParamsHandle;
            return handle;
        }
        public int GetKeyTypeId()
        {
            int type = KeyType;
            return type;
        }
        /// <summary>
        /// A null or empty provider goes to KeyFactory.S(algorithm); any non-empty provider name
        /// goes to KeyFactory.p(algorithm, provider).
        /// </summary>
        protected internal static KeyFactory CreateAlgorithm(string algorithm, string provider)
        {
            KeyFactory factory;
            bool check = provider == null || !(provider.Length > 0);
            if (!check)
            {
                factory = KeyFactory.p(algorithm, provider);
            }
            else
            {
                factory = KeyFactory.S(algorithm);
            }
            return factory;
        }
        protected internal IPrivateKeyParams KeyHandle = null;
        protected internal IKeyHandle ParamsHandle = null;
        /// <summary>
        /// Stays 0 until a subclass sets it; EdDsaKey sets it only inside Initialize.
        /// </summary>
        protected internal int KeyType = 0;
    }
    /// <summary>
    /// Callers set the public fields directly before calling Initialize, which writes any derived
    /// values back into Exponent1, Exponent2 and Coefficient.
    /// </summary>
    internal sealed class RsaKey : AsymmetricKeyBase
    {
        public Asn1Integer Modulus = null;
        public Asn1Integer PublicExponent = null;
        public Asn1Integer PrivateExponent = null;
        public Asn1Integer Prime1 = null;
        public Asn1Integer Prime2 = null;
        public Asn1Integer Exponent1 = null;
        public Asn1Integer Exponent2 = null;
        public Asn1Integer Coefficient = null;
        public RsaKey()
        {
            KeyType = 1;
        }
        /// <summary>
        /// The precondition checks run outside the try, so a missing modulus or exponent reports
        /// its own message. Any failure from the factory or the derivations becomes "Could not
        /// validate RSA key data.", and the cause is dropped. The two halves are independent:
        /// PublicExponent alone yields only ParamsHandle, and PrivateExponent alone yields only
        /// KeyHandle.
        /// </summary>
        public void Initialize(string provider)
        {
            string message;
            KeyFactory factory;
            bool check = !(this.Modulus == null);
            if (!check)
            {
                message = "RSA key data contained no modulus.";
                throw new CryptoException(280, message);
            }
            check = PublicExponent != null || PrivateExponent != null;
            if (!check)
            {
                message = "RSA key data contained no public or private values.";
                throw new CryptoException(280, message);
            }
            try
            {
                factory = AsymmetricKeyBase.CreateAlgorithm("RSA", provider);
                check = PublicExponent == null;
                if (!check)
                {
                    ParamsHandle = factory.rl(new RsaPublicParams(this.Modulus, PublicExponent));
                }
                check = PrivateExponent == null;
                if (!check)
                {
                    // Full private parameters need the public exponent and both primes. If any of
                    // them is missing, the private key is built from only the modulus and private
                    // exponent through haT.
                    check = PublicExponent == null || this.Prime1 == null || Prime2 == null;
                    if (!check)
                    {
                        // Missing Exponent1, Exponent2 and Coefficient are computed from
                        // PrivateExponent and the primes. Values already set are used as given and
                        // are not checked against the others.
                        check = !(Exponent1 == null);
                        if (!check)
                        {
                            Exponent1 = PrivateExponent.F(this.Prime1.m(Asn1Integer.dnz));
                        }
                        check = !(this.Exponent2 == null);
                        if (!check)
                        {
                            this.Exponent2 = PrivateExponent.F(Prime2.m(Asn1Integer.dnz));
                        }
                        check = !(Coefficient == null);
                        if (!check)
                        {
                            Coefficient = Prime2.bk(this.Prime1);
                        }
                        KeyHandle = factory.rQ(new RsaParams(this.Modulus, PublicExponent, PrivateExponent, this.Prime1, Prime2, Exponent1, this.Exponent2, Coefficient));
                    }
                    else
                    {
                        KeyHandle = factory.rQ(new haT(this.Modulus, PrivateExponent));
                    }
                }
            }
            catch (Exception)
            {
                message = "Could not validate RSA key data.";
                throw new CryptoException(280, message);
            }
        }
        public override int GetKeySize()
        {
            // Returns 0 when no modulus is set; otherwise the size comes from Modulus.Y().
            int size = this.Modulus != null ? this.Modulus.Y() : 0;
            return size;
        }
    }
    internal sealed class DsaKey : AsymmetricKeyBase
    {
        public Asn1Integer PrivateValue = null;
        public Asn1Integer Prime = null;
        public Asn1Integer Subprime = null;
        public Asn1Integer Generator = null;
        public Asn1Integer PublicValue = null;
        public DsaKey()
        {
            KeyType = 2;
        }
        /// <summary>
        /// Requires Prime, Subprime and Generator, plus at least one of PublicValue and
        /// PrivateValue. A missing PublicValue is derived from Generator, PrivateValue and Prime
        /// before the try block. An exception from that derivation therefore escapes unconverted,
        /// and the derived value stays in the field.
        /// </summary>
        public void Initialize(string provider)
        {
            string message;
            KeyFactory factory;
            bool check = Prime != null && Subprime != null && Generator != null;
            if (!check)
            {
                message = "DSA key data is missing one or more parameters.";
                throw new CryptoException(280, message);
            }
            check = this.PublicValue != null || PrivateValue != null;
            if (!check)
            {
                message = "DSA key data contained no public or private values.";
                throw new CryptoException(280, message);
            }
            check = !(this.PublicValue == null);
            if (!check)
            {
                this.PublicValue = Generator.k(PrivateValue, Prime);
            }
            try
            {
                factory = AsymmetricKeyBase.CreateAlgorithm("DSA", provider);
                check = this.PublicValue == null;
                if (!check)
                {
                    // This branch also runs for private-only input once the step above has filled
                    // PublicValue.
                    base.ParamsHandle = factory.rl(new DsaPublicParams(this.PublicValue, Prime, Subprime, Generator));
                }
                check = PrivateValue == null;
                if (!check)
                {
                    KeyHandle = factory.rQ(new DsaParams(PrivateValue, Prime, Subprime, Generator));
                }
            }
            catch (Exception)
            {
                message = "Could not validate DSA key data.";
                throw new CryptoException(280, message);
            }
        }
        public override int GetKeySize()
        {
            // The size comes from Prime, and is 0 when Prime is unset.
            int size = Prime != null ? Prime.Y() : 0;
            return size;
        }
    }
    /// <summary>
    /// Accepts only ids 3, 4, 5 and 6. Any other id throws code 280 at construction, so an instance
    /// holds one of those four.
    /// </summary>
    internal sealed class EdDsaAlgorithm
    {
        private int algorithm;
        public EdDsaAlgorithm(int algorithmId)
        {
            bool valid = algorithmId == 3 || algorithmId == 4 || algorithmId == 5 || algorithmId == 6;
            if (!valid)
            {
                throw new CryptoException(280, "Invalid EdDSA algorithm.");
            }
            algorithm = algorithmId;
        }
        public int GetAlgorithm()
        {
            int result = algorithm;
            return result;
        }
    }
    internal sealed class EdDsaKey : AsymmetricKeyBase
    {
        public int Algorithm;
        public byte[] PublicKey;
        public byte[] PrivateKey;
        public string Context;
        public EdDsaKey()
        {
        }
        /// <summary>
        /// Calls Initialize immediately, so invalid input throws from this constructor. The
        /// parameterless constructor leaves every field unset and KeyType at 0 until Initialize is
        /// called.
        /// </summary>
        public EdDsaKey(int algorithm, byte[] publicKey, byte[] privateKey, string context, string provider)
        {
            Algorithm = algorithm;
            PublicKey = publicKey;
            PrivateKey = privateKey;
            this.Context = context;
            Initialize(provider);
        }
        /// <summary>
        /// Prefers the public key's byte length, falls back to the private key's, and returns 0
        /// when neither handle exists. For example, a 32-byte public key gives 32 whatever the
        /// private key's length.
        /// </summary>
        public override int GetKeySize()
        {
            int size;
            bool check = ParamsHandle == null;
            if (!check)
            {
                size = ((EdDsaPublicKey)ParamsHandle).GetLength();
            }
            else
            {
                check = KeyHandle == null;
                if (!check)
                {
                    size = ((EdDsaPrivateKey)KeyHandle).GetLength();
                }
                else
                {
                    size = 0;
                }
            }
            return size;
        }
        /// <summary>
        /// KeyType is set to 4 before the algorithm id is checked. An invalid id therefore throws
        /// "Invalid EdDSA algorithm." from outside the try and leaves KeyType at 4. The
        /// missing-data exception here is built without a numeric code, unlike the other failures
        /// in this method.
        /// </summary>
        public void Initialize(string provider)
        {
            EdDsaAlgorithm algorithm;
            bool check = PrivateKey != null || PublicKey != null;
            if (!check)
            {
                throw new CryptoException("EdDsa key data contained no public or private values.");
            }
            KeyType = 4;
            algorithm = new EdDsaAlgorithm(Algorithm);
            try
            {
                check = PublicKey == null;
                if (!check)
                {
                    ParamsHandle = new EdDsaPublicKey(PublicKey, algorithm);
                }
                check = PrivateKey == null;
                if (!check)
                {
                    // The private key is given PublicKey even when that is null, and keeps the
                    // Context string with it.
                    KeyHandle = new EdDsaPrivateKey(PrivateKey, PublicKey, this.Context, algorithm);
                }
            }
            catch (Exception)
            {
                throw new CryptoException(280, "Could not validate EdDSA key data.");
            }
        }
        public static string GetOidForAlgorithm(int algorithm)
        {
            string oid;
            bool check = !(algorithm == 3);
            if (!check)
            {
                oid = "1.3.101.112";
            }
            else
            {
                check = !(algorithm == 4);
                if (!check)
                {
                    oid = "1.3.101.113";
                }
                else
                {
                    oid = "";
                }
            }
            return oid;
        }
    }
    /// <summary>
    /// CurveId -1 means no curve has been chosen. The static helpers below map ids 0, 1 and 2 to
    /// nistp256, nistp384 and nistp521.
    /// </summary>
    internal sealed class EcKey : AsymmetricKeyBase
    {
        public Asn1Integer PublicX = null;
        public Asn1Integer PublicY = null;
        public Asn1Integer PrivateKey = null;
        public int CurveId = -1;
        public EcKey()
        {
            KeyType = 3;
        }
        /// <summary>
        /// Accepts a private key alone, or both public coordinates. A single coordinate with no
        /// private key is rejected. ParamsHandle is built only from a complete X/Y pair, while the
        /// private handle takes the coordinates as they are, possibly null.
        /// </summary>
        public void Initialize(string provider)
        {
            string message, curveName;
            CurveParameters parameters;
            bool check = !(CurveId == -1);
            if (!check)
            {
                message = "EC key data contained no EC parameter.";
                throw new CryptoException(280, message);
            }
            check = this.PublicX != null && PublicY != null || PrivateKey != null;
            if (!check)
            {
                message = "EC key data contained no public or private values.";
                throw new CryptoException(280, message);
            }
            try
            {
                // The curve name and parameters are resolved inside the try. An unsupported
                // CurveId therefore surfaces as "Could not validate EC key data." rather than the
                // curve error from GetCurveParameters.
                curveName = AsnEncoder.D(CurveId);
                parameters = GetCurveParameters(CurveId);
                check = this.PublicX == null || PublicY == null;
                if (!check)
                {
                    ParamsHandle = new EcPublicKeyData(this.PublicX, PublicY, parameters, curveName);
                }
                check = PrivateKey == null;
                if (!check)
                {
                    KeyHandle = new EcPrivateKeyData(PrivateKey, this.PublicX, PublicY, parameters, curveName);
                }
            }
            catch (Exception)
            {
                message = "Could not validate EC key data.";
                throw new CryptoException(280, message);
            }
        }
        /// <summary>
        /// Measures the private value first, then PublicX. PublicY is never consulted, and the
        /// result is 0 when both are null.
        /// </summary>
        public override int GetKeySize()
        {
            int size;
            bool check = PrivateKey == null;
            if (!check)
            {
                size = PrivateKey.Y();
            }
            else
            {
                check = this.PublicX == null;
                if (!check)
                {
                    size = this.PublicX.Y();
                }
                else
                {
                    size = 0;
                }
            }
            return size;
        }
        /// <summary>
        /// Ids 0, 1 and 2 map to the same lookup index, and any other id passes -1 to hoB.T. A null
        /// curve from that lookup ends in "Unsupported EC curve." Each curve value is wrapped as
        /// Asn1Integer(1, ...) before being assembled into CurveParameters.
        /// </summary>
        public static CurveParameters GetCurveParameters(int curveId)
        {
            int index = -1;
            bool check = !(curveId == 0);
            if (!check)
            {
                index = 0;
            }
            else
            {
                check = !(curveId == 1);
                if (!check)
                {
                    index = 1;
                }
                else
                {
                    check = !(curveId == 2);
                    if (!check)
                    {
                        index = 2;
                    }
                }
            }
            CurveParameters result = null;
            hoB curve = hoB.T(index);
            check = !(curve == null);
            if (!check)
            {
                throw new CryptoException(280, "Error decoding key: Unsupported EC curve.");
            }
            hnr field = new hnr(new hnh(new Asn1Integer(1, curve.x)), new Asn1Integer(1, curve.U), new Asn1Integer(1, curve.N), null);
            result = new CurveParameters(field, new haZ(new Asn1Integer(1, curve.J), new Asn1Integer(1, curve.djn)), new Asn1Integer(1, curve.Q), curve.G);
            CurveParameters parameters = result;
            return parameters;
        }
        /// <summary>
        /// The inverse of GetCurveName for the three listed names: "nistp384" gives 1, and
        /// GetCurveName(1) gives "nistp384" back. Null or any unlisted name gives -1, the same
        /// value Initialize treats as no curve. Matching goes through ByteUtilities.dc.
        /// </summary>
        public static int GetCurveIdFromName(string name)
        {
            int curveId;
            bool check = !(name == null);
            if (!check)
            {
                curveId = -1;
            }
            else
            {
                check = !ByteUtilities.dc(name, "nistp256");
                if (!check)
                {
                    curveId = 0;
                }
                else
                {
                    check = !ByteUtilities.dc(name, "nistp384");
                    if (!check)
                    {
                        curveId = 1;
                    }
                    else
                    {
                        check = !ByteUtilities.dc(name, "nistp521");
                        if (!check)
                        {
                            curveId = 2;
                        }
                        else
                        {
                            curveId = -1;
                        }
                    }
                }
            }
            return curveId;
        }
        /// <summary>
        /// Both -1 and any id outside 0 to 2 return null.
        /// </summary>
        public static string GetCurveName(int curveId)
        {
            string name, result;
            bool check = !(curveId == -1);
            if (!check)
            {
                result = null;
            }
            else
            {
                name = null;
                check = !(curveId == 0);
                if (!check)
                {
                    name = "nistp256";
                }
                else
                {
                    check = !(curveId == 1);
                    if (!check)
                    {
                        name = "nistp384";
                    }
                    else
                    {
                        check = !(curveId == 2);
                        if (!check)
                        {
                            name = "nistp521";
                        }
                    }
                }
                result = name;
            }
            return result;
        }
        /// <summary>
        /// Identifies the curve by its values rather than its name. Values read from
        /// parameters.R(), parameters.w() and parameters.v() are converted with ToBytes and handed
        /// to a new hoB, and its D() index of 0, 1 or 2 becomes the id. Any other index, or null
        /// parameters, gives -1.
        /// </summary>
        public static int GetCurveIdFromParameters(CurveParameters parameters)
        {
            int curveId;
            bool check = !(parameters == null);
            if (!check)
            {
                curveId = -1;
            }
            else
            {
                hnh field = (hnh)parameters.R().k();
                hoB curve = new hoB(ToBytes(field.F()), ToBytes(parameters.R().B()), ToBytes(parameters.R().S()), ToBytes(parameters.w().J()), ToBytes(parameters.w().i()), ToBytes(parameters.v()), parameters.R().c());
                int index = curve.D();
                check = !(index == 0);
                if (!check)
                {
                    curveId = 0;
                }
                else
                {
                    check = !(index == 1);
                    if (!check)
                    {
                        curveId = 1;
                    }
                    else
                    {
                        check = !(index == 2);
                        if (!check)
                        {
                            curveId = 2;
                        }
                        else
                        {
                            curveId = -1;
                        }
                    }
                }
            }
            return curveId;
        }
        /// <summary>
        /// A null value returns a null array instead of throwing, so absent parts reach hoB as
        /// null.
        /// </summary>
        protected internal static byte[] ToBytes(Asn1Integer value)
        {
            byte[] bytes;
            bool check = !(value == null);
            if (!check)
            {
                bytes = null;
            }
            else
            {
                bytes = value.O();
            }
            return bytes;
        }
    }
    /// <summary>
    /// Holds an EC public point together with its curve parameters and curve name. EcKey.Initialize
    /// creates it as the ParamsHandle.
    /// </summary>
    internal sealed class EcPublicKeyData : IQueryResultSource, IKeyHandle, IBinarySource, IResultProvider
    {
        private haZ point;
        private CurveParameters curve;
        private string curveName;
        public EcPublicKeyData(Asn1Integer x, Asn1Integer y, CurveParameters parameters, string name)
        {
            point = new haZ(x, y);
            this.curve = parameters;
            curveName = name;
        }
        public haZ GetPoint()
        {
            haZ result = point;
            return result;
        }
        /// <summary>
        /// The encoder receives the curve name before encoder.H() is read for each coordinate
        /// conversion; keep that order. The encoded point and the curve name are then stored
        /// together in an xhD, and its H() output is returned.
        /// </summary>
        public byte[] EncodeKey()
        {
            AsnEncoder encoder = new AsnEncoder();
            encoder.Y(curveName);
            encoder.dhw = AsnEncoder.a(point.J().O(), encoder.H());
            encoder.l = AsnEncoder.a(point.i().O(), encoder.H());
            byte[] publicPoint = encoder.k(false);
            xhD info = new xhD();
            info.l = curveName;
            info.n = publicPoint;
            byte[] encoded = info.H();
            byte[] result = encoded;
            return result;
        }
        public CurveParameters GetCurve()
        {
            CurveParameters result = this.curve;
            return result;
        }
        /// <summary>
        /// Equality compares both point coordinates and the curve name; the stored CurveParameters
        /// are not compared.
        /// </summary>
        public override bool Equals(object other)
        {
            EcPublicKeyData key;
            bool equal;
            bool check = other is EcPublicKeyData;
            if (!check)
            {
                equal = false;
            }
            else
            {
                key = (EcPublicKeyData)other;
                equal = point.J().Equals(key.point.J()) && point.i().Equals(key.point.i()) && curveName.Equals(key.curveName);
            }
            return equal;
        }
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            return hash;
        }
    }
    /// <summary>
    /// The private counterpart that EcKey.Initialize builds as the KeyHandle. The public
    /// coordinates are optional.
    /// </summary>
    internal sealed class EcPrivateKeyData : IReadableStore, IPrivateKeyParams, IBinarySource, IResultProvider
    {
        private CurveParameters curve;
        private string curveName;
        protected internal Asn1Integer PrivateValue = null;
        protected internal Asn1Integer PublicX = null;
        protected internal Asn1Integer PublicY = null;
        public EcPrivateKeyData(Asn1Integer privateValue, Asn1Integer x, Asn1Integer y, CurveParameters parameters, string name)
        {
            this.PrivateValue = privateValue;
            PublicX = x;
            this.PublicY = y;
            curve = parameters;
            curveName = name;
        }
        public Asn1Integer GetPrivateValue()
        {
            Asn1Integer result = this.PrivateValue;
            return result;
        }
        /// <summary>
        /// The private value is always encoded. Coordinates are added only when both X and Y are
        /// present, so a key with one coordinate encodes as private-only.
        /// </summary>
        public byte[] EncodeKey()
        {
            xYq info = new xYq();
            info.l = new AsnEncoder();
            info.l.Y(curveName);
            info.l.d = AsnEncoder.a(this.PrivateValue.O(), info.l.H());
            bool check = PublicX == null || this.PublicY == null;
            if (!check)
            {
                info.l.dhw = AsnEncoder.a(PublicX.O(), info.l.H());
                info.l.l = AsnEncoder.a(this.PublicY.O(), info.l.H());
            }
            byte[] encoded = info.H();
            byte[] result = encoded;
            return result;
        }
        public CurveParameters GetCurve()
        {
            CurveParameters result = curve;
            return result;
        }
    }
    internal sealed class EdDsaPublicKey : IKeyHandle, IBinarySource
    {
        private byte[] keyBytes;
        private EdDsaAlgorithm algorithm;
        public EdDsaPublicKey(byte[] key, EdDsaAlgorithm algorithmValue)
        {
            algorithm = algorithmValue;
            keyBytes = key;
        }
        public int GetLength()
        {
            int length = keyBytes == null ? 0 : keyBytes.Length;
            return length;
        }
        /// <summary>
        /// The algorithm id selects the OID through EdDsaKey.GetOidForAlgorithm, and the key bytes
        /// are stored unchanged.
        /// </summary>
        public byte[] EncodeKey()
        {
            xhe info = new xhe();
            info.S = EdDsaKey.GetOidForAlgorithm(algorithm.GetAlgorithm());
            info.l = keyBytes;
            byte[] encoded = info.H();
            return encoded;
        }
        public EdDsaAlgorithm GetAlgorithm()
        {
            EdDsaAlgorithm result = algorithm;
            return result;
        }
        public byte[] GetKeyBytes()
        {
            byte[] result = keyBytes;
            return result;
        }
        /// <summary>
        /// Compares only the raw key bytes through ByteArrayUtil.F. Two keys with equal bytes but
        /// different algorithm ids are equal.
        /// </summary>
        public override bool Equals(object other)
        {
            EdDsaPublicKey key;
            bool equal;
            bool check = other is EdDsaPublicKey;
            if (!check)
            {
                equal = false;
            }
            else
            {
                key = (EdDsaPublicKey)other;
                equal = ByteArrayUtil.F(GetKeyBytes(), key.GetKeyBytes());
            }
            return equal;
        }
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            return hash;
        }
    }
    /// <summary>
    /// Keeps the context string, but EncodeKey writes only the OID, the private bytes and the
    /// public bytes.
    /// </summary>
    internal sealed class EdDsaPrivateKey : IPrivateKeyParams, IBinarySource
    {
        private byte[] keyBytes;
        private byte[] publicKey;
        private string context;
        private EdDsaAlgorithm algorithm;
        public EdDsaPrivateKey(byte[] privateKey, byte[] publicKeyBytes, string contextValue, EdDsaAlgorithm algorithmValue)
        {
            this.algorithm = algorithmValue;
            keyBytes = privateKey;
            this.publicKey = publicKeyBytes;
            context = contextValue;
        }
        public int GetLength()
        {
            int length = keyBytes == null ? 0 : keyBytes.Length;
            return length;
        }
        public byte[] EncodeKey()
        {
            xYT info = new xYT();
            info.U = EdDsaKey.GetOidForAlgorithm(this.algorithm.GetAlgorithm());
            info.y = keyBytes;
            info.v = this.publicKey;
            byte[] encoded = info.H();
            return encoded;
        }
        public byte[] GetKeyBytes()
        {
            byte[] result = keyBytes;
            return result;
        }
        public EdDsaAlgorithm GetAlgorithm()
        {
            EdDsaAlgorithm result = this.algorithm;
            return result;
        }
    }
    /// <summary>
    /// Carries key material of one type, chosen by KeyType: 1 RSA, 2 DSA, 3 EC, 4 EdDSA, 0 none.
    /// The Is*, Export* and GetKeySize methods read only the parameter slot that matches KeyType.
    /// Callers set the public fields directly. Each export checks KeyType first and, where it
    /// applies, completeness before copying.
    /// </summary>
    internal sealed class KeyMaterialStore
    {
        public int KeyType;
        public RSAParameters RsaParams = default(RSAParameters);
        public DSAParameters DsaParams = default(DSAParameters);
        public AsnEncoder EcParams = new AsnEncoder();
        public AsnEncoder EdParams = new AsnEncoder();
        public System.Collections.Hashtable Attributes = new System.Collections.Hashtable();
        /// <summary>
        /// Reset sets the same fields the initializers already set, so a new store starts with
        /// KeyType 0 and an empty Attributes table.
        /// </summary>
        public KeyMaterialStore()
        {
            this.Reset();
        }
        /// <summary>
        /// RSA counts as complete with a modulus plus either D or all of P, Q, DP and DQ. DSA needs
        /// P, Q, G and X, EC checks only EcParams.d, and EdDSA checks only EdParams.dhz. Empty
        /// arrays count as missing, and an unset KeyType is never complete.
        /// </summary>
        public bool IsComplete()
        {
            bool complete;
            switch (KeyType)
            {
                case 1:
                    {
                        complete = this.RsaParams.Modulus != null && this.RsaParams.Modulus.Length > 0 && (this.RsaParams.D != null && this.RsaParams.D.Length > 0 || this.RsaParams.P != null && this.RsaParams.P.Length > 0 && this.RsaParams.Q != null && this.RsaParams.Q.Length > 0 && this.RsaParams.DP != null && this.RsaParams.DP.Length > 0 && this.RsaParams.DQ != null && this.RsaParams.DQ.Length > 0);
                        break;
                    }
                case 2:
                    {
                        complete = DsaParams.P != null && DsaParams.P.Length > 0 && DsaParams.Q != null && DsaParams.Q.Length > 0 && DsaParams.G != null && DsaParams.G.Length > 0 && DsaParams.X != null && DsaParams.X.Length > 0;
                        break;
                    }
                case 3:
                    {
                        complete = EcParams.d != null && EcParams.d.Length > 0;
                        break;
                    }
                case 4:
                    {
                        complete = this.EdParams.dhz != null && this.EdParams.dhz.Length > 0;
                        break;
                    }
                default:
                    {
                        complete = false;
                        break;
                    }
            }
            return complete;
        }
        public bool IsRsa()
        {
            bool result = KeyType == 1;
            return result;
        }
        public bool IsDsa()
        {
            bool result = KeyType == 2;
            return result;
        }
        public bool IsEc()
        {
            bool result = KeyType == 3;
            return result;
        }
        public bool IsEdDsa()
        {
            bool result = KeyType == 4;
            return result;
        }
        /// <summary>
        /// Copies only Exponent and Modulus, with no completeness check, so either can be null. The
        /// arrays are shared with the store, not cloned.
        /// </summary>
        public RSAParameters ExportRsaPublic()
        {
            RSAParameters result;
            bool check = !(KeyType == 1);
            if (!check)
            {
                result = new RSAParameters() { Exponent = this.RsaParams.Exponent, Modulus = this.RsaParams.Modulus };
            }
            else
            {
                throw new CryptoException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }
            return result;
        }
        /// <summary>
        /// The copy is completed by CompleteRsaParameters, which fills DP, DQ and InverseQ when D,
        /// Exponent, P and Q are all present. RSAParameters is a struct, so the stored RsaParams
        /// keep their gaps and every call derives them again.
        /// </summary>
        public RSAParameters ExportRsaPrivate()
        {
            RSAParameters parameters, result;
            bool check = !(KeyType == 1);
            if (!check)
            {
                check = !IsComplete();
                if (!check)
                {
                    parameters = default(RSAParameters);
                    parameters.Exponent = this.RsaParams.Exponent;
                    parameters.Modulus = this.RsaParams.Modulus;
                    parameters.P = this.RsaParams.P;
                    parameters.Q = this.RsaParams.Q;
                    parameters.DP = this.RsaParams.DP;
                    parameters.DQ = this.RsaParams.DQ;
                    parameters.InverseQ = this.RsaParams.InverseQ;
                    parameters.D = this.RsaParams.D;
                    parameters = this.CompleteRsaParameters(parameters);
                    result = parameters;
                }
                else
                {
                    throw new CryptoException(288, "Cannot export RSA private parameters.");
                }
            }
            else
            {
                throw new CryptoException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }
            return result;
        }
        /// <summary>
        /// Unlike the RSA export, a missing Y is derived and written back into DsaParams, so later
        /// calls reuse it. With neither Y nor X present it throws code 280.
        /// </summary>
        public DSAParameters ExportDsaPublic()
        {
            DSAParameters parameters, result;
            bool check = !(KeyType == 2);
            if (!check)
            {
                parameters = default(DSAParameters);
                parameters.P = DsaParams.P;
                parameters.Q = DsaParams.Q;
                parameters.G = DsaParams.G;
                check = !(DsaParams.Y == null);
                if (!check)
                {
                    check = DsaParams.X != null;
                    if (!check)
                    {
                        throw new CryptoException(280, "DSA key data contained no public or private values.");
                    }
                    DsaParams = CompleteDsaParameters(DsaParams);
                }
                parameters.Y = DsaParams.Y;
                result = parameters;
            }
            else
            {
                throw new CryptoException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }
            return result;
        }
        /// <summary>
        /// Completion always runs and writes back into DsaParams before the copy, so Y is filled
        /// whenever X was present.
        /// </summary>
        public DSAParameters ExportDsaPrivate()
        {
            DSAParameters parameters, result;
            bool check = !(KeyType == 2);
            if (!check)
            {
                check = !IsComplete();
                if (!check)
                {
                    parameters = default(DSAParameters);
                    DsaParams = CompleteDsaParameters(DsaParams);
                    parameters.P = DsaParams.P;
                    parameters.Q = DsaParams.Q;
                    parameters.G = DsaParams.G;
                    parameters.Y = DsaParams.Y;
                    parameters.X = DsaParams.X;
                    result = parameters;
                }
                else
                {
                    throw new CryptoException(288, "Cannot export DSA private parameters.");
                }
            }
            else
            {
                throw new CryptoException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }
            return result;
        }
        /// <summary>
        /// The public EC export copies four encoder fields without a completeness check. The
        /// private export below also copies d and requires IsComplete.
        /// </summary>
        public AsnEncoder ExportEcPublic()
        {
            AsnEncoder parameters, result;
            bool check = !(KeyType == 3);
            if (!check)
            {
                parameters = new AsnEncoder();
                parameters.f = EcParams.f;
                parameters.dhx = EcParams.dhx;
                parameters.dhw = EcParams.dhw;
                parameters.l = EcParams.l;
                result = parameters;
            }
            else
            {
                throw new CryptoException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }
            return result;
        }
        public AsnEncoder ExportEcPrivate()
        {
            AsnEncoder parameters, result;
            bool check = !(KeyType == 3);
            if (!check)
            {
                check = !IsComplete();
                if (!check)
                {
                    parameters = new AsnEncoder();
                    parameters.f = EcParams.f;
                    parameters.dhx = EcParams.dhx;
                    parameters.dhw = EcParams.dhw;
                    parameters.l = EcParams.l;
                    parameters.d = EcParams.d;
                    result = parameters;
                }
                else
                {
                    throw new CryptoException(288, "Cannot export ECDSA private parameters.");
                }
            }
            else
            {
                throw new CryptoException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }
            return result;
        }
        /// <summary>
        /// The EdDSA exports are gated on EdParams.g() for public and EdParams.B() for private, not
        /// on IsComplete.
        /// </summary>
        public AsnEncoder ExportEdPublic()
        {
            AsnEncoder parameters, result;
            bool check = !(KeyType == 4);
            if (!check)
            {
                check = !this.EdParams.g();
                if (!check)
                {
                    parameters = new AsnEncoder();
                    parameters.f = this.EdParams.f;
                    parameters.dhx = this.EdParams.dhx;
                    parameters.dhy = this.EdParams.dhy;
                    result = parameters;
                }
                else
                {
                    throw new CryptoException(288, "Cannot export EdDSA public parameters.");
                }
            }
            else
            {
                throw new CryptoException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }
            return result;
        }
        public AsnEncoder ExportEdPrivate()
        {
            AsnEncoder parameters, result;
            bool check = !(KeyType == 4);
            if (!check)
            {
                check = !this.EdParams.B();
                if (!check)
                {
                    parameters = new AsnEncoder();
                    parameters.f = this.EdParams.f;
                    parameters.dhx = this.EdParams.dhx;
                    parameters.dhy = this.EdParams.dhy;
                    parameters.dhz = this.EdParams.dhz;
                    result = parameters;
                }
                else
                {
                    throw new CryptoException(288, "Cannot export EdDSA private parameters.");
                }
            }
            else
            {
                throw new CryptoException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }
            return result;
        }
        /// <summary>
        /// For RSA and DSA, the + 4 rounds the byte length to the nearest multiple of 8. A 257-byte
        /// modulus gives 261 / 8 * 8 = 256, 252 bytes give 256, and 251 bytes give 248. EC and
        /// EdDSA use the encoder's H(), and an unset type gives 0.
        /// </summary>
        public int GetKeySize()
        {
            int size;
            bool check = !IsRsa();
            if (!check)
            {
                size = (this.RsaParams.Modulus.Length + 4) / 8 * 8;
            }
            else
            {
                check = !IsDsa();
                if (!check)
                {
                    size = (DsaParams.P.Length + 4) / 8 * 8;
                }
                else
                {
                    check = !IsEc();
                    if (!check)
                    {
                        size = EcParams.H();
                    }
                    else
                    {
                        check = !this.IsEdDsa();
                        if (!check)
                        {
                            size = this.EdParams.H();
                        }
                        else
                        {
                            size = 0;
                        }
                    }
                }
            }
            return size;
        }
        /// <summary>
        /// Clears the existing Attributes table rather than replacing it. Any object holding the
        /// same table, such as a Pkcs11CertificateStore after ParseStore, loses its entries too,
        /// including the key name.
        /// </summary>
        public void Reset()
        {
            KeyType = 0;
            this.RsaParams = default(RSAParameters);
            DsaParams = default(DSAParameters);
            EcParams = new AsnEncoder();
            this.EdParams = new AsnEncoder();
            this.Attributes.Clear();
        }
        /// <summary>
        /// Returns a completed copy, with the same checks as RsaKey.Initialize. DP, DQ and InverseQ
        /// are derived only when D, Exponent, P and Q are all present; otherwise the parameters
        /// come back unchanged. A derivation failure becomes "Could not validate RSA key data."
        /// with code 280.
        /// </summary>
        private RSAParameters CompleteRsaParameters(RSAParameters parameters)
        {
            string message;
            bool check = !(parameters.Modulus == null);
            if (!check)
            {
                message = "RSA key data contained no modulus.";
                throw new CryptoException(280, message);
            }
            check = parameters.Exponent != null || parameters.D != null;
            if (!check)
            {
                message = "RSA key data contained no public or private values.";
                throw new CryptoException(280, message);
            }
            try
            {
                check = parameters.D == null;
                if (!check)
                {
                    check = parameters.Exponent == null || parameters.P == null || parameters.Q == null;
                    if (!check)
                    {
                        Asn1Integer privateExponent = new Asn1Integer(1, parameters.D);
                        Asn1Integer prime1 = new Asn1Integer(1, parameters.P);
                        Asn1Integer prime2 = new Asn1Integer(1, parameters.Q);
                        check = !(parameters.DP == null);
                        if (!check)
                        {
                            parameters.DP = privateExponent.F(prime1.m(Asn1Integer.dnz)).O();
                        }
                        check = !(parameters.DQ == null);
                        if (!check)
                        {
                            parameters.DQ = privateExponent.F(prime2.m(Asn1Integer.dnz)).O();
                        }
                        check = !(parameters.InverseQ == null);
                        if (!check)
                        {
                            parameters.InverseQ = prime2.bk(prime1).O();
                        }
                    }
                }
            }
            catch (Exception)
            {
                message = "Could not validate RSA key data.";
                throw new CryptoException(280, message);
            }
            RSAParameters result = parameters;
            return result;
        }
        /// <summary>
        /// Fills Y from G, X and P when Y is missing. Both callers pass DsaParams itself and assign
        /// the result back to it.
        /// </summary>
        private System.Security.Cryptography.DSAParameters CompleteDsaParameters(DSAParameters parameters)
        {
            string message;
            bool check = DsaParams.P != null && DsaParams.Q != null && parameters.G != null;
            if (!check)
            {
                message = "DSA key data is missing one or more parameters.";
                throw new CryptoException(280, message);
            }
            check = parameters.Y != null || parameters.X != null;
            if (!check)
            {
                message = "DSA key data contained no public or private values.";
                throw new CryptoException(280, message);
            }
            check = !(parameters.Y == null);
            if (!check)
            {
                Asn1Integer generator = new Asn1Integer(1, parameters.G);
                Asn1Integer prime = new Asn1Integer(1, parameters.P);
                Asn1Integer privateValue = new Asn1Integer(1, parameters.X);
                parameters.Y = generator.k(privateValue, prime).O();
            }
            System.Security.Cryptography.DSAParameters result = parameters;
            return result;
        }
        /// <summary>
        /// The name lives in Attributes under "__KEY_NAME__". A missing entry returns an empty
        /// string, so an unnamed store and one named "" look alike.
        /// </summary>
        public string GetKeyName()
        {
            string name;
            bool check = this.Attributes.ContainsKey("__KEY_NAME__");
            if (!check)
            {
                name = "";
            }
            else
            {
                name = (string)DictionaryHelper.c(this.Attributes, "__KEY_NAME__");
            }
            return name;
        }
        public void SetKeyName(string name)
        {
            DictionaryHelper.c(this.Attributes, "__KEY_NAME__", name);
        }
    }
}
