/*
 * Implements SASL PLAIN in two ProcessToken calls: the first builds the credential message and
 * sets state 5, the second sets an empty output. Only after the second call does IsComplete report
 * true.
 */
using System;
namespace MongoDbProvider
{
	internal class PlainMechanism: SaslMechanismBase {
		private string userName;
		private string password;
		private AuthState state;
		private byte[] outputToken;

		public virtual String GetMechanismName() {
			String MechanismName = "PLAIN";
            return MechanismName;
        }

		public virtual void ProcessToken(byte[] bytes) {
            switch (this.state.GetValue()) {
				case 1:
					this.outputToken = this.BuildResponse(bytes);
					this.state = AuthState.Create(5);
					break;
				case 5:
					this.outputToken = new byte[0];
				break;
			}
		}

		public virtual bool IsComplete() {
			if (this.state.GetValue() == 5 && this.outputToken.Length == 0) {
				return true;
			} else {
				return false;
			}
        }

		public virtual byte[] GetOutputToken() {
			return this.outputToken;
		}

		/// <summary>
		/// The flag has no effect for this mechanism.
		/// </summary>
		public virtual void SetSkipInitialToken(bool qop) {}

		/// <summary>
		/// An empty challenge produces NUL, user name, NUL, password as UTF-8, which is the PLAIN
		/// layout with an empty authorization identity. A non-empty challenge is copied back
		/// unchanged. Example: user u and password p give bytes 0, 117, 0, 112.
		/// </summary>
		private byte[] BuildResponse(byte[] bytes) {
			ItemList<byte> resp = new ItemList<byte>();
			try {
				if (bytes.Length == 0) {
					resp.Add(0);
					byte[] uSrc = System.Text.Encoding.UTF8.GetBytes(this.userName);
					foreach (byte k in uSrc) {
						resp.Add(k);
					}
					resp.Add(0);
					byte[] pSrc = System.Text.Encoding.UTF8.GetBytes(this.password);
					foreach (byte k in pSrc) {
						resp.Add(k);
					}
				} else {
					foreach (byte k in bytes) {
						resp.Add(k);
					}
				}
			} catch (System.Exception MainException) {
				throw new ExceptionFormatter(MainException);
			}
			int l = 0;
			byte[] response = new byte[resp.Size()];
			ItemEnumerator<byte> enumerator = resp.Enumerate();
			try 
			{
				while (enumerator.MoveNext())
				{
					byte k = enumerator.Current;
					response[l++] = k;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return response;
        }
	}
}
