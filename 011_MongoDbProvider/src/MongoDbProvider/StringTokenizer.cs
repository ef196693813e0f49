/*
 * Splits a string into tokens at any of a set of delimiter characters, enumerator-style: MoveNext
 * asks whether a token remains, and GetCurrent reads it and moves on. HasMoreTokens records where
 * the next token starts, so the following ReadToken can reuse it without skipping delimiters
 * again. The default delimiters are space, tab, newline, carriage return and form feed. Two
 * options decide whether delimiters come back as one-character tokens and whether runs of
 * delimiters are skipped.
 */
using System;
namespace MongoDbProvider
{
	internal sealed class StringTokenizer : xYn
	{
		private int position;
		private string source = "";
		/// <summary>
		/// Start of the next token cached by HasMoreTokens, or -1 when nothing is cached.
		/// </summary>
		private int nextPosition = -1;
		private bool returnDelimiters;
		private bool delimitersChanged;
		private int length;
		private string delimiters = " \t\n\r\f";
		/// <summary>
		/// When false, delimiters are not skipped, so each delimiter ends exactly one token and
		/// adjacent delimiters produce empty tokens.
		/// </summary>
		private bool skipLeading = true;
		/// <summary>
		/// Largest delimiter character; any input character above it is known not to be a delimiter
		/// without searching the delimiter string.
		/// </summary>
		private char maxDelimiter;
		internal StringTokenizer()
		{
			this.Reset();
		}
		public void Reset()
		{
			this.source = "";
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			this.length = 0;
			this.delimiters = " \t\n\r\f";
			this.returnDelimiters = false;
			this.skipLeading = true;
		}
		/// <summary>
		/// Starts a new scan of text: returnDelimiters goes back to false, while skipLeading keeps
		/// its current value. text must not be null, since its Length is read.
		/// </summary>
		public void Initialize(string text, string delimiterChars)
		{
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			this.source = text;
			this.length = this.source.Length;
			this.delimiters = delimiterChars;
			this.returnDelimiters = false;
			this.ComputeMaxDelimiter();
		}
		public void SetSkipLeading(bool value)
		{
			this.skipLeading = value;
		}
		public string GetNextToken()
		{
			string result = this.ReadToken();
			return result;
		}
		private void ComputeMaxDelimiter()
		{
			if (this.delimiters == null)
			{
				this.maxDelimiter = '\0';
			}
			else
			{
				char c = '\0';
				// For delimiters " ,;" the result is ';', so letters, all above it, are rejected
				// without an IndexOf search.
				for (int i = 0; i < this.delimiters.Length; i++)
				{
					char c2 = this.delimiters[i];
					if (c < c2)
					{
						c = c2;
					}
				}
				this.maxDelimiter = c;
			}
		}
		internal StringTokenizer(string text, string delimiterChars, bool returnDelims)
		{
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			this.source = text;
			this.length = text.Length;
			this.delimiters = delimiterChars;
			this.returnDelimiters = returnDelims;
			this.ComputeMaxDelimiter();
			this.skipLeading = true;
		}
		private int SkipDelimiters(int start)
		{
			if (this.delimiters == null)
			{
				this.delimiters = "";
			}
			int i = start;
			int result;
			if (!this.skipLeading)
			{
				result = i;
			}
			else
			{
				// With returnDelimiters set nothing is skipped, which leaves the delimiter for
				// ScanToken to return as a token.
				while (!this.returnDelimiters && i < this.length)
				{
					char c = this.source[i];
					if (c > this.maxDelimiter || this.delimiters.IndexOf(c) < 0)
					{
						break;
					}
					i++;
				}
				result = i;
			}
			return result;
		}
		private int ScanToken(int start)
		{
			int i;
			for (i = start; i < this.length; i++)
			{
				char c = this.source[i];
				if (c <= this.maxDelimiter && this.delimiters.IndexOf(c) >= 0)
				{
					break;
				}
			}
			// When the scan stops at once on a delimiter and delimiters are returned, that one
			// character becomes the token. In "a,b" with ",", a scan starting at 1 ends at 2.
			if (this.returnDelimiters && start == i)
			{
				char c = this.source[i];
				if (c <= this.maxDelimiter && this.delimiters.IndexOf(c) >= 0)
				{
					i++;
				}
			}
			return i;
		}
		public bool HasMoreTokens()
		{
			this.nextPosition = this.SkipDelimiters(this.position);
			bool result = this.nextPosition < this.length;
			return result;
		}
		public string ReadToken()
		{
			// A position cached by HasMoreTokens is reused; otherwise delimiters are skipped from
			// the current position.
			this.position = ((this.nextPosition >= 0 && !this.delimitersChanged) ? this.nextPosition : this.SkipDelimiters(this.position));
			this.delimitersChanged = false;
			this.nextPosition = -1;
			string result;
			if (this.position >= this.length)
			{
				// Past the end, an empty string is returned rather than an exception.
				result = "";
			}
			else
			{
				int num = this.position;
				this.position = this.ScanToken(this.position);
				if (this.skipLeading)
				{
					result = ByteUtilities.R(this.source, num, this.position);
				}
				else
				{
					// Without skipping, the delimiter that ended the token is consumed here and
					// left out of the token. For "a,,b" with ",", the first call spans 0..1 and
					// moves to 2. The second stops at once on the comma at 2, spans 2..2 and moves
					// to 3. The third spans 3..4.
					this.position++;
					result = ByteUtilities.R(this.source, num, this.position - 1);
				}
			}
			return result;
		}
		public override bool MoveNext()
		{
			bool result = this.HasMoreTokens();
			return result;
		}
		/// <summary>
		/// Each call consumes a token, so it is meant to be called once per MoveNext.
		/// </summary>
		public override object GetCurrent()
		{
			object result = this.ReadToken();
			return result;
		}
	}
}
