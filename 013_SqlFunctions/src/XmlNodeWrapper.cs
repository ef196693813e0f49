/*
 * Exposes data read from NodeSource under node-style accessor names. Each accessor casts
 * NodeSource to ConnectionBridge and returns the result of one call on it. The accessor names
 * differ from the bridge methods they reach: GetValueAt returns GetParameterType, and
 * GetAttributeCount returns CountRecords. The mapping is fixed one-to-one, with no caching or
 * transformation in between.
 */
namespace SqlFunctions
{
internal class XmlNodeWrapper
{
  private string[] pathFilter = null;
  private bool caseSensitive = false;
  private string dialectNamespace = "http://www.w3.org/XML/melmetro/namespace/";
    /// <summary>
    /// Must hold a ConnectionBridge before any accessor runs; any other object makes the cast throw
    /// InvalidCastException, and null makes the call throw NullReferenceException.
    /// </summary>
    protected internal object NodeSource;
    protected internal XmlNodeWrapper()
    {
    }

    public virtual int GetNodeCount()
    {
      int namespaceCount = ((ConnectionBridge) this.NodeSource).CountParameters();

      return namespaceCount;
    }

    public virtual string GetNameAt(int index)
    {
      string namespaceUri = ((ConnectionBridge) this.NodeSource).GetParameterName(index);

      return namespaceUri;
    }

    /// <summary>
    /// Returns the bridge's parameter type at the index, not a value.
    /// </summary>
    public virtual string GetValueAt(int index)
    {
      string namespacePrefix = ((ConnectionBridge) this.NodeSource).GetParameterType(index);

      return namespacePrefix;
    }

    public virtual string GetTypeAt(int index)
    {
      string name = ((ConnectionBridge) this.NodeSource).GetParameterSize(index);

      return name;
    }

    public virtual string GetFlagAt(int index)
    {
      string value = ((ConnectionBridge) this.NodeSource).GetParameterScale(index);

      return value;
    }

    public virtual int GetAttributeCount()
    {
      int count = ((ConnectionBridge) this.NodeSource).CountRecords();

      return count;
    }

    public virtual string GetAttributeNameAt(int index)
    {
      string value = ((ConnectionBridge) this.NodeSource).GetRecordName(index);

      return value;
    }

    public virtual string GetAttributeValueAt(int index)
    {
      string value = ((ConnectionBridge) this.NodeSource).GetRecordValue(index);

      return value;
    }

    public virtual string GetAttributeTypeAt(int index)
    {
      string str = ((ConnectionBridge) this.NodeSource).GetRecordKind(index);

      return str;
    }

    public virtual string GetPrefixAt(int index)
    {
      string namespaceUri = ((ConnectionBridge) this.NodeSource).GetRecordNote(index);

      return namespaceUri;
    }

    public virtual string GetCurrentName()
    {
      string localName = ((ConnectionBridge) this.NodeSource).GetDefaultText();

      return localName;
    }

    public virtual string GetCurrentValue()
    {
      string name = ((ConnectionBridge) this.NodeSource).GetOriginalText();

      return name;
    }

    public virtual string GetCurrentPrefix()
    {
      string prefix = ((ConnectionBridge) this.NodeSource).GetPendingText();

      return prefix;
    }

    public virtual string GetCurrentNamespace()
    {
      string namespaceUri = ((ConnectionBridge) this.NodeSource).GetNextText();

      return namespaceUri;
    }

    public virtual void SetContext(string xpath)
    {
      ((ConnectionBridge) this.NodeSource).SetText(xpath);
    }

    public virtual bool HasMatchingPath(string xpath)
    {
      // Sends a HasXPath= query built from the path to ResolveName, and parses the reply with
      // false as the fallback argument.
      bool b = Utilities.ParseBoolStrict(((ConnectionBridge) this.NodeSource).ResolveName("HasXPath=" + xpath), false);

      return b;
    }

    public virtual string GetBaseUri()
    {
      string localName = ((ConnectionBridge) this.NodeSource).GetCurrentText();

      return localName;
    }

    public virtual string GetNamespaceUri()
    {
      string name = ((ConnectionBridge) this.NodeSource).GetLastText();

      return name;
    }

    public virtual string GetLocalName()
    {
      string ns = ((ConnectionBridge) this.NodeSource).GetFirstText();

      return ns;
    }

    public virtual string GetLineAt(int index)
    {
      string prefix = ((ConnectionBridge) this.NodeSource).GetEntryName(index);

      return prefix;
    }

    public virtual int GetTotalCount()
    {
      int namespaceCount = ((ConnectionBridge) this.NodeSource).CountEntries();

      return namespaceCount;
    }

    public virtual string GetOffsetAt(int index)
    {
      string namespaceName = ((ConnectionBridge) this.NodeSource).GetEntryValue(index);

      return namespaceName;
    }

    /// <summary>
    /// Public and writable, so any caller can change the separator for all users.
    /// </summary>
    public static string PathSeparator = "/";
  }
}
