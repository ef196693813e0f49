/*
 * Holds the settings for creating, importing and exporting certificates, exposes them as named
 * configuration entries, and lists certificate stores, the certificates in a store, and the trust
 * status of a certificate chain. Each listing method replaces the shared output StringWriter,
 * writes tab-separated lines through WriteCertLine, WriteCertLineFlag or WriteOutputLine, and
 * returns the collected text. Each of those methods also forwards its line to the event sink when
 * one was supplied. Native Windows calls are used only when CanUseNativeApi is true; otherwise
 * registry, file-based or platform trust paths are taken. Key-usage, alternative-name and
 * extended-key-usage settings go to the current certificate when one is set, and to the
 * customExtensions list otherwise.
 */
namespace SqlFunctions {
	using System;
	
	/// <summary>
	/// Derives from CryptoSettingsBase, so unrecognised configuration keys and the status-message
	/// hook fall back to the base class.
	/// </summary>
	internal sealed class CertificateManager: CryptoSettingsBase{
		/// <summary>
		/// True only when the static base flag cvr is set and UseNativeApi is false; the
		/// constructor copies managedOnly into UseNativeApi.
		/// </summary>
		internal bool CanUseNativeApi() {
			return CryptoSettingsBase.cvr && !UseNativeApi;
		}
		/// <summary>
		/// Kept in a field so the delegate handed to the native store enumeration stays referenced.
		/// It is created only when managedOnly is false, which is also the only case where
		/// CanUseNativeApi can return true.
		/// </summary>
		private nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate storeEnumCallback;

		private void InitializeStoreEnumCallback() {
			storeEnumCallback = new nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate(OnStoreEnumerated);
		}

		/// <summary>
		/// The two-argument form passes managedOnly as false, which keeps the native path
		/// available.
		/// </summary>
		internal CertificateManager (Object sink, Object owner) : this(sink, owner, false) {
		}

		private ChainCertEntry certificate = new ChainCertEntry();
		private HeaderList certificateFields = new HeaderList();
		/// <summary>
		/// Extensions used when no certificate is set. SetExtensionValue and GetExtensionValue look
		/// entries up by OID, while the CertCustomExtension settings address them by index.
		/// </summary>
		private HeaderList customExtensions = new HeaderList();
		private int keyLength = 2048;
		private int importCertAction = 3;
		private int importCertStoreType = 99;
		private int keyType = 0;
		private int publicExponent = 0;
		private int storeType = 0;
		private int validityDays = 365;
		private int validityOffset = 0;
		private string certComment = "";
		private string auxiliaryText = "";
		private string certPassword = "";
		private string signatureAlgorithm = "SHA256";
		private string publicKeyAlgorithm = "";
		private string storePassword = "";
		private string csp = "Microsoft Base Cryptographic Provider v1.0";
		private bool replaceKey = false;
		private byte[] storeContent = StringHelper.ta("MY");
		private byte[] exportedCert = CryptoSettingsBase.L;
		private bool encodeExportedCert = false;
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt" +
		";/etc/pki/tls/cacert.pem";
		private System.IO.StringWriter output = null;
		private CertificateEventSink eventSink = null;
		private string requestSubjectAltNames = "";
		/// <summary>
		/// Setting this to true turns the native path off in CanUseNativeApi; the constructor
		/// stores managedOnly here.
		/// </summary>
		public bool UseNativeApi = false;
		private string exportFormat = "PFX";
		private string certificateOutputFormat = "PEM";
		private bool exportFlag = true;
		/// <summary>
		/// Holds the key imported through the CSRKey setting under that name; the CSRKey and
		/// CreatedKey reads come from it.
		/// </summary>
		private CertificateStore keyStore = new CertificateStore();
		private int logLevel = 1;
		/// <summary>
		/// A sink of any other type is ignored, so eventSink stays null and every Write method
		/// fills only the output buffer. ApplyDefaults runs last and overrides the field
		/// initialisers; for example, keyType becomes 1 and publicExponent becomes 65537.
		/// </summary>
		internal CertificateManager(Object sink, Object owner, bool managedOnly) : base(owner) {
			if (sink is CertificateEventSink) {
				eventSink = (CertificateEventSink) sink;
			}
			UseNativeApi = managedOnly;
			if (!managedOnly) {
				InitializeStoreEnumCallback();
			}
			ApplyDefaults();
		}
		
		internal ChainCertEntry GetCertificate() {
			return certificate;
		}
		
		/// <summary>
		/// Also refreshes certificateFields from value.wb(). A null value clears certificate but
		/// leaves certificateFields as it was.
		/// </summary>
		internal void SetCertificate(ChainCertEntry value) {
			certificate = value;
			if (value != null) {
				certificateFields = value.wb();
			}
		}
		
		internal void SetStoreType(int value) {
			storeType = value;
		}
		
		internal void SetStoreContent(byte[] value) {
			LoadStoreContent(value, 0, value.Length);
		}
		
		internal void LoadStoreContent(byte[] value, int offset, int length) {
			storeContent = StringHelper.r(value, offset, length);
		}
		
		internal void SetStorePassword(string value) {
			storePassword = value;
		}
		
		internal int GetValidityDays() {
			return validityDays;
		}
		
		internal void SetValidityDays(int value) {
			validityDays = value;
		}
		
		internal int GetKeyLength() {
			return keyLength;
		}
		
		internal void SetKeyLength(int value) {
			keyLength = value;
		}
		
		internal int GetKeyType() {
			return keyType;
		}
		
		/// <summary>
		/// Only 1 and 2 are accepted. Anything else throws code 202 and leaves keyType unchanged,
		/// and the CertKeyType setting goes through this same check.
		/// </summary>
		internal void SetKeyType(int value) {
			if (value != 2 && value != 1) {
				throw new CryptoException(202, "KeyType must be either 1 or 2.");
			}
			keyType = value;
		}
		
		internal string GetCsp() {
			return csp;
		}
		
		internal void SetCsp(string value) {
			csp = value;
		}
		
		/// <summary>
		/// Null becomes the empty string before StringHelper.b(8, ...) is applied, so certPassword
		/// is never null.
		/// </summary>
		internal void SetCertPassword(string value) {
			if (value == null) {
				value = "";
			}
			certPassword = StringHelper.b(8, value);
		}
		
		internal void SetSignatureAlgorithm(string value) {
			signatureAlgorithm = value != null? value : "";
		}
		
		internal string GetSignatureAlgorithm() {
			return signatureAlgorithm;
		}
		
		internal void SetPublicKeyAlgorithm(string value) {
			publicKeyAlgorithm = value != null? value : "";
		}
		
		internal string GetPublicKeyAlgorithm() {
			return publicKeyAlgorithm;
		}
		
		internal void SetCaCertFilePaths(string value) {
			caCertFilePaths = value;
		}
		
		internal void SetExportFormat(string value) {
			exportFormat = value;
		}

		internal void SetExportFlag(bool value) {
			exportFlag = value;
		}
		
		/// <summary>
		/// Each recognised key has two modes. With no assignment it returns the current value as
		/// text; otherwise it applies the value and falls through to return the empty string. Keys
		/// matching no branch go to the base class. For example, reading CertValidityTime returns
		/// "365" by default, while CertValidityTime=30 sets validityDays to 30 and returns "".
		/// </summary>
		protected internal override string GetConfigurationValue(IniSetting setting){
			if (setting.KeyMatches("CertValidityTime")) {
				if (setting.HasNoAssignment()) {
					return "" + GetValidityDays();
				}
				SetValidityDays(setting.GetInt());
			}
			else if (setting.KeyMatches("CertValidityOffset")) {
				if (setting.HasNoAssignment()) {
					return "" + validityOffset;
				}
				validityOffset = setting.GetInt();
			}
			else if (setting.KeyMatches("CertKeyLength")) {
				if (setting.HasNoAssignment()) {
					return "" + GetKeyLength();
				}
				SetKeyLength(setting.GetInt());
			}
			else if (setting.KeyMatches("CSP")) {
				if (setting.HasNoAssignment()) {
					return GetCsp();
				}
				SetCsp(setting.GetValue());
			}
			else if (setting.KeyMatches("CertKeyType")) {
				if (setting.HasNoAssignment()) {
					return "" + GetKeyType();
				}
				SetKeyType(setting.GetInt());
			}
			else if (setting.KeyMatches("CertFriendlyName")) {
				if (setting.HasNoAssignment() && certificate != null) {
					return certificate.wS();
				}
			}
			else if (setting.KeyMatches("CertificateOutputFormat")) {
				if (setting.HasNoAssignment()) {
					return certificateOutputFormat;
				}
				certificateOutputFormat = setting.GetStringValue();
			}
			else if (setting.KeyMatches("ExportFormat")) {
				if (setting.HasNoAssignment()) {
					return exportFormat;
				}
				// Assigning an export format also sets exportFlag back to true.
				exportFormat = setting.GetStringValue();
				exportFlag = true;
			}
			else if (setting.KeyMatches("CertComment")) {
				if (setting.HasNoAssignment()) {
					return certComment;
				}
				certComment = setting.GetValue();
			}
			else if (setting.KeyMatches("ImportCertAction")) {
				if (setting.HasNoAssignment()) {
					return "" + importCertAction;
				}
				importCertAction = setting.GetInt();
			}
			else if (setting.KeyMatches("CertSignatureAlgorithm")) {
				if (setting.HasNoAssignment()) {
					return GetSignatureAlgorithm();
				}
				SetSignatureAlgorithm(setting.GetValue());
			}
			else if (setting.KeyMatches("CertPublicKeyAlgorithm")) {
				if (setting.HasNoAssignment()) {
					return GetPublicKeyAlgorithm();
				}
				SetPublicKeyAlgorithm(setting.GetValue());
			}
			else if (setting.KeyMatches("ReplaceKey")) {
				if (setting.HasNoAssignment()) {
					return "" + replaceKey;
				}
				replaceKey = setting.GetBool();
			}
			else if (setting.KeyMatches("KeyFormat")) {
				if (setting.HasNoAssignment()) {
					return "" + CertificateInputParser.LastErrorCode;
				}
				CertificateInputParser.LastErrorCode = setting.GetInt();
			}
			else if (setting.KeyMatches("RequestSubjectAltNames")) {
				if (setting.HasNoAssignment()) {
					return requestSubjectAltNames;
				}
				requestSubjectAltNames = setting.GetStringValue();
			}
			else if (setting.KeyMatches("CertUsageFlags")) {
				if (setting.HasNoAssignment()) {
					byte[] usage = certificate != null ? certificate.o("2.5.29.15") : GetExtensionValue("2.5.29.15");
					return "" + CertificateInputParser.GetKeyUsageBits(usage);
				}
				if (certificate != null) {
					// The value of certificate.b() is saved and handed back to F in the finally
					// block, so the certificate returns to its earlier F state even when q throws.
					// The other certificate edits below use the same pattern.
					bool editable = certificate.b();
					try {
						certificate.F(true);
						certificate.q(setting.GetInt());
					}
					finally {
						certificate.F(editable);
					}
				}
				else {
					byte[] value = null;
					// A value of 0 passes null, which removes a stored key-usage entry. A non-zero
					// value is turned by StringHelper.d into a 2-byte BitString before encoding.
					if (setting.GetInt() != 0) {
						BitString bits = new BitString();
						bits.b = StringHelper.d(setting.GetInt(), 2);
						value = bits.r();
					}
					SetExtensionValue("2.5.29.15", value);
				}
			}
			else if (setting.KeyMatches("CertUsage")) {
				if (setting.HasNoAssignment()) {
					byte[] usage = certificate != null ? certificate.o("2.5.29.15") : GetExtensionValue("2.5.29.15");
					return CertificateInputParser.FormatKeyUsage(CertificateInputParser.GetKeyUsageBits(usage));
				}
				if (certificate != null) {
					bool editable = certificate.b();
					try {
						certificate.F(true);
						certificate.n(setting.GetValue());
					}
					finally {
						certificate.F(editable);
					}
				}
				else {
					byte[] value = null;
					if (setting.GetInt() != 0) {
						BitString bits = new BitString();
						bits.b = StringHelper.d(setting.GetInt(), 2);
						value = bits.r();
					}
					SetExtensionValue("2.5.29.15", value);
				}
			}
			else if (setting.KeyMatches("SubjectAltNames") || setting.KeyMatches("CertSubjectAltNames")) {
				if (setting.HasNoAssignment()) {
					byte[] altNames = certificate != null ? certificate.o("2.5.29.17") : GetExtensionValue("2.5.29.17");
					return altNames == null ? "" : CertificateInputParser.FormatSubjectAltNames(altNames);
				}
				if (certificate != null) {
					bool editable = certificate.b();
					try {
						certificate.F(true);
						certificate.M(setting.GetValue());
					}
					finally {
						certificate.F(editable);
					}
				}
				else {
					byte[] value = StringHelper.nn(setting.GetValue())? null : CertificateInputParser.ParseSubjectAltNames(setting.GetValue()).r();
					SetExtensionValue("2.5.29.17", value);
				}
			}
			else if (setting.KeyMatches("CertExtendedKeyUsage")) {
				if (setting.HasNoAssignment()) {
					byte[] usage = certificate != null ? certificate.o("2.5.29.37") : GetExtensionValue("2.5.29.37");
					return CertificateInputParser.DecodeStringList(usage);
				}
				if (certificate != null) {
					bool editable = certificate.b();
					try {
						certificate.F(true);
						certificate.b(setting.GetValue());
					}
					finally {
						certificate.F(editable);
					}
				}
				else {
					byte[] value = StringHelper.nn(setting.GetValue())? null : CertificateInputParser.EncodeStringList(setting.GetValue());
					SetExtensionValue("2.5.29.37", value);
				}
			}
			else if (setting.KeyMatches("CertIsGenerated") && setting.HasNoAssignment()) {
				return "" + (certificate != null && certificate.HS());
			}
			else if (setting.KeyMatches("ExportedCert")) {
				return StringHelper.tU(StringHelper.tv(exportedCert)? StringHelper.l(8, exportedCert) : exportedCert);
			}
			else if (setting.KeyMatches("SavedCert") && setting.HasNoAssignment()) {
				return StringHelper.tU(StringHelper.tv(exportedCert)? StringHelper.l(8, exportedCert) : exportedCert);
			}
			else if (setting.KeyMatches("JWKAlgorithm")) {
				if (setting.HasNoAssignment()) {
					return certificate == null? "" : (string) ArrayCopier.h(certificate.l(), "JWK_2_alg");
				}
				if (certificate == null) {
					throw new CryptoException(202, "Cert must be set before attempting to set this configuration" +
					" setting.");
				}
				ArrayCopier.q(certificate.l(), "JWK_2_alg", setting.GetStringValue());
			}
			else if (setting.KeyMatches("JWKKeyId")) {
				if (setting.HasNoAssignment()) {
					return certificate == null? "" : (string) ArrayCopier.h(certificate.l(), "JWK_2_kid");
				}
				if (certificate == null) {
					throw new CryptoException(202, "Cert must be set before attempting to set this configuration" +
					" setting.");
				}
				ArrayCopier.q(certificate.l(), "JWK_2_kid", setting.GetStringValue());
			}
			else if (setting.KeyMatches("JWKKeyOps")) {
				if (setting.HasNoAssignment()) {
					return certificate == null? "" : (string) ArrayCopier.h(certificate.l(), "JWK_1_key_ops");
				}
				if (certificate == null) {
					throw new CryptoException(202, "Cert must be set before attempting to set this configuration" +
					" setting.");
				}
				ArrayCopier.q(certificate.l(), "JWK_1_key_ops", setting.GetStringValue());
			}
			else if (setting.KeyMatches("JWKUse")) {
				if (setting.HasNoAssignment()) {
					return certificate == null? "" : (string) ArrayCopier.h(certificate.l(), "JWK_2_use");
				}
				if (certificate == null) {
					throw new CryptoException(202, "Cert must be set before attempting to set this configuration" +
					" setting.");
				}
				ArrayCopier.q(certificate.l(), "JWK_2_use", setting.GetStringValue());
			}
			else if (setting.KeyMatches("CACertFilePaths")) {
				if (setting.HasNoAssignment()) {
					return caCertFilePaths;
				}
				caCertFilePaths = setting.GetStringValue();
			}
			else if (setting.KeyMatches("ImportCertFormat") && setting.HasNoAssignment()) {
				return "";
			}
			else if (setting.KeyMatches("CSRKey")) {
				if (setting.HasNoAssignment()) {
					KeyMaterialStore existingKey = keyStore.FindKey("CSRKey");
					return existingKey == null? "" : CertificateInputParser.ExportPrivateKeyPem(existingKey);
				}
				KeyMaterialStore newKey = new KeyMaterialStore();
				try {
					CertificateInputParser.ImportPemPrivateKey(newKey, setting.GetStringValue());
				}
				catch (System.Exception ex) {
					throw new CryptoException(202, "Invalid key: " + CryptoException.W(ex));
				}
				if (!newKey.HasKeyData()) {
					throw new CryptoException(202, "Invalid key. Private key is required.");
				}
				keyStore.RemoveByName("CSRKey");
				newKey.SetKeyName("CSRKey");
				keyStore.AddKey(newKey);
			}
			else if (setting.KeyMatches("CreatedKey") && setting.HasNoAssignment()) {
				if (!keyStore.HasEcKey()) {
					return "";
				}
				return CertificateInputParser.ExportEncryptedPkcs8(keyStore.GetKeyInfo(), "") + "\r\n" + CertificateInputParser.ExportUnencryptedPkcs8(keyStore.GetKeyInfo());
			}
			else if (setting.KeyMatches("LogLevel")) {
				if (setting.HasNoAssignment()) {
					return "" + logLevel;
				}
				logLevel = setting.GetInt();
			}
			else if (setting.KeyMatches("EncodeExportedCert")) {
				if (setting.HasNoAssignment()) {
					return "" + encodeExportedCert;
				}
				encodeExportedCert = setting.GetBool();
			}
			else if (setting.KeyMatches("ImportCertStoreType")) {
				if (setting.HasNoAssignment()) {
					return "" + importCertStoreType;
				}
				importCertStoreType = setting.GetInt();
			}
			else if (setting.KeyMatches("CertCustomExtensionCount")) {
				if (setting.HasNoAssignment()) {
					return "" + customExtensions.F();
				}
				customExtensions.Clear();
				for (int index = 0; index < setting.GetInt(); index++) {
					customExtensions.Add(new CertificateExtension());
				}
			}
			else if (setting.KeyMatches("CertCustomExtensionCritical")) {
				// Only the upper bound is checked against the count before the index is used.
				if (setting.GetIndex() >= customExtensions.F()) {
					throw new CryptoException(202, "Index out of Extensions boundary");
				}
				CertificateExtension extension = (CertificateExtension) customExtensions.K(setting.GetIndex());
				if (setting.HasNoAssignment()) {
					return "" + extension.I();
				}
				extension.T(setting.GetBool());
			}
			else if (setting.KeyMatches("CertCustomExtensionOID")) {
				if (setting.GetIndex() >= customExtensions.F()) {
					throw new CryptoException(202, "Index out of Extensions boundary");
				}
				CertificateExtension extension = (CertificateExtension) customExtensions.K(setting.GetIndex());
				if (setting.HasNoAssignment()) {
					return extension.a();
				}
				extension.y(setting.GetStringValue());
			}
			else if (setting.KeyMatches("CertCustomExtensionValue")) {
				if (setting.GetIndex() >= customExtensions.F()) {
					throw new CryptoException(202, "Index out of Extensions boundary");
				}
				CertificateExtension extension = (CertificateExtension) customExtensions.K(setting.GetIndex());
				if (setting.HasNoAssignment()) {
					// The value is read and written as text, converted through StringHelper.tJ and
					// StringHelper.tW.
					return StringHelper.tJ(extension.y());
				}
				extension.b(StringHelper.tW(setting.GetStringValue()));
			}
			else {
				return base.GetConfigurationValue(setting);
			}
			return "";
		}
		
		internal void Reset() {
			ApplyDefaults();
		}
		
		/// <summary>
		/// Shared by the constructor and Reset. It restores key type, exponent, certificate, store
		/// and password state, but not validity, key length, algorithms, extensions or output
		/// format. The certificate password is seeded from the current tick count.
		/// </summary>
		private void ApplyDefaults()  {
			publicExponent = 65537;
			keyType = 1;
			SetCertificate(null);
			storeType = 0;
			storeContent = StringHelper.ta("MY");
			storePassword = "";
			auxiliaryText = "";
			SetCertPassword("" + System.DateTime.Now.Ticks);
		}
		
		/// <summary>
		/// Throws 702 when the base check h() is true. On the native path, each store name reaches
		/// output through OnStoreEnumerated; on failure M() is called before the last error is
		/// formatted into code 279. Otherwise the store names are the subkeys of the current user's
		/// SystemCertificates registry key.
		/// </summary>
		internal string ListCurrentUserStores() {
			if (CryptoSettingsBase.h()) {
				throw new CryptoException(702, "Functionality not available on MONO Unix platform.");
			}
			output = new System.IO.StringWriter();
			if (CanUseNativeApi()) {
				if (!nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(65536, System.IntPtr.Zero, 
			System.IntPtr.Zero, storeEnumCallback)) {
					M();
					string message = string.Format("Error enumerating certificate stores: {0}", nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
					throw new CryptoException(279, message);
				}
			}
			else {
				ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
			}
			return output.ToString();
		}
		
		/// <summary>
		/// Same flow as ListCurrentUserStores, but with a different native flag value and the local
		/// machine registry hive.
		/// </summary>
		internal string ListLocalMachineStores() {
			if (CryptoSettingsBase.h()) {
				throw new CryptoException(702, "Functionality not available on MONO Unix platform.");
			}
			output = new System.IO.StringWriter();
			if (CanUseNativeApi()) {
				if (!nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(131072, System.IntPtr.Zero, System.IntPtr.Zero, storeEnumCallback)) {
					M();
					string message = string.Format("Error enumerating certificate stores: {0}", nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
					throw new CryptoException(279, message);
				}
			}
			else {
				ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
			}
			return output.ToString();
		}
		
		/// <summary>
		/// When the SystemCertificates key is absent nothing is written, so the caller returns an
		/// empty string.
		/// </summary>
		private void ListRegistryStores(Microsoft.Win32.RegistryKey root) {
			Microsoft.Win32.RegistryKey storesKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");
			if (storesKey == null) {
				return ;
			}
			string[] storeNames = storesKey.GetSubKeyNames();
			for (int index = 0; index < storeNames.Length; index++) {
				WriteOutputLine(StringHelper.tn(storeNames[index]));
			}
		}
		
		/// <summary>
		/// Store type 20 is read through a Pkcs11Provider, using storeContent as text plus
		/// storePassword, and Reset runs on the provider even when reading fails. Every other type
		/// goes through OpenStore: the store receives this manager through QL, and QO is called in
		/// a finally block.
		/// </summary>
		internal string ListStoreCertificates() {
			output = new System.IO.StringWriter();
			if (storeType == 20) {
				Pkcs11Provider provider = new Pkcs11Provider(null, new Object());
				try {
					provider.ImportFromSlots(StringHelper.ty(storeContent), storePassword);
					HeaderList objects = provider.GetObjects();
					for (int index = 0; index < objects.F(); index++) {
						ChainCertEntry entry = (ChainCertEntry) objects.K(index);
						WriteCertLineFlag(entry.M(), entry.Oe(), entry.Oy(), entry.OG(), entry.Or());
					}
				}
				finally {
					provider.Reset();
				}
			}
			else {
				IRecordStore store = OpenStore();
				try {
					store.QL(this);
				}
				finally {
					store.QO();
				}
			}
			return output.ToString();
		}
		
		/// <summary>
		/// The order of checks matters. Types 11 and 12 always get a MemoryCertStore, and every
		/// other type gets SystemCertStore when the native path is allowed. Without the native
		/// path, 0 and 1 map to RootCertStore, 6 and above to FileCertStore, 2 and 3 to
		/// PkcsCertStore, and the rest (4, 5 or negative) throw 271. For example, type 7 gives
		/// SystemCertStore natively and FileCertStore otherwise.
		/// </summary>
		private IRecordStore OpenStore() {
			// The password itself is never logged; a non-empty one appears only as asterisks.
			LogInfo("Opening certificate store: \nStore Type: " + CertificateInputParser.FormatLabel(storeType) + "\nPassword: " + (string.IsNullOrEmpty(storePassword) ? "" : "********"));
			LogStoreContent(storeContent, "Store content");
			IRecordStore store = null;
			if (storeType == 11 || storeType == 12) {
				store = new MemoryCertStore();
			}
			else if (CanUseNativeApi()) {
				store = new SystemCertStore();
			}
			else if (storeType == 0 || storeType == 1) {
				store = new RootCertStore();
			}
			else if (storeType >= 6) {
				store = new FileCertStore();
			}
			else if (storeType == 3 || storeType == 2) {
				store = new PkcsCertStore();
			}
			else {
				throw new CryptoException(271, "Store type not supported.");
			}
			store.wm(storeType, storeContent, storePassword);
			LogInfo("Successfully opened certificate store.");
			return store;
		}
		
		/// <summary>
		/// Leaves both outputs unchanged when certificate.Hb() returns a zero handle. Native
		/// failures are rethrown as code 274, and the outer finally frees the chain context whether
		/// or not reading the status succeeded.
		/// </summary>
		internal void GetChainTrustStatus(ref int errorStatus, ref int infoStatus) {
			nint chainContext = System.IntPtr.Zero;
			nint certContext = certificate.Hb();
			if (certContext == System.IntPtr.Zero) {
				return ;
			}
			try {
				try {
					chainContext = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(certContext);
					nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS status = nsoftware.Sys.Internal.Public.CertMgrLib.GetTrustStatus
				(chainContext);
					errorStatus = status.dwErrorStatus;
					infoStatus = status.dwInfoStatus;
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex) {
					throw new CryptoException(ex, 274, ex.Message);
				}
			}
			finally {
				if (chainContext != System.IntPtr.Zero) {
					nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(chainContext);
				}
			}
		}
		
		internal int EvaluateClientTrust(byte[][] chain) {
			return nsoftware.Sys.Internal.Public.CFLib.ClientTrustEvaluate(chain);
		}
		
		internal bool IsCoreFoundationAvailable() {
			return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
		}
		
		/// <summary>
		/// Every branch works on the chain from certificate.G(), and each chain entry is written
		/// with the same final errorStatus and infoStatus. Outside the native path, infoStatus
		/// stays 0.
		/// </summary>
		internal string ValidateCertificateChain() {
			if (certificate == null) {
				string message = "A certificate must be specified prior to this operation.";
				throw new CryptoException(272, message);
			}

			output = new System.IO.StringWriter();
			int errorStatus = 0;
			int infoStatus = 0;
			ChainCertEntry[] chain = certificate.G();
			if (CanUseNativeApi()) {
				GetChainTrustStatus(ref errorStatus, ref infoStatus);
			}
			else {
				// Off the native path the status starts at 32, and it is cleared only when a trust
				// source accepts the chain.
				errorStatus = 32;
				if (CryptoSettingsBase.cvp && (IsCoreFoundationAvailable() || System.Environment.OSVersion.Platform == System.PlatformID.Unix)) {
					if (IsCoreFoundationAvailable()) {
						byte[][] encodedChain = new byte[chain.Length][];
						for (int index = 0; index < chain.Length; index++) {
							encodedChain[index] = chain[index].wy();
						}
						int result = EvaluateClientTrust(encodedChain);
						// Results 1 and 4 both count as success and become 0; any other result is
						// reported unchanged, so 5 stays 5.
						errorStatus = (result == 1) || (result == 4) ? 0 : result;
					}
					else if (System.Environment.OSVersion.Platform == System.PlatformID.Unix) {
						// Each existing file in the semicolon-separated list is tried in order,
						// and the search ends at the first file that clears errorStatus.
						if (caCertFilePaths != null) {
							string[] paths = caCertFilePaths.Split(new char[] {';'});
							for (int pathIndex = 0; pathIndex < paths.Length; pathIndex++) {
								string path = paths[pathIndex];
								FileEntry2 file = new FileEntry2(path);
								if (!file.Exists()) {
									continue;
								}
								FileCertStore store = null;
								// The cache is static, so access to it is locked. An entry is
								// reused only while the file's last-write value equals the cached
								// one; otherwise the file is loaded again and the entry replaced.
								lock(storeCache) {
									if (storeCache.ContainsKey(path)) {
										StoreCacheEntry cached = (StoreCacheEntry) storeCache[path];
										if (cached.LastWriteTicks == file.GetLastWriteUnixMillis()) {
											store = cached.Store;
										}
									}
									if (store == null) {
										store = new FileCertStore();
										store.wm(6, StringHelper.tG(path), null);
										StoreCacheEntry entry = new StoreCacheEntry();
										entry.Store = store;
										entry.LastWriteTicks = file.GetLastWriteUnixMillis();
										if (storeCache.ContainsKey(path)) {
											storeCache[path] = entry;
										}
										else {
											storeCache.Add(path, entry);
										}
									}
								}
								for (int index = chain.Length - 1; index >= 0; index--) {
									ChainCertEntry chainEntry = chain[index];
									ContentDescriptor bySubject = null;
									try {
										bySubject = store.Oc(chainEntry.Oe(), CryptoSettingsBase.L);
									}
									catch {
									}
									if (bySubject != null && !System.String.IsNullOrEmpty(bySubject.GetOrigin()) && ByteBuffer5.I(chainEntry.wy(), bySubject.GetContent())) {
										errorStatus = 0;
										break;
									}
									ContentDescriptor byIssuer = null;
									try {
										byIssuer = store.Oc(chainEntry.Oy(), CryptoSettingsBase.L);
									}
									catch {
									}
									if (byIssuer != null && !System.String.IsNullOrEmpty(byIssuer.GetOrigin()) && CertificateInputParser.wr(chainEntry.wy(), byIssuer.GetContent())) {
										errorStatus = 0;
										break;
									}
								}
								if (errorStatus == 0) {
									break;
								}
							}
						}
					}
				}
				else {
					// On other platforms, the last chain entry is checked against the Root store
					// and then against the CA store.
					ChainCertEntry root = chain[chain.Length - 1];
					RootCertStore rootStore = new RootCertStore();
					string[] storeNames = new string[]{"Root", "CA"};
					// Any entry whose wz() is non-zero sets bit 1, and the store lookup below
					// never clears that bit. For example, a chain with one such entry whose root
					// is found in CA ends with status 1.
					for (int index = 0; index < chain.Length; index++) {
						if (chain[index].wz() != 0) {
							errorStatus |= 1;
						}
					}
					
					for (int index = 0; index < storeNames.Length; index++) {
						// The same RootCertStore object is reopened for each store name, and QO is
						// called after every attempt, whether it succeeds or throws.
						rootStore.wm(0, StringHelper.tG(storeNames[index]), string.Empty);
						bool trusted = false;
						try {
							ContentDescriptor bySubject = rootStore.Oc(root.Oe(), CryptoSettingsBase.L);
							trusted = bySubject != null && !System.String.IsNullOrEmpty(bySubject.GetOrigin()) && ByteBuffer5.I(root.wy(), bySubject.GetContent());
							if (!trusted) {
								ContentDescriptor byIssuer = rootStore.Oc(root.Oy(), CryptoSettingsBase.L);
								trusted = byIssuer != null && !System.String.IsNullOrEmpty(byIssuer.GetOrigin()) && CertificateInputParser.wr(root.wy(), byIssuer.GetContent());
							}
						}
						catch {
						}
						finally {
							rootStore.QO();
						}
						if (trusted) {
							errorStatus &= ~32;
							break;
						}
					}
				}
			}
			foreach (ChainCertEntry entry in chain) {
				WriteCertLine(entry.we(), entry.Oe(), entry.Oy(), entry.OG(), errorStatus, infoStatus);
			}
			return output.ToString();
		}

		/// <summary>
		/// Native callback that writes each store name. It returns true only while base.j is null,
		/// and that value is what the enumeration call receives back.
		/// </summary>
		private bool OnStoreEnumerated(nint storeName, uint flags, nint storeInfo, nint reserved, nint argument) {
			WriteOutputLine(System.Runtime.InteropServices.Marshal.PtrToStringUni(storeName));
			return base.j == null;
		}
		
		/// <summary>
		/// Both status values are printed in hexadecimal, so an errorStatus of 32 appears as 20.
		/// </summary>
		internal void WriteCertLine(byte[] encoded, string subject, string issuer, string serialNumber, int errorStatus, int infoStatus) {
			if (eventSink != null) {
				eventSink.f(encoded, subject, issuer, serialNumber, errorStatus, infoStatus);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, errorStatus, infoStatus);
		}
		
		internal void WriteCertLineFlag(byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey) {
			if (eventSink != null) {
				eventSink.f(encoded, subject, issuer, serialNumber, hasPrivateKey);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
		}
		
		internal void WriteLogLine(string first, int second, string third, int fourth) {
			if (eventSink != null) {
				eventSink.f(first, second, third, fourth);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", first, second, third, fourth);
		}
		
		/// <summary>
		/// Forwards only to the sink; unlike the Write methods, it writes nothing to output.
		/// </summary>
		public override void OnStatusMessage(int code, string message) {
			if (eventSink != null) {
				eventSink.f(code, message);
			}
		}
		
		/// <summary>
		/// A listing method must have created output first. The sink is called before the buffer is
		/// written.
		/// </summary>
		internal void WriteOutputLine(string line) {
			if (eventSink != null) {
				eventSink.f(line);
			}
			output.WriteLine(line);
		}
		
		internal void LogMessage(int level, string message, string source) {
			if (eventSink != null) {
				eventSink.f(level, message, source);
			}
		}
		
		/// <summary>
		/// Does nothing below log level 3. If the content names an existing file, that file's bytes
		/// are logged instead, and content accepted by StringHelper.tv is passed through l(1, ...)
		/// first.
		/// </summary>
		public void LogStoreContent(byte[] content, string title) {
			if (logLevel < 3) {
				return ;
			}
			if (System.IO.File.Exists(StringHelper.ty(content))) {
				content = CertificateInputParser.ReadFileBytes(StringHelper.ty(content));
			}
			if (StringHelper.tv(content)) {
				content = StringHelper.l(1, content);
			}
			LogMessageLevel(3, title + ": \n" + StringHelper.tU(content), "Certificate Store");
		}
		
		public void LogInfo(string message) {
			LogMessageLevel(1, message, "Info");
		}
		
		/// <summary>
		/// Messages above the current logLevel are dropped, and one trailing CRLF is removed before
		/// the sink sees the message.
		/// </summary>
		public void LogMessageLevel(int level, string message, string source) {
			if (level > logLevel) {
				return ;
			}
			if (message.EndsWith("\r\n")) {
				message = message.Substring(0, message.Length - 2);
			}
			LogMessage(level, message, source);
		}
		
		/// <summary>
		/// Entries are matched by OID. A match with a null or empty value is removed, and a match
		/// with data is given that data. When nothing matches, a new non-critical entry is appended
		/// with the given value.
		/// </summary>
		private void SetExtensionValue(string oid, byte[] value) {
			for (int index = 0; index < customExtensions.F(); index++) {
				CertificateExtension extension = (CertificateExtension) customExtensions.x(index);
				if (oid.Equals(extension.a())) {
					if (value != null && value.Length != 0) {
						((CertificateExtension) customExtensions.K(index)).b(value);
					}
					else {
						customExtensions.l(index);
					}
					return;
				}
			}
			customExtensions.Add(new CertificateExtension(oid, value, false));
		}
		
		/// <summary>
		/// Returns the value of the first entry with the given OID, or null when none matches.
		/// </summary>
		private byte[] GetExtensionValue(string oid) {
			for (int index = 0; index < customExtensions.F(); index++) {
				CertificateExtension extension = (CertificateExtension) customExtensions.K(index);
				if (oid.Equals(extension.a())) {
					return extension.y();
				}
			}
			return null;
		}

		/// <summary>
		/// Keyed by CA file path and shared by every instance; ValidateCertificateChain locks it
		/// around each lookup and update.
		/// </summary>
		private static System.Collections.Hashtable storeCache = new System.Collections.Hashtable();

		/// <summary>
		/// Pairs a loaded FileCertStore with the GetLastWriteUnixMillis value taken when the file
		/// was loaded, which decides whether the store can be reused.
		/// </summary>
		private sealed class StoreCacheEntry{
			public FileCertStore Store;
			public long LastWriteTicks;
		}
	}
	
}
