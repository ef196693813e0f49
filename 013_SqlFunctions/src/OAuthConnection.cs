using System;

namespace SqlFunctions {
    internal partial class OAuthConnection : DataAccessBase2, EvdeFen.Sql.INextPageWatcher {

        //
        // Summary:
        //     Returns the automcommit state of the connection object.
        //
        // Returns:
        //     True if autocommit state is enabled else false
        public override bool GetAutoCommit() {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetAutoCommit();
                }
            } catch (TransientException) {
                // The retry happens only when this check passes. Otherwise the original
                // TransientException is rethrown unchanged.
                if (CredentialProvider.P(connectionProperties)) {
                    // Forcing credentialsexpiresin to "1" makes the next GetCredentialState see a
                    // one-second lifetime. Any stored timestamp then reads as EXPIRING or EXPIRED,
                    // so the recursive call below refreshes the token before retrying. The stored
                    // _persist_expiresin is left untouched.
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetAutoCommit();
                }

                throw;
            }

            // With no inner connection, autocommit is reported as on.
            return true;
        }

        //
        // Summary:
        //     Sets the autocommit property of the connection object.
        //
        // Parameters:
        //   autoCommit:
        //     true to enable autocommit and false to disable it.
        public override void SetAutoCommit(bool autoCommit) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    innerConnection.SetAutoCommit(autoCommit);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    SetAutoCommit(autoCommit);
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Starts a transaction
        public override void BeginTransaction() {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    innerConnection.BeginTransaction();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    BeginTransaction();
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Commits the transaction
        public override void CommitTransaction() {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    innerConnection.CommitTransaction();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    CommitTransaction();
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Rolls back the transaction
        public override void RollbackTransaction() {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    innerConnection.RollbackTransaction();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    RollbackTransaction();
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Gets the current Isolation Level of the connection
        //
        // Returns:
        //     The current isolation level or -1 if not supported.
        public override int GetIsolationLevel() {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetIsolationLevel();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetIsolationLevel();
                }

                throw;
            }

            // -1 is the documented "not supported" value returned when there is no inner
            // connection.
            return -1;
        }

        //
        // Summary:
        //     Sets the Isolation level of the connection
        //
        // Parameters:
        //   level:
        //     The default isolation level
        public override void SetIsolationLevel(int level) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    innerConnection.SetIsolationLevel(level);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    SetIsolationLevel(level);
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     This function will be called for certain fine-grained exceptions that are
        //     thrown. This allows the connection to be reset and continue in order to take
        //     advantage of connection pooling.
        //
        // Remarks:
        //     Implement storedata connections to override this method to perform a soft reconnect
        //     of the database so the connection can be reused.
        //
        //     This allows applications that are optimizing the use of connection pooling
        //     to handle exceptions and reset the connection without closing. This is NOT
        //     required to use connection pooling but can help improve the efficiency of
        //     the connection.
        //
        //     Typically, resetting a connection involves releasing any resources, closing
        //     and reopening database objects such as cursors, etc. that may be required
        //     and resetting and local state information.
        //
        //     If this function is implemented and the connection issued error that it must
        //     be closed, an exception should be thrown to force the connection to be closed
        //     and not pooled.
        public override void Reset() {
        }

        //
        // Summary:
        //     Returns all of the catalogs available on the data source.
        //
        // Returns:
        //     An array of strings containing the names of the catalogs available on the
        //     data source.
        public override string[] GetCatalogs() {
            EnsureAuthorized(AccessMode.NORMAL);
            if (innerConnection != null) {
                return innerConnection.GetCatalogs();
            }

            return new string[0];
        }

        //
        // Summary:
        //     Returns all of the schemas available in the supplied catalog.
        //
        // Parameters:
        //   catalog:
        //     A catalog name, or null for all.
        //
        // Returns:
        //     A list of schemas that are available for the specified catalog.
        public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
            EnsureAuthorized(AccessMode.NORMAL);
            if (innerConnection != null) {
                return innerConnection.GetSchemas(catalog);
            }

            return new EvdeFen.Sql.SchemaInfo[0];
        }

        //
        // Summary:
        //     Returns all of the table metadata for tables that match supplied parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match tables in all catalogs
        //
        //   schema:
        //     A schema name; null or empty string will match tables in all schemas
        //
        //   table:
        //     A table name; null or empty string will match all tables
        //
        // Returns:
        //     Table information for known tables matching supplied parameters
        public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetTables(catalog, schema, table);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetTables(catalog, schema, table);
                }

                throw;
            }

            return new EvdeFen.Sql.TableInfo[0];
        }

        //
        // Summary:
        //     Returns all of the view metadata for views that match supplied parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match views in all catalogs
        //
        //   schema:
        //     A schema name; null or empty string will match views in all schemas
        //
        //   view:
        //     A view name; null or empty string will match all views
        //
        // Returns:
        //     View information for known tables matching supplied parameters
        public override EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetViews(catalog, schema, view);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetViews(catalog, schema, view);
                }

                throw;
            }

            return new EvdeFen.Sql.TableInfo[0];
        }

        //
        // Summary:
        //     Returns all of the column metadata for columns in tables that match supplied
        //     parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match any catalog
        //
        //   schema:
        //     A schema name; null or empty string will match any schemaName
        //
        //   table:
        //     A table name; not null or empty as tables in multiple catalogs may be returned
        //
        // Returns:
        //     Column metadata for columns in tables that match supplied parameters
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetColumns(catalog, schema, table);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetColumns(catalog, schema, table);
                }

                throw;
            }

            return new EvdeFen.Sql.ColumnInfo[0];
        }

        //
        // Summary:
        //     Returns all of the index metadata for indexes in tables and views that match
        //     supplied parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match any catalog
        //
        //   schema:
        //     A schema name; null or empty string will match any schemaName
        //
        //   table:
        //     A table name; or null/empty string for all
        //
        // Returns:
        //     Index metadata for indexes in tables and views that match supplied parameters
        public override EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetIndexes(catalog, schema, table);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetIndexes(catalog, schema, table);
                }

                throw;
            }

            return new EvdeFen.Sql.IndexInfo[0];
        }

        //
        // Summary:
        //     Returns all of the procedure metadata for procedures that match supplied parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match procedures in all catalogs
        //
        //   schema:
        //     A schema name; null or empty string will match procedures in all schemas
        //
        //   procedure:
        //     A procedure name; null or empty string will match all procedures
        //
        // Returns:
        //     Stored procedure information for known tables matching supplied parameters
        public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetProcedures(catalog, schema, procedure);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetProcedures(catalog, schema, procedure);
                }

                throw;
            }

            return new EvdeFen.Sql.SpInfo[0];
        }

        //
        // Summary:
        //     Returns all of the procedure parameter metadata for procedures that match
        //     supplied parameters.
        //
        // Parameters:
        //   catalog:
        //     A catalog name; null or empty string will match parameters in procedures in
        //     all catalogs
        //
        //   schema:
        //     A schema name; null or empty string will match parameters in procedures in
        //     all schemas
        //
        //   procedure:
        //     A procedure name; or null/empty string for all
        //
        // Returns:
        //     Stored procedure parameter information for known procedures matching supplied
        //     parameters
        public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            EnsureAuthorized(AccessMode.NORMAL);
            try {
                if (innerConnection != null) {
                    return innerConnection.GetProcedureParameters(catalog, schema, procedure);
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return GetProcedureParameters(catalog, schema, procedure);
                }

                throw;
            }

            return new EvdeFen.Sql.SpParameterInfo[0];
        }

        //
        // Summary:
        //     Fully executes a SQLQuery object and returns raw results to avoid the overhead
        //     of mapping these results to individual value types.
        //
        //     Rather than wrap the results in a mapped object, these raw values can be
        //     cast directly into the appropriate type.
        //
        //     This method provides the lowest overhead approach to retrieving results.
        //
        //     Results can be streamed back from the API or fully loaded into memory.
        //
        // Returns:
        //     Query returns a unique identifier that provides access to query results.
        //
        // Parameters:
        //   query:
        //     The preparedQuery to Execute
        //
        //   parameterValues:
        //     The parameter values for the input parameters in the query
        //
        //   execMode:
        //     The pagination mode to execute the query with.
        public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameterValues, int execMode) {
            EnsureAuthorized(AccessMode.TT_AUTH);
            try {
                if (innerConnection != null) {
                    EvdeFen.Sql.IResultSet ResultSet = innerConnection.ExecuteQuery(query, parameterValues, execMode);
                    ResultSet.AddNextPageWatcher(this);

                    return ResultSet;
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    return ExecuteQuery(query, parameterValues, execMode);
                }

                throw;
            }

            return null;
        }

        //
        // Summary:
        //     Tests if the connection is valid.
        public override void TestConnection() {
            EnsureAuthorized(AccessMode.TT_AUTH);
            try {
                if (innerConnection != null) {
                    innerConnection.TestConnection();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    TestConnection();
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Opens a connection to the remote service using the configured connection properties.
        public override void Connect() {
            // Credentials are synced before opening the inner connection.
            GetQueryBuilder();
            try {
                if (innerConnection != null) {
                    innerConnection.Connect();
                }
            } catch (TransientException) {
                if (CredentialProvider.P(connectionProperties)) {
                    connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", "1");
                    Connect();
                } else {
                    throw;
                }
            }
        }

        //
        // Summary:
        //     Closes the connection to the remote service.
        public override void Disconnect() {
            // Disconnect doesn't check credentials, so it works even when the token is expired.
            if (innerConnection != null) {
                innerConnection.Disconnect();
            }
        }

        //
        // Summary:
        //     Called to check for bearer token expiration
        public void GetQueryBuilder() {
            if (IsCredentialExpired()) {
                SynchronizeCredentials();
            }
        }

        //
        // Summary:
        //     Strategy for when we move to a new page in a result set.
        //
        // Remarks:
        //     This provides information about the current page of a paginated result set
        //     relative to other currently-paginated result sets within the same resource
        //     (most importantly, a single Query API call).
        //
        //     This all depends on implementing pagination correctly at the metadata/connection
        //     layer. Per result-set pagination is required on pagination-aware connections.
        public void OnPageEnd(EvdeFen.Sql.PageInfo currentPage) {
        }

        //
        // Summary:
        //     Called to check for bearer token expiration
        public void EnsureAuthorized(AccessMode callType) {
            // TT_NOAUTH calls skip the expiry check. All other modes sync credentials first when
            // they are due.
            if (callType != AccessMode.TT_NOAUTH && this.IsCredentialExpired()) {
                this.SynchronizeCredentials();
            }
        }

        //
        // Summary:
        //     Validates if credential is expired
        //
        // Returns:
        //     True if expired; false otherwise
        private bool IsCredentialExpired() {
            return CredentialProvider.P(connectionProperties);
        }

        //
        // Summary:
        //     Attempts to load credentials from a credentials file.
        private void LoadCredentials() {
            credentialsFilePath = GetCredentialsFileLocation();
            if (IsMemoryLocation(credentialsFilePath)) {
                string credentialsFileContents = credentialCache.GetItem(credentialsFilePath);
                if (!Utilities.IsNullOrEmpty(credentialsFileContents)) {
                    TypedHashtable<string, string> cfg = ParseCredentialLines(credentialsFileContents);
                    IObjectHolder enumerator = cfg.GetKeyList();
                    string key;
                    while (enumerator.IsDirty()) {
                        key = (string)enumerator.GetObject();
                        connectionProperties.SetConnectionPropertyValue(key, cfg.GetItem(key));
                    }
                }
            } else {
                credentialsFilePath = Utilities.ResolveVirtualPath(credentialsFilePath);
                // An empty resolved path means no file is used and nothing is loaded.
                if (credentialsFilePath.Length > 0) {
                String filePath = credentialsFilePath;
                FileHandle ftmp = new FileHandle(filePath);
                CipherBase cc = null;
                if (ftmp.IsPresent()) {
                    System.IO.TextReader reader = null;
                    try {
                        reader = new System.IO.StreamReader(filePath);
                        String line = reader.ReadLine();
                        if (Utilities.IsNullOrEmpty(line) == false)
                        {
                            // The marker after "encrypted:" selects the cipher. Each prefix ends
                            // in ':', so the order of these tests doesn't change which one
                            // matches. No cipher is created without OAuthEncryptKey.
                            if (line.StartsWith("encrypted:AES256:")) {
                                cc = CreateCipher("AES256");
                            } else if (line.StartsWith("encrypted:AES256PK:")) {
                                cc = CreateCipher("AES256PK");
                            } else if (line.StartsWith("encrypted:AES256PKNEW:")) {
                                cc = CreateCipher("AES256PKNEW");
                            }

                            if (cc != null) {
                                // We're encrypted, read the rest of the file
                                TextBuilder sb = new TextBuilder();
                                // The lines are joined without separators. This relies on the
                                // encrypted payload being a single line, and SaveCredentials
                                // writes it as one line.
                                while (line != null) {
                                    sb.uS(line);
                                    line = reader.ReadLine();
                                }

                                try {
                                    reader.Close();
                                    reader = null;
                                } catch (System.Exception) {
                                    // Do nothing
                                }

                                // Strip "encrypted:", and strip the algorithm name too when it
                                // matches the cipher's name, so only the ciphertext is passed to
                                // Decrypt.
                                String contents = sb.ToString().Substring("encrypted:".Length);
                                int strIndex = contents.IndexOf(":");
                                if (strIndex > -1)
                                {
                                    string keyChecksum = StringSlicer.g(contents, 0, strIndex);
                                    if (StringSlicer.t(keyChecksum, cc.GetName()))
                                    {
                                        contents = StringSlicer.c(contents, strIndex + 1);
                                    }
                                }

                                string contentsDecrypted = cc.Decrypt(contents);
                                // A wrong key usually decrypts to non-ASCII bytes, which is
                                // reported as a bad key instead of being parsed as settings.
                                if (!OAuthConnection.IsAsciiText(contentsDecrypted))
                                {
                                    throw ErrorFactory.O("CredentialFileException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                                }

                                reader = new System.IO.StringReader(contentsDecrypted);
                                line = reader.ReadLine();
                            } else if (Utilities.StartsWithOption(line, "encrypted:", true)) {
                                //credential file seems to be encrypted but no encryption key is provided.
                                throw ErrorFactory.O("CredentialFileException", "Can't decrypt the OAuthSettings file correctly, please specify the valid encryption key.");
                            }
                        }

                        // Plain files, and decrypted contents, are read as key=value lines. Lines
                        // without '=' are skipped, and everything after the first '=' is the
                        // value.
                        while (line != null) {
                            String cfgLine = line.Trim();
                            int pos = cfgLine.IndexOf("=");
                            if (pos != -1)
                            {
                                string key = StringSlicer.g(cfgLine, 0, pos) ;
                                string value = StringSlicer.c(cfgLine, (pos+1));
                                connectionProperties.SetConnectionPropertyValue(key, value);
                            }
                            line = reader.ReadLine();
                        }

                    } catch (System.Exception wh) {
                        // Read errors are swallowed unless verbose logging is on, leaving whatever
                        // properties were already set.
                        if (verboseLogging) {
                            throw ErrorFactory.W("CredentialFileException", "An error was encountered when reading the credentials file: [{0}]", wh, Utilities.GetExceptionMessage(wh));
                        }
                    } finally {
                        // The cipher and reader are released on every path, including the
                        // CredentialFileException thrown above.
                        if (cc != null) {
                            cc.Release();
                        }

                        if (reader != null) {
                            try {
                                reader.Close();
                            } catch (System.Exception) {
                                // Do nothing
                            }
                        }
                    }
                }
              }
            }

        }

        //
        // Summary:
        //     Attempts to save OAuthSettings to a credentials file.
        private void SaveCredentials() {
            // Without a configured location, credentials exist only on this connection and are
            // never persisted.
            if (Utilities.IsNullOrEmpty(credentialsFilePath)){
                return;
            }
            if (IsMemoryLocation(credentialsFilePath)){
                credentialCache.SetItem(credentialsFilePath, SerializeSettings());
            } else {
                FileHandle f = new FileHandle(credentialsFilePath);
                string fp = f.GetDirectoryName();
                FileHandle d = new FileHandle(fp);
                if (!d.IsPresent()) {
                    d.CreateDirectory();
                }

                // The old file is deleted first, so a write that fails afterwards leaves no
                // credentials file at all.
                if (f.IsPresent()) {
                    f.Delete();
                }

                // New files always use AES256PKNEW when a key is set, and are plain text
                // otherwise. LoadCredentials reads both.
                CipherBase cc = this.CreateCipher("AES256PKNEW");
                try {
                    String res = this.SerializeSettings();
                    if (cc != null) {
                        res = "encrypted:" + cc.GetName() + ":" + cc.Encrypt(res);
                    }

                    // When no credential property has a value, nothing is written and the deleted
                    // file is not recreated.
                    if (res.Length > 0) {
                        Utilities.WriteLine(res, credentialsFilePath);
                    }
                } catch (System.Exception wh) {
                    if (verboseLogging) {
                        throw ErrorFactory.W("CredentialFileException", "An error was encountered when writing the credentials file to disk: [{0}]", wh, Utilities.GetExceptionMessage(wh));
                    }
                } finally {
                    if (cc != null) {
                        cc.Release();
                    }
                }
           }
        }

        //
        // Summary:
        //     Parses keys/values in string format into a map.
        //
        // Parameters:
        //   str:
        //
        // Returns:
        public static TypedHashtable<string,string> ParseCredentialLines(string str){
	// Only lines terminated by Environment.NewLine are parsed, so a final unterminated line is
	// ignored. SerializeSettings ends every line with a newline, so its output round-trips.
	string delimiter = Environment.NewLine;
            TypedHashtable<string, string> ht = new TypedHashtable<string, string>();
            int begIndex = 0, endIndex = 0;
            while ((endIndex = str.IndexOf(delimiter, begIndex)) != -1)
            {
				string kvTmp = StringSlicer.g(str, begIndex, endIndex).Trim();
                int strIndex = kvTmp.IndexOf("=");
                // A line without '=' is skipped. A repeated key keeps the last value.
                if (strIndex != -1) {
	                string key = StringSlicer.g(kvTmp, 0, strIndex);
	                string value = StringSlicer.c(kvTmp, strIndex+1);
	                ht.SetItem(key, value);
	            }
				begIndex = endIndex + delimiter.Length;
			}
                    return ht;
			}

        
        //
        // Summary:
        //     Checks new credentials file's content for potential corruption caused by recent
        //     new version of the drivers.
        //
        // Parameters:
        //   fileContents:
        //     New credentials file content (after encryption/decryption) to validate
        //
        // Returns:
        //     True if no problems detected with the contents of the file or if credentials
        //     file was created by an old version of the drivers.
        public static bool IsAsciiText(string fileContents) {
            // An empty result passes, so empty contents are treated as valid.
            if (Utilities.IsNullOrEmpty(fileContents)){
               return true;
            }
            bool bAllAscii = false;
            for (int i = 0; i < fileContents.Length; i++)
            {
                // Any character at or above 128 is accepted only when "_persist_" appears, which
                // identifies real settings that happen to hold non-ASCII values.
                if (fileContents[i] >= 128)
                {
                    bAllAscii = true;
                    break;
                }
            }
            if (bAllAscii)
            {
                return (fileContents.IndexOf("_persist_") > -1);
            }
            return true;
        }

        //
        // Summary:
        //     Converts the Map of settings to a configuration string in the format of key=value\n
        //
        // Returns:
        //     A string containing the Key=Value pairs separated by newlines.
        private string SerializeSettings() {
            var writer = new TextBuilder();
            string newline = System.Environment.NewLine;
            IObjectHolder em = credentialKeyMap.GetKeyList();
            while (em.IsDirty()) {
                string key = (string)em.GetObject();
                // Empty properties are omitted, so an unset key is never written as "key=".
                if (Utilities.IsNullOrEmpty(GetProperty(key)) == false)
                {
                    writer.uS(key).uS("=").uS(GetProperty(key)).uS(newline);
                }
            }
            return writer.ToString();
        }

        //
        // Summary:
        //     Ensures valid bearer token for this connection
        public void SynchronizeCredentials() {
            // connectionLock is static, so refreshes are serialized across every connection in the
            // process. The lock file below extends this to other processes that share the same
            // credentials file.
            lock (connectionLock) {
                // Reload first, because another connection or process may already have written a
                // fresh token. In that case no network request is made.
                LoadCredentials();
                OAuthConnection.CredentialState credentialsStatus = GetCredentialState();
                if (credentialsStatus != OAuthConnection.CredentialState.TD_NOT_BLANK) {
                    // The file lock applies only to a real path. Memory locations and an empty
                    // path refresh directly under the in-process lock.
                    if (!IsMemoryLocation(credentialsFilePath) && credentialsFilePath.Length > 0) {
                        String lockFileName = Utilities.TryAcquireLockFile(null, credentialsFilePath);
                        try {
                            long startTime = SystemUtil.GetUnixTimeMilliseconds();
                            // The stale-lock age is the connection timeout in ms, but never less
                            // than the lease time. The lease time itself is at least 2000 ms. For
                            // example, timeout 0 with no CredentialFileLeaseTime gives 2000 ms,
                            // and timeout 30 gives 30,000 ms.
                            long lockStaleTimeMs = connectionProperties.GetTimeout() * 1000;
                            int credentialfilelease_timeout = Utilities.ParseIntOrDefault(GetProperty("CredentialFileLeaseTime"), 2000);
                            if (credentialfilelease_timeout < 2000)
                            {
                                credentialfilelease_timeout = 2000;
                            }
                            if (lockStaleTimeMs < credentialfilelease_timeout)
                            {
                                lockStaleTimeMs = credentialfilelease_timeout;
                            }

                            // A lock whose GetPathSize value is older than the stale window is
                            // treated as left behind by a dead holder and deleted before waiting.
                            if (Utilities.GetPathSize(credentialsFilePath + ".lock") < (startTime - lockStaleTimeMs))
                            {
                                Utilities.RemoveIfExists(credentialsFilePath + ".lock");
                            }
                            // An empty name means another holder owns the lock. Poll every 50 ms.
                            // Once the stale window passes, the lock is removed unless its
                            // GetPathSize value is newer than startTime. If it is newer, the
                            // window is restarted from now.
                            while (lockFileName.Equals("")) {
                                Utilities.PumpAndWait(leaseLock, 50, true);
                                if (SystemUtil.GetUnixTimeMilliseconds() > (startTime+lockStaleTimeMs))
                                {
                                    if(Utilities.GetPathSize(credentialsFilePath + ".lock") > startTime)
                                    {
                                        startTime = SystemUtil.GetUnixTimeMilliseconds();
                                    } else {
                                        Utilities.RemoveIfExists(credentialsFilePath + ".lock");
                                    }
                                }
                                lockFileName = Utilities.TryAcquireLockFile(null, credentialsFilePath);
                            }
                            // Reload and re-evaluate after acquiring the lock, since the previous
                            // holder has usually just saved a refreshed token. Refreshing again
                            // would waste it.
                            LoadCredentials();
                            credentialsStatus = GetCredentialState();
                            // While holding the lock, wait out the full lease time for EXPIRING or
                            // no-expiry tokens. Other processes stay blocked for that long after a
                            // refresh.
                            if ((credentialsStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_EXPIRING || credentialsStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_NO_EXPIRATION) && credentialfilelease_timeout > 0) {
                                long sleepUntil = SystemUtil.GetUnixTimeMilliseconds();
                                while((SystemUtil.GetUnixTimeMilliseconds()-sleepUntil) < credentialfilelease_timeout) {
                                    Utilities.PumpAndWait(leaseLock, 50, true);
                                }

                            }
                            if (credentialsStatus != OAuthConnection.CredentialState.TD_NOT_BLANK)
                            {
                                RefreshCredentials(credentialsStatus);
                            }
                        } finally {
                            // The lock file is always removed, even when the refresh throws, so
                            // other processes are not blocked until the stale window passes.
                            Utilities.RemoveIfExists(lockFileName);
                        }
                    } else {
                        RefreshCredentials(credentialsStatus);
                    }
                }
                // _persist_credentialstoken holds ';'-separated key=value pairs. Each one is
                // copied into the connection properties after every sync, including when no
                // refresh was needed.
                string cfg = GetProperty("_persist_credentialstoken");
                if (cfg.Length > 0){
                String[] vars = Utilities.SplitByCharOptions(cfg, true, ';');
                foreach (String v in vars) {
                    // Everything after the first '=' is the value, so values may themselves
                    // contain '='.
                    String key = StringSlicer.g(v, 0, v.IndexOf('='));
                    String value = StringSlicer.c(v, (v.IndexOf('=')+1));
                    connectionProperties.SetConnectionPropertyValue(key, value);
                    }
                }
            }
        }

        //
        // Summary:
        //     Refreshes credentials using a valid method.
        //
        // Parameters:
        //   credentialStatus:
        //     The OAuth credential's status to handle.
        private void RefreshCredentials(OAuthConnection.CredentialState credentialStatus) {
            // EMPTY always requests a new token. EXPIRED and EXPIRING try a refresh only when K()
            // is non-null, and otherwise request anew.
            if (credentialStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_EMPTY) {
                RequestNewToken();
            } else if (credentialStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_EXPIRED || credentialStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_EXPIRING) {
                if (CredentialProvider.K() != null){
                    TryRefreshToken();
                }
                 else
                {
                RequestNewToken();
                }
            } else if (credentialStatus == OAuthConnection.CredentialState.TD_CREDENTIALS_NO_EXPIRATION) {
                // NO_EXPIRATION returns before SaveCredentials, so nothing is written. Any other
                // state, including TD_NOT_BLANK, falls through and saves.
                return;
            }
            SaveCredentials();
        }

        //
        // Summary:
        //     Called to do a soft refresh of the token
        private void TryRefreshToken() {
            try {
                RefreshToken();
            } catch (System.Exception wh) {
                // Got to refresh, but we weren't able to..  We close..
                // This should be a path only when the refresh token is revoked or TD is unreachable..
                // and a new refresh token is then required.
                connectionProperties.LogMessage(wh, 1);
                // Any failure of the refresh path falls back to a full token request. Errors from
                // that request propagate to the caller.
                connectionProperties.LogMessage("Failed refreshing access token, attempting to get a new token.", 1);
                RequestNewToken();
            }
        }

        //
        // Summary:
        //     Gets the CredentialsFileLocation setting.
        private string GetCredentialsFileLocation() {
            return GetProperty("CredentialsFileLocation");
        }

        //
        // Summary:
        //     Gets the configured credentials (AccessToken).
        private string GetCredentialsToken() {
            return GetProperty("_persist_credentialstoken");
        }

        //
        // Summary:
        //     Gets the configured expiration time (AccessToken).
        private string GetExpiresIn() {
            // credentialsexpiresin overrides the persisted value. It is filled from
            // _persist_expiresin only when empty, so a retry's forced "1" survives until the next
            // token response overwrites it.
            string e = GetProperty("credentialsexpiresin");
            if (e.Length <= 0)
            {
                e = GetProperty("_persist_expiresin");
                connectionProperties.SetConnectionPropertyValue("credentialsexpiresin", e);
            }
            return e;
        }

        //
        // Summary:
        //     Gets a connection property by name.
        //
        // Parameters:
        //   key:
        //     The name of the connection property.
        private string GetProperty(string key) {
            Object v = connectionProperties.GetConnectionProperty(key);
            return (v == null) ? "" : (string)v;
        }

        //
        // Summary:
        //     Request a new token
        private void RequestNewToken() {
            RequestToken(CredentialProvider.q());
        }

        //
        // Summary:
        //     Gets a new bearer token.
        private void RefreshToken() {
            RequestToken(CredentialProvider.K());
        }

        //
        // Summary:
        //     Requests, obtains access tokens, and handles exceptions
        private void RequestToken(IQueryBuilder requestBuilder) {
            ItemList<ResultRow> response = null;
            // The issue timestamp is recorded before the request is sent, so the expiry is
            // measured from the request start.
            connectionProperties.SetConnectionProperty("_persist_credentials_timestamp", "" + (SystemUtil.GetUnixTimeMilliseconds()));
            response = CreateQueryResult(null,null,0,requestBuilder,new PropertyMap(),0,AccessMode.TT_AUTH);
            // An empty response leaves the properties untouched apart from the new timestamp.
            if (response.CountItems() > 0) {
                ApplyResponse(response.GetItem(0));
            }
        }

        //
        // Summary:
        //     Updates the BearerToken connection property with new BearerToken values obtained
        //     in response.
        //
        // Parameters:
        //   response:
        //     res
        private void ApplyResponse(ResultRow response) {
            // credentialKeyMap maps property names to response fields. The value is stored both
            // under the property name and under the response field name. For credentialstoken, it
            // is instead split into its ';'-separated key=value pairs.
            IObjectHolder config = credentialKeyMap.GetKeyList();
            while (config.IsDirty()) {
                string keyName = (string)config.GetObject();
                string mappedName = credentialKeyMap.GetItem(keyName);
                string value = response.uT(mappedName);
                if (Utilities.IsNullOrEmpty(value) == false) {
                    connectionProperties.SetConnectionPropertyValue(keyName, value);
                    if ("credentialstoken".Equals(mappedName))
                    {
                        String[] vars = Utilities.SplitByCharOptions(value, true, ';');
                        foreach (String v in vars) {
                            String key = StringSlicer.g(v, 0, v.IndexOf('='));
                            String valueVar = StringSlicer.c(v, (v.IndexOf('=')+1));
                            connectionProperties.SetConnectionPropertyValue(key, valueVar);
                            }
                    } else
                    {
                    connectionProperties.SetConnectionPropertyValue(mappedName, value);
                    }
                }
            }
        }

        //
        // Summary:
        //     Gets the current credential's status.
        private OAuthConnection.CredentialState GetCredentialState() {
            // An empty token takes priority over every other check, so a missing token always
            // leads to RequestNewToken and never to a refresh.
            if (GetCredentialsToken().Length <= 0) {
                return OAuthConnection.CredentialState.TD_CREDENTIALS_EMPTY;
            }
           string expiresin = GetExpiresIn();
           string timestamp = GetProperty("_persist_credentials_timestamp");
            // With no expiry or no issue time the age can't be computed. Such tokens are never
            // refreshed, and SynchronizeCredentials only waits out the lease for them.
            if (expiresin.Length <= 0 || timestamp.Length <= 0) {
                return OAuthConnection.CredentialState.TD_CREDENTIALS_NO_EXPIRATION;
            }
           // expiresin is in seconds and timestamp is Unix milliseconds. Both go through
           // long.Parse, so a non-numeric stored value throws here instead of yielding a state.
           long targetExpiration = long.Parse(expiresin);
            // An expiresin of -1 marks a token that never needs refreshing, so it is reported as
            // valid no matter how old the timestamp is.
            if (targetExpiration == -1) {
                return OAuthConnection.CredentialState.TD_NOT_BLANK;
            }
           long createTimestamp = long.Parse(timestamp);
           long ctm = SystemUtil.GetUnixTimeMilliseconds();
           long i = ctm - createTimestamp;
           long j = targetExpiration * 1000;
            // An access token counts as due when more than 90% of its lifetime has passed, or when
            // under 10 seconds remain. For example, with expiresin 3600, j is 3,600,000 ms, so it
            // is due once i is above 3,240,000. It stays EXPIRING (still usable, refresh now)
            // while i is below j + 2000, here 3,602,000, and turns EXPIRED after that.
            if (i > j * 0.9 || (j - i) < 1000*10) {
            //Check if expires in 90% of target expiration value or 10 seconds, whichever is less
            if (i < (j + 1000*2))
            {
              return OAuthConnection.CredentialState.TD_CREDENTIALS_EXPIRING;
            } else {
              return OAuthConnection.CredentialState.TD_CREDENTIALS_EXPIRED;
            }

          } else {
            return OAuthConnection.CredentialState.TD_NOT_BLANK;
          }
        }

        //
        // Summary:
        //     Returns the target configuration file's status.
        private bool IsMemoryLocation(string location) {
            return !Utilities.IsNullOrEmpty(location) && location.ToLower().StartsWith("memory://");
        }

        //
        // Summary:
        //     Gets the OAUTH encryption object.
        private CipherBase CreateCipher(string algorithm) {
            string ec = GetProperty("OAuthEncryptKey");
            return (!Utilities.IsNullOrEmpty(ec)) ? CipherBase.Create(algorithm, ec) : null;
        }

        /// <summary>
        /// These locks and the cache are static, so they are shared by every connection in the
        /// process.
        /// </summary>
        static OAuthConnection() {
            leaseLock = new object();
            credentialCache = new TypedHashtable<string, string>();
            connectionLock = new object();
        }

        private static readonly object leaseLock;

        private static readonly TypedHashtable<string,string> credentialCache ;
        private static readonly object connectionLock;


    }

    //
    // Summary:
    //     CTableValued function provider
    internal partial class CrossApplyDataAccess : EvdeFen.Sql.ProxyIDataAccess {

        //
        // Summary:
        //     Executes a query and returns results via a streaming data reader.
        //
        // Parameters:
        //   query:
        //     The SQLQuery to Execute
        //
        //   parameterValues:
        //     The parameter values for the input parameters in the query
        //
        //   execMode:
        //     The pagination mode to execute the query.
        //
        // Returns:
        //     A streaming data reader that can be used to return results.
        public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameterValues, int execMode) {
            // Queries without CROSS APPLY, and non-SELECT statements, pass straight through.
            if (HasCrossApply(query)) {
                // A one-element array acts as an out parameter. RemoveCrossApplies reports there
                // the column index where the table-valued inputs begin in the flattened query.
                int[] colOffset = new int[1];
                EvdeFen.Sql.SQLQuery flatRowValuesQuery = CrossApplyHelper.RemoveCrossApplies(query, colOffset);
                CrossApplyDataAccess.ColumnMapping[] flatRowValueColumns = MapColumns(query, flatRowValuesQuery);

                EvdeFen.Sql.IResultSet flatRowValueResultSet = null;
                try {
                    // The flattened query runs with the CROSS APPLY clauses removed. Rows are then
                    // expanded from its columns by the readers.
                    flatRowValueResultSet = base.ExecuteQuery(flatRowValuesQuery, parameterValues, execMode);

                    ColumnReader[] flatRowValueWrappers = CreateColumnReaders(query, colOffset[0], flatRowValueResultSet);
                    ValueReader[] columnWrappers = CreateValueReaders(flatRowValueColumns, flatRowValueWrappers, flatRowValueResultSet);

                    return new CrossApplyResultSet(flatRowValueResultSet, h, columnWrappers, flatRowValueWrappers);
                } catch (System.Exception e) {
                    // On any failure after execution, the base result set is closed before
                    // rethrowing so it isn't leaked.
                    if (flatRowValueResultSet != null) {
                        try {
                            flatRowValueResultSet.Close();
                        } catch (System.Exception) {
                            //Do nothing.
                        }
                    }

                    throw e;
                }
            } else {
                return base.ExecuteQuery(query, parameterValues, execMode);
            }
        }

        //
        // Summary:
        //     Prepares a Query for execution
        //
        // Returns:
        //     A preparedstatement to Query the data source.
        //
        // Parameters:
        //   query:
        //     The query to prepare.
        public override EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery query) {
            if (HasCrossApply(query))
            {
                int[] colOffset = new int[1];
                EvdeFen.Sql.SQLQuery flatRowValuesQuery = CrossApplyHelper.RemoveCrossApplies(query, colOffset);
                CrossApplyDataAccess.ColumnMapping[] flatRowValueColumns = MapColumns(query, flatRowValuesQuery);

                EvdeFen.Sql.IResultSet baseResultSet = base.PrepareQuery(flatRowValuesQuery);
                ColumnReader[] flatRowValueWrappers = CreateColumnReaders(query, colOffset[0], baseResultSet);
                ValueReader[] columnWrappers = CreateValueReaders(flatRowValueColumns, flatRowValueWrappers, baseResultSet);

                return new CrossApplyResultSet(baseResultSet, h, columnWrappers, flatRowValueWrappers);
            }
            else
            {
                return base.PrepareQuery(query);
            }
        }

        /// <summary>
        /// Each output column maps to one of three sources. It is either declared by a table-valued
        /// function (ordinal -1 plus the CROSS APPLY), or a flattened column matched by alias
        /// ignoring case, or neither (ordinal -1, no CROSS APPLY), which reads as a pass-through.
        /// </summary>
        private CrossApplyDataAccess.ColumnMapping[] MapColumns(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.SQLQuery flatRowQuery) {
            EvdeFen.Sql.SqlCrossApply crossApply = query.GetQuery().GetSelect().GetTable().GetCrossApply();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> tvColumns = query.GetQuery().GetSelect().GetColumns();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> flatRowColumns = flatRowQuery.GetQuery().GetSelect().GetColumns();

            CrossApplyDataAccess.ColumnMapping[] result = new CrossApplyDataAccess.ColumnMapping[tvColumns.Size()];
            for (int c = 0 ; c < tvColumns.Size() ; c++) {
                EvdeFen.Sql.SqlColumn resultColumn = tvColumns.Get(c);

                if (resultColumn is EvdeFen.Sql.SqlGeneralColumn) {
                    EvdeFen.Sql.SqlCrossApply tvCrossApply = FindDeclaringCrossApply(resultColumn, crossApply);
                    if (tvCrossApply != null) {
                        result[c] = new CrossApplyDataAccess.ColumnMapping(resultColumn, -1, tvCrossApply);
                        continue;
                    }
                }

                // The first alias match wins, so duplicate aliases in the flattened query resolve
                // to the earliest column.
                for (int r = 0 ; r < flatRowColumns.Size() ; r++) {
                    EvdeFen.Sql.SqlColumn flatRowColumn = flatRowColumns.Get(r);

                    if (Utilities.EqualsIgnoreCase(resultColumn.GetAlias(), flatRowColumn.GetAlias())) {
                        result[c] = new CrossApplyDataAccess.ColumnMapping(resultColumn, r, null);
                        break;
                    }
                }
                if(result[c] == null) {
                    result[c] = new CrossApplyDataAccess.ColumnMapping(resultColumn, -1, null);
                }
            }

            return result;
        }

        private EvdeFen.Sql.SqlCrossApply FindDeclaringCrossApply(EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlCrossApply firstCrossApply) {
            // Only columns with no table or a pseudo-table can come from a table-valued function.
            // Real table columns always resolve by alias.
            if (column.GetTable() != null && !column.GetTable().IsPseudoTable()) {
                return null;
            } else {
                //Find if a nested table-valued function outputted this result column.
                for (EvdeFen.Sql.SqlCrossApply j = firstCrossApply; j != null; j = j.GetCrossApply()) {
                    if (j.DeclaresColumn(column, false)) {
                        return j;
                    }
                }
                return null;
            }
        }

        private EvdeFen.Sql.SqlCrossApply GetCrossApply(EvdeFen.Sql.SQLQuery query) {
            EvdeFen.Sql.SqlParser parsedQuery = query.GetQuery();
            // Stored parse errors surface here, before any execution.
            if (parsedQuery.failedParseException != null) {
                throw parsedQuery.failedParseException;
            }
            if (parsedQuery.GetStatementType() != EvdeFen.Sql.StatementType.SELECT) {
                return null;
            } else {
                return parsedQuery.GetSelect().GetTable().GetCrossApply();
            }
        }

        private bool HasCrossApply(EvdeFen.Sql.SQLQuery query) {
            return GetCrossApply(query) != null;
        }

        private ColumnReader[] CreateColumnReaders(EvdeFen.Sql.SQLQuery query, int columnOffset, EvdeFen.Sql.IResultSet resultSet) {
            EvdeFen.Sql.SqlQueryStatement select = query.GetQuery().GetSelect();
            EvdeFen.Sql.SqlCrossApply crossApply = select.GetTable().GetCrossApply();

            ItemList<ColumnReader> result = new ItemList<ColumnReader>();

            // Readers are built in CROSS APPLY order. The n-th function reads its input from
            // flattened column columnOffset + n.
            int offset = columnOffset;
            while(crossApply != null) {
                String tvFunctionName = CrossApplyHelper.GetFunctionName(crossApply);

                // Every function needs at least one WITH column definition. DELIMITEDTABLE allows
                // exactly one.
                if (crossApply.GetColumnDefinitions().Size() == 0) {
                    throw ErrorThrower.x("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[] { tvFunctionName });
                }

                if (Utilities.EqualsIgnoreCase("JSONTABLE", tvFunctionName)) {
                    result.Add(new JsonPathCursor(resultSet, offset, crossApply));
                } else if (Utilities.EqualsIgnoreCase("XMLTABLE", tvFunctionName)) {
                    result.Add(new XmlPathCursor(resultSet, offset, crossApply));
                } else if (Utilities.EqualsIgnoreCase("CSVTABLE", tvFunctionName)) {
                    result.Add(new DelimitedListCursor(resultSet, offset, crossApply));
                } else if (Utilities.EqualsIgnoreCase("DELIMITEDTABLE", tvFunctionName)) {
                    if (crossApply.GetColumnDefinitions().Size() > 1) {
                        throw ErrorThrower.x("SqlException", "DELIMITEDTABLE expression only supports a single column definition.");
                    }
                    result.Add(new CommaListCursor(resultSet, offset, crossApply));
                } else {
                    throw ErrorThrower.x("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[] { tvFunctionName });
                }

                crossApply = crossApply.GetCrossApply();
                offset++;
            }

            return result.ToArray();
        }

        private ValueReader[] CreateValueReaders(CrossApplyDataAccess.ColumnMapping[] mappings, ColumnReader[] readers, EvdeFen.Sql.IResultSet resultSet) {
            EvdeFen.Sql.ColumnInfo[] columnMetadata = resultSet.GetMetadata();
            ValueReader[] result = new ValueReader[mappings.Length];
            for (int i = 0 ; i < result.Length ; i++) {
                EvdeFen.Sql.SqlColumn column = mappings[i].GetColumn();

                // Pass-through columns yield nulls. Function columns read from their own reader's
                // definition. All others copy the flattened column at its ordinal.
                if (mappings[i].IsPassThrough()) {
                    result[i] = new NullColumnMapper(column);
                } else if (mappings[i].HasCrossApply()) {
                    EvdeFen.Sql.SqlCrossApply crossApply = mappings[i].GetCrossApply2();
                    EvdeFen.Sql.SqlColumnDefinition columnDef = crossApply.GetColumnDef(column.GetColumnName());
                    ColumnReader parent = FindReader(readers, crossApply);
                    result[i] = new DefinitionColumnMapper(i, parent, columnDef, column.GetAlias());
                } else {
                    result[i] = new OrdinalColumnMapper(columnMetadata[mappings[i].GetOrdinal()], i);
                }
            }

            return result;
        }

        private ColumnReader FindReader(ColumnReader[] readers, EvdeFen.Sql.SqlCrossApply crossApply) {
            foreach (ColumnReader t in readers) {
                if (t.IsForCrossApply(crossApply)) {
                    return t;
                }
            }

            // Null is returned when no reader matches. Every mapped CROSS APPLY has one, since
            // CreateColumnReaders builds a reader for each in the chain.
            return null;
        }

        private sealed partial class ColumnMapping {

            public ColumnMapping(EvdeFen.Sql.SqlColumn column, int ordinal, EvdeFen.Sql.SqlCrossApply crossApply) {
                this.column = column;
                  this.ordinal = ordinal;
                this.crossApply = crossApply;
            }

                public int GetOrdinal() {
                    return ordinal;
                }

                public EvdeFen.Sql.SqlColumn GetColumn() {
                    return this.column;
                }

                public EvdeFen.Sql.SqlCrossApply GetCrossApply2() {
                    return crossApply;
                }

                public bool HasCrossApply() {
                    return crossApply != null;
                }

                public bool IsPassThrough() {
                    // A column with neither a source ordinal nor a declaring function has no value
                    // to read.
                    return crossApply == null && ordinal < 0;
                }
        }
    }
}
