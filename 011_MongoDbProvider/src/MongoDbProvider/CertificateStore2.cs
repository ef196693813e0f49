/*
 * Wraps a system X509Store held in cs so callers can look up certificates, copy their fields into
 * X509Certificate objects, export keys and PFX data, add generated or imported certificates, and
 * build signed certificates. OpenStore must run first: it records the password and opens cs
 * read-write, and CloseStore nulls cs again. FindCertificate also records the searched subject,
 * key hash and result in storename, storedata and certstore. ExportPfx and
 * CreateCertificateRequest later read those fields, so a lookup must come before them. Most
 * lookups scan every certificate in cs without stopping, so the last certificate that matches is
 * the one used.
 */
using System;
using System.IO;

namespace MongoDbProvider {
	internal sealed class CertificateStore2 : CompatibilitySettings, IBlockHandler
	{
		/// <summary>
		/// Result of the most recent FindCertificate call, null until one has run;
		/// CreateCertificateRequest passes certstore.S() to CreateSigningKey and HasPrivateKeyFor
		/// as the common name to match.
		/// </summary>
		private X509Certificate certstore=null;
		/// <summary>
		/// Set by OpenStore and cleared by CloseStore; ExportPfx and the add and import methods
		/// reopen and close it themselves, which leaves it closed but not null.
		/// </summary>
		private System.Security.Cryptography.X509Certificates.X509Store cs = null;
		/// <summary>
		/// Subject searched by the last FindCertificate, even when nothing matched; ExportPfx
		/// matches against it ("*" selects every certificate), and CreateCertificateRequest uses it
		/// as the issuer name and as the public-key lookup.
		/// </summary>
		private String storename="";
		/// <summary>
		/// Store password from OpenStore; when non-empty it is used to load the bytes built in
		/// AddGeneratedCertificate and AddCreatedCertificate, and CreateCertificateRequest passes
		/// it on to CreateSigningKey.
		/// </summary>
		private String password = "";
		/// <summary>
		/// Holds the value Asn1Utilities.x returned for the last searched key hash;
		/// CreateCertificateRequest hands it to CreatePublicKey and ExportPublicKeyPem.
		/// </summary>
		private byte[] storedata=CompatibilitySettings.e;

		// ********** INTERNAL METHODS
		protected internal CertificateStore2() : base (new Object())
		{
		}

		/// <summary>
		/// The store is closed only when revertImpersonation is true; the base release runs in both
		/// cases.
		/// </summary>
		public override void ReleaseResources(bool revertImpersonation) {
			if (revertImpersonation) {
				CloseStore();
			}
			base.ReleaseResources(revertImpersonation);
		}

		// ********** PUBLIC METHODS
		public void OpenStore(int stype, byte[] storeName, String pass)
		{
			//Load the store.	
			password=pass;
			// A stype of 0 selects the current user's store location, and any other value selects
			// the local machine's.
			cs = new System.Security.Cryptography.X509Certificates.X509Store(Asn1Utilities.vl(storeName),
				(stype == 0 ? System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser :
				System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine));
			
			// Read-write access is needed because RemoveCertificate deletes entries through the
			// same handle.
			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
		}
	
	
		public void CloseStore()
		{
			// unload store
			if (cs != null) {
				cs.Close();
				// Nulling cs makes repeated calls harmless, but every method that reads cs
				// afterwards needs a new OpenStore.
				cs = null;
			}		
		}
	
		
		public X509Certificate GetCertificateInfo(String subject, byte[] pubkeyhash)
		{
			// Empty issuer and serial number make FindCertificate skip the issuer/serial test and
			// match by subject or key hash instead.
			X509Certificate s = FindCertificate("", "", subject, pubkeyhash);
			return s;
		}
		

		public X509Certificate GetCertificateInfo(String issuer, String serialNumber)
		{
			// With both strings non-empty, FindCertificate applies only the issuer and serial
			// number test to every certificate.
			X509Certificate s =  FindCertificate(issuer, serialNumber, "", null); 
			return s;
		}
		
		public X509Certificate FindCertificate(String issuer, String serialNumber, String subject, byte[] pubkeyhash)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			storename = subject;
			storedata = Asn1Utilities.x(pubkeyhash);
			
			// When issuer and serial number are both non-empty, the first branch is taken for
			// every certificate and the other tests never run. Otherwise an exact subject match
			// wins, CertificateEncoder.u is tried only while nothing has matched yet, and the
			// key-hash test can still overwrite an earlier match. Because the loop never breaks,
			// the last match is kept.
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 xc in cs.Certificates) {
					
				// Match the issuer and serial number.
				if (issuer.Length > 0 && serialNumber.Length > 0) {
					if (issuer.Equals(xc.Issuer) && serialNumber.Equals(xc.SerialNumber)) {
						pcert=xc;
					}
				} else if (subject.Length > 0 && subject.Equals(xc.Subject)) {
					pcert=xc;
				}	else if (pcert == null && subject.Length > 0 && CertificateEncoder.u(subject, xc.Subject)) {
					pcert=xc;
				}	else if (Asn1Utilities.jj(CertificateEncoder.bk(pubkeyhash),xc.Export(
					System.Security.Cryptography.X509Certificates.X509ContentType.Cert))) {
					pcert=xc;
				}
				
			}
			// A miss returns a fresh, unfilled X509Certificate rather than null, and it still
			// replaces the certstore field.
			certstore = new X509Certificate();
			if (pcert == null) {
				return certstore;
			}
			
			certstore.n(Asn1Utilities.x(pcert.RawData));
			certstore.c(FormatValidFrom(pcert));
			certstore.B(FormatValidTo(pcert));
			certstore.T(GetExtensions(pcert));
			// Issuer and subject go through ReverseNameOrder, so their components come out in the
			// reverse of the .NET string's order.
			certstore.a(ReverseNameOrder(pcert.Issuer));
			certstore.k(GetDisplayName(pcert));
			certstore.R(GetKeyAlgorithmName(pcert));
			certstore.p(pcert.PublicKey.Key.KeySize);
			certstore.m(pcert.SerialNumber);
			certstore.S(GetSignatureAlgorithmName(pcert));
			certstore.u(ReverseNameOrder(pcert.Subject));
			certstore.O(CertificateEncoder.R("MD5",pcert.RawData));
			certstore.J(CertificateEncoder.R("SHA1",pcert.RawData));
			certstore.E(CertificateEncoder.R("SHA256",pcert.RawData));
			certstore.Z(GetVersionText(pcert));
			certstore.Y(pcert.FriendlyName);
				
			return certstore;
		}
		
		private String ReverseNameOrder(String displayString)
		{    
			// Splits on comma-space, trims stray commas and prepends each part. For example,
			// "CN=a, O=b, C=US" becomes "C=US, O=b, CN=a", and an empty input returns an empty
			// string.
			String[] strings = displayString.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
			displayString = "";
			foreach (String str in strings) {
				// The first part gets no separator, so the result never ends with ", ".
				displayString = (displayString.Length <= 0 ? str.Trim(new char[] { ',' }) : str.Trim(new char[] { ',' }) + ", ") + displayString;
			}
	        
			return displayString;
		}

		public void RemoveCertificate(String commonName)
		{
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
				// Every certificate whose friendly name or subject equals commonName exactly is
				// removed, not just the first one.
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject)) {
					cs.Remove(mcert);
				}
			}
	
		}
	
		protected internal String FormatValidFrom(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
            // The fixed pattern gives a two-digit day, an abbreviated month name, a four-digit
            // year and a 24-hour time.
            String str = DateUtils.x(mcert.NotBefore, "dd-MMM-yyyy HH:mm:ss");
            return str;
		}
	
		protected internal string FormatValidTo(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			String str = DateUtils.x(mcert.NotAfter, "dd-MMM-yyyy HH:mm:ss");
            return str;
		}

		protected internal RowValues GetExtensions(
				System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			RowValues exts = new RowValues();
			foreach (System.Security.Cryptography.X509Certificates.X509Extension mext in mcert.Extensions) {
				// One entry per extension, in certificate order, holding the OID string, the raw
				// DER value and the critical flag.
				exts.Add(new CertificateExtension(mext.Oid.Value, mext.RawData,mext.Critical));
			}
						
			return exts;
		}
	
		protected internal string GetDisplayName(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			// An empty friendly name falls back to the full subject string.
			String name = mcert.FriendlyName.Length > 0 ? mcert.FriendlyName : mcert.Subject;
			return name;
		}
	
		
		public String ExportPrivateKeyPem(String commonName,String password) {
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			// Matches on friendly name or subject; with several matches, the last one enumerated
			// is exported.
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
						
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject))
				{
					pcert = mcert;
				}
						
			}
				            
			// Only RSA and DSA keys are exported; no match or any other key type returns an empty
			// string.
			if (pcert != null && pcert.PrivateKey is System.Security.Cryptography.RSA) {
				//RSA
				System.Security.Cryptography.RSAParameters privateParameters = (pcert.PrivateKey as System.Security.Cryptography.RSA).ExportParameters(true);
				// The fields are filled in PKCS#1 RSAPrivateKey order: version 0, modulus, public
				// exponent, private exponent, the two primes, the two CRT exponents and the
				// coefficient, with OtherPrimes marked absent.
				RsaPrivateKey rsa1 = new RsaPrivateKey();
				rsa1.Version.V = 0;
				rsa1.Modulus.cgo = new BigNumberDigits(1,privateParameters.Modulus).R();
				rsa1.PublicExponent.cgo = new BigNumberDigits(1,privateParameters.Exponent).R();
				rsa1.PrivateExponent.cgo = new BigNumberDigits(1,privateParameters.D).R();
				rsa1.Prime1.cgo = new BigNumberDigits(1,privateParameters.P).R();
				rsa1.Prime2.cgo = new BigNumberDigits(1,privateParameters.Q).R();
				rsa1.Exponent1.cgo = new BigNumberDigits(1,privateParameters.DP).R();
				rsa1.Exponent2.cgo = new BigNumberDigits(1,privateParameters.DQ).R();
				rsa1.Coefficient.cgo = new BigNumberDigits(1,privateParameters.InverseQ).R();
				rsa1.OtherPrimes.r = false;
	            
				global::PrivateKeyInfo privateKeyInfo1 = new global::PrivateKeyInfo();
				privateKeyInfo1.P.V = 0;
				// This is the PKCS#1 rsaEncryption OID. The key is wrapped in a PKCS#8
				// PrivateKeyInfo, so it is labelled "PRIVATE KEY".
				privateKeyInfo1.T.W.H = "1.2.840.113549.1.1.1";
				privateKeyInfo1.cxy.cgo = rsa1.i();
				privateKeyInfo1.t.r = false;
				return Asn1Utilities.vA(Asn1Utilities.p(privateKeyInfo1.i(), "PRIVATE KEY"));
	        
			} else if (pcert != null && pcert.PrivateKey is System.Security.Cryptography.DSA) {
				// DSA parameters P, Q and G go into the algorithm identifier, and the private
				// value X alone is encoded as the key content.
				System.Security.Cryptography.DSAParameters privateParameters = ((System.Security.Cryptography.DSACryptoServiceProvider)pcert.PrivateKey).ExportParameters(true);
				IntegerTriple dsaParameters = new IntegerTriple();
				dsaParameters.First.cgo = new BigNumberDigits(1,privateParameters.P).R();
				dsaParameters.Second.cgo = new BigNumberDigits(1,privateParameters.Q).R();
				dsaParameters.Third.cgo = new BigNumberDigits(1,privateParameters.G).R();
				IntegerContent DSAKey = new IntegerContent();
				DSAKey.cgo = new BigNumberDigits(1,privateParameters.X).R();

				global::PrivateKeyInfo dsaPKInfo = new global::PrivateKeyInfo();
				dsaPKInfo.P.V = 0; 
				// This is the DSA algorithm OID, the same value GetKeyAlgorithmName checks for.
				dsaPKInfo.T.W.H = "1.2.840.10040.4.1"; 
				dsaPKInfo.T.f.D(true);
				dsaPKInfo.T.f = dsaParameters; 
				dsaPKInfo.cxy.cgo =  DSAKey.i();
				dsaPKInfo.t.r = false; 
				
				return Asn1Utilities.vA(Asn1Utilities.p(dsaPKInfo.i(), "DSA PRIVATE KEY"));

			}
			return ""; 				
		}
	
		public bool HasPrivateKeyFor(String commonName)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject))
				{
					pcert = mcert;
				}
			}
			// False both when no certificate matches and when the match has no private key.
			return (pcert != null) ? pcert.HasPrivateKey : false;

		}
	
		public String GetKeyContainerName(String commonName)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject))
				{
					pcert = mcert;
				}
			}
			// The cast assumes the key is CSP-backed. A key of any other kind throws
			// instead of returning "".
			return (pcert != null) ? ((System.Security.Cryptography.ICspAsymmetricAlgorithm)(pcert.HasPrivateKey ? pcert.PrivateKey : pcert.PublicKey.Key)).CspKeyContainerInfo.KeyContainerName : "";
		}
	
		public string ExportPublicKeyPem(String issuer, Byte[] pubKeyHash)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			// Same order of tests as FindCertificate, except that the hash is compared directly
			// with the certificate's encoded public key bytes, and an exact subject match on
			// issuer comes first.
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
						
				if (issuer.Equals(mcert.Subject)) {
					pcert = mcert;
				} else if (pcert == null && CertificateEncoder.u(issuer, mcert.Subject)) {
					pcert = mcert;
				} else if (Asn1Utilities.jj(pubKeyHash,mcert.PublicKey.EncodedKeyValue.RawData)) {
					pcert = mcert;
				}
						
			}
				            
			// RSA keys use the rsaEncryption OID, and DSA keys use their own OID plus the
			// certificate's encoded parameters; any other key, or no match, gives an empty string.
			if (pcert != null && pcert.PublicKey.Oid.Value.Equals("1.2.840.113549.1.1.1")) {

				//DER encoding of the public key
				Byte [] publicKey1 = pcert.GetPublicKey(); 
				// A leading zero byte is prepended to the public key.
				Byte[] publicKey2 = new Byte[publicKey1.Length + 1];  
				Array.Copy(publicKey1, 0, publicKey2 , 1, publicKey1.Length);
				Asn1Null subKeyInfo1 = new Asn1Null();
				subKeyInfo1.a.W.H = "1.2.840.113549.1.1.1";
				subKeyInfo1.cxz.cgo = publicKey2;
				return Asn1Utilities.vA(Asn1Utilities.p(subKeyInfo1.i(),"RSA PUBLIC KEY"));
	        
			} else if (pcert != null && pcert.PublicKey.Oid.Value.Equals("1.2.840.10040.4.1")) {
				Asn1Object dsaParameters2 = new Asn1Object(); 
				dsaParameters2.S(48); 
				// The certificate's own encoded DSA parameters are copied into the algorithm
				// identifier.
				dsaParameters2.B(pcert.PublicKey.EncodedParameters.RawData);
				
				Byte [] publicKey2 = pcert.GetPublicKey(); 
				// A leading zero byte is prepended to the public key.
				Byte[] publicKey3 = new Byte[publicKey2.Length + 1];  
				Array.Copy(publicKey2, 0, publicKey3, 1, publicKey2.Length);

				Asn1Null subKeyInfo2 = new Asn1Null();
				subKeyInfo2.a.W.H = "1.2.840.10040.4.1"; 
				subKeyInfo2.a.f.r = true; 
				subKeyInfo2.a.f.G = 48;
				subKeyInfo2.a.f = dsaParameters2; 
				subKeyInfo2.cxz.cgo = publicKey3; 
				return Asn1Utilities.vA(Asn1Utilities.p(subKeyInfo2.i(), "DSA PUBLIC KEY"));
			}
			return "";
	    }


		protected internal String GetKeyAlgorithmName(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			String oid = mcert.GetKeyAlgorithm();
			// Only the RSA and DSA key OIDs are named; any other algorithm yields an empty string.
			if (oid.Equals("1.2.840.113549.1.1.1")) {
				return "RSA_RSA";
			} else if (oid.Equals("1.2.840.10040.4.1")) {
				return "X957_DSA";
			}
			return "";
		}
	
		protected internal string GetSignatureAlgorithmName(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			String sa = CertificateEncoder.bQ(mcert.SignatureAlgorithm.Value);
            return sa;
		}
			
		protected internal String GetVersionText(System.Security.Cryptography.X509Certificates.X509Certificate2 mcert)
		{
			String certversion;
			// Versions outside 1 to 3 give an empty string.
			switch (mcert.Version)
			{
				case 1: certversion="V1";
					break;
				case 2:certversion="V2";
					break;
				case 3:certversion="V3";
					break;
				default: certversion="";
					break;
			}
			return certversion;
		}
	
		public void ForEachCertificate(TrustedStoreNames certcoll)
		{
			// cs.Certificates is read afresh for each index. Each entry's DER goes to
			// Asn1Utilities.p with the "CERTIFICATE" label, and that result, plus details read
			// back through a CertificateProxy built over it, is passed to certcoll.n.
			for (int i=0; i<cs.Certificates.Count; i++) {
				byte [] validCert = Asn1Utilities.p(cs.Certificates[i].RawData, "CERTIFICATE");
				CertificateProxy c1 = new CertificateProxy(validCert);
				certcoll.n(validCert,c1.GetFriendlyName(),c1.GetSubjectDistinguishedName(),c1.GetSignatureAlgorithm(),c1.HasPrivateKey());
			}
		}
	
		public CertificateContext CreateSigningKey(String commonName, String password) {
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
						
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject))
				{
					pcert = mcert;
				}
						
			}
				            
			// ExportParameters(true) needs an exportable key; the certificates this class adds are
			// loaded with X509KeyStorageFlags.Exportable. No match or another key type returns
			// null.
			if (pcert != null && pcert.PrivateKey is System.Security.Cryptography.RSA) {
				//RSA

				System.Security.Cryptography.RSAParameters privateParameters = (pcert.PrivateKey as System.Security.Cryptography.RSA).ExportParameters(true);
				BigNumberDigits modulus = new BigNumberDigits(1,privateParameters.Modulus); 
				BigNumberDigits pubExp = new BigNumberDigits(1,privateParameters.Exponent); 
				// All RSA values, including the CRT parameters, are carried over so the KeyFactory
				// result holds the full private key.
				RsaKeyParameters rsaPrivateInfo = new RsaPrivateKeyParameters(modulus,pubExp,new BigNumberDigits(1,privateParameters.D),new BigNumberDigits(1,privateParameters.P),new BigNumberDigits(1,privateParameters.Q),new BigNumberDigits(1,privateParameters.DP),new BigNumberDigits(1,privateParameters.DQ),new BigNumberDigits(1,privateParameters.InverseQ)); 
				KeyFactory 	keyType = KeyFactory.a("RSA");
				CertificateContext rsaCertKeyInfo = keyType.IQ(rsaPrivateInfo);
				return rsaCertKeyInfo;
				
			}else if (pcert != null && pcert.PrivateKey is System.Security.Cryptography.DSA) {
				//DSA
				System.Security.Cryptography.DSAParameters privateParameters = ((System.Security.Cryptography.DSA)pcert.PrivateKey).ExportParameters(true);
				DsaPrivateKeyParameters dsaPrivateInfo = new DsaPrivateKeyParameters(new BigNumberDigits(1,privateParameters.X),new BigNumberDigits(1,privateParameters.P),new BigNumberDigits(1,privateParameters.Q),new BigNumberDigits(1,privateParameters.G)); 
				KeyFactory 	keyType = KeyFactory.a("DSA");
				CertificateContext dsaCertKeyInfo = keyType.IQ(dsaPrivateInfo);
				return dsaCertKeyInfo;

			}
			return null;
		}
	
		public KeyContainer CreatePublicKey(String issuer, Byte[] pubKeyHash)
		{
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
						
				if (issuer.Equals(mcert.Subject)) {
					pcert = mcert;
				} else if (pcert == null && CertificateEncoder.u(issuer, mcert.Subject)) {
					pcert = mcert;
				} else if (Asn1Utilities.jj(pubKeyHash,mcert.PublicKey.EncodedKeyValue.RawData)) {
					pcert = mcert;
				}
						
			}

            // Only keys exposed as RSACryptoServiceProvider or DSACryptoServiceProvider are
            // converted, and only their public parameters are exported; other key types and no
            // match return null.
            if (pcert != null && pcert.PublicKey.Key is System.Security.Cryptography.RSACryptoServiceProvider) {

				System.Security.Cryptography.RSAParameters publicParameters = (pcert.PublicKey.Key as System.Security.Cryptography.RSACryptoServiceProvider).ExportParameters(false);
			
				BigNumberDigits modulus = new BigNumberDigits(1,publicParameters.Modulus); 
				BigNumberDigits pubExp = new BigNumberDigits(1,publicParameters.Exponent); 
				RsaPublicKeyParameters rsaPublicInfo = new RsaPublicKeyParameters(modulus,pubExp); 
			
				KeyFactory 	keyType = KeyFactory.a("RSA");
				KeyContainer rsaCertKeyInfo = keyType.Il(rsaPublicInfo);

				return rsaCertKeyInfo;
				
			} else if (pcert != null && pcert.PublicKey.Key is System.Security.Cryptography.DSACryptoServiceProvider) {
				System.Security.Cryptography.DSAParameters publicParameters = (pcert.PublicKey.Key as System.Security.Cryptography.DSACryptoServiceProvider).ExportParameters(false);
			
				BigNumberDigits y = new BigNumberDigits(1,publicParameters.Y); 
				BigNumberDigits p = new BigNumberDigits(1,publicParameters.P); 
				BigNumberDigits q = new BigNumberDigits(1,publicParameters.Q); 
				BigNumberDigits g = new BigNumberDigits(1,publicParameters.G); 
				DsaPublicKeyParameters dsaPublicInfo = new DsaPublicKeyParameters(y,p,q,g); 
			
				KeyFactory 	keyType = KeyFactory.a("DSA");
				KeyContainer dsaCertKeyInfo = keyType.Il(dsaPublicInfo);
				return dsaCertKeyInfo;

			}
			return null;
	    }
	        
		public IntPtr GetHandle()
		{
			// Always throws; no raw store handle is exposed.
			throw new ExceptionFormatter(702, "Functionality not available");
		}
	
		public void SetHandle(IntPtr hstore)
		{
			throw new ExceptionFormatter(702, "Functionality not available");
		}
	
		public int GetDefaultKeyNumber()
		{
			// Always returns -1.
			int version = -1;

			return version;
		}

		
		public CertificateProxy[] GetCertificateChain(String commonName)
		{
			RowValues coll = new RowValues();
			System.Security.Cryptography.X509Certificates.X509Certificate2 pcert = null;
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 mcert in cs.Certificates) {
						
				if (commonName.Equals(mcert.FriendlyName) || commonName.Equals(mcert.Subject))
				{
					pcert = mcert;
				}
						
			}

			// The matched certificate goes first, followed by its issuers in the order
			// AddIssuerChain finds them; with no match the array is empty.
			if (pcert != null) {
				byte [] cert = Asn1Utilities.p(pcert.RawData, "CERTIFICATE");
				coll.Add(new CertificateProxy(cert));
				AddIssuerChain(pcert, coll);
			}
			CertificateProxy[] certificates = (CertificateProxy[]) coll.ToArray(typeof(CertificateProxy));
			return certificates;
		}

        private void AddIssuerChain(
			System.Security.Cryptography.X509Certificates.X509Certificate2 mcert, RowValues coll) 
		{

			String subject = mcert.Subject;
			String issuer = mcert.Issuer;
		
			// Recursion stops at a self-issued certificate, or when no store yields a candidate
			// that CertificateEncoder.g accepts.
			if (subject.Equals(issuer)) {
				return;
			}
			
			TrustedStoreNames c = new TrustedStoreNames(null, new Object());
			// Store names come from the TrustedStoreNames list split on CRLF, and current-user
			// stores are searched before local-machine ones.
			String [] stores = Asn1Utilities.m(c.p(), "\r\n", true, false);
			int i=0;
			while (i<stores.Length) {
				System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(stores[i], System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser); 
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
		
				foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 xc in store.Certificates) {
					if (issuer.Equals(xc.Subject)) {
						byte [] cert = Asn1Utilities.p(xc.RawData, "CERTIFICATE");
						store.Close();
						// A candidate needs a subject equal to this certificate's issuer and
						// acceptance by CertificateEncoder.g; the first such candidate is appended
						// and the chain continues from it.
						if (CertificateEncoder.g(mcert.RawData,cert)) {
							coll.Add(new CertificateProxy(cert));
							AddIssuerChain(xc,coll);
							return;
						}
					}
				}
				store.Close();
				i++;
			}
		
			//Check the local machine stores
			String[] browseStores = Asn1Utilities.m(c.B(), "\r\n", true, false);
			i=0;
			while (i<browseStores.Length) {
				System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(browseStores[i], System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine); 
				store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
				foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 xc in store.Certificates) {
					if (issuer.Equals(xc.Subject)) {
						byte [] cert = Asn1Utilities.p(xc.RawData, "CERTIFICATE");
						store.Close();
						if (CertificateEncoder.g(mcert.RawData,cert)) {
							coll.Add(new CertificateProxy(cert));
							AddIssuerChain(xc,coll);
							return;
						}
					}
				}
				store.Close();
				i++;
			}
		}
	
		public void AddGeneratedCertificate(String object_type, int seqno, int tableno, int otype, CertificateProxy cert,
			X509Certificate certstore, RowValues xexts, String fname, int keybits, String pword)
		{
			// AddGeneratedCertificate and AddCreatedCertificate share this body. The password
			// field from OpenStore, not pword, decides how the bytes from CertificateEncoder.F are
			// loaded, and the certstore parameter hides the field of the same name.
			byte[] byteCert = CertificateEncoder.F(object_type, seqno, password, tableno, otype, cert, certstore, xexts, keybits, pword);
			System.Security.Cryptography.X509Certificates.X509Certificate2 certObject = null;
			
			if (password.Length > 0) {
				// Keys are loaded into the machine key set, persisted and exportable, so the
				// key-export methods and CreateSigningKey can later read them; an empty password
				// is passed as null.
				certObject = new System.Security.Cryptography.X509Certificates.X509Certificate2(byteCert, password,
					System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
			} else {
				certObject = new System.Security.Cryptography.X509Certificates.X509Certificate2(byteCert, (String)null,
					System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
			}
			
			// The store is reopened for the add and closed afterwards, which leaves cs closed but
			// not null.
			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);

			cs.Add(certObject);
			cs.Close();

		}

		public byte[] ExportPfx(String exportpassword)
		{
			
			byte[] OutBytes = CompatibilitySettings.e;
			
			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			
			foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 xcert in cs.Certificates)
			{
				// Uses storename from the last FindCertificate. With "*" every certificate is
				// exported in turn, but only the last export survives in OutBytes; with no match,
				// CompatibilitySettings.e is returned.
				if ((storename.Equals("*")) || CertificateEncoder.u(storename, xcert.Subject))
				{
					// An empty export password is passed as null.
					OutBytes = xcert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, (exportpassword.Length == 0 ? null : exportpassword));
				}
			}
			cs.Close();
			return OutBytes;
		}

		public void ImportPfxFile(String certpath, String exportpw, String certname, int keybits)
		{

			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);

			// The whole file is read into memory before it is loaded; it uses the same persistent,
			// exportable machine-key flags as the add methods.
			byte[] certByte = File.ReadAllBytes(certpath);

			//Open the PFX file and add it to the store.
			System.Security.Cryptography.X509Certificates.X509Certificate2 certObject = new System.Security.Cryptography.X509Certificates.X509Certificate2(certByte,
				(exportpw.Length == 0 ? null : exportpw), System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet | System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable
				| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);

			cs.Add(certObject);
			cs.Close();
		}
		
		public void AddCreatedCertificate(String object_type, int seqno, int tableno,int otype,
			CertificateProxy cert,X509Certificate certstore,RowValues xexts, String fname, int keybits, String pword)
		{
			byte[] certPFX = CertificateEncoder.F(object_type, seqno, password, tableno, otype, cert, certstore, xexts, keybits, pword);
			System.Security.Cryptography.X509Certificates.X509Certificate2 certObject = null;
			
			if (password.Length > 0) {
				certObject = new System.Security.Cryptography.X509Certificates.X509Certificate2(certPFX, password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
			} else {
				certObject = new System.Security.Cryptography.X509Certificates.X509Certificate2(certPFX, (String)null, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable
					| System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
			}
			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);
			cs.Add(certObject);
			cs.Close();
		}
		
		public String CreateCertificateRequest(byte[] key, long serialnumber, int startdays, int expiredays, String sigNickname)
		{
            // The key argument goes through Asn1Utilities.R with the "NEW CERTIFICATE REQUEST"
            // label, and PrivateKeyInfo.B parses the result; the request's subject, public key and
            // extensions feed the certificate built below.
            byte[] buf = Asn1Utilities.R(key, "NEW CERTIFICATE REQUEST");
			PrivateKeyInfo req = new PrivateKeyInfo();
			req.B(buf);

			// Build it out.
			Asn1LargeInteger version = new Asn1LargeInteger();
			// The value 2 encodes X.509 version 3 in the version field.
			version.V = 2;
			CertificateTemplate certInfo = new CertificateTemplate();			
			certInfo.k.b.G = version;			
			certInfo.k.C.cgo = new BigNumberDigits(1, Asn1Utilities.vf(serialnumber)).R();			
			// This is sha1WithRSAEncryption, set here for the signed part and again below for the
			// outer certificate.
			certInfo.k.F.W.H = "1.2.840.113549.1.1.5";			
			// The issuer name comes from storename, the subject of the last FindCertificate.
			certInfo.k.e.J = CertificateEncoder.i(storename);
			ValidityPeriod notBefore = certInfo.k.n.B;
			notBefore.y = CertificateEncoder.E(DateTime.UtcNow.AddDays(startdays));
			ValidityPeriod notAfter = certInfo.k.n.G;
			// Validity starts startdays after the current UTC time and ends expiredays after that;
			// startdays 1 with expiredays 365 gives one day from now to 366 days from now.
			notAfter.y = CertificateEncoder.E(DateTime.UtcNow.AddDays(startdays).AddDays(expiredays));
			certInfo.k.cya = req.Algorithm.V;
			certInfo.k.J.a.W.H = "1.2.840.113549.1.1.1";
			certInfo.k.J.cxz = req.Algorithm.y.cxz;
			
			certInfo.F.W.H = "1.2.840.113549.1.1.5";
			Asn1TaggedValue exts = req.Algorithm.f;
			// Extensions are copied only when exts is present and exts.F() is positive; otherwise
			// the extensions field stays unset.
			if (exts != null && exts.F() > 0) {
				certInfo.k.h.r = true;
				KeyIdentifierInfo certExts = CertificateEncoder.bo(exts);
				certInfo.k.h.cgo = certExts.i();
			} 

			ISourceD rsaPrivateInfo = null;
			ISourceC rsaPublicInfo = null;
						
			// Depends on the last FindCertificate: certstore.S() is the common name matched for
			// the signing key, and storename with storedata locate the public key.
			rsaPrivateInfo = (ISourceD) CreateSigningKey(certstore.S(), password);
			rsaPublicInfo = (ISourceC) CreatePublicKey(storename, storedata);

			// Null is returned only when neither key was found.
			if (rsaPrivateInfo == null && rsaPublicInfo == null)
				return null;
			
			String B64Sig;
		
			//Create export parameters
			System.Security.Cryptography.RSAParameters parms = new System.Security.Cryptography.RSAParameters();
			
			// Public values are filled first. When the signing certificate also has a private key,
			// its modulus replaces them and D is added, plus the CRT values for keys that
			// implement ISchemaProvider.
			if (ExportPublicKeyPem(storename, storedata).Length > 0) {
				parms.Modulus = GetBytes(rsaPublicInfo.Vr());
				parms.Exponent = GetBytes(rsaPublicInfo.VP());
			}
			
			if (HasPrivateKeyFor(certstore.S())) {
				parms.Modulus = GetBytes(rsaPrivateInfo.Vr());
				parms.D = GetBytes(rsaPrivateInfo.VU());
				
				if (rsaPrivateInfo is ISchemaProvider) {
					ISchemaProvider rpki = (ISchemaProvider) rsaPrivateInfo;
					parms.Exponent = GetBytes(rpki.Vf());
					parms.P = GetBytes(rpki.Vt());
					parms.Q = GetBytes(rpki.VN());
					parms.DP = GetBytes(rpki.Vz());
					parms.DQ = GetBytes(rpki.Ib());
					parms.InverseQ = GetBytes(rpki.Iy());
				}
			}
			
			//Create the RSA signer
			RsaSigner rsaprov = new RsaSigner();

			//Import the key
			rsaprov.ImportParameters(parms);
			
			// The encoded signed part certInfo.k is signed with the value obtained from
			// sigNickname through SignatureProvider.
			Byte[] hashValue = rsaprov.n(certInfo.k.i(), SignatureProvider.S().QX(sigNickname));
			// A zero byte is put in front only when the signature's first byte is non-zero; an
			// empty signature, or one already starting with zero, is stored unchanged.
			if (hashValue != null && hashValue.Length > 0 && hashValue[0] != 0) {
				Byte[] signature = new Byte[hashValue.Length + 1];  
				Clock.j(hashValue, 0, signature, 1, hashValue.Length);
				certInfo.E.cgo = signature;
			} else {
				certInfo.E.cgo = hashValue;
			}
			
			//Base64 encode it
			B64Sig = Asn1Utilities.vA(Asn1Utilities.p(certInfo.i(), "CERTIFICATE"));
			
			return B64Sig;
		}


		public void ImportCertificateWithKeyContainer(byte[] cert, String subject, String objNickname, int keyNumber)
		{
			System.Security.Cryptography.CspParameters cspParams;
			
			//Link to correct CSP/algorithms
			uint provType = CspNameHelper.c(ref objNickname);
            
			System.Security.Cryptography.CspKeyContainerInfo kc = new System.Security.Cryptography.CspKeyContainerInfo(new System.Security.Cryptography.CspParameters((int)provType, objNickname, subject));

			// The container named by subject must already be accessible; otherwise error 221 is
			// thrown before any key object is created.
			if (kc.Accessible == false)
			{
				String errorstring = "Could not find key: a key with that name does not exist.";
				throw new ExceptionFormatter(221, errorstring);
			}
			
	        
			cspParams = new System.Security.Cryptography.CspParameters((int)provType, objNickname, subject);
			// keyNumber selects whether the container's exchange key or signature key is used.
			cspParams.KeyNumber = keyNumber;
	        
			//Creating the Crypto provider
			System.Security.Cryptography.RSACryptoServiceProvider rsaCSP = new System.Security.Cryptography.RSACryptoServiceProvider(cspParams);

			Byte[] certbytes = Asn1Utilities.R(cert, "CERTIFICATE");
			System.Security.Cryptography.X509Certificates.X509Certificate2 certvar = new System.Security.Cryptography.X509Certificates.X509Certificate2(certbytes);

			// Unless Asn1Utilities.vo(subject) is true, the certificate's public key blob must
			// equal the container's, or error 282 is thrown.
			if (!Asn1Utilities.vo(subject))
				if (!Asn1Utilities.jj((certvar.PublicKey.Key as System.Security.Cryptography.RSACryptoServiceProvider).ExportCspBlob(false), rsaCSP.ExportCspBlob(false)))
					throw new ExceptionFormatter(282, "The public key doesn't match!"); 
	        
			// Attaching the container key means the certificate added to the store has a private
			// key.
			certvar.PrivateKey = rsaCSP;
			
			cs.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite);

			cs.Add(certvar);
			cs.Close();


		}
		
		/// <summary>
		/// Keeps absent values null in RSAParameters instead of converting them.
		/// </summary>
		private static Byte[] GetBytes(BigNumberDigits n)
		{
			if (n == null)
				return null;
			else
				return n.R();
		}
	}

}
