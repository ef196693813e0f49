/*
 * Wraps a Windows X509Store so callers can look up certificates, read their details, export keys
 * and certificates, add new certificates and build issuer chains. OpenStore must run first: it
 * opens the store read-only and keeps the store password that AddCertificate and
 * AddSignedCertificate later use for the generated PFX. LookupCertificate, reached through the
 * three Find methods, saves the searched subject, the encoded bytes and the resulting
 * CertificateInfo in fields. ExportPfx and CreateCertificateRequest read those fields, so a lookup
 * has to come before them. The name-based methods scan the whole store and keep the last
 * certificate whose friendly name or subject equals the given name.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MongoDbProvider {
    internal sealed class CertificateStore : DisposableBase, ICertificateStore {
        /// <summary>
        /// Result of the most recent LookupCertificate call, or an empty instance when nothing
        /// matched. CreateCertificateRequest reads values from it, so it stays null until a lookup
        /// has run.
        /// </summary>
        private CertificateInfo certificateInfo = null;
        /// <summary>
        /// Null until OpenStore and again after CloseStore; every lookup and export method
        /// enumerates it directly.
        /// </summary>
        private X509Store store = null;
        /// <summary>
        /// Subject passed to the last lookup. ExportPfx uses it as its filter, where "*" selects
        /// every certificate, and CreateCertificateRequest uses it to find the public key.
        /// </summary>
        private String subjectName = "";
        /// <summary>
        /// Store password kept by OpenStore; when it is empty, the Add methods load the generated
        /// PFX with a null password.
        /// </summary>
        private String password = "";
        /// <summary>
        /// Encoded bytes from the last lookup, passed together with subjectName to the public key
        /// searches in CreateCertificateRequest.
        /// </summary>
        private byte[] certificateData = DisposableBase.y;

        protected internal CertificateStore()  : base(new Object()) {

        }

        /// <summary>
        /// The store is released only when disposing is true; otherwise only the base class runs.
        /// </summary>
        public override void Dispose(bool disposing) {
            if (disposing) {
                CloseStore();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Location 0 selects the current user's store and any other value the local machine's. The
        /// store opens read-only, which is enough for lookups; the writing methods reopen it with
        /// write access themselves. storePassword is only remembered here, for the PFX built when
        /// certificates are added.
        /// </summary>
        public void OpenStore(int location, byte[] storeName, String storePassword) {
            password = storePassword;
            store = new X509Store(ByteUtilities.nm(storeName),location == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
        }

        /// <summary>
        /// Setting the field to null stops a second call, including the one from Dispose, from
        /// closing the store again.
        /// </summary>
        public void CloseStore()  {
            if (store != null) {
                store.Close();
                store = null;
            }
        }

        /// <summary>
        /// Empty issuer, serial and subject, together with a non-empty thumbprint, make the
        /// thumbprint test the only one LookupCertificate applies.
        /// </summary>
        public CertificateInfo FindByThumbprint(String thumbprint)  {
            CertificateInfo info = this.LookupCertificate("","","",null,thumbprint);
            return info;
        }

        /// <summary>
        /// Passes both subject and encoded bytes; for each candidate, LookupCertificate tries the
        /// subject tests before it compares the encoded form.
        /// </summary>
        public CertificateInfo FindBySubjectAndCertificate(String subject, byte[] encoded) {
            CertificateInfo info = this.LookupCertificate("","",subject,encoded,null);
            return info;
        }

        /// <summary>
        /// Issuer and serial are compared only when both are non-empty; otherwise the lookup falls
        /// through to the subject and encoded-byte tests with an empty subject.
        /// </summary>
        public CertificateInfo FindByIssuerAndSerial(String issuer, String serialNumber) {
            CertificateInfo info = this.LookupCertificate(issuer,serialNumber,"",null,null);
            return info;
        }

        /// <summary>
        /// Scans the open store once and chooses a certificate by the first criterion supplied:
        /// thumbprint, then issuer with serial number, then subject, then encoded bytes. During the
        /// scan a later match replaces an earlier one, so the last matching certificate in store
        /// order wins. The CertificateInfo built here is stored in certificateInfo whether or not
        /// anything matched.
        /// </summary>
        public CertificateInfo LookupCertificate(String issuer, String serialNumber, String subject, byte[] encoded, String thumbprint) {
            X509Certificate2 found = null;
            subjectName =  subject;
            certificateData =  ByteUtilities.u(encoded);
            String hashAlgorithm = null;
            if (thumbprint != null && thumbprint.Length > 0) {
                // Lowercasing lets uppercase input match the lowercased values it is compared with
                // below.
                thumbprint = thumbprint.ToLower();
                // The length picks the hash. 32 hex characters hold a 16-byte MD5 digest, 40 hold
                // a 20-byte SHA-1 digest and 64 hold a 32-byte SHA-256 digest.
                if (thumbprint.Length == 32) {
                    hashAlgorithm = "MD5";
                } else if (thumbprint.Length == 40) {
                    hashAlgorithm =  "SHA1";
                } else if (thumbprint.Length == 64) {
                    hashAlgorithm =  "SHA256";
                } else {
                    // Any other length, for example 41 characters, fails before the store is
                    // scanned.
                    throw new CryptoException(272,"Unsupported thumbprint hash algorithm.");
                }
            }
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = enumerator.Current;
                if (thumbprint != null && thumbprint.Length > 0) {
                    // For SHA-1 the certificate's own Thumbprint property is tried first. When
                    // that differs, or for MD5 and SHA-256, the algorithm name and the candidate's
                    // raw data go to KeyParser.yk, and the result is compared with the lowercased
                    // thumbprint.
                    if (hashAlgorithm.Equals("SHA1") && candidate.Thumbprint.ToLower().Equals(thumbprint)) {
                        found = candidate;
                    } else if (KeyParser.yk(hashAlgorithm,candidate.RawData).Equals(thumbprint)) {
                        found = candidate;
                    }
                } else if (issuer.Length > 0 && serialNumber.Length > 0) {
                    // Both values must equal the certificate's issuer name and serial text
                    // exactly, with case and formatting included.
                    if (issuer.Equals(candidate.Issuer) && serialNumber.Equals(candidate.SerialNumber)) {
                        found = candidate;
                    }
                } else if (subject.Length > 0 && subject.Equals(candidate.Subject)) {
                    found = candidate;
                } else if (found == null && subject.Length > 0 && KeyParser.yg(subject,candidate.Subject)) {
                    found = candidate;
                } else if (ByteUtilities.u(KeyParser.a(encoded),candidate.Export(X509ContentType.Cert))) {
                    found = candidate;
                }
            }
            // A fresh instance is created on every call, so a failed lookup leaves an empty result
            // in the field instead of the previous certificate's details.
            certificateInfo = new CertificateInfo();
            if (found == null) {
                return certificateInfo;
            }
            // Details are copied in a fixed order: raw data, both validity dates, extensions, the
            // issuer name forms, display name, key algorithm and size, serial, signature
            // algorithm, the subject name forms, three digests of the raw data, version and
            // friendly name. Issuer and subject text go through ReverseNameOrder first.
            certificateInfo.F(ByteUtilities.u(found.RawData));
            certificateInfo.a(FormatNotBefore(found));
            certificateInfo.m(FormatNotAfter(found));
            certificateInfo.T(GetExtensions(found));
            certificateInfo.p(ReverseNameOrder(found.Issuer));
            certificateInfo.x(KeyParser.v(found.IssuerName.RawData,true));
            certificateInfo.v(GetDisplayName(found));
            certificateInfo.B(GetKeyAlgorithmName(found));
            certificateInfo.w(GetKeySize(found));
            certificateInfo.J(found.SerialNumber);
            certificateInfo.c(GetSignatureAlgorithmName(found));
            certificateInfo.Z(ReverseNameOrder(found.Subject));
            certificateInfo.n(KeyParser.v(found.SubjectName.RawData,true));
            certificateInfo.In(KeyParser.yk("MD5",found.RawData));
            certificateInfo.Ix(KeyParser.yk("SHA1",found.RawData));
            certificateInfo.IF(KeyParser.yk("SHA256",found.RawData));
            certificateInfo.Im(GetVersionString(found));
            certificateInfo.Ia(found.FriendlyName);
            return certificateInfo;
        }

        /// <summary>
        /// Splits a distinguished name on comma-space and rebuilds it with the components in
        /// reverse order. For "CN=A, O=B, C=US" the loop yields "CN=A", then "O=B, CN=A", then
        /// "C=US, O=B, CN=A". Commas left at either end of a part are trimmed away.
        /// </summary>
        private string ReverseNameOrder(string name) {
            string original = name;
            String[] parts = original.Split(new String[]{", "}, StringSplitOptions.RemoveEmptyEntries);
            name = "";
            foreach (String part in parts) {
                name = (name.Length <= 0 ?part.Trim(','):part.Trim(',') + ", ") + name;
            }
            return name;
        }

        /// <summary>
        /// Reopens the store with write access and removes each certificate whose friendly name or
        /// subject equals name exactly. It closes the store afterwards rather than returning it to
        /// the read-only state that OpenStore set up.
        /// </summary>
        public void RemoveCertificates(String name)  {
            this.store.Open(OpenFlags.ReadWrite);
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = enumerator.Current;
                if (name.Equals(candidate.FriendlyName)  || name.Equals(candidate.Subject)) {
                    this.store.Remove(candidate);
                }
            }
            this.store.Close();
        }

        /// <summary>
        /// Both validity dates use the same pattern, handed to DateFormatter.u: two-digit day,
        /// abbreviated month name, four-digit year and 24-hour time.
        /// </summary>
        protected internal String FormatNotBefore(X509Certificate2 certificate) {
            String text = DateFormatter.u(certificate.NotBefore,"dd-MMM-yyyy HH:mm:ss");
            return text;
        }

        protected internal String FormatNotAfter(X509Certificate2 certificate) {
            String text = DateFormatter.u(certificate.NotAfter,"dd-MMM-yyyy HH:mm:ss");
            return text;
        }

        /// <summary>
        /// One entry per extension, in the order the certificate lists them, each keeping the OID,
        /// the raw value bytes and the critical flag.
        /// </summary>
        protected internal CertificateList GetExtensions(X509Certificate2 certificate) {
            CertificateList extensions = new CertificateList();
            X509ExtensionEnumerator enumerator = certificate.Extensions.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Extension extension = enumerator.Current;
                extensions.Add(new CertificateExtension(extension.Oid.Value,extension.RawData,extension.Critical));
            }
            return extensions;
        }

        /// <summary>
        /// Falls back to the subject when the friendly name is empty.
        /// </summary>
        protected internal String GetDisplayName(X509Certificate2 certificate) {
            String name = certificate.FriendlyName.Length > 0 ? certificate.FriendlyName : certificate.Subject;
            return name;
        }

        /// <summary>
        /// Finds the last certificate whose friendly name or subject equals name and wraps its
        /// private key in a PrivateKeyInfo2 labelled PRIVATE KEY. Returns an empty string when
        /// nothing matches or when the key is neither RSA nor DSA.
        /// </summary>
        public String ExportPrivateKeyPem(String name)  {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = enumerator.Current;
                if (name.Equals(candidate.FriendlyName)  || name.Equals(candidate.Subject) ) {
                    certificate = candidate;
                }
            }
            if (certificate != null) {
                if (certificate.PrivateKey is RSA) {
                    // ExportParameters(true) includes the private values. The eight RSA values are
                    // each turned into an Asn1Integer in this fixed order: modulus, public
                    // exponent, private exponent, the two primes, the two CRT exponents and the
                    // coefficient.
                    RSAParameters rsaParameters = ((RSA)certificate.PrivateKey).ExportParameters(true);
                    RsaPrivateKeyInfo rsaKey = new RsaPrivateKeyInfo();
                    rsaKey.W.J = 0;
                    rsaKey.T.W = new Asn1Integer(1, rsaParameters.Modulus).O();
                    rsaKey.Y.W = new Asn1Integer(1, rsaParameters.Exponent).O();
                    rsaKey.n.W = new Asn1Integer(1, rsaParameters.D).O();
                    rsaKey.L.W = new Asn1Integer(1, rsaParameters.P).O();
                    rsaKey.b.W = new Asn1Integer(1, rsaParameters.Q).O();
                    rsaKey.h.W = new Asn1Integer(1, rsaParameters.DP).O();
                    rsaKey.e.W = new Asn1Integer(1, rsaParameters.DQ).O();
                    rsaKey.K.W = new Asn1Integer(1, rsaParameters.InverseQ).O();
                    rsaKey.r.dpv = false;
                    PrivateKeyInfo2 keyInfo = new PrivateKeyInfo2();
                    keyInfo.Y.J = 0;
                    // The key algorithm is identified by the same OID that GetKeyAlgorithmName
                    // maps to RSA_RSA, and the encoded RSA key becomes the payload.
                    keyInfo.y.e.o = "1.2.840.113549.1.1.1";
                    keyInfo.a.W = rsaKey.H();
                    keyInfo.elp.dpv = false;
                    return ByteUtilities.nd(ByteUtilities.m(keyInfo.H(),"PRIVATE KEY"));
                } else if (certificate.PrivateKey is DSA) {
                    // The DSA key is split into two parts: domain parameters P, Q and G go into
                    // DsaParameterSet, and the private value X is encoded on its own.
                    DSAParameters dsaParameters = ((DSACryptoServiceProvider)certificate.PrivateKey).ExportParameters(true);
                    DsaParameterSet parameterSet = new DsaParameterSet();
                    parameterSet.h.W = new Asn1Integer(1, dsaParameters.P).O();
                    parameterSet.A.W = new Asn1Integer(1, dsaParameters.Q).O();
                    parameterSet.N.W = new Asn1Integer(1, dsaParameters.G).O();
                    DsaPrivateKey dsaKey = new DsaPrivateKey();
                    dsaKey.W = new Asn1Integer(1, dsaParameters.X).O();
                    PrivateKeyInfo2 keyInfo = new PrivateKeyInfo2();
                    keyInfo.Y.J = 0;
                    // This is the OID that GetKeyAlgorithmName maps to X957_DSA. Unlike the RSA
                    // branch, this one attaches the domain parameters to the algorithm identifier.
                    keyInfo.y.e.o = "1.2.840.10040.4.1";
                    keyInfo.y.x.Y(true);
                    keyInfo.y.x = parameterSet;
                    keyInfo.a.W = dsaKey.H();
                    keyInfo.elp.dpv = false;
                    return ByteUtilities.nd(ByteUtilities.m(keyInfo.H(),"PRIVATE KEY"));
                }
            }
            return "";
        }
        /// <summary>
        /// True only when a matching certificate exists and carries a private key; with several
        /// matches, only the last one in store order is checked.
        /// </summary>
        public bool HasPrivateKeyByName(String name)  {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject) ) {
                    certificate =  candidate;
                }
            }
            return certificate != null && certificate.HasPrivateKey;
        }

        /// <summary>
        /// Uses the private key object when the certificate has one, otherwise the public key
        /// object, and returns its CSP container name. Returns an empty string when no certificate
        /// matches.
        /// </summary>
        public String GetKeyContainerName(String name)  {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject) ) {
                    certificate =  candidate;
                }
            }
            if (certificate != null) {
                // Assumes the key object implements ICspAsymmetricAlgorithm.
                return ((ICspAsymmetricAlgorithm)(certificate.HasPrivateKey ? certificate.PrivateKey : certificate.PublicKey.Key)).CspKeyContainerInfo.KeyContainerName;
            } else {
                return "";
            }
        }

        /// <summary>
        /// Chooses a certificate in three ways: an exact subject match, a KeyParser.yg match only
        /// while nothing is chosen yet, or a match between publicKey and the candidate's encoded
        /// key value. The last choice in store order wins. The key is then wrapped in a
        /// SubjectPublicKeyInfo labelled PUBLIC KEY. The result is an empty string when nothing
        /// matches or when the algorithm is neither of the two handled.
        /// </summary>
        public string ExportPublicKeyPem(String subject, byte[] publicKey) {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (subject.Equals(candidate.Subject)) {
                    certificate = candidate;
                } else if (certificate == null && KeyParser.yg(subject,candidate.Subject)) {
                    certificate = candidate;
                } else if (ByteUtilities.u(publicKey,candidate.PublicKey.EncodedKeyValue.RawData)) {
                    certificate = candidate;
                }
            }
            if (certificate != null) {
                if (certificate.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1")) {
                    byte[] keyBytes = certificate.GetPublicKey();
                    // The key bytes are copied one position up into an array one byte longer, so a
                    // 270-byte key becomes 271 bytes whose first byte is zero.
                    byte[] paddedKey = new byte[keyBytes.Length + 1];
                    Array.Copy(keyBytes,0,paddedKey,1,keyBytes.Length);
                    SubjectPublicKeyInfo keyInfo = new SubjectPublicKeyInfo();
                    keyInfo.X.e.o = "1.2.840.113549.1.1.1";
                    keyInfo.R.W = paddedKey;
                    return ByteUtilities.nd(ByteUtilities.m(keyInfo.H(),"PUBLIC KEY"));
                } else if (certificate.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1")) {
                    // For DSA the certificate's encoded domain parameters are carried into the
                    // algorithm identifier, which the RSA branch leaves without parameters.
                    DerEncoder parameters = new DerEncoder();
                    parameters.x(48);
                    parameters.H(certificate.PublicKey.EncodedParameters.RawData);
                    byte[] keyBytes = certificate.GetPublicKey();
                    byte[] paddedKey = new byte[keyBytes.Length + 1];
                    Array.Copy(keyBytes,0,paddedKey,1,keyBytes.Length);
                    SubjectPublicKeyInfo keyInfo = new SubjectPublicKeyInfo();
                    keyInfo.X.e.o = "1.2.840.10040.4.1";
                    keyInfo.X.x.dpv = true;
                    keyInfo.X.x.dpu = 48;
                    keyInfo.X.x = parameters;
                    keyInfo.R.W = paddedKey;
                    return ByteUtilities.nd(ByteUtilities.m(keyInfo.H(),"PUBLIC KEY"));
                }
            }
            return "";
        }
        /// <summary>
        /// Maps the two key algorithm OIDs that this class handles to names; any other algorithm
        /// gives an empty string.
        /// </summary>
        protected internal string GetKeyAlgorithmName(X509Certificate2 certificate) {
            string algorithm = certificate.GetKeyAlgorithm();
            if (algorithm.Equals("1.2.840.113549.1.1.1")) {
                return "RSA_RSA";
            } else if (algorithm.Equals("1.2.840.10040.4.1")) {
                return "X957_DSA";
            }
            return "";
        }

        /// <summary>
        /// Parses the raw certificate with CertificateHolder and multiplies the value from
        /// KeyStore.w() by 8, so 256 becomes 2048. Any exception during parsing yields 0, and the
        /// lookup still completes.
        /// </summary>
        protected internal int GetKeySize(X509Certificate2 certificate) {
            try {
                CertificateHolder holder = new CertificateHolder(certificate.RawData);
                return holder.KeyStore.w() * 8;
            } catch (Exception) {
                return 0;
            }
        }
        protected internal string GetSignatureAlgorithmName(X509Certificate2 certificate) {
            string name = KeyParser.Ew(certificate.SignatureAlgorithm.Value);
            return name;
        }

        /// <summary>
        /// Versions 1 to 3 become V1 to V3; any other value gives an empty string.
        /// </summary>
        protected internal string GetVersionString(X509Certificate2 certificate) {
            string version;
            switch (certificate.Version) {
                case 1:
                    version = "V1";
                    break;
                case 2:
                    version = "V2";
                    break;
                case 3:
                    version = "V3";
                    break;
                default:
                    version = "";
                    break;
            }
            return version;
        }

        /// <summary>
        /// Walks the store by index and passes each certificate to the sink as its
        /// CERTIFICATE-labelled bytes, together with four values read from a CertificateWrapper
        /// built on the same bytes.
        /// </summary>
        public void ExportCertificatesTo(CertificateSink sink) {
            for (int i = 0; i < this.store.Certificates.Count; i++) {
                byte[] pem = ByteUtilities.m(this.store.Certificates[i].RawData,"CERTIFICATE");
                CertificateWrapper wrapper = new CertificateWrapper(pem);
                sink.T(pem,wrapper.UB(),wrapper.Ug(),wrapper.Uc(),wrapper.UY());
            }
        }

        /// <summary>
        /// Matches by name the same way ExportPrivateKeyPem does, but returns the key as an
        /// IPrivateKeyParams from KeyFactory instead of text. Returns null when nothing matches or
        /// the key is neither RSA nor DSA. DsaParams takes X first, then P, Q and G.
        /// </summary>
        public IPrivateKeyParams GetAsymmetricKey(String name) {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = enumerator.Current;
                if (name.Equals(candidate.FriendlyName)  || name.Equals(candidate.Subject) ) {
                    certificate = candidate;
                }
            }
            if (certificate != null) {
                if (certificate.PrivateKey is RSA) {
                    RSAParameters rsaParameters = ((RSA)certificate.PrivateKey).ExportParameters(true);
                    IKeyParams keyParams = new RsaParams(
                        new Asn1Integer(1, rsaParameters.Modulus),
                        new Asn1Integer(1, rsaParameters.Exponent),
                        new Asn1Integer(1, rsaParameters.D),
                        new Asn1Integer(1, rsaParameters.P),
                        new Asn1Integer(1, rsaParameters.Q),
                        new Asn1Integer(1, rsaParameters.DP),
                        new Asn1Integer(1, rsaParameters.DQ),
                        new Asn1Integer(1, rsaParameters.InverseQ)
                    );
                    KeyFactory factory =  KeyFactory.S("RSA");
                    return factory.rQ(keyParams);
                } else if (certificate.PrivateKey is DSA) {
                    DSAParameters dsaParameters = ((DSA)certificate.PrivateKey).ExportParameters(true);
                    IKeyParams keyParams = new DsaParams(
                        new Asn1Integer(1, dsaParameters.X),
                        new Asn1Integer(1, dsaParameters.P),
                        new Asn1Integer(1, dsaParameters.Q),
                        new Asn1Integer(1, dsaParameters.G)
                    );
                    KeyFactory factory =  KeyFactory.S("DSA");
                    return factory.rQ(keyParams);
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the certificate the same way ExportPublicKeyPem does. ExportParameters(false)
        /// exports only public values: modulus and exponent for RSA, and Y with P, Q and G for DSA.
        /// Returns null when nothing matches or the key is not one of the two CryptoServiceProvider
        /// classes.
        /// </summary>
        public IKeyHandle GetPublicKeyParameters(String subject, byte[] publicKey) {
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (subject.Equals(candidate.Subject)) {
                    certificate = candidate;
                } else if (certificate == null && KeyParser.yg(subject,candidate.Subject)) {
                    certificate = candidate;
                } else if (ByteUtilities.u(publicKey,candidate.PublicKey.EncodedKeyValue.RawData)) {
                    certificate = candidate;
                }
            }
            if (certificate != null) {
                if (certificate.PublicKey.Key is RSACryptoServiceProvider) {
                    RSAParameters rsaParameters = ((RSACryptoServiceProvider)certificate.PublicKey.Key).ExportParameters(false);
                    Asn1Integer modulus = new Asn1Integer(1, rsaParameters.Modulus);
                    Asn1Integer exponent = new Asn1Integer(1, rsaParameters.Exponent);
                    IKeyParams  keyParams = new RsaPublicParams(modulus,exponent);
                    KeyFactory  factory =  KeyFactory.S("RSA");
                    return factory.rl(keyParams);
                } else if (certificate.PublicKey.Key is DSACryptoServiceProvider) {
                    DSAParameters dsaParameters = ((DSACryptoServiceProvider)certificate.PublicKey.Key).ExportParameters(false);
                    Asn1Integer y = new Asn1Integer(1,dsaParameters.Y);
                    Asn1Integer p = new Asn1Integer(1,dsaParameters.P);
                    Asn1Integer q = new Asn1Integer(1,dsaParameters.Q);
                    Asn1Integer g = new Asn1Integer(1,dsaParameters.G);
                    IKeyParams keyParams = new DsaPublicParams(y,p,q,g);
                    KeyFactory factory =  KeyFactory.S("DSA");
                    return factory.rl(keyParams);
                }
            }
            return null;
        }

        /// <summary>
        /// Getting or setting the native handle always throws CryptoException 702.
        /// </summary>
        public nint GetNativeHandle() {
            throw new CryptoException(702, "Functionality not available");
        }

        public void SetNativeHandle(nint handle) {
            throw new CryptoException(702, "Functionality not available");
        }

        /// <summary>
        /// Returns -1 on every call.
        /// </summary>
        public int GetIndex() {
            int index = -1;
            return index;
        }




        /// <summary>
        /// Starts the chain with the last certificate whose friendly name or subject equals name,
        /// then AppendIssuerChain adds its issuers one by one toward the root. Returns an empty
        /// array when nothing matches.
        /// </summary>
        public CertificateWrapper[] GetChainByName(String name)  {
            CertificateList chain =  new CertificateList();
            X509Certificate2 certificate = null;
            X509Certificate2Enumerator enumerator = this.store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (name.Equals(candidate.FriendlyName) || name.Equals(candidate.Subject) ) {
                    certificate =  candidate;
                }
            }
            if (certificate != null) {
                byte[] pem = ByteUtilities.m(certificate.RawData,"CERTIFICATE");
                chain.Add(new CertificateWrapper(pem));
                this.AppendIssuerChain(certificate,chain);
            }
            return (CertificateWrapper[])chain.ToArray(typeof(CertificateWrapper));
        }

        /// <summary>
        /// Searches current-user stores, then local-machine stores, for a certificate whose subject
        /// equals this certificate's issuer and that KeyParser.yT accepts for the child's raw data.
        /// The first accepted candidate is appended and searched from in turn, so the chain grows
        /// leaf, intermediate, root.
        /// </summary>
        private void AppendIssuerChain(X509Certificate2 certificate, CertificateList chain) {
            String subject = certificate.Subject;
            String issuer = certificate.Issuer;
            // A self-issued certificate, whose subject equals its issuer, ends the recursion.
            if (subject.Equals(issuer)) return;
            CertificateSink sink = new CertificateSink(null,new object());
            // The current-user store names come from sink.c(), split on CRLF.
            String[] userStores = ByteUtilities.D(sink.c(),"\r\n",true,false);
            for (int i = 0 ; i < userStores.Length ; i++) {
                X509Store issuerStore = new X509Store(userStores[i],StoreLocation.CurrentUser);
                issuerStore.Open(OpenFlags.ReadOnly);
                X509Certificate2Enumerator enumerator = issuerStore.Certificates.GetEnumerator();
                while (enumerator.MoveNext()) {
                    X509Certificate2 candidate = enumerator.Current;
                    if (issuer.Equals(candidate.Subject)) {
                        byte[] pem = ByteUtilities.m(candidate.RawData,"CERTIFICATE");
                        issuerStore.Close();
                        if (KeyParser.yT(certificate.RawData,pem)) {
                            chain.Add(new CertificateWrapper(pem));
                            this.AppendIssuerChain(candidate,chain);
                            // Returning right after the recursive call means the local-machine
                            // stores are searched only when no current-user store gave an accepted
                            // issuer.
                            return;
                        }
                    }
                }
                issuerStore.Close();
            }
            // Runs the same search over the local-machine store names from sink.Z().
            String[] machineStores = ByteUtilities.D(sink.Z(),"\r\n" , true , false);
            for (int i = 0 ; i < machineStores.Length ; i++) {
                X509Store issuerStore = new X509Store(machineStores[i], StoreLocation.LocalMachine);
                issuerStore.Open(OpenFlags.ReadOnly);
                X509Certificate2Enumerator enumerator = issuerStore.Certificates.GetEnumerator();
                while (enumerator.MoveNext()) {
                    X509Certificate2 candidate = enumerator.Current;
                    if (issuer.Equals(candidate.Subject)) {
                        byte[] pem = ByteUtilities.m(candidate.RawData,"CERTIFICATE");
                        issuerStore.Close();
                        if (KeyParser.yT(certificate.RawData,pem)) {
                            chain.Add(new CertificateWrapper(pem));
                            this.AppendIssuerChain(candidate,chain);
                            return;
                        }
                    }
                }
                issuerStore.Close();
            }
        }


        /// <summary>
        /// KeyParser.q builds PFX bytes from the arguments and the password kept by OpenStore. The
        /// PFX is loaded with an exportable key persisted in the machine key set, then added to the
        /// store, which is opened for writing only for that step.
        /// </summary>
        public void AddSignedCertificate(String subject, int serialNumber, int startOffset, int validityDays, CertificateWrapper issuer, CertificateInfo info, CertificateList extensions, String friendlyName, int keySize, String signatureAlgorithm, String signerName) {
            byte[] pfx = KeyParser.q(subject,serialNumber,password,startOffset,validityDays,issuer,info,extensions,keySize,signatureAlgorithm,signerName);
            X509Certificate2 certificate = null;
            // An empty password is passed to the constructor as null instead of as an empty
            // string.
            if (this.password.Length > 0) {
                certificate = new X509Certificate2(pfx,password,X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } else {
                certificate = new X509Certificate2(pfx,(String)null,X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Exports the last certificate whose subject passes the filter saved by the last lookup:
        /// "*" takes every certificate, and any other value is tested with KeyParser.yg against
        /// each subject. An empty pfxPassword is passed as null. DisposableBase.y is returned when
        /// nothing matches.
        /// </summary>
        public byte[] ExportPfx(String pfxPassword)  {
            byte[] data = DisposableBase.y;
            store.Open(OpenFlags.ReadWrite);
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext()) {
                X509Certificate2 candidate = (X509Certificate2)enumerator.Current;
                if (subjectName.Equals("*") || KeyParser.yg(subjectName,candidate.Subject))  {
                    data = candidate.Export(X509ContentType.Pfx,pfxPassword.Length == 0 ? null : pfxPassword);
                }
            }
            store.Close();
            return data;
        }

        /// <summary>
        /// Works like AddSignedCertificate, except that an empty signer name is passed to
        /// KeyParser.q.
        /// </summary>
        public void AddCertificate(String subject, int serialNumber, int startOffset, int validityDays, CertificateWrapper issuer, CertificateInfo info, CertificateList extensions, String friendlyName, int keySize, String signatureAlgorithm) {
            byte[] pfx = KeyParser.q(subject,serialNumber,password,startOffset,validityDays,issuer,info,extensions,keySize,signatureAlgorithm,"");
            X509Certificate2 certificate = null;
            if (password.Length > 0) {
                certificate = new X509Certificate2(pfx,password,X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            } else {
                certificate = new X509Certificate2(pfx,(String)null,X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        /// <summary>
        /// Builds and signs a certificate from request bytes labelled NEW CERTIFICATE REQUEST.
        /// Values from the parsed Pkcs10Request go into a new SignedCertificate, and the issuer and
        /// signing key come from the certificate found by the last lookup. Returns the signed
        /// certificate labelled CERTIFICATE, or null when neither a private nor a public key is
        /// found.
        /// </summary>
        public String CreateCertificateRequest(byte[] request, int serialNumber, int startOffset, int validityDays, String signatureAlgorithm) {
            byte[] requestData = ByteUtilities.S(request,"NEW CERTIFICATE REQUEST");
            Pkcs10Request pkcs10 = new Pkcs10Request();
            pkcs10.H(requestData);
            CertificateRequestInfo version = new CertificateRequestInfo();
            version.J = 2;
            SignedCertificate certificate = new SignedCertificate();
            certificate.e.f.K = version;
            certificate.e.y.W =  new Asn1Integer(1, ByteUtilities.nb(serialNumber)).O();
            certificate.e.T.e.o = KeyParser.Ei(signatureAlgorithm);
            certificate.e.k.y = KeyParser.i(certificateInfo.n());
            // A one-element array receives a value from each KeyParser.T call. That value is
            // copied into dpu right after each call, because the next call overwrites it.
            int[] encodingTag = new int[1];
            // Validity starts startOffset days from the current UTC time and ends validityDays
            // after that start. With startOffset -1 and validityDays 365, it runs from a day ago
            // to 364 days ahead.
            certificate.e.U.q.S = KeyParser.T(DateTime.UtcNow.AddDays( startOffset),encodingTag);
            certificate.e.U.q.dpu = encodingTag[0];
            certificate.e.U.n.S = KeyParser.T(DateTime.UtcNow.AddDays((double)startOffset).AddDays((double)validityDays),encodingTag);
            certificate.e.U.n.dpu = encodingTag[0];
            certificate.e.W = pkcs10.G.y;
            certificate.e.G.X.e.o = "1.2.840.113549.1.1.1";
            certificate.e.G.R = pkcs10.G.G.R;
            // The outer signature algorithm is copied from the inner one, so both carry the same
            // identifier.
            certificate.S.e.o = certificate.e.T.e.o;
            ExtensionList extensions = pkcs10.G.u;
            // Extensions are copied only when the request has at least one; otherwise the field
            // stays unset.
            if (extensions != null && extensions.H() > 0) {
                certificate.e.X.dpv = true;
                ExtensionSet extensionSet = KeyParser.Ea(extensions);
                certificate.e.X.W = (( DerEncoder)extensionSet).H();
            }
            // Both keys belong to the last lookup's certificate: the private key is found through
            // a value from certificateInfo, the public key through the stored subjectName and
            // certificateData.
            IStreamSource privateKey = (IStreamSource)this.GetAsymmetricKey(certificateInfo.S());
            IBufferedStore publicKey = (IBufferedStore)this.GetPublicKeyParameters(subjectName,certificateData);
            if (privateKey == null && publicKey == null) {
                return null;
            }
            // Modulus and Exponent are first taken from the public key. When the certificate has a
            // private key, Modulus and D come from it instead. Exponent, the primes and the CRT
            // values are set from it only when it also implements IPagedRecordSource.
            RSAParameters parameters = new RSAParameters();
            // A non-empty public key export is the test that a public key exists before its values
            // are read.
            if (ExportPublicKeyPem(subjectName, certificateData).Length > 0) {
                parameters.Modulus = ToBytes(publicKey.rb());
                parameters.Exponent = ToBytes(publicKey.ry());
            }
            if (this.HasPrivateKeyByName(certificateInfo.S())) {
                parameters.Modulus = ToBytes(privateKey.rb());
                parameters.D = ToBytes(privateKey.rW());
                if (privateKey is IPagedRecordSource) {
                    IPagedRecordSource fullKey =  (IPagedRecordSource)privateKey;
                    parameters.Exponent = ToBytes(fullKey.rh());
                    parameters.P = ToBytes(fullKey.rX());
                    parameters.Q = ToBytes(fullKey.rs());
                    parameters.DP = ToBytes(fullKey.rM());
                    parameters.DQ = ToBytes(fullKey.rC());
                    parameters.InverseQ = ToBytes(fullKey.ro());
                }
            }
            RsaSigner rsa = new RsaSigner();
            rsa.ImportParameters(parameters);
            byte[] signature = rsa.q(certificate.e.H(),CryptoProviderFactory.n().KN(signatureAlgorithm));
            // A signature whose first byte is non-zero gets a zero byte prepended, so 256 bytes
            // starting with 0x9C become 257 bytes starting with 0x00. A signature that already
            // starts with zero, or is empty, is stored unchanged.
            if (signature != null && signature.Length > 0 && signature[0] != 0) {
                byte[] padded = new byte[signature.Length+1];
                ArrayUtil.m(signature,0,padded,1,signature.Length);
                certificate.o.W = padded;
            } else {
                certificate.o.W = signature;
            }
            return ByteUtilities.nd(ByteUtilities.m(certificate.H(),"CERTIFICATE"));
        }

        /// <summary>
        /// Links an existing CSP key container to a certificate and adds the certificate to the
        /// store. The provider type comes from CspHelper.v, which receives providerName by
        /// reference. The container must be accessible, or CryptoException 221 is thrown.
        /// </summary>
        public void ImportCertificateWithKey(byte[] certificate, String containerName, String providerName, int keyNumber) {
            uint providerType = CspHelper.v(ref providerName);
            CspKeyContainerInfo containerInfo =  new CspKeyContainerInfo(new CspParameters((int)providerType,providerName,containerName));
            if (!containerInfo.Accessible) {
                String message = "Could not find key: a key with that name does not exist.";
                throw new CryptoException(221,message);
            }
            CspParameters parameters =  new CspParameters((int)providerType,providerName,containerName);
            parameters.KeyNumber = keyNumber;
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(parameters);
            byte[] certificateBytes = ByteUtilities.S(certificate,"CERTIFICATE");
            X509Certificate2 x509 = new X509Certificate2(certificateBytes);
            // Unless ByteUtilities.ni returns true for the container name, the certificate's
            // public key blob must equal the container's. Otherwise CryptoException 282 is thrown
            // before anything is stored.
            if (!ByteUtilities.ni(containerName))  {
                if (!ByteUtilities.u((x509.PublicKey.Key as RSACryptoServiceProvider).ExportCspBlob(false),rsa.ExportCspBlob(false))) {
                    throw new CryptoException(282, "The public key doesn't match!");
                }
            }
            // The provider is attached as the private key before the certificate is added, and the
            // store is opened for writing only for that step.
            x509.PrivateKey = rsa;
            store.Open(OpenFlags.ReadWrite);
            store.Add(x509);
            store.Close();
        }

        /// <summary>
        /// Null passes through as null, so a missing key component leaves the matching
        /// RSAParameters field unset.
        /// </summary>
        private static byte[] ToBytes(Asn1Integer value) {
            if (value == null) {
                return null;
            }
            return value.O();
        }

        /// <summary>
        /// Returns a new, empty table on every call.
        /// </summary>
        public Hashtable GetAttributes() {
            Hashtable attributes = new Hashtable();
            return attributes;
        }
    }
}
