/*
 * Wraps a NavigatorHandle with setters for the verbose flag and the home and working directories,
 * getters for directories and for a listed item set, and a Connect call. Its callbacks are relayed
 * to an optional xvD handler. Setters and Connect turn a CryptoException into SftpException; the
 * getters read the navigator directly. The item accessors all index the collection returned by
 * R(), and GetItemCount reports its Count.
 */
using System;
namespace MongoDbProvider
{
	internal class SftpClient : xsr, IDisposable
	{
		private NavigatorHandle navigator = null;
		private xvD events = null;
		public SftpClient() : this(null)
		{
		}
		public SftpClient(xvD handler) : this(handler, null)
		{
		}
		public SftpClient(xvD handler, object owner)
		{
			this.events = handler;
			// A CryptoException during setup is swallowed, so the defaults after the failing call
			// stay unapplied.
			try
			{
				// In these defaults, T, the flag SetVerbose changes, starts true, g starts false
				// and F starts true. Every string member set here starts empty, including w and x,
				// the home and working directories.
				this.navigator = new NavigatorHandle(this, (owner == null) ? this : owner);
				this.navigator.T(true);
				this.navigator.w("");
				this.navigator.Y("");
				this.navigator.n("");
				this.navigator.D("");
				this.navigator.g(false);
				this.navigator.F(true);
				this.navigator.m("");
				this.navigator.a("");
				this.navigator.x("");
				this.navigator.E("");
				this.navigator.u("");
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.navigator != null)
			{
				this.navigator.Dispose();
				this.navigator = null;
			}
		}
		public void SetVerbose(bool value)
		{
			try
			{
				this.navigator.T(value);
			}
			catch (CryptoException error)
			{
				throw new SftpException(error);
			}
		}
		public void SetHomeDirectory(string value)
		{
			try
			{
				this.navigator.w(value);
			}
			catch (CryptoException error)
			{
				throw new SftpException(error);
			}
		}
		public int GetItemCount()
		{
			int result = this.navigator.R().Count;
			return result;
		}
		public string GetItemName(int index)
		{
			// Reads the entry at index from R(), casts it to NativeCollection and returns its H()
			// value. An entry of another type makes the cast throw InvalidCastException.
			string result = ((NativeCollection)this.navigator.R()[index]).H();
			return result;
		}
		public string GetItemPath(int index)
		{
			// Same lookup as GetItemName, but returns the entry's T() value.
			string result = ((NativeCollection)this.navigator.R()[index]).T();
			return result;
		}
		public string GetCurrentDirectory()
		{
			// Read directly from the navigator with no error translation.
			string result = this.navigator.a();
			return result;
		}
		public void SetWorkingDirectory(string value)
		{
			try
			{
				this.navigator.x(value);
			}
			catch (CryptoException error)
			{
				throw new SftpException(error);
			}
		}
		public string GetDirectory()
		{
			string result = this.navigator.D();
			return result;
		}
		public void Connect()
		{
			try
			{
				// Failures from c() surface as SftpException carrying the navigator's error code.
				this.navigator.c();
			}
			catch (CryptoException error)
			{
				throw new SftpException(error);
			}
		}
		/// <summary>
		/// Each callback passes its arguments to the handler member called inside it and does
		/// nothing when no handler was given.
		/// </summary>
		public virtual void OnDirectoryChanged(string path)
		{
			if (this.events != null)
			{
				this.events.v(path);
			}
		}
		public virtual void OnFileDeleted(string path)
		{
			if (this.events != null)
			{
				this.events.n(path);
			}
		}
		public virtual void OnFileCopied(string source, string target, string detail, bool flag)
		{
			if (this.events != null)
			{
				this.events.w(source, target, detail, flag);
			}
		}
		public virtual void OnLinkCreated(string path)
		{
			if (this.events != null)
			{
				this.events.x(path);
			}
		}
		public virtual void OnStatusMessage(int code, string message)
		{
			if (this.events != null)
			{
				this.events.k(code, message);
			}
		}
		public virtual void OnListing(string path, string[] entries)
		{
			if (this.events != null)
			{
				this.events.B(path, entries);
			}
		}
		public virtual void OnFileRead(string path)
		{
			if (this.events != null)
			{
				this.events.f(path);
			}
		}
		public virtual void OnFileWritten(string path)
		{
			if (this.events != null)
			{
				this.events.u(path);
			}
		}
		public virtual void OnFileClosed(string path)
		{
			if (this.events != null)
			{
				this.events.E(path);
			}
		}
		public virtual void OnFileMoved(string source, string target)
		{
			if (this.events != null)
			{
				this.events.q(source, target);
			}
		}
		public virtual void OnPermissionsChanged(string path, string owner, string permissions, bool flag)
		{
			if (this.events != null)
			{
				// Goes to the four-argument q overload, while OnFileMoved uses the two-argument
				// one.
				this.events.q(path, owner, permissions, flag);
			}
		}
		public virtual void OnOwnerChanged(string path, string owner)
		{
			if (this.events != null)
			{
				this.events.G(path, owner);
			}
		}
		public virtual void OnSymlinkRead(string path)
		{
			if (this.events != null)
			{
				this.events.r(path);
			}
		}
	}
}
