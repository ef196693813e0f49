/*
 * Reads a feed through the file service at url plus an optional query suffix. The text goes in
 * 2048-byte chunks to a ContentWriter bound to the request context. Any error that writer reports
 * afterwards becomes a LogException.
 */
using System;

namespace SqlFunctions
{
	internal sealed class FileFeedSource: ITokenHandler{

		private string querySuffix = "";
		private ContentWriter contentWriter = null;
		private string url = "";

		public FileFeedSource(String url){
			this.url = url;
		}

		public FileFeedSource(String url, bool absolute){
			this.url = url;
		}

		public void SetQuerySuffix(string suffix){
			this.querySuffix = suffix;
		}

		public void ReadFeedFile(RequestContext context, bool flag)
		{
			string path = this.url + this.querySuffix;
			StreamWrapper stream = null;
			try{
				byte[] buffer = new byte[2048];
				int count = 0;
				IFileSystem fileSystem = (IFileSystem)context.ek("file.service");
				stream = (StreamWrapper)fileSystem.OpenStream(path, "r", false);
				contentWriter = new ContentWriter(context);
				// Reading stops when ReadBuffer returns -1; each chunk is converted over only its
				// count bytes, so leftover bytes from a longer earlier read are not reused.
				while ((count = stream.ReadBuffer(buffer)) != -1){
					string text = ByteConverter.K(buffer, 0, count);
					contentWriter.a(text);
				}
				if (contentWriter.v() != null)
					throw new LogException(contentWriter.v(), contentWriter.y());
			}
			catch (System.IO.IOException ex){
				throw new LogException("mirorel:call", "The feed file " + path + " could not be read because of the following error. " + ExceptionFormatter.T(ex));
			}
			finally{
				// Close failures are swallowed, so they do not replace the read's own result or
				// exception.
				try{
					if (stream != null)
						stream.Close();
				}
				catch (System.IO.IOException){
				}
			}
		}

		public ColumnInfo2 GetInfo(RequestContext context){
			throw new LogException("info_not_available", "Info is not available for file calls.");
		}
	}
}
