/*
 * Holds settings and per-run state for a NetworkComponent-based writer: indent and newline text, a
 * quote character, a stream-closing flag, stream references, a buffer, a queue and row and column
 * counters. ResolveOption reads and sets options by name. Reset closes the output and clears the
 * run state. Notify forwards messages to an optional logger.
 */
using System.IO;
namespace SqlFunctions
{
	internal sealed class CsvWriter : NetworkComponent
	{
		private IIndexLogger logger;
		private string prefix = "";
		private string indent = "\t";
		private string newLine = "\r\n";
		private IStreamSource inputStream = null;
		private IStreamSource outputStream = null;
		private bool closeStream = true;
		private bool ownsStream = true;
		private ByteBuffer5 buffer = new ByteBuffer5();
		private PendingQueue queue = new PendingQueue();
		private int rowIndex = 0;
		private int columnIndex = 0;
		private char quoteChar = '"';
		private bool started = false;
		/// <summary>
		/// The logger is kept only when w implements IIndexLogger; otherwise Notify drops messages.
		/// z goes to the base constructor.
		/// </summary>
		public CsvWriter(object w, object z) : base(z)
		{
			bool flag = w is IIndexLogger;
			if (flag)
			{
				this.logger = (IIndexLogger)w;
			}
			base.SetEncoding("utf-8");
		}
		public string GetIndent()
		{
			string result = this.indent;
			return result;
		}
		/// <summary>
		/// Null is stored as an empty string; SetNewLine does the same.
		/// </summary>
		public void SetIndent(string k)
		{
			this.indent = ((k != null) ? k : "");
		}
		public string GetNewLine()
		{
			string result = this.newLine;
			return result;
		}
		public void SetNewLine(string k)
		{
			this.newLine = ((k != null) ? k : "");
		}
		/// <summary>
		/// GetQuote and SetQuote read and write the closeStream flag, which the CloseStream option
		/// also uses.
		/// </summary>
		public bool GetQuote()
		{
			bool result = this.closeStream;
			return result;
		}
		public void SetQuote(bool k)
		{
			this.closeStream = k;
		}
		public char GetQuoteChar()
		{
			char result = this.quoteChar;
			return result;
		}
		public void SetQuoteChar(char k)
		{
			this.quoteChar = k;
		}
		/// <summary>
		/// For CloseStream and QuoteChar, a setting with no assignment returns the current value as
		/// text. An assignment stores the new value and returns an empty string. Any other key goes
		/// to the base class.
		/// </summary>
		protected internal override string ResolveOption(IniSetting k)
		{
			string result;
			if (k.KeyMatches("CloseStream"))
			{
				if (k.HasNoAssignment())
				{
					result = "" + this.GetQuote();
					return result;
				}
				this.SetQuote(k.GetBool());
			}
			else
			{
				if (k.KeyMatches("QuoteChar"))
				{
					if (k.HasNoAssignment())
					{
						result = "" + this.GetQuoteChar();
						return result;
					}
					// Only the first character of the value is used.
					this.SetQuoteChar(k.GetValue()[0]);
				}
				else
				{
					result = base.ResolveOption(k);
					return result;
				}
			}
			result = "";
			return result;
		}
		public void Reset()
		{
			// A CryptoException while closing is ignored, so the state below is still cleared.
			try
			{
				this.CloseOutput();
			}
			catch (CryptoException)
			{
			}
			this.buffer.Clear();
			this.queue.Clear();
			this.rowIndex = 0;
			this.columnIndex = 0;
			this.started = false;
		}
		private void CloseOutput()
		{
			// The stream is closed only when this writer owns it, and IOException from Close is
			// ignored. Both stream references are cleared either way.
			if (this.ownsStream && this.outputStream != null)
			{
				try
				{
					this.outputStream.Close();
				}
				catch (IOException)
				{
				}
			}
			this.inputStream = (this.outputStream = null);
			this.started = false;
		}
		public override void Notify(int k, string w)
		{
			if (this.logger != null)
			{
				this.logger.Notify(k, w);
			}
		}
	}
}
