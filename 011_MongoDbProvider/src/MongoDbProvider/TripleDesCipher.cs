/*
 * Configures a HeaderParser, passes input strings to it through Transform and reads a result
 * string back through GetResult. A CryptoException from Transform is turned into CryptoException2.
 * Among the defaults set at construction are the strings "3DES" and "SHA256", an empty byte array
 * and several boolean flags. Status, detail and data callbacks from the parser pass on to an
 * optional xva handler.
 */
using System;
namespace MongoDbProvider
{
	internal class TripleDesCipher : DecryptionEvents, IDisposable
	{
		private HeaderParser parser = null;
		private xva events = null;
		public TripleDesCipher() : this(null)
		{
		}
		public TripleDesCipher(xva handler) : this(handler, null)
		{
		}
		public TripleDesCipher(xva handler, object owner)
		{
			this.events = handler;
			// A CryptoException during setup is swallowed, so the settings after the failing call
			// stay unapplied.
			try
			{
				this.parser = new HeaderParser(this, (owner == null) ? this : owner);
				this.parser.F(true);
				this.parser.Y("3DES");
				this.parser.w(true);
				this.parser.k(false);
				this.parser.v(false);
				this.parser.rx("");
				this.parser.rY(new byte[0]);
				this.parser.T("");
				this.parser.rw("");
				this.parser.q(true);
				this.parser.i("SHA256");
				this.parser.n(false);
				this.parser.a(false);
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.parser != null)
			{
				this.parser.Dispose();
				this.parser = null;
			}
		}
		public string GetResult()
		{
			// Reads the parser's S().UM() directly; a CryptoException from it is not translated.
			string result = this.parser.S().UM();
			return result;
		}
		public string Transform(string input)
		{
			string result;
			try
			{
				result = this.parser.L(input);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
			return result;
		}
		public virtual void OnStatus(int code, string message)
		{
			if (this.events != null)
			{
				this.events.O(code, message);
			}
		}
		public virtual void OnDetail(string name, string value, string kind, string detail)
		{
			if (this.events != null)
			{
				this.events.K(name, value, kind, detail);
			}
		}
		public virtual void OnData(string name, string value, string kind, byte[] data)
		{
			if (this.events != null)
			{
				this.events.b(name, value, kind, data);
			}
		}
	}
}
