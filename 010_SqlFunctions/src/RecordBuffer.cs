/*
 * Stores one record's prefix, local name, namespace URI, base URI and value as text buffers, plus
 * a nesting level and a size.
 */
namespace SqlFunctions
{
  internal sealed class RecordBuffer : System.ICloneable
  {
    private int level;
    private long size;
    private ByteBuffer4 prefix = new ByteBuffer4();
    private ByteBuffer4 localName = new ByteBuffer4();
    private ByteBuffer4 namespaceUri = new ByteBuffer4();
    private ByteBuffer4 baseUri = new ByteBuffer4();
    private ByteBuffer4 value = new ByteBuffer4();

    public RecordBuffer()
    {
    }

    /// <summary>
    /// Each text getter reads back whatever the matching setter last wrote into its buffer.
    /// </summary>
    public string GetPrefix()
    {
      return this.prefix.GetString();
    }

    public string GetLocalName()
    {
      return this.localName.GetString();
    }

    public string GetNamespaceUri()
    {
      return this.namespaceUri.GetString();
    }

    public string GetBaseUri()
    {
      return this.baseUri.GetString();
    }

    public string GetValue()
    {
      return this.value.GetString();
    }

    public int GetLevel()
    {
      return this.level;
    }

    public long GetSize()
    {
      return this.size;
    }

    /// <summary>
    /// Each text setter writes the given string into its own buffer, so the five text fields are
    /// set independently of each other.
    /// </summary>
    public void SetPrefix(string paramString)
    {
      this.prefix.SetString(paramString);
    }

    public void SetLocalName(string paramString)
    {
      this.localName.SetString(paramString);
    }

    public void SetNamespaceUri(string paramString)
    {
      this.namespaceUri.SetString(paramString);
    }

    public void SetBaseUri(string paramString)
    {
      this.baseUri.SetString(paramString);
    }

    public void SetValue(string paramString)
    {
      this.value.SetString(paramString);
    }

    /// <summary>
    /// Level and size are kept as plain fields and are not checked on the way in.
    /// </summary>
    public void SetLevel(int paramInt)
    {
      this.level = paramInt;
    }

    public void SetSize(long paramLong)
    {
      this.size = paramLong;
    }

    /// <summary>
    /// The copy is made by MemberwiseClone, unlike SortKeyPair, which builds new buffers.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
