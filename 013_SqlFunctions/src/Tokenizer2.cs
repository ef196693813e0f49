using System;
namespace SqlFunctions 
{
	/// <summary>
	/// Splits text on single delimiter characters. Runs of delimiters are skipped unless
	/// returnDelimiters is set; then each delimiter is returned as its own one-character token.
	/// </summary>
	internal sealed  class Tokenizer2:ElementEnumerator
	{
		private int position;
		private int nextPosition;
		/// <summary> 
		/// Length of the string to be tokenized 
		/// </summary>
		private int length;
		/// <summary> 
		/// The string to be tokenized 
		/// </summary>
		private string text;
		/// <summary> 
		/// The delimiter string. 
		/// </summary>
		private string delimiters;
		/// <summary> 
		/// flag: true to return the delimiters as tokens. 
		/// </summary>
		private bool returnDelimiters;
		private bool delimitersChanged;
		/// <summary> 
		/// Character representing the highest order delimiter. 
		/// </summary>
		private char maxDelimiter;
		/// <summary> 
		/// highest order delimiter char 
		/// </summary>
		private void  ComputeMaxDelimiter()
		{
			char highest = default(char);
			if (this.delimiters == null)
			{
				this.maxDelimiter = '\0';
				return ;
			}
			highest = '\0';
			for (int index = 0, count = this.delimiters.Length; index < count; index++)
			{
				char current = this.delimiters[index];
				// No character above maxDelimiter can be a delimiter, which lets the scans skip
				// IndexOf. For " ,;" the highest is ';' (59).
				if (highest < current)
					highest = current;
			}
			this.maxDelimiter = highest;
			return ;
		}
		/// <summary> 
		/// Constructs a string tokenizer for the specified string.
		/// </summary>
		/// <param name="str">
		/// The string to be tokenized.
		/// </param>
		/// <param name="delims">
		/// the delimiter characters. Each character is considered
		/// 	 a delimiter.
		/// </param>
		/// <param name="returnDelims">
		/// flag indicating whether to return the delimiters
		/// 	 as tokens.  Delimiters returned as tokens are equivalent to
		/// 	 empty nextTokens.  However, enumerating through delimiter tokens
		/// 	 should generally be a simple matter of ignoring non-string
		/// 	 tokens.
		/// </param>
		/// <remarks> 
		/// The tokenizer uses the delimiters chars to break the string into
		/// tokens.
		/// </remarks>
		internal Tokenizer2(string str, string delims, bool returnDelims)
		{
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			// A null string is tokenized as empty, so HasMoreTokens returns false.
			if (str == null)
				str = "";
			this.text = str;
			this.length = str.Length;
			this.delimiters = delims;
			this.returnDelimiters = returnDelims;
			this.ComputeMaxDelimiter();
			return ;
		}
		internal Tokenizer2(string str, string delims):this(str, delims, false)
		{
			return ;
		}
		/// <summary>
		/// The default delimiters are whitespace: space, tab, newline, carriage return and form
		/// feed.
		/// </summary>
		internal Tokenizer2(string str):this(str, " \t\n\r\u000C", false)
		{
			return ;
		}
		/// <summary> 
		/// Scans for the next non-duplicate delimiter token.
		/// </summary>
		/// <param name="startIdx">
		/// The index to start scanning from.  Call this with 0 first. 
		/// </param>
		/// <returns> 
		/// The index after the delimiter token just scanned.
		/// </returns>
		private int SkipDelimiters(int startIdx)
		{
			int index = startIdx;
			// Null delimiters throw on any skip, including from HasMoreTokens.
			if (this.delimiters == null)
				throw new System.NullReferenceException();
			// With returnDelimiters set nothing is skipped, so delimiters reach ScanToken.
			while (!this.returnDelimiters && (index < this.length) && ((this.text[index] <= this.maxDelimiter && this.delimiters.IndexOf(this.text[index]) >= 0)))
			{
				index++;
			}
			return (int)index;
		}
		/// <summary> 
		/// Scans for the next delimiter token.
		/// </summary>
		/// <param name="startIdx">
		/// The index to start scanning from.  Call this with 0 first. 
		/// </param>
		/// <returns> 
		/// The index after the nondelimiter token just scanned.
		/// If at end of scanned string, index after last char of scanned string.
		/// </returns>
		private int ScanToken(int startIdx)
		{
			int index = startIdx;
			while ((index < this.length) && ((this.text[index] > this.maxDelimiter || this.delimiters.IndexOf(this.text[index]) < 0)))
			{
				index++;
			}
			// When the token would otherwise be empty, one delimiter character becomes the token.
			// "a,,b" then yields a, ",", ",", b.
			if (this.returnDelimiters && (startIdx == index && ((this.text[index] <= this.maxDelimiter && this.delimiters.IndexOf(this.text[index]) >= 0))))
				index++;
			return (int)index;
		}
		/// <summary> 
		/// Verifies a next token exists. If the next call to NextToken would return a string 
		/// then true is returned, otherwise false is returned. 
		/// </summary>
		internal bool HasMoreTokens()
		{
			bool hasMore = default(bool);
			// Caches where the next token starts so that the following NextToken can reuse it.
			this.nextPosition = this.SkipDelimiters(this.position);
			hasMore = this.nextPosition < this.length;
			return hasMore;
		}
		/// <summary> 
		/// Tokenizes the string
		/// </summary>
		/// <returns> 
		/// The next token extracted. 
		/// </returns>
		internal string NextToken()
		{
			string token = default(string);
			// The cached start is used only if HasMoreTokens set it and the delimiters are
			// unchanged; otherwise the text is rescanned.
			if ((this.nextPosition >= 0) && (!this.delimitersChanged))
			{
				this.position = this.nextPosition;
			}
			else
			{
				this.position = this.SkipDelimiters(this.position);
			}
			this.delimitersChanged = false;
			this.nextPosition = -1;
			if (!(this.position < this.length))
			{
				// At end of text this throws a plain Exception, not NoMoreElementsException2.
				throw new System.Exception();
			}
			int start;
			start = this.position;
			this.position = this.ScanToken(this.position);
			token = this.text.Substring(start, this.position - start);
			return token;
		}
		/// <summary> 
		/// Check to see if another token exists. True if so, false otherwise.
		/// </summary>
		public override  bool HasMoreElements()
		{
			bool hasMore = default(bool);
			hasMore = this.HasMoreTokens();
			return hasMore;
		}
		/// <summary> 
		/// return an object for the next token extracted 
		/// </summary>
		public override  object NextElement()
		{
			object element = default(object);
			element = this.NextToken();
			return element;
		}
	}
}
