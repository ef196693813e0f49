using System;
namespace RedshiftProvider {
using System;


/// <summary> Convenience class for tokenization of strings.
/// </summary>
internal sealed class StringTokenizer : ArrayListIterator
{
	private int currentPosition ;
	private int newPosition ;
	private int maxPosition;
	private System.String text;
	private System.String delimiters;
	private bool returnDelimiters;
	private bool delimitersChanged ;
	private char maxDelimiterChar;
	
	private void SetMaxDelimiterChar()
	{
		if(Object.Equals(delimiters, null))
		{
			maxDelimiterChar = (char) 0;
		}
		else
		{
			int i;
			char r;			
			char max = (char) 0;
			for(i = 0; i < delimiters.Length; i++)
			{
				r = delimiters[i];
				if(max < r)
				{
					max = r;
				}
			}
			maxDelimiterChar = max;
		}
	}

	/// <summary> Class constructor specifying string, delim.</summary>
	/// <param name="str">string to be parsed.
	/// </param>
	/// <param name="delim">characters delimiting the tokens.
	/// </param>
	/// <param name="returnTokens">flag indicating whether to return the delimiters
	/// as tokens.
	/// </param>
	internal StringTokenizer(System.String str, System.String delim, bool returnTokens) 
	{
		this.currentPosition = 0;
		this.newPosition = - 1;
		this.delimitersChanged = false;
		if(System.Object.Equals(str, null))
		{
			str = "";
		}
		this.text = str;
		this.maxPosition = str.Length;
		this.delimiters = delim;
		this.returnDelimiters = returnTokens;
		SetMaxDelimiterChar();
	}

	/// <summary> Class constructor specifying string and delim.</summary>
	/// <param name="str">string to be parsed.
	/// </param>
	/// <param name="t">characters delimiting the tokens.
	/// </param>
	internal StringTokenizer(System.String str, System.String t):this(str, t, false)
	{
	}

	/// <summary> Class constructor specifying string.</summary>
	/// <param name="str">string to be parsed.
	/// </param>
	internal StringTokenizer(System.String str):this(str, " \t\n\r\f", false)
	{
	}
	
	/// <summary>Private method for skipping delimiters.</summary>
	private int SkipDelimiters(int s)
	{
		if(System.Object.Equals(delimiters, null))
		{
			throw new System.NullReferenceException();
		}
		else
		{
			int i;
      char c;
    
      for (i = s; (!this.returnDelimiters) && (i < maxPosition); i++)
      {
        c = text[i];
        if ((c > maxDelimiterChar) || (delimiters.IndexOf( c ) < 0))
        {
          break;
        }
      }
		  return i;
		}
	}

	/// <summary>Private method for scanning to the end of a token.</summary>
	private int ScanToken(int s)
	{
		int i = s;
		for(; i < maxPosition; i++)
		{
			char c = text[i];
			if((c <= maxDelimiterChar && delimiters.IndexOf(c) >= 0))
			{
				break;
			}
		}
		if(this.returnDelimiters && s == i)
		{
			char c = text[i];
			if(c <= maxDelimiterChar && delimiters.IndexOf(c) >= 0)
			{
				i++;
			}
		}
		return i;
	}

	/// <summary> Determines if there are more tokens to return.</summary>
	/// <returns> <b>true</b> if there are more tokens to return, <b>false</b> if no
	/// more tokens remain.
	/// </returns>
	internal bool HasMoreTokens()
	{
		this.newPosition = SkipDelimiters(this.currentPosition);
		bool has = this.newPosition < maxPosition;
		return has;
	}

	/// <summary> Returns the next token in the string for parsing.</summary>
	/// <returns> Returns the next token.
	/// 
	/// </returns>
	internal System.String NextToken()
	{
		this.currentPosition = (this.newPosition >= 0 && !this.delimitersChanged)?this.newPosition:SkipDelimiters(this.currentPosition);
		this.delimitersChanged = false;
		this.newPosition = - 1;
		if(this.currentPosition >= maxPosition)
		{
			throw new System.Exception();
		}
		else
		{
			int s = this.currentPosition;
			this.currentPosition = ScanToken(this.currentPosition);
      System.String r = this.text.Substring(s, (this.currentPosition) - (s));
			return r;
		}
	}

	/// <returns> True if there are more tokens to return.
	/// </returns>
	public override bool HasNext()
	{
		bool hasMoreElements = HasMoreTokens();
		return hasMoreElements;
	}

	/// <returns> The next token in the string.
	/// 
	/// </returns>
	public override System.Object Next()
	{
		System.Object r = NextToken();
		return r;
	}
}
}
