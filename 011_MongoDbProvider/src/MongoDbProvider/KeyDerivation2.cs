/*
 * Configures a KeyDerivation object and drives it to produce a key, turning CryptoException from
 * each setter and from Derive into CryptoException2. Defaults applied at construction are hash
 * index 0, 10000 iterations, key size 1024, empty password and salt, key-generated flag false and
 * derivation mode 1. Callers change settings, call Derive to run GenerateKey, then read
 * GetDerivedKey. Messages from the derivation come back through OnMessage to the optional handler.
 */
using System;
namespace MongoDbProvider
{
	internal class KeyDerivation2 : IPasswordHandler, IDisposable
	{
		private KeyDerivation derivation = null;
		private xvi events = null;
		public KeyDerivation2() : this(null)
		{
		}
		public KeyDerivation2(xvi handler) : this(handler, null)
		{
		}
		public KeyDerivation2(xvi handler, object owner)
		{
			this.events = handler;
			// A CryptoException here is swallowed, leaving the later defaults unset without
			// failing the constructor.
			try
			{
				this.derivation = new KeyDerivation(this, (owner == null) ? this : owner);
				this.derivation.SetHashIndex(0);
				this.derivation.SetIterations(10000);
				this.derivation.SetKeySize(1024);
				this.derivation.SetPassword(new byte[0]);
				this.derivation.SetSalt(new byte[0]);
				this.derivation.SetKeyGenerated(false);
				this.derivation.SetDerivationMode(1);
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.derivation != null)
			{
				this.derivation.Dispose();
				this.derivation = null;
			}
		}
		/// <summary>
		/// Sets the hash index, whose default is 0, not a general option.
		/// </summary>
		public void SetOption(int value)
		{
			try
			{
				this.derivation.SetHashIndex(value);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void SetIterations(int value)
		{
			try
			{
				this.derivation.SetIterations(value);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public byte[] GetDerivedKey()
		{
			// This is not inside a try/catch, so a CryptoException from the derivation reaches the
			// caller as is.
			byte[] result = this.derivation.GetDerivedKey();
			return result;
		}
		/// <summary>
		/// Sets the key size on the derivation (default 1024), not a block size.
		/// </summary>
		public void SetBlockSize(int value)
		{
			try
			{
				this.derivation.SetKeySize(value);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void SetPassword(string password)
		{
			try
			{
				// The string goes through xwv.a with the derivation's L() value before it is set
				// as the password bytes.
				this.derivation.SetPassword(xwv.a(password, this.derivation.L()));
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void SetSalt(byte[] salt)
		{
			try
			{
				this.derivation.SetSalt(salt);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		/// <summary>
		/// Sets the derivation mode (default 1), not a round count; the iteration count goes
		/// through SetIterations.
		/// </summary>
		public void SetRounds(int value)
		{
			try
			{
				this.derivation.SetDerivationMode(value);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void Derive()
		{
			try
			{
				this.derivation.GenerateKey();
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public virtual void OnMessage(int code, string message)
		{
			if (this.events != null)
			{
				this.events.N(code, message);
			}
		}
	}
}
