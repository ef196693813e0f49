/*
 * Owns a security credentials handle and frees it through SecurityBase.FreeCredentialsHandle at
 * most once, either on Dispose or from the finalizer. It also records the agent settings given to
 * SetSettings, so MatchesSettings can tell whether an existing handle fits a new request.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace MongoDbProvider {
	internal sealed class CredentialsHandle : IDisposable
	{
	
		//Fields
		private SecHandle credHandle = null;
		private bool disposed = false;

		//Constructors
		public CredentialsHandle(SecHandle credHandle)
		{
			this.credHandle = credHandle;
		}

		~CredentialsHandle()
		{
			Dispose(false);
		}

		//Properties
		public SecHandle GetCredentialsHandle()
		{
			return credHandle;
		}

		//Methods
		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization after an explicit Dispose stops the finalizer from running
			// Dispose again.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Freeing is skipped when already disposed or when no handle was given. Errors from
			// the free call are swallowed, and the handle is nulled either way.
			if (!(disposed || credHandle == null))
			{
				try
				{
					SecurityBase.FreeCredentialsHandle(credHandle);
				}
				catch{}
				finally
				{
					credHandle = null;
				}
			}
			disposed = true;
		}
	
		public override bool Equals(object o)
		{
			if (o == null || !(o is CredentialsHandle)) return false;
			CredentialsHandle sck = (o as CredentialsHandle);
			// Instances with a null handle are never equal, not even to themselves.
			if (this.credHandle == null || sck.GetCredentialsHandle() == null) return false;
			return (credHandle.dwLower == sck.GetCredentialsHandle().dwLower && credHandle.dwUpper == sck.GetCredentialsHandle().dwUpper);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public void SetSettings(int agentType, bool isService, bool isClient, bool allowAnyAuthority, int agentProtocol, 
			String agentCipher, String agentHash, IntPtr agentHCertStore)
		{
			this.agentType = agentType;
			this.isService = isService;
			this.isClient = isClient;
			this.allowAnyAuthority = allowAnyAuthority;
			this.agentProtocol = agentProtocol;
			this.agentCipher = agentCipher;
			this.agentHash = agentHash;
			this.agentHCertStore = agentHCertStore;
		}

		public bool MatchesSettings(int agentType, bool isService, bool isClient, bool allowAnyAuthority, int agentProtocol, 
			String agentCipher, String agentHash, IntPtr agentHCertStore)
		{
			// Strings are compared null-safely by value; the certificate store pointer is compared
			// by address.
			return (this.agentType == agentType &&
				this.isService == isService &&
				this.isClient == isClient &&
				this.allowAnyAuthority == allowAnyAuthority &&
				this.agentProtocol == agentProtocol &&
				((this.agentCipher == null && agentCipher == null) || (this.agentCipher != null && this.agentCipher.Equals(agentCipher))) &&
				((this.agentHash == null && agentHash == null) || (this.agentHash != null && this.agentHash.Equals(agentHash))) &&
				this.agentHCertStore == agentHCertStore);

		}
		
		private int agentType;
		private bool isService;
		private bool isClient;
		private bool allowAnyAuthority;
		private int agentProtocol;
		private String agentCipher;
		private String agentHash;
		private IntPtr agentHCertStore;
	}
}
