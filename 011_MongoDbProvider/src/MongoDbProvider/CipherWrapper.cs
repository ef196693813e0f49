/*
 * Feeds bytes and strings into a HashTransform and returns its ComputeHash result. CryptoException
 * from the setters and from the feeding calls is turned into CryptoException2. Before any caller
 * setting, the constructor applies defaults: algorithm 2, finalized true, empty source path, empty
 * data and empty key. Callers set mode, padding and key, feed data with the Process methods, call
 * Finish to run ProcessInput, then read GetOutput. Warnings and progress reported by the transform
 * come back through OnWarning and OnProgress and go on to the optional handler.
 */
using System;
namespace MongoDbProvider
{
	internal class CipherWrapper : IProgressListener, IDisposable
	{
		private HashTransform transform = null;
		private xvP events = null;
		public CipherWrapper() : this(null)
		{
		}
		public CipherWrapper(xvP handler) : this(handler, null)
		{
		}
		public CipherWrapper(xvP handler, object owner)
		{
			this.events = handler;
			// A CryptoException during setup is swallowed, so the constructor does not fail
			// because of one, and the defaults after the failing call stay unapplied.
			try
			{
				// When no owner is given, the wrapper passes itself as owner as well as listener,
				// so callbacks come to this instance.
				this.transform = new HashTransform(this, (owner == null) ? this : owner);
				this.transform.SetAlgorithm(2);
				this.transform.SetFinalized(true);
				this.transform.SetSourcePath("");
				this.transform.AddData(new byte[0]);
				this.transform.SetKey(new byte[0]);
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.transform != null)
			{
				this.transform.Dispose();
				this.transform = null;
			}
		}
		public void SetMode(int mode)
		{
			try
			{
				this.transform.SetAlgorithm(mode);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void SetPadding(bool value)
		{
			try
			{
				this.transform.SetFinalized(value);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public byte[] GetOutput()
		{
			// ComputeHash is called without the try/catch the setters use, so any CryptoException
			// from it reaches the caller unchanged.
			byte[] result = this.transform.ComputeHash();
			return result;
		}
		public void Process(byte[] data)
		{
			try
			{
				this.transform.AddData(data);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void ProcessRange(byte[] data, int offset, int count)
		{
			try
			{
				// The data, offset and count go through ByteUtilities.L first, and that result is
				// what gets added.
				this.transform.AddData(ByteUtilities.L(data, offset, count));
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void ProcessString(string text)
		{
			try
			{
				// The text goes through xwv.a together with the transform's L() value, and the
				// resulting bytes are added.
				this.transform.AddData(xwv.a(text, ((DisposableBase)this.transform).L()));
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void SetKey(byte[] key)
		{
			try
			{
				this.transform.SetKey(key);
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public void Finish()
		{
			try
			{
				this.transform.ProcessInput();
			}
			catch (CryptoException error)
			{
				throw new CryptoException2(error);
			}
		}
		public virtual void OnWarning(int code, string message)
		{
			// The handler is optional; without one the notification is dropped.
			if (this.events != null)
			{
				this.events.J(code, message);
			}
		}
		public virtual void OnProgress(long bytesProcessed, int percent)
		{
			if (this.events != null)
			{
				this.events.x(bytesProcessed, percent);
			}
		}
	}
}
