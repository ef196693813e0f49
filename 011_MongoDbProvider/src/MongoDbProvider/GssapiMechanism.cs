/*
 * Runs a SASL GSSAPI (Kerberos) exchange through a ProtocolClient, turning KerberosConfig settings
 * into client commands and server replies into reply tokens. Initialize attaches logging. The
 * first GetOutputToken call in state 1 then builds the initial token by picking credentials and
 * trying KDC hosts, and ProcessToken handles each server reply. Two byte counters track progress:
 * AuthState moves 1 to 2 to 5, and TgsStage moves 1 to 2 to 3. IsComplete is true only at 5 and 3,
 * and the subkey from the first reply is kept for unwrapping the second.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    internal class GssapiMechanism: SaslMechanismBase {
		private ProtocolClient client;
		private KerberosLogger logger;
		private KerberosConfig config;
		/// <summary>
		/// Starts as the UTF-8 mechanism name, then holds the built initial token, an empty array,
		/// or an unwrapped token.
		/// </summary>
		private byte[] outputToken;
		private byte[] challenge;
		private AuthState authState;
		private TgsStage tgsStage;
		private bool skipInitialToken;
        private byte[] subKey = new byte[0];
		private bool mutualAuth = false;

        public GssapiMechanism(KerberosConfig kerberosInfo, byte[] challenge) {
			this.config = kerberosInfo;
            this.client = new ProtocolClient();
            this.authState = AuthState.Create(1);
            this.tgsStage = TgsStage.Create(1);
            this.outputToken = Encoding.UTF8.GetBytes(this.GetMechanismName());
			this.skipInitialToken = false;
			this.challenge = challenge;
        }

		public void SetMutualAuth(bool sso) {
			this.mutualAuth = sso;
		}

		/// <summary>
		/// Example with skipInitialToken false: GetOutputToken builds the initial token.
		/// ProcessToken(reply1) moves state 1 to 2 and recurses, so reply1 yields the subkey and an
		/// empty token with TgsStage 2. ProcessToken(reply2) unwraps and sets state 5.
		/// ProcessToken(reply3) sets TgsStage 3, and IsComplete becomes true. Other state values
		/// are ignored.
		/// </summary>
		public virtual void ProcessToken(byte[] bytes) {
			switch (this.authState.GetValue()) {
				case 1:
					if (this.skipInitialToken) {
            			this.outputToken = this.BuildInitialToken();
						this.authState.SetValue(2);
					} else {
						this.authState.SetValue(2);
						// Recursing hands the same bytes to state 2, so the first server reply is
						// processed in this same call.
						this.ProcessToken(bytes);
					}
					break;
				case 2:
            		if (this.tgsStage.GetValue() == 2) {
						if (this.mutualAuth) {
							this.outputToken = GssTokenCodec.UnwrapToken(bytes, this.challenge, this.subKey, this.client, this.config.Principal());
						} else {
							this.outputToken = GssTokenCodec.UnwrapTokenWithKey(bytes, this.challenge, this.subKey, this.client);
						}
						
						this.authState.SetValue(5);
					} else {
						this.subKey = GssTokenCodec.ExtractSubKey(bytes, this.client);
						this.outputToken = new byte[0];
						this.authState.SetValue(2);
						this.tgsStage.SetValue(2);
					}
					break;
				case 5:
					this.tgsStage.SetValue(3);
					this.outputToken = new byte[0];
					break;
				default:
					break;
			}
		}

		public virtual String GetMechanismName() {
			String MechanismName = "GSSAPI";
            return MechanismName;
        }

		public virtual bool IsComplete() {
			if (this.authState.GetValue() == 5 && this.tgsStage.GetValue() == 3) {
				return true;
			} else {
				return false;
			}
        }

		/// <summary>
		/// While in state 1, each call rebuilds the initial token and so contacts the KDCs again;
		/// past state 1 the stored token is returned.
		/// </summary>
		public virtual byte[] GetOutputToken() {
			if (!this.skipInitialToken && this.authState.GetValue() == 1) {
				this.outputToken = this.BuildInitialToken();
			}
			byte[] resp = this.outputToken;
            return resp;
		}

		public virtual void SetSkipInitialToken(bool qop) {
			this.skipInitialToken = qop;
		}

		/// <summary>
		/// Without this call Log does nothing and packet logging is never turned on.
		/// </summary>
		public void Initialize(IDataConnection connection) {
            this.logger = new KerberosLogger(connection);
			this.client.SetListener(this.logger);
			int logLevel = this.logger.GetVerbosity();
			if (logLevel >= 5) {
				this.client.SendCommand("LogLevel=" + 3);
			}
		}

		/// <summary>
		/// Uses the configured intermediate TGS list when it is not null. Otherwise every realm in
		/// the krb5 config file is sent, each with the first KDC listed for it. Entries are indexed
		/// by the realm's position: host:port sets realm, host and port, and a bare host sets realm
		/// and host only.
		/// </summary>
		private void SendIntermediateTgsSettings() {
			ItemList<KerberosConfig.KdcEndpoint> list = this.config.IntermediateTgsList();
			if (list != null) {
				this.client.SendCommand("IntermediateTGSCount=" + list.Size());
				for (int i = 0; i < list.Size(); i++) {
					KerberosConfig.KdcEndpoint Entry = list.Get(i);
					this.client.SendCommand("IntermediateTGSRealms[" + i + "]=" + Entry.Realm);
					this.client.SendCommand("IntermediateTGSKDCHosts[" + i + "]=" + Entry.KdcHost);
					this.client.SendCommand("IntermediateTGSKDCPorts[" + i + "]=" + Entry.Port);
				}
			} else {
				ItemList<string> krb5ConfgRealms = this.config.ReadRealmsFromConfig();
				if (krb5ConfgRealms != null && krb5ConfgRealms.Size() > 0) {
					this.client.SendCommand("IntermediateTGSCount=" + krb5ConfgRealms.Size());
					for (int i = 0; i < krb5ConfgRealms.Size(); i++) {
						string IRealm = krb5ConfgRealms.Get(i);
						// FindKdcs throws for a realm with no kdc entry, which aborts the whole
						// initial-token build.
						ItemList<string> IKDCList = this.config.FindKdcs(IRealm);
						if (IKDCList != null && IKDCList.Size() > 0) {
							string[] HostAndPort = StringUtil.Split(IKDCList.Get(0), true, ":");
							if (HostAndPort.Length == 2) {
								this.client.SendCommand("IntermediateTGSRealms[" + i + "]=" + IRealm);
								this.client.SendCommand("IntermediateTGSKDCHosts[" + i + "]=" + HostAndPort[0]);
								this.client.SendCommand("IntermediateTGSKDCPorts[" + i + "]=" + HostAndPort[1]);
							} else if (HostAndPort.Length == 1) {
								this.client.SendCommand("IntermediateTGSRealms[" + i + "]=" + IRealm);
								this.client.SendCommand("IntermediateTGSKDCHosts[" + i + "]=" + HostAndPort[0]);
							}
						}						
					}	
				}
			}
		}

		/// <summary>
		/// Credentials are chosen in a fixed order: an existing KRB5CCNAME cache file, then an
		/// existing KerberosTicketCache file, then a keytab, then the password. A cache path that
		/// is set but missing is logged and skipped, not raised as an error.
		/// </summary>
		private byte[] BuildInitialToken() {
			TextBuffer requestLogBuilder = new TextBuffer();
			requestLogBuilder.Append("KerberosUser: ").Append(this.config.Principal()).Append(", ").Append("Kerberos AuthType: ");
			bool useCredsCache = false;
			string credsCache = Environment.GetEnvironmentVariable("KRB5CCNAME");
			if (!StringUtil.IsEmpty(credsCache)) {
				if (StringUtil.FileExists(credsCache)) {
					this.client.SendCommand("CredentialsCacheFile=" + credsCache);
					requestLogBuilder.Append("Credentials Cache File [").Append(credsCache).Append("], ");
					useCredsCache = true;
				} else {
					this.Log("The credentials Cache file specified by the KRB5CCNAME environment variable does not exist.", 2);
				}
			}
			if (!useCredsCache) {
				bool useCCache = false;
				credsCache = this.config.TicketCache();
				if (!StringUtil.IsEmpty(credsCache)) {
					if (StringUtil.FileExists(credsCache)) {
						this.client.SendCommand("CredentialsCacheFile=" + credsCache);
						requestLogBuilder.Append("Credentials Cache File [").Append(credsCache).Append("], ");
						useCCache = true;
					} else {
						this.Log("The credentials Cache file specified by the KerberosTicketCache property does not exist.", 2);
					}
				}
				if (!useCCache) {
					if (!StringUtil.IsEmpty(this.config.Keytab())) {
						this.client.SendCommand("KerberosKeytabFile=" + this.config.Keytab());
						requestLogBuilder.Append("Keytab File [").Append(this.config.Keytab()).Append("], ");
					} else {
						this.client.SetUserName(this.config.Password());
						requestLogBuilder.Append("Password").Append(", ");
					}
				}
			}
			// The service principal takes the TGS realm when one is set, and the user's realm
			// otherwise. Only the TGS case also sends TGSRealm.
			String KerberosSPN = null;
			if (!StringUtil.IsEmpty(this.config.TgsRealm())) {
				KerberosSPN = this.config.ServiceSpn() + "@" + this.config.TgsRealm();
				this.client.SendCommand("TGSRealm=" + this.config.TgsRealm());
				requestLogBuilder.Append("KerberosServiceSPN: ").Append(KerberosSPN).Append(", ");
			} else { 
				KerberosSPN = this.config.ServiceSpn() + "@" + this.config.Realm();
				requestLogBuilder.Append("KerberosServiceSPN: ").Append(KerberosSPN).Append(", ");
			}
			this.client.SetPassword(this.config.ServiceSpn());
			this.client.SetKeyFile(this.config.Principal());
			if (this.logger != null && this.logger.GetVerbosity() >= 5) {
				this.client.SendCommand("LogKerberosPackets=true");
			}
			if (this.config.UseTcp()) {
				this.client.SendCommand("USETCP=True");
			}
			this.client.SendCommand("KDCOptions=0x40000000");
			this.client.SendCommand("KerberosEncryptionTypes=aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
			requestLogBuilder.Append("Kerberos encryption types: aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
            this.Log(requestLogBuilder.ToString(), 2);
			// Every failure from here on, including the missing-KDC errors below, leaves wrapped
			// in ExceptionFormatter.
			try {
				this.client.SendCommand(GssapiMechanism.BuildChecksumSetting());
				this.client.SendCommand("MaxAuthRetryCount=3");
				this.SendIntermediateTgsSettings();
				ItemList<string> UserRealmKDCHost = this.config.GetKdcs();
				ItemList<string> SpnRealmKDCHost = this.config.GetTgsKdcs();
				int ukc = 0, sk = 0;
				string UKDCHost = null, SKDCHost = null;
				// ukc indexes the user-realm KDCs and sk the SPN-realm KDCs. The inner loop always
				// exits after its first pass, so each attempt pairs the current host from each
				// list. Only a timeout or unknown-host failure advances an index.
				while (ukc < UserRealmKDCHost.Size()) {
					UKDCHost = UserRealmKDCHost.Get(ukc);					
					try {
						if (SpnRealmKDCHost.Size() > 0) {
							bool success = false;
							while (sk < SpnRealmKDCHost.Size()) {
								SKDCHost = SpnRealmKDCHost.Get(sk);
								this.SetKdc(UKDCHost);
								this.SetTgsKdc(SKDCHost);
								this.Log("KDC for Realm " + this.config.Realm() + ": " + UKDCHost, 2);
								this.Log("KDC for Realm " + this.config.TgsRealm() + ": " + SKDCHost, 2);
								this.client.Disconnect();
								success = true;
								break;
							}
							// success is false here only once every SPN-realm KDC is used up.
							// Example: two SPN KDCs that both time out bring sk to 2; the next
							// pass breaks out and the check below throws for the TGS realm.
							if (success || sk >= SpnRealmKDCHost.Size()) break;
						} else {
							this.SetKdc(UKDCHost);
							this.Log("KDC for Realm " + this.config.Realm() + ": " + UKDCHost, 2);
							this.client.Disconnect();
							break;
						}

					} catch (System.Exception reqException) {
						if (reqException is TransportException) {
							string excepMsg = StringUtil.GetMessage(reqException);
							int excepErrCode = ((TransportException)reqException).GetErrorCode();
							bool timeout = excepErrCode == 201 && excepMsg.StartsWith("Timeout");
							bool unknownHost = excepErrCode == 11001 && (excepMsg.StartsWith("System error") && excepMsg.EndsWith("No such host is known"));
							// A reply-too-big error switches the client to TCP and retries once on
							// the same hosts, then leaves the loop. A failure of that retry goes
							// to the outer catch.
							if (StringUtil.Contains(excepMsg, "KRB_ERR_REP_TOO_BIG", true) || StringUtil.Contains(excepMsg, "KRB_ERR_RESPONSE_TOO_BIG", true)) {
								this.client.SendCommand("USETCP=True");
								this.client.Disconnect();
								break;
							}
							if (timeout || unknownHost) {
								// ReadText names the KDC that failed, and only the matching index
								// moves. A name matching neither host leaves both indexes
								// unchanged.
								string lKDC = this.client.ReadText();
								if (lKDC.Equals(UKDCHost)) {
									ukc++;
								} else if (lKDC.Equals(SKDCHost)) {
									sk++;
								}
								continue;
							}
							throw new ExceptionFormatter(reqException);
						}
						throw new ExceptionFormatter(reqException);
					}
				}
				// Every user-realm KDC failed with a timeout or an unknown host.
				if (ukc == UserRealmKDCHost.Size()) {
					throw KerberosConfig.CreateMissingKdcException(this.config.Realm());
				}
				if (SpnRealmKDCHost.Size() > 0 && sk == SpnRealmKDCHost.Size()) {
					throw KerberosConfig.CreateMissingKdcException(this.config.TgsRealm());
				}
				return client.ReadBytes();
			}
			catch (System.Exception MainException) {
				throw new ExceptionFormatter(MainException);
			}
		}

		/// <summary>
		/// Parses the SPN realm's KDC. Example: "kdc2:750" gives host kdc2 and port 750, and ToInt
		/// is given 88 as its fallback. A string that does not split into two parts is the host,
		/// with DefaultKdcPort. A port of zero or less becomes 88.
		/// </summary>
		private void SetTgsKdc(string KDCInfo) {
			string[] HostAndPort = NameEquality.Split(KDCInfo, ":");
			string Host = null;
			int Port = 0;
			if (HostAndPort.Length == 2) {
				Host = HostAndPort[0].Trim();
				Port = StringUtil.ToInt(HostAndPort[1].Trim(), 88);
			} else { 
				Host = KDCInfo;
				Port = this.config.DefaultKdcPort();
			}
			if (Port <= 0) {
				Port = 88;
			}
			this.client.SendCommand("TGSKDCHost=" + Host);
			this.client.SendCommand("TGSKDCPort=" + Port);
		}

		/// <summary>
		/// Same parsing as SetTgsKdc, except that a bare host takes the configured Port, and the
		/// result goes to the client's host and port setters.
		/// </summary>
		private void SetKdc(string KDCInfo) {
			string[] HostAndPort = NameEquality.Split(KDCInfo, ":");
			string Host = null;
			int Port = 0;
			if (HostAndPort.Length == 2) {
				Host = HostAndPort[0].Trim();
				Port = StringUtil.ToInt(HostAndPort[1].Trim(), 88);
			} else { 
				Host = KDCInfo;
				Port = this.config.Port();
			}
			if (Port <= 0) {
				Port = 88;
			}
			this.client.SetHostName(Host);
			this.client.SetPortNumber(Port);
		}

		/// <summary>
		/// The 24-byte buffer holds 16 in bytes 0 to 3 and 50 in bytes 20 to 23, leaves bytes 4 to
		/// 19 zero, and is encoded by ByteTransform.
		/// </summary>
		private static string BuildChecksumSetting() {
			TextBuffer requestLogBuilder = new TextBuffer();
			byte[] GssChecksum = new byte[24];
			Asn1Utilities.WriteNumber(16L, GssChecksum, 0, 4);
			Asn1Utilities.WriteNumber(50L, GssChecksum, 20, 4);
			requestLogBuilder.Append("GSSChecksum").Append("=").Append(Encoding.UTF8.GetString(ByteTransform.Encode(GssChecksum, false)));
            String checksumMSG = requestLogBuilder.ToString();
			return checksumMSG;
		}

		private void Log(string payload, int LogLevel) {
			if (this.logger != null) {
				this.logger.LogAtLevel(payload, LogLevel);
			}
		}
    }
}
