/*
 * Wraps a next data-access layer and keeps OAuth-style credentials current around the calls made
 * to it. Most public operations first call EnsureAuthorized. When authRequests reports auth
 * enabled, that runs RefreshCredentialsLocked, which reloads persisted credentials from the
 * connection's token store and grades them with GetAuthState. If they are not AUTHORIZED, it
 * requests or refreshes a token through ExecuteAuthRequest, copies the result into connection
 * values and writes it back with SaveCredentials. When a forwarded call fails with an
 * expired-token error, the wrapper shortens the expiry and calls itself again, so the refresh path
 * runs before the retry.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Threading;
using SqlFunctions;

namespace SqlFunctions
{
    internal partial class PersistentAuthConnection : DataAccessBase3, INextPageWatcher
    {
        /// <summary>
        /// Timing handle shared by every instance, waited on in 50 ms slices while
        /// RefreshCredentialsLocked sits out the lease time.
        /// </summary>
        private static object leaseWaitLock;
        private static TypedHashtable<string, string> sharedSettings;
        /// <summary>
        /// Static monitor held by RefreshCredentialsLocked, so the load, grade and renew sequence
        /// runs on one thread at a time across every instance in the process.
        /// </summary>
        private static object refreshLock;

        static PersistentAuthConnection()
        {
            leaseWaitLock = new object();
            sharedSettings = new TypedHashtable<string, string>();
            refreshLock = new object();
        }

        /// <summary>
        /// Forwards to NextAccess after the authorization check; with no NextAccess the answer is
        /// true.
        /// </summary>
        public override bool GetAutoCommit()
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetAutoCommit();
                }
            }
            catch (LogException ex)
            {
                // Only an expired-token error on an auth-enabled connection is retried, and
                // anything else is rethrown unchanged. The retry is a recursive call, so it passes
                // through EnsureAuthorized again.
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    // Once GetExpiresIn reads this back, GetAuthState sees a 1000 ms lifetime.
                    // Because 1000 minus any non-negative elapsed time is under 10000, the state
                    // becomes NEEDS_REFRESH (elapsed under 3000 ms) or EXPIRED, so the recursive
                    // call renews the token instead of reusing it.
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetAutoCommit();
                }
                throw;
            }
            return true;
        }

        public override void SetAutoCommit(bool autoCommit)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.SetAutoCommit(autoCommit);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    SetAutoCommit(autoCommit);
                    return;
                }
                throw;
            }
        }

        public override void BeginTransaction()
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.BeginTransaction();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    BeginTransaction();
                    return;
                }
                throw;
            }
        }

        public override void CommitTransaction()
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.CommitTransaction();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    CommitTransaction();
                    return;
                }
                throw;
            }
        }

        public override void RollbackTransaction()
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.RollbackTransaction();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    RollbackTransaction();
                    return;
                }
                throw;
            }
        }

        public override int GetIsolationLevel()
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetIsolationLevel();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetIsolationLevel();
                }
                throw;
            }
            // With no NextAccess the level reported is -1.
            return -1;
        }

        public override void SetIsolationLevel(int level)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.SetIsolationLevel(level);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    SetIsolationLevel(level);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Does nothing and is not forwarded to NextAccess.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Checks authorization but, unlike GetTables, has no expired-token retry, so such an error
        /// reaches the caller; with no NextAccess an empty array is returned.
        /// </summary>
        public override CatalogInfo[] GetCatalogs()
        {
            EnsureAuthorized(AccessMode.Metadata);
            CatalogInfo[] result;
            if (NextAccess != null)
            {
                result = NextAccess.GetCatalogs();
            }
            else
            {
                result = new CatalogInfo[0];
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetCatalogs: no retry, and an empty array without NextAccess.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            EnsureAuthorized(AccessMode.Metadata);
            SchemaInfo[] result;
            if (NextAccess != null)
            {
                result = NextAccess.GetSchemas(catalog);
            }
            else
            {
                result = new SchemaInfo[0];
            }
            return result;
        }

        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetTables(catalog, schema, table, tableTypes);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetTables(catalog, schema, table, tableTypes);
                }
                throw;
            }
            // Empty array, not null, when there is no NextAccess.
            return new TableInfo[0];
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetColumns(catalog, schema, table);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetColumns(catalog, schema, table);
                }
                throw;
            }
            return new ColumnInfo[0];
        }

        /// <summary>
        /// Unlike the neighboring metadata calls, this runs no authorization check or expired-token
        /// retry, and it returns null rather than an empty array when there is no NextAccess.
        /// </summary>
        public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int mode)
        {
            ForeignKeyInfo[] result;
            if (NextAccess != null)
            {
                result = NextAccess.GetForeignKeys(catalog, schema, table, mode);
            }
            else
            {
                result = null;
            }
            return result;
        }

        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetIndexes(catalog, schema, table);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetIndexes(catalog, schema, table);
                }
                throw;
            }
            return new IndexInfo[0];
        }

        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetProcedures(catalog, schema, procedure);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetProcedures(catalog, schema, procedure);
                }
                throw;
            }
            return new SpInfo[0];
        }

        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            EnsureAuthorized(AccessMode.Metadata);
            try
            {
                if (NextAccess != null)
                {
                    return NextAccess.GetProcedureParameters(catalog, schema, procedure);
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return GetProcedureParameters(catalog, schema, procedure);
                }
                throw;
            }
            return new SpParameterInfo[0];
        }

        public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int timeout)
        {
            // Execute mode refreshes credentials just as Metadata does; only AccessMode.Internal
            // skips the refresh.
            EnsureAuthorized(AccessMode.Execute);
            try
            {
                if (NextAccess != null)
                {
                    IResultSet resultSet = NextAccess.ExecuteQuery(statement, parameters, timeout);
                    // Registering this connection as a watcher lets the result set call back into
                    // OnNextPage, which re-grades credentials between pages.
                    resultSet.AddNextPageWatcher(this);
                    return resultSet;
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    return ExecuteQuery(statement, parameters, timeout);
                }
                throw;
            }
            // Returns null, not an empty result set, when there is no NextAccess.
            return null;
        }

        public override void TestConnection()
        {
            EnsureAuthorized(AccessMode.Execute);
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.TestConnection();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    // Retried once; a second failure reaches the caller.
                    EnsureAuthorized(AccessMode.Execute);
                    if (NextAccess != null)
                    {
                        NextAccess.TestConnection();
                    }
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Calls GetMetadataBuilder instead of EnsureAuthorized; both refresh when auth is enabled,
        /// so credentials are graded before NextAccess connects, and a retry re-enters Connect.
        /// </summary>
        public override void Connect()
        {
            GetMetadataBuilder();
            try
            {
                if (NextAccess != null)
                {
                    NextAccess.Connect();
                }
            }
            catch (LogException ex)
            {
                if (StringUtil.IsInstanceOf(ex, typeof(OAuthExpiredException)) && authRequests.IsAuthEnabled(Connection))
                {
                    Connection.SetConnectionValue("credentialsexpiresin", "1");
                    Connect();
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Disconnects with no authorization check and no retry.
        /// </summary>
        public override void Disconnect()
        {
            if (NextAccess != null)
            {
                NextAccess.Disconnect();
            }
        }

        /// <summary>
        /// Builds nothing: it runs RefreshCredentialsLocked when auth is enabled, and serves as the
        /// check Connect makes before connecting.
        /// </summary>
        public void GetMetadataBuilder()
        {
            if (ShouldRefresh())
            {
                RefreshCredentialsLocked();
            }
        }

        /// <summary>
        /// After the base handling, runs the same refresh as EnsureAuthorized when auth is enabled,
        /// so each page is handled after the token has been graded again.
        /// </summary>
        public override void OnNextPage(object state)
        {
            base.OnNextPage(state);
            if (authRequests.IsAuthEnabled(Connection))
            {
                RefreshCredentialsLocked();
            }
        }

        /// <summary>
        /// No work is done when a page ends.
        /// </summary>
        public void OnPageEnd(PageInfo pageInfo)
        {
        }

        /// <summary>
        /// AccessMode.Internal bypasses the refresh, while every other mode goes through
        /// RefreshCredentialsLocked whenever auth is enabled. That method works on every call, not
        /// only near expiry: it reloads the store and grades the token each time.
        /// </summary>
        public void EnsureAuthorized(AccessMode mode)
        {
            if (mode != AccessMode.Internal && ShouldRefresh())
            {
                RefreshCredentialsLocked();
            }
        }

        /// <summary>
        /// The only trigger is whether auth is enabled for this connection; expiry is judged later,
        /// by GetAuthState.
        /// </summary>
        private bool ShouldRefresh()
        {
            return authRequests.IsAuthEnabled(Connection);
        }

        /// <summary>
        /// Reads the settings text from the store's credentials entry, decodes it with
        /// OAuthEncryptKey and copies every parsed key and value into the connection. A missing
        /// store or entry, an ignored read error or empty text leaves the connection unchanged.
        /// </summary>
        private void LoadCredentials(IKeyValueStore config)
        {
            if (config == null || !config.HasSetting("credentials"))
            {
                return;
            }
            string storedText = null;
            try
            {
                long start = Clock.CurrentTimeMillis();
                storedText = config.GetValue("credentials");
                long end = Clock.CurrentTimeMillis();
                // Timing of the store read, logged at level 4; the same pattern wraps the write
                // and the lease calls below.
                Connection.WriteLog("readToken operation took " + (end - start) + " ms", 4, "AUTH", "Messag");
            }
            catch (Exception ex)
            {
                // With ignoreCredentialErrors set, the failure is swallowed and storedText stays
                // null, so the empty check below returns.
                if (!ignoreCredentialErrors)
                {
                    throw ErrorFactory.Create("CredentialsException", "An error was encountered when reading the credentials file: [{0}]", ex, new object[] { StringUtil.GetMessage(ex) });
                }
            }
            if (StringUtil.IsNullOrEmpty(storedText))
            {
                return;
            }
            // Comes back as "" when OAuthEncryptKey is unset, because GetProperty maps null to
            // empty.
            string encryptKey = GetProperty("OAuthEncryptKey");
            string[] array = new string[1];
            TypedHashtable<string, string> settings = OAuthManager.ParseSettingsText(storedText, encryptKey, array);
            IValueSource enumerator = settings.GetKeyList();
            while (enumerator.HasNext())
            {
                string key = (string)enumerator.Next();
                Connection.SetConnectionValue(key, settings.GetItem(key));
            }
        }

        /// <summary>
        /// Writes SerializeCredentials output back to the same credentials entry LoadCredentials
        /// reads. The text is encrypted when encryptByDefault is set or OAuthEncryptKey is
        /// non-empty, and nothing is written when the store or the entry is missing.
        /// </summary>
        private void SaveCredentials(IKeyValueStore config)
        {
            if (config == null || !config.HasSetting("credentials"))
            {
                return;
            }
            string encryptKey = GetProperty("OAuthEncryptKey");
            CipherProvider cipher = null;
            if (encryptByDefault || !StringUtil.IsNullOrEmpty(encryptKey))
            {
                // With encryptByDefault set and no key configured, the encryptor receives the
                // empty key string.
                cipher = OAuthManager.CreateEncryptor("AES256PKNEW", encryptKey);
            }
            string content = SerializeCredentials();
            if (cipher != null)
            {
                try
                {
                    // Example: cipher name N and ciphertext X are stored as "encrypted:N:X".
                    content = "encrypted:" + cipher.GetCipherName() + ":" + cipher.Encrypt(content);
                }
                finally
                {
                    // Released in finally, so the cipher is freed even when Encrypt throws.
                    cipher.Release();
                }
            }
            try
            {
                // Only unencrypted content can be empty here, since the encrypted form always
                // carries its prefix; an empty serialization therefore skips the write only when
                // there is no cipher.
                if (content.Length <= 0)
                {
                    return;
                }
                long start = Clock.CurrentTimeMillis();
                config.SetValue("credentials", content);
                long end = Clock.CurrentTimeMillis();
                Connection.WriteLog("writeToken operation took " + (end - start) + " ms", 4, "AUTH", "Messag");
            }
            catch (Exception ex)
            {
                // Write errors follow the same ignoreCredentialErrors rule as reads.
                if (!ignoreCredentialErrors)
                {
                    throw ErrorFactory.Create("CredentialsException", "An error was encountered when writing the credentials file to disk: [{0}]", ex, new object[] { StringUtil.GetMessage(ex) });
                }
            }
        }

        /// <summary>
        /// Builds one name=value line for each propertyMap key whose connection property is
        /// non-empty, in the map's key order, ending each line with Environment.NewLine. For
        /// example, properties a=1 and an empty b give just "a=1" and a newline.
        /// </summary>
        private string SerializeCredentials()
        {
            SqlTextBuilder sb = new SqlTextBuilder();
            string newLine = Environment.NewLine;
            IValueSource enumerator = propertyMap.GetKeyList();
            while (enumerator.HasNext())
            {
                string current = (string)enumerator.Next();
                if (!StringUtil.IsNullOrEmpty(GetProperty(current)))
                {
                    sb.Append(current).Append("=").Append(GetProperty(current))
                        .Append(newLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads, grades and, when needed, renews credentials, then copies the stored token's
        /// key=value pairs into connection values. When the store has a credentials entry, renewal
        /// runs between store.SetNumber and store.Delete, which the log messages call acquireLock
        /// and releaseLock.
        /// </summary>
        public void RefreshCredentialsLocked()
        {
            object lockObject;
            // The monitor is static, so this whole sequence is exclusive across every instance in
            // the process.
            Monitor.Enter(lockObject = refreshLock);
            try
            {
                IKeyValueStore store = Connection.GetTokenStore();
                LoadCredentials(store);

                // An AUTHORIZED token skips straight to copying the token pairs, with no store
                // write.
                AuthorizeStatus status = GetAuthState();
                if (status != AuthorizeStatus.AUTHORIZED)
                {
                    // With no entry to lease, renewal runs at once; the return skips the
                    // token-copying step below, while finally still releases the monitor.
                    if (store == null || !store.HasSetting("credentials"))
                    {
                        ApplyAuthState(status, store);
                        return;
                    }
                    // Lock timeout in milliseconds, from GetTimeoutSeconds2; for example, 30 gives
                    // 30000, which is passed to SetNumber.
                    int lockTimeout = Connection.GetTimeoutSeconds2() * 1000;
                    // Lease time in milliseconds, with 2000 handed to ParseInt as its default.
                    int leaseTime = StringUtil.ParseInt(GetProperty("CredentialFileLeaseTime"), 2000);
                    long acquireStart = Clock.CurrentTimeMillis();
                    store.SetNumber("credentials", lockTimeout);
                    long acquireEnd = Clock.CurrentTimeMillis();
                    Connection.WriteLog("acquireLock operation took " + (acquireEnd - acquireStart) + " ms", 4, "AUTH", "Messag");
                    try
                    {
                        // Reloaded after taking the lease, so credentials written to the store in
                        // the meantime are graded instead of the ones read earlier.
                        LoadCredentials(store);
                        status = GetAuthState();
                        // For NEEDS_REFRESH or NEEDS_CREDENTIALS with a positive lease, the thread
                        // waits out the full lease while still holding it. The status is not
                        // graded again after the wait, so the decision below uses the state from
                        // before the wait.
                        if ((status == AuthorizeStatus.NEEDS_REFRESH || status == AuthorizeStatus.NEEDS_CREDENTIALS) && leaseTime > 0)
                        {
                            long leaseStart = Clock.CurrentTimeMillis();
                            // The default 2000 ms lease comes to about 40 waits of 50 ms each.
                            while (Clock.CurrentTimeMillis() - leaseStart < leaseTime)
                            {
                                StringUtil.Wait(leaseWaitLock, 50, true);
                            }
                        }
                        // NEEDS_CREDENTIALS also reaches ApplyAuthState, which returns without
                        // requesting or saving for that state.
                        if (status != AuthorizeStatus.AUTHORIZED)
                        {
                            ApplyAuthState(status, store);
                        }
                    }
                    finally
                    {
                        // Runs even if ApplyAuthState throws, so the entry set by SetNumber is
                        // deleted before the exception leaves.
                        long releaseStart = Clock.CurrentTimeMillis();
                        store.Delete("credentials");
                        long releaseEnd = Clock.CurrentTimeMillis();
                        Connection.WriteLog("releaseLock operation took " + (releaseEnd - releaseStart) + " ms", 4, "AUTH", "Messag");
                    }
                }
                // The stored token is a ';'-separated list of key=value pairs, and each pair is
                // split at its first '='. For example, "a=1;b=x=y" sets a to 1 and b to x=y.
                string token = GetProperty("_persist_credentialstoken");
                if (token.Length > 0)
                {
                    string[] array = StringUtil.Split(token, true, ';');
                    foreach (string entry in array)
                    {
                        string key = StringUtil2.Substring(entry, 0, entry.IndexOf('='));
                        string value = StringUtil2.Substring(entry, entry.IndexOf('=') + 1);
                        Connection.SetConnectionValue(key, value);
                    }
                }
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Turns a non-authorized status into an action. GENERATE requests a new token; EXPIRED and
        /// NEEDS_REFRESH refresh when authRequests offers a refresh request and otherwise request a
        /// new one. NEEDS_CREDENTIALS returns with no request and no save, and any other status
        /// requests nothing but still saves.
        /// </summary>
        private void ApplyAuthState(AuthorizeStatus status, IKeyValueStore config)
        {
            if (status == AuthorizeStatus.GENERATE)
            {
                RequestNewToken();
            }
            else if (status == AuthorizeStatus.EXPIRED || status == AuthorizeStatus.NEEDS_REFRESH)
            {
                if (authRequests.GetRefreshRequest() != null)
                {
                    RefreshOrRequestToken();
                }
                else
                {
                    RequestNewToken();
                }
            }
            else if (status == AuthorizeStatus.NEEDS_CREDENTIALS)
            {
                return;
            }
            // Saves the propertyMap properties as they stand after the request.
            SaveCredentials(config);
        }

        /// <summary>
        /// A failing refresh is reported at level 1 and replaced by a full token request; errors
        /// from that fallback propagate to the caller.
        /// </summary>
        private void RefreshOrRequestToken()
        {
            try
            {
                RefreshToken();
            }
            catch (Exception e)
            {
                Connection.HandleError(e, 1);
                Connection.WriteLog("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
                RequestNewToken();
            }
        }

        private string GetStoredToken()
        {
            return GetProperty("_persist_credentialstoken");
        }

        /// <summary>
        /// Prefers the live credentialsexpiresin value. When that is empty, it falls back to
        /// _persist_expiresin and copies it into credentialsexpiresin for later reads. Both can be
        /// empty, which GetAuthState treats as NEEDS_CREDENTIALS.
        /// </summary>
        private string GetExpiresIn()
        {
            string expiresIn = GetProperty("credentialsexpiresin");
            if (expiresIn.Length <= 0)
            {
                expiresIn = GetProperty("_persist_expiresin");
                Connection.SetConnectionValue("credentialsexpiresin", expiresIn);
            }
            return expiresIn;
        }

        /// <summary>
        /// Never returns null: an absent property reads as "", which is why callers test Length
        /// rather than null.
        /// </summary>
        private string GetProperty(string name)
        {
            string connectionProperty = Connection.GetConnectionProperty(name);
            return (connectionProperty == null) ? "" : connectionProperty;
        }

        private void RequestNewToken()
        {
            ExecuteAuthRequest(authRequests.GetTokenRequest());
        }

        /// <summary>
        /// Reached only when GetRefreshRequest is non-null, which ApplyAuthState checks first.
        /// </summary>
        private void RefreshToken()
        {
            ExecuteAuthRequest(authRequests.GetRefreshRequest());
        }

        /// <summary>
        /// Runs the token or refresh request text as a statement and stores the first returned row.
        /// </summary>
        private void ExecuteAuthRequest(ITextSource request)
        {
            IDataStatement dataStatement = null;
            SQLQuery query = null;
            QueryParameterCollection parameters = null;
            int commandTimeout = 0;
            // The timestamp is recorded before the request runs, so GetAuthState measures token
            // age from the start of the request. It is updated even when the request returns no
            // rows or throws.
            Connection.SetConnectionProperty("_persist_credentials_timestamp", "" + Clock.CurrentTimeMillis());
            // Runs in Execute mode with no statement, query or parameters, a timeout of 0 and an
            // empty column set, so the request text is the only input.
            RecordList<IValueNode> records = ExecuteStatement(dataStatement, query, parameters, commandTimeout, request, new ColumnCollection(), 0, AccessMode.Execute);
            // Rows after the first are ignored, and with no rows nothing is stored.
            if (records.CountItems() > 0)
            {
                StoreAuthResult(records.GetAt(0));
            }
        }

        /// <summary>
        /// For each propertyMap pair (connection property name to result column), copies a
        /// non-empty column value into the connection under the property name and also under the
        /// column name. The exception is the credentialstoken column, whose value is split into
        /// key=value pairs instead; for example, "a=1;b=2" sets the mapped property to the whole
        /// text, a to 1 and b to 2. Empty values leave existing settings alone.
        /// </summary>
        private void StoreAuthResult(IValueNode resultSet)
        {
            IValueSource enumerator = propertyMap.GetKeyList();
            while (enumerator.HasNext())
            {
                string propertyName = (string)enumerator.Next();
                string resultKey = propertyMap.GetItem(propertyName);
                string value = resultSet.GetValue(resultKey);
                if (!StringUtil.IsNullOrEmpty(value))
                {
                    Connection.SetConnectionValue(propertyName, value);
                    if ("credentialstoken".Equals(resultKey))
                    {
                        string[] array = StringUtil.Split(value, true, ';');
                        foreach (string entry in array)
                        {
                            string entryKey = StringUtil2.Substring(entry, 0, entry.IndexOf('='));
                            string entryValue = StringUtil2.Substring(entry, entry.IndexOf('=') + 1);
                            Connection.SetConnectionValue(entryKey, entryValue);
                        }
                    }
                    else
                    {
                        Connection.SetConnectionValue(resultKey, value);
                    }
                }
            }
        }

        /// <summary>
        /// Grades the token: GENERATE with no stored token, and NEEDS_CREDENTIALS when the expiry
        /// or the issue time is unknown. It returns AUTHORIZED for an expiry of -1 or outside the
        /// renewal window, NEEDS_REFRESH inside the window up to 2 s past expiry, and EXPIRED after
        /// that.
        /// </summary>
        protected internal virtual AuthorizeStatus GetAuthState()
        {
            if (GetStoredToken().Length <= 0)
            {
                return AuthorizeStatus.GENERATE;
            }
            string expiresIn = GetExpiresIn();
            string timestamp = GetProperty("_persist_credentials_timestamp");
            if (expiresIn.Length <= 0 || timestamp.Length <= 0)
            {
                return AuthorizeStatus.NEEDS_CREDENTIALS;
            }
            // long.Parse throws on non-numeric text, and the exception propagates to the caller.
            long expiresSeconds = long.Parse(expiresIn);
            // An expiry of -1 marks a token that never expires.
            if (expiresSeconds == -1)
            {
                return AuthorizeStatus.AUTHORIZED;
            }
            long issuedAt = long.Parse(timestamp);
            long now = Clock.CurrentTimeMillis();
            long elapsed = now - issuedAt;
            long lifetime = expiresSeconds * 1000;
            // The renewal window opens at 90% of the lifetime or when less than 10 s remain,
            // whichever comes first. For 3600, the lifetime is 3600000 ms and the window opens
            // after 3240000; for 60, it opens after 50000, since the 10 s rule comes before 54000.
            if (elapsed > lifetime * 0.9 || lifetime - elapsed < 10000)
            {
                // Up to 2 s past expiry still counts as refreshable. With 3600, an elapsed time of
                // 3601000 is NEEDS_REFRESH and 3602000 is EXPIRED.
                if (elapsed < lifetime + 2000)
                {
                    return AuthorizeStatus.NEEDS_REFRESH;
                }
                return AuthorizeStatus.EXPIRED;
            }
            return AuthorizeStatus.AUTHORIZED;
        }
    }
}
