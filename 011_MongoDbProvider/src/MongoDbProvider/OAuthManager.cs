/*
 * Decides whether a connection authenticates through OAuth and loads the persisted OAuth settings
 * from the connection's token store. It judges how fresh the stored access token is and obtains or
 * refreshes one through the GetOAuthAccessToken.mirorel or RefreshOAuthAccessToken.mirorel
 * queries. It then writes the settings back, encrypted or as plain text. oauthSettings pairs each
 * "_persist_" key with its live property name, and values move between the two forms through
 * connection properties. Token work runs under the static syncRoot monitor and, when a store
 * exists, under the store's "oauth" lock as well. Authenticate is the main entry point.
 */
using System;

namespace MongoDbProvider {
    
    
    internal partial class OAuthManager {
        
        /// <summary>
        /// Cast from the IDataConnection given to the constructor. Every setting read or write in
        /// this class goes through its connection properties.
        /// </summary>
        protected internal MongoDbConnection2 Connection;
        
        /// <summary>
        /// Created on first use by GetQueryExecutor and reused for every later OAuth request.
        /// </summary>
        private QueryExecutor queryExecutor;
        
        /// <summary>
        /// Set to 1 in the constructor. With 2, AuthenticateWithMode needs only a client id, not a
        /// client secret.
        /// </summary>
        private int oauthVersion;
        
        /// <summary>
        /// Maps each persisted key to its live property name, for example "_persist_oauthexpiresin"
        /// to "oauthexpiresin". RegisterPersistedKeys fills it.
        /// </summary>
        protected internal TypedHashtable<string, string> oauthSettings;
        
        /// <summary>
        /// Adds the two fixed token-timing pairs first. It then adds one "_persist_" pair for each
        /// "ado" provider property whose n(13) value equals "true", keyed by the StringUtil.cj form
        /// of its n(0) value.
        /// </summary>
        private static void RegisterPersistedKeys(TypedHashtable<string, string> settings) {
            settings.Replace("_persist_oauthexpiresin", "oauthexpiresin");
            settings.Replace("_persist_oauthtokentimestamp", "oauthtokentimestamp");
            ProviderHandle properties = ProviderDefaults.GetProviderHandle("ado");
            for (
            ; properties.a(); 
            ) {
                string name = StringUtil.cj(properties.n(0));
                string persist = properties.n(13);
                if ((StringUtil.eq(persist, "true") == true)) {
                    settings.Replace(("_persist_" 
                                    + (name + "")), name);
                }
            }
        }
        
        /// <summary>
        /// Set to true here. While it stays true, read and write failures in LoadSettings and
        /// SaveSettings surface as CredentialsException instead of being swallowed.
        /// </summary>
        private bool throwOnStoreError = true;
        
        /// <summary>
        /// Reentrancy guard for ShouldUseOAuth: while it is set, nested calls return false.
        /// </summary>
        protected internal bool isRefreshing = false;
        
        /// <summary>
        /// Taken from the EncryptOAuthSettings connection property, defaulting to true. It decides
        /// whether SaveSettings encrypts when there is no explicit key, and which scheme
        /// IsEncryptionChanged expects.
        /// </summary>
        protected internal bool encryptOAuthSettings = true;
        
        public OAuthManager(EvdeFen.Sql.IDataConnection connection) {
            this.Connection = ((MongoDbConnection2)(connection));
            this.oauthVersion = 1;
            this.oauthSettings = new TypedHashtable<string, string>();
            OAuthManager.RegisterPersistedKeys(this.oauthSettings);
            this.encryptOAuthSettings = this.Connection.GetBoolProperty("EncryptOAuthSettings", true);
        }
        
        /// <summary>
        /// Authenticate repeats the ShouldUseOAuth check itself, so this guard only skips the call.
        /// </summary>
        public void RefreshIfNeeded() {
            if ((this.ShouldUseOAuth() == true)) {
                this.Authenticate();
            }
        }
        
        /// <summary>
        /// Runs under syncRoot and then under the store's "oauth" lock, the same order
        /// AuthenticateWithMode uses. Without a token store it returns before copying anything, and
        /// the finally block still exits the monitor. The lock timeout is the connection timeout
        /// times 1000, so 30 becomes 30000. The store lock is released even if serializing or
        /// saving throws.
        /// </summary>
        public void PersistSettingsLocked() {
            object lockObject = null;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject = OAuthManager.syncRoot, ref lockTaken);
                IKeyValueStore store = this.Connection.GetTokenStore();
                if ((store == null)) {
                    return;
                }
                int timeout = (this.Connection.GetTimeout() * 1000);
                try {
                    store.AcquireLock2("oauth", timeout);
                    IHolder keys = this.oauthSettings.GetKeyCollection();
                    
                    for (
                    ; keys.lj(); 
                    ) {
                        // Copies each non-empty live value onto its persisted key before saving,
                        // so the serialized file carries the current settings.
                        string key = ((string)(keys.lQ()));
                        string value = this.GetSetting(this.oauthSettings.Get(key));
                        if ((StringUtil.IsEmpty(value) == false)) {
                            this.Connection.SetConnectionPropertyValue(key, value);
                        }
                    }
                    this.SaveSettings(store);
                }
                finally {
                    store.ReleaseLock2("oauth");
                }
            }
            finally {
                if ((lockTaken == true)) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        
        /// <summary>
        /// The result needs UseOAuth set to "*" or "Always" and an initiate mode other than 0. The
        /// finally block clears isRefreshing, so an exception during the script lookup does not
        /// leave later calls returning false.
        /// </summary>
        protected internal bool ShouldUseOAuth() {
            if ((this.isRefreshing == true)) {
                return false;
            }
            try {
                this.isRefreshing = true;
                string useOAuth = this.Connection.GetStringOption(EvdeFen.Sql.DbOptions.UseOAuth);
                // OAuth applies only when UseOAuth is "*" or "Always". With "*", it also needs the
                // GetOAuthAccessToken.mirorel script to resolve, and "Always" skips that lookup.
                if ((("*".Equals(useOAuth) == false) 
                            && ("Always".Equals(useOAuth) == false))) {
                    return false;
                }
                int initiateMode = this.GetInitiateMode();
                bool result = false;
                if ((initiateMode == 0)) {
                    result = false;
                }
                else {
                    result = true;
                }
                if (((result == true) 
                            && ("Always".Equals(useOAuth) == false))) {
                    ObjectLocation location = this.GetQueryExecutor().ResolveObject("GetOAuthAccessToken.mirorel");
                    if ((location == null)) {
                        result = false;
                    }
                }
                return result;
            }
            finally {
                this.isRefreshing = false;
            }
        }
        
        /// <summary>
        /// Reads the "oauth" text, decrypts and parses it, and writes each name and value straight
        /// onto the connection. DecryptSettings records the detected scheme in scheme[0]. When
        /// throwOnStoreError is false, a read failure leaves text null and nothing is loaded.
        /// </summary>
        private void LoadSettings(string[] scheme, IKeyValueStore store) {
            if ((store == null)) {
                return;
            }
            string text = null;
            try {
                text = store.ReadToken2("oauth");
            }
            catch (System.Exception ex) {
                if ((this.throwOnStoreError == true)) {
                    throw ExceptionFactory.J("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]", ex, new object[] {
                            StringUtil.Pd(ex)});
                }
            }
            if ((StringUtil.IsEmpty(text) == false)) {
                string key = this.GetSetting("OAuthEncryptKey");
                TypedHashtable<string, string> settings = OAuthManager.DecryptSettings(text, key, scheme);
                IHolder names = settings.GetKeyCollection();
                
                for (
                ; names.lj(); 
                ) {
                    string name = ((string)(names.lQ()));
                    this.Connection.SetConnectionPropertyValue(name, settings.Get(name));
                }
            }
        }
        
        /// <summary>
        /// Encrypts when encryptOAuthSettings is true or an OAuthEncryptKey is set. With no key,
        /// CreateCipher falls back to the PASSWORD cipher. The stored form is "encrypted:", then
        /// cipher.sA(), then ":", then the sW output. This is the shape DecryptSettings compares
        /// against encryptionPrefixes. sl() runs in finally, so it runs even when sW throws.
        /// </summary>
        private void SaveSettings(IKeyValueStore store) {
            if ((store == null)) {
                return;
            }
            string key = this.GetSetting("OAuthEncryptKey");
            Cipher cipher = null;
            if (((this.encryptOAuthSettings == true) 
                        || (StringUtil.IsEmpty(key) == false))) {
                cipher = OAuthManager.CreateCipher("AES256PKNEW", key);
            }
            string text = this.SerializeSettings();
            if ((cipher != null)) {
                try {
                    text = (string.Concat(new object[] {
                                    "encrypted:",
                                    cipher.sA(),
                                    ":",
                                    cipher.sW(text)}));
                }
                finally {
                    cipher.sl();
                }
            }
            try {
                // Empty text means no setting had a value. Skipping the write leaves whatever the
                // store already holds.
                if ((text.Length > 0)) {
                    store.WriteToken2("oauth", text);
                }
            }
            catch (System.Exception ex) {
                if ((this.throwOnStoreError == true)) {
                    throw ExceptionFactory.J("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", ex, new object[] {
                            StringUtil.Pd(ex)});
                }
            }
        }
        
        /// <summary>
        /// Scans encryptionPrefixes two entries at a time, as (prefix, scheme name). The first
        /// prefix that the text starts with sets scheme[0] and chooses the cipher; PASSWORD ignores
        /// the key. Because each prefix ends in a colon, "encrypted:AES256:" cannot match text that
        /// starts with "encrypted:AES256PK:". Decrypted text is then parsed as lines of name=value.
        /// </summary>
        public static TypedHashtable<string, string> DecryptSettings(string text, string key, string[] scheme) {
            Cipher cipher = null;
            for (int i = 0; (i < OAuthManager.encryptionPrefixes.Length); i = (i + 2)) {
                if (text.StartsWith(OAuthManager.encryptionPrefixes[i])) {
                    scheme[0] = OAuthManager.encryptionPrefixes[(i + 1)];
                    if ((scheme[0].Equals("PASSWORD") == true)) {
                        cipher = OAuthManager.CreateCipher(OAuthManager.encryptionPrefixes[(i + 1)], null);
                    }
                    else {
                        cipher = OAuthManager.CreateCipher(OAuthManager.encryptionPrefixes[(i + 1)], key);
                    }
                    break;
                }
            }
            if ((cipher != null)) {
                // CreateCipher returns a PASSWORD cipher only when the key is empty. So a
                // non-PASSWORD scheme paired with a PASSWORD cipher means no key was given, and
                // the text cannot be decrypted.
                if (((scheme[0].Equals("PASSWORD") == false) 
                            && cipher.sA().Equals("PASSWORD"))) {
                    throw ExceptionFactory.n("CredentialsException", "Can\'t decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                }
                try {
                    // Drops "encrypted:", then drops the part before the next colon when
                    // StringHelper.c holds for it and cipher.sA(). Only the remainder is
                    // decrypted.
                    string body = StringHelper.u(text, "encrypted:".Length);
                    int separator = body.IndexOf(":");
                    if ((separator > -1)) {
                        string prefix = StringHelper.p(body, 0, separator);
                        if ((StringHelper.c(prefix, cipher.sA()) == true)) {
                            body = StringHelper.u(body, (separator + 1));
                        }
                    }
                    text = cipher.sh(body);
                    // Output that IsUnencryptedSettings rejects is treated as the result of a
                    // wrong key.
                    if ((OAuthManager.IsUnencryptedSettings(text) == false)) {
                        throw ExceptionFactory.n("CredentialsException", "Can\'t decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                    }
                }
                finally {
                    cipher.sl();
                }
            }
            else {
                // With no matching prefix, text for which StringUtil.f holds against "encrypted:"
                // is refused; any other text is parsed as plain settings.
                if ((StringUtil.f(text, "encrypted:", true) == true)) {
                    throw ExceptionFactory.n("CredentialsException", "Can\'t decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                }
            }
            TypedHashtable<string, string> settings = new TypedHashtable<string, string>();
            int start = 0;
            int end = 0;
            // Each pass takes the nearer of the next CR and LF after start as the line end. The
            // trimmed line is split at its first '=', and lines without '=' are skipped. The loop
            // stops when no further line break exists, so text after the last break is not read.
            // SerializeSettings ends every line with a newline for this reason.
            for (
            ; true; 
            ) {
                int carriageReturn = text.IndexOf('\r', start);
                int lineFeed = text.IndexOf('\n', start);
                if ((carriageReturn == -1)) {
                    end = lineFeed;
                }
                else {
                    if ((lineFeed == -1)) {
                        end = carriageReturn;
                    }
                    else {
                        end = Math.Min(carriageReturn, lineFeed);
                    }
                }
                if ((end == -1)) {
                    break;
                }
                string line = StringHelper.p(text, start, end).Trim();
                int equalsIndex = line.IndexOf("=");
                if ((equalsIndex != -1)) {
                    string name = StringHelper.p(line, 0, equalsIndex);
                    string value = StringHelper.u(line, (equalsIndex + 1));
                    settings.Replace(name, value);
                }
                start = (end + 1);
            }
            TypedHashtable<string, string> result = settings;
            return result;
        }
        
        /// <summary>
        /// Accepts empty text, text made only of characters below 128, or text containing
        /// "_persist_" anywhere. For example "a=b" passes, while text with a character of 200 and
        /// no marker fails.
        /// </summary>
        public static bool IsUnencryptedSettings(string text) {
            if ((StringUtil.IsEmpty(text) == true)) {
                return true;
            }
            bool hasHighChars = false;
            for (int i = 0; (i < text.Length); i++) {
                if ((text[i] >= 128)) {
                    hasHighChars = true;
                    break;
                }
            }
            if ((hasHighChars == false)) {
                return true;
            }
            if ((text.IndexOf("_persist_") > -1)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Writes one line of key=value for each persisted key whose connection property is
        /// non-empty. The "_persist_" keys are used as the names, in the order of the key
        /// collection.
        /// </summary>
        private string SerializeSettings() {
            TextBuffer buffer = new TextBuffer();
            string newLine = System.Environment.NewLine;
            IHolder keys = this.oauthSettings.GetKeyCollection();
            
            for (
            ; keys.lj(); 
            ) {
                string key = ((string)(keys.lQ()));
                if ((StringUtil.IsEmpty(this.GetSetting(key)) == false)) {
                    buffer.lz(key).lz("=").lz(this.GetSetting(key)).lz(newLine);
                }
            }
            string result = buffer.ToString();
            return result;
        }
        
        public void Authenticate() {
            this.AuthenticateWithMode(CommandBehavior2.Default);
        }
        
        /// <summary>
        /// Returns early for SkipOAuth and when OAuth does not apply. It also returns early when
        /// EnforceOAuth is off and a property listed in XAuthProperties has a value. EnforceOAuth
        /// blanks user and password before the token work starts. Under syncRoot, the method loads
        /// the stored settings and checks the client credentials. When the token is not Valid or
        /// the stored scheme differs from the configured one, it reloads under the store lock and
        /// then either rewrites the file or obtains a token.
        /// </summary>
        public void AuthenticateWithMode(CommandBehavior2 mode) {
            if (((mode == CommandBehavior2.SkipOAuth) 
                        || (this.ShouldUseOAuth() != true))) {
                return;
            }
            bool enforce = StringUtil.ev(this.GetSetting("EnforceOAuth"), false);
            if (((enforce == false) 
                        && (this.HasExternalAuthValues() == true))) {
                return;
            }
            if ((enforce == true)) {
                this.Connection.SetConnectionProperty("user", "");
                this.Connection.SetConnectionProperty("password", "");
            }
            object lockObject = null;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject = OAuthManager.syncRoot, ref lockTaken);
                IKeyValueStore store = this.Connection.GetTokenStore();
                // One-element array used as an out slot: DecryptSettings sets scheme[0] and
                // IsEncryptionChanged reads it. It stays null when nothing was loaded or no prefix
                // matched.
                string[] scheme = new string[1];
                this.LoadSettings(scheme, store);
                if ((this.GetInitiateMode() == 0)) {
                    return;
                }
                string clientId = this.GetSetting("oauthclientid");
                string clientSecret = this.GetSetting("oauthclientsecret");
                bool hasJwtCert = (StringUtil.IsEmpty(this.GetSetting("oauthjwtcert")) == false);
                bool isPasswordGrant = ((this.GetSetting("oauthgranttype") != null) 
                            && this.GetSetting("oauthgranttype").Equals("PASSWORD"));
                bool hasEmbeddedToken = this.Connection.GetBoolOption(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
                if ((this.oauthVersion == 2)) {
                    if (((((clientId.Length == 0) 
                                    && (hasEmbeddedToken == false)) 
                                    && (hasJwtCert == false)) 
                                    && (isPasswordGrant == false))) {
                        bool hasExternalAuth = this.HasExternalAuthProperties();
                        if ((hasExternalAuth == true)) {
                            return;
                        }
                        throw ExceptionFactory.n("CredentialsException", "\'OAuthClientId\' and \'OAuthClientSecret\' are needed to initiate OAuth.");
                    }
                }
                else {
                    // Version 1 needs both a client id and a secret, unless there is an embedded
                    // token, a JWT cert or a PASSWORD grant. Missing credentials are tolerated
                    // only when XAuthProperties is non-empty.
                    if (((((((clientId.Length > 0) 
                                    && (clientSecret.Length > 0)) 
                                    || (hasEmbeddedToken == true)) 
                                    || (hasJwtCert == true)) 
                                    || (isPasswordGrant == true)) 
                                == false)) {
                        bool hasExternalAuth = this.HasExternalAuthProperties();
                        if ((hasExternalAuth == true)) {
                            return;
                        }
                        throw ExceptionFactory.n("CredentialsException", "\'OAuthClientId\' and \'OAuthClientSecret\' are needed to initiate OAuth.");
                    }
                }
                TokenState state = this.GetTokenState();
                if (((state != TokenState.Valid) 
                            || (this.IsEncryptionChanged(scheme) == true))) {
                    // Without a store, the token is fetched with no store lock, and the
                    // SaveSettings inside ObtainToken returns at once.
                    if ((store == null)) {
                        this.ObtainToken(state, hasJwtCert, isPasswordGrant, store);
                        this.CopyPersistedSettings();
                        return;
                    }
                    int timeout = (this.Connection.GetTimeout() * 1000);
                    int leaseTime = StringUtil.eD(this.GetSetting("OAuthTokenLeaseTime"), 2000);
                    store.AcquireLock2("oauth", timeout);
                    try {
                        // Reloads inside the store lock, because the stored settings may have
                        // changed since the first load under syncRoot alone.
                        this.LoadSettings(scheme, store);
                        // A still-valid token stored under a different scheme is only saved again,
                        // in the configured encryption.
                        if (((state == TokenState.Valid) 
                                    && (this.IsEncryptionChanged(scheme) == true))) {
                            this.SaveSettings(store);
                        }
                        else {
                            state = this.GetTokenState();
                            // For ExpiringSoon or Unknown, it loops while holding the store lock
                            // until Clock.H has advanced by OAuthTokenLeaseTime (default 2000),
                            // calling StringUtil.k on waitLock with 50 on each pass. state is not
                            // recomputed after the wait.
                            if ((((state == TokenState.ExpiringSoon) 
                                        || (state == TokenState.Unknown)) 
                                        && (leaseTime > 0))) {
                                long started = Clock.H();
                                while (((Clock.H() - started) 
                                            < leaseTime)) {
                                    StringUtil.k(OAuthManager.waitLock, 50, true);
                                }
                            }
                            if ((state != TokenState.Valid)) {
                                this.ObtainToken(state, hasJwtCert, isPasswordGrant, store);
                            }
                        }
                    }
                    finally {
                        store.ReleaseLock2("oauth");
                    }
                }
                this.CopyPersistedSettings();
            }
            finally {
                if ((lockTaken == true)) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        
        /// <summary>
        /// Missing or Unknown with a refresh token refreshes. Missing in mode 1, or in mode 2 with
        /// a verifier, requests a new token. For Expired or ExpiringSoon, a JWT cert or PASSWORD
        /// grant requests a new token, a refresh token refreshes, and otherwise only mode 1
        /// requests a new one. Unknown without a refresh token returns without saving. Every other
        /// path ends in SaveSettings, including paths that requested nothing.
        /// </summary>
        private void ObtainToken(TokenState state, bool hasJwtCert, bool isPasswordGrant, IKeyValueStore store) {
            int initiateMode = this.GetInitiateMode();
            string refreshToken = this.GetRefreshToken();
            if ((((state == TokenState.Missing) 
                        || (state == TokenState.Unknown)) 
                        && (refreshToken.Length > 0))) {
                this.RefreshOrReacquire(initiateMode);
            }
            else {
                if (((state == TokenState.Missing) 
                            && ((initiateMode == 1) 
                            || ((initiateMode == 2) 
                            && (StringUtil.IsEmpty(this.GetSetting("OAuthVerifier")) == false))))) {
                    this.RequestNewToken(((hasJwtCert == true) 
                                || (isPasswordGrant == true)));
                }
                else {
                    if (((state == TokenState.Expired) 
                                || (state == TokenState.ExpiringSoon))) {
                        if (((hasJwtCert == true) 
                                    || (isPasswordGrant == true))) {
                            this.RequestNewToken(true);
                        }
                        else {
                            if ((refreshToken.Length > 0)) {
                                this.RefreshOrReacquire(initiateMode);
                            }
                            else {
                                if ((initiateMode == 1)) {
                                    this.RequestNewToken(false);
                                }
                            }
                        }
                    }
                    else {
                        if ((state == TokenState.Unknown)) {
                            return;
                        }
                    }
                }
            }
            this.SaveSettings(store);
        }
        
        /// <summary>
        /// In mode 1 (GETANDREFRESH) a failed refresh is logged and followed by a full token
        /// request; in any other mode the exception propagates.
        /// </summary>
        private void RefreshOrReacquire(int initiateMode) {
            try {
                this.RefreshToken();
            }
            catch (System.Exception ex) {
                if ((initiateMode == 1)) {
                    this.Connection.WriteLogException(ex, 1);
                    this.Connection.WriteLog("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
                    this.RequestNewToken(false);
                }
                else {
                    throw ex;
                }
            }
        }
        
        /// <summary>
        /// Prefers the live value and falls back to the persisted copy.
        /// </summary>
        private string GetAccessToken() {
            string token = this.GetSetting("oauthaccesstoken");
            if ((token.Length < 1)) {
                token = this.GetSetting("_persist_oauthaccesstoken");
            }
            return token;
        }
        
        /// <summary>
        /// Falling back to the persisted value also copies it onto the live property, so later
        /// reads find it directly.
        /// </summary>
        private string GetExpiresIn() {
            string expiresIn = this.GetSetting("oauthexpiresin");
            if ((expiresIn.Length < 1)) {
                expiresIn = this.GetSetting("_persist_oauthexpiresin");
                this.Connection.SetConnectionPropertyValue("oauthexpiresin", expiresIn);
            }
            return expiresIn;
        }
        
        /// <summary>
        /// Prefers the opposite way to GetAccessToken: a persisted refresh token wins and is copied
        /// onto the live property.
        /// </summary>
        private string GetRefreshToken() {
            string token = this.GetSetting("_persist_oauthrefreshtoken");
            if ((token.Length < 1)) {
                token = this.GetSetting("oauthrefreshtoken");
            }
            else {
                this.Connection.SetConnectionPropertyValue("oauthrefreshtoken", token);
            }
            return token;
        }
        
        /// <summary>
        /// Checked in order: empty or OFF gives 0, GETANDREFRESH gives 1 and REFRESH gives 2. After
        /// that, DataTypeMapper.u chooses between 1 and 0. GETANDREFRESH is tested before REFRESH.
        /// </summary>
        protected internal int GetInitiateMode() {
            string mode = this.GetSetting("initiateoauth");
            if (((StringUtil.IsEmpty(mode) == true) 
                        || (StringHelper.c(mode, "OFF") == true))) {
                return 0;
            }
            if ((StringHelper.c(mode, "GETANDREFRESH") == true)) {
                return 1;
            }
            if ((StringHelper.c(mode, "REFRESH") == true)) {
                return 2;
            }
            if ((DataTypeMapper.u(mode) == true)) {
                return 1;
            }
            return 0;
        }
        
        private string GetVerifier() {
            string verifier = this.GetSetting("oauthverifier");
            return verifier;
        }
        
        /// <summary>
        /// A missing property comes back as "", so callers use Length and Equals without null
        /// checks.
        /// </summary>
        protected internal string GetSetting(string name) {
            string value = this.Connection.GetConnectionProperty(name);
            string result = (value == null) ? "" : value;
            return result;
        }
        
        /// <summary>
        /// Needs only a non-empty XAuthProperties, unlike HasExternalAuthValues, which needs one of
        /// the listed properties to hold a value.
        /// </summary>
        private bool HasExternalAuthProperties() {
            string properties = this.Connection.GetStringOption(EvdeFen.Sql.DbOptions.XAuthProperties);
            if ((StringUtil.IsEmpty(properties) == false)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns true at the first name from StringUtil.ko over XAuthProperties and ',' whose
        /// trimmed setting is non-empty.
        /// </summary>
        private bool HasExternalAuthValues() {
            string properties = this.Connection.GetStringOption(EvdeFen.Sql.DbOptions.XAuthProperties);
            if ((StringUtil.IsEmpty(properties) == false)) {
                string[] names = StringUtil.ko(properties, true, ',');
                for (int i = 0; (i < names.Length); i++) {
                    string name = names[i];
                    if ((this.GetSetting(name).Trim().Length > 0)) {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Throws only when three conditions hold together: CheckPromptMode is on, StringHelper.c
        /// holds for PromptMode and "noprompt", and promptNotNeeded is false. JWT and PASSWORD
        /// grants pass true, so they skip the throw.
        /// </summary>
        private void RequestNewToken(bool promptNotNeeded) {
            bool checkPromptMode = this.Connection.GetBoolProperty("CheckPromptMode", true);
            string promptMode = StringUtil.eo(this.Connection.GetConnectionProperty("PromptMode"), "prompt");
            if (((((checkPromptMode == false) 
                        || (StringHelper.c(promptMode, "noprompt") == false)) 
                        || (promptNotNeeded == true)) 
                        == false)) {
                throw ExceptionFactory.n("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
            }
            this.RequestToken(1);
        }
        
        private void RefreshToken() {
            this.RequestToken(0);
        }
        
        /// <summary>
        /// Stamps _persist_oauthtokentimestamp with Clock.H() before the request, so GetTokenState
        /// measures age from request time. Kind 1 runs GetOAuthAccessToken.mirorel with authmode
        /// WEB and the verifier, or with APP when there is no verifier. Kind 0 runs
        /// RefreshOAuthAccessToken.mirorel with the current refresh token. Only the first result
        /// row is applied.
        /// </summary>
        private void RequestToken(int kind) {
            ParameterMap parameters = new ParameterMap();
            ItemList<ResultRow> rows = null;
            this.Connection.SetConnectionProperty("_persist_oauthtokentimestamp", (Clock.H() + ""));
            switch (kind) {
                case 1:
                    if ((StringUtil.IsEmpty(this.GetVerifier()) == false)) {
                        parameters.c("authmode", "WEB");
                        parameters.c("Verifier", this.GetVerifier());
                    }
                    else {
                        parameters.c("authmode", "APP");
                    }
                    rows = this.ExecuteOAuthRequest(0, "GetOAuthAccessToken.mirorel", parameters, 0, CommandBehavior2.Default);
                    break;
                case 0:
                    parameters.c("oauthrefreshtoken", this.GetRefreshToken());
                    rows = this.ExecuteOAuthRequest(0, "RefreshOAuthAccessToken.mirorel", parameters, 0, CommandBehavior2.Default);
                    break;
            }
            if ((rows.MW() > 0)) {
                this.ApplyTokenResult(rows.sV(0));
            }
        }
        
        /// <summary>
        /// Copies each non-empty persisted value onto its live property name, the reverse of the
        /// copy in PersistSettingsLocked.
        /// </summary>
        private void CopyPersistedSettings() {
            IHolder keys = this.oauthSettings.GetKeyCollection();
            
            for (
            ; keys.lj(); 
            ) {
                string key = ((string)(keys.lQ()));
                string setting = this.oauthSettings.Get(key);
                string value = this.GetSetting(key);
                if ((StringUtil.IsEmpty(value) == false)) {
                    this.Connection.SetConnectionPropertyValue(setting, value);
                }
            }
        }
        
        /// <summary>
        /// For each pair, it takes row.lC of the live property name, with oauthexpiresin read under
        /// "expiresin" instead. Non-empty values are written to both the persisted and the live
        /// property.
        /// </summary>
        private void ApplyTokenResult(ResultRow row) {
            IHolder keys = this.oauthSettings.GetKeyCollection();
            
            for (
            ; keys.lj(); 
            ) {
                string key = ((string)(keys.lQ()));
                string setting = this.oauthSettings.Get(key);
                string column = (StringHelper.c(setting, "oauthexpiresin") ? "expiresin" : setting);
                string value = row.lC(column);
                if ((StringUtil.IsEmpty(value) == false)) {
                    this.Connection.SetConnectionPropertyValue(key, value);
                    this.Connection.SetConnectionPropertyValue(setting, value);
                }
            }
        }
        
        /// <summary>
        /// With expiresin 3600 the lifetime is 3600000. The token becomes ExpiringSoon once elapsed
        /// passes 3240000 (90%) or fewer than 10000 remain, and Expired from 3602000 on. A lifetime
        /// of 10 seconds or less is ExpiringSoon from the start. An expiresin of -1 is always
        /// Valid, a missing token is Missing, and a missing expiry or timestamp is Unknown.
        /// </summary>
        private TokenState GetTokenState() {
            if ((this.GetAccessToken().Length < 1)) {
                return TokenState.Missing;
            }
            string expiresIn = this.GetExpiresIn();
            string timestamp = this.GetSetting("_persist_oauthtokentimestamp");
            if (((expiresIn.Length < 1) 
                        || (timestamp.Length < 1))) {
                return TokenState.Unknown;
            }
            long expiresSeconds = System.Int64.Parse(expiresIn);
            if ((expiresSeconds == -1)) {
                return TokenState.Valid;
            }
            long issuedAt = System.Int64.Parse(timestamp);
            long now = Clock.H();
            long elapsed = (now - issuedAt);
            long lifetime = (expiresSeconds * 1000);
            if (((elapsed > (lifetime * 0.9)) 
                        || ((lifetime - elapsed) 
                        < 10000))) {
                if ((elapsed < (lifetime + 2000))) {
                    return TokenState.ExpiringSoon;
                }
                else {
                    return TokenState.Expired;
                }
            }
            return TokenState.Valid;
        }
        
        /// <summary>
        /// Builds a QueryRequest for the target and runs it through the QueryExecutor and a
        /// RetryingExecutor. The first collected error entry is thrown as is; otherwise the rows of
        /// statement.Query() are returned.
        /// </summary>
        protected internal ItemList<ResultRow> ExecuteOAuthRequest(int requestKind, object target, ParameterMap parameters, int flags, CommandBehavior2 mode) {
            ResultSink sink = new ResultSink();
            QueryRequest request = new QueryRequest(null, null, null, requestKind, target, flags, mode, parameters);
            QueryExecutor executor = this.GetQueryExecutor();
            ISymbolTable symbols = executor.ExecuteRequest(request, sink);
            PageReader statement = new StatementExecution(executor, symbols, target, parameters);
            RetryingExecutor runner = new RetryingExecutor(this.Connection, statement);
            runner.Execute();
            ItemList<FilterEntry> errors = runner.GetErrors();
            if ((errors.MW() > 0)) {
                throw errors.sV(0);
            }
            ItemList<ResultRow> result = statement.Query();
            return result;
        }
        
        /// <summary>
        /// The executor gets this object as IDataAccess only when it implements that interface, and
        /// null otherwise.
        /// </summary>
        private QueryExecutor GetQueryExecutor() {
            if ((this.queryExecutor == null)) {
                EvdeFen.Sql.IDataAccess dataAccess = null;
                if ((this is EvdeFen.Sql.IDataAccess)) {
                    dataAccess = ((EvdeFen.Sql.IDataAccess)(this));
                }
                this.queryExecutor = new QueryExecutor(this.Connection, dataAccess);
            }
            QueryExecutor result = this.queryExecutor;
            return result;
        }
        
        /// <summary>
        /// An empty key ignores the requested algorithm and returns a PASSWORD cipher built from
        /// Cipher.B. DecryptSettings relies on this to detect a missing key.
        /// </summary>
        public static Cipher CreateCipher(string algorithm, string key) {
            Cipher cipher;
            if ((StringUtil.IsEmpty(key) == false)) {
                cipher = Cipher.Y(algorithm, key);
            }
            else {
                cipher = Cipher.Y("PASSWORD", StringUtil.Pg(Cipher.B));
            }
            return cipher;
        }
        
        /// <summary>
        /// The expected scheme is AES256PKNEW when an OAuthEncryptKey is set, PASSWORD when
        /// encryption is on, and null for plain text. The result is the negation of StringUtil.eq
        /// on the expected scheme and scheme[0].
        /// </summary>
        private bool IsEncryptionChanged(string[] scheme) {
            string expected;
            if ((StringUtil.IsEmpty(this.GetSetting("OAuthEncryptKey")) == false)) {
                expected = "AES256PKNEW";
            }
            else if ((this.encryptOAuthSettings == true)) {
                expected = "PASSWORD";
            }
            else {
                expected = null;
            }
            bool same = StringUtil.eq(expected, scheme[0]);
            return (same == false);
        }
        
        /// <summary>
        /// Passed to StringUtil.k during the lease wait in AuthenticateWithMode.
        /// </summary>
        private static object waitLock = new object();
        
        /// <summary>
        /// Pairs of stored-text prefix and scheme name, read two entries at a time by
        /// DecryptSettings.
        /// </summary>
        public static string[] encryptionPrefixes = new string[] {
                "encrypted:AES256:",
                "AES256",
                "encrypted:AES256PK:",
                "AES256PK",
                "encrypted:AES256PKNEW:",
                "AES256PKNEW",
                "encrypted:PASSWORD:",
                "PASSWORD"};
        
        /// <summary>
        /// Static monitor shared by every instance. It serializes PersistSettingsLocked and the
        /// token section of AuthenticateWithMode.
        /// </summary>
        private static object syncRoot = new object();
    }
}
