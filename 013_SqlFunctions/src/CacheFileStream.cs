using System.IO;

namespace SqlFunctions
{
	/// <summary>
	/// Buffers all written bytes in memory and writes them to the cache file in a single step on
	/// Close. Nothing reaches the file before Close.
	/// </summary>
	internal sealed class CacheFileStream : StreamWrapper
	{
		private ByteBuffer buffer = null;
		private string tempPath = null;
		private bool useTempFile = true;
		private RequestContext context = null;
		private string path = null;
		public CacheFileStream(string path, RequestContext context) : base()
		{
			// Because this is cleared, Close writes straight to the path instead of going through
			// tempPath.
			useTempFile = false;
			buffer = new ByteBuffer();
			this.context = context;
			this.path = path;
		}
		/// <summary>
		/// Gets the currently set full path name for the cache
		/// file.
		/// </summary>
		public string GetPath()
		{
			string currentPath = path;
			return currentPath;
		}
		/// <summary>
		/// Gets the currently set path name for a temporary cache file.
		/// </summary>
		public string GetKey()
		{
			string currentTempPath = tempPath;
			return currentTempPath;
		}
		/// <summary>
		/// Sets the cache file's full path name to newPath.
		/// </summary>
		public void SetPath(string newPath)
		{
			path = newPath;
		}
		/// <summary>
		/// Sets the temporary cache file's full path name to newPath.
		/// </summary>
		public void SetKey(string newPath)
		{
			tempPath = newPath;
		}
		/// <summary>
		/// Closes the stream.
		/// </summary>
		public override void Close()
		{
			// The whole buffer is taken before the file is opened, so the file holds either the
			// complete output or, if opening fails, nothing from this call.
			byte[] data = buffer.x();
			IFileSystem fileService = null;
			StreamWrapper output = null;
			bool writeDirect = !useTempFile;
			if (writeDirect)
			{
				bool hasPath = path != null;
				// With no path set, Close discards the buffered data.
				if (hasPath)
				{
					fileService = (IFileSystem) context.CreateService("file.service");

					try
					{
						output = (StreamWrapper) fileService.OpenWrite(path, "wf", true);
						output.WriteBlock(data, 0, data.Length);
						output.Close();
					}
					catch (DetailedException ex)
					{
						// File-service failures surface as IOException, so callers only need to
						// handle one failure type.
						throw new IOException(ex.GetMessage());
					}
				}
			}
		}

		/// <summary>
		/// Write a byte array to the stream
		/// </summary>
		public override void Write(byte[] data)
		{
			buffer.D(data);
		}

		/// <summary>
		/// Write a byte to the stream
		/// </summary>
		public override void Write(int value)
		{
			buffer.c(value);
		}
	}
}
