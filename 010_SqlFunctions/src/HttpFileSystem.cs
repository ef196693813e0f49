/*
 * Implements the file-system interface over HTTP. Reading opens a GET response stream, and writing
 * opens a POST request whose body is the returned stream. The mode string decides the direction by
 * the characters it contains, and modes that mix reading with writing or that append are rejected.
 * Move, delete, directory creation and last-modified time all throw NotSupportedException.
 * PostRequestStream forwards every stream call to the request body and completes the request when
 * it is disposed.
 */
using System;
using System.IO;
using System.Net;

namespace SqlFunctions
{
	internal sealed class HttpFileSystem : IFileSystem
	{
		public Stream OpenStream(string path, string mode, bool shared)
		{
			// Only the presence of 'w', 'r' and '+' is checked; a mode with neither 'w' nor 'r' is
			// treated as a read.
			if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
			{
				throw new System.NotSupportedException("Can't read and write to HTTP files at the same time");
			}
			if (mode.IndexOf('+') >= 0)
			{
				throw new System.NotSupportedException("Appending to HTTP files not supported at this time");
			}
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(path);
			// Requests carry the current user's default credentials.
			httpWebRequest.UseDefaultCredentials = true;
			Stream result;
			if (mode.IndexOf('w') >= 0)
			{
				result = new HttpFileSystem.PostRequestStream(httpWebRequest);
			}
			else
			{
				// The request is sent here, and the caller owns the response stream and must
				// dispose it.
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				result = httpWebResponse.GetResponseStream();
			}
			return result;
		}

		public void Move2(string source, string destination)
		{
			throw new System.NotSupportedException("Move() not supported for HTTP access");
		}

		public void Delete2(string path)
		{
			throw new System.NotSupportedException("Delete() not supported for HTTP access");
		}

		public void CreateDirectory(string path)
		{
			throw new System.NotSupportedException("CreateDir() not supported for HTTP access");
		}

		/// <summary>
		/// Only the URI path is used, so a path ending in "/dir/a.csv" with a query string gives
		/// "a.csv". A relative path makes the Uri constructor throw.
		/// </summary>
		public string GetFileName(string path)
		{
			Uri uri = new Uri(path);
			string fileName = Path.GetFileName(uri.AbsolutePath);
			return fileName;
		}

		public long GetLastModified2(string path)
		{
			throw new System.NotSupportedException("GetLastModified() not supported for HTTP access");
		}

		public Stream OpenWrite(string path, string mode, bool shared)
		{
			// Appending 'w' turns a plain or empty mode into a write, but a mode that already
			// holds 'r' then fails the read-write check.
			Stream stream = this.OpenStream(path, mode + "w", shared);
			return stream;
		}

		private sealed class PostRequestStream : Stream
		{
			private HttpWebRequest request;
			
			private Stream inner;
			/// <summary>
			/// The method is set to POST before the request stream is opened, because the request
			/// cannot be changed once its body is open.
			/// </summary>
			public PostRequestStream(HttpWebRequest webRequest)
			{
				this.request = webRequest;
				this.request.Method = "POST";
				this.inner = webRequest.GetRequestStream();
			}

			/// <summary>
			/// The body is closed before GetResponse, so the request is complete when it is sent.
			/// The response is closed at once, and clearing inner makes a second Dispose do
			/// nothing.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if ((disposing && this.inner != null))
				{
                    this.inner.Dispose();
					this.request.GetResponse().Close();
					this.inner = null;
				}
			}

			public override System.IAsyncResult BeginRead(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state)
			{
				return this.inner.BeginRead(buffer, offset, count, callback, state);
			}

			public override System.IAsyncResult BeginWrite(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state)
			{
				return this.inner.BeginWrite(buffer, offset, count, callback, state);
			}

			public override int EndRead(System.IAsyncResult asyncResult)
			{
				return this.inner.EndRead(asyncResult);
			}

			public override void EndWrite(System.IAsyncResult asyncResult)
			{
				this.inner.EndWrite(asyncResult);
			}

			public override void Flush()
			{
				this.inner.Flush();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				return this.inner.Read(buffer, offset, count);
			}

			public override int ReadByte()
			{
				return this.inner.ReadByte();
			}

			public override long Seek(long offset, System.IO.SeekOrigin origin)
			{
				return this.inner.Seek(offset, origin);
			}

			public override void SetLength(long value)
			{
				this.inner.SetLength(value);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				this.inner.Write(buffer, offset, count);
			}

			public override void WriteByte(byte value)
			{
				this.inner.WriteByte(value);
			}

			public override bool CanRead
			{
				get
				{
					return this.inner.CanRead;
				}
			}

			public override bool CanSeek
			{
				get
				{
					return this.inner.CanSeek;
				}
			}

			public override bool CanWrite
			{
				get
				{
					return this.inner.CanWrite;
				}
			}

			public override long Length
			{
				get
				{
					return this.inner.Length;
				}
			}

			public override long Position
			{
				get
				{
					return this.inner.Position;
				}
				set
				{
					this.inner.Position = value;
				}
			}
		}
	}
}
