/*
 * Splits a string into tokens at any character of a delimiter set, optionally returning each
 * delimiter as a one-character token. HasMoreTokens stores in newPosition where the next token
 * starts, and NextToken reuses that value once before resetting it to -1. HasNext and Next expose
 * the same walk through the cursor base.
 */
using System;

namespace SqlFunctions {
	internal sealed class StringTokenizer2 : ArrayListCursor {
		private int currentPosition;

		private int newPosition;

		private int maxPosition;

		private string text;

		private string delimiters;

		private bool returnDelimiters;

		private bool            delimitersChanged;

		/// <summary>
		/// Highest delimiter character; any text character above it skips the IndexOf search, so
		/// with the default whitespace set every letter is rejected by one comparison.
		/// </summary>
		private char maxDelimiterChar;

		private void SetMaxDelimiterChar() {
			if(delimiters == null) {
				maxDelimiterChar = '\0';
				return;
            }
char            maxChar='\0';
for(int i=0;i<delimiters.Length;i++) {
				char           ch=delimiters[i];
if(maxChar<ch) {
					maxChar=ch;
}
}
maxDelimiterChar = maxChar;
		}

		internal StringTokenizer2(string str, string delim, bool returnDelims) {
			currentPosition = 0;
			newPosition = -1;
delimitersChanged = false;
// A null string tokenizes as empty, so HasMoreTokens is false from the start.
if(str==null) {
				str="";
}
			text= str;
maxPosition=str.Length;
			delimiters= delim;
			returnDelimiters=returnDelims;
			SetMaxDelimiterChar();
		}

		internal StringTokenizer2(string str, string delim) : this(str, delim, false) {
		}

		internal StringTokenizer2(string str) : this(str, " \t\n\r\f", false) {
		}

		private int SkipDelimiters(int startPos) {
			if(delimiters==null) {
				throw new NullReferenceException();
            }
int i=startPos;
// When delimiters are returned as tokens, nothing is skipped and startPos comes back unchanged.
for(;!returnDelimiters&&i<maxPosition;i++) {
				char           ch=this.text[i];
if(ch>maxDelimiterChar||delimiters.IndexOf(ch)<0) {
					 return i;
                    }
}
return i;
		}

		private int ScanToken(int startPos) {
			int i=startPos;
			for(;i<maxPosition;i++) {
				char           ch=this.text[i];
if(ch<=maxDelimiterChar&&delimiters.IndexOf(ch)>=0) {
					break;
                    }
}
// Stopping at once on a delimiter makes it its own token: "a,b" with "," yields "a", "," and "b".
if(returnDelimiters&&startPos==i) {
				char           ch=this.text[i];
if(ch<=maxDelimiterChar&&delimiters.IndexOf(ch)>=0) {
					i++;
                    }
            }
return i;
		}

		internal bool HasMoreTokens() {
			newPosition=SkipDelimiters(currentPosition);
			return newPosition<maxPosition;
        }

		internal string NextToken() {
			currentPosition=newPosition>=0 && !delimitersChanged?newPosition:SkipDelimiters(currentPosition);
			delimitersChanged=false;
			newPosition= -1;
			if(currentPosition>=maxPosition) {
				// Reached when only delimiters, or nothing, remain.
				throw new Exception();
            }
int start=currentPosition;
			currentPosition=ScanToken(currentPosition);
			var           token=this.text.Substring(start, currentPosition-start);
return token;
		}

		public override bool HasNext() {
			bool           result=this.HasMoreTokens();
return result;
		}

		public override object Next() {
			object           result=this.NextToken();
return result;
		}
	}
}
