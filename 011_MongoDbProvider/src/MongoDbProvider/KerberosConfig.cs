/*
 * Collects Kerberos settings for one connection and resolves which KDC hosts to use. Explicit KDC
 * values win. Otherwise realms and their kdc entries come from the krb5 config file named by
 * KRB5_CONFIG or an OS default path. ConfigFileParser parses that file and feeds Krb5ConfigParser
 * callbacks, which build a tree of ConfigSection nodes. The principal and service SPN are
 * normalised once in the constructor, and lookups that find no KDC raise the shared missing-KDC
 * error.
 */
using System;
using System.Net;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal class KerberosConfig {
        /// <summary>
        /// One intermediate TGS hop as sent to the client: realm, KDC host and port.
        /// </summary>
        public sealed class KdcEndpoint {
            public string Realm;
            public string KdcHost;
            public int Port;
        }

        private int port;
        private string principal;
		private string realm;
		private string kdc;
		private string serviceSpn;
		private string password;
		private string keytab;
		private string hostName;
		private string ticketCache;
		private string tgsRealm;
		private string tgsKdc;
        private int defaultKdcPort;
		private bool useTcp = false;
        private ItemList<KdcEndpoint> intermediateTgsList;

        /// <summary>
        /// A port of zero or less becomes 88. BuildPrincipal calls IndexOf on the user name, so a
        /// null user throws here.
        /// </summary>
        public KerberosConfig(int port, string kdc, string realm, string user, string spn, string pwd, string keytabFile, bool useTCP, string hostName) {
            this.port = (port > 0) ? port : 88;
            this.kdc = kdc;
            this.realm = realm;
            this.password = pwd;
            this.keytab = keytabFile;
			this.useTcp = useTCP;
			this.hostName = hostName;
            this.principal = this.BuildPrincipal(user, realm);
			this.serviceSpn = this.BuildServiceSpn(spn);
        }

        /// <summary>
        /// Fixes the port at 88 and turns TCP off. The TGS realm, TGS KDC, ticket cache, default
        /// KDC port and intermediate list keep their default values.
        /// </summary>
        public static KerberosConfig FromConnection(IDataConnection connection) {
            String kdc = connection.GetConnectionProperty("KerberosKDC");
            String user = connection.GetConnectionProperty("user");
            String pwd = connection.GetConnectionProperty("password");
            String realm = connection.GetConnectionProperty("KerberosRealm");
            String spn = connection.GetConnectionProperty("kerberosspn");
            String keytab = connection.GetConnectionProperty("kerberoskeytabfile");
            String server = connection.GetConnectionProperty("server");
            KerberosConfig kerberosInfo = new KerberosConfig(88, kdc, realm, user, spn, pwd, keytab, false, server);
            return kerberosInfo;
        }

        public int DefaultKdcPort() {
			return this.defaultKdcPort;
		}

        public String TicketCache() {
            return this.ticketCache;
        }

        public String Keytab() {
            return this.keytab;
        }

        public int Port() {
            return this.port;
        }

        public string Principal() {
            return this.principal;
        }

        public string Password() {
            return this.password;
        }

        public string ServiceSpn() {
            return this.serviceSpn;
        }

        public string Realm() {
            return this.realm;
        }

		public string TgsRealm() {
			return this.tgsRealm;
		}

		public bool UseTcp() {
			return this.useTcp;
		}

        /// <summary>
        /// An explicit TGS KDC gives a one-item list; otherwise the TGS realm is looked up in the
        /// config file, which throws if that realm has no KDC. With neither set, the list is empty
        /// and only the user-realm KDC is used.
        /// </summary>
        public ItemList<string> GetTgsKdcs() {
			ItemList<string> SpnRealmKDCHosts = new ItemList<string>();
			if (!StringUtil.IsEmpty(this.tgsKdc)) {
				SpnRealmKDCHosts.Add(this.tgsKdc);
			} else if (!StringUtil.IsEmpty(this.tgsRealm)) {
				SpnRealmKDCHosts = this.FindKdcs(this.tgsRealm);
			}
			return SpnRealmKDCHosts;
		}

        /// <summary>
        /// Never returns an empty list: an explicit KDC gives one item, and the realm lookup throws
        /// rather than return none.
        /// </summary>
        public ItemList<string> GetKdcs() {
			ItemList<string> UserRealmKDCHosts = new ItemList<string>();
			if (!StringUtil.IsEmpty(this.kdc)) {
				UserRealmKDCHosts.Add(this.kdc);
			} else {
				UserRealmKDCHosts = this.FindKdcs(this.realm);
			}
			return UserRealmKDCHosts;
        }

		/// <summary>
		/// Returns the realms subsection names in file order. A missing file or a missing realms
		/// section gives an empty list, not an exception.
		/// </summary>
		public ItemList<string> ReadRealmsFromConfig() {
			ItemList<string> intermediateTGSRealms = new ItemList<string>();
			string KrbConfig = Environment.GetEnvironmentVariable("KRB5_CONFIG");
			// KRB5_CONFIG counts only when it names an existing file. Otherwise the OS name prefix
			// picks the default path, and an OS matching neither prefix keeps the old value, so
			// the next check fails.
			if (!StringUtil.FileExists(KrbConfig)) {
				String osName = StringUtil.GetOsName();
				if (osName.StartsWith("Windows")) {
					KrbConfig = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
				} else if (osName.StartsWith("Unix")) {
					KrbConfig = "/etc/krb5.conf";
				}
			}
			if (!StringUtil.FileExists(KrbConfig)) {
				return intermediateTGSRealms;
			}
			Krb5ConfigParser krbConfigParser = new Krb5ConfigParser();
			ConfigFileParser configParser = new ConfigFileParser(krbConfigParser);
			configParser.ParseFile(KrbConfig);
			ConfigSection realmsList = krbConfigParser.GetRealm("realms");
			if (realmsList == null) {return intermediateTGSRealms;}
			if (realmsList.HasSubsections()) {
				ItemList<ConfigSection> realms = realmsList.GetSubsections();
				for (int i = 0; i < realms.Size(); i++) {
					intermediateTGSRealms.Add(realms.Get(i).GetName());
				}
			}
			return intermediateTGSRealms;
		}

		/// <summary>
		/// Read errors are wrapped in ExceptionFormatter, and an empty result becomes the
		/// missing-KDC exception. Callers therefore get at least one entry or an exception.
		/// </summary>
		public ItemList<string> FindKdcs(string Realm) {
			ItemList<string> KDCList = new ItemList<string>();
			try {
				KDCList = this.ReadKdcsFromConfig(Realm);
			} catch (System.Exception kde) {
				throw new ExceptionFormatter(kde);
			}
			if (KDCList == null || KDCList.Size() < 1) {
				throw KerberosConfig.CreateMissingKdcException(Realm);
			}
			return KDCList;
		}

        public ItemList<KdcEndpoint> IntermediateTgsList() {
            return this.intermediateTgsList;
        }

        /// <summary>
        /// Returned, not thrown; each caller shown throws it.
        /// </summary>
        public static System.Exception CreateMissingKdcException(string Realm) {
			TextBuffer ExInfo = new TextBuffer();
			ExInfo.Append("Kerberos Error: ").Append("Cannot find a valid KDC host for Kerberos Realm ").Append(Realm).Append(" from specified properties or krb5.conf/krb5.ini");
			return new System.Exception(ExInfo.ToString());
		}

        /// <summary>
        /// Uses the canonical name from a DNS lookup of the configured host, or the name as given
        /// when the lookup fails.
        /// </summary>
        private string ResolveHostName() {
			string Host;
            try {
				Host = Dns.GetHostEntry(this.hostName).HostName;
			} catch (System.Exception) {
				Host = this.hostName;
			}
            return Host;
        }

        /// <summary>
        /// A missing config file yields an empty list, which FindKdcs turns into an error.
        /// </summary>
        private ItemList<string> ReadKdcsFromConfig(string Realm) {
			ItemList<string> KDCList = new ItemList<string>();
			string KrbConfig = Environment.GetEnvironmentVariable("KRB5_CONFIG");
			if (!StringUtil.FileExists(KrbConfig)) {
				String osName = StringUtil.GetOsName();
				if (osName.StartsWith("Windows")) {
					KrbConfig = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini";
				} else if (osName.StartsWith("Unix")) {
					KrbConfig = "/etc/krb5.conf";
				}	
			}
			if (StringUtil.FileExists(KrbConfig)) {
				KDCList = this.ReadKdcsFromFile(Realm, KrbConfig);
			}
			return KDCList;
        }

        /// <summary>
        /// Collects every kdc value under a subsection named after the realm, in file order, at any
        /// depth below realms.
        /// </summary>
        private ItemList<string> ReadKdcsFromFile(string Realm, string FileName) {
			Krb5ConfigParser krbConfigParser = new Krb5ConfigParser();
			ConfigFileParser configParser = new ConfigFileParser(krbConfigParser);
			configParser.ParseFile(FileName);
			ConfigSection realmsList = krbConfigParser.GetRealm("realms");
			ItemList<string> KDCList = new ItemList<string>();
			if (realmsList != null) { 
				realmsList.CollectKdcs(Realm, "kdc", KDCList);
			}
            return KDCList;
        }

		private string BuildPrincipal(string userName, string realm) {
			string user = userName;
			if (user.IndexOf('@') < 0) {
				user = userName + '@' + realm;
			}
			return user;
		}

		/// <summary>
		/// Drops any realm suffix and rebuilds service/host, replacing a host of exactly _HOST with
		/// ResolveHostName. Example: "svc/_HOST@R1" becomes "svc/" plus the resolved name, with no
		/// realm. An '@' at position 0 is not a separator, and any exception, as from a null spn,
		/// returns the input unchanged.
		/// </summary>
		private string BuildServiceSpn(string spn) {
			string svcSPN = spn;
			try {
				string user;
				if (svcSPN.IndexOf('@') > 0) {
					user = NameEquality.Substring(svcSPN, 0, svcSPN.IndexOf('@'));
				} else user = svcSPN;
				TextBuffer SPNBuilder = new TextBuffer();
				int i = user.IndexOf('/');
				if (i > 0) {
					String daemon = NameEquality.Substring(user, 0, i);
					String host = NameEquality.SubstringFrom(user, i + 1);
					if (host.Equals("_HOST")) {
						host = this.ResolveHostName();
					}
					SPNBuilder.Append(daemon).Append("/").Append(host);
				} else {
					SPNBuilder.Append(user);
				}
				svcSPN = SPNBuilder.ToString();
			} catch (System.Exception) { }
			return svcSPN;
		}
    }

	/// <summary>
	/// Receives the config parser's callbacks and builds the section tree with two stacks. PushName
	/// queues a pending key. SetValue pops that key for a value in the open section, and
	/// BeginSection(null) pops it as the new section's name. EndSection stores a section closed as
	/// the only one open in rootSections by name, and attaches any other to the section below it.
	/// </summary>
	internal sealed class Krb5ConfigParser: IConfigHandler {
		private ItemStack<String> names;

		private ItemStack<ConfigSection> sections;

		private TypedHashtable<string, ConfigSection> rootSections;

		public Krb5ConfigParser() {

			this.names = new ItemStack<String>();
			this.sections = new ItemStack<ConfigSection>();
			this.rootSections = new TypedHashtable<string, ConfigSection>();
		}

		public void BeginSection(String tag)
		{
			if (tag == null) {
				string sectionKey = this.names.Pop();
				ConfigSection tSec = new ConfigSection(sectionKey);
				this.sections.Push(tSec);
			}
			else {
				ConfigSection section = new ConfigSection(tag);
				this.sections.Push(section);
			}
		}

		public void EndSection()
		{
			int sSize = this.sections.Size();
			if (sSize == 1)
			{
				ConfigSection section = this.sections.Pop();
				this.rootSections.Replace(section.GetName(), section);
			}
			else
			{
				ConfigSection section = this.sections.Pop();
				ConfigSection topSection = this.sections.Peek();
				topSection.AddSubsection(section);
			}
		}

		public void PushName(String Tag)
		{
			this.names.Push(Tag);
		}

		public void SetValue(String value)
		{
			string tag = this.names.Pop();
			ConfigSection tSec = this.sections.Peek();
			tSec.AddValue(tag, value);
		}

		/// <summary>
		/// Finds only top-level sections, such as realms; a null name gives null.
		/// </summary>
		public ConfigSection GetRealm(String section)
		{
			if (section != null) {
				return this.rootSections.Get(section);
			}
			return null;
		}
	}
}
