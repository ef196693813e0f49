/*
 * Keeps the settings for delimited text output, namely the delimiter (tab by default), the line
 * ending ("\r\n"), a header flag and a quote character, and exposes them through getter/setter
 * pairs and two configuration keys. The getters' names don't match their values: GetKeySize
 * returns the delimiter, IsNonWindowsMono the line ending, IsWindowsPlatform the header flag and
 * HasPendingWork the quote character. GetIncludeIv restores the start state. Report forwards to an
 * optional sink.
 */
using System.IO;

namespace SqlFunctions {
    internal sealed class DelimitedTextWriter : InteractiveSession
	{
		private IStreamWritable sink;
		private string delimiter = "\t";
		private string newLine = "\r\n";
		private StreamWrapper2 outputStream = null;
		private StreamWrapper2 currentStream = null;
		private bool hasHeader = true;
		private bool closeStream = true;
		private ByteBuffer2 buffer = new ByteBuffer2();
		private PendingBuffer pending = new PendingBuffer();
		private int rowCount = 0;
		private int columnCount = 0;
		private char quoteChar = '"';
        private bool started = false;
        public DelimitedTextWriter(object a, object d) : base(d)
		{
            // If a does not implement IStreamWritable, sink stays null and Report does nothing.
            bool flag = a is IStreamWritable;
			if (flag)
			{
                this.sink = (IStreamWritable)a;
			}
            ((SynchronizedComponent)this).SetCharset("utf-8");
		}
		public string GetKeySize()
		{
			string result = this.delimiter;
			return result;
		}
		public void SetDelimiter(string a)
		{
			// A null delimiter is stored as "", so GetKeySize never returns null.
			this.delimiter = ((a != null) ? a : "");
		}
		public string IsNonWindowsMono()
		{
			string result = this.newLine;
			return result;
		}
		public void SetNewLine(string a)
		{
			this.newLine = ((a != null) ? a : "");
		}
		public bool IsWindowsPlatform()
		{
			bool result = this.hasHeader;
			return result;
		}
		public void SetHasHeader(bool a)
		{
			this.hasHeader = a;
		}
		public char HasPendingWork()
		{
			char result = this.quoteChar;
			return result;
		}
		public void SetQuoteChar(char a)
		{
			this.quoteChar = a;
		}
		/// <summary>
		/// When a.Q() is true, the current value is returned as text and nothing is stored.
		/// Otherwise "CloseStream" stores a.c() through SetHasHeader, and "QuoteChar" keeps the
		/// first character of a.O(). A handled key returns "", and any other key goes to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader a)
		{
			string result;
			if (a.c("CloseStream"))
			{
				if (a.Q())
				{
					result = "" + this.IsWindowsPlatform();
					return result;
				}
				this.SetHasHeader(a.c());
			}
            else
			{
				if (a.c("QuoteChar"))
				{
					if (a.Q())
					{
						result = "" + this.HasPendingWork();
						return result;
					}
					this.SetQuoteChar(a.O()[0]);
				}
                else
				{
					result = base.ApplyConfig(a);
					return result;
				}
			}
			result = "";
			return result;
		}
        public void GetIncludeIv()
		{
			try
			{
                // A TlsException while closing is swallowed, so the reset below always runs.
                this.CloseOutput();
			}
			catch (TlsException)
			{
			}
			this.buffer.U();
			this.pending.Clear();
			this.rowCount = 0;
			this.columnCount = 0;
            this.started = false;
		}
		private void CloseOutput()
		{
			// The stream is closed only when closeStream is set; an IOException from closing is
			// ignored.
			if (this.closeStream && this.currentStream != null)
			{
				try
				{
					this.currentStream.CloseStream();
				}
				catch (IOException)
				{
				}
			}
			// Both stream references are cleared even when nothing was closed.
			this.outputStream = (this.currentStream = null);
            this.started = false;
		}
		public override void Report(int a, string d)
		{
			if (this.sink != null)
			{
				this.sink.Report(a, d);
			}
		}
	}
}
