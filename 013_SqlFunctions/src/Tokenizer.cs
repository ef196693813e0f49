using System;


namespace SqlFunctions
{
	/// <summary> The string tokenizer class allows an application to break a string into tokens.
	/// It does not distinguish among identifiers, numbers, and quoted strings, nor does it
	/// recognize and skip comments.
	/// </summary>
	internal sealed class Tokenizer : ListIterator
	{
		/// <summary> Current position in the string being parsed.
		/// </summary>
		private System.Int32 position;
		
		/// <summary> Start of the next token as found by HasMoreTokens, or -1 if not
		/// yet known.
		/// </summary>
		private System.Int32 nextPosition;
		
		/// <summary> Length of the string to parse.
		/// </summary>
		private System.Int32 length;
		
		/// <summary> The string being parsed.
		/// </summary>
		private System.String text;
		private System.String delimiters;
		
		/// <summary> Remember if we return the delimiters (true means we do).
		/// Default set at creation.
		/// </summary>
		private bool returnDelims;
		
		/// <summary> Whether the next token position must be recomputed before
		/// the next token is returned.
		/// </summary>
		private bool newToken;
		
		/// <summary>The highest delimiter character, computed at construction time.
		/// </summary>
		private char maxDelimiter;

		internal Tokenizer(System.String s, System.String delim, bool returnDelims)
		{
			position = 0;
			nextPosition = - 1;
			newToken = false;

			if (string.ReferenceEquals(s, null))
                s = "";

			this.text = s;
			length = s.Length;
			
            delimiters = delim;
			
            this.returnDelims = returnDelims;

            this.ComputeMaxDelimiter();
		}
		
		internal Tokenizer(System.String s, System.String delim) : this(s, delim, false)
		{
		}
		
		internal Tokenizer(System.String s) : this(s, " \t\n\r\x000C", false)
		{
		}

		private void  ComputeMaxDelimiter()
		{
            if (string.ReferenceEquals(delimiters, null))
            {
                maxDelimiter = '\0';
                return;
            }

            char surrogate = '\0';
            for (int i = 0; i < delimiters.Length ; i++)
            {
                char thisChar = delimiters[i];
                if (surrogate < thisChar)
                    surrogate = thisChar;
            }

            maxDelimiter = surrogate;
		}
		
		private System.Int32 SkipDelimiters(System.Int32 x)
		{
			/*
			* Returns the index of the first non-delimiter character at or after x.
			* When delimiters are returned as tokens, nothing is skipped.
			*/
			
            if (string.ReferenceEquals(delimiters, null))
                throw new System.NullReferenceException();

			int i = x;
			while (!returnDelims && i < length)
			{
				char c = this.text[i];
                if (c > maxDelimiter || delimiters.IndexOf(c) < 0)
					break;
				i++;
			}
            
            return i;
        }
		
		private System.Int32 ScanToken(System.Int32 x)
		{
			/*
			* Returns the position of the first delimiter character found
			* at or after x.
			*/
			int i = x;
			while (i < length)
			{
				char c = this.text[i];
                if (c <= maxDelimiter && delimiters.IndexOf(c) >= 0)
                    break;
				i++;
			}

            if (returnDelims && x == i)
            {
                char c = this.text[i];
                if (c <= maxDelimiter && delimiters.IndexOf(c) >= 0)
                    i++;
            }
			return i;
		}
		
		/// <summary> Tells whether more tokens are available from the string using the
		/// current delimiter set.
		/// </summary>
		internal bool HasMoreTokens()
		{
			nextPosition = SkipDelimiters(position);
			
			bool hasMore = nextPosition < length;
			return hasMore;
		}
		
		internal System.String NextToken()
		{
			/*
			* If a call to HasMoreTokens() has set the current index position
			* to the start of the next token now jump over it
			*/
			position = nextPosition >= 0 && !newToken?nextPosition:SkipDelimiters(position);
			
			newToken = false;
			nextPosition = - 1;
			if (position >= length)
			{
				throw new System.Exception();
			}
			
			int start = position;
			position = ScanToken(position);
			System.String returnString = this.text.Substring(start, (position) - (start));
			
			return returnString;
		}
		
		public override bool IsDirty()
		{
			bool retVal = HasMoreTokens();
			return retVal;
		}

		public override object GetObject()
		{
			object returnObject = NextToken();
			return returnObject;
		}
	}
}
