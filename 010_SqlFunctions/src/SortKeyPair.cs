/*
 * Holds a two-part sort key as two text buffers and orders pairs by the first part, then the
 * second, either case-sensitively or ignoring case.
 */
namespace SqlFunctions
{
  internal sealed class SortKeyPair : System.ICloneable
  {
    private ByteBuffer4 first = new ByteBuffer4();
    private ByteBuffer4 second = new ByteBuffer4();

    public SortKeyPair()
    {
    }

    public string GetFirst()
    {
      return this.first.GetString();
    }

    public void SetFirst(string paramString)
    {
      this.first.SetString(paramString);
    }

    /// <summary>
    /// The given string and number are passed together to the first buffer's SetString.
    /// </summary>
    public void SetFirstWithRank(string paramString, int paramInt)
    {
      this.first.SetString(paramString, paramInt);
    }

    /// <summary>
    /// The first buffer is filled with the concatenation of the two strings; the second buffer is
    /// left unchanged.
    /// </summary>
    public void SetBoth(string paramString1, string paramString2)
    {
      this.first.SetConcat(paramString1, paramString2);
    }

    public string GetSecond()
    {
      return this.second.GetString();
    }

    public void SetSecond(string paramString)
    {
      this.second.SetString(paramString);
    }

    /// <summary>
    /// Clearing the buffer before appending makes the number the second buffer's whole content, not
    /// an addition to it.
    /// </summary>
    public void SetRank(int paramInt)
    {
      this.second.Clear();
      this.second.AppendInt(paramInt);
    }

    /// <summary>
    /// The clone gets its own buffers holding the source's text, so writing through one does not
    /// change the other.
    /// </summary>
    public object Clone()
    {
      SortKeyPair result = (SortKeyPair)MemberwiseClone();
      result.first = new ByteBuffer4();
      result.first.SetString(this.first.GetString());
      result.second = new ByteBuffer4();
      result.second.SetString(this.second.GetString());
      return result;
    }

    internal void AppendSecond(string paramString)
    {
      this.second.Append(paramString);
    }

    /// <summary>
    /// Passes the text of both pairs to CompareKeys, so the result has the same meaning.
    /// </summary>
    internal int CompareTo(SortKeyPair paramPair, bool paramBoolean)
    {
      return CompareKeys(this.first.GetString(), this.second.GetString(), paramPair.first.GetString(), paramPair.second.GetString(), paramBoolean);
    }

    /// <summary>
    /// paramBoolean true compares case-sensitively, false ignores case; the second keys are
    /// compared only when the first keys tie, e.g. ("a","2") against ("A","1") with false ties on
    /// "a" and "A", so the result comes from "2" against "1".
    /// </summary>
    internal static int CompareKeys(string paramString1, string paramString2, string paramString3, string paramString4, bool paramBoolean)
    {
      int i = paramBoolean ? ByteBuffer4.Compare(paramString1, paramString3) : ByteBuffer4.CompareIgnoreCase(paramString1, paramString3);
      int j = i != 0 ? i : paramBoolean ? ByteBuffer4.Compare(paramString2, paramString4) : ByteBuffer4.CompareIgnoreCase(paramString2, paramString4);
      return j;
    }
  }
}
