/*
 * Holds proxy connection settings and credentials, and derives an Authorization header from them.
 * It also has static helpers that read the current user's Windows Internet Settings proxy values.
 * Setting the user name or password rebuilds the header through UpdateHeader, which only produces
 * a value for scheme code 0. SetScheme clears the header whenever the code changes, and
 * SetProprietaryHeader installs a caller-supplied header under code 2. MatchesProxyOverride
 * decides whether a protocol, port or host is listed in a semicolon-separated bypass string, and
 * IsProxyBypassed passes it the registry ProxyOverride value.
 */
using System;

namespace SqlFunctions
{
    internal sealed class ProxyCredential : AuthenticationBase
    {
        /// <summary>
        /// Public and writable directly; holds the whole header value, such as "Basic " followed by
        /// the text StringUtil.p returns for "user:password", or empty when no header applies.
        /// </summary>
        public string AuthorizationHeader = "";
        private string password = "";
        private int chunkSize = 80;
        private string host = "";
        private int port = 0;
        private string userName = "";
        /// <summary>
        /// Scheme code as named by NameOf: 0 Basic, 1 Digest, 2 Proprietary, 3 None, 4 NTLM, 5
        /// Negotiate, 6 Automatic. It defaults to 0, so a new instance builds a Basic header once
        /// both user name and password are non-empty.
        /// </summary>
        private int scheme = 0;
        private string domain = "";
        private bool enabled = false;
        private bool cacheable = true;
        public ProxyCredential()
        {
        }
        public ProxyCredential(string host, int chunkSize) : this(host, chunkSize, "", "", 0, false)
        {
        }
        /// <summary>
        /// The password is set before the user name, so the first UpdateHeader call sees an empty
        /// user name and clears the header. The call from SetUserName then builds it if both are
        /// non-empty. The scheme stays at its default of 0.
        /// </summary>
        public ProxyCredential(string host, int chunkSize, string userName, string password, int port, bool enabled)
        {
            this.SetHost(host);
            this.SetPassword(password);
            this.SetChunkSize(chunkSize);
            this.SetPort(port);
            this.SetUserName(userName);
            this.SetEnabled(enabled);
        }
        public string SchemeName()
        {
            string name = NameOf(this.scheme);
            return name;
        }
        public int SchemeCode()
        {
            int code = this.scheme;
            return code;
        }
        public string Header()
        {
            string header = this.AuthorizationHeader;
            return header;
        }
        public string Password()
        {
            string value = this.password;
            return value;
        }
        public int ChunkSize()
        {
            int value = this.chunkSize;
            return value;
        }
        public string Host()
        {
            string value = this.host;
            return value;
        }
        public int Port()
        {
            int value = this.port;
            return value;
        }
        /// <summary>
        /// Returns the port field, except that a port of 0 with useNoneWhenUnset true yields 3, the
        /// code NameOf calls "None". Example: port 0 with true gives 3, port 0 with false gives 0,
        /// and port 8080 gives 8080 either way.
        /// </summary>
        public int ResolveScheme(bool useNoneWhenUnset)
        {
            int result;
            if ((this.port == 0 && useNoneWhenUnset == true))
            {
                result = 3;
            }
            else
            {
                result = this.port;
            }
            return result;
        }
        public string UserName()
        {
            string value = this.userName;
            return value;
        }
        public bool IsEnabled()
        {
            bool value = this.enabled;
            return value;
        }
        /// <summary>
        /// Only a real change of code clears the header, and a change to 3 (None) also wipes the
        /// user name and password. The header is not rebuilt here, so switching back to 0 leaves it
        /// empty until SetUserName or SetPassword runs again.
        /// </summary>
        public void SetScheme(int value)
        {
            if ((this.scheme != value))
            {
                this.AuthorizationHeader = "";
                if ((value == 3))
                {
                    this.userName = this.password = "";
                }
            }
            this.scheme = value;
        }
        /// <summary>
        /// Null is stored as empty. The scheme is forced to 2 directly rather than through
        /// SetScheme, so the header just set is not cleared and the credentials are kept.
        /// </summary>
        public void SetProprietaryHeader(string value)
        {
            this.AuthorizationHeader = (value == null ? "" : value);
            this.scheme = 2;
        }
        public void SetPassword(string value)
        {
            this.password = StringUtil.U(value);
            // Each credential change rebuilds the header from the current user name, password and
            // scheme.
            this.UpdateHeader();
        }
        public void SetChunkSize(int value)
        {
            this.chunkSize = value;
        }
        public void SetHost(string value)
        {
            // Null becomes empty, so Host never returns null.
            this.host = (value != null ? value : "");
        }
        public void SetPort(int value)
        {
            this.port = value;
        }
        public void SetUserName(string value)
        {
            this.userName = StringUtil.U(value);
            this.UpdateHeader();
        }
        public void SetCacheable(bool value)
        {
            this.cacheable = value;
        }
        public void SetDomain(string value)
        {
            // Unlike SetHost, this stores null as given, so Domain can return null.
            this.domain = value;
        }
        public string Domain()
        {
            string value = this.domain;
            return value;
        }
        public void SetEnabled(bool value)
        {
            this.enabled = value;
        }
        /// <summary>
        /// Unknown codes, including negatives and values above 6, give an empty string.
        /// </summary>
        public static string NameOf(int code)
        {
            string name;
            switch (code)
            {
                case 0:
                    name = "Basic";
                    break;
                case 1:
                    name = "Digest";
                    break;
                case 2:
                    name = "Proprietary";
                    break;
                case 3:
                    name = "None";
                    break;
                case 4:
                    name = "NTLM";
                    break;
                case 5:
                    name = "Negotiate";
                    break;
                case 6:
                    name = "Automatic";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
        /// <summary>
        /// Only the exact text "1" counts as enabled; a missing key or value reads as empty and
        /// gives false. A failure becomes a TlsException with code 0, or a false result when
        /// throwOnError is false.
        /// </summary>
        public static bool ReadProxyEnabled(bool throwOnError)
        {
            bool proxyEnabled;
            try
            {
                proxyEnabled = RegistryReader.ReadRegistryString("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
            }
            catch (System.Exception ex)
            {
                if ((throwOnError == true))
                {
                    throw new TlsException(0, TlsException.V(ex));
                }
                proxyEnabled = false;
            }
            return proxyEnabled;
        }
        /// <summary>
        /// Returns the raw ProxyServer text without parsing it. The result is empty when the key or
        /// value is missing, or when the read fails and throwOnError is false.
        /// </summary>
        public static string ReadProxyServer(bool throwOnError)
        {
            string server;
            try
            {
                server = RegistryReader.ReadRegistryString("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
            }
            catch (System.Exception ex)
            {
                if ((throwOnError == true))
                {
                    throw new TlsException(0, TlsException.V(ex));
                }
                server = "";
            }
            return server;
        }
        /// <summary>
        /// Any exception, whether from the registry read or from matching, makes the host count as
        /// not bypassed.
        /// </summary>
        public static bool IsProxyBypassed(string host, int port, string protocol)
        {
            try
            {
                string overrides = RegistryReader.ReadRegistryString("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
                return MatchesProxyOverride(overrides, host, port, protocol);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        public static bool MatchesProxyOverride(string overrides, string host, int port, string protocol)
        {
            try
            {
                if ((overrides == null || overrides.Trim().Length == 0))
                {
                    return false;
                }
                string[] entries;
                entries = overrides.Split(new char[] {
                            ';'}, StringSplitOptions.RemoveEmptyEntries);
                int u;
                for (u = 0; (u < entries.Length); u++)
                {
                    // Trimming and lower-casing make later comparisons case-insensitive. An entry
                    // of only spaces survives the split and becomes an empty string.
                    entries[u] = entries[u].Trim().ToLower();
                }
                if ((entries.Length == 0))
                {
                    return false;
                }
                if ((protocol != null && protocol.Trim().Length > 0))
                {
                    protocol = protocol.Trim().ToLower();
                    if ((protocol.EndsWith("://") == false))
                    {
                        protocol = (protocol + "://");
                    }
                    for (u = 0; (u < entries.Length); u++)
                    {
                        if (entries[u].Equals(protocol))
                        {
                            return true;
                        }
                    }
                }
                if ((port > 0))
                {
                    for (u = 0; (u < entries.Length); u++)
                    {
                        // string.Concat(port) gives the decimal text, so port 443 matches only an
                        // entry that is exactly "443".
                        if (entries[u].Equals(string.Concat(port)))
                        {
                            return true;
                        }
                    }
                }
                if ((host != null && host.Trim().Length > 0))
                {
                    host = host.Trim().ToLower();
                    for (u = 0; (u < entries.Length); u++)
                    {
                        if (entries[u].ToLower().Equals(host))
                        {
                            return true;
                        }
                        // The wildcard match walks rest and pattern together. If either becomes
                        // empty before a decision, the entry does not match. A pattern that is
                        // exactly "*" matches any non-empty remainder.
                        if (entries[u].Contains("*"))
                        {
                            bool matched = false;
                            string rest;
                            rest = host;
                            string pattern;
                            pattern = entries[u];
                            while ((rest.Length > 0 && pattern.Length > 0))
                            {
                                if (pattern.Equals("*"))
                                {
                                    matched = true;
                                    break;
                                }
                                // A leading run of stars is consumed first, and if nothing follows
                                // them the remainder matches. Otherwise the literal up to the next
                                // star is searched for in rest, and a miss ends this entry.
                                if ((pattern[0] == '*'))
                                {
                                    while ((pattern.Length > 0 && pattern[0] == '*'))
                                    {
                                        pattern = StringUtil.MR(pattern, 1);
                                    }
                                    if ((pattern.Length == 0))
                                    {
                                        matched = true;
                                        break;
                                    }
                                    int starIndex;
                                    starIndex = pattern.IndexOf("*");
                                    string literal;
                                    literal = starIndex < 0 ? pattern : StringUtil.iL(pattern, 0, starIndex);
                                    int found;
                                    found = rest.IndexOf(literal);
                                    if ((found < 0))
                                    {
                                        break;
                                    }
                                    rest = StringUtil.MR(rest, found);
                                }
                                else
                                {
                                    // Without a leading star, a pattern with no star left must
                                    // equal rest exactly. Otherwise the parts before the next star
                                    // must agree.
                                    int starIndex;
                                    starIndex = pattern.IndexOf("*");
                                    if ((starIndex < 0))
                                    {
                                        matched = pattern.Equals(rest);
                                        break;
                                    }
                                    if ((StringUtil.iL(rest, 0, starIndex).Equals(StringUtil.iL(pattern, 0, starIndex)) == true))
                                    {
                                        rest = StringUtil.MR(rest, starIndex);
                                        pattern = StringUtil.MR(pattern, starIndex);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            if ((matched == true))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        private void UpdateHeader()
        {
            // An empty user name or password always clears the header.
            if ((this.userName.Length == 0 || this.password.Length == 0))
            {
                this.AuthorizationHeader = "";
                return;
            }
            // Only code 0 builds a header; for any other code the previous header value stays
            // unchanged.
            switch (scheme)
            {
                case 0:
                    this.AuthorizationHeader = ("Basic " + StringUtil.p(1, userName + ":" + this.password));
                    break;
            }
        }
        public override object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }
    }
}
