/*
 * Wraps each connection call on E with credential upkeep. Before forwarding, EnsureAuthenticated
 * or RefreshIfNeeded asks ShouldRefresh, which returns k.f(bbp). When that holds,
 * RefreshCredentials reloads stored credentials and classifies them with GetCredentialState. If
 * they are not valid, it requests a token through RequestToken and ApplyToken and saves it with
 * PersistCredentials. All credential state lives as connection properties on bbp, so the token
 * store, the expiry check and the forwarded calls read the same values. When a forwarded call
 * fails with an authentication error, most methods mark the expiry stale and call themselves again
 * so the repeated pass refreshes first.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
    internal partial class CredentialConnection : ProviderFactory, INextPageWatcher {
        /// <summary>
        /// With E null the answer is true and nothing is forwarded, but credentials are still
        /// checked first.
        /// </summary>
        public override bool GetAutoCommit() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                return (E == null) ? true : E.GetAutoCommit();
            } catch (ResolverException ex) {
                // When StringUtil.vt accepts the exception against AuthenticationException and
                // k.f(bbp) is true, credentialsexpiresin is set to "1" and the call repeats; any
                // other exception is rethrown unchanged. With a token and timestamp present, "1"
                // gives GetCredentialState a limit of 1000, and 1000 minus any non-negative
                // elapsed value is under 10000. The state then cannot be valid: it is
                // close_to_expiring below 3000 elapsed and expired_but_expiresin_exists after.
                // This makes the repeated call's EnsureAuthenticated refresh, unless reloaded
                // persisted values replace it.
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetAutoCommit();
                }
                throw;
            }
        }
        /// <summary>
        /// Forwards only when E is set; with E null it returns without effect after the credential
        /// check, as do the transaction and isolation setters below.
        /// </summary>
        public override void SetAutoCommit(bool autoCommit) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    E.SetAutoCommit(autoCommit);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    SetAutoCommit(autoCommit);
                } else {
                    throw;
                }
            }
        }
        public override void BeginTransaction() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    E.BeginTransaction();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    BeginTransaction();
                } else {
                    throw;
                }
            }
        }
        public override void CommitTransaction() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    E.CommitTransaction();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    CommitTransaction();
                } else {
                    throw;
                }
            }
        }
        public override void RollbackTransaction() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    E.RollbackTransaction();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    RollbackTransaction();
                } else {
                    throw;
                }
            }
        }
        public override int GetIsolationLevel() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetIsolationLevel();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetIsolationLevel();
                }
                throw;
            }
            // Reached only when E is null, because every forwarded path inside the try either
            // returns or throws.
            return -1;
        }
        public override void SetIsolationLevel(int level) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    E.SetIsolationLevel(level);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    SetIsolationLevel(level);
                } else {
                    throw;
                }
            }
        }
        public override void Reset() {
        }
        /// <summary>
        /// Unlike most methods here, exceptions from E.GetCatalogs are not caught, so an
        /// authentication failure propagates without forcing a refresh and repeating; GetSchemas
        /// behaves the same way.
        /// </summary>
        public override CatalogInfo[] GetCatalogs() {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            if (E != null) {
                return E.GetCatalogs();
            }
            return new CatalogInfo[0];
        }
        public override SchemaInfo[] GetSchemas(string catalog) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            if (E != null) {
                return E.GetSchemas(catalog);
            }
            return new SchemaInfo[0];
        }
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetTables(catalog, schema, table, types);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetTables(catalog, schema, table, types);
                }
                throw;
            }
            return new TableInfo[0];
        }
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetColumns(catalog, schema, table);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetColumns(catalog, schema, table);
                }
                throw;
            }
            return new ColumnInfo[0];
        }
        /// <summary>
        /// Calls E directly without EnsureAuthenticated or the retry handling, and gives null
        /// rather than an empty array when E is null, so callers must check for null.
        /// </summary>
        public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int scope) {
            if (E != null) {
                return E.GetForeignKeys(catalog, schema, table, scope);
            }
            return null;
        }
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetIndexes(catalog, schema, table);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetIndexes(catalog, schema, table);
                }
                throw;
            }
            return new IndexInfo[0];
        }
        public override SpInfo[] GetProcedures(string catalog, string schema, string name) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetProcedures(catalog, schema, name);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetProcedures(catalog, schema, name);
                }
                throw;
            }
            return new SpInfo[0];
        }
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string name) {
            this.EnsureAuthenticated(CommandBehavior2.refresh_metadata);
            try {
                if (E != null) {
                    return E.GetProcedureParameters(catalog, schema, name);
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetProcedureParameters(catalog, schema, name);
                }
                throw;
            }
            return new SpParameterInfo[0];
        }
        public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection qParams, int resultSetType) {
            // Uses reinitialize_for_next_operation where metadata calls use refresh_metadata;
            // EnsureAuthenticated treats both alike, because only skip_refresh bypasses the
            // refresh.
            this.EnsureAuthenticated(CommandBehavior2.reinitialize_for_next_operation);
            try {
                if (E != null) {
                    IResultSet nr = this.E.ExecuteQuery(stmt, qParams, resultSetType);
                    // Registers this connection as the result's INextPageWatcher, giving the
                    // result set a path back to OnNextPage here while it pages.
                    nr.AddNextPageWatcher(this);
                    return nr;
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return ExecuteQuery(stmt, qParams, resultSetType);
                }
                throw;
            }
            return null;
        }
        public override void TestConnection() {
            this.EnsureAuthenticated(CommandBehavior2.reinitialize_for_next_operation);
            try {
                if (E != null) {
                    E.TestConnection();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    TestConnection();
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// RefreshIfNeeded refreshes under the same condition as EnsureAuthenticated with any value
        /// other than skip_refresh.
        /// </summary>
        public override void Connect() {
            this.RefreshIfNeeded();
            try {
                if (E != null) {
                    E.Connect();
                }
            } catch (ResolverException ex) {
                if (StringUtil.vt(ex, typeof(AuthenticationException)) && this.k.f(bbp)) {
                    bbp.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    Connect();
                } else {
                    throw;
                }
            }
        }
        /// <summary>
        /// No credential check precedes disconnecting, and exceptions from E.Disconnect are not
        /// caught.
        /// </summary>
        public override void Disconnect() {
            if (E != null) {
                E.Disconnect();
            }
        }
        public void RefreshIfNeeded() {
            if (this.ShouldRefresh()) {
                this.RefreshCredentials();
            }
        }
        /// <summary>
        /// After base.OnNextPage runs, credentials are refreshed whenever k.f(bbp) holds, so a
        /// paged read can refresh between pages.
        /// </summary>
        public override void OnNextPage(object req) {
            base.OnNextPage(req);
            if (this.k.f(bbp)) {
                this.RefreshCredentials();
            }
        }
        public void OnPageEnd(PageInfo pageInfo) {
        }
        /// <summary>
        /// Only skip_refresh suppresses the check; every other value refreshes when ShouldRefresh
        /// returns true.
        /// </summary>
        public void EnsureAuthenticated(CommandBehavior2 paramInt) {
            if (paramInt != CommandBehavior2.skip_refresh && this.ShouldRefresh()) {
                this.RefreshCredentials();
            }
        }
        private bool ShouldRefresh() {
            bool i = this.k.f(bbp);
            return i;
        }
        /// <summary>
        /// A null store, a missing or empty "credentials" entry, or a swallowed read error leaves
        /// bbp's properties unchanged.
        /// </summary>
        private void LoadPersistedCredentials(IKeyValueStore fileTransfer) {
            if (fileTransfer == null) {
                return;
            }
            string credsRaw = null;
            try {
                credsRaw = fileTransfer.ReadToken2("credentials");
            } catch (System.Exception e) {
                // Read errors become a CredentialsException only when R is true; otherwise
                // credsRaw stays null and nothing is loaded.
                if (R) {
                    throw MessageFormatter.J("CredentialsException", "An error was encountered when reading the credentials file: [{0}]", e, StringUtil.Pd(e));
                }
            }
            if (!StringUtil.IsEmpty(credsRaw)) {
                string encryptionKey = GetProperty("OAuthEncryptKey");
                string[] arrayPropertyNames = new string[1];
                TypedHashtable<string, string> parsedProps = OAuthManager.DecryptSettings(credsRaw, encryptionKey, arrayPropertyNames);
                IHolder e;
                // Every decrypted name is written to bbp, so stored values replace in-memory ones
                // of the same name, including a retry's credentialsexpiresin if the stored set has
                // it.
                for (e = parsedProps.GetKeyCollection(); e.lj(); ) {
                    string parsedPropName = (string) e.lQ();
                    bbp.SetConnectionPropertyValue(parsedPropName, parsedProps.Get(parsedPropName));
                }
            }
        }
        private void PersistCredentials(IKeyValueStore fileTransfer) {
            if (fileTransfer == null) {
                return;
            }
            string encryptionKey = GetProperty("OAuthEncryptKey");
            Cipher enc = null;
            // A cipher is built when bbr is true or OAuthEncryptKey is non-empty, so with bbr true
            // it is built even with an empty key.
            if (bbr || !StringUtil.IsEmpty(encryptionKey)) {
                enc = OAuthManager.CreateCipher("AES256PKNEW", encryptionKey);
            }
            string credentials = this.SerializeCredentials();
            if (enc != null) {
                try {
                    // The stored form is "encrypted:", then enc.sA(), a colon, and enc.sW of the
                    // serialized text; enc.sl() sits in finally so it runs even when sW throws.
                    credentials = "encrypted:" + enc.sA() + ":" + enc.sW(credentials);
                } finally {
                    enc.sl();
                }
            }
            try {
                // Empty text is not written; encrypted text always carries the prefix, so this
                // only skips the unencrypted empty case. Write errors follow the same R rule as
                // reads.
                if (credentials.Length > 0) {
                    fileTransfer.WriteToken2("credentials", credentials);
                }
            } catch (System.Exception e) {
                if (R) {
                    throw MessageFormatter.J("CredentialsException", "An error was encountered when writing the credentials file to disk: [{0}]", e, StringUtil.Pd(e));
                }
            }
        }
        /// <summary>
        ///  Retrieve the credentials file properties as a serialized string.
        /// </summary>
        /// <returns> the serialized properties, one name=value pair per line </returns>
        private string SerializeCredentials() {
            string crlf = System.Environment.NewLine;
            TextBuffer buffer = new TextBuffer();
            for (IHolder keyIterator = bbs.g(); keyIterator.lj(); ) {
                string prop = (string) keyIterator.lQ();
                // Properties with empty values (GetProperty maps null to "") are omitted, so
                // LoadPersistedCredentials will not restore them.
                if (!StringUtil.IsEmpty(GetProperty(prop))) {
                    buffer.lz(prop).lz("=").lz(GetProperty(prop)).lz(crlf);
                }
            }
            return buffer.ToString();
        }
        /// <summary>
        /// Reloads the persisted credentials and, when they are not valid, obtains or refreshes them
        /// while holding the lock on the credentials store, then applies the stored token values.
        /// </summary>
        public void RefreshCredentials() {
            // l is assigned in the static constructor, so this lock is shared by every instance
            // and only one refresh runs at a time across them.
            lock (l) {
                IKeyValueStore fileTransfer = bbp.GetTokenStore();
                this.LoadPersistedCredentials(fileTransfer);
                // The first classification happens without the store lock, so the valid case costs
                // only a read and a check.
                CredentialState credentialState = GetCredentialState();
                if (credentialState != CredentialState.credentials_valid) {
                    if (fileTransfer != null) {
                        // The wait for the store lock is the timeout times 1000; for example,
                        // GetTimeout() 30 gives 30000.
                        int fileLockWaitMaxTimeMillis = bbp.GetTimeout() * 1000;
                        int fileLockWaitIntervalMillis = StringUtil.eD(GetProperty("CredentialFileLeaseTime"), 2000);
                        fileTransfer.AcquireLock2("credentials", fileLockWaitMaxTimeMillis);
                        try {
                            // Credentials are read and classified again once the lock is held,
                            // because the store may have changed since the unlocked check.
                            LoadPersistedCredentials(fileTransfer);
                            credentialState = GetCredentialState();
                            // For a close-to-expiring or expiry-less state with a positive
                            // fileLockWaitIntervalMillis (from CredentialFileLeaseTime via
                            // StringUtil.eD with 2000), the loop calls StringUtil.k(bbq, 50, true)
                            // until Clock.H() has advanced that far past its start.
                            if (((credentialState == CredentialState.credentials_close_to_expiring) || (credentialState == CredentialState.expiresin_missing))
                                    && (fileLockWaitIntervalMillis > 0)) {
                                long time = Clock.H();
                                while ((Clock.H() - time) < fileLockWaitIntervalMillis) {
                                    StringUtil.k(CredentialConnection.bbq, 50, true);
                                }
                            }
                            if (credentialState != CredentialState.credentials_valid) {
                                this.ObtainOrRefreshCredentials(credentialState, fileTransfer);
                            }
                        } finally {
                            // Release is in finally, so an exception from obtaining, refreshing or
                            // persisting does not leave the store lock held.
                            fileTransfer.ReleaseLock2("credentials");
                        }
                    } else {
                        // Without a store, credentials are obtained or refreshed directly and the
                        // method returns, skipping the token-pair application below.
                        this.ObtainOrRefreshCredentials(credentialState, fileTransfer);
                        return;
                    }
                }
                // Each entry of _persist_credentialstoken becomes its own connection property on
                // every pass that reaches here, including the already-valid case.
                string connectionProp = GetProperty("_persist_credentialstoken");
                if (connectionProp.Length > 0) {
                    string[] tokens = StringUtil.ko(connectionProp, true, ';');
                    string[] tokenArray = tokens;
                    int count = tokenArray.Length;
                    for (int index = 0; index < count; ++index) {
                        string token = tokenArray[index];
                        // Entries are divided at their first '='; for an entry with no '=',
                        // IndexOf gives -1, so the name call gets end -1 and the value call gets
                        // start 0.
                        string tokenName = NameEquality.p(token, 0, token.IndexOf('='));
                        string tokenValue = NameEquality.u(token, token.IndexOf('=') + 1);
                        bbp.SetConnectionPropertyValue(tokenName, tokenValue);
                    }
                }
            }
        }
        /// <summary>
        /// With no token, a new one is obtained. An expired or close-to-expiring token is refreshed
        /// when k.e() is non-null and otherwise obtained anew. Every state except expiresin_missing
        /// then persists.
        /// </summary>
        private void ObtainOrRefreshCredentials(CredentialState state, IKeyValueStore fileTransfer) {
            if (state == CredentialState.no_credentials_at_all) {
                this.ObtainNewToken();
            } else if ((state == CredentialState.credentials_expired_but_expiresin_exists) || (state == CredentialState.credentials_close_to_expiring)) {
                if (this.k.e() != null) {
                    this.RefreshOrObtainToken();
                } else {
                    this.ObtainNewToken();
                }
            } else if (state == CredentialState.expiresin_missing) {
                // Missing expiry data returns before PersistCredentials, so nothing is requested
                // or saved for that state.
                return;
            }
            this.PersistCredentials(fileTransfer);
        }
        /// <summary>
        /// Any exception from refreshing is logged at level 1 and followed by ObtainNewToken, so a
        /// failure surfaces only if obtaining a new token also fails.
        /// </summary>
        private void RefreshOrObtainToken() {
            try {
                this.RefreshToken();
            } catch (System.Exception e) {
                bbp.WriteLogException(e, 1);
                this.bbp.WriteLog("Failed refreshing access token, attempting to get a new token.", 1, "AUTH", "Messag");
                this.ObtainNewToken();
            }
        }
        private string GetCredentialsToken() {
            string credentialsToken = GetProperty("_persist_credentialstoken");
            return credentialsToken;
        }
        /// <summary>
        /// The in-memory credentialsexpiresin wins, which lets a retry's "1" take effect. When it
        /// is empty, _persist_expiresin is copied into it, so later reads take the first branch.
        /// </summary>
        private string GetExpiresIn() {
            string expiresIn = GetProperty("credentialsexpiresin");
            if (expiresIn.Length <= 0) {
                expiresIn = GetProperty("_persist_expiresin");
                bbp.SetConnectionPropertyValue("credentialsexpiresin", expiresIn);
            }
            return expiresIn;
        }
        /// <summary>
        /// Null from bbp becomes "", so callers test Length without null checks.
        /// </summary>
        private string GetProperty(string param) {
            string val = bbp.GetConnectionProperty(param);
            return (val == null) ? "" : val;
        }
        private void ObtainNewToken() {
            RequestToken(this.k.J());
        }
        private void RefreshToken() {
            RequestToken(this.k.e());
        }
        private void RequestToken(IDescriber tokenHandler) {
            ItemList<ResultRow> containers = null;
            // The timestamp is stored before the request, so GetCredentialState measures expiry
            // from the start of the request.
            bbp.SetConnectionProperty("_persist_credentials_timestamp", "" + Clock.H());
            containers = this.n(null, null, null, 0, tokenHandler, new ParameterMap(), 0, CommandBehavior2.reinitialize_for_next_operation);
            // Only when containers.MW() is above zero is the row from containers.sV(0) applied;
            // otherwise properties keep their earlier values apart from the new timestamp.
            if (containers.MW() > 0) {
                this.ApplyToken(containers.sV(0));
            }
        }
        /// <summary>
        /// For each name from bbs, the row is read under bbs.p of that name, and non-empty values
        /// are set under both names. A credentialstoken value instead goes under the bbs name and
        /// is then divided into ';' name=value entries, each set as its own property.
        /// </summary>
        private void ApplyToken(ResultRow token) {
            for (IHolder propertyIterator = bbs.g(); propertyIterator.lj(); ) {
                string property = (string) propertyIterator.lQ();
                string localName = bbs.p(property);
                string value = token.lC(localName);
                if (!StringUtil.IsEmpty(value)) {
                    bbp.SetConnectionPropertyValue(property, value);
                    if (!"credentialstoken".Equals(localName)) {
                        bbp.SetConnectionPropertyValue(localName, value);
                    } else {
                        string[] tokens = StringUtil.ko(value, true, ';');
                        foreach (string pair in tokens) {
                            string tokenName = NameEquality.p(pair, 0, pair.IndexOf('='));
                            string tokenValue = NameEquality.u(pair, pair.IndexOf('=') + 1);
                            bbp.SetConnectionPropertyValue(tokenName, tokenValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The checks run in order. No token means no_credentials_at_all. A missing expiry or
        /// timestamp means expiresin_missing. An expiry of -1 means valid regardless of age;
        /// otherwise elapsed time decides.
        /// </summary>
        protected internal virtual CredentialState GetCredentialState() {
            if (this.GetCredentialsToken().Length <= 0) {
                return CredentialState.no_credentials_at_all;
            }
            string expiresInRaw = this.GetExpiresIn();
            string timestampRaw = this.GetProperty("_persist_credentials_timestamp");
            if (expiresInRaw.Length <= 0 || timestampRaw.Length <= 0) {
                return CredentialState.expiresin_missing;
            }
            // A non-numeric stored value makes long.Parse throw FormatException here.
            long expiresIn = long.Parse(expiresInRaw);
            if (expiresIn == -1) {
                return CredentialState.credentials_valid;
            }
            long timestamp = long.Parse(timestampRaw);
            long sinceTimestamp = Clock.H() - timestamp;
            long expiresinMillis = (expiresIn) * 1000;
            // The state is valid while elapsed is at most 90% of the limit and more than 10000
            // remains. Otherwise it is close_to_expiring until 2000 past the limit, then expired.
            // For example, expiresIn 3600 gives 3600000: elapsed 3000000 is valid, 3300000 (over
            // 3240000) is close_to_expiring, and 3700000 (past 3602000) is
            // expired_but_expiresin_exists. Any expiresIn below 10 is never valid for non-negative
            // elapsed.
            return (sinceTimestamp > expiresinMillis * 0.9 || expiresinMillis - sinceTimestamp < (long)10000) ? (sinceTimestamp < expiresinMillis + (long)2000 ? CredentialState.credentials_close_to_expiring : CredentialState.credentials_expired_but_expiresin_exists) : CredentialState.credentials_valid;
        }
        /// <summary>
        /// Assignment here makes bbq, V and l static and shared by every CredentialConnection; l
        /// guards RefreshCredentials and bbq is passed to StringUtil.k during the lease wait.
        /// </summary>
        static CredentialConnection() {
            bbq = new object();
            V = new TypedHashtable<string, string>();
            l = new object();
        }
    }
}
