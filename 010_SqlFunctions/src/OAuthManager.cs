/*
 * Gets and refreshes OAuth tokens for a data connection, keeps them in a token store shared
 * between processes, and also holds a scientific-notation number type and column-mapping helpers.
 * OAuthManager.Authenticate decides whether OAuth applies, loads any stored settings, and judges
 * the current token from its expiry values. Under a store-level lock it then reuses, re-encrypts,
 * refreshes or newly requests the token by running the GetOAuthAccessToken or
 * RefreshOAuthAccessToken scripts. The Settings map ties each _persist_ key to a plain property
 * name; tokens move between connection values and the store as name=value lines, optionally
 * encrypted behind a prefix naming the cipher. ScientificNumber keeps digits and a power-of-ten
 * exponent and converts to decimal, cut to a digit budget, while ColumnMapping pairs source and
 * target columns with a DataReaderBase's ordinals.
 */
using System;
using System.Globalization;
using System.Text;

namespace SqlFunctions {

  internal partial class OAuthManager
  {
    /// <summary>
    /// Only passed to StringUtil.o while Authenticate waits out a token lease; the token work
    /// itself runs under processLock.
    /// </summary>
    private static object waitLock = new object();

    /// <summary>
    /// Read in pairs: each even index holds a text prefix and the next index the cipher name
    /// ParseSettingsText reports for it. The prefixes keep their trailing colon, so
    /// 'encrypted:AES256:' cannot match text written as 'encrypted:AES256PK:...', and the loop's
    /// first match decides.
    /// </summary>
    public static string[] EncryptionPrefixes = new string[] {
      "encrypted:AES256:",
      "AES256",
      "encrypted:AES256PK:",
      "AES256PK",
      "encrypted:AES256PKNEW:",
      "AES256PKNEW",
      "encrypted:PASSWORD:",
      "PASSWORD"
    };

    /// <summary>
    /// Serializes Authenticate and SaveTokenUnderLock within this process; the 'oauth' number set
    /// on the token store is the cross-process step, logged as acquireLock.
    /// </summary>
    private static object processLock = new object();

    protected internal DataConnection connection;
    private MetadataResolver resolver;
    /// <summary>
    /// Authenticate needs only a client id when this is 2; any other value also needs a client
    /// secret.
    /// </summary>
    private int oauthVersion = 1;

    /// <summary>
    /// Schemes that take the OAuth path in Authenticate directly, without the 'auto' checks.
    /// </summary>
    private static readonly string[] OAuthSchemes = new string[] {
      "azuread",
      "awsazuread",
      "azuremsi",
      "azurepassword",
      "oauth",
      "oauth2",
      "oauthjwt",
      "pkce",
      "gcpinstanceaccount"
    };

    /// <summary>
    /// Maps each persisted key (prefix _persist_) to the plain connection property it mirrors; the
    /// save, serialize, apply and cache loops all walk these keys, so a property not listed here is
    /// neither written to the store nor cached from a server response.
    /// </summary>
    protected internal TypedHashtable<string, string> Settings;

    /// <summary>
    /// Expiry and timestamp are always registered; each 'ado' provider property is added only when
    /// the check of its column 13 against "true" passes.
    /// </summary>
    private static void AddPersistedKeys(TypedHashtable<string, string> settings)
    {
      settings.Put("_persist_oauthexpiresin", "oauthexpiresin");
      settings.Put("_persist_oauthtokentimestamp", "oauthtokentimestamp");
      ValueCursor properties = ProviderConfig.GetProvider("ado");
      while (properties.Advance())
      {
        string name = StringUtil.Xu(properties.GetValue(0));
        string persisted = properties.GetValue(13);
        if (StringUtil.sx(persisted, "true"))
        {
          settings.Put("_persist_" + name, name);
        }
      }
    }

    private bool throwOnStoreErrors = true;
    protected internal bool refreshing = false;
    protected internal bool encryptOAuthSettings = true;

    /// <summary>
    /// Accepts either a DataConnection or a session whose evaluation engine supplies it. Settings
    /// is filled here because every store read, write and apply step iterates its keys;
    /// EncryptOAuthSettings has true passed as its fallback.
    /// </summary>
    public OAuthManager(EvdeFen.Sql.IDataConnection a)
    {
      if (a is DataConnection)
      {
        connection = (DataConnection) a;
      }
      else if (a is IDataSession)
      {
        connection = ((IDataSession) a).GetEvaluationEngine();
      }
      oauthVersion = 1;
      Settings = new TypedHashtable<string, string>();
      AddPersistedKeys(Settings);
      encryptOAuthSettings = connection.GetBoolProperty("EncryptOAuthSettings", true);
    }

    public void RefreshIfNeeded()
    {
      if (ShouldUseOAuth())
      {
        RequestAuthentication();
      }
    }

    /// <summary>
    /// Copies each plain property into its _persist_ key and writes the token, but only when the
    /// store already has an 'oauth' setting. The store lock is set with the connection timeout
    /// times 1000 and removed in finally, so a failed write still releases it.
    /// </summary>
    public void SaveTokenUnderLock()
    {
      lock (processLock)
      {
        IKeyValueStore store = connection.GetTokenStore();
        if (store == null || !store.HasSetting("oauth"))
        {
          return;
        }
        int timeout = connection.GetTimeoutSeconds2() * 1000;
        try
        {
          long lockStart = Clock.x();
          store.SetNumber("oauth", timeout);
          long lockEnd = Clock.x();
          connection.WriteLog("acquireLock operation took " + (lockEnd - lockStart) + " ms", 4, "AUTH", "Messag");
          IValueSource keys = Settings.GetKeyList();
          while (keys.YO())
          {
            string key = (string) keys.Yi();
            string value = GetConnectionProperty(Settings.GetItem(key));
            if (!StringUtil.Xh(value))
            {
              connection.SetConnectionValue(key, value);
            }
          }
          WriteToken(store);
        }
        finally
        {
          long releaseStart = Clock.x();
          store.Delete("oauth");
          long releaseEnd = Clock.x();
          connection.WriteLog("releaseLock operation took " + (releaseEnd - releaseStart) + " ms", 4, "AUTH", "Messag");
        }
      }
    }

    /// <summary>
    /// True only when the UseOAuth option is '*' or 'Always' and the initiate mode is not 0; with
    /// '*' the resolver must also find the GetOAuthAccessToken.mirorel script. The refreshing flag
    /// makes any call arriving while the check runs return false, and finally clears it even if the
    /// lookup throws.
    /// </summary>
    protected internal bool ShouldUseOAuth()
    {
      if (refreshing)
      {
        return false;
      }
      bool result;
      try
      {
        refreshing = true;
        string useOAuth = connection.GetStringDbOption(EvdeFen.Sql.DbOptions.UseOAuth);
        if (!("*".Equals(useOAuth) || "Always".Equals(useOAuth)))
        {
          result = false;
        }
        else
        {
          bool useIt = GetInitiateMode() != 0;
          if (useIt && !"Always".Equals(useOAuth))
          {
            ObjectLocation location = GetResolver().FindObject("GetOAuthAccessToken.mirorel");
            if (location == null)
            {
              useIt = false;
            }
          }
          result = useIt;
        }
      }
      finally
      {
        refreshing = false;
      }
      return result;
    }

    /// <summary>
    /// cipherName is a one-slot out value: ParseSettingsText records in it the cipher named by the
    /// stored text, which NeedsReencryption later compares against the current settings.
    /// </summary>
    private void LoadStoredSettings(string[] cipherName, IKeyValueStore store)
    {
      if (store == null || !store.HasSetting("oauth"))
      {
        return;
      }
      string text = null;
      try
      {
        long readStart = Clock.x();
        text = store.GetValue("oauth");
        long readEnd = Clock.x();
        connection.WriteLog("readToken operation took " + (readEnd - readStart) + " ms", 4, "AUTH", "Messag");
      }
      catch (System.Exception ex)
      {
        // Read failures become CredentialsException when throwOnStoreErrors is set; otherwise text
        // stays null.
        if (throwOnStoreErrors)
        {
          throw ErrorFactory.W("CredentialsException", "An error was encountered when reading the OAuthSettings: [{0}]", ex, StringUtil.qD(ex));
        }
      }

      if (!StringUtil.Xh(text))
      {
        string encryptKey = GetConnectionProperty("OAuthEncryptKey");
        // Stored values go into connection values under their stored (_persist_) names, so a later
        // ApplySettings copies them onto the plain properties.
        TypedHashtable<string, string> stored = ParseSettingsText(text, encryptKey, cipherName);
        IValueSource keys = stored.GetKeyList();
        while (keys.YO())
        {
          string name = (string) keys.Yi();
          connection.SetConnectionValue(name, stored.GetItem(name));
        }
      }
    }

    /// <summary>
    /// Encrypts when EncryptOAuthSettings is on or an OAuthEncryptKey is given; when the key does
    /// not pass CreateEncryptor's check it falls back to the PASSWORD cipher, so the prefix written
    /// is 'encrypted:' plus the name the cipher itself reports.
    /// </summary>
    private void WriteToken(IKeyValueStore store)
    {
      if (store == null)
      {
        return;
      }
      string encryptKey = GetConnectionProperty("OAuthEncryptKey");
      CipherProvider cipher = null;
      if (encryptOAuthSettings || !StringUtil.Xh(encryptKey))
      {
        cipher = CreateEncryptor("AES256PKNEW", encryptKey);
      }
      string text = SerializeSettings();
      if (cipher != null)
      {
        try
        {
          // The cipher name sits between 'encrypted:' and a colon, matching an EncryptionPrefixes
          // entry so ParseSettingsText picks the same cipher when reading back.
          text = "encrypted:" + cipher.GetCipherName() + ":" + cipher.Encrypt(text);
        }
        finally
        {
          // Release runs even when Encrypt throws.
          cipher.Release();
        }
      }

      try
      {
        // An empty serialization is not written, leaving any earlier stored value in place.
        if (text.Length > 0)
        {
          long writeStart = Clock.x();
          store.SetValue("oauth", text);
          long writeEnd = Clock.x();
          connection.WriteLog("writeToken operation took " + (writeEnd - writeStart) + " ms", 4, "AUTH", "Messag");
        }
      }
      catch (System.Exception ex)
      {
        if (throwOnStoreErrors)
        {
          throw ErrorFactory.W("CredentialsException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", ex, StringUtil.qD(ex));
        }
      }
    }

    /// <summary>
    /// Turns stored text back into a name-to-value map, decrypting first when it starts with a
    /// listed prefix. cipherName[0] receives the matched cipher name and is left untouched when no
    /// prefix matched.
    /// </summary>
    public static TypedHashtable<string, string> ParseSettingsText(string text, string encryptKey, string[] cipherName)
    {
      CipherProvider cipher = null;
      for (int index = 0; index < EncryptionPrefixes.Length; index += 2)
      {
        if (text.StartsWith(EncryptionPrefixes[index]))
        {
          cipherName[0] = EncryptionPrefixes[index + 1];
          // PASSWORD files are decrypted with the salt-based cipher whatever OAuthEncryptKey is
          // set.
          if (cipherName[0].Equals("PASSWORD"))
          {
            cipher = CreateEncryptor(EncryptionPrefixes[index + 1], null);
          }
          else
          {
            cipher = CreateEncryptor(EncryptionPrefixes[index + 1], encryptKey);
          }
          break;
        }
      }

      if (cipher != null)
      {
        // A file naming another cipher but given a PASSWORD cipher means CreateEncryptor fell back
        // from the key, so decryption is refused with the key error.
        if (!cipherName[0].Equals("PASSWORD") && cipher.GetCipherName().Equals("PASSWORD"))
        {
          throw ErrorFactory.o("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
        }
        try
        {
          string body = StringUtil2.d(text, "encrypted:".Length);
          int separator = body.IndexOf(":");
          if (separator > -1)
          {
            string name = StringUtil2.U(body, 0, separator);
            if (StringUtil2.J(name, cipher.GetCipherName()))
            {
              body = StringUtil2.d(body, separator + 1);
            }
          }

          text = cipher.Decrypt(body);
          // Decrypted text that fails IsPlainSettings raises the same credentials error, so a
          // mismatched key is reported rather than parsed.
          if (!IsPlainSettings(text))
          {
            throw ErrorFactory.o("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
          }
        }
        finally
        {
          cipher.Release();
        }
      }
      else if (StringUtil.Q(text, "encrypted:", true))
      {
        throw ErrorFactory.o("CredentialsException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
      }

      TypedHashtable<string, string> result = new TypedHashtable<string, string>();
      int start = 0;
      // Each pass ends the line at the nearer of \r and \n; for a CRLF pair the next pass starts
      // at the \n and ends there at once. Text after the last line break is not read, which
      // matches SerializeSettings ending every entry with Environment.NewLine.
      while (true)
      {
        int carriageReturn = text.IndexOf('\r', start);
        int lineFeed = text.IndexOf('\n', start);
        int end;
        if (carriageReturn == -1)
        {
          end = lineFeed;
        }
        else if (lineFeed == -1)
        {
          end = carriageReturn;
        }
        else
        {
          end = System.Math.Min(carriageReturn, lineFeed);
        }

        if (end == -1)
        {
          break;
        }

        // Lines are split at the first '=', so a value may itself contain '='; a line without '='
        // adds nothing.
        string line = StringUtil2.U(text, start, end).Trim();
        int equals = line.IndexOf("=");
        if (equals != -1)
        {
          string name = StringUtil2.U(line, 0, equals);
          string value = StringUtil2.d(line, equals + 1);
          result.Put(name, value);
        }
        start = end + 1;
      }
      return result;
    }

    /// <summary>
    /// Text made only of characters below 128 passes; once any character at 128 or above appears,
    /// it passes only if it contains '_persist_'. For example, output holding the character 0xE9
    /// and no '_persist_' returns false.
    /// </summary>
    public static bool IsPlainSettings(string text)
    {
      if (StringUtil.Xh(text))
      {
        return true;
      }
      bool hasNonAscii = false;
      for (int index = 0; index < text.Length; index++)
      {
        if (text[index] >= 128)
        {
          hasNonAscii = true;
          break;
        }
      }
      if (hasNonAscii)
      {
        return text.IndexOf("_persist_") > -1;
      }
      return true;
    }

    /// <summary>
    /// Writes one key=value line per Settings key, using the value stored under the _persist_ key
    /// itself, in the format ParseSettingsText reads back.
    /// </summary>
    private string SerializeSettings()
    {
      StringBuilder builder = new StringBuilder();
      string newLine = System.Environment.NewLine;
      IValueSource keys = Settings.GetKeyList();
      while (keys.YO())
      {
        string key = (string) keys.Yi();
        if (!StringUtil.Xh(GetConnectionProperty(key)))
        {
          builder.Append(key).Append("=").Append(GetConnectionProperty(key)).Append(newLine);
        }
      }
      return builder.ToString();
    }

    public void RequestAuthentication()
    {
      Authenticate(AccessMode.GETANDREFRESH);
    }

    /// <summary>
    /// REFRESH mode and connections where ShouldUseOAuth is false return at once. The rest filters
    /// by auth scheme, checks that credentials allow initiation, then compares the token state and
    /// cipher against the store, holding processLock throughout and the store lock while another
    /// process could also be renewing.
    /// </summary>
    public void Authenticate(AccessMode mode)
    {
      if (mode == AccessMode.REFRESH || !ShouldUseOAuth())
      {
        return;
      }

      // A missing authscheme counts as 'auto'.
      string authScheme = connection.GetConnectionProperty("authscheme");
      if (StringUtil.Xh(authScheme))
      {
        authScheme = "auto";
      }

      // Outside OAuthSchemes only 'auto' continues, and it skips OAuth when some XAuthProperties
      // value is set unless EnforceOAuth is true, in which case user and password are blanked
      // first.
      if (!IsOAuthScheme(authScheme))
      {
        if (!StringUtil.sx(authScheme, "auto"))
        {
          return;
        }
        bool enforceOAuth = StringUtil.su(GetConnectionProperty("EnforceOAuth"), false);
        if (!enforceOAuth && HasXAuthValues())
        {
          return;
        }
        if (enforceOAuth)
        {
          connection.SetConnectionProperty("user", "");
          connection.SetConnectionProperty("password", "");
        }
      }

      lock (processLock)
      {
        IKeyValueStore store = connection.GetTokenStore();
        string[] cipherName = new string[1];
        // Settings are read once before taking the store lock, so a valid token already stored is
        // used without contending for it.
        LoadStoredSettings(cipherName, store);
        if (GetInitiateMode() == 0)
        {
          return;
        }
        string clientId = GetConnectionProperty("oauthclientid");
        string clientSecret = GetConnectionProperty("oauthclientsecret");
        // A value under the empty property name lets initiation proceed and later lets a new token
        // be requested even in noprompt mode.
        bool hasUnnamedProperty = !StringUtil.Xh(GetConnectionProperty(""));
        bool isPasswordGrant = GetConnectionProperty("oauthgranttype") != null && GetConnectionProperty("oauthgranttype").Equals("PASSWORD");
        bool hasEmbeddedToken = connection.IsDbOptionEnabled(EvdeFen.Sql.DbOptions.HasEmbeddedOAuthToken);
        bool canInitiate;
        if (oauthVersion == 2)
        {
          // && binds tighter than ||, so version 1 needs id and secret together, or any one of the
          // other three sources.
          canInitiate = clientId.Length > 0 || hasEmbeddedToken || hasUnnamedProperty || isPasswordGrant;
        }
        else
        {
          canInitiate = clientId.Length > 0 && clientSecret.Length > 0 || hasEmbeddedToken || hasUnnamedProperty || isPasswordGrant;
        }
        if (!canInitiate)
        {
          // Without credentials, 'auto' with XAuth properties configured falls back quietly;
          // otherwise the missing client settings are an error.
          if (HasXAuthProperties() && StringUtil.sx(authScheme, "auto"))
          {
            return;
          }
          throw ErrorFactory.o("CredentialsException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
        }

        AuthState state = GetTokenState();
        // A valid token is reused unless it was stored under a different cipher than
        // NeedsReencryption expects.
        if (state != AuthState.RETURN_VALID || NeedsReencryption(cipherName))
        {
          // Without a store 'oauth' setting there is no lock to take, so the token is obtained and
          // applied directly.
          if (store == null || !store.HasSetting("oauth"))
          {
            ObtainToken(state, hasUnnamedProperty, isPasswordGrant, store);
            this.ApplySettings();
            return;
          }

          int timeout = connection.GetTimeoutSeconds2() * 1000;
          // OAuthTokenLeaseTime has 2000 passed as its fallback; 0 or less turns the wait below
          // off.
          int leaseTime = StringUtil.sv(GetConnectionProperty("OAuthTokenLeaseTime"), 2000);
          long lockStart = Clock.x();
          store.SetNumber("oauth", timeout);
          long lockEnd = Clock.x();
          connection.WriteLog("acquireLock operation took " + (lockEnd - lockStart) + " ms", 4, "AUTH", "Messag");
          try
          {
            // Settings are reloaded once the lock is held, because another process may have stored
            // a new token since the first read.
            LoadStoredSettings(cipherName, store);
            if (state == AuthState.RETURN_VALID && NeedsReencryption(cipherName))
            {
              WriteToken(store);
            }
            else
            {
              state = GetTokenState();
              // A token near expiry or without expiry data is given leaseTime to be renewed
              // elsewhere, calling StringUtil.o on waitLock with 50 on each pass.
              if ((state == AuthState.POSTED || state == AuthState.ISSUED) && leaseTime > 0)
              {
                long waitStart = Clock.x();
                while (Clock.x() - waitStart < leaseTime)
                {
                  StringUtil.o(waitLock, 50, true);
                }
              }

              if (state != AuthState.RETURN_VALID)
              {
                ObtainToken(state, hasUnnamedProperty, isPasswordGrant, store);
              }
            }
          }
          finally
          {
            // Removed in finally, so an exception from ObtainToken or the reload still releases
            // the store for other processes.
            long releaseStart = Clock.x();
            store.Delete("oauth");
            long releaseEnd = Clock.x();
            connection.WriteLog("releaseLock operation took " + (releaseEnd - releaseStart) + " ms", 4, "AUTH", "Messag");
          }
        }

        // Copies the _persist_ values onto their plain names so the connection uses the current
        // token.
        this.ApplySettings();
      }
    }

    /// <summary>
    /// PROMPT or ISSUED with a refresh token refreshes; PROMPT requests a new token in mode 1, or
    /// in mode 2 once a verifier exists. RETURN_INVALID and POSTED request a new token when an
    /// unnamed property or password grant is present, else refresh if possible, else request one in
    /// mode 1. ISSUED without a refresh token returns without writing.
    /// </summary>
    private void ObtainToken(AuthState state, bool hasUnnamedProperty, bool isPasswordGrant, IKeyValueStore store)
    {
      int initiateMode = GetInitiateMode();
      string refreshToken = GetRefreshToken();
      if ((state == AuthState.PROMPT || state == AuthState.ISSUED) && refreshToken.Length > 0)
      {
        RefreshOrReauthorize(initiateMode);
      }
      else if (state == AuthState.PROMPT && (initiateMode == 1 || initiateMode == 2 && !StringUtil.Xh(GetConnectionProperty("OAuthVerifier"))))
      {
        this.RequestNewToken(hasUnnamedProperty || isPasswordGrant);
      }
      else if (state == AuthState.RETURN_INVALID || state == AuthState.POSTED)
      {
        if (hasUnnamedProperty || isPasswordGrant)
        {
          this.RequestNewToken(true);
        }
        else if (refreshToken.Length > 0)
        {
          RefreshOrReauthorize(initiateMode);
        }
        else if (initiateMode == 1)
        {
          this.RequestNewToken(false);
        }
      }
      else if (state == AuthState.ISSUED)
      {
        return;
      }

      // Every other path ends here, including a RETURN_VALID state, which falls through every
      // branch and so only rewrites the settings under the current cipher.
      WriteToken(store);
    }

    /// <summary>
    /// In mode 1 a failed refresh is logged and replaced by a new-token request that does not allow
    /// a prompt; in other modes the refresh error propagates with its original stack.
    /// </summary>
    private void RefreshOrReauthorize(int initiateMode)
    {
      try
      {
        RefreshToken();
      }
      catch (System.Exception ex)
      {
        if (initiateMode == 1)
        {
          connection.HandleError(ex, 1);
          connection.WriteLog("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
          this.RequestNewToken(false);
        }
        else
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Each of these getters prefers the persisted _persist_ value and falls back to the plain
    /// property; both come back as strings, never null, so Length can be read directly.
    /// </summary>
    private string GetAccessToken()
    {
      string value = GetConnectionProperty("_persist_oauthaccesstoken");
      if (value.Length <= 0)
      {
        value = GetConnectionProperty("oauthaccesstoken");
      }
      return value;
    }

    private string GetExpiresIn()
    {
      string value = GetConnectionProperty("_persist_oauthexpiresin");
      if (value.Length <= 0)
      {
        value = GetConnectionProperty("oauthexpiresin");
      }
      return value;
    }

    private string GetTokenTimestamp()
    {
      string value = GetConnectionProperty("_persist_oauthtokentimestamp");
      if (value.Length <= 0)
      {
        value = GetConnectionProperty("oauthtokentimestamp");
      }
      return value;
    }

    private string GetRefreshToken()
    {
      string value = GetConnectionProperty("_persist_oauthrefreshtoken");
      if (value.Length <= 0)
      {
        value = GetConnectionProperty("oauthrefreshtoken");
      }
      return value;
    }

    /// <summary>
    /// AzurePassword always maps to 1 before initiateoauth is read. Otherwise OFF gives 0,
    /// GETANDREFRESH 1, REFRESH 2, any other value DataConnectionHelper.IsTruthy accepts 1, and
    /// anything else 0.
    /// </summary>
    protected internal int GetInitiateMode()
    {
      string initiate = GetConnectionProperty("initiateoauth");
      string authScheme = connection.GetConnectionProperty("authscheme");
      if (StringUtil.sx(authScheme, "AzurePassword"))
      {
        return 1;
      }

      if (StringUtil.Xh(initiate) || StringUtil2.J(initiate, "OFF"))
      {
        return 0;
      }

      if (StringUtil2.J(initiate, "GETANDREFRESH"))
      {
        return 1;
      }

      if (StringUtil2.J(initiate, "REFRESH"))
      {
        return 2;
      }

      if (DataConnectionHelper.IsTruthy(initiate))
      {
        return 1;
      }

      return 0;
    }

    private string GetVerifier()
    {
      return GetConnectionProperty("oauthverifier");
    }

    /// <summary>
    /// Turns a missing property into an empty string, which callers rely on to read Length and call
    /// Equals without null checks.
    /// </summary>
    protected internal string GetConnectionProperty(string name)
    {
      string value = connection.GetConnectionProperty(name);
      return value == null ? "" : value;
    }

    private bool HasXAuthProperties()
    {
      string properties = connection.GetStringDbOption(EvdeFen.Sql.DbOptions.XAuthProperties);
      return !StringUtil.Xh(properties);
    }

    /// <summary>
    /// Reads the XAuthProperties option as a list of property names split on ',' and returns true
    /// as soon as one of them has content beyond whitespace.
    /// </summary>
    private bool HasXAuthValues()
    {
      string properties = connection.GetStringDbOption(EvdeFen.Sql.DbOptions.XAuthProperties);
      if (!StringUtil.Xh(properties))
      {
        string[] names = StringUtil.oU(properties, true, ',');
        for (int index = 0; index < names.Length; index++)
        {
          if (GetConnectionProperty(names[index]).Trim().Length > 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Refuses when CheckPromptMode (fallback true) is on, PromptMode is 'noprompt' and the caller
    /// did not allow a prompt; PromptMode has 'prompt' passed as its fallback.
    /// </summary>
    private void RequestNewToken(bool promptAllowed)
    {
      bool checkPromptMode = connection.GetBoolProperty("CheckPromptMode", true);
      string promptMode = StringUtil.sR(connection.GetConnectionProperty("PromptMode"), "prompt");
      if (checkPromptMode && StringUtil2.J(promptMode, "noprompt") && !promptAllowed)
      {
        throw ErrorFactory.o("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
      }

      RequestToken(1);
    }

    private void RefreshToken()
    {
      RequestToken(0);
    }

    /// <summary>
    /// Mode 1 requests a new token and mode 0 refreshes one. The timestamp is stamped before the
    /// request, so GetTokenState ages the token from when it was asked for; only the first result
    /// row is cached.
    /// </summary>
    private void RequestToken(int mode)
    {
      ColumnCollection input = new ColumnCollection();
      RecordList<IValueNode> results = null;
      connection.SetConnectionProperty("_persist_oauthtokentimestamp", "" + Clock.x());
      switch (mode)
      {
        case 1:
          if (!StringUtil.Xh(GetVerifier()))
          {
            // A verifier selects WEB mode and is passed on; without one the request runs in APP
            // mode.
            input.o("authmode", "WEB");
            input.o("Verifier", GetVerifier());
          }
          else
          {
            input.o("authmode", "APP");
          }

          if (!StringUtil.Xh(GetConnectionProperty("authtoken")))
          {
            input.o("AuthToken", GetConnectionProperty("authtoken"));
          }

          if (!StringUtil.Xh(GetConnectionProperty("authkey")))
          {
            input.o("AuthKey", GetConnectionProperty("authkey"));
          }

          results = this.ExecuteOAuthRequest(0, "GetOAuthAccessToken.mirorel", input, 0, AccessMode.GETANDREFRESH);
          break;
        case 0:
          input.o("oauthrefreshtoken", GetRefreshToken());
          results = this.ExecuteOAuthRequest(0, "RefreshOAuthAccessToken.mirorel", input, 0, AccessMode.GETANDREFRESH);
          break;
      }

      if (results.CountItems() > 0)
      {
        CacheSettings(results.GetAt(0));
      }
    }

    /// <summary>
    /// Copies persisted values onto the plain property names in Settings, the reverse of the copy
    /// made in SaveTokenUnderLock.
    /// </summary>
    private void ApplySettings()
    {
      IValueSource keys = Settings.GetKeyList();
      while (keys.YO())
      {
        string key = (string) keys.Yi();
        string name = Settings.GetItem(key);
        string value = GetConnectionProperty(key);
        if (!StringUtil.Xh(value))
        {
          connection.SetConnectionValue(name, value);
        }
      }
    }

    // Caches the OAuth settings passed by the server.
    private void CacheSettings(IValueNode response)
    {
      IValueSource keys = Settings.GetKeyList();
      while (keys.YO())
      {
        string key = (string) keys.Yi();
        string name = Settings.GetItem(key);
        // expiresin settings need special handling
        string responseName = StringUtil2.J(name, "oauthexpiresin") ? "expiresin" : name;
        string value = response.GetValue(responseName);
        if (!StringUtil.Xh(value))
        {
          // Setting both names makes the next WriteToken store the value while the connection can
          // use it at once.
          connection.SetConnectionValue(key, value);
          connection.SetConnectionValue(name, value);
        }
      }
    }

    // Determines if connection credentials need to be authenticated on the server.
    private AuthState GetTokenState()
    {
      // No access token means PROMPT; a token lacking expiry or timestamp is ISSUED, which
      // ObtainToken refreshes only when a refresh token exists.
      if (GetAccessToken().Length <= 0)
      {
        return AuthState.PROMPT;
      }

      string expiresIn = GetExpiresIn();
      string timestamp = GetTokenTimestamp();
      if (!(expiresIn.Length > 0 && timestamp.Length > 0))
      {
        return AuthState.ISSUED;
      }

      // long.Parse throws FormatException if a stored value is not a whole number.
      long expiresInSeconds = long.Parse(expiresIn);
      // '-1' indicates a token that will never expire
      if (expiresInSeconds == -1L)
      {
        return AuthState.RETURN_VALID;
      }

      long issuedAt = long.Parse(timestamp);
      long now = Clock.x();
      long age = now - issuedAt;
      // expiresin is in seconds and is scaled by 1000 to match the timestamp difference.
      long lifetime = expiresInSeconds * 1000L;

      // Renewal is due past 90% of the lifetime or within 10000 of its end. For expiresin 3600:
      // lifetime 3600000, due once age passes 3240000; for expiresin 60: lifetime 60000, due once
      // age passes 50000 because the 10000 margin is reached first.
      if (age > lifetime * 0.9 || lifetime - age < 10000L)
      {
        // From lifetime plus 2000 on the token is RETURN_INVALID; before that a due token is
        // POSTED.
        if (age >= lifetime + 2000L)
        {
          // expired
          return AuthState.RETURN_INVALID;
        }
        return AuthState.POSTED;
      }

      return AuthState.RETURN_VALID;
    }

    /// <summary>
    /// Runs the named script with the given input through the metadata resolver, lets
    /// RetryingRequestHandler execute it, throws the first recorded error, and otherwise returns
    /// the rows the provider fetches.
    /// </summary>
    protected internal RecordList<IValueNode> ExecuteOAuthRequest(int a, object script, ColumnCollection input, int j, AccessMode mode)
    {
      CommandBatch batch = new CommandBatch();
      StatementContext2 statement = new StatementContext2(null, null, null, a, script, j, mode, input);
      MetadataResolver metadataResolver = GetResolver();
      IScriptContext scriptContext = metadataResolver.Execute(statement, batch);
      IRowProvider provider = new SimpleQueryHandler(metadataResolver, scriptContext, script, input);
      RetryingRequestHandler handler = new RetryingRequestHandler(connection, provider);
      handler.ExecuteWithRetry();
      RecordList<FilterCondition2> errors = handler.GetErrors();
      if (errors.CountItems() > 0)
      {
        throw errors.GetAt(0);
      }

      return provider.FetchWithRetry();
    }

    /// <summary>
    /// Built once and reused; this instance is passed as IDataAccess only when it implements that
    /// interface, otherwise null is passed.
    /// </summary>
    private MetadataResolver GetResolver()
    {
      if (resolver == null)
      {
        EvdeFen.Sql.IDataAccess access = null;
        if (this is EvdeFen.Sql.IDataAccess)
        {
          access = (EvdeFen.Sql.IDataAccess) this;
        }

        resolver = new MetadataResolver(connection, access);
      }

      return resolver;
    }

    /// <summary>
    /// A key that passes the check yields the named cipher; otherwise a PASSWORD cipher keyed from
    /// CipherProvider.SaltBytes is returned, whatever cipherName asked for.
    /// </summary>
    public static CipherProvider CreateEncryptor(string cipherName, string encryptKey)
    {
      CipherProvider cipher;
      if (!StringUtil.Xh(encryptKey))
      {
        cipher = CipherProvider.Create(cipherName, encryptKey);
      }
      else
      {
        cipher = CipherProvider.Create("PASSWORD", StringUtil.qq(CipherProvider.SaltBytes));
      }

      return cipher;
    }

    /// <summary>
    /// expected mirrors the cipher WriteToken would choose now: AES256PKNEW with a key, PASSWORD
    /// when only EncryptOAuthSettings is on, none when neither. A file read as 'AES256PK' while a
    /// key is set returns true, so Authenticate rewrites it with the current cipher.
    /// </summary>
    private bool NeedsReencryption(string[] cipherName)
    {
      bool hasEncryptKey = !StringUtil.Xh(GetConnectionProperty("OAuthEncryptKey"));
      string expected;
      if (hasEncryptKey)
      {
        expected = "AES256PKNEW";
      }
      else if (encryptOAuthSettings)
      {
        expected = "PASSWORD";
      }
      else
      {
        expected = null;
      }

      return !StringUtil.sx(expected, cipherName[0]);
    }

    private bool IsOAuthScheme(string authScheme)
    {
      return StringUtil.sh(OAuthSchemes, authScheme) > -1;
    }
  }

  /// <summary>
  /// Holds a signed value as a digit string times ten to the power exponent, with the sign kept
  /// apart.
  /// </summary>
  public class ScientificNumber {

    public ScientificNumber(string digitText, int exponent, bool positive)
    {
      this.digits = new DigitString(digitText);
      this.exponent = exponent;
      this.positive = positive;
    }

    public int GetScale()
    {
      return exponent;
    }

    /// <summary>
    /// Counts digits needed with no exponent. Digits "123", exponent -5 gives 5 (0.00123); exponent
    /// -2 gives 3 (1.23); exponent 2 gives 5 (12300).
    /// </summary>
    public int GetLength()
    {
      int length = this.digits.ToString().Length;
      int result;
      if (exponent < 0)
      {
        if (-exponent > length)
        {
          result = -exponent;
        }
        else
        {
          result = length;
        }
      }
      else
      {
        result = length + exponent;
      }

      return result;
    }

    public bool IsPositive()
    {
      return positive;
    }

    /// <summary>
    /// Digits "123", exponent -5, negative gives "-123E-5"; exponent 0 adds no E part.
    /// </summary>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      if (!positive)
      {
        builder.Append("-");
      }
      builder.Append(this.digits.ToString());
      if (exponent != 0)
      {
        if (exponent > 0)
        {
          builder.Append("E+");
          builder.Append(exponent);
        }
        else
        {
          builder.Append("E-");
          builder.Append(-exponent);
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Precision 0 or less gives 0; a value whose GetLength fits is parsed whole, and a longer one
    /// is rebuilt from at most precision digits. For digits "123456", exponent -2, precision 5:
    /// GetLength 6 exceeds 5, pointPosition is 4, and the last branch of the digits-straddle case
    /// runs.
    /// </summary>
    public decimal ToDecimal(int precision)
    {
      string integerPart, fractionPart, digitText;
      int pointPosition;
      string text;
      decimal result;
      if (precision <= 0)
      {
        result = new decimal(0);
      }
      else if (GetLength() > precision)
      {
        digitText = this.digits.ToString();
        // pointPosition counts digits before the decimal point; it is 0 or less when the point
        // lies left of all digits.
        pointPosition = digitText.Length + GetScale();
        // The point lies left of every digit, so the integer part is 0 and the leading zeros count
        // toward precision.
        if (pointPosition <= 0)
        {
          integerPart = "0";
          if (precision <= -pointPosition)
          {
            fractionPart = "0";
          }
          else if (precision >= digitText.Length + -pointPosition)
          {
            fractionPart = Zeros(-pointPosition) + digitText;
          }
          else
          {
            fractionPart = Zeros(-pointPosition) + StringUtil2.U(digitText, 0, precision - -pointPosition);
          }
        }
        else if (pointPosition >= digitText.Length)
        {
          fractionPart = "0";
          if (precision <= digitText.Length)
          {
            integerPart = digitText.Length == precision ? digitText : StringUtil2.U(digitText, 0, precision);
          }
          else if (precision >= pointPosition)
          {
            integerPart = pointPosition == digitText.Length ? digitText : digitText + Zeros(pointPosition - digitText.Length);
          }
          else
          {
            integerPart = digitText + Zeros(precision - digitText.Length);
          }
        }
        else
        {
          // The point falls inside the digit string, splitting it into integer and fraction parts.
          if (precision <= pointPosition)
          {
            integerPart = StringUtil2.U(digitText, 0, pointPosition == precision ? pointPosition : precision);
            fractionPart = "0";
          }
          else if (precision >= digitText.Length)
          {
            integerPart = StringUtil2.U(digitText, 0, pointPosition);
            fractionPart = StringUtil2.U(digitText, pointPosition, digitText.Length);
          }
          else
          {
            integerPart = StringUtil2.U(digitText, 0, pointPosition);
            fractionPart = StringUtil2.U(digitText, pointPosition, precision);
          }
        }

        text = (this.IsPositive() ? "" : "-") + integerPart + "." + fractionPart;
        result = decimal.Parse(text, CultureInfo.InvariantCulture);
      }
      else
      {
        // NumberStyles.Any includes AllowExponent, so the E-notation from ToString parses
        // directly.
        text = ToString();
        result = decimal.Parse(text, NumberStyles.Any);
      }

      return result;
    }

    /// <summary>
    /// Returns count zeros, and an empty string for 0 or less.
    /// </summary>
    private string Zeros(int count)
    {
      StringBuilder builder = new StringBuilder();
      while (count-- > 0)
      {
        builder.Append('0');
      }
      return builder.ToString();
    }

    private int exponent;
    private bool positive;
    private DigitString digits;
  }

  /// <summary>
  /// Base for converters that turn a column of a row into a StreamWrapper for a given connection.
  /// </summary>
  internal abstract class ColumnConverter : IValueReader {

    public abstract StreamWrapper ConvertValue(DataConnection connection, EvdeFen.Sql.ColumnInfo column, IValueNode row);

    protected ColumnConverter()
    {
    }
  }

  /// <summary>
  /// Pairs each source column with the target column at the same index, recording the reader
  /// ordinal, lowercase target name and column metadata in parallel arrays.
  /// </summary>
  internal class ColumnMapping {

    public readonly EvdeFen.Sql.ColumnInfo[] ColumnInfos;

    public readonly int[] Ordinals;

    public readonly string[] ColumnNames;

    public readonly string[] LowerCaseNames;

    /// <summary>
    /// Wraps every column name of columnInfos as a general column of the table, in collection
    /// order.
    /// </summary>
    private static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> BuildColumns(EvdeFen.Sql.SqlTable table, ColumnInfoCollection columns)
    {
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> result = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
      for (int index = 0; index < columns.Count(); index++)
      {
        result.Add(new EvdeFen.Sql.SqlGeneralColumn(table, columns.ColumnNameAt(index)));
      }
      return result;
    }

    public ColumnMapping(DataReaderBase reader, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> targetColumns, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.IDataConnection connection) : this(reader, sourceColumns, targetColumns, table, connection, false)
    {
    }

    public ColumnMapping(DataReaderBase reader, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> targetColumns, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.IDataConnection connection, bool lookupByOrdinal) : this(reader, sourceColumns, targetColumns, table, null, connection, lookupByOrdinal)
    {
    }

    /// <summary>
    /// Each source index i is paired with target i, so targetColumns must hold at least as many
    /// entries as sourceColumns.
    /// </summary>
    public ColumnMapping(DataReaderBase reader, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> targetColumns, EvdeFen.Sql.SqlTable table, ColumnInfoCollection columnInfos, EvdeFen.Sql.IDataConnection connection, bool lookupByOrdinal)
    {
      // With a table and no metadata given, the column set is fetched from the connection by
      // catalog, schema and name.
      if (table != null && columnInfos == null)
      {
        columnInfos = DataConnectionHelper.ListColumnSet(connection, table.GetCatalog(), table.GetSchema(), table.GetName());
      }

      if (targetColumns.Size() == 0 && columnInfos != null)
      {
        // An empty target list means every column of the table, in the order columnInfos lists
        // them.
        targetColumns = BuildColumns(table, columnInfos);
      }

      ColumnNames = new string[sourceColumns.Size()];
      ColumnInfos = new EvdeFen.Sql.ColumnInfo[targetColumns.Size()];
      LowerCaseNames = new string[targetColumns.Size()];
      Ordinals = new int[targetColumns.Size()];
      // OnInitialize runs after the arrays exist but before any slot is filled;
      // OnColumnInitialized runs once slot index is complete.
      this.OnInitialize();
      for (int index = 0; index < sourceColumns.Size(); index++)
      {
        ColumnNames[index] = sourceColumns.Get(index).GetColumnName();
        // Ordinals are looked up by the lowercase source name.
        Ordinals[index] = reader.GetOrdinal(ColumnNames[index].ToLower());
        LowerCaseNames[index] = targetColumns.Get(index).GetColumnName().ToLower();
        if (columnInfos != null)
        {
          // Lookup by ordinal leaves columnInfos unchanged and stores null when the name is not
          // found; otherwise RemoveItem takes the entry out of the passed collection.
          if (lookupByOrdinal)
          {
            int ordinal = columnInfos.FindOrdinal(targetColumns.Get(index).GetColumnName(), null);
            ColumnInfos[index] = ordinal == -1 ? null : columnInfos.ColumnAt(ordinal);
          }
          else
          {
            ColumnInfos[index] = columnInfos.RemoveItem(targetColumns.Get(index).GetColumnName());
          }
        }

        this.OnColumnInitialized(index);
      }
    }

    public virtual void OnInitialize()
    {
    }

    public virtual void OnColumnInitialized(int index)
    {
    }
  }

  /// <summary>
  /// Row reader contract used by ColumnMapping, which resolves column positions through GetOrdinal
  /// with lowercase names.
  /// </summary>
  internal abstract class DataReaderBase {

    public abstract string[] GetColumnNames();

    public abstract int GetFieldCount();

    public abstract bool IsNullAt(int index);

    public abstract string GetStringAt(int index);

    public abstract int GetBytes(int index, byte[] buffer, int offset, int length);

    public abstract bool Read();

    public abstract void Close();

    public abstract int GetOrdinal(string name);

    protected DataReaderBase()
    {
    }
  }
}
